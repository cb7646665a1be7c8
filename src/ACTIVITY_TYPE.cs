/// <summary>
/// Kinds of activity, numbered by declaration order from 0 (NONE) upward.
/// </summary>
public enum ACTIVITY_TYPE
{
	NONE,
	NOTICE,
	DaysTasks,
	TIME,
	PROGRESS,
	TILI_QINGXIAO,
	XUNLUO_ZHENGDUN,
	DOUJICHANG_WANGZHE,
	SANYAO_XINGCHENGSHANGTUAN,
	MANPOSHENG_JIANGLING,
	TIAOZHAO_SHICHANG,
	LIEMO_LIESHOU,
	LIEMO_WANGZHE,
	NEWBIE_LOGIN,
	NEWBIE_LEVELUP,
	NEWBIE_STARS,
	NEWBIE_FUND,
	NEWBIE_FEED,
	NEWBIE_SIGN,
	NEWBIE_AP,
	Demon_Challenge,
	Max_Level,
	Gift,
	SAKURA_PVE,
	Recall,
	Fund,
	Spring_Battle,
	Spring_RedPacket,
	QuestionAnswer,
	Cultivate_Discount,
	/// <summary>
	/// TowerMatches is pinned to 31, so no member has code 30, and the members after it go on from
	/// 32 (Sula_TrippyForrest) to 44 (Custom_PVE).
	/// </summary>
	TowerMatches = 31,
	Sula_TrippyForrest,
	Sula_Welfare_AP,
	Sula_Welfare_Challenge_Gold,
	Sula_Welfare_Challenge_SulaCoin,
	Sula_Welfare_Quarter_Gold,
	Sula_Welfare_Quarter_SulaCoin,
	TILI_QINGXIAO_JP,
	DOUJICHANG_WANGZHE_JP,
	Demon_Fight_JP,
	Diamond_Shop,
	Adventure_Gold,
	Custom_Sign,
	Custom_PVE
}
