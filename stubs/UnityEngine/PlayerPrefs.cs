// Engine stand-in: a plain replacement for UnityEngine.PlayerPrefs, kept in a JSON file the host names. No part of the game.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string filePath;
        private static bool loaded = true;

        // Stand-in only: where the prefs are kept (null: in memory only). Read on the next access.
        public static string FilePath
        {
            get => filePath;
            set { filePath = value; values.Clear(); loaded = false; }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    if (filePath != null && File.Exists(filePath))
                        foreach (var pair in JObject.Parse(File.ReadAllText(filePath)))
                            values[pair.Key] = pair.Value.Type switch
                            {
                                JTokenType.Integer => (object)pair.Value.Value<int>(),
                                JTokenType.Float => pair.Value.Value<float>(),
                                _ => pair.Value.Value<string>(),
                            };
                }
                return values;
            }
        }

        private static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Values[key] = value;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;

        /// <summary>
        /// Unity also writes the prefs to disk when the application quits. This stub writes them
        /// only through this call, and not at all while FilePath is null.
        /// </summary>
        public static void Save()
        {
            if (filePath == null) return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(filePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }
}
