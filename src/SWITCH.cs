/// <summary>
/// Values of the server's switch flags.
/// </summary>
public enum SWITCH
{
	close = 0,
	open = 1
}
