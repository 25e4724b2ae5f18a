// Engine stand-in: the runtime that Unity's player provides (frame loop, messages, coroutines). No part of the game.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine { }

    /// <summary>The stand-in's runtime; the host and tests drive it.</summary>
    public static class Engine
    {
        internal static void Register(GameObject go) { }
        internal static void OnComponentAdded(Component c) { }
        internal static void OnBehaviourEnabledChanged(Behaviour b) { }
        internal static void OnActiveChanged(GameObject go, bool wasActiveInHierarchy) { }
        internal static void OnParentChanged(GameObject go, bool wasActiveInHierarchy) { }
        internal static GameObject FindGameObject(string name) => null;
        internal static void SendMessage(GameObject go, string method, object value) { }
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) => new Coroutine();
        internal static void StopCoroutine(Coroutine c) { }
        internal static void StopAllCoroutines(MonoBehaviour owner) { }
        internal static void Invoke(MonoBehaviour owner, string method, float time) { }
        internal static void CancelInvoke(MonoBehaviour owner) { }
    }
}
