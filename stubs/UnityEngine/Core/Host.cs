// The stand-in's own API, not Unity's: runs the frame loop and the scripts' messages, holds prefab assets and test input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        public static float frameTime = 1f / 60f;
        public static bool quitRequested;
        public static int frame { get { return Time.frameCount; } }

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object obj, float time)>();
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

        // One frame: FixedUpdate, physics, Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destruction.
        // Exceptions thrown by scripts are not swallowed: they leave Step as they were thrown.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Time.frameCount++;
                // Every frame here lasts exactly frameTime, while Unity's deltaTime follows the
                // real elapsed time.
                Time.deltaTime = frameTime;
                Time.time += frameTime;
                RunStarts();
                // FixedUpdate runs exactly once per frame here; Unity runs it zero or more times
                // per frame, depending on elapsed time and the fixed timestep.
                Broadcast("FixedUpdate");
                Physics.Simulate(frameTime);
                RunStarts();
                Broadcast("Update");
                RunCoroutines(false);
                Broadcast("LateUpdate");
                RunCoroutines(true);
                Input.EndFrame();
                DestroyPending();
            }
        }

        public static void Press(KeyCode key) { Input.Press(key); }
        public static void Release(KeyCode key) { Input.Release(key); }
        public static void PressMouse(int button) { Input.Press(KeyCode.Mouse0 + button); }
        public static void ReleaseMouse(int button) { Input.Release(KeyCode.Mouse0 + button); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetButton(string name, bool held) { Input.buttons[name] = held; }
        public static void ReleaseAll() { Input.ReleaseAll(); }

        // An asset object: its components never run until it is instantiated.
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, true);
            go.Attach(new Transform());
            go.transform.SetParentRaw(parent);
            Track(go);
            return go;
        }

        public static void Register(string resourcesPath, Object asset)
        {
            registered[resourcesPath] = asset;
        }

        // The whole world gone: objects, assets, registrations, coroutines, input, time, quit flag.
        public static void Clear()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            registered.Clear();
            Resources.loaded.Clear();
            Input.ReleaseAll();
            Input.EndFrame();
            Time.frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = frameTime = 1f / 60f;
            quitRequested = false;
            Screen.orientation = ScreenOrientation.AutoRotation;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        internal static void Track(GameObject go) { objects.Add(go); }

        // Every component assignable to T on live, active scene objects (assets excluded).
        internal static IEnumerable<T> LiveComponents<T>()
        {
            var found = new List<T>();
            foreach (GameObject go in objects)
                if (!go.isAsset && !go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t && !c.destroyed) found.Add(t);
            return found;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in LiveComponents<MonoBehaviour>())
            {
                if (!b.awoken || b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                MethodInfo start = Find(b.GetType(), "Start", null);
                if (start != null && Invoke(start, b, null) is IEnumerator routine) b.StartCoroutine(routine);
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in LiveComponents<MonoBehaviour>())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, message, null);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.Ready(endOfFrame)) co.Advance();
            coroutines.RemoveAll(co => co.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, owner)) co.done = true;
        }

        // Awake (once) then OnEnable, for a MonoBehaviour on an active scene object.
        internal static void ComeAlive(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
            if (b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable", null);
            }
        }

        // OnDisable when OnEnable ran; a deactivated object's coroutines stop too.
        internal static void GoDormant(Component c, bool deactivated)
        {
            if (!(c is MonoBehaviour b)) return;
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Call(b, "OnDisable", null);
            }
            if (deactivated) StopCoroutines(b);
        }

        // Runs a change (SetActive, SetParent) and sends OnEnable/OnDisable to the objects whose activeInHierarchy changed.
        internal static void ChangeActivation(Transform root, Action change)
        {
            var before = new List<(GameObject go, bool active)>();
            foreach (GameObject go in Tree(root)) before.Add((go, go.activeInHierarchy));
            change();
            foreach (var (go, wasActive) in before)
            {
                if (go.isAsset || go.destroyed || go.activeInHierarchy == wasActive) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (wasActive) GoDormant(c, true);
                    else ComeAlive(c);
                }
            }
        }

        // The objects of a hierarchy, parents before children.
        internal static List<GameObject> Tree(Transform root)
        {
            var list = new List<GameObject>();
            AddTree(root, list);
            return list;
        }

        static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.children) AddTree(child, list);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add((obj, Time.time + Math.Max(delay, 0f)));
        }

        static void DestroyPending()
        {
            while (true)
            {
                var due = pendingDestroy.FindAll(p => p.time <= Time.time);
                if (due.Count == 0) break;
                pendingDestroy.RemoveAll(p => p.time <= Time.time);
                foreach (var p in due) DestroyNow(p.obj);
            }
            objects.RemoveAll(go => go.destroyed);
        }

        // A GameObject goes with its children (OnDisable, OnDestroy); a component or an asset goes alone.
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = Tree(go.transform);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) Dying(c);
                if (go.transform.parent != null) RemoveRef(go.transform.parent.children, go.transform);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                Dying(c);
                RemoveRef(c.gameObject.components, c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Dying(Component c)
        {
            GoDormant(c, true);
            if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy", null);
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int index = list.FindIndex(x => ReferenceEquals(x, item));
            if (index >= 0) list.RemoveAt(index);
        }

        // Calls a method by name, public or private, declared on the target's type or a base; false when there is none.
        // With a value: a one-parameter method that takes it, else a parameterless one.
        internal static bool Call(object target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, value == null ? null : value.GetType());
            if (m == null) return false;
            Invoke(m, target, m.GetParameters().Length == 1 ? new[] { value } : null);
            return true;
        }

        static MethodInfo Find(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo noArg = null, oneArg = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && noArg == null) noArg = m;
                    if (ps.Length == 1 && oneArg == null && argType != null && ps[0].ParameterType.IsAssignableFrom(argType)) oneArg = m;
                }
            }
            found = oneArg ?? noArg;
            methods[key] = found;
            return found;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                // Unity logs a script's exception and carries on with the other scripts, whereas
                // here the exception propagates and ends Step for the rest of the frame.
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
