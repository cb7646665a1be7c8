/*
 * Builds returning-player gifts as two private lists keyed by days offline: free ones from
 * PlayerReturnGiftFree and paid ones from PlayerReturnGiftCost. curCondition reads
 * PlayerData.Instance.recallInfo and picks the free gift until it is taken, then the paid one. It
 * matches the offline day count, or else falls back to the entry whose day equals the list length.
 * AlreadyGet, CanGet and IsShow read only recallInfo flags, where paramKey 0 means free and 1
 * means paid.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class Recall : GameActivity
{

	//老玩家回归
	private List<AvtCondition> freeGift = new List<AvtCondition>();
	private List<AvtCondition> costGift = new List<AvtCondition>();

	public Recall (CommandDataObjects.ActiveInfo info) : base(info)
	{
		useType = GameActivityFactory.UseType.Recall;

		//初始化回归礼包
		//---------------免费-------------------
		Data.PlayerReturnGiftFree.create (0);
		foreach (Data.PlayerReturnGiftFree bx in Data.PlayerReturnGiftFree.items.Values)
		{
			AvtCondition tCond = new AvtCondition();
			tCond.gameActivityId = info.id;
			// paramKey 0 marks free entries, and the paid loop uses 1, so the lookups in
			// curCondition can tell them apart.
			tCond.mainKey = bx.left_day;//已离线天数
			tCond.paramKey = 0;
			tCond.award = new AvtAward();

			// Money is one comma-joined count per resType entry, in that list's order, with exp
			// also mapped into its own slot.
			int[] tmpMoney = new int[GameActivityFactory.Instance.resType.Count];
			if(bx.gold > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Gold;})] = bx.gold;
			}
			if(bx.jewel > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Diamond;})] = bx.jewel;
			}
			if(bx.sula_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.SuLaPoint;})] = bx.sula_coin;
			}
			if(bx.pvp_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.PvpPoint;})] = bx.pvp_coin;
			}
			if(bx.ap > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Ap;})] = bx.ap;
			}
			if(bx.guild_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.GuildPoint;})] = bx.guild_coin;
			}
			if(bx.exp > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Exp;})] = bx.exp;
			}
			tCond.award.money = tmpMoney[0]+"";

			for(int i = 1;i<tmpMoney.Length;i++)
			{
				tCond.award.money += ","+tmpMoney[i];
			}

			GameActivityFactory.Instance.parseToAvtAward(bx.hero_list,bx.item_list,bx.eqp_list,ref tCond.award);


			freeGift.Add(tCond);
		}


		//--------------付费--------------------
		Data.PlayerReturnGiftCost.create (0);
		foreach (Data.PlayerReturnGiftCost bx in Data.PlayerReturnGiftCost.items.Values)
		{
			AvtCondition tCond = new AvtCondition();
			tCond.gameActivityId = info.id;
			tCond.mainKey = bx.left_day;//已离线天数
			tCond.paramKey = 1;
			tCond.award = new AvtAward();

			int[] tmpMoney = new int[GameActivityFactory.Instance.resType.Count];
			if(bx.gold > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Gold;})] = bx.gold;
			}
			if(bx.jewel > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Diamond;})] = bx.jewel;
			}
			if(bx.sula_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.SuLaPoint;})] = bx.sula_coin;
			}
			if(bx.pvp_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.PvpPoint;})] = bx.pvp_coin;
			}
			if(bx.ap > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Ap;})] = bx.ap;
			}
			if(bx.guild_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.GuildPoint;})] = bx.guild_coin;
			}
			if(bx.exp > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Exp;})] = bx.exp;
			}
			tCond.award.money = tmpMoney[0]+"";

			for(int i = 1;i<tmpMoney.Length;i++)
			{
				tCond.award.money += ","+tmpMoney[i];
			}
			GameActivityFactory.Instance.parseToAvtAward(bx.hero_list,bx.item_list,bx.eqp_list,ref tCond.award);


			costGift.Add(tCond);
		}
	}

	public AvtCondition curCondition
	{
		get{
			CommandDataObjects.RecallInfoResponce info = PlayerData.Instance.recallInfo;

			// offline_time is in seconds, and TimeSpan.Days truncates, so 180000 seconds (2 days
			// and 2 hours) counts as 2 days.
			TimeSpan ts = new TimeSpan(0,0,0,info.offline_time);
			int leftDays = ts.Days ; //离线天数

			AvtCondition tCond = null;
			if(info.free == 0) //未领取免费
			{
				tCond = freeGift.Find((g) => { return g.paramKey == 0 && g.mainKey == leftDays;});
				if(tCond == null) //大于全部天数，找到最后按时间
				{
					// The fallback takes the entry whose day equals the list length: with free
					// gifts for days 1 to 7, a player away 10 days gets day 7's gift.
					tCond = freeGift.Find((g) => { return g.paramKey == 0 && g.mainKey == freeGift.Count;});
				}
			}
			else
			{
				tCond = costGift.Find((g) => {return g.paramKey == 1 && g.mainKey == leftDays;});
				if(tCond == null) //大于全部天数，找到最后按时间
				{
					tCond = costGift.Find((g) => {return g.paramKey == 1 && g.mainKey == costGift.Count;});
				}
			}

			// When no lookup matches, an empty condition with an empty award is returned, so
			// callers never receive null.
			if(tCond == null) //一个活动也没有
			{
				tCond = new AvtCondition();
				tCond.award = new AvtAward();
			}

			return tCond;
		}
	}


	public override bool AlreadyGet (int mainKey = 0, int paramKey = 0)
	{
		bool already = false;
		if(paramKey == 0) //免费
		{
			already = PlayerData.Instance.recallInfo.free == 1;
		}
		else if(paramKey == 1)//付费
		{
			already = PlayerData.Instance.recallInfo.pay == 1;
		}
		return already;
	}

	public override bool CanGet (int mainKey = 0, int paramKey = 0)
	{
		bool canGet = false;

		if(paramKey == 0) //免费
		{
			canGet = PlayerData.Instance.recallInfo.free == 0;
		}
		else if(paramKey == 1)//付费
		{
			// The paid gift becomes claimable once the free flag records the free gift as taken.
			canGet = PlayerData.Instance.recallInfo.free == 1;

		}
		return canGet;
	}

	public override int GetTaskProgress (int mainKey = 0, int paramKey = 0)
	{
		//条件进度
		return 0;
	}

	public override string GetTaskContent (int mainKey = 0, int paramKey = 0)
	{
		string content = "---";
		return content;
	}
	public int GetCost(int day)
	{
		// GetCost looks up the row created with day, then the row created with the table's item
		// count, and keeps 2000 only when both return null.
		int cost = 2000;
		Data.PlayerReturnGiftCost gift = Data.PlayerReturnGiftCost.create (day);

		if(gift == null)
		{
			gift = Data.PlayerReturnGiftCost.create (Data.PlayerReturnGiftCost.items.Count);
		}
		if(gift != null)
		{
			cost = gift.cost;
		}
		return cost;
	}
	public override bool IsShow()
	{
		// Shown only to recall players who still have at least one of the two gifts unclaimed.
		return (PlayerData.Instance.recallInfo.pay == 0 || PlayerData.Instance.recallInfo.free == 0)
			&& 			 PlayerData.Instance.recallInfo.is_recall_player == 1;
	}
}
