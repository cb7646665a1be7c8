/*
 * Static holder for one shared byte array marked with LuaByteBuffer.
 */
using LuaInterface;

public static class TestProtol
{
	[LuaByteBuffer]
	public static byte[] data;
}
