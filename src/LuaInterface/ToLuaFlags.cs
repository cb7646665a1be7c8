/*
 * Bit constants: INDEX_ERROR is 1 and USE_INT64 is 2, so they can be combined with OR.
 */
namespace LuaInterface
{
	public static class ToLuaFlags
	{
		public const int INDEX_ERROR = 1;
		public const int USE_INT64 = 2;
	}
}
