/// <summary>
/// Starts at 1: Normal is 1, Elite 2 and Boss 3, and no member is 0.
/// </summary>
public enum StageType
{
	Normal = 1,
	Elite,
	Boss
}
