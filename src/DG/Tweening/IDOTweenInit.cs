/*
 * SetCapacity returns an IDOTweenInit, which allows configuration calls to be chained.
 */
namespace DG.Tweening
{
	public interface IDOTweenInit
	{
		IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
	}
}
