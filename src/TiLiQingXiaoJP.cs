/*
 * Activity whose reward counts as already taken once PlayerData's apBuyTms reaches 10, regardless
 * of the keys passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TiLiQingXiaoJP : GameActivity
{
    public TiLiQingXiaoJP(CommandDataObjects.ActiveInfo info) : base(info)
    {
    }

    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        var finish = false;
        finish = PlayerData.Instance.apBuyTms >= 10;
        return finish;
    }
}
