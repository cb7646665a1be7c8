/// <summary>
/// Five achievement kinds, numbered 0 to 4 in declaration order.
/// </summary>
public enum SDKAchievementType
{
	Card_Count_30,
	PVP_Count_50,
	Lv_20,
	PVE_Box_24,
	Card_Star_6_Count_5
}
