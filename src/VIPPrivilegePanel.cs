/*
 * Shows one VIP level's privileges at a time. setCurLevel records the player's level and shows it,
 * the turn methods step the shown level, and each then calls updatePrivilege to rebuild the
 * arrows, title and text.
 */
using System.Linq;
using UnityEngine;

public class VIPPrivilegePanel : MonoBehaviour {
    int vipLevel = 0;

    int _vipLevel4Show = 0;

    int vipLevelMax {
        get {
            var list = Data.Vip.items.Keys.ToList();
            Debug.Log("vip max........." + list.Max());
            return list.Max();
        }
    }

    int vipLevel4Show {
        get {
            return _vipLevel4Show >= 0 ? _vipLevel4Show : 0;
        }

        // Clamps only the upper end. A negative value is stored, but the getter reads it as 0, so
        // stepping left from 0 stays at 0.
        set {
            var vipMaxLevel = vipMaxLevel4Show;
            _vipLevel4Show = value <= vipMaxLevel ? value : vipMaxLevel;
        }
    }

    /// <summary>
    /// Players below level 10 can page only up to 10. From level 10 up, the cap is the highest key
    /// in Data.Vip.items.
    /// </summary>
    int vipMaxLevel4Show {
        get {
            return vipLevel >= 10 ? vipLevelMax : 10;
        }
    }

    public void setCurLevel(int vipLevel) {
        this.vipLevel = vipLevel;
        vipLevel4Show = vipLevel;
        updatePrivilege();
    }

    void updatePrivilege() {
        var data = Data.Vip.create(vipLevel4Show);
        var trans = transform;
        Util.SetActiveSafe(trans.Find("Left"), vipLevel4Show > 0);
        // The right arrow hides at the cap; for example, a level 3 player viewing level 10 sees no
        // right arrow.
        Util.SetActiveSafe(trans.Find("Right"), vipLevel4Show < vipMaxLevel4Show);
        Util.Text(trans.Find("title/lv"), vipLevel4Show);
        Util.Text(trans.Find("title/Label"), StrUtil.GetText("str_10267", StrUtil.GetText(data.name)));
        Util.Text(trans.Find("Label"), StrUtil.GetText(data.text));
    }

    public void TurnLeftPrivilege() {
        vipLevel4Show -= 1;
        updatePrivilege();
    }

    public void TurnRightPrivilege() {
        vipLevel4Show += 1;
        updatePrivilege();
    }


    public void HidePrivilege() {
        this.gameObject.SetActive(false);
    }
}
