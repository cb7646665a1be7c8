/// <summary>
/// Resource ids. The values 0 to 15 run in order, then ids jump to the 500000s and 600000s. A
/// member without a value takes the previous member's value plus one, so DiamondDrawTenItem is
/// 500013.
/// </summary>
public enum ResType
{
	None,
	Gold,
	Diamond,
	TeamExp,
	GuildPoint,
	GuildShares,
	PvpPoint,
	SkillPoint,
	Ap,
	SuLaPoint,
	Exp,
	FriendshipValue,
	SkillBook,
	LeftCount,
	SuLaCount,
	PlayerExp,
	DiamondDrawOneItem = 500012,
	DiamondDrawTenItem,
	CircusCoin = 500019,
	SuLaPatrolItem,
	VIPExp = 600021,
	GuildContribution = 600019,
	SakuraCoin = 600022,
	SpringCoin = 600024,
	SubstituteSR = 500023,
	SubstituteUR,
	GemKey = 500025,
	TowerCoin,
	LuckyCoin = 600023
}
