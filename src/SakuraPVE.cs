/*
 * Defines an activity type that adds nothing to the GameActivity behaviour it is built on.
 */
using UnityEngine;

public class SakuraPVE : GameActivity
{
    public SakuraPVE(CommandDataObjects.ActiveInfo info) : base(info)
    {

    }
}
