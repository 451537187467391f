// Stand-in for Unity's Instantiate: a deep copy of a GameObject tree as Unity's serializer makes it.
// Serialized fields are copied (public or [SerializeField] fields of serializable types; all state of
// the engine's own components); references to objects inside the copied tree point at the copies;
// UnityEvents keep their persistent (scene-wired) listeners, remapped the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree in two passes: CopyTree first creates every copied object,
    /// transform and component and records each original-to-copy pair in map, then CopyFields fills
    /// the copied components, so that references into the tree resolve through map to the copies
    /// rather than the originals.
    /// </summary>
    internal static class Cloner
    {
        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }

        public static Object Instantiate(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original == null) throw new ArgumentException("Instantiate: nothing to copy (null).");
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null)
            {
                var copy = (Object)CloneObject(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            var map = new Dictionary<object, object>(new RefComparer());
            GameObject root = CopyTree(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            root.name = source.name + "(Clone)";
            var all = map.Values.OfType<GameObject>().ToList();
            foreach (var g in all) Engine.Register(g);
            if (parent != null) root.transform.SetParent(parent, false);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            var comps = new List<Component>();
            foreach (var g in all) comps.AddRange(g.m_Components);
            Engine.Build(() => { foreach (var c in comps) Engine.OnComponentAdded(c); });
            return go != null ? (Object)root : (Object)map[comp];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var t = (Transform)Activator.CreateInstance(src.transform.GetType(), true);
            var copy = new GameObject(src.name, t);
            copy.tag = src.tag;
            copy.layer = src.layer;
            copy.SetActiveSilently(src.activeSelf);
            map[src] = copy;
            map[src.transform] = t;
            foreach (var c in src.m_Components.Skip(1))
            {
                if (c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = copy;
                copy.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.m_Children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return copy;
        }

        static object CloneObject(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>(new RefComparer()));
            return copy;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    object value;
                    if (TryCopyValue(f.GetValue(src), f.FieldType, IsEngineType(t), map, out value)) f.SetValue(dst, value);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsLiteral) return false;
            if (IsEngineType(f.DeclaringType)) return !typeof(Delegate).IsAssignableFrom(f.FieldType);
            if (f.IsInitOnly) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        /// <summary>Unity's serializable field types; engine-internal state is copied as it is.</summary>
        static bool TryCopyValue(object v, Type type, bool engine, Dictionary<object, object> map, out object result)
        {
            result = null;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            if (v == null) return true;
            object mapped;
            if (v is Object) { result = map.TryGetValue(v, out mapped) ? mapped : v; return true; }
            Type vt = v.GetType();
            // Every struct is copied here as it stands. Unity's serializer copies a custom struct
            // only when it is marked [Serializable], so a field of an unmarked struct keeps its
            // value in this stub but comes back as default in Unity.
            if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType) { result = v; return true; }
            if (v is UnityEventBase) { result = ((UnityEventBase)v).CloneWith(o => map.TryGetValue(o, out mapped) ? mapped : o); return true; }
            if (vt.IsArray)
            {
                var arr = (Array)v;
                var copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e;
                    if (TryCopyValue(arr.GetValue(i), vt.GetElementType(), engine, map, out e)) copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            // A list of lists, or a list of arrays, is copied here. Unity does not serialize
            // nested collections and leaves such a field out of the copy.
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)v)
                {
                    object e;
                    if (TryCopyValue(item, vt.GetGenericArguments()[0], engine, map, out e)) list.Add(e);
                }
                result = list;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !vt.IsAbstract)
            {
                var copy = Activator.CreateInstance(vt, true);
                CopyFields(v, copy, map);
                result = copy;
                return true;
            }
            if (engine && v is IDictionary)
            {
                var dict = (IDictionary)Activator.CreateInstance(vt);
                foreach (DictionaryEntry e in (IDictionary)v) dict[e.Key] = e.Value;
                result = dict;
                return true;
            }
            if (engine) { result = v; return true; }
            return false;
        }
    }
}
