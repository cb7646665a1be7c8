/*
 * Loop styles: Restart is 0, Yoyo 1 and Incremental 2.
 */
namespace DG.Tweening
{
	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}
}
