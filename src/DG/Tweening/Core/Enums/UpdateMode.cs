/*
 * Internal update modes: Update is 0, Goto 1 and IgnoreOnUpdate 2.
 */
namespace DG.Tweening.Core.Enums
{
	internal enum UpdateMode
	{
		Update,
		Goto,
		IgnoreOnUpdate
	}
}
