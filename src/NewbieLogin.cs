/*
 * Defines a newcomer login-reward activity in which days are claimed in order, one per day, with
 * no end time. LoginReward rows become conditions keyed by days, with gold and diamond packed into
 * a money string ordered like the factory's resType list. statusList[0] holds the last claimed day
 * and statusList[1] a time value passed to TimeManager.CompareToday. With fewer than two entries,
 * only day 1 is claimable. GetTaskProgress reuses CanGet to report the next day once it unlocks.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;
using System;


public class NewbieLogin : GameActivity
{
    public NewbieLogin(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        endTime = int.MaxValue;
        Predicate<ResType> fun1 = delegate (ResType i) 
        {
            return i == ResType.Gold;
        };

        Predicate<ResType> fun2 = delegate(ResType i)
        {
            return i == ResType.Diamond;
        };
        foreach (LoginReward item in LoginReward.items.Values)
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
        // Every day up to the stored count counts as claimed; int.Parse throws if that entry is
        // not a number.
        if (statusList.Count > 1 && mainKey <= int.Parse(statusList[0]))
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
            if(mainKey == int.Parse(statusList[0]) + 1 && TimeManager.CompareToday(statusList[1], -18000) < 0)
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

    public override bool CanReplacement(int mainKey = 0, int paramKey = 0)
    {
        // Missed days cannot be made up in this activity.
        return false;
    }

    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        int i = 1;
        if (statusList.Count > 1)
        {
            i = int.Parse(statusList[0]);
            // Example: with statusList ["3", t] and day 4 claimable, this yields 4; otherwise it
            // yields 3.
            if(CanGet(i + 1,0))
                i++;
        }
        else
        {
            i = 1;
        }
        return i;
    }

    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        string b = "登录天数";
        LoginReward lr = LoginReward.create(mainKey);
        if (lr != null)
        {
            b = StrUtil.GetText(lr.content);
        }
        return b;
    }
}
