/*
 * Defines an activity that keeps its base behaviour, except that IsShow always returns false.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;

public class Gift : GameActivity
{
    public Gift(CommandDataObjects.ActiveInfo info):base(info) 
    {
        
    }
    public override bool IsShow()
    {
        bool b = false;
        return b;
    }

}
