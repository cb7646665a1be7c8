/*
 * Diamond shop activity that reads a discount window, a show-discount flag and an entry window
 * from the JSON info. Only the entry window decides whether the activity is active. A missing
 * discount key leaves that bound at int.MaxValue. A parse exception is logged, and the remaining
 * fields keep their defaults.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class DiamondShop : GameActivity
{
    public bool showDiscountTm;
    public int discountStartTm = int.MaxValue;
    public int discountEndTm = int.MaxValue;
    public int entryStartTm;
    public int entryEndTm;

    public DiamondShop(CommandDataObjects.ActiveInfo info) : base(info)
    {
        try
        {
            var obj = JsonConvert.DeserializeObject<Dictionary<string, string>>(info.json_info);
            if (obj.ContainsKey("discount_start_time"))
            {
                int.TryParse(obj["discount_start_time"], out discountStartTm);
            }

            if (obj.ContainsKey("discount_end_time"))
            {
                int.TryParse(obj["discount_end_time"], out discountEndTm);
            }

            if (obj.ContainsKey("is_show_discount_time"))
            {
                int flag;
                int.TryParse(obj["is_show_discount_time"], out flag);
                // Only the value 1 turns the flag on. Any other value, or an unparseable one,
                // leaves it off.
                showDiscountTm = flag == 1;
            }

            if (obj.ContainsKey("start_time"))
            {
                int.TryParse(obj["start_time"], out entryStartTm);
            }

            if (obj.ContainsKey("end_time"))
            {
                int.TryParse(obj["end_time"], out entryEndTm);
            }
        }
        catch (Exception exception)
        {
            Debug.Log(exception);
        }
    }

    public override bool InActiveTm()
    {
        int nowTm = TimeManager.Instance.NowIntServer;
        // The activity is active when the server time lies between entryStartTm and entryEndTm,
        // with both ends included.
        return nowTm >= entryStartTm && !(nowTm > entryEndTm);
    }
}
