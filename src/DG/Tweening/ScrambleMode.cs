/*
 * None is 0 and Custom is 5. The members in between name character sets.
 */
namespace DG.Tweening
{
	public enum ScrambleMode
	{
		None,
		All,
		Uppercase,
		Lowercase,
		Numerals,
		Custom
	}
}
