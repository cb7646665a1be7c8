/*
 * Activity that passes its info straight to the GameActivity constructor and overrides nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SulaWelfareQuarterGold : GameActivity
{
    public SulaWelfareQuarterGold(CommandDataObjects.ActiveInfo info) : base(info)
    {
    }
}
