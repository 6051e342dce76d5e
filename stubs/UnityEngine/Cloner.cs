// Stand-in for Unity's Instantiate: a deep copy of an object tree with its serialized fields, references into the tree pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>Engine components copy all their state; scripts copy public and [SerializeField] fields.</summary>
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly == engine || f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serialized(FieldInfo f) { return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null; }

        /// <summary>A new script starts its serialized List and array fields empty, not null.</summary>
        internal static void InitSerializedLists(Component c)
        {
            if (c.GetType().Assembly == engine) return;
            foreach (FieldInfo f in Fields(c.GetType()).Where(Serialized))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                foreach (FieldInfo f in Fields(pair.Key.GetType())) f.SetValue(pair.Value, Map(f.GetValue(pair.Key), map));
            }
            copy.name = source.name + "(Clone)";
            copy.transform.Attach(parent);
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            Engine.RemoveRoot(copy);
            if (!source.activeSelf) copy.SetActive(false);
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[source] = copy;
            map[st] = ct;
            foreach (Component c in source.components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                Cloner.InitSerializedLists(n);
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in st.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.Attach(ct);
                Engine.RemoveRoot(childCopy);
            }
            return copy;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEvent e: return Activator.CreateInstance(e.GetType());
                case Material m: return new Material(m);
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Map(a.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType:
                    IList list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) list.Add(Map(item, map));
                    return list;
                default: return value;
            }
        }
    }
}
