// Stand-in for Unity's Animator: nothing is animated here; it keeps the parameters and triggers set on it and reports
// them back. Animation events are sent by the host or a test, as Unity's Animator would.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
}
