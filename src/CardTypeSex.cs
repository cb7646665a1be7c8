/// <summary>
/// None is 0, Man is 1 and Female is 2, so each sex is a separate bit.
/// </summary>
public enum CardTypeSex : uint
{
	None = 0u,
	Man = 1u,
	Female = 2u
}
