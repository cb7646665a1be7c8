/*
 * Five internal filter modes, numbered from 0 (All) to 4 (DOGetter).
 */
namespace DG.Tweening.Core.Enums
{
	internal enum FilterType
	{
		All,
		TargetOrId,
		TargetAndId,
		AllExceptTargetsOrIds,
		DOGetter
	}
}
