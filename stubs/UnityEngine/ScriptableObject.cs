// Engine stand-in: a plain replacement for UnityEngine.ScriptableObject. No part of the game.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { T instance = (T)System.Activator.CreateInstance(typeof(T), true); instance.name = ""; return instance; }
    }
}
