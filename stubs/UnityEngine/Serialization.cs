// Engine stand-in: what Unity's serialization does for a scene's and a copy's components (filling blank fields, Instantiate). No part of the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        private const int PopulateDepth = 3, BlankElements = 12;
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Fills the component's serialized fields (declared on the game's classes) that hold nothing, as a blank scene would:
        /// a GameObject or Component gets a blank child named after the field (filled the same way, to a small depth), an array or List of them
        /// 12 such children, an engine asset (clip, material, sprite...) a blank one (an array 12), a string "", a UnityEvent or other
        /// serializable class a new one, an array of anything else an empty one.</summary>
        public static void Populate(Component c)
        {
            BeginBuild();
            try { Populate(c, 0); }
            finally { EndBuild(); }
        }

        private static void Populate(Component c, int depth)
        {
            if (c.populated) return;
            c.populated = true;
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (Serialized(f, false) && f.GetValue(c) == null) f.SetValue(c, Blank(c, f.Name, f.FieldType, depth));
        }

        private static object Blank(Component owner, string name, Type type, int depth)
        {
            if (type == typeof(string)) return "";
            bool objects = depth < PopulateDepth;
            if (IsBlankable(type)) return objects ? BlankObject(owner, name, type, depth) : null;
            if (IsAsset(type)) return Activator.CreateInstance(type, true);
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                Array array = Array.CreateInstance(e, IsBlankable(e) && objects || IsAsset(e) ? BlankElements : 0);
                for (int i = 0; i < array.Length; i++) array.SetValue(IsAsset(e) ? Activator.CreateInstance(e, true) : BlankObject(owner, $"{name}[{i}]", e, depth), i);
                return array;
            }
            if (IsList(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                Type e = type.GetGenericArguments()[0];
                for (int i = 0; (IsBlankable(e) && objects || IsAsset(e)) && i < BlankElements; i++)
                    list.Add(IsAsset(e) ? Activator.CreateInstance(e, true) : BlankObject(owner, $"{name}[{i}]", e, depth));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            return Activator.CreateInstance(type);
        }

        private static bool IsBlankable(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract;
        // A blank asset (an audio clip, material, shader, sprite, render texture): an engine asset class with a constructor for it.
        private static bool IsAsset(Type t) => typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && !t.IsAbstract
            && !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static object BlankObject(Component owner, string name, Type type, int depth)
        {
            GameObject go = new GameObject(name, true);
            go.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return go;
            Component c = go.AddComponent(type);
            Populate(c, depth + 1);
            return c;
        }

        // Unity's rule: public or [SerializeField], not [NonSerialized] or readonly, of a type it serializes. An engine class's own state counts whole.
        private static bool Serialized(FieldInfo f, bool engineClass) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (engineClass || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializedType(f.FieldType);

        private static bool SerializedType(Type t) =>
            t.IsArray ? t.GetArrayRank() == 1 && Plain(t.GetElementType()) : IsList(t) ? Plain(t.GetGenericArguments()[0]) : Plain(t);

        private static bool Plain(Type t) =>
            !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray && !IsList(t)
            && (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsUnityEvent(t)
                || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);

        private static bool IsUnityEvent(Type t)
        {
            for (; t != null && !typeof(Delegate).IsAssignableFrom(t); t = t.BaseType)
                if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        // Instantiate: copies the GameObject (a Component's whole object) with its children and components; serialized fields are copied
        // shallowly, references into the copied hierarchy re-pointed at the copies, UnityEvents made afresh (no runtime listeners).
        // Awake and OnEnable follow once the whole copy is made.
        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            BeginBuild();
            try
            {
                CopyTree(source, map).name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally { EndBuild(); }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform) { tag = source.tag, layer = source.layer };
            copy.selfActive = source.activeSelf;
            copy.transform.CopyLayout(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component d = copy.AddComponent(c.GetType());
                    d.populated = true;
                    map[c] = d;
                }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engineClass = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (Serialized(f, engineClass)) f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList l when IsList(value.GetType()):
                    IList list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object e in l) list.Add(CopyValue(e, map));
                    return list;
            }
            return IsUnityEvent(value.GetType()) ? Activator.CreateInstance(value.GetType(), true) : value;
        }
    }
}
