/*
 * Activity that passes its info straight to the GameActivity constructor and overrides nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SulaWelfareQuarterSulaCoin : GameActivity
{
    public SulaWelfareQuarterSulaCoin(CommandDataObjects.ActiveInfo info) : base(info)
    {
    }
}
