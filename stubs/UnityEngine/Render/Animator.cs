// Stand-in for Unity's Animator (no animation runs here): parameters are kept by name and can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }

        // A parameter never set (or set with another type) reads as false / 0.
        public bool GetBool(string name) { return Get(name) is bool value && value; }
        public int GetInteger(string name) { return Get(name) is int value ? value : 0; }
        public float GetFloat(string name) { return Get(name) is float value ? value : 0f; }

        object Get(string name)
        {
            object value;
            parameters.TryGetValue(name, out value);
            return value;
        }
    }
}
