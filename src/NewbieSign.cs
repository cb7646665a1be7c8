/*
 * Defines a newcomer daily sign-in activity with the same rule as the login activity: days are
 * claimed in order, one per day. It is built from DailyReward rows keyed by days, with gold and
 * diamond packed into a money string ordered like the factory's resType list. Its statusList is
 * laid out the other way round: index 0 holds the time value for TimeManager.CompareToday and
 * index 1 holds the last signed day.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;
using System;

public class NewbieSign : GameActivity
{
    public NewbieSign(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        endTime = int.MaxValue;
        Predicate<ResType> fun1 = delegate (ResType i)
        {
            return i == ResType.Gold;
        };

        Predicate<ResType> fun2 = delegate (ResType i)
        {
            return i == ResType.Diamond;
        };

        foreach (Data.DailyReward item in Data.DailyReward.items.Values)
        {
            AvtCondition avt = new AvtCondition();
            avt.gameActivityId = info.id;
            avt.mainKey = item.days;
            avt.paramKey = 0;
            avt.need = item.days;
            avt.award = new AvtAward();

            // Each FindIndex must locate its type; a -1 index would throw.
            int[] count = new int[GameActivityFactory.Instance.resType.Count];
            if (item.gold > 0)
            {
                count[GameActivityFactory.Instance.resType.FindIndex(fun1)] = item.gold;
            }
            if (item.diamond > 0)
            {
                count[GameActivityFactory.Instance.resType.FindIndex(fun2)] = item.diamond;
            }
            avt.award.money = count[0] + string.Empty;
            for (int i = 1; i < count.Length; i++)
            {
                avt.award.money += "," + count[i];
            }

            GameActivityFactory.Instance.parseToAvtAward(item.reward, ref avt.award);
            tasks.Add(avt);
        }
    }

    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;
        // Every day up to the count at index 1 counts as signed; int.Parse throws on a non-numeric
        // entry.
        if (statusList.Count > 1 && mainKey <= int.Parse(statusList[1]))
        {
            b = true;
        }
        return b;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;
        if (statusList.Count > 1)
        {
            //当前第一个进度的时间是昨天或之前，则表示今天开始计数，即为可领取
            if (mainKey == int.Parse(statusList[1]) + 1 && TimeManager.CompareToday(statusList[0], -18000) < 0 )
            {
                b = true;
            }
        }
        else if (mainKey == 1)
        {
            b = true;
        }
        return b;

    }
}
