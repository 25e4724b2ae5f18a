// Engine stand-in: the runtime that Unity's player provides (frame loop, messages, destruction). No part of the game.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The stand-in's runtime; the host and tests drive it.</summary>
    public static partial class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly MainThreadContext context = new MainThreadContext();
        private static List<Component> built = new List<Component>();
        private static int building;
        private static int frame;
        private static SceneData buildScene;

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, then the frame's end (destruction, end-of-frame coroutines, async operations).</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.Advance(deltaTime);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Live(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Input.BeginFrame();
            Broadcast("Update");
            for (int n = context.queue.Count; n > 0 && context.queue.TryDequeue(out (SendOrPostCallback call, object state) item); n--)
                Run(() => item.call(item.state));
            ResumeCoroutines(false);
            Broadcast("LateUpdate");
            FlushDestroy();
            ResumeCoroutines(true);
            CompleteOperations();
            FlushDestroy();
            Input.EndFrame();
        }

        /// <summary>Components constructed until the matching EndBuild wait; EndBuild fills their serialized fields, then sends Awake and OnEnable in the order they were added.</summary>
        public static void BeginBuild() => building++;

        public static void EndBuild()
        {
            if (--building > 0) return;
            building++;
            for (int i = 0; i < built.Count; i++) Populate(built[i], 0);
            building--;
            List<Component> list = built;
            built = new List<Component>();
            foreach (Component c in list) c.pending = false;
            foreach (Component c in list) if (c && c.owner.activeInHierarchy) Wake(c);
        }

        // Builds a registered scene: its root objects go to that scene.
        internal static void Build(SceneData scene, GameObject root, Action<GameObject> build)
        {
            BeginBuild();
            try
            {
                buildScene = scene;
                root.sceneData = scene;
                build(root);
            }
            finally
            {
                buildScene = null;
                EndBuild();
            }
        }

        internal static SceneData NewObjectScene => buildScene ?? SceneManager.active;

        public static void RaiseApplicationFocus(bool focus) => Broadcast("OnApplicationFocus", focus);
        public static void RaiseApplicationPause(bool pause) => Broadcast("OnApplicationPause", pause);
        public static void RaiseApplicationQuit() => Broadcast("OnApplicationQuit");

        /// <summary>Live components of type T (on active objects unless includeInactive), in creation order.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) =>
            objects.Where(go => go && (includeInactive || go.activeInHierarchy)).SelectMany(go => go.components).OfType<T>().ToArray();

        /// <summary>Live root objects of every scene, in creation order.</summary>
        public static GameObject[] RootObjects => objects.Where(go => go && go.transform.parent == null).ToArray();

        /// <summary>Sends a message (e.g. OnMouseDown, an animation event) to every script on the object, as GameObject.SendMessage does.</summary>
        public static void SendMessage(GameObject go, string method, object value)
        {
            // No error is logged when no script has the method, while GameObject.SendMessage with
            // its default RequireReceiver option logs one.
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && c) Send(c, method, value == null ? Array.Empty<object>() : new[] { value });
        }

        /// <summary>Forgets every object, scene, coroutine and pending operation (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            doomed.Clear();
            built.Clear();
            coroutines.Clear();
            operations.Clear();
            context.queue.Clear();
            building = frame = 0;
            buildScene = null;
            SceneManager.Reset();
            Time.Reset();
            Application.Reset();
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
            if (building > 0)
            {
                c.pending = true;
                built.Add(c);
            }
            else if (c.owner.activeInHierarchy) Wake(c);
        }

        internal static Component AddBlank(GameObject go, Type type)
        {
            BeginBuild();
            try
            {
                Component c = go.AddComponent(type);
                Populate(c, 0);
                return c;
            }
            finally { EndBuild(); }
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour) || b.pending || !b.awoken || !b.owner.activeInHierarchy) return;
            if (b.enabled && !b.enabledCalled) Wake(b);
            else if (!b.enabled && b.enabledCalled) Sleep(b);
        }

        internal static void OnActiveChanged(GameObject go, bool wasActiveInHierarchy)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActiveInHierarchy) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static GameObject FindGameObject(string name) => objects.FirstOrDefault(go => go && go.name == name && go.activeInHierarchy);

        // Awake once, then OnEnable when enabled; a component of a build not yet ended waits.
        private static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.pending) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b && b.enabled && !b.enabledCalled && b.owner.activeInHierarchy)
            {
                b.enabledCalled = true;
                Send(b, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            c.enabledCalled = false;
            Send(c, "OnDisable");
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        // OnDisable where OnEnable was sent; the object's coroutines stop.
        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.enabledCalled) Sleep(c);
                if (c is MonoBehaviour b) StopCoroutines(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        private static bool Live(MonoBehaviour b) => b && b.awoken && !b.pending && b.isActiveAndEnabled;

        private static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Live(b) && (b.started || method.StartsWith("OnApplication"))) Send(b, method, args);
        }

        internal static void DimensionsChanged(RectTransform rect)
        {
            GameObject go = rect.gameObject;
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && b && b.awoken && !b.pending) Send(b, "OnRectTransformDimensionsChange");
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !doomed.Contains(obj)) doomed.Add(obj);
        }

        internal static void DestroyImmediate(Object obj)
        {
            DestroyNow(obj);
            Compact();
        }

        private static void FlushDestroy()
        {
            while (doomed.Count > 0)
            {
                Object[] list = doomed.ToArray();
                doomed.Clear();
                foreach (Object obj in list) DestroyNow(obj);
            }
            Compact();
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                Kill(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform does nothing here and logs nothing; Unity keeps the
                // Transform too but logs an error.
                if (c is Transform) return;
                if (c.enabledCalled) Sleep(c);
                if (c is MonoBehaviour b) StopCoroutines(b);
                if (c.awoken) Send(c, "OnDestroy");
                c.owner.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // OnDestroy where Awake was sent, for the object and everything under it.
        private static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
        }

        private static void Compact()
        {
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // A message: the most derived method of that name and arity, public or not, as Unity finds it.
        private static void Send(Component c, string method, params object[] args)
        {
            (Type, string, int) key = (c.GetType(), method, args.Length);
            if (!messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = key.Item1; m == null && t != typeof(Component); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                messages[key] = m;
            }
            if (m != null) Run(() => m.Invoke(c, args));
        }

        // Runs game code as Unity does: on the main thread's context (awaits come back within a frame), an exception logged, not thrown.
        private static bool Run(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return false;
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        // Unity's main-thread context: continuations posted to it run during the next frame's update.
        private sealed class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
