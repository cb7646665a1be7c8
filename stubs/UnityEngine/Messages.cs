// Stands in for the engine's message dispatch: finds and calls script methods by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            MethodInfo[] found;
            if (cache.TryGetValue((type, name), out found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(All))
                    if (m.Name == name && Array.TrueForAll(m.GetParameters(), p => p.Position == 0 || p.IsOptional) && !m.IsGenericMethodDefinition
                        && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
            cache[(type, name)] = found = list.ToArray();
            return found;
        }

        internal static bool Has(object target, string name) { return Methods(target.GetType(), name).Length > 0; }
        internal static bool HasParameterless(object target, string name) { return Pick(target, name, null, false) != null; }

        static MethodInfo Pick(object target, string name, object value, bool withValue)
        {
            MethodInfo none = null;
            foreach (var m in Methods(target.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) none = none ?? m;
                else if (withValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                else if (ps[0].IsOptional) none = none ?? m;
            }
            return none;
        }

        static object Invoke(object target, MethodInfo m, object value)
        {
            var ps = m.GetParameters();
            // An optional parameter that the value does not fit takes its default, as a button's delegate set in the prefab passes it; so do the optional ones after it.
            var args = ps.Length == 0 ? null : Array.ConvertAll(ps, p => p.Position > 0 || p.IsOptional && !p.ParameterType.IsInstanceOfType(value) ? p.DefaultValue : value);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
            catch (Exception e) { Debug.LogException(e, target as Object); }
            return null;
        }

        /// <summary>Calls a lifecycle message (Awake, Start, Update ...); a Start that is a coroutine runs as one.</summary>
        internal static void Lifecycle(MonoBehaviour b, string name)
        {
            var m = Pick(b, name, null, false);
            if (m == null) return;
            var r = Invoke(b, m, null) as IEnumerator;
            if (r != null && b) EngineHost.StartCoroutine(b, r, null);
        }

        /// <summary>Calls a method by name with an optional argument and returns what it returned; withValue passes value as its argument.</summary>
        internal static object Call(object target, string name, object value, bool withValue)
        {
            var m = Pick(target, name, value, withValue);
            return m == null ? null : Invoke(target, m, value);
        }

        internal static void Send(IEnumerable<Transform> where, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var t in where)
            {
                foreach (var c in t.go.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b == null || b.destroyed) continue;
                    var m = Pick(b, name, value, true);
                    if (m == null) continue;
                    received = true;
                    var r = Invoke(b, m, value) as IEnumerator;
                    if (r != null && b.isActiveAndEnabled) EngineHost.StartCoroutine(b, r, name);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
