/*
 * Builds a repeating day-by-day sign-in reward cycle from the activity JSON and decides which day
 * can be claimed. The constructor adds one AvtCondition per day_N key in reward_list.
 * statusList[2] holds the count of days already claimed, and both checks compare a mainKey against
 * it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class CustomSign : GameActivity
{
    public CustomSign(CommandDataObjects.ActiveInfo info) : base(info)
    {
        if(string.IsNullOrEmpty(info.json_info))return;
        var obj = JsonConvert.DeserializeObject<Dictionary<string,object>>(info.json_info);
        if(!obj.ContainsKey("day_count"))return;
        int daycount = int.Parse(obj["day_count"].ToString());
        if(!obj.ContainsKey("reward_list"))return;
        var rewardinfo = JsonConvert.DeserializeObject<Dictionary<string,object>>(obj["reward_list"].ToString());
        // With fewer than three status entries, nothing has been claimed yet, so the count starts
        // at 0.
        int nowDay = statusList.Count <= 2 ? 0 : int.Parse(statusList[2]);
        // Integer division rounds down to the start of the current cycle. For example, day_count 7
        // with 9 days claimed gives 7, so the keys run from 8 to 14.
        int sharange = nowDay / daycount*daycount;
        for (int i = 1; i <= daycount; i++)
        {
            string strkey = "day_" + i;
            if (rewardinfo.ContainsKey(strkey))
            {
                AvtCondition ac= new AvtCondition();
                ac.gameActivityId = info.id;
                ac.mainKey = i+sharange;
                ac.paramKey = 0;
                ac.need = i + sharange;
                ac.award = new AvtAward(rewardinfo[strkey].ToString());
                tasks.Add(ac);
            }
        }
    }
    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool finish = false;
        if (statusList.Count > 2 && mainKey <= int.Parse(statusList[2]))
        {
            finish = true;
        }

        return finish;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        bool canget = false;
        if (statusList.Count > 2)
        {
            // Only the next unclaimed day qualifies, and only while CompareToday on statusList[1]
            // is negative.
            if (mainKey == int.Parse(statusList[2])+1
                && TimeManager.CompareToday(statusList[1], -18000) < 0)
            {
                canget = true;
            }
        }
        else if(mainKey ==1)
        {
            canget = true;
        }

        return canget;
    }
}
