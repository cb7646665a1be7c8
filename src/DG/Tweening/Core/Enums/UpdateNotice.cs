/*
 * Notices sent with an update: None is 0 and RewindStep is 1.
 */
namespace DG.Tweening.Core.Enums
{
	public enum UpdateNotice
	{
		None,
		RewindStep
	}
}
