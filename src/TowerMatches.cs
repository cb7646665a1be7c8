/*
 * Activity that adds nothing beyond what GameActivity builds from the server info.
 */
using UnityEngine;

public class TowerMatches : GameActivity
{
    public TowerMatches(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }
}
