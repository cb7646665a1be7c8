// Stands in for the engine's serialization: Instantiate's copy of a tree, and the blank fill of placeholder components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialized
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] found;
            if (cache.TryGetValue(type, out found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                    if (!f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        list.Add(f);
            cache[type] = found = list.ToArray();
            return found;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(new RefEq());
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = Build(srcGo.transform, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            root.go.name = srcGo.name + "(Clone)";
            bool inScene = true;
            if (parent != null)
            {
                root.parentTr = parent;
                parent.children.Add(root);
                inScene = parent.go.inScene;
            }
            foreach (var t in root.Subtree()) t.go.inScene = inScene;
            if (parent == null) EngineHost.AddRoot(root.go);
            if (pos.HasValue) { root.position = pos.Value; root.rotation = rot.Value; }
            else if (parent != null && worldSpace) { root.position = srcGo.transform.position; root.rotation = srcGo.transform.rotation; }
            if (inScene) EngineHost.EnterScene(root.go);
            return map[original];
        }

        static Transform Build(Transform src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.go.name, false);
            go.activeFlag = src.go.activeFlag;
            go.tag = src.go.tag;
            go.layer = src.go.layer;
            go.placeholder = src.go.placeholder;
            go.plain = src.go.plain;
            map[src.go] = go;
            if (src is RectTransform) EngineHost.AddComponent(go, typeof(RectTransform), false);
            foreach (var c in src.go.components)
            {
                if (c.destroyed) continue;
                Component d;
                if (c is Transform) d = go.transform;
                else
                {
                    d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d.go = go;
                    go.components.Add(d);
                }
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (var child in src.children)
            {
                if (child.destroyed) continue;
                var dc = Build(child, map, pairs);
                dc.parentTr = go.transform;
                go.transform.children.Add(dc);
            }
            return go.transform;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Serialized.Fields(src.GetType()))
            {
                object v;
                if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out v)) f.SetValue(dst, v);
            }
        }

        /// <summary>Copies a serialized value; false where Unity would not serialize it (the clone keeps its own).</summary>
        static bool TryCopy(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null) return !(typeof(Delegate).IsAssignableFrom(type));
            if (v is Object o) { Object m; if (map.TryGetValue(o, out m)) result = m; return true; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return true;
            // Nesting deeper than this leaves the clone's own value, a cut that Unity's serializer
            // makes only past ten levels.
            if (depth > 7) return false;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e; if (TryCopy(a.GetValue(i), t.GetElementType(), map, depth + 1, out e)) n.SetValue(e, i); }
                result = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                var et = t.GetGenericArguments()[0];
                foreach (var x in (IList)v) { object e; n.Add(TryCopy(x, et, map, depth + 1, out e) ? e : null); }
                result = n;
                return true;
            }
            if (UnitySerializable(t))
            {
                var n = Activator.CreateInstance(t);
                CopyFields(v, n, map, depth + 1);
                result = n;
                return true;
            }
            return false;
        }

        /// <summary>A plain [Serializable] class of the game's (not the runtime's), which Unity stores by value.</summary>
        internal static bool UnitySerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        class RefEq : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }

    internal static class Placeholders
    {
        static int depth;
        /// <summary>The game's scripts that a field points at only once the code sets it: a blank one would run without its data.</summary>
        internal static readonly HashSet<Type> unfilled = new HashSet<Type>();
        /// <summary>The names of the children that the code adds itself where a lookup finds none.</summary>
        internal static readonly HashSet<string> missing = new HashSet<string>();

        /// <summary>Gives a component on a placeholder what its prefab would have held: blank children for its object fields, empty lists and serializable objects, "" strings.</summary>
        internal static void Fill(Component c)
        {
            if (depth > 3 || c is Transform) return;
            depth++;
            try
            {
                foreach (var f in Serialized.Fields(c.GetType()))
                {
                    if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                    var ft = f.FieldType;
                    var cur = f.GetValue(c);
                    if (ft == typeof(string)) { if (cur == null) f.SetValue(c, ""); continue; }
                    if (ft.IsArray) { if (cur == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (cur == null) f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                    if (cur == null && Cloner.UnitySerializable(ft))
                    {
                        f.SetValue(c, Activator.CreateInstance(ft));
                        continue;
                    }
                    bool isGo = ft == typeof(GameObject);
                    if (!isGo && ft != typeof(Transform) && !GameObject.CanAdd(ft)) continue;
                    if (cur is Object o && o || unfilled.Contains(ft)) continue;
                    var t = c.transform.FindChildNamed(f.Name);
                    if (t == null)
                    {
                        var child = new GameObject(f.Name, c.gameObject.inScene);
                        child.placeholder = true;
                        child.transform.SetParent(c.transform, false);
                        t = child.transform;
                    }
                    f.SetValue(c, isGo ? (object)t.gameObject : ft == typeof(Transform) ? t : t.gameObject.GetComponent(ft));
                }
            }
            finally { depth--; }
        }
    }
}
