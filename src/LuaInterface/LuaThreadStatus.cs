/*
 * Starts with LUA_YIELD at 1, so the error codes run from LUA_ERRRUN (2) to LUA_ERRERR (5).
 */
namespace LuaInterface
{
	public enum LuaThreadStatus
	{
		LUA_YIELD = 1,
		LUA_ERRRUN,
		LUA_ERRSYNTAX,
		LUA_ERRMEM,
		LUA_ERRERR
	}
}
