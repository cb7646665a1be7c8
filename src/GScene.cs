/// <summary>
/// Scene identifiers, numbered from 0 (None) to 29 (GoldAdventure) in declaration order.
/// </summary>
public enum GScene
{
	None,
	Main,
	CardList,
	CardDetail,
	Team,
	CardDraw,
	Guild,
	Map,
	PVP,
	VIP,
	RankList,
	Inventory,
	Shop,
	MailBox,
	Adventure,
	Library,
	SuLa,
	Sponsor,
	Holiday,
	Tower,
	DailyTask,
	Devil,
	InventoryCard,
	MapSpring,
	Gift,
	Friend,
	Achievement,
	MonthLogin,
	Gem,
	GoldAdventure
}
