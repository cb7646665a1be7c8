/*
 * Update timings: Normal is 0, Late 1 and Fixed 2.
 */
namespace DG.Tweening
{
	public enum UpdateType
	{
		Normal,
		Late,
		Fixed
	}
}
