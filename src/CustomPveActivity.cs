/*
 * Game activity that builds a DayCycleMgr from the activity's JSON info and end time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomPveActivity : GameActivity
{
    public DayCycleMgr dayCycleMgr;

    public CustomPveActivity(CommandDataObjects.ActiveInfo info) : base(info)
    {
        dayCycleMgr = new DayCycleMgr(json_info, endTime);
    }
}
