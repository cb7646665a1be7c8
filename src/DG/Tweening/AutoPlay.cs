/*
 * None is 0 and All is 3. The middle two select sequences or tweeners.
 */
namespace DG.Tweening
{
	public enum AutoPlay
	{
		None,
		AutoPlaySequences,
		AutoPlayTweeners,
		All
	}
}
