/// <summary>
/// Two lowercase members: world is 0 and guild is 1.
/// </summary>
public enum ChannelType
{
	world,
	guild
}
