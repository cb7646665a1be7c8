/// <summary>
/// Twelve target filters, from None at 0 to AllUnits at 11.
/// </summary>
public enum TargetFilter
{
	None,
	Self,
	AllTeamMembers,
	AllEnemies,
	NearestEnemy,
	FarthestMember,
	InRange,
	TeammateInRange,
	LowHp,
	NearestEnemiesInLines,
	LowHpEnemy,
	AllUnits
}
