// Engine stand-in: a plain replacement for UnityEngine.Animator (parameters only; the host plays blank clips). No part of the game.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private int stateHash;
        private int stateLayer;
        private float stateNormalizedTime;

        // Raised on every parameter set (a trigger as true, a reset trigger as false) so the host can play its blank clip.
        public static event Action<Animator, string, object> ParameterSet;

        public void SetBool(string name, bool value) => Set(name, value);
        public void SetInteger(string name, int value) => Set(name, value);
        public void SetTrigger(string name) => Set(name, true);
        public void ResetTrigger(string name) => Set(name, false);

        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            stateHash = stateNameHash;
            stateLayer = layer;
            stateNormalizedTime = normalizedTime;
        }

        private void Set(string name, object value)
        {
            parameters[name] = value;
            ParameterSet?.Invoke(this, name, value);
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
