// Engine stand-in: a plain replacement for UnityEngine.SceneManagement; the host registers how each scene is built. No part of the game.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects()
        {
            SceneData scene = data;
            return Engine.RootObjects.Where(go => go.sceneData == scene).ToArray();
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action<GameObject>> builders = new Dictionary<string, Action<GameObject>>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        // The active scene, where new root objects go: at first the boot scene the host builds.
        internal static SceneData active;

        static SceneManager() => Reset();

        /// <summary>Stand-in only: loading scene `name` makes a root object of that name (with a RectTransform) and hands it to build,
        /// then fills the serialized fields of the scene's components and sends their Awake and OnEnable.</summary>
        public static void RegisterScene(string name, Action<GameObject> build) => builders[name] = build;

        /// <summary>Stand-in only: the loaded scene of that name (an invalid one when there is none).</summary>

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(sceneName, out Action<GameObject> build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return new AsyncOperation(() =>
            {
                if (mode == LoadSceneMode.Single) foreach (SceneData other in loaded.ToArray()) Unload(other);
                SceneData scene = new SceneData { name = sceneName };
                loaded.Add(scene);
                if (mode == LoadSceneMode.Single) active = scene;
                Engine.Build(scene, new GameObject(sceneName, true), build);
                scene.loaded = true;
            });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = loaded.LastOrDefault(s => s.name == sceneName);
            if (scene == null) return null;
            return new AsyncOperation(() => Unload(scene));
        }

        private static void Unload(SceneData scene)
        {
            scene.loaded = false;
            loaded.Remove(scene);
            foreach (GameObject root in new Scene(scene).GetRootGameObjects()) Engine.DestroyImmediate(root);
            if (active == scene) active = loaded.FirstOrDefault();
        }

        internal static void Reset()
        {
            builders.Clear();
            loaded.Clear();
            active = new SceneData { name = "Boot", loaded = true };
            loaded.Add(active);
        }
    }
}
