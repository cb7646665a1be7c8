/*
 * Models a purchasable fund whose reward tiers, one per row of SecondFoundationReward, become
 * tasks keyed by day count. The buying window opens at the later of the activity start and the
 * player's creation time. It lasts five days, or never ends once bought. Claim state comes only
 * from statusList: entry 0 is "1" after purchase, entry 1 holds the last claimed day, and entry 2
 * is a time string checked against today. AlreadyGet, CanGet and GetTaskProgress all read that
 * list, and GetTaskProgress calls CanGet to decide whether the next day counts.
 */
using UnityEngine;
using System;

public class Fund: GameActivity
{
	public Fund(CommandDataObjects.ActiveInfo info) : base(info)
	{
		//初始化开始时刻和结束时刻，优先使用时间区间
		if (PlayerData.Instance.createTime > startTime)
		{
			startTime = PlayerData.Instance.createTime;
		}
		if(AlreadyGet(0,0))
		{
			endTime = int.MaxValue;
		}
		else
		{
			// 5*24*60*60 is 432000 seconds, so a start of 1000 gives an end of 433000.
			endTime = startTime + 5*24*60*60;
		}

		//初始化活动奖励
		Data.SecondFoundationReward.create(0);
		foreach (Data.SecondFoundationReward bx in Data.SecondFoundationReward.items.Values)
		{
			AvtCondition tCond = new AvtCondition();
			tCond.gameActivityId = info.id;
			tCond.mainKey = bx.days;
			tCond.paramKey = 0;
			tCond.need = bx.days;
			tCond.award = new AvtAward();

			// Money is stored as one comma-joined count per resType entry, in that list's order,
			// with zero for absent types; for six types and only gold 500 in slot 4 this gives
			// "0,0,0,0,500,0".
			int[] tmpMoney = new int[GameActivityFactory.Instance.resType.Count];
			if(bx.guild_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.GuildPoint;})] = bx.guild_coin;
			}
			if(bx.pvp_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.PvpPoint;})] = bx.pvp_coin;
			}
			if(bx.diamond > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Diamond;})] = bx.diamond;
			}
			if(bx.ap > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Ap;})] = bx.ap;
			}
			if(bx.gold > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.Gold;})] = bx.gold;
			}
			if(bx.sula_coin > 0)
			{
				tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i)=>{return i == ResType.SuLaPoint;})] = bx.sula_coin;
			}
			tCond.award.money = tmpMoney[0]+"";

			for(int i = 1;i<tmpMoney.Length;i++)
			{
				tCond.award.money += ","+tmpMoney[i];
			}

			GameActivityFactory.Instance.parseToAvtAward(bx.reward,ref tCond.award);
			tasks.Add(tCond);
		}
	}

	//status = 1 表示购买成功
	//status = x 表示第 x 天领取成功
	public override bool AlreadyGet (int mainKey = 0, int paramKey = 0)
	{
		bool already = false;

		if(mainKey == 0)
		{
			already = statusList.Count > 0 && statusList[0] == "1";
		}
		else
		{
			// Needs all three entries; day x counts as claimed when x is at most the last claimed
			// day, so with entry 1 of "3" days 1 to 3 report true.
			already = statusList.Count > 2 && mainKey <= int.Parse(statusList[1]);
		}

		return already;
	}

	public override bool CanGet (int mainKey = 0, int paramKey = 0)
	{
		bool canGet = false;

		// Key 0, the purchase, is always claimable; day 1 needs only the purchase flag; any later
		// day must be exactly one past the last claimed day, and CompareToday on entry 2 must be
		// negative with a -18000 second offset.
		if(mainKey == 0)
		{
			canGet = true;
		}
		else if (mainKey == 1 && statusList.Count>0 && statusList[0] == "1")
		{
			// 购买第下一天领取第一张，之后逐天累加
			canGet = true;
		}
		else if (statusList.Count > 2 && mainKey == int.Parse(statusList[1])+1 &&
			TimeManager.CompareToday(statusList[2],-18000) < 0)
		{
			// 在领取时间为当天5点
			canGet = true;
		}

		return canGet;
	}

	public override int GetTaskProgress (int mainKey = 0, int paramKey = 0)
	{
		// Gives 0 before purchase and 1 right after purchase; after that it is the last claimed
		// day, plus one when the next day is claimable, so entry 1 of "3" with day 4 open gives 4.
		int progress = 0;

		//条件进度
		if(statusList.Count == 0)
		{
			// 还未购买，进度为0
			progress = 0;
		}
		else if(statusList.Count > 2)
		{
			// 已领取，进度为天数
			progress = int.Parse(statusList[1]);
			// 当天可领取，进度+1
			if(CanGet(progress+1,0))
			{
				progress++;
			}
		}
		else
		{
			// 购买后，进度为1
			progress = 1;
		}

		return progress;
	}

	public override string GetTaskContent (int mainKey = 0, int paramKey = 0)
	{
		string content = "基金";

		Data.SecondFoundationReward cData = Data.SecondFoundationReward.create(mainKey);
		if(cData != null)
		{
			content = StrUtil.GetText(cData.content);
		}

		return content;
	}

	public override string GetTimeContent ()
	{
		System.DateTime startTimeDateTime = TimeManager.Timestamp2DateTime(startTime.ToString());
		string startTimeString = startTimeDateTime.ToString("yyyy/MM/dd H:mm");

		string endTimeString = TimeManager.Timestamp2DateTime((endTime-1).ToString()).ToString("yyyy/MM/dd H:mm");


		string completeTimeString = startTimeString + " ~ " + endTimeString;
		if(AlreadyGet (0,0))
		{
			completeTimeString =StrUtil.GetText ("str_10450");
		}

		string displayString = "购买时间";
		if (AlreadyGet (0, 0)) {
			displayString = StrUtil.GetText("str_10460");
		} else {
			displayString = StrUtil.GetText("str_10459");
		}

		return displayString + ": "+ completeTimeString;
	}

}
