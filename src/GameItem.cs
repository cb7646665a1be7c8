/// <summary>
/// Resource ids of award rows {201, id, count}; they follow ResType.
/// </summary>
public class GameItem
{
	public enum ID
	{
		gold = (int)ResType.Gold,
		diamond = (int)ResType.Diamond,
		pvp = (int)ResType.PvpPoint
	}
}
