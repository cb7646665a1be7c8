/*
 * Activity that reads current_floor from its JSON info into floorInfo.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class SulaTrippyForrest : GameActivity
{
    public SulaTrippyForrest(CommandDataObjects.ActiveInfo info) : base(info)
    {
        // Assigned before parsing, so that a thrown exception still leaves a FloorInfo with floor
        // 0.
        floorInfo = new FloorInfo();
        try
        {
            floorInfo = JsonConvert.DeserializeObject<FloorInfo>(json_info);
        }
        catch (Exception exception)
        {
            Debug.Log(exception);
        }
    }

    public FloorInfo floorInfo;

    public class FloorInfo
    {
        public int current_floor;
    }
}
