// Engine stand-in: a plain replacement for UnityEngine.JsonUtility, handing on to Newtonsoft.Json. No part of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);

        // What Unity serializes: instance fields that are public or [SerializeField], not [NonSerialized]; a null string is written as "".
        private sealed class FieldsOnly : DefaultContractResolver
        {
            /// <summary>
            /// Readonly instance fields pass this filter because it does not check IsInitOnly,
            /// whereas Unity's serializer skips readonly fields.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                if (property.PropertyType == typeof(string)) property.ValueProvider = new EmptyForNull(property.ValueProvider);
                return property;
            }
        }

        private sealed class EmptyForNull : IValueProvider
        {
            private readonly IValueProvider inner;
            public EmptyForNull(IValueProvider inner) { this.inner = inner; }
            public object GetValue(object target) => inner.GetValue(target) ?? "";
            public void SetValue(object target, object value) => inner.SetValue(target, value);
        }
    }
}
