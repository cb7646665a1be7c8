/// <summary>
/// Exposes the UnityEngine.PlayMode enum to Lua. Register declares two named values, each backed by
/// a getter callback, plus an IntToEnum function, and each callback pushes one enum value onto the
/// Lua stack.
/// </summary>
public class UnityEngine_PlayModeWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginEnum(typeof(UnityEngine.PlayMode));
		L.RegVar("StopSameLayer", get_StopSameLayer, null);
		L.RegVar("StopAll", get_StopAll, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_StopSameLayer(System.IntPtr L)
	{
		LuaInterface.ToLua.Push(L, UnityEngine.PlayMode.StopSameLayer);
		// Returning 1 tells Lua the callback left one result on the stack.
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_StopAll(System.IntPtr L)
	{
		LuaInterface.ToLua.Push(L, UnityEngine.PlayMode.StopAll);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int IntToEnum(System.IntPtr L)
	{
		// The Lua number is truncated toward zero (1.7 becomes 1), and the cast below does not
		// check the value, so 5 yields an unnamed PlayMode 5.
		int arg0 = (int)LuaInterface.LuaDLL.lua_tonumber(L, 1);
		UnityEngine.PlayMode o = (UnityEngine.PlayMode)arg0;
		LuaInterface.ToLua.Push(L, o);
		return 1;
	}
}
