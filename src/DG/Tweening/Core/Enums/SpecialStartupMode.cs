/*
 * None is 0, and the other four name look-at, shake, punch and camera-shake startup modes.
 */
namespace DG.Tweening.Core.Enums
{
	internal enum SpecialStartupMode
	{
		None,
		SetLookAt,
		SetShake,
		SetPunch,
		SetCameraShakePosition
	}
}
