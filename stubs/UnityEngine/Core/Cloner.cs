// Stand-in for Unity's Instantiate (the engine is not here): copies a hierarchy and the serialized fields of its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        // Without a position the copy's root takes the original's world pose, or under a parent its local pose (unless worldStays).
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component component ? component.gameObject : original as GameObject;
            if (source == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var created = new List<GameObject>();
            bool asAsset = parent != null && parent.gameObject.isAsset;
            GameObject root = CopyTree(source.transform, asAsset, map, created);
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);

            root.name = source.name + "(Clone)";
            Transform rootTransform = root.transform;
            rootTransform.SetParentRaw(parent);
            if (position.HasValue)
            {
                rootTransform.position = position.Value;
                rootTransform.rotation = rotation.Value;
            }
            else if (parent == null || worldStays)
            {
                rootTransform.position = source.transform.position;
                rootTransform.rotation = source.transform.rotation;
            }

            // Awake and OnEnable once the whole copy exists.
            foreach (GameObject go in created)
                foreach (Component c in go.components.ToArray()) Host.ComeAlive(c);
            return map[original];
        }

        static GameObject CopyTree(Transform from, bool asAsset, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject source = from.gameObject;
            var go = new GameObject(source.name, asAsset);
            go.layer = source.layer;
            go.SetActiveRaw(source.activeSelf);
            map[source] = go;
            created.Add(go);
            Host.Track(go);
            foreach (Component c in source.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.children)
                CopyTree(child, asAsset, map, created).transform.SetParentRaw(go.transform);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map));
        }

        // Public or [SerializeField] instance fields of the type and all its bases, of a type Unity would serialize.
        static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> fields)) return fields;
            fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Copyable(f.FieldType))
                        fields.Add(f);
            fieldCache[type] = fields;
            return fields;
        }

        static bool Copyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEvent).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Nested containers such as int[][] or List<List<int>> are copied here, though Unity
            // does not serialize them.
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            // Any struct is copied here, whereas Unity serializes a custom struct only when it is
            // marked [Serializable].
            if (t.IsValueType) return true;
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        // Objects inside the copied hierarchy become their copies; containers and [Serializable] classes are copied deeply.
        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEvent e:
                    return e.CopyPersistent(map);
                case string _:
                    return value;
                case Array array:
                {
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                    return copy;
                }
                case IList list:
                {
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) copy.Add(Copy(item, map));
                    return copy;
                }
            }
            if (value.GetType().IsValueType) return value;
            object clone = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
