/*
 * Native callback shape that takes a Lua state pointer and returns an int.
 */
using System;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr luaState);
}
