/*
 * Defines a first-charge reward activity built from FirstChargeReward rows keyed by cnt. Gold and
 * diamond go into a comma-separated money string ordered like the factory's resType list. The
 * charge state comes from json_info: any value other than "0", or the factory's buyVip flag,
 * unlocks every row. statusList records claimed keys as strings.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;
using System;

public class NewbieFeed : GameActivity
{
    public NewbieFeed(CommandDataObjects.ActiveInfo info)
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

        foreach (FirstChargeReward item in FirstChargeReward.items.Values)
        {
            AvtCondition avt = new AvtCondition();
            avt.gameActivityId = info.id;
            avt.mainKey = item.cnt;
            avt.paramKey = 0;
            avt.need = item.cnt;
            avt.award = new AvtAward();

            // Each FindIndex must locate its type, or the -1 index would throw.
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
        // Claimed keys are stored as their decimal text; for example, key 1 matches "1".
        if (statusList.Contains(mainKey + string.Empty))
        {
            b = true;
        }
        return b;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;
        // mainKey is ignored, so all rows unlock together.
        b = json_info != "0" || GameActivityFactory.Instance.buyVip;
        return b;
    }

    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        int i = 1;
        bool b = GameActivityFactory.Instance.buyVip;
        // TryParse overwrites the initial 1. A non-numeric json_info yields 0, which buyVip then
        // lifts to 1.
        int.TryParse(json_info, out i);
        if(i == 0)
        {
            if(b)
            {
                i = 1;
            }
        }
        return i;
    }

    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        // Literal fallback used when no config row matches mainKey.
        string b = "首冲礼包";
        FirstChargeReward lr = FirstChargeReward.create(mainKey);
        if (lr != null)
        {
            b = StrUtil.GetText(lr.content);
        }
        return b;
    }
}
