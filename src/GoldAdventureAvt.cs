/*
 * Activity that builds a DayCycleMgr from its JSON info and end time.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldAdventureAvt : GameActivity
{
    public DayCycleMgr dayCycleMgr;

    public GoldAdventureAvt(CommandDataObjects.ActiveInfo info) : base(info)
    {
        dayCycleMgr = new DayCycleMgr(json_info, endTime);
    }
}
