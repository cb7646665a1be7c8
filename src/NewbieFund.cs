/*
 * Defines a level-based fund activity tied to account creation. FoundationReward rows are keyed
 * and gated by lv, with gold and diamond packed into a money string ordered like the factory's
 * resType list. A "0" entry in statusList acts as the unlock marker: CanGet needs it along with a
 * high enough level, AlreadyGet with its default key finds it, and GetTimeContent switches its
 * label and text on it. Claimed levels are recorded as their own strings in the same list.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;
using System;

public class NewbieFund : GameActivity
{
    public NewbieFund(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        startTime = PlayerData.Instance.createTime;
        // Runs after the base constructor, so CanGet sees the statusList the base set up. Without
        // the "0" marker, the window closes 259200 seconds (3 days) after createTime; with it, the
        // window never closes.
        endTime = CanGet() ? int.MaxValue : startTime + 3 * 24 * 60 * 60;
        Predicate<ResType> fun1 = delegate (ResType i)
        {
            return i == ResType.Gold;
        };

        Predicate<ResType> fun2 = delegate (ResType i)
        {
            return i == ResType.Diamond;
        };

        foreach (FoundationReward item in FoundationReward.items.Values)
        {
            AvtCondition avt = new AvtCondition();
            avt.gameActivityId = info.id;
            avt.mainKey = item.lv;
            avt.paramKey = 0;
            avt.need = item.lv;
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
        if (statusList.Contains(mainKey + string.Empty))
        {
            b = true;
        }
        return b;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;
        // Example: with "0" present and the player at level 25, key 20 is claimable and key 30 is
        // not.
        if (statusList.Contains("0") && mainKey <= GetTaskProgress())
        {
            b = true;
        }
        return b;
    }

    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        return PlayerData.Instance.level;
    }

    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        string b = "基金";
        FoundationReward lr = FoundationReward.create(mainKey);
        if (lr != null)
        {
            b = StrUtil.GetText(lr.content);
        }
        return b;
    }

    public override string GetTimeContent()
    {
        //活动时间段
        string startS;
        string endS;
        string timeS;
        string totalS;
        DateTime dt = TimeManager.Timestamp2DateTime(startTime + string.Empty);
        startS = dt.ToString("yyyy/MM/dd H:mm");

        // endTime − 1 shows the last second still inside the window, not the first second after
        // it.
        endS = TimeManager.Timestamp2DateTime((endTime - 1) + string.Empty).ToString("yyyy/MM/dd H:mm");

        timeS = startS + " ~ " + endS;
        // AlreadyGet() uses key 0, so this tests for the same "0" marker that CanGet checks.
        if (AlreadyGet())
        {
           timeS = StrUtil.GetText("str_10450");
        }

        // This initial label is always overwritten by one of the branches below.
        totalS = "购买时间";
        if (AlreadyGet())
        {
            totalS = StrUtil.GetText("str_10460");
        }
        else
        {
            totalS = StrUtil.GetText("str_10459");
        }

        return totalS + ": " + timeS;
    }
}
