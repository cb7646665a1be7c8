/*
 * Fills the pause screen's scrolling list of buff tips and wires the status button to show the
 * status layer and its back control to hide it. Start builds the buff tip table if it is missing
 * and copies its entries into a list. The wrap content then calls a per-row callback that shows an
 * icon and text for each index that is in range.
 */
using System.Linq;
using UnityEngine;

public class BattlePauseLayer : MonoBehaviour
{
    public Transform statusBtn;
    public Transform statusLayer;
    public Transform statusBack;

    MyWrapContent wrap { get { return Util.GetComponetSafe<MyWrapContent>(statusLayer.Find("Scroll View/wrap")); } }
    #region extend buff interface
    void Start()
    {
        if (wrap == null) return;
        // if buff tips is not create
        if (Data.BuffTips.items == null) Data.BuffTips.create(0);
        if (Data.BuffTips.items == null) return;

        Util.OnClick(statusBtn, (go) =>
        {
            Util.SetActiveSafe(statusLayer, true);
            Util.OnClick(statusBack, (goo) =>
            {
                Util.SetActiveSafe(statusLayer, false);
            });
        });

        var list = Data.BuffTips.items.ToList();
        wrap.ResetIndex(list.Count, true);
        wrap.onInitializeItem = (go, i, r) =>
        {
            var transform = go.transform;
            // The row value is negated to get the list index, so r = -2 shows list[2]; rows
            // outside 0..Count-1 have their children hidden.
            var index = -r;
            bool isActive = index >= 0 && index < list.Count;
            NGUITools.SetActiveChildren (transform.gameObject, isActive);
            if (isActive)
            {
                var buffTip = list[index];
                Util.DoTexture(transform.Find("icon"), "skill/" + buffTip.Value.icon);
                Util.Text(transform.Find("content"), string.Format("{0} : {1}", StrUtil.GetText(buffTip.Value.name), StrUtil.GetText(buffTip.Value.desc)));
            }
        };

        wrap.ResetPosition();
        wrap.UpdateAllItem();
    }

    void Update()
    {
    }
    #endregion
}
