/// <summary>
/// Guide identifiers numbered from 0 (Main) to 17 (FriendSupport). Each member carries an EnumName
/// with a lowercase key and an empty second string. For example, Tower1 to Tower3 map to tower1 to
/// tower3.
/// </summary>
public enum GuideType
{
	[EnumName("main", "")]
	Main,
	[EnumName("pvp", "")]
	PVP,
	[EnumName("rankup", "")]
	RankUp,
	[EnumName("rankitem", "")]
	RankItem,
	[EnumName("equipone", "")]
	EquipOne,
	[EnumName("shoumo", "")]
	Shoumo,
	[EnumName("zhenduo", "")]
	Zhenduo,
	[EnumName("phonebind", "")]
	PhoneBind,
	[EnumName("pveequip", "")]
	PveEquip,
	[EnumName("pverank", "")]
	PveRank,
	[EnumName("sula", "")]
	Sula,
	[EnumName("sula2", "")]
	Sula2,
	[EnumName("tower1", "")]
	Tower1,
	[EnumName("tower2", "")]
	Tower2,
	[EnumName("tower3", "")]
	Tower3,
	[EnumName("adv", "")]
	Adv,
	[EnumName("cardpick1", "")]
	CardPick1,
	[EnumName("friendsupport", "")]
	FriendSupport
}
