/// <summary>
/// load flag of a rank item on a card: 0 not put on, 1 put on.
/// </summary>
public enum EquipState
{
	No,
	Yes
}
