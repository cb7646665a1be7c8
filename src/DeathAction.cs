/// <summary>
/// Normal is 0, followed by Fall, Up and Rotate as 1 to 3.
/// </summary>
public enum DeathAction
{
	Normal,
	Fall,
	Up,
	Rotate
}
