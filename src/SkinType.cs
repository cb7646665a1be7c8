/// <summary>
/// Five skin kinds, from Card at 0 to Full at 4.
/// </summary>
public enum SkinType
{
	Card,
	Head,
	Story,
	Skeleton,
	Full
}
