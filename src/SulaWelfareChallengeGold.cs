/*
 * Activity that passes its info straight to the GameActivity constructor and overrides nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SulaWelfareChallengeGold : GameActivity
{
    public SulaWelfareChallengeGold(CommandDataObjects.ActiveInfo info) : base(info)
    {
    }
}
