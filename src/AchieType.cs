/// <summary>
/// Achievement categories numbered by declaration order: Upgrade is 0, Collect 1, Battle 2.
/// </summary>
public enum AchieType
{
	Upgrade,
	Collect,
	Battle
}
