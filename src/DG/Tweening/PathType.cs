/*
 * Path interpolation kinds: Linear is 0 and CatmullRom is 1.
 */
namespace DG.Tweening
{
	public enum PathType
	{
		Linear,
		CatmullRom
	}
}
