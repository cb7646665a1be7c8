/// <summary>
/// Class values are distinct powers of two from 2 to 32, and no member has the value 1.
/// </summary>
public enum CardTypeClass : uint
{
	None = 0u,
	Pastor = 2u,
	Warrior = 4u,
	Archer = 8u,
	Mage = 16u,
	Knight = 32u
}
