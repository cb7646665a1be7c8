/*
 * Runs a three-tab social screen: a friend list, a list of players who can be added, and a list of
 * pending applications. All three are read from the shared FriendsInfo lists and drawn through
 * recycled MyWrapContent rows. Each enable reloads FriendsInfo from the server, builds a one-slot
 * team for the captain hero and redraws the current tab. Row buttons send ServerCommand requests;
 * on a zero result code the callback edits the matching FriendsInfo list and calls updateCurTab,
 * which redraws only the tab held in curTab. The sort methods reorder the current list in place
 * and then redraw it the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned only at the end of refreshPanel, after FriendsInfo has reloaded. Until then it is
    /// null, so the formation button handler registered in Start depends on that reload having
    /// finished.
    /// </summary>
    private Team MyFriendTeam = null;

    private enum tabType
    {
        friend,
        add,
        approval
    }

    /// <summary>
    /// Chooses which list updateCurTab and the sort methods act on. It starts on the friend tab and
    /// is changed only by OnTabChanged.
    /// </summary>
    private tabType curTab = tabType.friend;

    /// <summary>
    /// Each access looks the child up again with transform.Find and caches nothing, so renaming
    /// this child path breaks every friend list redraw.
    /// </summary>
    private MyWrapContent friendWrap
    {
        get
        {
            return transform.Find("friend/ScrollView/wrap").GetComponent<MyWrapContent>();
        }
    }

    private MyWrapContent addWrap
    {
        get
        {
            return transform.Find("add/ScrollView/wrap").GetComponent<MyWrapContent>();
        }
    }

    private MyWrapContent approvalWrap
    {
        get
        {
            return transform.Find("approval/ScrollView/wrap").GetComponent<MyWrapContent>();
        }
    }

    private Transform optionPopup
    {
        get
        {
            return transform.Find("popup_option");
        }
    }

    private Transform mailPopup
    {
        get
        {
            return transform.Find("popup_mail");
        }
    }

    private Transform popupLULU
    {
        get
        {
            return transform.Find("UI_PopupLULU");
        }
    }

    private UIInput searchInput
    {
        get
        {
            return Util.GetComponetSafe<UIInput>(Util.FindSafe(transform, "add/search"));
        }
    }

    private ResourcesController resourcesBar
    {
        get
        {
            return Util.GetComponetSafe<ResourcesController>(Util.FindSafe(transform, "ResourcesBar"));
        }
    }

    /// <summary>
    /// Unlike the other lookups, this one creates the UI_Formation child from its prefab when it is
    /// missing. It names the new child so that later Find calls return that instance instead of
    /// loading another copy.
    /// </summary>
    private FormationPanel formation
    {
        get
        {
            var tf = transform.Find("UI_Formation");
            if (tf == null)
            {
                var prefab = ResLoader.Load("c/UI_Formation") as UnityEngine.GameObject;
                var inst = NGUITools.AddChild(gameObject, prefab);
                inst.name = "UI_Formation";
                tf = inst.transform;
            }
            return tf.GetComponent<FormationPanel>();
        }
    }

    private void Awake()
    {
        // Runs once, before OnEnable and Start, so the search placeholder is set before any
        // handlers are attached.
        searchInput.defaultText = StrUtil.GetText("str_10682");
    }

    private void OnEnable()
    {
        // Runs on every enable, not only the first, so reopening the panel reloads all friend
        // data.
        StartCoroutine(refreshPanel());
    }

    // Use this for initialization
    private void Start()
    {
        Util.OnClick(transform.Find("TopLeft/btnBack"), (UnityEngine.GameObject go) =>
        {
            SceneMgr.Instance.Push(global::GScene.Main, false, true);
        });

        Util.OnClick(Util.FindSafe(transform, "add/btn_change").gameObject, go =>
        {
            StartCoroutine(refreshAddFriendAll());
        }, true);

        Util.OnClick(Util.FindSafe(transform, "friend/btn_1").gameObject, go =>
        {
            // When the one-slot team is empty, the owned card matching the stored captain hero id
            // is put in first, so the formation opens showing the current captain. If no owned
            // card matches, the team stays empty.
            if (MyFriendTeam.members.Count <= 0)
            {
                var card = PlayerData.Instance.originCards.Find(c => c.hero.heroid == FriendsInfo.MyCaptainHeroId);
                if (card != null)
                {
                    MyFriendTeam.Add(card);
                }
            }
            Util.SetActiveSafe(formation.transform, true);
            // Orders 12 and 13 raise the formation and its scroll view above this panel. The
            // scroll view needs its own value because it is a separate UIPanel.
            formation.GetComponent<UIPanel>().sortingOrder = 12;
            formation.transform.Find("Buttom/Container/Scroll View").GetComponent<UIPanel>().sortingOrder = 13;
        }, true);


        searchInput.onSubmit.Add(new EventDelegate(() =>
        {
            // An empty submitted search does the same full refresh as the change button.
            if (searchInput.value.Length <= 0)
            {
                StartCoroutine(refreshAddFriendAll());
            }
            else
            {
                StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendSearch, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue("playername", searchInput.value)
                    .send<CommandDataObjects.FriendSearchResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            Debug.Log("FriendSearch succeed");
                            // A successful search replaces the whole addable list with newly
                            // wrapped results, dropping the previous wrappers and any state they
                            // carried.
                            FriendsInfo.canAddPlayers.Clear();
                            obj.players.ForEach((CommandDataObjects.FriendRefreshPlayerOne one) =>
                            {
                                FriendsInfo.canAddPlayers.Add(
                                    new FriendRefreshPlayerOneExt(one));
                            });
                            updateCurTab();
                            RedTipManager.Instance.friend = false;
                        }
                    }));
            }
        }));

        // Runs when the formation saves. It either restores the captain or reports a changed
        // captain to the server.
        formation.saveMember += () =>
        {
            // An emptied formation is refilled with the current captain card, so the friend team
            // never ends up with no hero.
            if (formation.mainTeam.members.Count <= 0)
            {
                var card = PlayerData.Instance.GetCardByID(FriendsInfo.MyCaptainHeroId);
                formation.manualAddMember(card.hero.heroid, PlayerData.Instance.playerID, PlayerData.Instance.name);
            }
            else
            {
                // Only the first member counts as captain. If it already matches the stored id, no
                // request is sent.
                var newCaptainHeroId = formation.mainTeam.members[0].hero.heroid;
                if (newCaptainHeroId == FriendsInfo.MyCaptainHeroId)
                {
                    return;
                }

                StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendSetcaptain, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue("heroid", newCaptainHeroId)
                    .addPostValue("playerid", PlayerData.Instance.playerID)
                    .send<CommandDataObjects.FriendSetcaptainResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            // The stored id is taken from the response rather than from
                            // newCaptainHeroId, so the local value follows what the server
                            // returned. On a non-zero code it stays unchanged.
                            FriendsInfo.MyCaptainHeroId = obj.captain_heroinfo.heroid;
                            Util.Tip(StrUtil.GetText("str_10695"));
                        }
                    }));
            }
        };

        // Start runs once per component lifetime, so these formation children are set up once even
        // though OnEnable runs again on each reopen.
        Util.SetActiveSafe(Util.FindSafe(formation.transform, "Toggle_1"), false);
        Util.SetActiveSafe(Util.FindSafe(formation.transform, "Toggle_2"), false);
        Util.SetActiveSafe(Util.FindSafe(formation.transform, "BLACK"), true);
    }

    private void OnDestroy()
    {
        // These shared lists are emptied on destroy, so a later panel starts with no applicants or
        // addable players until its own reload fills them.
        FriendsInfo.applicants.Clear();
        FriendsInfo.canAddPlayers.Clear();
    }

    private IEnumerator refreshPanel()
    {
        // The friend wrap stays hidden while data reloads and is shown again only after the team
        // and the current tab have been redrawn.
        Util.SetActiveSafe(Util.FindSafe(transform, "friend/ScrollView/wrap"), false);
        resourcesBar.needs = new List<ResType> { ResType.Ap, ResType.FriendshipValue, ResType.Diamond };
        resourcesBar.InitRes();
        Util.SetActiveSafe(popupLULU, false);

        // Yielding on the nested coroutine makes every step below wait until reloadData has
        // completed.
        yield return StartCoroutine(FriendsInfo.reloadData());

        // The team is named with the captain hero id as text and given width 1, so the formation
        // edits a single slot.
        MyFriendTeam = new Team(FriendsInfo.MyCaptainHeroId.ToString());
        MyFriendTeam.specifiedWidth = 1;
        formation.setTeam(MyFriendTeam, false);

        resourcesBar.DoUpdate();
        updateCurTab();

        Util.SetActiveSafe(Util.FindSafe(transform, "friend/ScrollView/wrap"), true);
    }

    public IEnumerator refreshAddFriendAll()
    {
        // After the addable list reloads, updateCurTab redraws whichever tab is current, which
        // need not be the add tab.
        yield return StartCoroutine(FriendsInfo.reloadAddFriend(0));
        updateCurTab();
    }

    public void OnTabChanged(GameObject go)
    {
        Util.SetActiveSafe(transform.Find("friend"), false);
        Util.SetActiveSafe(transform.Find("add"), false);
        Util.SetActiveSafe(transform.Find("approval"), false);

        // Tab buttons are told apart by GameObject name. Any name other than 1, 2 or 3 leaves all
        // three roots hidden and curTab unchanged, yet the old tab's list is still redrawn.
        if (go.name == "1")
        {
            curTab = tabType.friend;
            Util.SetActiveSafe(transform.Find("friend"), true);
        }
        else if (go.name == "2")
        {
            curTab = tabType.add;
            Util.SetActiveSafe(transform.Find("add"), true);
        }
        else if (go.name == "3")
        {
            curTab = tabType.approval;
            Util.SetActiveSafe(transform.Find("approval"), true);
        }

        updateCurTab();
    }

    private void updateFriendWrap()
    {
        // ResetIndex takes the list count, the callback maps rows to list entries, and
        // UpdateAllItem then redraws every row through that callback.
        friendWrap.ResetIndex(FriendsInfo.friends.Count, true);
        friendWrap.onInitializeItem = (go, i, r) =>
        {
            // The wrap's r is negated to get the list index, so r = -3 draws friends[3]. An index
            // outside the list hides the row's children.
            updateFriendItem(go.transform, -r);
        };
        friendWrap.UpdateAllItem();
    }

    private void updateFriendItem(Transform itemTs, int itemID)
    {
        var show = 0 <= itemID && itemID < FriendsInfo.friends.Count;
        NGUITools.SetActiveChildren(itemTs.gameObject, show);
        if (show)
        {
            var friend = FriendsInfo.friends[itemID];
            // The id and name are copied into locals so that every button closure below keeps
            // targeting this row's player, even if the list is re-sorted later.
            var playerId = friend.playerid;
            var playerName = friend.playername;

            Util.GetComponetSafe<UILabel>(Util.FindSafe(itemTs, "point")).text = friend.captain_heroinfo.ce.ToString();
            reloadItemNormalInfo(friend.lastoptm, friend.lv, friend.playername, itemTs, friend.captain_heroinfo);

            // The remaining wait is visit_tm plus 22 hours, minus server now. A visit 20 h 10 min
            // ago leaves 1 h 50 min, so gainOver is false. A visit 23 hours ago gives a negative
            // span, so gainOver is true.
            var gainTime = TimeManager.Timestamp2DateTime(friend.visit_tm.ToString()).AddHours(22) - TimeManager.Instance.NowDateServer;
            var gainOver = gainTime.TotalSeconds < 0;

            // gain_status chooses the buttons. Values 0 and 2 show the active or grey visit button
            // depending on gainOver, and 1 shows only the get button. Any other value leaves these
            // four buttons as the recycled row last had them.
            if (friend.gain_status == 0)
            {
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_visit"), gainOver);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_visit_g"), !gainOver);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_get"), false);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_get_g"), false);
            }
            else if (friend.gain_status == 1)
            {
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_visit"), false);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_visit_g"), false);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_get"), true);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_get_g"), false);
            }
            else if (friend.gain_status == 2)
            {
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_visit"), gainOver);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_visit_g"), !gainOver);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_get"), false);
                Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_get_g"), false);
            }

            // The grey mail and option buttons are always hidden here, whatever the row showed
            // before.
            Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_mail_g"), false);
            Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_option_g"), false);

            if (!gainOver)
            {
                string lastGainTime = string.Empty;
                // (int)TotalHours truncates. A wait of 1 h 50 min passes 1 and 50 to str_10650,
                // and 0 h 40 min passes 40 to str_10654. Under one minute, the tip text stays
                // empty.
                if ((int)gainTime.TotalHours > 0)
                {
                    lastGainTime = StrUtil.GetText("str_10650", (int)gainTime.TotalHours, gainTime.Minutes);
                }
                else if (gainTime.Minutes > 0)
                {
                    lastGainTime = StrUtil.GetText("str_10654", gainTime.Minutes);
                }
                // The wait text is computed when the row is drawn and stays fixed until the next
                // redraw, so the tip can lag behind the real remaining time.
                Util.OnClick(itemTs.Find("btn_visit_g").gameObject, go =>
                {
                    Util.Tip(lastGainTime);
                }, true);
            }

            Util.OnClick(itemTs.Find("btn_visit").gameObject, go =>
            {
                // Energy is read before the request so the tip can show the gain. For example, 40
                // before and 46 in the response shows 6.
                var ap = PlayerData.Instance.energy;
                StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendVisit, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue("playerid", playerId)
                    .send<CommandDataObjects.FriendVisitResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            Debug.Log("FriendVisit succeed");
                            Util.Tip(StrUtil.GetText("str_10651", obj.playerinfo.ap - ap));
                            resourcesBar.DoUpdate();

                            // The matching friend entry is patched in place from the response by
                            // playerid, without touching captain info. If no entry matches, only
                            // the redraw happens.
                            var info = FriendsInfo.friends.Find(f => f.playerid == obj.playerid);
                            if (info != null)
                            {
                                info.playername = obj.playername;
                                info.iconid = obj.iconid;
                                info.lv = obj.lv;
                                info.lastoptm = obj.lastoptm;
                                info.visit_tm = obj.visit_tm;
                                info.gain_status = obj.gain_status;
                            }
                            updateCurTab();
                        }
                    }));
            }, true);

            Util.OnClick(itemTs.Find("btn_get").gameObject, go =>
            {
                StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendGain, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue("playerid", playerId)
                    .send<CommandDataObjects.FriendGainResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            Debug.Log("FriendGain succeed");
                            // The difference is taken before friendValue is overwritten. Swapping
                            // these two lines would make the tip always show zero.
                            Util.Tip(StrUtil.GetText("str_10678", obj.friend_value - FriendsInfo.friendValue));
                            FriendsInfo.friendValue = obj.friend_value;
                            resourcesBar.DoUpdate();

                            var info = FriendsInfo.friends.Find(f => f.playerid == obj.playerid);
                            if (info != null)
                            {
                                info.playername = obj.playername;
                                info.iconid = obj.iconid;
                                info.lv = obj.lv;
                                info.lastoptm = obj.lastoptm;
                                info.visit_tm = obj.visit_tm;
                                info.gain_status = obj.gain_status;
                            }
                            updateCurTab();
                        }
                    }));
            }, true);

            Util.OnClick(itemTs.Find("btn_mail").gameObject, go =>
            {
                Debug.Log("mail");
                // Without a mail popup child, the click does nothing.
                if (mailPopup == null)
                {
                    return;
                }
                Util.SetActiveSafe(mailPopup, true);
                Util.Text(mailPopup.Find("Label_2"), playerName);
                var mailInput = Util.GetComponetSafe<UIInput>(mailPopup.Find("Scroll View/Input"));
                Util.InputLimitBase(mailInput);
                // The input is cleared each time the popup opens and is capped at 200 characters.
                mailInput.value = string.Empty;
                mailInput.characterLimit = 200;

                // The popup's handlers are registered again on every open, so the send button
                // closes over this row's playerId and this mailInput.
                Util.OnClick(mailPopup.Find("btnBack"), o =>
                {
                    Util.SetActiveSafe(mailPopup, false);
                });
                Util.OnClick(mailPopup.Find("black"), o =>
                {
                    Util.SetActiveSafe(mailPopup, false);
                });
                Util.OnClick(mailPopup.Find("btn_2"), o =>
                {
                    // Empty text sends nothing and leaves the popup open.
                    if (mailInput.value.Length == 0)
                    {
                        return;
                    }
                    StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendSendmail, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                        .addPostValue("playerid", playerId)
                        .addPostValue("content", mailInput.value)
                        .send<CommandDataObjects.FriendSendmailResponce>((code, obj) =>
                        {
                            if (code == 0 && obj.sent > 0)
                            {
                                Util.Tip("已发送");
                            }
                        }));
                    // The popup closes as soon as the request starts, without waiting for a reply.
                    // The sent tip appears only when the code is zero and sent is positive.
                    Util.SetActiveSafe(mailPopup, false);
                });
            }, true);

            Util.OnClick(itemTs.Find("btn_option").gameObject, delegate (GameObject go)
            {
                Debug.Log("option");
                Util.SetActiveSafe(optionPopup, true);

                // Deleting asks for confirmation through Util.Alert. Only the confirm callback
                // sends FriendDelete, and on success it removes every friend entry with this
                // playerId, redraws, and closes the popup.
                Util.OnClick(optionPopup.Find("box/btn_delfriend").gameObject, delegate (GameObject btn)
                {
                    Util.Alert(StrUtil.GetText("str_10652"), true, delegate
                    {
                        StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendDelete, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                            .addPostValue("playerid", playerId)
                            .send<CommandDataObjects.FriendDeleteResponce>(delegate (int code, CommandDataObjects.FriendDeleteResponce obj)
                            {
                                if (code == 0)
                                {
                                    FriendsInfo.friends.RemoveAll(f => f.playerid == playerId);
                                    updateCurTab();
                                    Util.SetActiveSafe(optionPopup, false);
                                }
                            }));
                    });
                }, true);
                // Clicking the dark backdrop closes the option popup without any request.
                Util.OnClick(optionPopup.Find("black").gameObject, black =>
                {
                    Util.SetActiveSafe(optionPopup, false);
                }, true);
            }, true);
        }
    }

    private void updateAddWrap()
    {
        addWrap.ResetIndex(FriendsInfo.canAddPlayers.Count, true);
        addWrap.onInitializeItem = (go, i, r) =>
        {
            // Uses the same negated index mapping as the friend list, here into canAddPlayers.
            updateAddItem(go.transform, -r);
        };
        addWrap.UpdateAllItem();
    }

    private void updateAddItem(Transform itemTs, int itemID)
    {
        var show = 0 <= itemID && itemID < FriendsInfo.canAddPlayers.Count;
        NGUITools.SetActiveChildren(itemTs.gameObject, show);
        if (show)
        {
            var info = FriendsInfo.canAddPlayers[itemID];
            var oneInfo = info.baseInfo;
            int playerId = oneInfo.playerid;
            reloadItemNormalInfo(oneInfo.lastoptm, oneInfo.lv, oneInfo.playername, itemTs, oneInfo.captain_heroinfo);
            // The label defaults to the applied text. Only rows not yet applied get the apply text
            // and a click handler here.
            Util.GetComponetSafe<UILabel>(Util.FindSafe(itemTs, "btn_option/Label")).text = "已经申请";
            if (!info.isApplied)
            {
                Util.GetComponetSafe<UILabel>(Util.FindSafe(itemTs, "btn_option/Label")).text = "申请";
                Util.OnClick(itemTs.Find("btn_option").gameObject, delegate (GameObject go)
                {
                    if (info == null)
                    {
                        return;
                    }
                    // The flag is checked again at click time, because a successful apply sets it
                    // after this handler was bound. A repeat click then only shows the str_10653
                    // tip.
                    if (info.isApplied)
                    {
                        Util.Tip(StrUtil.GetText("str_10653"));
                        return;
                    }
                    StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendApply, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                        .addPostValue("playerid", playerId)
                        .send<CommandDataObjects.FriendApplyResponce>(delegate (int code, CommandDataObjects.FriendApplyResponce obj)
                        {
                            if (code == 0)
                            {
                                // The entry is looked up again by playerId because the list may
                                // have been re-sorted or replaced while the request was pending.
                                // The captured row's label is then updated directly, without a
                                // full redraw.
                                var added = FriendsInfo.canAddPlayers.Find(f => f.baseInfo.playerid == playerId);
                                if (added != null)
                                {
                                    added.isApplied = true;
                                }
                                Debug.Log("FriendApply succeed");
                                Util.GetComponetSafe<UILabel>(Util.FindSafe(itemTs, "btn_option/Label")).text = "已经申请";
                            }
                        }));
                }, true);
            }
        }
    }

    private void updateApprovalWrap()
    {
        approvalWrap.ResetIndex(FriendsInfo.applicants.Count, true);
        approvalWrap.onInitializeItem = (go, i, r) =>
        {
            updateApprovalItem(go.transform, -r);
        };
        approvalWrap.UpdateAllItem();

        // The red tip is cleared whenever the applicant list is empty after the redraw.
        if (FriendsInfo.applicants.Count <= 0)
        {
            RedTipManager.Instance.friend = false;
        }
    }

    private void updateApprovalItem(Transform itemTs, int itemID)
    {
        var show = 0 <= itemID && itemID < FriendsInfo.applicants.Count;
        NGUITools.SetActiveChildren(itemTs.gameObject, show);
        if (show)
        {
            var info = FriendsInfo.applicants[itemID];
            var apply = info.baseInfo;
            var playerId = apply.playerid;

            Util.GetComponetSafe<UILabel>(Util.FindSafe(itemTs, "point")).text = apply.captain_heroinfo.ce.ToString();
            reloadItemNormalInfo(apply.lastoptm, apply.lv, apply.playername, itemTs, apply.captain_heroinfo);
            // Each action button has a grey twin, and exactly one of the pair is shown, depending
            // on the entry's isAccepted and isDenied flags.
            Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_1"), !info.isAccepted);
            Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_1_g"), info.isAccepted);
            Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_2"), !info.isDenied);
            Util.SetActiveSafe(Util.FindSafe(itemTs, "btn_2_g"), info.isDenied);

            Util.OnClick(itemTs.Find("btn_1").gameObject, delegate (GameObject go)
             {
                 StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendAccept, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                     .addPostValue("playerid", playerId)
                     .send<CommandDataObjects.FriendAcceptResponce>((code, obj) =>
                     {
                         if (code == 0)
                         {
                             Debug.Log("FriendAccept succeed");
                             // A friend entry is built from the accept response and appended to
                             // friends, and the applicant is removed by playerid. The player moves
                             // between lists without a reload and lands at the end, whatever the
                             // current sort.
                             var accepted = new CommandDataObjects.FriendOne();
                             accepted.playerid = obj.playerid;
                             accepted.playername = obj.playername;
                             accepted.iconid = obj.iconid;
                             accepted.lv = obj.lv;
                             accepted.captain_heroinfo = obj.captain_heroinfo;
                             accepted.lastoptm = obj.lastoptm;
                             accepted.visit_tm = obj.visit_tm;
                             accepted.gain_status = obj.gain_status;

                             FriendsInfo.friends.Add(accepted);
                             FriendsInfo.applicants.RemoveAll(f => f.baseInfo.playerid == obj.playerid);
                             updateCurTab();
                             RedTipManager.Instance.friend = false;
                         }
                     }));
             }, true);

            Util.OnClick(itemTs.Find("btn_2").gameObject, delegate (GameObject go)
             {
                 StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FriendDenied, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                     .addPostValue("playerid", playerId)
                     .send<CommandDataObjects.FriendDeniedResponce>((code, obj) =>
                     {
                         if (code == 0)
                         {
                             Debug.Log("FriendDenied succeed");
                             // A denial only removes the applicant by this row's playerId. The
                             // friend list is left unchanged.
                             FriendsInfo.applicants.RemoveAll(f => f.baseInfo.playerid == playerId);
                             updateCurTab();
                             RedTipManager.Instance.friend = false;
                         }
                     }));
             }, true);
        }
    }

    private void reloadItemNormalInfo(int lastoptm, int lv, string name, Transform itemTs, CommandDataObjects.HeroOneResponce cardInfo)
    {
        // The elapsed time since the last activity is server now minus lastoptm.
        var logoutTime = TimeManager.Instance.NowDateServer - TimeManager.Timestamp2DateTime(lastoptm.ToString());
        var onlineTxt = StrUtil.GetText("str_10230");
        // Units are checked from largest down. 2 days 3 hours shows 2 via str_10231, and 2 h 15
        // min shows 2 via str_10232. 45 minutes shows 45 via str_10233, while 20 minutes falls
        // through to the default str_10230 text.
        if (logoutTime.Days > 0)
        {
            onlineTxt = StrUtil.GetText("str_10231", logoutTime.Days);
        }
        else if (logoutTime.Hours > 0)
        {
            onlineTxt = StrUtil.GetText("str_10232", logoutTime.Hours);
        }
        else if (logoutTime.Minutes > 30)
        {
            onlineTxt = StrUtil.GetText("str_10233", logoutTime.Minutes);
        }

        Util.GetComponetSafe<UILabel>(Util.FindSafe(itemTs, "lv")).text = "LV." + lv;
        Util.GetComponetSafe<UILabel>(Util.FindSafe(itemTs, "name")).text = name;
        Util.GetComponetSafe<UILabel>(Util.FindSafe(itemTs, "online")).text = onlineTxt;

        // The face details are drawn only when captain info exists. With null, those children keep
        // whatever the recycled row last showed.
        if (cardInfo != null)
        {
            // int.Parse throws a FormatException when card_key is not a whole number, which would
            // stop this row from being drawn.
            var heroKey = int.Parse(cardInfo.card_key);
            var headSkinPath = Util.GetSkinPathWithId(heroKey, cardInfo.skin_id, SkinType.Head);
            Util.DoTexture(Util.FindSafe(itemTs, "face/faceFrame/icon"), headSkinPath);

            Util.SetActiveSafe(Util.FindSafe(itemTs, "face/faceFrame/Star"), true);
            Util.FindSafe(itemTs, "face/faceFrame/Star").GetComponent<StarLayer>().star = cardInfo.star;

            Util.SetActiveSafe(Util.FindSafe(itemTs, "face/faceFrame/lv"), true);

            Util.SetActiveSafe(Util.FindSafe(itemTs, "face/faceFrame/type"), true);
        }
    }

    /// <summary>
    /// This is the single redraw path after every data change. It rebuilds only the current tab's
    /// list.
    /// </summary>
    private void updateCurTab()
    {
        if (curTab == tabType.friend)
        {
            updateFriendWrap();
            // The popup is shown only when the current list is empty, but its label is set every
            // time. Any curTab other than friend or add is handled as the approval tab.
            Util.SetActiveSafe(popupLULU, FriendsInfo.friends.Count <= 0);
            Util.Text(popupLULU.Find("Label"), StrUtil.GetText("str_10679"));
        }
        else if (curTab == tabType.add)
        {
            updateAddWrap();
            Util.SetActiveSafe(popupLULU, FriendsInfo.canAddPlayers.Count <= 0);
            Util.Text(popupLULU.Find("Label"), StrUtil.GetText("str_10680"));
        }
        else
        {
            updateApprovalWrap();
            Util.SetActiveSafe(popupLULU, FriendsInfo.applicants.Count <= 0);
            Util.Text(popupLULU.Find("Label"), StrUtil.GetText("str_10681"));
        }
    }

    public void sortByLv()
    {
        int isAscending = 1;
        if (curTab == tabType.friend)
        {
            // The arrow's rotation sets the direction. A z component of 0 gives -1, putting higher
            // levels first; any other value gives 1, putting lower levels first. List.Sort is not
            // stable, so entries with equal level may swap places.
            isAscending = Util.FindSafe(transform, "friend/Title/arrow_1").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.friends.Sort((CommandDataObjects.FriendOne x, CommandDataObjects.FriendOne y) =>
            {
                return x.lv.CompareTo(y.lv) * isAscending;
            });
        }
        else if (curTab == tabType.add)
        {
            isAscending = Util.FindSafe(transform, "add/Title/arrow_1").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.canAddPlayers.Sort((FriendRefreshPlayerOneExt x, FriendRefreshPlayerOneExt y) =>
            {
                return x.baseInfo.lv.CompareTo(y.baseInfo.lv) * isAscending;
            });
        }
        else
        {
            isAscending = Util.FindSafe(transform, "approval/Title/arrow_1").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.applicants.Sort((FriendApplyOneExt x, FriendApplyOneExt y) =>
            {
                return x.baseInfo.lv.CompareTo(y.baseInfo.lv) * isAscending;
            });
        }
        updateCurTab();
    }

    /// <summary>
    /// Sorts by the captain hero's ce. The friend tab uses friend/Title/arrow_2, and every other
    /// tab takes the else branch, sorting the applicant list with approval/Title/arrow_2.
    /// </summary>
    public void sortByBattleAbility()
    {
        int isAscending = 1;
        if (curTab == tabType.friend)
        {
            isAscending = Util.FindSafe(transform, "friend/Title/arrow_2").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.friends.Sort((CommandDataObjects.FriendOne x, CommandDataObjects.FriendOne y) =>
            {
                return x.captain_heroinfo.ce.CompareTo(y.captain_heroinfo.ce) * isAscending;
            });
        }
        else
        {
            isAscending = Util.FindSafe(transform, "approval/Title/arrow_2").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.applicants.Sort((FriendApplyOneExt x, FriendApplyOneExt y) =>
            {
                return x.baseInfo.captain_heroinfo.ce.CompareTo(y.baseInfo.captain_heroinfo.ce) * isAscending;
            });
        }
        updateCurTab();
    }

    public void sortByUdid()
    {
        int isAscending = 1;
        // Only the add tab is reordered, keyed on baseInfo.lv, with add/Title/arrow_3 setting the
        // direction. Other tabs are just redrawn.
        if (curTab == tabType.add)
        {
            isAscending = Util.FindSafe(transform, "add/Title/arrow_3").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.canAddPlayers.Sort((FriendRefreshPlayerOneExt x, FriendRefreshPlayerOneExt y) =>
            {
                return x.baseInfo.lv.CompareTo(y.baseInfo.lv) * isAscending;
            });
        }
        updateCurTab();
    }

    /// <summary>
    /// Sorts by lastoptm, the last activity timestamp. The add tab takes its direction from
    /// arrow_2, while the friend and approval tabs use arrow_3.
    /// </summary>
    public void sortByTime()
    {
        int isAscending = 1;
        if (curTab == tabType.friend)
        {
            isAscending = Util.FindSafe(transform, "friend/Title/arrow_3").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.friends.Sort((CommandDataObjects.FriendOne x, CommandDataObjects.FriendOne y) =>
            {
                return x.lastoptm.CompareTo(y.lastoptm) * isAscending;
            });
        }
        else if (curTab == tabType.add)
        {
            isAscending = Util.FindSafe(transform, "add/Title/arrow_2").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.canAddPlayers.Sort((FriendRefreshPlayerOneExt x, FriendRefreshPlayerOneExt y) =>
            {
                return x.baseInfo.lastoptm.CompareTo(y.baseInfo.lastoptm) * isAscending;
            });
        }
        else
        {
            isAscending = Util.FindSafe(transform, "approval/Title/arrow_3").localRotation.z == 0 ? -1 : 1;
            FriendsInfo.applicants.Sort((FriendApplyOneExt x, FriendApplyOneExt y) =>
            {
                return x.baseInfo.lastoptm.CompareTo(y.baseInfo.lastoptm) * isAscending;
            });
        }
        updateCurTab();
    }
}
