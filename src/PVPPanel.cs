/*
 * Drives the PVP lobby screen. Enabling it starts loadInfo, which fetches the player's PVP state
 * through getPVPInfo into the shared PVPManager singleton and then fills the ranking list, battle
 * history, score or level-up title and the bottom buttons. OnScoreUp and OnLevelUp record the
 * match kind in pvpMgr.isScoreUp and call startMatching, whose matching coroutine asks the server
 * for an opponent, shows the VS screen and creates the battle with showResult as its callback.
 * showResult stores the outcome in pvpMgr, posts it through sendResult and builds the after-battle
 * statistics, so the next loadInfo shows the result popup first. PVPManager is the state shared
 * across these steps.
 */
using System.Collections.Generic;
using Data;
using System.Collections;
using System;
using UnityEngine;
using DG.Tweening;
using CommandDataObjects;

public class PVPPanel : MonoBehaviour
{

    #region Public Field
    /// <summary>
    /// Set by matching just before the battle is created, from the opponent name in the match
    /// reply; being static, it can be read without a reference to this panel.
    /// </summary>
    public static string PVP_ENEMY_NAME = string.Empty;
    /// <summary>
    /// Opponent level as display text, formatted with the str_10468 template in matching before the
    /// battle starts.
    /// </summary>
    public static string PVP_ENEMY_LV = string.Empty;
    #endregion
    #region Private Field
    /// <summary>
    /// Captured once by the field initializer. Every PVP value this panel reads or writes (score,
    /// ranking, history, match flags, team) goes through this shared instance.
    /// </summary>
    private PVPManager pvpMgr = PVPManager.Instance;

    /// <summary>
    /// True while the history side page is open. Only ToggleHistory and ClosePage change it, and
    /// ToggleHistory flips it.
    /// </summary>
    private bool isHistoryOpen = false;
    /// <summary>
    /// True while the ranking side page is open. Only ToggleRanking and ClosePage change it.
    /// </summary>
    private bool isRankingOpen = false;
    /// <summary>
    /// Set by toggleTeam and passed to pageControler, which uses it to choose the side pages'
    /// closed x positions.
    /// </summary>
    private bool isFormationOpen = false;

    /// <summary>
    /// Found by path on every access, so it always refers to the wrap under RightPage and is never
    /// cached.
    /// </summary>
    private MyWrapContent historyWrap { get { return transform.Find("PVP/RightPage/library/records/Scroll View/WrapContent").GetComponent<MyWrapContent>(); } }
    /// <summary>
    /// Creates the UI_Formation prefab on first access. It renames the child so later accesses find
    /// it through transform.Find instead of creating it again. Awake touches this property several
    /// times, and only the first access instantiates.
    /// </summary>
    private FormationPanel formation
    {
        get
        {
            var trans = transform.Find("UI_Formation");
            if (trans == null)
            {
                var g = NGUITools.AddChild(gameObject, ResLoader.Load("c/UI_Formation") as GameObject);
                g.name = "UI_Formation";
                trans = g.transform;
            }
            return trans.GetComponent<FormationPanel>();
        }
    }

    /// <summary>
    /// Read from this GameObject on every access. Used to refresh the hero skeletons after
    /// formation changes and after loading.
    /// </summary>
    private PVPUI pvpUI { get { return transform.GetComponent<PVPUI>(); } }

    /// <summary>
    /// Cache of other players' details fetched by updateTeam, searched by playerid. Entries are
    /// only added, so each player's details are requested at most once per panel instance.
    /// </summary>
    private List<PvpShowotherplayerResponce> playersInfo = new List<PvpShowotherplayerResponce>();

    /// <summary>
    /// Searched among the children on each access and may be null, which is why every caller checks
    /// it first.
    /// </summary>
    private ResourcesController resCtrl { get { return transform.GetComponentInChildren<ResourcesController>(); } }
    /// <summary>
    /// Set true only at the end of loadInfo. OnEnable starts loadInfo only while this is false, so
    /// later re-enables reuse the loaded state.
    /// </summary>
    private bool isInit = false;
    #endregion
    /// <summary>
    /// Alias for pvpMgr.pvpTeam. Assigning here replaces the team stored on the manager, which
    /// OnScoreUp and OnLevelUp check for size.
    /// </summary>
    private Team currentTeam { get { return pvpMgr.pvpTeam; } set { pvpMgr.pvpTeam = value; } }
    /// <summary>
    /// Write-only switch between the two title bars. True shows Title_1 and refreshes it with
    /// updateScore. False shows Title_2 and refreshes it with updateLevel. Each assignment redraws
    /// the visible title.
    /// </summary>
    private bool isShowScore { set { Util.SetActiveSafe(transform.Find("PVP/Title_1"), value); Util.SetActiveSafe(transform.Find("PVP/Title_2"), !value); if (value) updateScore(); else updateLevel(); } }
    /// <summary>
    /// Static, so it persists between visits. Set once the level-up reminder alert in OnScoreUp has
    /// been shown, and cleared in OnBack.
    /// </summary>
    public static bool isTip = false;

    #region Mono
    void Awake()
    {
        // Called once before any handlers are registered. updateSeasonAward later reads
        // Data.PVPMonthBonus.items.
        Data.PVPMonthBonus.create(0);
        // Both registrations below route to MatchCountUpdate. OnDestroy removes all three events
        // registered in Awake.
        EventMgr.Ins.RegistEvent(EvtType.PVP_MatchCountUpdate, MatchCountUpdate);
        EventMgr.Ins.RegistEvent(EvtType.Guide_Terminate, MatchCountUpdate);

        // All four bottom buttons start disabled until loadInfo has server data. loadInfo
        // re-enables btn_0, btn_1 and btn_3 directly, and updateMatchBtn decides btn_2.
        transform.Find("PVP/bottom/btn_0").GetComponent<UIButton>().isEnabled = false;
        transform.Find("PVP/bottom/btn_1").GetComponent<UIButton>().isEnabled = false;
        transform.Find("PVP/bottom/btn_2").GetComponent<UIButton>().isEnabled = false;
        transform.Find("PVP/bottom/btn_3").GetComponent<UIButton>().isEnabled = false;
        // Adding or removing a card in the formation editor redraws the PVP hero skeletons
        // straight away.
        formation.addMember += card => { pvpUI.updateSkeletons(); };
        formation.removeMember += card => { pvpUI.updateSkeletons(); };

        // On save, saveFormation posts the team, or shows a tip if it has fewer than three
        // members. The editor then closes and the buttons refresh at once, without waiting for the
        // server reply.
        formation.saveMember += () =>
        {
            saveFormation();
            toggleTeam(false);
            updateMatchBtn();
        };

        // Tapping the dark backdrop closes the player team popup opened by updateTeam.
        Util.OnClick(transform.Find("PVP/Team/black"), go =>
        {
            Util.SetActiveSafe(transform.Find("PVP/Team"), false);
        });

        // The score title switches to the level-up title only when a level-up is available.
        // Otherwise the tap does nothing.
        Util.OnClick(transform.Find("PVP/Title_1"), go =>
        {
            if (pvpMgr.canLevelUp)
                isShowScore = false;

        });
        // The level-up title always switches back to the score view.
        Util.OnClick(transform.Find("PVP/Title_2"), go =>
        {
            isShowScore = true;

        });

        // Item-use events for PVP match counts update pvpMgr.freeCount through onResetTms.
        EventMgr.Ins.RegistEvent(EvtType.Item_Use_Tms_PVP, onResetTms);



    }

    /// <summary>
    /// Loads and displays the PVP state. Called from OnEnable on first show and from updateTime
    /// after the season ends. Any pending battle result is shown first, then the coroutine waits
    /// for the PvpOpen request before enabling buttons and filling the lists.
    /// </summary>
    IEnumerator loadInfo()
    {
        // isResult is set by showResult before the scene changes, so the result popup appears when
        // the lobby comes back. The flag is cleared at once so it shows only once. Example: a
        // level-up battle (isScoreUp false) after which canLevelUp is false gives rankUp true and
        // rankUpEnd true.
        if (pvpMgr.isResult)
        {
            showBattleResult(pvpMgr.isWin, !pvpMgr.isScoreUp, !pvpMgr.canLevelUp);
            pvpMgr.isResult = false;
        }

        // Yielding the returned Coroutine waits until the request finishes. The failure handler is
        // empty, so after a failed request the buttons below are still enabled and the lists show
        // the old pvpMgr data.
        yield return getPVPInfo(objs =>
        {

            // Assigned twice on purpose. The first assignment follows the last match kind, and the
            // second forces the score view whenever no level-up is available. Each assignment
            // redraws a title.
            isShowScore = pvpMgr.isScoreUp;
            if (!pvpMgr.canLevelUp)
            {
                isShowScore = true;
            }

            // Rebuilds the saved formation as a Team with id 99 from the server's hero ids, stores
            // it on pvpMgr through currentTeam, and loads it into the formation editor.
            var ret = objs[0] as PvpOpenResponce;
            List<int> ids = new List<int>();
            ret.formation.ForEach(one => ids.Add(one.heroid));
            currentTeam = new Team(99, ids);
            formation.setTeam(currentTeam, false, null, false);

            if (resCtrl != null)
                resCtrl.DoUpdate();
        }, objs =>
        {

        });

        // btn_2 is left out here. updateMatchBtn, called just below, enables it only when
        // pvpMgr.isMaxLevel is false.
        var btn0 = Util.GetComponetSafe<UIButton>(transform.Find("PVP/bottom/btn_0"));
        var btn1 = Util.GetComponetSafe<UIButton>(transform.Find("PVP/bottom/btn_1"));
        var btn3 = Util.GetComponetSafe<UIButton>(transform.Find("PVP/bottom/btn_3"));
        if (btn0 != null)
            btn0.isEnabled = true;
        if (btn1 != null)
            btn1.isEnabled = true;
        if (btn3 != null)
            btn3.isEnabled = true;
        updateMatchBtn();

        // Repopulates both lists with the freshly loaded history and ranking. Start also calls
        // them, before this data arrives.
        initHistoryWrap();
        updateRankingItem();

        // Two end-of-frame waits come before the skeleton refresh, so it runs two frames after the
        // data load and formation setup.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        pvpUI.updateSkeletons();

        // When a level-up is available and the PVP guide condition step runs, any result popups
        // are hidden through GameOver.
        if (pvpMgr.canLevelUp && GuideManager.Instance.RunConditionStep(GuideType.PVP))
            GameOver();
        isInit = true;

        // After one physics step, an active soft guide is told that this step has ended.
        yield return new WaitForFixedUpdate();
        if (GuideManager.Instance.softGuideing)
        {
            EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
        }
    }

    void Start()
    {

        // Unity runs OnEnable before Start, so this hides both titles after OnEnable's isShowScore
        // = true. One title reappears when getPVPInfo's callback sets isShowScore.
        Util.SetActiveSafe(transform.Find("PVP/Title_1"), false);
        Util.SetActiveSafe(transform.Find("PVP/Title_2"), false);

        if (resCtrl != null)
        {
            // Tapping the match-count resource offers a purchase. The VIP table's "pvp" count is
            // the purchase limit, and buytmsday is how many purchases have been made. Example:
            // limit 3 and buytmsday 1 shows a confirmation naming purchase 2. Confirming calls
            // buyMatchTimes, and its success refreshes the resource bar and buttons.
            resCtrl.OnCountClick += go =>
            {
                Action buy = () => buyMatchTimes(obj =>
                {
                    resCtrl.DoUpdate();
                    updateMatchBtn();
                });
                Vip vip = Vip.create(PlayerData.Instance.vip);
                // With no VIP row for the player's level, the tap is ignored.
                if (vip == null)
                    return;
                int oldmax = Vip.create(PlayerData.Instance.vip).count["pvp"];
                if (PVPManager.Instance.buytmsday < oldmax)
                {
                    string text = string.Empty;
                    int norTms = PVPManager.Instance.buyTmsCost;
                    // A positive buyTmsCost picks the message with a price, and zero or less picks
                    // str_10402 without one.
                    if (norTms > 0)
                    {
                        text = StrUtil.GetText("str_10315", oldmax, StrUtil.GetText("str_10316"), PVPManager.Instance.buytmsday + 1, PVPManager.Instance.buyTmsCost, 1, StrUtil.GetText("str_10318"));
                    }
                    else
                    {
                        text = StrUtil.GetText("str_10402", oldmax, StrUtil.GetText("str_10316"), PVPManager.Instance.buytmsday + 1, 1, StrUtil.GetText("str_10318"));
                    }
                    Util.Alert(text, true, () =>
                    {
                        buy.Invoke();
                    });
                }
                else
                {
                    // The daily purchase limit has been reached, so only a tip is shown.
                    Util.Tip(StrUtil.GetText("str_10166"));
                }
            };
            resCtrl.OnCountReload += go =>
            {
                // The match-count label is matchTimes over a fixed denominator of 5, for example
                // "3/5".
                Util.Text(go.transform, pvpMgr.matchTimes + "/" + 5);
            };
            resCtrl.OnPvpPointReload += go =>
            {
                // The PVP point label shows the player's badge count.
                Util.Text(go.transform, PlayerData.Instance.badge + "");
            };
        }

        initHistoryWrap();
        updateRankingItem();
        // Runs updateTime immediately and then every 30 seconds while this component is active.
        InvokeRepeating("updateTime", 0, 30);
    }

    /// <summary>
    /// Loads server data only on the first enable. The diamond button disabled by startMatching is
    /// re-enabled, the side pages snap shut with no tween, and the score title is selected.
    /// </summary>
    void OnEnable()
    {
        if (!isInit)
            StartCoroutine(loadInfo());
        if (resCtrl != null)
            resCtrl.EnableTypeBtn(ResType.Diamond, true);
        ClosePage(false);
        isShowScore = true;
    }

    void OnDestroy()
    {
        // Removes the three handlers registered in Awake so EventMgr no longer calls into a
        // destroyed panel.
        EventMgr.Ins.UnRegistEvent(EvtType.Item_Use_Tms_PVP, onResetTms);
        EventMgr.Ins.UnRegistEvent(EvtType.PVP_MatchCountUpdate, MatchCountUpdate);
        EventMgr.Ins.UnRegistEvent(EvtType.Guide_Terminate, MatchCountUpdate);
    }


    /// <summary>
    /// Season rollover check. When a season end time is set and TimeManager.CompareTime returns
    /// positive for the server's current time against seasonEndTm, loadInfo reruns while the panel
    /// is active in the hierarchy. This repeats on each 30-second tick until the reloaded
    /// seasonEndTm no longer compares as passed.
    /// </summary>
    void updateTime()
    {

        if (PVPManager.Instance.seasonEndTm != 0)
        {
            if (TimeManager.CompareTime(TimeManager.Instance.NowIntServer.ToString(), PVPManager.Instance.seasonEndTm.ToString()) > 0)
            {
                if (this.gameObject.activeInHierarchy)
                {
                    StartCoroutine(loadInfo());
                }
            }
        }
    }

    private void onResetTms(params object[] args)
    {
        // this == null uses Unity's overloaded comparison, so the handler exits if the component
        // has already been destroyed.
        if (this == null || gameObject == null || args == null)
            return;
        if (args.Length < 1)
            return;

        int tms = PVPManager.Instance.freeCount;
        // The first argument is parsed as the new free match count and written back to pvpMgr.
        int.TryParse(args[0].ToString(), out tms);
        PVPManager.Instance.freeCount = tms;
    }
    #endregion

    /// <summary>
    /// 编队开关.
    /// </summary>
    /// <param name="on">If set to <c>true</c> on.</param>
    void toggleTeam(bool on)
    {
        // isFormationOpen must be set before ClosePage, because ClosePage passes it to
        // pageControler to choose the side pages' offsets. While editing, the top-left and bottom
        // bars are hidden.
        isFormationOpen = on;
        formation.gameObject.SetActive(on);
        ClosePage();
        Util.SetActiveSafe(transform.Find("PVP/TopLeft"), !on);
        Util.SetActiveSafe(transform.Find("PVP/bottom"), !on);
    }


    void initHistoryWrap()
    {
        // With no history yet, the wrap is left untouched.
        var history = pvpMgr.history;
        if (pvpMgr.history == null)
            return;
        historyWrap.ResetIndex(history.Count);
        // The wrap reports row positions counting downward, so the history index is -r. Example: r
        // = 0 shows history[0], and r = -2 shows history[2]. An out-of-range row gets null, which
        // hides that item's children. The closure captures this history list, so a new
        // pvpMgr.history needs another call, which loadInfo makes.
        historyWrap.onInitializeItem = (go, i, r) =>
        {
            HistoryOne myHistory = null;
            if (-r < history.Count && -r >= 0)
                myHistory = history[-r];
            updateHistoryItem(go.transform, myHistory);
        };
        historyWrap.UpdateAllItem();
    }

    /// <summary>
    /// PVP 战斗记录Item
    /// </summary>
    /// <param name="recordTs">Record ts.</param>
    /// <param name="historyData">History data.</param>
    void updateHistoryItem(Transform recordTs, HistoryOne historyData)
    {
        // An item with no data keeps only its root active, and all of its children are hidden.
        bool isActived = recordTs != null && historyData != null;
        NGUITools.SetActiveChildren(recordTs.gameObject, isActived);
        if (isActived)
        {
            var hData = historyData;
            Util.Text(recordTs.Find("name"), hData.playername);
            Util.Text(recordTs.Find("lv"), StrUtil.GetText("str_10468", hData.lv));
            // The history entry's time is a timestamp. It is converted to a DateTime string and
            // formatted by pvpMgr.getTime.
            Util.Text(recordTs.Find("time"), pvpMgr.getTime(TimeManager.Timestamp2DateTime(hData.time.ToString()).ToString()));
            // win equal to 1 picks the victory icon, and anything else picks the loss icon.
            // fight_type 1 picks the "jin" icon, and any other value picks "pu".
            Util.DoTexture(recordTs.Find("icon"), hData.win != 1 ? "language/pvp_icon_l".ToLower() : "language/pvp_icon_v".ToLower());
            Util.DoTexture(recordTs.Find("icon_2"), hData.fight_type != 1 ?  "language/icon_PVP_pu".ToLower() : "language/icon_PVP_jin".ToLower());

            // Tapping a record opens that opponent's team popup, passing the record's player_type
            // on to the server query.
            Util.OnClick(recordTs, go=>
            {
                if (historyData == null)
                {
                    return;
                }
                updateTeam(historyData.playerid,historyData.player_type);
            });
        }
    }


    /// <summary>
    /// Sprite names for ranks 1 to 3 and an empty name for any other rank. Callers hide the sprite
    /// for rank 4 and above and show the number instead.
    /// </summary>
    string rank2Sp(int rank)
    {
        switch (rank)
        {
            case 1:
                return "1st";
            case 2:
                return "2nd";
            case 3:
                return "3rd";
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// 排行榜
    /// </summary>
    void updateRankingItem()
    {
        // Fills the ranking side page. The player's own entry goes to rank_player, and every other
        // entry is sorted by sn ascending into the rank_other rows.
        var leftPage = transform.Find("PVP/LeftPage");
        var playerRankTs = Util.FindSafe(leftPage, "rank_player");//rank_player 第6名─LeftPage下
        var otherRankTs = Util.FindSafe(leftPage, "rank_other");//rank_other 前5名
        var ranks = pvpMgr.ranking;
        RankOne playerRank = ranks.Find(r => r.playerid == PlayerData.Instance.playerID);
        var others = ranks.FindAll(r => r.playerid != PlayerData.Instance.playerID);
        others.Sort((x, y) => x.sn.CompareTo(y.sn));
        // The number of child rows caps how many entries are shown. Example: 5 rows and 8 other
        // entries show the 5 lowest sn values, and with 3 entries rows 4 and 5 are hidden.
        for (int i = 0; i < otherRankTs.childCount; i++)
        {
            var curTs = otherRankTs.GetChild(i);
            bool actived = i < others.Count;
            Util.SetActiveSafe(curTs, actived);
            if (actived)
            {
                var curRank = others[i];
                Debug.Log(curRank.playername +"  "+ curRank.sn);
                Util.Text(curTs.Find("name"), curRank.playername);
                Util.Text(curTs.Find("battlePoint"), string.Empty + curRank.score);
                Util.Text(curTs.Find("battlePoint/Label"), StrUtil.GetText("str_10468", curRank.lv));
                Util.SpriteName(curTs.Find("rankSp"), rank2Sp(curRank.sn));
                // Ranks 4 and above show the number text, and ranks 1 to 3 show the medal sprite
                // with empty text.
                Util.Text(curTs.Find("n"), curRank.sn >= 4 ? curRank.sn + string.Empty : string.Empty);
                Util.SetActiveSafe(curTs.Find("rankSp"), curRank.sn < 4);
                // curRank is declared inside the loop, so each row's click opens the team of its
                // own player.
                Util.OnClick(curTs, go => updateTeam(curRank.playerid));
            }
        }

        // The player's own entry shows exactly one rank marker: medal 1, 2 or 3, or the number for
        // any higher rank.
        if (playerRank != null)
        {
            Util.Text(playerRankTs.Find("name"), playerRank.playername);
            Util.Text(playerRankTs.Find("battlePoint"), string.Empty + playerRank.score);
            Util.Text(playerRankTs.Find("battlePoint/Label"), StrUtil.GetText("str_10468", playerRank.lv));
            Util.Text(playerRankTs.Find("Rank/n"), string.Empty + playerRank.sn);
            Util.SetActiveSafe(playerRankTs.Find("Rank/1"), playerRank.sn == 1);
            Util.SetActiveSafe(playerRankTs.Find("Rank/2"), playerRank.sn == 2);
            Util.SetActiveSafe(playerRankTs.Find("Rank/3"), playerRank.sn == 3);
            Util.SetActiveSafe(playerRankTs.Find("Rank/n"), playerRank.sn > 3);
            Util.OnClick(playerRankTs, go => updateTeam(playerRank.playerid));
        }
        else
        {
            // The player is not in the ranking list, so the name, score and level come from
            // PlayerData and pvpMgr, and all rank markers are hidden.
            Util.Text(playerRankTs.Find("name"), PlayerData.Instance.name);
            Util.Text(playerRankTs.Find("battlePoint"), pvpMgr.score);
            Util.Text(playerRankTs.Find("battlePoint/Label"), StrUtil.GetText("str_10468", PlayerData.Instance.level));
            Util.Text(playerRankTs.Find("Rank/n"), string.Empty);
            Util.SetActiveSafe(playerRankTs.Find("Rank/1"), false);
            Util.SetActiveSafe(playerRankTs.Find("Rank/2"), false);
            Util.SetActiveSafe(playerRankTs.Find("Rank/3"), false);
            Util.SetActiveSafe(playerRankTs.Find("Rank/n"), false);
        }
    }

    /// <summary>
    /// pvp SeasonPop
    /// </summary>
    /// <param name="playerRank">Player rank.</param>
    void updateSeasonAward(int playerRank)
    {

        // Opens the season reward popup. The player's own bracket is shown at the top and every
        // reward bracket fills the scroll list. The method returns before opening the popup if the
        // wrap or the bonus table is missing.
        var panel = transform.Find("PVP/PopupSeason");
        var scrollView = Util.GetComponetSafe<MyWrapContent>(Util.FindSafe(panel, "Scroll View/WrapContent"));
        var awardItems = Data.PVPMonthBonus.items;
        if (scrollView == null || awardItems == null)
            return;

        panel.gameObject.SetActive(true);
        Util.OnClick(panel.Find("black"), go => panel.gameObject.SetActive(false));

        // Turns one bonus row into the award triples that Util.updateAwardBox takes, skipping zero
        // amounts. Example: gold 500 and diamond 0 give the single entry {201, 1, 500}. A null row
        // gives an empty list.
        Func<Data.PVPMonthBonus, List<List<int>>> parseToAward = bonusData =>
        {

            List<List<int>> bonusAwards = new List<List<int>>();
            if (bonusData == null)
                return bonusAwards;
            if (bonusData.gold > 0)
                bonusAwards.Add(new List<int> { 201, 1, bonusData.gold });
            if (bonusData.diamond > 0)
                bonusAwards.Add(new List<int> { 201, 2, bonusData.diamond });
            if (bonusData.badge > 0)
                bonusAwards.Add(new List<int> { 201, 6, bonusData.badge });
            if (bonusData.skillPoint > 0)
                bonusAwards.Add(new List<int> { 1, 410000, bonusData.skillPoint });
            return bonusAwards;
        };

        // Shows one child per award in order and hides the remaining children. Example: 4 slots
        // and 2 awards leave slots 3 and 4 hidden.
        Action<Transform, List<List<int>>> updateAwardItems = (awardItemsTs, awards) =>
        {
            if (awardItemsTs == null)
                return;
            awardItemsTs.gameObject.SetActive(true);
            for (int i = 0; i < awardItemsTs.childCount; i++)
            {
                var curTs = awardItemsTs.GetChild(i);
                if (i < awards.Count)
                {
                    var curAward = awards[i];
                    Util.updateAwardBox(curTs, curAward, string.Empty, true, null, false);
                    curTs.gameObject.SetActive(true);
                }
                else
                {
                    curTs.gameObject.SetActive(false);
                }
            }
        };

        var rankDes = panel.Find("Reward");
        if (rankDes == null)
            return;
        // Rank 0 means the player is unranked, so the str_10281 text replaces the number.
        Util.Text(rankDes.Find("rank"), playerRank != 0 ? playerRank + string.Empty : StrUtil.GetText("str_10281"));
        // Only when the current level's group is above 1 does the player get a reward preview.
        // Otherwise the no-award label replaces the items.
        if (pvpMgr.levelInf.group > 1)
        {
            Data.PVPMonthBonus curBonusData = null;
            // Takes the first entry, in the table's enumeration order, whose maxRank is at least
            // the player's rank. Example: brackets ending at 1, 3 and 10 with rank 5 pick the
            // third. If none matches, the item slots are all hidden.
            foreach (var kv in awardItems)
            {
                if (kv.Value.maxRank >= playerRank)
                {
                    curBonusData = kv.Value;
                    break;
                }
            }
            updateAwardItems(rankDes.Find("items"), parseToAward(curBonusData));
            Util.SetActiveSafe(rankDes.Find("label_noAward"), false);
        }
        else
        {
            Util.SetActiveSafe(rankDes.Find("label_noAward"), true);
            Util.SetActiveSafe(rankDes.Find("items"), false);
        }
        scrollView.ResetIndex(awardItems.Count);
        // Row r maps to bracket key -r + 1, so row 0 is key 1 and row -1 is key 2. A missing key
        // leaves the row as it was.
        scrollView.onInitializeItem = (go, i, r) =>
        {
            Data.PVPMonthBonus curBonusData = null;
            if (!awardItems.TryGetValue(-r + 1, out curBonusData))
                return;
            var rankSp = go.transform.Find("rankSp");
            var n = go.transform.Find("n");
            var minRank = curBonusData.minRank;
            var maxRank = curBonusData.maxRank;
            bool leftAlwaysShow = false;
            // A single-rank bracket below 4 shows its medal. A single rank of 4 or more shows the
            // number. A range stacks its bounds vertically. Example: 4 to 10 shows "4", "|" and
            // "10" on three lines.
            if (minRank == maxRank)
            {
                if (minRank < 4)
                {
                    Util.SpriteName(rankSp, rank2Sp(minRank));
                    leftAlwaysShow = true;
                }
                else
                {
                    Util.Text(n, minRank);
                    leftAlwaysShow = false;
                }
            }
            else
            {
                Util.Text(n, minRank + "\n|\n" + maxRank);
                leftAlwaysShow = false;
            }

            Util.SetActiveSafe(rankSp, leftAlwaysShow);
            Util.SetActiveSafe(n, !leftAlwaysShow);
            updateAwardItems(go.transform.Find("items"), parseToAward(curBonusData));

        };

        scrollView.UpdateAllItem();
    }
    /// <summary>
    /// 改变匹配次数时更新
    /// </summary>
    void updateMatchBtn()
    {

        // Restores the bottom buttons and the top-left back and help colliders after matching or
        // loading. btn_2 stays disabled once the player is at max level.
        var btn_0 = Util.GetComponetSafe<UIButton>(transform.Find("PVP/bottom/btn_0"));
        var btn_1 = Util.GetComponetSafe<UIButton>(transform.Find("PVP/bottom/btn_1"));
        var btn_2 = Util.GetComponetSafe<UIButton>(transform.Find("PVP/bottom/btn_2"));
        var btn_3 = Util.GetComponetSafe<UIButton>(transform.Find("PVP/bottom/btn_3"));

        var btnBack = Util.GetComponetSafe<BoxCollider>(transform.Find("PVP/TopLeft/btnBack"));
        var btnHelp = Util.GetComponetSafe<BoxCollider>(transform.Find("PVP/TopLeft/btnHelp"));

        if (btn_0 != null)
            btn_0.isEnabled = true;
        if (btn_1 != null)
            btn_1.isEnabled = true;
        if (btn_2 != null)
            btn_2.isEnabled = !pvpMgr.isMaxLevel;
        if (btn_3 != null)
            btn_3.isEnabled = true;
        if (btnBack != null)
            btnBack.enabled = true;
        if (btnHelp != null)
            btnHelp.enabled = true;
    }
    /// <summary>
    /// 更新匹配界面状态
    /// </summary>
    void startMatching()
    {
        // Marks matching as active and swaps the bottom bar for the matching overlay. The
        // coroutines are started by name because CancelMatch stops them with
        // StopCoroutine(string), which only stops coroutines started by string. The diamond button
        // stays off until OnEnable or CancelMatch.
        pvpMgr.Matching = true;

        Util.SetActiveSafe(transform.Find("PVP/Matching"), true);
        Util.SetActiveSafe(transform.Find("PVP/bottom"), false);
        Util.SetActiveSafe(transform.Find("PVP/Team"), false);
        StartCoroutine("updateMatchingLabel");
        StartCoroutine("matching");
        ClosePage();

        if (resCtrl != null)
            resCtrl.EnableTypeBtn(ResType.Diamond, false);
    }
    /// <summary>
    /// 关闭匹配界面
    /// </summary>
    public void CancelMatch()
    {
        // The diamond button is re-enabled before the early exits, so it comes back even when the
        // cancel is refused. While a match request is pending (Matched true) or a soft guide runs,
        // the overlay stays up. The failure handlers clear Matched before calling this method, so
        // their cancel goes through.
        if (resCtrl != null)
            resCtrl.EnableTypeBtn(ResType.Diamond, true);
        if (pvpMgr.Matched)
            return;

        if (GuideManager.Instance.softGuideing)
            return;

        Util.SetActiveSafe(transform.Find("PVP/Matching"), false);
        Util.SetActiveSafe(transform.Find("PVP/bottom"), true);
        Util.SetActiveSafe(transform.Find("PVP_VS"), false);
        StopCoroutine("matching");
        StopCoroutine("updateMatchingLabel");
        updateMatchBtn();
    }
    /// <summary>
    /// 更新段位-积分类型的分段信息
    /// </summary>
    void updateScore()
    {

        // Fills the score title from the current and next level rows. Example: score 30 with
        // requiredScore 100 shows "30/100" and a bar at 0.3. At max level the next-level parts are
        // hidden, the label shows only the score and the bar is full. The season bar appears only
        // when a season end time is known.
        var pvpTitle = transform.Find("PVP/Title_1");
        var curPvp = pvpMgr.levelInf;
        var nextPvp = pvpMgr.levelInfNext;
        if (curPvp != null && nextPvp != null)
        {

            Util.Text(pvpTitle.Find("Label_1"), curPvp.name);
            Util.Text(pvpTitle.Find("Label_2"), nextPvp.name);
            Util.SetActiveSafe(pvpTitle.Find("Label_2"), !pvpMgr.isMaxLevel);

            for (var i = 1; i < 4; i++)
            {
                // Sub-icons 1 to 3 mark the level within a group. Exactly the one equal to the
                // row's level is shown, and none for a level outside 1 to 3.
                Util.SetActiveSafe(pvpTitle.Find("icon1/" + i), i == curPvp.level);
                Util.SetActiveSafe(pvpTitle.Find("icon2/" + i), i == nextPvp.level);
            }
            Util.SetActiveSafe(pvpTitle.Find("icon2"), !pvpMgr.isMaxLevel);
            Util.Text(pvpTitle.Find("bg/Label_1"), pvpMgr.isMaxLevel ? StrUtil.GetText("str_10160") : StrUtil.GetText("str_10159"));
            Util.Text(pvpTitle.Find("bg/Label_2"), pvpMgr.isMaxLevel ? string.Empty : StrUtil.GetText("str_10161"));
            Util.Text(pvpTitle.Find("Point"), !pvpMgr.isMaxLevel ? pvpMgr.score + "/" + curPvp.requiredScore : (string.Empty + pvpMgr.score));
            pvpTitle.Find("icon1").GetComponent<UISprite>().spriteName = Util.PVPGroup2Name(curPvp.group);
            pvpTitle.Find("icon2").GetComponent<UISprite>().spriteName = Util.PVPGroup2Name(nextPvp.group);
            pvpTitle.Find("Progress Bar").GetComponent<UISlider>().value = !pvpMgr.isMaxLevel ? (float)pvpMgr.score / curPvp.requiredScore : 1;
        }
        // The info button opens the season reward popup for the player's current rank.
        Util.OnClick(pvpTitle.Find("season_bar/i_btn"), go => updateSeasonAward(pvpMgr.playerRank));
        Util.SetActiveSafe(pvpTitle.Find("season_bar"), pvpMgr.seasonEndTm > 0);
        // The season end timestamp is formatted with the date pattern text from str_10489.
        Util.Text(pvpTitle.Find("season_bar/Time"), TimeManager.Timestamp2DateTime(pvpMgr.seasonEndTm.ToString()).ToString(StrUtil.GetText("str_10489")));

    }
    /// <summary>
    ///更新段位升级
    /// </summary>
    void updateLevel()
    {
        // Same header as updateScore, but for the level-up title. It also shows the results of the
        // level-up series instead of a score bar.
        var pvpTitle = transform.Find("PVP/Title_2");
        var pvp = pvpMgr.levelInf;
        var pvpNext = pvpMgr.levelInfNext;
        if (pvp != null && pvpNext != null)
        {
            Util.Text(pvpTitle.Find("Label_1"), pvp.name);
            Util.Text(pvpTitle.Find("Label_2"), pvpNext.name);
            Util.SetActiveSafe(pvpTitle.Find("Label_2"), !pvpMgr.isMaxLevel);

            for (var i = 1; i < 4; i++)
            {
                Util.SetActiveSafe(pvpTitle.Find("icon1/" + i), i == pvp.level);
                Util.SetActiveSafe(pvpTitle.Find("icon2/" + i), i == pvpNext.level);
            }
            Util.SetActiveSafe(pvpTitle.Find("icon2"), !pvpMgr.isMaxLevel);
            Util.Text(pvpTitle.Find("bg/Label_1"), pvpMgr.isMaxLevel ? StrUtil.GetText("str_10160") : StrUtil.GetText("str_10159"));
            Util.Text(pvpTitle.Find("bg/Label_2"), pvpMgr.isMaxLevel ? string.Empty : StrUtil.GetText("str_10161"));
            pvpTitle.Find("icon1").GetComponent<UISprite>().spriteName = Util.PVPGroup2Name(pvp.group);
            pvpTitle.Find("icon2").GetComponent<UISprite>().spriteName = Util.PVPGroup2Name(pvpNext.group);
        }
        // Five result slots. An empty entry is hidden, "1" shows a circle and any other value
        // shows a fork, and slots past the list length are hidden. Example: ["1", "0"] gives a
        // circle, then a fork, with slots 3 to 5 hidden.
        for (int i = 1; i <= 5; i++)
        {
            if (i <= pvpMgr.levelUpBattles.Count)
            {
                Util.SetActiveSafe(pvpTitle.Find(i + "/ox"), pvpMgr.levelUpBattles[i - 1] != string.Empty);
                pvpTitle.Find(i + "/ox").GetComponent<UISprite>().spriteName = pvpMgr.levelUpBattles[i - 1] == "1" ? "icon_pvp_circle" : "icon_pvp_fork";
            }
                
            else
            {
                Util.SetActiveSafe(pvpTitle.Find(i + "/ox"), false);
            } 
        }
        Util.OnClick(pvpTitle.Find("season_bar/i_btn"), go => updateSeasonAward(pvpMgr.playerRank));
        Util.SetActiveSafe(pvpTitle.Find("season_bar"), pvpMgr.seasonEndTm > 0);
        Util.Text(pvpTitle.Find("season_bar/Time"), TimeManager.Timestamp2DateTime(pvpMgr.seasonEndTm.ToString()).ToString(StrUtil.GetText("str_10489")));
    }


    /// <summary>
    /// 匹配
    /// </summary>
    /// <returns>The match.</returns>
    IEnumerator matching()
    {
        // Waits one second, then asks the server for an opponent of the kind set by
        // pvpMgr.isScoreUp. Matched is true while the request is pending, which blocks
        // CancelMatch. Both handlers clear it. The failure handlers also clear Matching and cancel
        // the match.
        yield return new WaitForSeconds(1f);
        List<HeroCard> leftCards = new List<HeroCard>(),
            rightCards = new List<HeroCard>();
        Team enemyTeam = new Team(true);
        int lv = 0, seed = 0;
        string playername = string.Empty, iconid = string.Empty, id = string.Empty;
        pvpMgr.Matched = true;

        if (pvpMgr.isScoreUp)
        {
            yield return normalMatch(objs =>
            {
                pvpMgr.Matched = false;
                var retNormal = objs[0] as PvpNormalmatchResponce;
                // Each enemy formation entry becomes a HeroCard built with the reply's bond hero
                // list. The card's data is reloaded and the card joins the enemy team.
                retNormal.formation.ForEach(one =>
                {
                    var newCard = new HeroCard(one, retNormal.bond_heros);
                    newCard.reloadData();
                    newCard.playerCards = retNormal.bond_heros;
                    enemyTeam.Add(newCard);
                });
                lv = retNormal.lv;
                playername = retNormal.playername;
                iconid = retNormal.iconid;
                id = retNormal.playerid.ToString();
                seed = retNormal.random_number;
                leftCards = currentTeam.members;
                rightCards = enemyTeam.members;
            }, objs =>
            {
                pvpMgr.Matched = false;
                pvpMgr.Matching = false;
                CancelMatch();

            });
        }
        else
        {
            yield return levelUpMatch(objs =>
            {
                pvpMgr.Matched = false;
                var retLevelup = objs[0] as PvpLevelupmatchResponce;
                // Each formation entry is appended to bond_heros after its card is built, so cards
                // built later in the loop receive a list that already holds the earlier entries.
                retLevelup.formation.ForEach(one =>
                {
                    var newCard = new HeroCard(one, retLevelup.bond_heros);
                    retLevelup.bond_heros.Add(one);
                    newCard.reloadData();
                    enemyTeam.Add(newCard);
                });
                lv = retLevelup.lv;
                playername = retLevelup.playername;
                iconid = retLevelup.iconid;
                id = retLevelup.playerid.ToString();
                seed = retLevelup.random_number;
                leftCards = currentTeam.members;
                rightCards = enemyTeam.members;
            }, objs =>
            {
                pvpMgr.Matched = false;
                pvpMgr.Matching = false;
                CancelMatch();

            });
        }


        // A failed request clears Matching, so only a successful reply goes on to the VS screen
        // and the battle.
        if (pvpMgr.Matching)
        {
            // GetUI returns an object only when it creates a new PVP_VS child. If one already
            // exists it returns null, and this block is skipped.
            var vsTs = GetUI(gameObject, "PVP_VS", "PVP/PVP_VS");
            if (vsTs != null)
            {
                vsTs.SetActive(true);
                // The player is drawn on the left (blue) side and the matched opponent on the
                // right (red) side.
                updateVSInfo(true, PlayerData.Instance.level, PlayerData.Instance.name, currentTeam.battlePoint, currentTeam.members, PlayerData.Instance.iconid);
                updateVSInfo(false, lv, playername, enemyTeam.battlePoint, enemyTeam.members, iconid);
                // The VS screen stays up for two seconds. The scene state is then saved, the
                // opponent statics are set, and the battle is created with the server's
                // random_number as seed and showResult as the callback for its end.
                yield return new WaitForSeconds(2f);
                HelixSingleton<SceneMgr>.Instance.Save();
                PVP_ENEMY_NAME = playername;
                PVP_ENEMY_LV = StrUtil.GetText("str_10468", lv);

                BattleSceneController.createBattle(leftCards, rightCards, seed, null, null, id, BattleType.PVP, pvpMgr.rollMap, showResult, 0, pvpMgr.levelInf.count_down);
                pvpMgr.Matching = false;
            }
        }
    }


    /// <summary>
    /// Instantiates resLoadPath as a child named resName only when no child with that name exists,
    /// and then runs loadDo on it. If the child already exists, the method returns null and loadDo
    /// is not called.
    /// </summary>
    GameObject GetUI(GameObject parent, string resName, string resLoadPath, UIEventListener.VoidDelegate loadDo = null)
    {
        GameObject resourceUI = null;
        var resourceUIT = parent.transform.Find(resName);
        if (resourceUIT == null)
        {
            resourceUI = NGUITools.AddChild(parent, ResLoader.Load(resLoadPath) as GameObject);
        }

        if (resourceUI != null)
        {
            resourceUI.name = resName;
            if (loadDo != null)
                loadDo(resourceUI);
        }
        return resourceUI;
    }

    /// <summary>
    /// rankUp means the battle was a level-up match, and rankUpEnd means no further level-up is
    /// available. A finished series shows WIN_3 on a win or LOST on a loss, and an unfinished
    /// series shows WIN_1 with the series marks. A score match shows WIN_2 with its rewards. If
    /// nothing could be created, WIN_1 is tried as a fallback.
    /// </summary>
    void showBattleResult(bool win, bool rankUp, bool rankUpEnd)
    {
        GameObject resultGo = null;
        if (rankUp)
        {
            if (rankUpEnd && win != false)
            {
                resultGo = GetUI(gameObject, "PVP_WIN_3", "PVP/PVP_WIN_3", (go) =>
                {
                    //媒体层播放粒子特效时音效播放
                    EventAudioListener.Instance.PlayOneShot("pvp_rankup");
                });
            }
            else if (rankUpEnd && !win)
            {
                resultGo = GetUI(gameObject, "PVP_LOST", "PVP/PVP_LOST");
            }
            else
            {
                resultGo = GetUI(gameObject, "PVP_WIN_1", "PVP/PVP_WIN_1", (go) =>
                {
                    // Same five-mark rule as updateLevel: an empty entry is hidden, "1" shows a
                    // circle and anything else a fork.
                    for (int i = 1; i < 6; i++)
                    {
                        if (i <= pvpMgr.levelUpBattles.Count)
                        {
                            Util.SetActiveSafe(go.transform.Find("OOXX_" + i), pvpMgr.levelUpBattles[i - 1] != string.Empty);
                            Util.SpriteName(go.transform.Find("OOXX_" + i), pvpMgr.levelUpBattles[i - 1] == "1" ? "icon_pvp_circle" : "icon_pvp_fork");
                        }
                        else
                        {
                            Util.SetActiveSafe(go.transform.Find("OOXX_" + i), false);
                        } 
                    }
                });
            }

        }
        else
        {
            // The rewards come from pvpMgr.setRewardItem, which sendResult called with the battle
            // result reply.
            var reward = pvpMgr.getRewardItem();
            resultGo = GetUI(gameObject, "PVP_WIN_2", "PVP/PVP_WIN_2", (go) =>
            {
                for (int i = 0; i < 5; i++)
                {
                    var actived = i < reward.Count;
                    var itemT = go.transform.Find("items/item (" + i + ")");
                    Util.SetActiveSafe(itemT, actived);
                    if (actived)
                        Util.updateAwardBox(itemT, reward[i], string.Empty, false, null, false);
                }
                go.transform.Find("items").GetComponent<UIGrid>().repositionNow = true;
                Util.Text(go.transform.Find("add"), "+" + pvpMgr.levelInf.win);
                // preSocre is set only by getPVPInfo, so it still holds the score from before the
                // battle, while sendResult has already updated score. Example: 40 then 55 with
                // requiredScore 100 animates the bar from 0.4 to 0.55.
                Util.updateExpSlide(go.transform.Find("Progress Bar"), (float)pvpMgr.preSocre / pvpMgr.levelInf.requiredScore, (float)pvpMgr.score / pvpMgr.levelInf.requiredScore);
            });
        }

        if (resultGo == null)
        {
            resultGo = GetUI(gameObject, "PVP_WIN_1", "PVP/PVP_WIN_1");

        }
        if (resultGo == null)
            return;
        // The banner follows the outcome. The group icon and its level sub-icon show the current
        // level after the result.
        Util.DoTexture(resultGo.transform.Find("title"), !win ? "PVP/pvp_banner_lost" : "PVP/pvp_banner_victory");
        Util.SpriteName(resultGo.transform.Find("icon"), Util.PVPGroup2Name(pvpMgr.levelInf.group));
        for (int i = 1; i < 4; i++)
        {
            Util.SetActiveSafe(resultGo.transform.Find("icon/" + i), i == pvpMgr.levelInf.level);

        }
        // Closing the popup also ends the current guide step.
        Util.OnClick(resultGo.transform.Find("BlackBtn"), go =>
        {
            resultGo.SetActive(false);
            EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
        });
    }

    /// <summary>
    /// 更新匹配界面，玩家和对手信息
    /// </summary>
    /// <param name="isLeft">If set to <c>true</c> is left.</param>
    /// <param name="level">Level.</param>
    /// <param name="name">Name.</param>
    /// <param name="battlePoint">Battle point.</param>
    /// <param name="team">Team.</param>
    void updateVSInfo(bool isLeft, int level, string name, int battlePoint, List<HeroCard> team, string iconID = "30501")
    {
        // Fills one side of the VS screen: Blue for the player and Red for the opponent. Slot 0 is
        // the avatar, and slots 1 to 4 hold up to four heroes, with empty slots hidden. The
        // player's images go through DoSkin. The opponent's are loaded as textures by path, using
        // the hero's skin id or 0 when it has no hero data.
        var vs = transform.Find("PVP_VS");
        vs = isLeft ? vs.Find("Blue") : vs.Find("Red");
        Util.Text(vs.Find("Lv"), string.Empty + level);
        Util.Text(vs.Find("name"), name);
        Util.Text(vs.Find("battle"), string.Empty + battlePoint);
        if (isLeft)
        {
            Util.DoSkin(vs.Find("0/icon"), iconID, SkinType.Head);
        }
        else
        {
            Util.DoTexture(vs.Find("0/icon"), "heros/head/" + iconID);
        }
        Util.SetActiveSafe(vs.Find("0/type"), false);
        Util.SetActiveSafe(vs.Find("0/Star"), false);
        Util.SetActiveSafe(vs.Find("0/lv"), false);
        for (int i = 1; i < 5; i++)
        {
            if (i <= team.Count)
            {
                Util.SetActiveSafe(vs.Find("" + i), true);
                var hero = team[i - 1];
                if (isLeft)
                {
                    Util.DoSkin(vs.Find(i + "/icon"), hero.typeId, SkinType.Head);
                }
                else
                {
                    Util.DoTexture(vs.Find(i + "/icon"), Util.GetSkinPathWithId(hero.typeId, hero.hero != null ? hero.hero.skin_id : 0, SkinType.Head));
                }
                vs.Find(i + "/box").GetComponent<UISprite>().spriteName = Util.Color2Circle(hero.color);
                vs.Find(i + "/type").GetComponent<UISprite>().spriteName = "F" + hero.classId;
                vs.Find(i + "/Star").GetComponent<StarLayer>().starDepth = 99;
                vs.Find(i + "/Star").GetComponent<StarLayer>().star = hero.star;
                Util.Text(vs.Find(i + "/lv"), StrUtil.GetText("str_10468", hero.level));
            }
            else
            {

                Util.SetActiveSafe(vs.Find("" + i), false);
            }
        }
    }
    /// <summary>
    /// 展示玩家编队
    /// </summary>
    /// <param name="playerID">Player I.</param>
    /// <param name="playerType">Player type.</param>
    public void updateTeam(int playerID,int playerType = 1)
    {
        // Shows another player's team popup. While the details load, only the backdrop and
        // background are visible. If the request fails, the callback never runs and the popup
        // stays in that state until the backdrop is tapped.
        if(playerID == 0)
        {
            Debug.Log("player id = 0");
            return;
        }
        var teamTs = transform.Find("PVP/Team");
        Util.SetActiveSafe(teamTs, true);
        NGUITools.SetActiveChildren(teamTs.gameObject, false);
        Util.SetActiveSafe(teamTs.Find("bg"), true);
        Util.SetActiveSafe(teamTs.Find("black"), true);
        // Cached details are shown at once. Otherwise getPlayerbyID fetches them and the callback
        // adds them to the cache.
        var playerInfo = playersInfo.Find(p => p.playerid == playerID);
        Action showPlayerInfo = () =>
        {
            NGUITools.SetActiveChildren(teamTs.gameObject, true);
            Util.Text(teamTs.Find("Name"), playerInfo.playername);
            Util.Text(teamTs.Find("battlePoint"), string.Empty + playerInfo.ce);
            Util.Text(teamTs.Find("win_1"), string.Empty + playerInfo.wincount);
            Util.Text(teamTs.Find("win_2"), playerInfo.winrate + "%");
            Util.DoSkin(teamTs.Find("0/icon"), playerInfo.iconid, SkinType.Head);
            Util.SetActiveSafe(teamTs.Find("0/type"), false);
            // Up to four heroes are shown. Level, icon, frame and class come from DataLoader's
            // card for the entry, and the star count comes from the formation entry itself.
            for (int i = 1; i <= 4; i++)
            {
                if (i - 1 < playerInfo.formation.Count)
                {
                    Util.SetActiveSafe(teamTs.Find("" + i), true);
                    var hero = playerInfo.formation[i - 1];
                    var card = DataLoader.Instance.getCard(hero);
                    Util.Text(teamTs.Find(i + "/lv"), StrUtil.GetText("str_10468", card.level));
                    Util.DoSkin(teamTs.Find(i + "/icon"), card.typeId, SkinType.Head);
                    teamTs.Find(i + "/box").GetComponent<UISprite>().spriteName = Util.Color2Circle(card.color);
                    teamTs.Find(i + "/type").GetComponent<UISprite>().spriteName = "F" + card.classId;
                    teamTs.Find(i + "/Star").GetComponent<StarLayer>().star = hero.star;
                }
                else
                    Util.SetActiveSafe(teamTs.Find("" + i), false);
            }
        };


        if (playerInfo == null)
        {
            getPlayerbyID(playerID,playerType, objs =>
            {
                playerInfo = objs[0] as PvpShowotherplayerResponce;
                playersInfo.Add(playerInfo);
                showPlayerInfo();
            });
        }
        else
            showPlayerInfo();
    }

    /// <summary>
    /// 数据统计
    /// </summary>
    /// <param name="t"></param>
    void updateLayer(Transform t)
    {
        // Fills one side of the after-battle statistics. The side is chosen by whether the
        // transform's name contains "left". Up to four rows are filled from ScoreMgr, using only
        // entries whose teamBase is true. Rows without an entry are hidden.
        bool isLeft = t.name.ToLower().Contains("left");
        var ScoreMgr = HelixSingleton<ScoreMgr>.Instance;
        var dataList = isLeft ? ScoreMgr.Left : ScoreMgr.Right;
        Transform TeamInfo = t.Find("TeamInfo");
        Transform CardInfo = t.Find("CardInfo");
        for (int i = 0; i < 4; i++)
        {
            // An entry is used only when it exists and teamBase is true; otherwise the row gets
            // null and is hidden below.
            BattleScoreOne data = i < dataList.Count ? dataList[i].teamBase ? dataList[i] : null : null;
            Transform child = TeamInfo.GetChild(i);
            if (data != null)
            {
                Action<BattleScoreOne> act = one =>
                {
                    if (isLeft)
                    {
                        Util.DoSkin(child.Find("Texture"), one.inf.baseCard.pic, SkinType.Story);
                    }
                    else
                    {
                        Util.DoTexture(child.Find("Texture"), Util.GetSkinPathWithId(one.inf.typeId, one.inf.hero != null ? one.inf.hero.skin_id : 0, SkinType.Story));
                    }
                    Util.Text(child.Find("scire"), one.total);
                    Util.Text(child.Find("label"), one.inf.cardName);
                    // Tapping a row's detail button fills the CardInfo panel with that hero's
                    // damage, healing, lifetime, bond flag and total.
                    Util.OnClick(child.Find("btn_2"), o => {
                        if (isLeft)
                        {
                            Util.DoSkin(CardInfo.Find("card"), one.inf.baseCard.pic, SkinType.Card);
                        }
                        else
                        {
                            Util.DoTexture(CardInfo.Find("card"), Util.GetSkinPathWithId(one.inf.typeId, one.inf.hero != null ? one.inf.hero.skin_id : 0, SkinType.Card));
                        }
                        Util.Text(CardInfo.Find("Label_1"), one.dmgScore);
                        Util.Text(CardInfo.Find("Label_2"), one.cureScore);
                        Util.Text(CardInfo.Find("Label_3"), one.lifeTime + "s");
                        // The bond flag chooses between the two text keys passed to
                        // StrUtil.GetText.
                        Util.Text(CardInfo.Find("Label_4"), StrUtil.GetText(one.bond ? "是" : "否"));
                        Util.Text(CardInfo.Find("Label_5"), one.total);
                    });
                };
                act(data);

                var btn = child.Find("btn_1");
                // The switch button appears only for bond entries. Tapping it calls change on the
                // entry, then redraws this side one frame later. The coroutine runs on the
                // button's own UIEventListener, so it does not depend on this panel being active.
                Util.SetActiveSafe(btn, data.bond);
                if (data.bond)
                {
                    Util.OnClick(btn, oo =>
                    {
                        data.change(isLeft);
                        oo.GetComponent<UIEventListener>().StartCoroutine(updateLater(t));
                    });
                }
            }
            Util.SetActiveSafe(child, data != null);
        }
    }
    IEnumerator updateLater(Transform t)
    {
        // A zero-second wait still yields at least one frame before the redraw.
        yield return new WaitForSeconds(0);
        updateLayer(t);
    }

    /// <summary>
    /// Battle end callback. The outcome and report are stored on pvpMgr, with isResult set so
    /// loadInfo shows the popup on return, and the result is posted. Only a successful reply builds
    /// the statistics screen under UI Root. Any exception while building it is logged and leads
    /// straight back to the Main scene.
    /// </summary>
    void showResult(bool isWin, string report)
    {
        pvpMgr.report = report;
        pvpMgr.isResult = true;
        pvpMgr.isWin = isWin;
        sendResult(pvpMgr.isWin, objs =>
        {
            try
            {
                DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.PVP_DO, 1);
                ScoreMgr ScoreData = HelixSingleton<ScoreMgr>.Instance;
                GameObject obj = GameObject.Find("stageEvents");
                if (obj != null)
                {
                    obj.SetActive(false);
                }
                Transform ts = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("c/UI_PVP_AfterBattle") as GameObject).transform;
                Action<Transform> act = t =>
                {
                    if (t == null)
                        return;
                    Util.Text(t.Find("name_1"), ScoreData.LeftName);
                    Util.Text(t.Find("name_2"), ScoreData.RightName);
                    Util.Text(t.Find("score_1"), ScoreData.LeftTotal);
                    Util.Text(t.Find("score_2"), ScoreData.RightTotal);
                    Util.SetActiveSafe(t.Find("victory_1"), isWin);
                    Util.SetActiveSafe(t.Find("victory_2"), !isWin);
                };
                Util.OnClick(ts.Find("btn"), o =>
                {
                    // Leaving the statistics screen kills running tweens, clears the battle
                    // controller reference and loads the Main scene.
                    DOTween.Clear(true);
                    BattleSceneController.instance = null;
                    SceneMgr.LoadLevel("Main", false);
                });
                updateLayer(ts.Find("Left"));
                updateLayer(ts.Find("Right"));
                act(ts.Find("Title"));
            }
            catch (Exception e)
            {
                Debug.Log(e);
                SceneMgr.LoadLevel("Main", false);
            }
        });
    }


    /// <summary>
    /// 更新匹配状态GUI
    /// </summary>
    /// <returns>The match.</returns>
    IEnumerator updateMatchingLabel()
    {
        // The dots grow once and then stay. textLength goes 0, 1, 2, 3 and then remains 3, so the
        // label shows no dots, then ".", "..", and "..." from then on. The loop runs until
        // CancelMatch stops it by name.
        int textLength = 0;
        string matchTx = StrUtil.GetText("str_10162");
        string dotTx = "...";
        while (true)
        {
            string tx1 = dotTx.Substring(0, textLength);
            Util.Text(transform.Find("PVP/Matching/Label"), matchTx + tx1);
            yield return new WaitForSeconds(0.3f);
            textLength = textLength <= dotTx.Length - 1 ? textLength + 1 : dotTx.Length;
        }
    }
    #region 功能使用

    /// <summary>
    /// 监听次数变化
    /// </summary>
    /// <param name="param">Parameter.</param>
    void MatchCountUpdate(params object[] param)
    {
        // Handler for match count changes and guide termination. It refreshes the buttons and the
        // resource bar.
        updateMatchBtn();
        if (resCtrl != null)
            resCtrl.DoUpdate();
    }

    /// <summary>
    /// Starts a score match. Matches must remain and the team needs at least three members. When a
    /// level-up is available, a reminder alert is shown once, before matching, until OnBack resets
    /// isTip. isScoreUp is set before startMatching because the matching coroutine reads it.
    /// </summary>
    public void OnScoreUp()
    {
        Action doMatch = () =>
        {
            pvpMgr.isScoreUp = true;
            isShowScore = true;
            startMatching();
        };
        if (pvpMgr.matchTimes < 1)
        {
            Util.Tip(StrUtil.GetText("str_10163"));
        }
        else if (pvpMgr.pvpTeam.Count < 3)
        {
            Util.Tip(StrUtil.GetText("str_10164"));
        }
        else if (pvpMgr.canLevelUp && !isTip)
        {
            Util.Alert(StrUtil.GetText("str_10387"), true, () => doMatch());
            // isTip is set when the alert opens, not when it is confirmed, so dismissing it still
            // counts as shown.
            isTip = true;
        }
        else
        {
            doMatch();
        }



    }

    /// <summary>
    /// Starts a level-up match. It requires three team members and an available level-up, and no
    /// match-count check is made on this path. Without a level-up, isMaxScore chooses which tip
    /// explains why.
    /// </summary>
    public void OnLevelUp()
    {
        if (pvpMgr.pvpTeam.Count < 3)
        {
            Util.Tip(StrUtil.GetText("str_10164"));
            return;
        }

        if (!pvpMgr.canLevelUp)
        {
            if (pvpMgr.isMaxScore)
            {
                Util.Tip(StrUtil.GetText("str_10452"));
            }
            else
            {
                Util.Tip(StrUtil.GetText("str_10453"));
            }
            return;
        }


        pvpMgr.isScoreUp = false;
        isShowScore = false;
        startMatching();
    }

    /// <summary>
    /// 关闭侧边栏.
    /// </summary>
    /// <param name="tween">If set to <c>true</c> tween.</param>
    public void ClosePage(bool tween = true)
    {
        // State 0 makes pageControler play both side pages back to their closed positions.
        isHistoryOpen = false;
        isRankingOpen = false;
        pageControler(0, isFormationOpen, true, tween);
    }
    /// <summary>
    /// 侧边栏移动
    /// </summary>
    /// <param name="state">状态码 -1 右侧边栏. 0关闭 1左侧边栏.</param>
    /// <param name="formation">是否编队状态，调整侧边栏位置</param>
    /// <param name="back">If set to <c>true</c> back.</param>
    /// <param name="tween">If set to <c>true</c> tween.</param>
    void pageControler(int state, bool formation, bool back, bool tween)
    {
        // State 1 moves only RightPage (history) and state -1 moves only LeftPage (ranking). Any
        // other value moves both. from.x is the closed position, which shifts further out while
        // the formation editor is open. Play(!back) plays forward to open and in reverse to close,
        // and tween false gives a zero duration, so the page jumps.
        float offsetXOpen = 0;
        Transform ts = null;
        if (state != 1)
        {
            ts = transform.Find("PVP/LeftPage");
            TweenPosition tween_pos = ts.GetComponent<TweenPosition>();
            offsetXOpen = !formation ? -365f : -413f;
            tween_pos.from.x = offsetXOpen;
            tween_pos.duration = tween ? 0.3f : 0f;
            tween_pos.Play(!back);
        }
        if (state != -1)
        {
            ts = transform.Find("PVP/RightPage");
            TweenPosition tween_pos = ts.GetComponent<TweenPosition>();
            offsetXOpen = !formation ? 806 : 890f;
            tween_pos.from.x = offsetXOpen;
            tween_pos.duration = tween ? 0.3f : 0f;
            tween_pos.Play(!back);
        }
    }

    public void ToggleHistory()
    {
        // Flipping the flag first means back is true exactly when the page is being closed.
        isHistoryOpen = !isHistoryOpen;
        pageControler(1, isFormationOpen, !isHistoryOpen, true);
    }

    public void ToggleRanking()
    {
        isRankingOpen = !isRankingOpen;
        pageControler(-1, isFormationOpen, !isRankingOpen, true);
    }

    public void ChangeTeam()
    {
        // With no cards owned, the formation editor is not opened.
        if (PlayerData.Instance.cards.Count == 0)
            return;
        //重新编队
        toggleTeam(true);
    }

    public void OnShop()
    {
        // The shop prefab is created and configured only on the first call. Its close and purchase
        // events refresh the resource bar. Later calls just reactivate the existing child.
        var shop = transform.Find("UI_Shop");
        if (shop == null)
        {
            var g = NGUITools.AddChild(this.gameObject, ResLoader.Load("c/UI_Shop") as GameObject);
            g.name = "UI_Shop";
            shop = g.transform;
            shop.GetComponent<ShopPanel>().SetShop(ShopBase.ShopType.Common, 104, true);
            shop.GetComponent<ShopPanel>().OnClose += () => resCtrl.DoUpdate();
            shop.GetComponent<ShopPanel>().buyFinisedVoid += () => resCtrl.DoUpdate();
        }
        Util.SetActiveSafe(shop, true);
    }


    public void OnBack()
    {
        // Clearing isTip lets the level-up reminder in OnScoreUp appear again on the next visit.
        isTip = false;
        HelixSingleton<SceneMgr>.Instance.Pop();
    }

    public void GameOver()
    {
        // Hides every battle result popup this panel may have created.
        Util.SetActiveSafe(transform.Find("PVP_WIN_1"), false);
        Util.SetActiveSafe(transform.Find("PVP_WIN_2"), false);
        Util.SetActiveSafe(transform.Find("PVP_WIN_3"), false);
        Util.SetActiveSafe(transform.Find("PVP_LOST"), false);
    }

    #endregion
    #region server command



    /// <summary>
    /// Requests the PVP lobby state. On success every field is copied onto pvpMgr before clientDo
    /// runs, so callbacks see fresh values. preSocre and score both take the server score, which
    /// makes it the baseline for the next result bar. keyid is parsed with int.Parse and throws if
    /// it is not numeric.
    /// </summary>
    Coroutine getPVPInfo(ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
        return StartCoroutine(ServerCommand.create(Command.PvpOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get).
            send<PvpOpenResponce>((code, obj) =>
            {

                if (code == 0)
                {
                    pvpMgr.playerRank = obj.rank_sn;
                    pvpMgr.seasonEndTm = obj.pvp_resettm;
                    pvpMgr.preSocre = obj.score;
                    pvpMgr.score = obj.score;
                    pvpMgr.level = int.Parse(obj.keyid);
                    PlayerData.Instance.badge = obj.badge;
                    pvpMgr.freeCount = obj.freecount;
                    pvpMgr.buyCount = obj.buycount;
                    pvpMgr.canLevelUp = obj.levelup == 1;
                    pvpMgr.canLevelUpTimes = obj.levelupcount;
                    pvpMgr.history = obj.history;
                    pvpMgr.ranking = obj.rank;
                    //仅胜利/失败不管是否满足，皆能升级/未满足等级升级规则
                    pvpMgr.levelUpBattles = obj.leveluplog;
                    //重置次数
                    pvpMgr.buytmsday = obj.buytmsday;
                    if (clientDo != null)
                        clientDo(obj);
                }
                else if (failDo != null)
                    failDo(obj);
            }));
    }

    /// <summary>
    /// Requests a score-match opponent. On failure failDo is called with no arguments, so a failure
    /// handler must not read objs[0].
    /// </summary>
    Coroutine normalMatch(ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
        return StartCoroutine(ServerCommand.create(Command.PvpNormalmatch, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<PvpNormalmatchResponce>(
               (code, obj) =>
               {
                   if (code == 0)
                   {
                       if (clientDo != null)
                           clientDo(obj);
                   }
                   else if (failDo != null)
                       failDo();
               }));
    }

    /// <summary>
    /// Requests a level-up match opponent. It behaves like normalMatch: clientDo receives the
    /// reply, and failDo gets no arguments.
    /// </summary>
    Coroutine levelUpMatch(ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
        return StartCoroutine(ServerCommand.create(Command.PvpLevelupmatch, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<PvpLevelupmatchResponce>(
               (code, obj) =>
               {
                   if (code == 0)
                   {
                       if (clientDo != null)
                           clientDo(obj);
                   }
                   else if (failDo != null)
                       failDo();
               }));
    }

    /// <summary>
    /// Posts the result as 1 for a win and 0 otherwise, along with the report and data version. The
    /// coroutine runs on ServerSender's instance, not this panel. On success the score, level,
    /// badge and level-up fields are updated, loot is added and the rewards are stored before
    /// clientDo. preSocre is left unchanged.
    /// </summary>
    Coroutine sendResult(bool isWin, ClientDoHandler clientDo = null)
    {

        return ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.PvpFightingresult, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("result", isWin == false ? 0 : 1).
            addPostValue("report", pvpMgr.report).addPostValue("data_version", PlayerData.Instance.dataVersion).
                        send<PvpFightingresultResponce>((code, obj) =>
                        {
                            if (code == 0)
                            {
                                pvpMgr.score = obj.score;
                                pvpMgr.level = int.Parse(obj.keyid);
                                PlayerData.Instance.badge = obj.badge;


                                pvpMgr.canLevelUp = obj.levelup == 1;

                                pvpMgr.canLevelUpTimes = obj.levelupcount;

                                pvpMgr.levelUpBattles = obj.leveluplog;//仅胜利/失败不管是否满足，皆能升级/未满足等级升级规则
                                obj.items.ForEach(i => PlayerData.Instance.addLoot(i));
                                pvpMgr.setRewardItem(obj);
                                if (clientDo != null)
                                    clientDo(obj);
                            }
                        }));
    }
    /// <summary>
    /// 购买匹配次数
    /// </summary>
    /// <returns></returns>
    Coroutine buyMatchTimes(ClientDoHandler clientDo = null)
    {
        // On success the match and purchase counts are updated. When buyTmsCost is now 0 or less,
        // an activity refresh event is raised before clientDo.
        return StartCoroutine(ServerCommand.create(Command.PvpBuymatchtms, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<PvpBuymatchtmsResponce>(
               (code, obj) =>
               {
                   if (code == 0)
                   {
                       pvpMgr.freeCount = obj.freecount;
                       pvpMgr.buyCount = obj.buycount;
                       pvpMgr.buytmsday = obj.buytmsday;
                       if (pvpMgr.buyTmsCost <= 0)
                       {
                           EventMgr.Ins.DoEvent(EvtType.Activity_RefreshOne, ACTIVITY_TYPE.DOUJICHANG_WANGZHE);
                       }
                       if (clientDo != null)
                           clientDo(obj);
                   }
               }));
    }

    /// <summary>
    /// Sends player_type and playerid. clientDo runs only on success, and nothing happens on
    /// failure.
    /// </summary>
    Coroutine getPlayerbyID(int playerID,int playerType, ClientDoHandler clientDo = null)
    {
        return StartCoroutine(ServerCommand.create(Command.PvpShowotherplayer, ServerCommand.URLType.Game, ServerCommand.SendType.Get).
            addPostValue("player_type",playerType).
            addPostValue("playerid",playerID).
            send<PvpShowotherplayerResponce>((code, obj) =>
               {
                   if (code == 0 && clientDo != null)
                       clientDo(obj);
               }));
    }
    /// <summary>
    /// 保存编队战
    /// </summary>
    /// <param name="clientDo">Client do.</param>
    void saveFormation(ClientDoHandler clientDo = null)
    {
        // A team under three members is rejected with a tip, and closing the tip ends the guide
        // step with false.
        if (currentTeam.members.Count < 3)
        {
            string tips = StrUtil.GetText("str_10165");
            Util.Tip(tips, () => EventMgr.Ins.DoEvent(EvtType.Guide_Ended, false));
            return;
        }

        string heroids = string.Empty;
        // The hero ids are joined with underscores by trimming the trailing separator. Example:
        // ids 11, 12 and 13 become "11_12_13".
        if (currentTeam.members.Count > 0)
        {
            currentTeam.members.ForEach(card =>
            {
                heroids += card.hero.heroid + "_";
            });
            heroids = heroids.Substring(0, heroids.Length - 1);

        }
        StartCoroutine(ServerCommand.create(Command.PvpFormationsave, ServerCommand.URLType.Game, ServerCommand.SendType.Get).
                        addPostValue("heroids", heroids).
                        send<PvpFormationsaveResponce>((code, obj) =>
                        {
                            if (code == 0)
                            {
                                if (clientDo != null)
                                    clientDo(obj);
                                // The guide step ends with true only after the server accepts the
                                // formation.
                                EventMgr.Ins.DoEvent(EvtType.Guide_Ended, true);
                            }
                        }));
    }

    Coroutine getAllHero(ClientDoHandler clientDo = null)
    {
        // Requests all heroes and stores them through PlayerData.SetHeroAll before calling
        // clientDo.
        return StartCoroutine(ServerCommand.create(Command.HeroAll, ServerCommand.URLType.Game, ServerCommand.SendType.Get).
            send<HeroAllResponce>((c, obj) =>
            {
                if (c == 0)
                {
                    PlayerData.Instance.SetHeroAll(obj);
                    if (clientDo != null)
                        clientDo(obj);
                }
            }));
    }

    #endregion
    /// <summary>
    /// Callback shape for the server commands. Handlers read the typed reply from param[0].
    /// </summary>
    private delegate void ClientDoHandler(params object[] param);
}
