/*
 * Event operations: None is 0, Add 1 and Sub 2.
 */
namespace LuaInterface
{
	public enum EventOp
	{
		None,
		Add,
		Sub
	}
}
