/*
 * DoNothing, EnableThenPlay and IgnoreDisabledState take the values 0, 1 and 2.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState
	}
}
