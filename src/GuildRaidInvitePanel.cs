using UnityEngine;

using System.Collections.Generic;
using CommandDataObjects;
using System;
using System.Linq;

class InviteMember
{
    public Member baseInfo;
    public bool isInvited = false;
    public InviteMember(Member member)
    {
        this.baseInfo = member;
    }
}
public class GuildRaidInvitePanel : MonoBehaviour {
    public delegate void inviteCbk(int playerID);

    public inviteCbk cbk;
    // Use this for initialization
    void Awake()
    {
        Util.OnClick(transform.Find("black"), (go) =>
        {
            Util.SetActiveSafe(transform, false);
        });
    }

    void OnEnable()
    {
    }

    MyWrapContent wrap
    {
        get
        {
            // The wrap content is looked up again on every access to this property rather than
            // cached.
            return Util.FindSafe(transform, "Scroll View/WrapContent").GetComponent<MyWrapContent>();
        }
    }

    private List<InviteMember> _members = new List<InviteMember>();
    List<InviteMember> members
    {
        get
        {
            return _members;
        }
        set
        {
            _members = value;
        }
    }
    /// <summary>
    /// Every call builds new InviteMember entries, so invited flags from an earlier list are lost
    /// and every member starts uninvited.
    /// </summary>
    public void setMembers(List<Member> mbs)
    {
        members.Clear();
        foreach (var member in mbs)
        {
            members.Add(new InviteMember(member));
        }
        // Sorts by most recent login first, then by higher level among equal login times.
        members = members.OrderByDescending((a) => a.baseInfo.lastlogintm).ThenByDescending((a) => a.baseInfo.lv).ToList();
        updateWrap();
    }
    void updateWrap()
    {
        // With no wrap there is nothing to draw; with a wrap but no list, the wrap is hidden.
        if(wrap==null || members==null)
        {
            if (wrap != null)
            {
                Util.SetActiveSafe(wrap.transform, false);
            }
            return;
        }
        wrap.ResetIndex(members.Count);
        wrap.onInitializeItem = (go, i, r) =>
        {
            InviteMember one = null;
            // The wrap passes the row as a non-positive value, so -r is the list index; an index
            // outside the list leaves one null, which hides the cell.
            if (-r < members.Count && -r >= 0)
            {
                one = members[-r];
            }
            Transform cell = go.transform;
            if (cell == null) return;

            bool on = false;
            if (one != null)
            {
                // Only members whose last login is less than one whole day ago are shown: 23h59m
                // gives Days 0 and is shown, 25h gives Days 1 and is hidden. Older members still
                // count toward the wrap size set by ResetIndex.
                int day = (TimeManager.Instance.NowDateServer - TimeManager.Timestamp2DateTime(one.baseInfo.lastlogintm.ToString())).Days;
                on = day < 1;
            }

            Util.SetActiveSafe(cell, on);
            NGUITools.SetActiveChildren(cell.gameObject, on);

            if (on)
            {
                TimeSpan delta = TimeManager.Instance.NowDateServer - TimeManager.Timestamp2DateTime(one.baseInfo.lastlogintm.ToString());
                // str_10230 is kept for the local player and for gaps of 30 minutes or less. For
                // example, 2h10m uses str_10232 with 2, and 0h45m uses str_10233 with 45.
                string da = StrUtil.GetText("str_10230");
                if (one.baseInfo.memberid == PlayerData.Instance.playerID)
                {
                }
                else if (delta.Hours > 0)
                {
                    da = StrUtil.GetText("str_10232", delta.Hours);
                }
                else if (delta.Minutes > 30)
                {
                    da = StrUtil.GetText("str_10233", delta.Minutes);
                }
                cell.transform.Find("online").GetComponent<UILabel>().text = da;



                cell.transform.Find("name").GetComponent<UILabel>().text = one.baseInfo.playername;
                cell.transform.Find("lv").GetComponent<UILabel>().text = StrUtil.GetText("str_10468", one.baseInfo.lv);
                Util.DoSkin(cell.transform.Find("faceFrame/icon"), one.baseInfo.iconid, SkinType.Head, false);

                // The flag lives on the InviteMember, so a recycled cell rebound to an invited
                // member shows btn_g again.
                Util.SetActiveSafe(cell.transform.Find("btn_1"), !one.isInvited);
                Util.SetActiveSafe(cell.transform.Find("btn_g"), one.isInvited);
                if (!one.isInvited)
                {
                    Util.OnClick(cell.transform.Find("btn_1"), (go1) =>
                    {
                        Debug.Log("invite: " + one.baseInfo.playername);

                        // The buttons are swapped at once without redrawing the wrap, and the
                        // callback receives the member's id.
                        one.isInvited = true;
                        Util.SetActiveSafe(cell.transform.Find("btn_1"), false);
                        Util.SetActiveSafe(cell.transform.Find("btn_g"), true);
                        if (cbk != null)
                        {
                            cbk(one.baseInfo.memberid);
                        }
                    });
                }
            }
        };
        // Redraws every visible item, then scrolls back to the start.
        wrap.UpdateAllItem();
        wrap.ResetPosition();
    }
}
