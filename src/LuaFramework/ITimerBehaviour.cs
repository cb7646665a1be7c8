/*
 * Implementers expose one parameterless TimerUpdate method.
 */
namespace LuaFramework
{
	public interface ITimerBehaviour
	{
		void TimerUpdate();
	}
}
