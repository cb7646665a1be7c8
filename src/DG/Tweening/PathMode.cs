/*
 * Ignore is 0, and the others select 3D, top-down 2D or side-scroller 2D paths.
 */
namespace DG.Tweening
{
	public enum PathMode
	{
		Ignore,
		Full3D,
		TopDown2D,
		Sidescroller2D
	}
}
