/*
 * Hook signature: a Lua state pointer plus a Lua_Debug record passed by reference.
 */
using System;

namespace LuaInterface
{
	public delegate void LuaHook(IntPtr L, ref Lua_Debug ar);
}
