// Plugin stand-in: a plain replacement for Defective.JSON's JSONObject, handing the parsing on to Newtonsoft.Json. No part of the game.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Defective.JSON
{
    /// <summary>
    /// Wraps a Newtonsoft token and keeps date-like text as strings; a missing field gives null,
    /// and a non-number gives longValue 0.
    /// </summary>
    public class JSONObject
    {
        private readonly JToken token;

        public JSONObject(string jsonString)
        {
            using var reader = new JsonTextReader(new StringReader(jsonString)) { DateParseHandling = DateParseHandling.None };
            token = JToken.ReadFrom(reader);
        }

        private JSONObject(JToken token) { this.token = token; }

        public bool HasField(string name) => token is JObject o && o.ContainsKey(name);

        public JSONObject this[string name] => token is JObject o && o.TryGetValue(name, out JToken value) ? new JSONObject(value) : null;

        public string stringValue => token.Type == JTokenType.String ? (string)token : null;

        public long longValue => token.Type == JTokenType.Integer || token.Type == JTokenType.Float ? (long)token : 0;
    }
}
