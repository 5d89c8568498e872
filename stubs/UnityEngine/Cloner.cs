// Stand-in for Unity's Instantiate: copies a GameObject tree and its components' serialized
// fields (public or [SerializeField]), pointing references inside the tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy) copy.Activate();
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.SetActiveSilently(source.activeSelf);
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            if (source.transform is RectTransform) go.AddComponentInternal(typeof(RectTransform));
            var t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localScale = source.transform.localScale;
            t.rotation = source.transform.rotation;
            CopyTransformExtras(source.transform, t);
            map[source.transform] = t;
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc._gameObject = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentRaw = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyTransformExtras(Transform from, Transform to)
        {
            if (from is RectTransform a && to is RectTransform b) b.CopyRect(a);
        }

        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized &&
            (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) &&
            !typeof(Delegate).IsAssignableFrom(f.FieldType);

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
            }
            var vt = value.GetType();
            if (vt.IsValueType) return value;
            if (vt.IsArray)
            {
                var arr = (Array)value;
                var copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (vt.GetCustomAttribute<SerializableAttribute>() != null || typeof(Events.UnityEventBase).IsAssignableFrom(vt))
            {
                object copy = Activator.CreateInstance(vt);
                CopyFields(value, copy, map);
                return copy;
            }
            // Any other reference, such as a Dictionary or a class without [Serializable], is
            // handed to the copy as the same object. Unity does not serialize such fields, so its
            // clone keeps whatever value the component's constructor gives.
            return value;
        }
    }
}
