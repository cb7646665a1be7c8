/*
 * Activity whose only added state is the daily open-window schedule parsed from its json_info.
 */
using UnityEngine;
using Newtonsoft.Json;

public class SpringBattle : GameActivity
{
    public DayCycleMgr dayCycleMgr;

    public SpringBattle(CommandDataObjects.ActiveInfo info) : base(info)
    {
        dayCycleMgr = new DayCycleMgr(json_info, endTime);
    }

}
