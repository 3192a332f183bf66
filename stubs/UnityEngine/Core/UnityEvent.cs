// Stand-in for Unity's UnityEvent (the engine is not here): runtime listeners, and persistent ones (set in Unity's inspector) that Instantiate copies.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        readonly List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        // The stand-in's own: what Unity's inspector would store. A method of the target (public or private, 0 or 1
        // argument); for a GameObject without such a method, a SendMessage to its components.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistent.Add((target, methodName, argument));
        }

        // Persistent listeners first, then runtime ones, as in Unity.
        public void Invoke()
        {
            foreach (var (target, method, argument) in persistent.ToArray())
            {
                if (target == null) continue;
                if (!Host.Call(target, method, argument))
                {
                    if (target is GameObject go) go.SendMessage(method, argument);
                    else Debug.LogError("UnityEvent: no method " + method + " on " + target.name);
                }
            }
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        // For Instantiate: same type, persistent listeners only, targets inside the copy remapped.
        internal UnityEvent CopyPersistent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (var (target, method, argument) in persistent)
            {
                Object mapped;
                object arg = argument is Object o && map.TryGetValue(o, out mapped) ? mapped : argument;
                copy.persistent.Add((target != null && map.TryGetValue(target, out mapped) ? mapped : target, method, arg));
            }
            return copy;
        }
    }
}
