/// <summary>
/// Card color values, as CardTypeColor's bits map them: C 1, UC 2, R 3, UR 4, SR 5.
/// </summary>
public enum CardColor
{
	C = 1,
	UC,
	R,
	UR,
	SR
}
