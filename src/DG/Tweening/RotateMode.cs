/*
 * Rotation modes: Fast is 0, FastBeyond360 1, WorldAxisAdd 2 and LocalAxisAdd 3.
 */
namespace DG.Tweening
{
	public enum RotateMode
	{
		Fast,
		FastBeyond360,
		WorldAxisAdd,
		LocalAxisAdd
	}
}
