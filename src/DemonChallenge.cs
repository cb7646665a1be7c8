/*
 * Defines an activity type that adds nothing to the GameActivity behaviour it is built on.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class DemonChallenge : GameActivity
{
    public DemonChallenge(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }

    
}
