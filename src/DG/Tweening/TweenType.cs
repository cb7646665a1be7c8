/*
 * Kinds of tween: Tweener is 0, Sequence 1 and Callback 2.
 */
namespace DG.Tweening
{
	public enum TweenType
	{
		Tweener,
		Sequence,
		Callback
	}
}
