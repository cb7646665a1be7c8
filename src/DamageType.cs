/// <summary>
/// None is 0, and Physical, Spell, Posion, Heat and Cure take the values 1 to 5.
/// </summary>
public enum DamageType
{
	None,
	Physical,
	Spell,
	Posion,
	Heat,
	Cure
}
