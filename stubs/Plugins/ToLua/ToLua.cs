// Stands in for tolua's LuaState, LuaDLL and ToLua: no Lua runs; registrations are kept in managed tables and values on a managed stack per state.
using System;
using System.Collections.Generic;

namespace LuaInterface
{
    public class LuaState
    {
        readonly Dictionary<string, Dictionary<string, LuaCSFunction>> tables = new Dictionary<string, Dictionary<string, LuaCSFunction>>();
        Dictionary<string, LuaCSFunction> current;

        public void BeginEnum(Type t)
        {
            if (!tables.TryGetValue(t.FullName, out current))
            {
                current = new Dictionary<string, LuaCSFunction>();
                tables[t.FullName] = current;
            }
        }

        public void EndEnum()
        {
            current = null;
        }

        // A read-only variable keeps only its getter.
        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            current[name] = get;
            if (set != null)
            {
                current["set_" + name] = set;
            }
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            current[name] = func;
        }
    }

    public static class LuaDLL
    {
        internal static readonly Dictionary<IntPtr, List<object>> stacks = new Dictionary<IntPtr, List<object>>();

        internal static List<object> Stack(IntPtr L)
        {
            List<object> s;
            if (!stacks.TryGetValue(L, out s))
            {
                s = new List<object>();
                stacks[L] = s;
            }
            return s;
        }

        // Reads slot idx (from 1, or from the top when negative) as a number; other values read 0.
        public static double lua_tonumber(IntPtr L, int idx)
        {
            List<object> s = Stack(L);
            int i = idx > 0 ? idx - 1 : s.Count + idx;
            if (i < 0 || i >= s.Count || s[i] == null)
            {
                return 0;
            }
            try
            {
                return Convert.ToDouble(s[i]);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }

    public static class ToLua
    {
        public static void Push(IntPtr L, Enum e)
        {
            LuaDLL.Stack(L).Add(e);
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    // Marks a byte[] member that Lua sees as a Lua string.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class LuaByteBufferAttribute : Attribute
    {
    }

    public struct Lua_Debug
    {
    }
}
