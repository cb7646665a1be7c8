/*
 * Red-packet box activity paid with SpringCoin. Each Festival2017Box row becomes a task, with
 * mainKey set to the row id and paramKey to its type_id. Each task carries gold, jewel (in the
 * Diamond slot) and item rewards. Claimability compares the coin count against expInfo.consume,
 * and progress reports that coin count directly.
 */
using UnityEngine;

public class SpringRedPacket : AwardBoxAvt
{
	//红包活动
	public SpringRedPacket (CommandDataObjects.ActiveInfo info) : base(info)
	{
		consumeType = ResType.SpringCoin;

		//初始化活动奖励
		Data.Festival2017Box.create (0);
		foreach (Data.Festival2017Box bx in Data.Festival2017Box.items.Values)
		{
			AvtCondition tCond = new AvtCondition();
			tCond.gameActivityId = info.id;
			tCond.mainKey = bx.id;
			tCond.paramKey = bx.type_id;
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
			tCond.award.money = tmpMoney[0]+"";

			for(int i = 1;i<tmpMoney.Length;i++)
			{
				tCond.award.money += ","+tmpMoney[i];
			}

			GameActivityFactory.Instance.parseToAvtAward(bx.item,ref tCond.award);


			tasks.Add(tCond);
		}
	}

	public override bool AlreadyGet (int mainKey = 0, int paramKey = 0)
	{
		bool already = false;
		return already;
	}

	public override bool CanGet (int mainKey = 0, int paramKey = 0)
	{
		// With consume 100, holding 100 coins allows a claim and 99 does not.
		bool canGet = Util.ResCount(ResType.SpringCoin)>= expInfo.consume;
		return canGet;
	}

	public override int GetTaskProgress (int mainKey = 0, int paramKey = 0)
	{
		//条件进度
		return Util.ResCount(ResType.SpringCoin);
	}

	public override string GetTaskContent (int mainKey = 0, int paramKey = 0)
	{
		string content = "---";
		return content;
	}
}
