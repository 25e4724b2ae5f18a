// Engine stand-in: a plain replacement for UnityEngine.GameObject. No part of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        // The scene of a root object; a child is in its root's scene.
        internal SceneData sceneData = Engine.NewObjectScene;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components) AddComponent(type);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.owner = this;
            components.Add(transform);
            Engine.Register(this);
        }

        public bool activeSelf => selfActive;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool before = activeInHierarchy;
            selfActive = value;
            Engine.OnActiveChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                // RectTransform replaces a plain Transform, as in Unity.
                Transform rect = (Transform)Activator.CreateInstance(type, true);
                rect.owner = this;
                rect.CopyFrom(transform);
                components[components.IndexOf(transform)] = rect;
                transform = rect;
                return rect;
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        // A blank scene holds every component the code asks for: where there is none, one is added, but for a LayoutElement
        // (a child without one counts as weight 1 in a layout).
        // The added one is filled as a scene's component would be (Engine.Populate) before its Awake.
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            Component found = components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
            // Unity's GetComponent returns null when no component matches; adding one here is this
            // stub's own behaviour.
            if (found == null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(UI.LayoutElement)) found = Engine.AddBlank(this, type);
            return found;
        }

        public T[] GetComponents<T>() => components.Where(c => c is T && c).Cast<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            Component found = components.FirstOrDefault(c => c is T && c);
            component = found == null ? default : (T)(object)found;
            return found != null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            // With no match under the object, this falls back to GetComponent, which here may add
            // a blank component; Unity returns null instead.
            return all.Length > 0 ? all[0] : GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeSelf) return;
            foreach (Component c in go.components) if (c is T t && c) list.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// Inactive objects are searched too, whereas Unity's GetComponentInParent without
        /// includeInactive skips them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component found = t.gameObject.components.FirstOrDefault(c => c is T && c);
                if (found != null) return (T)(object)found;
            }
            return default;
        }

        internal SceneData scene => transform.root.gameObject.sceneData;

        /// <summary>
        /// A name holding '/' is matched only as a whole name here; Unity's GameObject.Find reads
        /// it as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.FindGameObject(name);
    }
}
