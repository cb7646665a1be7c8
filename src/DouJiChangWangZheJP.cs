/*
 * Activity whose reward counts as already taken once PVPManager's buytmsday reaches 10, whatever
 * keys are passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DouJiChangWangZheJP : GameActivity
{
    public DouJiChangWangZheJP(CommandDataObjects.ActiveInfo info) : base(info)
    {
    }

    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        var finish = false;
        finish = PVPManager.Instance.buytmsday >= 10;
        return finish;
    }
}
