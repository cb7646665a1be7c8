/*
 * Defines a newcomer stamina activity with three daily claims, each granting 60 Ap and none of
 * them expiring. Keys 1 to 3 map to the server-time windows 11–13, 17–19 and 21–23 in CanGet.
 * CanReplacement allows a make-up once a window's closing hour has passed. statusList carries
 * per-key claim flags at indices 1 to 3 and a replacement count at index 4.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;
using System;

public class NewbieAp : GameActivity
{
    public NewbieAp(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        endTime = int.MaxValue;
        Predicate<ResType> fun1 = delegate (ResType i)
        {
            return i == ResType.Ap;
        };
        // Keys run 1 to 3. They match the branches in CanGet and CanReplacement and the flag
        // positions in statusList.
        for (int i = 1; i < 4; i++)
        {
            AvtCondition avt = new AvtCondition();
            avt.gameActivityId = info.id;
            avt.mainKey = i;
            avt.paramKey = 0;
            avt.need = i;
            avt.award = new AvtAward();

            int[] count = new int[GameActivityFactory.Instance.resType.Count];
            count[GameActivityFactory.Instance.resType.FindIndex(fun1)] = 60;

            avt.award.money = count[0] + string.Empty;
            for (int j = 1; j < count.Length; j++)
            {
                avt.award.money += "," + count[j];
            }

            tasks.Add(avt);
        }
    }

    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;

        // Flags are indexed by the key itself, so index 0 is never read here. A list too short to
        // reach the key means not claimed.
        if (statusList.Count > mainKey && statusList[mainKey] == "1")
        {
            b = true;
        }

        return b;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;
        DateTime d = TimeManager.Instance.NowDateServer;

        if (mainKey == 1)
        {
            // Windows are built from today's server date; any key outside 1 to 3 falls through as
            // false.
            b = TimeManager.IsInTime(new DateTime(d.Year, d.Month, d.Day, 11, 0, 0), new DateTime(d.Year, d.Month, d.Day, 13, 0, 0));
        }
        else if (mainKey == 2)
        {
            b = TimeManager.IsInTime(new DateTime(d.Year, d.Month, d.Day, 17, 0, 0), new DateTime(d.Year, d.Month, d.Day, 19, 0, 0));
        }
        else if (mainKey == 3)
        {
            b = TimeManager.IsInTime(new DateTime(d.Year, d.Month, d.Day, 21, 0, 0), new DateTime(d.Year, d.Month, d.Day, 23, 0, 0));
        }

        return b;
    }

    public override bool CanReplacement(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;
        DateTime d = TimeManager.Instance.NowDateServer;
        int addDay = 0;
        // Before Today plus 5 hours, the deadlines shift back a day. At that point key 3 compares
        // against Today + 23 − 24 hours, so a window from the previous evening still counts as
        // over.
        if(TimeManager.CompareTime(d,TimeManager.Instance.Today.AddHours(5)) < 0)
        {
            addDay = -24;
        }
        if (mainKey == 1)
        {
            // Only checks that the window's closing hour has passed; claim flags are not consulted
            // here.
            b = TimeManager.CompareTime(d, TimeManager.Instance.Today.AddHours(13 + addDay)) > 0;
        }
        else if (mainKey == 2)
        {
            b = TimeManager.CompareTime(d, TimeManager.Instance.Today.AddHours(19 + addDay)) > 0;
        }
        else if (mainKey == 3)
        {
            b = TimeManager.CompareTime(d, TimeManager.Instance.Today.AddHours(23 + addDay)) > 0;
        }
        return b;
    }

    public int replacementCount
    {
        get
        {
            int i = 0;
            if (statusList.Count > 4)
            {
                // Stays 0 when index 4 is missing or is not a number.
                int.TryParse(statusList[4], out i);
            }
            return i;
        }
    }
}
