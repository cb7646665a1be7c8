/// <summary>
/// Unkonwn is 0 and Material 1, running up to Skin at 7. Gold jumps to 201.
/// </summary>
public enum ItemType
{
	Unkonwn,
	Material = 1,
	Item,
	Other,
	Card,
	Equip,
	Gem,
	Skin,
	Gold = 201
}
