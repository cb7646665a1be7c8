/// <summary>
/// Eight battle kinds, numbered from 0 (PVE) to 7 (CustomPVE) in declaration order.
/// </summary>
public enum BattleType
{
	PVE,
	PVP,
	RaidBoss,
	RaidBossPVP,
	Sula,
	Story,
	WorldBoss,
	CustomPVE
}
