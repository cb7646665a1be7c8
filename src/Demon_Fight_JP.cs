/*
 * Activity that reads its own start_time and end_time from the JSON info and shows them instead of
 * the base time text. A parse exception is logged, and any time not yet read stays 0.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class Demon_Fight_JP : GameActivity
{
    public int demonStartTime;
    public int demonEndTime;

    public Demon_Fight_JP(CommandDataObjects.ActiveInfo info) : base(info)
    {
        try
        {
            var obj = JsonConvert.DeserializeObject<Dictionary<string, string>>(info.json_info);
            if (obj.ContainsKey("start_time"))
            {
                int.TryParse(obj["start_time"], out demonStartTime);
            }

            if (obj.ContainsKey("end_time"))
            {
                int.TryParse(obj["end_time"], out demonEndTime);
            }
        }
        catch (Exception exception)
        {
            Debug.Log(exception);
        }
    }


    /// <summary>
    /// Returns the hidden-time text when showAvtTime is off. Otherwise it formats the window from
    /// demonStartTime to demonEndTime.
    /// </summary>
    public override string GetTimeContent()
    {
        if (!showAvtTime)
        {
            return StrUtil.GetText("hide time");
        }

        return GameActivityFactory.Instance.GetTimeContent(demonStartTime, demonEndTime);
    }
}
