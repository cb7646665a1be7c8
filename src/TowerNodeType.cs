/// <summary>
/// Tower node kinds: Entry is 0, Library 1, Channel 2, Tower 3 and Exit 4.
/// </summary>
public enum TowerNodeType
{
	Entry,
	Library,
	Channel,
	Tower,
	Exit
}
