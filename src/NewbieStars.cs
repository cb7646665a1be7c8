/*
 * Defines a star-count reward activity that opens at account creation and has no end. The
 * constructor copies a star total from json_info into the factory's shared stars field, which
 * GetTaskProgress then reads. It also builds one condition per StarsReward row, keyed and gated by
 * its stars count. Gold and diamond go into a money string ordered like the factory's resType
 * list, and statusList records claimed thresholds as strings.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;
using System;

public class NewbieStars : GameActivity
{
    public NewbieStars(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        startTime = PlayerData.Instance.createTime;
        endTime = int.MaxValue;
        // Nothing here catches a parse failure, so a json_info that is not an object of integer
        // values throws out of the constructor.
        Dictionary<string, int> dic = JsonConvert.DeserializeObject<Dictionary<string, int>>(info.json_info);
        if (dic.ContainsKey("stars"))
        {
            int i = dic["stars"];
            // Negative totals are clamped to 0. A missing "stars" key leaves the factory's value
            // as it was.
            i = i >= 0 ? i : 0;
            GameActivityFactory.Instance.stars = i;
        }
        Predicate<ResType> fun1 = delegate (ResType i)
        {
            return i == ResType.Gold;
        };

        Predicate<ResType> fun2 = delegate (ResType i)
        {
            return i == ResType.Diamond;
        };

        foreach (StarsReward item in StarsReward.items.Values)
        {
            AvtCondition avt = new AvtCondition();
            avt.gameActivityId = info.id;
            avt.mainKey = item.stars;
            avt.paramKey = 0;
            avt.need = item.stars;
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
        // Example: with 30 stored stars, thresholds 15 and 30 are reached and 45 is not.
        b = GetTaskProgress(mainKey) >= mainKey;
        return b;
    }

    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        // Reads the shared factory value, so it reflects whatever was written there most recently.
        return GameActivityFactory.Instance.stars;
    }
    
    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        string b = "精英关卡星数要求";
        StarsReward lr = StarsReward.create(mainKey);
        if (lr != null)
        {
            b = StrUtil.GetText(lr.content);
        }
        return b;
    }
}
