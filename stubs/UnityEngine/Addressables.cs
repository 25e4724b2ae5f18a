// Plugin stand-in: a plain replacement for Unity Addressables, loading assets from the game's data files under Data/Addressables/ next to the running assembly. No part of the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>A load's handle, shared by its copies. A label's load finishes on a later frame, as Unity's do; a single
    /// asset's load is done when returned. Completed added to a done handle calls back at once, as Unity does.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        private readonly Operation op;
        public AsyncOperationStatus Status => op.Status;
        public TObject Result => op.Result;
        public string DebugName => op.DebugName;
        public bool IsDone => Status != AsyncOperationStatus.None;

        internal AsyncOperationHandle(AsyncOperationStatus status, TObject result, string debugName)
        {
            op = new Operation { Status = status, Result = result, DebugName = debugName };
        }

        internal void Finish(AsyncOperationStatus status, TObject result)
        {
            op.Status = status; op.Result = result;
            op.Handlers?.Invoke(this);
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (IsDone) value?.Invoke(this); else op.Handlers += value; }
            remove => op.Handlers -= value;
        }

        private class Operation
        {
            public AsyncOperationStatus Status;
            public TObject Result;
            public string DebugName;
            public Action<AsyncOperationHandle<TObject>> Handlers;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        public string AssetGUID { get; }
        public virtual object RuntimeKey => AssetGUID ?? "";

        public AssetReference() { }
        public AssetReference(string guid) { AssetGUID = guid; }

        /// <summary>The stand-in's keys are data file names, so any non-empty key is valid.</summary>
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(AssetGUID);

        public override string ToString() => "[" + AssetGUID + "]";
    }

    /// <summary>
    /// A label's assets are listed in Data/Addressables/&lt;label&gt;.json, a JSON array: a string element is the key of a
    /// texture (the PNG Data/Addressables/&lt;key&gt;.png, named after the file); an object element is set on a new asset of the
    /// loaded type (a ScriptableObject), where a texture field holds a key. A key or label with no file fails to load.
    /// </summary>
    public static class Addressables
    {
        private static string Root => Path.Combine(AppContext.BaseDirectory, "Data", "Addressables");
        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new TextureKeyConverter() } });

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            string label = KeyOf(key);
            var handle = new AsyncOperationHandle<IList<TObject>>(AsyncOperationStatus.None, null, "Resource<IList<" + typeof(TObject).Name + ">>(" + label + ")");
            new AsyncOperation(() =>
            {
                string path = Path.Combine(Root, label + ".json");
                if (!File.Exists(path))
                {
                    Debug.LogWarning("Addressables: no data for key " + label);
                    handle.Finish(AsyncOperationStatus.Failed, null);
                    return;
                }
                var assets = new List<TObject>();
                foreach (JToken item in JArray.Parse(File.ReadAllText(path)))
                {
                    TObject asset = item.Type == JTokenType.String ? (TObject)(object)LoadTexture((string)item) : Populate<TObject>((JObject)item);
                    if (asset == null) continue;
                    assets.Add(asset);
                    callback?.Invoke(asset);
                }
                handle.Finish(AsyncOperationStatus.Succeeded, assets);
            });
            return handle;
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            string k = KeyOf(key);
            TObject asset = (TObject)(object)LoadTexture(k);
            return new AsyncOperationHandle<TObject>(asset != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed, asset, "Resource<" + typeof(TObject).Name + ">(" + k + ")");
        }

        /// <summary>Nothing is cached or counted, so there is nothing to let go of.</summary>
        public static void Release<TObject>(TObject obj) { }

        private static string KeyOf(object key) => (key is AssetReference r ? r.RuntimeKey : key)?.ToString() ?? "";

        internal static Texture2D LoadTexture(string key)
        {
            string path = Path.Combine(Root, key + ".png");
            if (!File.Exists(path))
            {
                Debug.LogWarning("Addressables: no texture for key " + key);
                return null;
            }
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(path))) return null;
            texture.name = Path.GetFileName(key);
            return texture;
        }

        private static TObject Populate<TObject>(JObject data)
        {
            var asset = (TObject)typeof(ScriptableObject).GetMethod(nameof(ScriptableObject.CreateInstance), 1, Type.EmptyTypes).MakeGenericMethod(typeof(TObject)).Invoke(null, null);
            using (JsonReader reader = data.CreateReader()) serializer.Populate(reader, asset);
            FillBlanks(asset, 0);
            return asset;
        }

        // As Unity deserializes an asset: serialized strings, arrays and [Serializable] class fields are never null.
        private static void FillBlanks(object o, int depth)
        {
            if (o == null || depth > 7) return;
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                Type t = f.FieldType;
                object value = f.GetValue(o);
                if (t == typeof(string) && value == null) f.SetValue(o, "");
                else if (t.IsArray)
                {
                    if (value == null) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                    else foreach (object e in (Array)value) FillBlanks(e, depth + 1);
                }
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false))
                {
                    if (value == null) f.SetValue(o, value = Activator.CreateInstance(t, true));
                    FillBlanks(value, depth + 1);
                }
            }
        }

        private class TextureKeyConverter : JsonConverter<Texture2D>
        {
            public override Texture2D ReadJson(JsonReader reader, Type objectType, Texture2D existingValue, bool hasExistingValue, JsonSerializer s)
                => reader.TokenType == JsonToken.String ? LoadTexture((string)reader.Value) : null;

            public override void WriteJson(JsonWriter writer, Texture2D value, JsonSerializer s) => writer.WriteValue(value?.name);
        }
    }
}
