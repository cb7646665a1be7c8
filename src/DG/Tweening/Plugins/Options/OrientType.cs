/*
 * None is 0, followed by ToPath, LookAtTransform and LookAtPosition as 1 to 3.
 */
namespace DG.Tweening.Plugins.Options
{
	public enum OrientType
	{
		None,
		ToPath,
		LookAtTransform,
		LookAtPosition
	}
}
