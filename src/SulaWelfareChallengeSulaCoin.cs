/*
 * Activity that passes its info straight to the GameActivity constructor and overrides nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SulaWelfareChallengeSulaCoin : GameActivity
{
    public SulaWelfareChallengeSulaCoin(CommandDataObjects.ActiveInfo info) : base(info)
    {
    }
}
