/// <summary>
/// Rarity tiers C through SR use the single bits 2 through 32, and None is 0.
/// </summary>
public enum CardTypeColor : uint
{
	None = 0u,
	C = 2u,
	UC = 4u,
	R = 8u,
	UR = 16u,
	SR = 32u
}
