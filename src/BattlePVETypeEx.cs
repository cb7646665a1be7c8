/// <summary>
/// PVE variant codes: Nomral is 0, Sakura 1 and Spring 2.
/// </summary>
public enum BattlePVETypeEx
{
	Nomral,
	Sakura,
	Spring
}
