/*
 * Runs a Unity panel for a mode made of maps with two stage slots each, a timed event boss map, a
 * patrol sweep, a reset and a shop. Awake requests the mode's state from the server, and the
 * sulaInfo setter turns the reply into the static sulaMaps dictionary and the sulaTeam formation.
 * updateMaps then draws every map, stage and road from that dictionary and rebinds the stage
 * clicks. A click opens the challenge, quarter or award window according to the stage status. Each
 * window sends its own command, and on code 0 writes the reply back into the stage objects and
 * calls updateMaps again. A one-second timer counts stage timers down and asks for fresh state
 * when a Quartering timer runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandDataObjects;
using DG.Tweening;

public class SuLaPanel : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Used only to show the "reset_tms/3" label in updateRes; the reset count itself comes from
    /// the server.
    /// </summary>
    const int MAX_RESET_TIMES = 3;
    /// <summary>
    /// Number of team slot objects updateTeam tries to fill in the challenge window; the loop stops
    /// earlier at the first slot object that is missing.
    /// </summary>
    const int MAX_CHALLENGE_TEAM_MEMBERS = 4;
    /// <summary>
    /// Player level below which the event boss map shows its lock overlay and ignores clicks.
    /// </summary>
    const int unLockLv = 30;

    /// <summary>
    /// Callbacks take a params array because the server wrappers pass the reply as the one element,
    /// so handlers read objs[0] and cast it.
    /// </summary>
    private delegate void ClientDoHandler(params object[] param);

    /// <summary>
    /// Formation for normal stage challenges, rebuilt from formation_ids every time sulaInfo is
    /// assigned.
    /// </summary>
    Team sulaTeam;
    /// <summary>
    /// Holds at most the one hero picked in the quarter picker; Awake's open reply creates it with
    /// width 1, and each opening of the quarter window clears it.
    /// </summary>
    Team quarterTeam;
    /// <summary>
    /// Formation for the event boss battle, replaced from the server's last_list each time the
    /// event map is entered.
    /// </summary>
    Team trippyForrestTeam;
    /// <summary>
    /// Hero ids parsed from the event's hero_list, passed to the formation panel together with
    /// trippyForrestTeam and removed from that team on entry.
    /// </summary>
    List<int> trippyForrestExistHeroes = new List<int>();
    /// <summary>
    /// This and the next four properties ask GameActivityFactory again on every read, so labels and
    /// hot icons follow an activity starting or ending without a cached flag.
    /// </summary>
    private bool inSulaWelfareApAvt
    {
        get
        {
            GameActivity activity = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Sula_Welfare_AP, -1);
            return activity != null;
        }
    }
    private bool inSulaWelfareChallengeGoldAvt
    {
        get
        {
            GameActivity activity = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Sula_Welfare_Challenge_Gold, -1);
            return activity != null;
        }
    }
    private bool inSulaWelfareChallengeSulaCoinAvt
    {
        get
        {
            GameActivity activity = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Sula_Welfare_Challenge_SulaCoin, -1);
            return activity != null;
        }
    }
    private bool inSulaWelfareQuarterGoldAvt
    {
        get
        {
            GameActivity activity = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Sula_Welfare_Quarter_Gold, -1);
            return activity != null;
        }
    }
    private bool inSulaWelfareQuarterSulaCoinAvt
    {
        get
        {
            GameActivity activity = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Sula_Welfare_Quarter_SulaCoin, -1);
            return activity != null;
        }
    }
    /// <summary>
    /// Finds the formation child by name and creates it from the "c/UI_Formation" prefab on first
    /// use, so later reads reuse the same child; it returns null when the prefab fails to
    /// instantiate.
    /// </summary>
    private FormationPanel formation
    {
        get
        {
            UnityEngine.Transform ts = transform.Find("UI_Formation");
            if (ts == null)
            {
                UnityEngine.GameObject go = NGUITools.AddChild(gameObject, ResLoader.Load("c/UI_Formation") as UnityEngine.GameObject);
                if (go == null)
                {
                    return null;
                }
                go.name = "UI_Formation";
                ts = go.transform;
            }
            return ts.GetComponent<FormationPanel>();
        }
    }
    /// <summary>
    /// Static, so the dictionary is shared by all instances of the panel and outlives any one of
    /// them; only the sulaInfo setter replaces it.
    /// </summary>
    private static Dictionary<int, SulaMap> sulaMaps;
    /// <summary>
    /// Quarter duration in seconds from the player's VIP row, 3600 when no row exists; for example
    /// 3600 shows as 01:00:00 in the quarter window.
    /// </summary>
    private int quarterTime { get { Data.Vip vip = Data.Vip.create(PlayerData.Instance.vip); if (vip == null) { return 3600; } return vip.sula_hook_cd; } }
    CommandDataObjects.SulaOpenResponce _sulaInfo;
    /// <summary>
    /// Assigning this rebuilds all derived state: a new map dictionary, the challenge team and the
    /// player's coin count, so callers replace the whole response object instead of editing its
    /// maps.
    /// </summary>
    private CommandDataObjects.SulaOpenResponce sulaInfo
    {
        get
        {
            return _sulaInfo;
        }
        set
        {
            _sulaInfo = value;
            sulaMaps = new Dictionary<int, SulaMap>();
            foreach (CommandDataObjects.SulaOneMap map in _sulaInfo.maps)
            {
                // Several SulaOneMap entries can share a mapid; the first creates the SulaMap and
                // later ones add their stages to it.
                SulaMap mapInfo = null;
                if (!sulaMaps.ContainsKey(map.mapid))
                {
                    mapInfo = new SulaMap(map.mapid, 6);
                    sulaMaps.Add(map.mapid, mapInfo);
                }
                else
                {
                    mapInfo = sulaMaps[map.mapid];
                }
                SuLaStage stage = new SuLaStage(map, 6);
                mapInfo.AddStage(stage);
                // Sets the red tip as soon as any stage is ready to collect; this setter never
                // clears it, which happens in OnDisable and after an award is collected.
                if (stage.status == SuLaStage.StageStatus.GetAward && !RedTipManager.Instance.sula)
                {
                    RedTipManager.Instance.sula = true;
                }
            }
            // Reads through the property getter, which already returns the new value assigned
            // above.
            sulaTeam = new Team(sulaInfo.formation_ids);
            PlayerData.Instance.sulaCoin = _sulaInfo.sula_coin;
        }
    }

    /// <summary>
    /// Returns null when either the map id or the stage id is missing, rather than throwing.
    /// </summary>
    SuLaStage getStage(int mapID, int stageID)
    {
        var map = sulaMaps.ContainsKey(mapID) ? sulaMaps[mapID] : null;
        if (map == null)
        {
            return null;
        }
        var stage = map.sulaStages.ContainsKey(stageID) ? map.sulaStages[stageID] : null;
        return stage;
    }

    /// <summary>
    /// The event team starts empty so the event panel can draw before the map has been entered.
    /// </summary>
    void Awake()
    {
        trippyForrestTeam = new Team(false);
        Data.TuituMapinfo.create(string.Empty);
        Data.TuituStageinfo.create(string.Empty);
        // Maps stay hidden until the open reply arrives, so no stage can be clicked before
        // sulaMaps exists.
        Util.SetActiveSafe(transform.Find("Maps"), false);
        openSuLa((objs) =>
        {
            Util.SetActiveSafe(transform.Find("Maps"), true);
            CommandDataObjects.SulaOpenResponce obj = objs[0] as CommandDataObjects.SulaOpenResponce;
            sulaInfo = obj;
            UnityEngine.Transform transRoot = transform.Find("Maps");
            if (transRoot == null)
            {
                return;
            }
            // Pairs dictionary key i+1 with the scene object "Map (i)" and renames it to the map
            // id, for example key 1 to "Map (0)". updateMaps and cdTimeReduce later look up maps
            // and stages by these id names, so the renaming must finish before updateMaps runs.
            for (int i = 0; i < sulaMaps.Count; i++)
            {
                SulaMap mapInfo = !sulaMaps.ContainsKey(i + 1) ? null : sulaMaps[i + 1];
                UnityEngine.Transform ts = transRoot.Find("Map (" + i + ")");
                if (ts != null && mapInfo != null)
                {
                    ts.name = mapInfo.detail.map_id + string.Empty;
                    // Only stage keys 1 and 2 of each map are bound to "Stage (0)" and "Stage
                    // (1)"; other stages get no scene object.
                    for (int j = 0; j < 2; j++)
                    {
                        var stageInfo = !mapInfo.sulaStages.ContainsKey(j + 1) ? null : mapInfo.sulaStages[j + 1];
                        UnityEngine.Transform ts2 = ts.Find("Stages/Stage (" + j + ")");
                        if (ts2 != null && stageInfo != null)
                        {
                            ts2.name = stageInfo.detail.stage_id + string.Empty;
                        }
                    }
                }
            }
            // Created here, inside the reply, so quarterTeam exists before updateMaps first binds
            // the stage clicks that can open the quarter window.
            quarterTeam = new Team(false);
            quarterTeam.width = 1;

            updateMaps();

            // Starts the countdown only after sulaMaps is built; cdTimeReduce then runs every
            // second from now on.
            InvokeRepeating("cdTimeReduce", 0, 1);
        });
        // Registered in Awake and removed in OnDestroy, so the handler lives exactly as long as
        // the component.
        EventMgr.Ins.RegistEvent(EvtType.Item_Use_Tms_Reset, onResetTms);
    }

    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Item_Use_Tms_Reset, onResetTms);
    }

    /// <summary>
    /// Handles the reset-count event from item use. It copies the count from the first argument's
    /// text into sulaInfo, and ignores the event before the first open reply.
    /// </summary>
    void onResetTms(params object[] args)
    {
        if (this == null || gameObject == null || args == null || sulaInfo == null)
        {
            return;
        }
        if (args.Length < 1)
        {
            return;
        }
        int reset_tms = sulaInfo.reset_tms;
        int.TryParse(args[0].ToString(), out reset_tms);
        sulaInfo.reset_tms = reset_tms;
    }

    /// <summary>
    /// Runs every second through InvokeRepeating. It ticks down every stage timer and refreshes the
    /// text of those that are quartering.
    /// </summary>
    void cdTimeReduce()
    {
        if (sulaMaps == null)
        {
            return;
        }

        foreach (var map in sulaMaps.Values)
        {
            foreach (var stage in map.sulaStages.Values)
            {
                // Every stage's livecd drops each second whatever its status; only Quartering
                // stages show it or act on it.
                stage.livecd -= 1;

                // Skipped while the panel is inactive in the hierarchy, so neither the refresh
                // request nor the label update happens then.
                if (stage.status == SuLaStage.StageStatus.Quartering && gameObject.activeInHierarchy)
                {
                    // When a quartering timer reaches zero, the whole state is fetched again and
                    // assigned, since the server decides the stage's next status.
                    if (stage.livecd <= 0)
                    {
                        openSuLa((objs) =>
                        {
                            CommandDataObjects.SulaOpenResponce obj = objs[0] as CommandDataObjects.SulaOpenResponce;
                            sulaInfo = obj;
                            updateMaps();
                        });
                    }
                    else
                    {
                        var stageTs = transform.Find("Maps/" + stage.detail.map_id + "/Stages/" + stage.detail.stage_id);
                        // Shows only the hours, minutes and seconds fields; for example livecd
                        // 3725 gives 01:02:05.
                        TimeSpan ts = new TimeSpan(0, 0, 0, stage.livecd);
                        string strCD = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
                        Util.Text(Util.FindSafe(stageTs, "time"), strCD);
                    }
                }
            }
        }

        // Each tick shows the event map when the activity exists and server time is not past its
        // end time, and hides it otherwise.
        GameActivity ga = GameActivityFactory.Instance.GetGameActivity(ACTIVITY_TYPE.Sula_TrippyForrest, -1);
        Util.SetActiveSafe(transform.Find("EventBossMap"), ga != null && !(TimeManager.Instance.NowIntServer > ga.endTime));
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        PlayerData.Instance.currentStage = null;
        updateMaps();
    }

    void OnDisable()
    {
        RedTipManager.Instance.sula = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Refreshes the resource bar, the reset counter such as "2/3" and the patrol item count; the
    /// reset label is skipped before the first open reply.
    /// </summary>
    void updateRes()
    {
        ResourcesController res = transform.Find("ResourcesBar").GetComponetSafe<ResourcesController>();
        if (res != null)
            res.DoUpdate();
        if (sulaInfo != null)
            Util.Text(transform.Find("num"), sulaInfo.reset_tms + "/" + MAX_RESET_TIMES);
        Util.Text(transform.Find("num3"), Util.ResCount(ResType.SuLaPatrolItem));
    }

    /// <summary>
    /// Fills the shared ChallengeWindow for the event boss. It differs from updateChallengePanel in
    /// using the floor-aware stage name, the stage's own recommended level, no welfare highlights,
    /// the event team and the event battle command.
    /// </summary>
    void updateTrippyForrestChallengePanel(SulaTrippyForrestStage stageInfo)
    {
        UnityEngine.Transform panel = transform.Find("ChallengeWindow");
        if (panel == null)
        {
            UnityEngine.Debug.LogError("ChallengeWindow null");
            return;
        }
        panel.gameObject.SetActive(true);

        UnityEngine.Transform tsYellow = panel.Find("yellow_window");
        if (tsYellow == null)
        {
            return;
        }
        Util.Text(tsYellow.Find("content"), StrUtil.GetText(stageInfo.detail.stage_desc));
        Util.Text(tsYellow.Find("name"), StrUtil.GetText(stageInfo.detail.stage_name, (object)SulaTrippyForrestStage.floor));
        Util.Text(tsYellow.Find("Label_3"), stageInfo.apChallengeCost);
        Util.Text(tsYellow.Find("Label_4"), stageInfo.recommendLv);
        Util.TextColor(tsYellow.Find("Label_3"), UnityEngine.Color.yellow);
        Util.TextColor(tsYellow.Find("Label_4"), PlayerData.Instance.level >= stageInfo.recommendLv ? UnityEngine.Color.white : UnityEngine.Color.red);
        Util.SetActiveSafe(tsYellow.Find("Label_3/icon_Hot_1"), false);
        // Turns on the event-only label that the normal challenge panel turns off, since both
        // panels share the same window.
        Util.SetActiveSafe(tsYellow.Find("Label_event"), true);
        UnityEngine.Transform grid = tsYellow.Find("items/Grid");
        // The window has eight award slots; slots past the award count are hidden, and a slot
        // object that is missing is logged.
        for (int i = 0; i < 8; i++)
        {
            UnityEngine.Transform tsItem = Util.FindSafe(grid, "item (" + i + ")");
            if (tsItem == null)
            {
                UnityEngine.Debug.LogError("item ({" + i + "}) null");
            }
            else if (i < stageInfo.awards.Count)
            {
                tsItem.gameObject.SetActive(true);
                List<int> award = stageInfo.awards[i];
                Util.updateAwardBox(tsItem, award);
                ItemTipController tipControl = tsItem.GetComponent<ItemTipController>();
                if (tipControl != null)
                {
                    tipControl.Init(award[1], award[0]);
                }
            }
            else
            {
                tsItem.gameObject.SetActive(false);
            }
        }
        updateTeam(trippyForrestTeam);
        Util.OnClick(tsYellow.Find("btn_2"), go =>
        {
            // With an empty team the fight request is not sent, only a tip is shown.
            if (trippyForrestTeam.members.Count < 1)
            {
                Util.Tip(StrUtil.GetText("str_10183"));
                return;
            }
            // The event server takes the hero ids as one comma-separated string.
            enterTrippyForrestBattle(trippyForrestTeam.GetIDStrSplitByComma(), (objs) =>
            {
                var obj = objs[0] as CommandDataObjects.SulaAfbattleResponce;
                // Builds the battle config key from the reply, for example typeid 14 and stageid 3
                // give "1_14_3"; with no matching row the battle is not started.
                string battleId = string.Format("{0}_{1}_{2}", 1, obj.typeid, obj.stageid);
                Data.TuituStageinfo s = Data.TuituStageinfo.create(battleId);
                if (s == null)
                {
                    UnityEngine.Debug.LogError("cant find TuituStageinfo with " + battleId);
                    return;
                }
                // Scene state is saved before the battle scene is created.
                SceneMgr.Instance.Save();
                BattleSceneController.createBattle(new StageInfo(s), null, obj.random_number, BattleType.Sula,
                    (win, report) =>
                    {
                        if (BattleSceneController.Instance != null)
                            BattleSceneController.Instance.BattleEnd(win);
                    }, trippyForrestTeam.members, 0, string.Empty);
            });
        });
        Util.OnClickBtn(tsYellow.Find("btn_4"), () =>
        {
            formation.setTeam(trippyForrestTeam, trippyForrestExistHeroes, true, StrUtil.GetText("如果出战角色在关卡中退场，则不可再进行编队参战"));
            formation.gameObject.SetActive(true);
        });
        // The formation is set here once the window opens, and again when btn_4 is clicked, so
        // adding or removing a member redraws this window's team slots.
        formation.setTeam(trippyForrestTeam, trippyForrestExistHeroes, true, StrUtil.GetText("如果出战角色在关卡中退场，则不可再进行编队参战"));
        formation.addMember = (HeroCard card) =>
        {
            updateTeam(trippyForrestTeam);
        };
        formation.removeMember = (HeroCard card) =>
        {
            updateTeam(trippyForrestTeam);
        };
        Util.OnClick(panel.Find("black"), go => { panel.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Decides whether the event boss map is shown and locked, and binds its click to the server
    /// entry call. Nothing happens when the activity is missing or the EventBossMap object is
    /// absent.
    /// </summary>
    void updateTrippyForrestMap()
    {
        GameActivity ga = GameActivityFactory.Instance.GetGameActivity(ACTIVITY_TYPE.Sula_TrippyForrest, -1);
        bool isActiveInAva = ga != null;
        UnityEngine.Transform eventBossMap = transform.Find("EventBossMap");
        if (eventBossMap == null || !isActiveInAva)
        {
            return;
        }
        // True when the activity opens within three days, that is within 259200 seconds.
        bool inAvaStart = ga.toStartTm > 0 && ga.toStartTm <= 3 * 24 * 3600;
        // Locked by time whenever the activity exists but is outside its active time, which covers
        // both before the start and after the end.
        bool avtTmLock = isActiveInAva && !ga.InActiveTm();
        bool lvLock = PlayerData.Instance.level < unLockLv;
        // A time-locked activity is shown only when it starts within three days; it then stays
        // visible with a lock overlay and a countdown.
        if (!isActiveInAva || (avtTmLock && !inAvaStart))
        {
            eventBossMap.gameObject.SetActive(false);
            return;
        }
        eventBossMap.gameObject.SetActive(true);
        UnityEngine.Transform markTs = eventBossMap.Find("mark");
        UnityEngine.Transform lockTs = markTs.Find("lock");
        if (lockTs == null)
        {
            return;
        }

        // The marker's bob tween, animation and texture run only when neither lock applies.
        TweenPosition markTween = eventBossMap.Find("mark").GetComponetSafe<TweenPosition>();
        if (markTween != null)
        {
            markTween.enabled = !lvLock && !avtTmLock;
        }

        lockTs.gameObject.SetActive(lvLock || avtTmLock);
        Util.SetActiveSafe(markTs.Find("anime"), !lvLock && !avtTmLock);
        Util.SetActiveSafe(eventBossMap.Find("Texture"), !lvLock && !avtTmLock);
        // The level lock is checked first, so a low-level player sees the level text even during a
        // pre-start countdown.
        if (lvLock)
        {
            Util.Text(lockTs, StrUtil.GetText("三十级解锁"));
        }
        else if (avtTmLock && inAvaStart)
        {
            TimeSpan vaiTs = TimeExtend.ToTimeSpan(ga.toStartTm);
            // Shows whole days with a minimum of one; for example toStartTm 3600 gives 0 days and
            // shows 1, and 200000 gives 2 days.
            Util.Text(lockTs, StrUtil.GetText("{0}天后开启活动", vaiTs.Days <= 1 ? 1 : vaiTs.Days));
        }
        else
        {
            Util.Text(lockTs, string.Empty);
        }
        // The click is bound even while locked, but it returns at once in that case, so the server
        // is asked only when the map is playable.
        Util.OnClickBtn(eventBossMap, () =>
        {
            if (lvLock || avtTmLock)
            {
                return;
            }
            enterTrippyForrest((objs) =>
            {
                var obj = objs[0] as CommandDataObjects.SulaAflistResponce;
                // The floor is stored statically on SulaTrippyForrestStage because the panel's
                // stage-name text reads it from there.
                SulaTrippyForrestStage.floor = obj.current_floor;
                // Every fifth floor uses config map 15 and the other floors map 14; for example
                // floor 10 gives 15 and floor 7 gives 14.
                int mapId = SulaTrippyForrestStage.floor % 5 == 0 ? 15 : 14;
                SulaTrippyForrestStage stage = new SulaTrippyForrestStage(mapId, 1);
                // Entries that do not parse as integers are skipped, so an empty hero_list leaves
                // the list empty.
                string[] strHeroList = obj.hero_list.Split(',');
                trippyForrestExistHeroes = new List<int>();
                for (int i = 0; i < strHeroList.Length; i++)
                {
                    int typeId = 0;
                    if (int.TryParse(strHeroList[i], out typeId))
                    {
                        trippyForrestExistHeroes.Add(typeId);
                    }
                }
                // The last team arrives comma-separated and is turned into underscores before the
                // Team constructor is given the string.
                obj.last_list = obj.last_list.Replace(',', '_');
                trippyForrestTeam = new Team(obj.last_list);
                // Removes from the restored team every hero whose heroid is in the parsed list;
                // the loop stops early once the team is empty.
                for (int i = 0; i < trippyForrestExistHeroes.Count; i++)
                {
                    if (trippyForrestTeam.Count == 0)
                    {
                        break;
                    }
                    trippyForrestTeam.members.RemoveAll(m => m.hero.heroid == trippyForrestExistHeroes[i]);
                }
                updateTrippyForrestChallengePanel(stage);
            });
        });
    }

    /// <summary>
    /// Redraws the event map, resources, stages, roads and grids from sulaMaps and rebinds stage
    /// clicks; it returns early while sulaMaps is still null.
    /// </summary>
    void updateMaps()
    {
        if (sulaMaps == null)
        {
            return;
        }
        updateTrippyForrestMap();
        updateRes();
        UnityEngine.Transform trans = transform.Find("Maps");
        // Walks map keys 1, 2, 3 and so on, and stops at the first key that is missing, so later
        // maps are not drawn.
        for (int i = 0; i < sulaMaps.Count; i++)
        {
            SulaMap mapInfo = !sulaMaps.ContainsKey(i + 1) ? null : sulaMaps[i + 1];
            if (mapInfo == null)
            {
                break;
            }
            UnityEngine.Transform tsMap = trans.Find(mapInfo.detail.map_id + string.Empty);
            if (tsMap != null)
            {
                bool isUnlockFirst = false;
                bool isUnlockSecend = false;
                // isUnlockFirst becomes true when either stage is past Lock, and isUnlockSecend
                // when either stage is past both Lock and Challenge; they drive the road and base
                // below.
                for (int j = 0; j < 2; j++)
                {
                    SuLaStage stageInfo = !mapInfo.sulaStages.ContainsKey(j + 1) ? null : mapInfo.sulaStages[j + 1];

                    // A map missing stage 1 or 2 finds no stage object and skips it.
                    UnityEngine.Transform stageTs = stageInfo == null ? null : tsMap.Find("Stages/" + stageInfo.detail.stage_id);
                    if (stageTs != null && stageInfo != null)
                    {
                        if (stageInfo.status != SuLaStage.StageStatus.Lock)
                        {
                            isUnlockFirst = true;
                        }
                        if (stageInfo.status != SuLaStage.StageStatus.Lock && stageInfo.status != SuLaStage.StageStatus.Challenge)
                        {
                            isUnlockSecend = true;
                        }
                        // Stages that are locked or already collected are hidden; every other
                        // status shows the stage with its status box, icon and name.
                        Util.SetActiveSafe(stageTs, stageInfo.status != SuLaStage.StageStatus.Lock && stageInfo.status != SuLaStage.StageStatus.GetAwardEnd);
                        Util.SetActiveSafe(stageTs.Find("time"), stageInfo.status == SuLaStage.StageStatus.Quartering);
                        TimeSpan ts = new TimeSpan(0, 0, 0, stageInfo.livecd);
                        string strCD = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
                        Util.Text(stageTs.Find("time"), strCD);
                        Util.GetComponetSafe<UISprite>(stageTs.Find("box")).spriteName = stageInfo.boxSpriteName;
                        Util.DoTexture(stageTs.Find("icon"), stageInfo.icon, false);
                        Util.Text(stageTs.Find("name"), stageInfo.statusName);
                        // The click is rebound on every redraw and captures this pass's stage
                        // object, which cdTimeReduce and the windows update in place.
                        Util.OnClick(stageTs, go =>
                        {
                            showPopWindow(stageInfo);
                        });
                    }
                }

                //update road
                UnityEngine.Transform road = transform.Find("Roads/" + i);
                // Roads are indexed by the loop position, so road i belongs to map key i+1; roads
                // turn green once a stage is past Challenge and grey otherwise.
                if (road != null)
                {
                    Util.SetActiveSafe(road, isUnlockFirst);
                    for (int j = 0; j < road.childCount; j++)
                    {
                        var roadTs = road.GetChild(j);
                        Util.SpriteName(roadTs, isUnlockSecend ? "road_green" : "road_gery");
                    }
                }
                Util.SetActiveSafe(tsMap.Find("base"), isUnlockFirst);

                // Asks the stage grid to lay out again, since stages were just shown or hidden.
                UIGrid grid = tsMap.Find("Stages").GetComponent<UIGrid>();
                if (grid != null)
                {
                    grid.repositionNow = true;
                }
            }
        }

        // Runs the Sula2 guide step when map 1 stage 1 is ready to quarter. A missing map or stage
        // throws KeyNotFoundException, which the empty catch swallows, so the guide simply does
        // not run.
        try
        {
            if (sulaMaps[1].sulaStages[1].status == SuLaStage.StageStatus.Quarter)
            {
                UnityEngine.Debug.Log("sula2 log:");
                GuideManager.Instance.RunConditionStep(GuideType.Sula2, false);
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Draws up to four member slots in the challenge window from the given team; slots past the
    /// team size are hidden.
    /// </summary>
    void updateTeam(Team team)
    {
        for (int i = 0; i < MAX_CHALLENGE_TEAM_MEMBERS; i++)
        {
            UnityEngine.Transform ts = transform.Find("ChallengeWindow/yellow_window/Team/box/grid/" + i);
            if (ts == null)
            {
                break;
            }
            ts.gameObject.SetActive(i < team.Count);
            if (i < team.Count)
            {
                Util.GetComponetSafe<UISprite>(ts.Find("type")).spriteName = "F" + team[i].classId;
                Util.GetComponetSafe<UISprite>(ts.Find("box")).spriteName = Util.Color2Circle(team[i].color);
                Util.GetComponetSafe<StarLayer>(ts.Find("Star")).star = team[i].star;
                Util.Text(ts.Find("lv"), "Lv " + team[i].level);
                Util.DoSkin(ts.Find("icon"), team[i].typeId);
            }
        }
    }

    /// <summary>
    /// Returns the last key enumerated from gold_influence, or empty when it has none; this is the
    /// hero attribute that scales quarter gold.
    /// </summary>
    string getGoldInfluAtt(Data.TuituStageinfo stage)
    {
        string att = string.Empty;
        foreach (var key in stage.gold_influence.Keys)
        {
            att = key;
        }
        return att;
    }

    /// <summary>
    /// Gets the same key as getGoldInfluAtt and turns it into display text, using a fixed text id
    /// for "power" and Util.FormatBonus for other attributes.
    /// </summary>
    string getGoldInfluAttCH(Data.TuituStageinfo stage)
    {
        string att = string.Empty;
        string key = string.Empty;
        foreach (var item in stage.gold_influence.Keys)
        {
            key = item;
        }

        if (key == "power")
        {
            att = StrUtil.GetText("str_30143");
        }
        else
        {
            att = Util.FormatBonus(key);
        }
        return att;
    }

    /// <summary>
    /// Quarter coin bonus is the stage's sula_coin_on_hook times the hero's star bonus; for example
    /// 20 times 1.5 gives 30, and a star with no config row gives 0.
    /// </summary>
    float caclSulaCoinInflu(SuLaStage stage, HeroCard card)
    {
        float sulaInfluCoin = stage.detail.sula_coin_on_hook;
        float sulaBonus = 0;
        Data.StarBonus starConf = Data.StarBonus.create(card.star);
        if (starConf != null)
        {
            sulaBonus = starConf.sula_coin;
        }
        float inclu = sulaInfluCoin * sulaBonus;
        return inclu;
    }

    /// <summary>
    /// Quarter gold bonus. The stage's gold_on_hook is scaled by the picked hero's score in the
    /// stage's chosen attribute, with ability standing in for "power".
    /// </summary>
    float caclGoldInflu(SuLaStage stage, HeroCard card)
    {
        float gold = 0;
        float bonus = 0;
        float att = 0;
        string strAtt = string.Empty;
        HeroAttribute attEnum = HeroAttribute.AntiEvade;
        // Like getGoldInfluAtt, keeps the last key when the stage lists more than one.
        foreach (var key in stage.detail.gold_influence.Keys)
        {
            strAtt = key;
        }
        if (strAtt == "power")
        {
            att = card.ability;
        }
        else
        {
            attEnum = attEnum.get(strAtt);
            att = card.attributeCache[attEnum];
        }
        // The key's list needs three parameters; with two or fewer, bonus stays 0 and so does the
        // gold.
        if (stage.detail.gold_influence[strAtt].Count > 2)
        {
            if (att > stage.detail.gold_influence[strAtt][1])
            {
                // Above the threshold p[1], growth is logarithmic. With p equal to [10, 100, 50]
                // and att 200, bonus is 10*log10(100/50+1)+10, about 14.77. At att equal to p[1]
                // this gives p[0], which matches the linear branch, so the curve has no jump.
                bonus = stage.detail.gold_influence[strAtt][0] * UnityEngine.Mathf.Log10((att - stage.detail.gold_influence[strAtt][1]) / stage.detail.gold_influence[strAtt][2] + 1) + stage.detail.gold_influence[strAtt][0];
            }
            else
            {
                // Up to the threshold, bonus grows linearly to p[0]; with the same p and att 50 it
                // is 10*50/100 = 5.
                bonus = stage.detail.gold_influence[strAtt][0] * att / stage.detail.gold_influence[strAtt][1];
            }
        }
        gold = stage.detail.gold_on_hook * bonus;
        return gold;
    }

    /// <summary>
    /// Fills the shared ChallengeWindow for a normal stage with its text, cost, recommended level,
    /// awards and team. It binds fight, formation edit and formation save to server commands.
    /// </summary>
    void updateChallengePanel(SuLaStage stageInfo)
    {
        UnityEngine.Transform panel = transform.Find("ChallengeWindow");
        if (panel == null)
        {
            UnityEngine.Debug.LogError("ChallengeWindow null");
            return;
        }
        panel.gameObject.SetActive(true);

        UnityEngine.Transform tsYellow = panel.Find("yellow_window");
        if (tsYellow == null)
        {
            return;
        }
        Util.Text(tsYellow.Find("content"), StrUtil.GetText(stageInfo.detail.stage_desc));
        Util.Text(tsYellow.Find("name"), StrUtil.GetText(stageInfo.detail.stage_name));
        Util.Text(tsYellow.Find("Label_3"), stageInfo.apChallengeCost);
        Util.Text(tsYellow.Find("Label_4"), stageInfo.detail.rec_lv);
        // While the AP welfare activity runs, the cost turns green and its hot icon shows.
        Util.TextColor(tsYellow.Find("Label_3"), !inSulaWelfareApAvt ? UnityEngine.Color.yellow : Util.green);
        Util.TextColor(tsYellow.Find("Label_4"), PlayerData.Instance.level >= stageInfo.detail.rec_lv ? UnityEngine.Color.white : UnityEngine.Color.red);
        Util.SetActiveSafe(tsYellow.Find("Label_3/icon_Hot_1"), inSulaWelfareApAvt);
        Util.SetActiveSafe(tsYellow.Find("Label_event"), false);
        UnityEngine.Transform grid = tsYellow.Find("items/Grid");
        for (int i = 0; i < 8; i++)
        {
            UnityEngine.Transform tsItem = Util.FindSafe(grid, "item (" + i + ")");
            if (tsItem == null)
            {
                UnityEngine.Debug.LogError("item ({" + i + "}) null");
            }
            else if (i < stageInfo.awards.Count)
            {
                tsItem.gameObject.SetActive(true);
                List<int> award = stageInfo.awards[i];
                Util.updateAwardBox(tsItem, award);
                ItemTipController tipControl = tsItem.GetComponent<ItemTipController>();
                if (tipControl != null)
                {
                    tipControl.Init(award[1], award[0]);
                }

                // Hot icons mark gold and SuLaPoint awards only while their own welfare activity
                // runs; any other award hides the icon.
                if (award[1] == Util.ResItemID(ResType.Gold))
                {
                    Util.SetActiveSafe(tsItem.Find("icon_Hot_1"), inSulaWelfareChallengeGoldAvt);
                }
                else if (award[1] == Util.ResItemID(ResType.SuLaPoint))
                {
                    Util.SetActiveSafe(tsItem.Find("icon_Hot_1"), inSulaWelfareChallengeSulaCoinAvt);
                }
                else
                {
                    Util.SetActiveSafe(tsItem.Find("icon_Hot_1"), false);
                }
            }
            else
            {
                tsItem.gameObject.SetActive(false);
            }
        }
        updateTeam(sulaTeam);
        Util.OnClick(tsYellow.Find("btn_2"), go =>
        {
            if (sulaTeam.members.Count < 1)
            {
                Util.Tip(StrUtil.GetText("str_10183"));
                return;
            }
            // Starts the battle only on code 0, seeding it with the server's random_number; on any
            // other code nothing visible happens here.
            StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaFighting
                , ServerCommand.URLType.Game
                )
                .addPostValue<int>("mapid", stageInfo.detail.map_id)
                .addPostValue<int>("stageid", stageInfo.detail.stage_id)
                .send<CommandDataObjects.SulaFightingResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        SceneMgr.Instance.Save();
                        BattleSceneController.createBattle(new StageInfo(stageInfo.detail), null, obj.random_number, BattleType.Sula,
                            (win, report) =>
                            {
                                if (BattleSceneController.Instance != null)
                                    BattleSceneController.Instance.BattleEnd(win);
                            }, sulaTeam.members, 0, string.Empty);
                    }
                })
                );
        });
        Util.OnClickBtn(tsYellow.Find("btn_4"), () =>
        {
            formation.setTeam(sulaTeam, false);
            formation.gameObject.SetActive(true);
        });
        formation.setTeam(sulaTeam, false);
        formation.addMember = (HeroCard card) =>
        {
            updateTeam(sulaTeam);
        };
        formation.removeMember = (HeroCard card) =>
        {
            updateTeam(sulaTeam);
        };
        // Saves the formation on the server only when the team's id string is not empty, and
        // closes the formation view after a successful save.
        formation.saveMember = () =>
        {
            string str = sulaTeam.GetIDStr();
            if (sulaTeam.GetIDStr() != string.Empty)
            {
                StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaFormation
                    , ServerCommand.URLType.Game
                    )
                    .addPostValue<string>("formation_ids", sulaTeam.GetIDStr())
                    .send<CommandDataObjects.SulaFormationResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            formation.gameObject.SetActive(false);
                        }
                    })
                    );
            }
        };

        Util.OnClick(panel.Find("black"), go => { panel.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Opens the quarter window for a stage. It shows the duration and the base gold and coin, lets
    /// the player pick one hero through showFormation2, and sends the pick with SulaLive.
    /// </summary>
    void updateQuarterPanel(SuLaStage stageInfo)
    {
        UnityEngine.Transform panel = transform.Find("QuarterWindow");
        if (panel == null)
        {
            return;
        }
        panel.gameObject.SetActive(true);
        TimeSpan ts = new TimeSpan(0, 0, 0, quarterTime);
        string strCD = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        Util.Text(panel.Find("bar_1/Label_1"), strCD);
        Util.Text(panel.Find("box/Sprite/Label"), StrUtil.GetText(stageInfo.detail.stage_name));

        // Each opening starts with no hero picked, so btn1 needs a new pick even when the stage
        // shows a hero.
        quarterTeam.members.Clear();
        int oGold = (int)stageInfo.goldQuarterGetBase;
        int oSuLaCoin = (int)stageInfo.sulaCoinQuarterGetBase;
        string attStrCh = getGoldInfluAttCH(stageInfo.detail);

        // Draws the hero face and reward rows for a card; with null it shows the base values with
        // +0. showFormation2 calls it again when its picker closes.
        System.Action<HeroCard> update = card =>
        {
            if (card != null)
            {
                Util.SetActiveSafe(panel.Find("faceFrame/icon"), true);
                Util.GetComponetSafe<UISprite>(panel.Find("faceFrame/box")).spriteName = Util.Color2Circle(card.color);
                Util.GetComponetSafe<UISprite>(panel.Find("faceFrame/type")).spriteName = "F" + card.classId;
                Util.DoSkin(panel.Find("faceFrame/icon"), card.typeId);
                float addGold = caclGoldInflu(stageInfo, card);
                float addSuLaCoin = caclSulaCoinInflu(stageInfo, card);
                Util.Text(panel.Find("bar_2/Label_1"), "+" + (int)addSuLaCoin);
                Util.Text(panel.Find("bar_2/Label_2"), oSuLaCoin);
                Util.Text(panel.Find("bar_2/Label_4"), "(" + StrUtil.GetText("str_10186") + ")");
                Util.Text(panel.Find("bar_3/Label_1"), "+" + (int)addGold);
                Util.Text(panel.Find("bar_3/Label_2"), oGold);
                Util.Text(panel.Find("bar_3/Label_4"), "(" + attStrCh + StrUtil.GetText("str_10187") + ")");
                // The total row adds the truncated bonus to the base; for example base gold 120
                // with a bonus of 30.8 shows 150.
                Util.Text(panel.Find("bar_4/Label_1"), oGold + (int)addGold);
                Util.Text(panel.Find("bar_4/Label_2"), oSuLaCoin + (int)addSuLaCoin);
                Util.TextColor(panel.Find("bar_2/Label_2"), !inSulaWelfareQuarterSulaCoinAvt ? UnityEngine.Color.white : Util.green);
                Util.TextColor(panel.Find("bar_3/Label_2"), !inSulaWelfareQuarterGoldAvt ? UnityEngine.Color.white : Util.green);
                Util.SetActiveSafe(panel.Find("bar_2/icon_Hot_1"), inSulaWelfareQuarterSulaCoinAvt);
                Util.SetActiveSafe(panel.Find("bar_3/icon_Hot_1"), inSulaWelfareQuarterGoldAvt);
            }
            else
            {
                Util.SetActiveSafe(panel.Find("faceFrame/icon"), false);
                Util.GetComponetSafe<UISprite>(panel.Find("faceFrame/box")).spriteName = Util.Color2Circle(1);
                Util.GetComponetSafe<UISprite>(panel.Find("faceFrame/type")).spriteName = string.Empty;
                Util.Text(panel.Find("bar_2/Label_1"), "+0");
                Util.Text(panel.Find("bar_2/Label_2"), oSuLaCoin);
                Util.Text(panel.Find("bar_2/Label_4"), "(" + StrUtil.GetText("str_10186") + ")");
                Util.Text(panel.Find("bar_3/Label_1"), "+0");
                Util.Text(panel.Find("bar_3/Label_2"), oGold);
                Util.Text(panel.Find("bar_3/Label_4"), "(" + attStrCh + StrUtil.GetText("str_10187") + ")");
                Util.Text(panel.Find("bar_4/Label_1"), oGold);
                Util.Text(panel.Find("bar_4/Label_2"), oSuLaCoin);
                Util.TextColor(panel.Find("bar_2/Label_2"), !inSulaWelfareQuarterSulaCoinAvt ? UnityEngine.Color.white : Util.green);
                Util.TextColor(panel.Find("bar_3/Label_2"), !inSulaWelfareQuarterGoldAvt ? UnityEngine.Color.white : Util.green);
                Util.SetActiveSafe(panel.Find("bar_2/icon_Hot_1"), inSulaWelfareQuarterSulaCoinAvt);
                Util.SetActiveSafe(panel.Find("bar_3/icon_Hot_1"), inSulaWelfareQuarterGoldAvt);
            }
        };
        // The first draw uses the stage's current hero, which can differ from the empty
        // quarterTeam.
        update(stageInfo.hero);

        Util.OnClick(panel.Find("btn1"), go =>
        {
            // Sends the only picked hero; on success it copies timer, hero and status from the
            // reply into the stage and redraws, which starts its countdown in cdTimeReduce.
            if (quarterTeam.Count > 0)
            {
                StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaLive
                    , ServerCommand.URLType.Game
                    )
                    .addPostValue<int>("mapid", stageInfo.detail.map_id)
                    .addPostValue<int>("stageid", stageInfo.detail.stage_id)
                    .addPostValue<int>("heroid", quarterTeam.members[0].hero.heroid)
                    .send<CommandDataObjects.SulaLiveResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.STAGE_SULA_REST,1);
                            stageInfo.livecd = obj.livecd;
                            stageInfo.heroid = obj.heroid;
                            stageInfo.status = (SuLaStage.StageStatus)obj.status;
                            updateMaps();
                            panel.gameObject.SetActive(false);
                        }
                    })
                    );
            }
            else
            {
                Util.Tip(StrUtil.GetText("str_10322"));
            }
        });
        // Builds the picker list from a copy of all owned cards, minus the heroes already placed
        // on any stage, so one hero cannot quarter two stages.
        Util.OnClick(panel.Find("btn2"), go =>
        {
            //get selected heroes
            List<HeroCard> ownedHeroes = new List<HeroCard>();
            foreach (var map in sulaMaps.Values)
            {
                foreach (var stage in map.sulaStages.Values)
                {
                    if (stage.hero != null)
                    {
                        ownedHeroes.Add(stage.hero);
                    }
                }
            }
            // Copied so that removing entries and sorting in showFormation2 leave PlayerData's
            // list as it is.
            List<HeroCard> hl = new List<HeroCard>(PlayerData.Instance.originCards);
            foreach (var card in ownedHeroes)
            {
                hl.Remove(card);
            }
            showFormation2(hl, stageInfo, update);
        });
        Util.OnClick(panel.Find("black"), go => { panel.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Asks the server for the pending award amounts first and shows the window only when they
    /// arrive. The collect button, which is only visible after that, reuses those amounts for the
    /// result popup.
    /// </summary>
    void updateAwardPanel(SuLaStage stageInfo)
    {
        UnityEngine.Transform panel = transform.Find("AwardWindow");
        if (panel == null)
        {
            return;
        }
        int getSulaCoin = 0;
        int getGold = 0;
        StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaAwardinfo
            , ServerCommand.URLType.Game
            )
            .addPostValue<int>("mapid", stageInfo.detail.map_id)
            .addPostValue<int>("stageid", stageInfo.detail.stage_id)
            .send<CommandDataObjects.SulaAwardinfoResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    getSulaCoin = obj.sula_coin;
                    getGold = obj.gold;
                    Util.Text(panel.Find("Grid/item/Label"), getSulaCoin);
                    Util.Text(panel.Find("Grid/item (1)/Label"), getGold);
                    panel.gameObject.SetActive(true);
                }
            })
            );

        // Collecting copies the new stage state and coin total from the reply, clears the red tip,
        // redraws, then shows the result with the amounts from the info request.
        Util.OnClick(panel.Find("btn"), go =>
        {
            StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaGetaward
                , ServerCommand.URLType.Game
                )
                .addPostValue<int>("mapid", stageInfo.detail.map_id)
                .addPostValue<int>("stageid", stageInfo.detail.stage_id)
                .send<CommandDataObjects.SulaGetawardResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        panel.gameObject.SetActive(false);
                        stageInfo.livecd = obj.livecd;
                        stageInfo.heroid = obj.heroid;
                        stageInfo.status = (SuLaStage.StageStatus)obj.status;
                        PlayerData.Instance.sulaCoin = obj.sula_coin;
                        RedTipManager.Instance.sula = false;
                        updateMaps();

                        updateResultPanel(false, getSulaCoin, getGold);
                    }
                })
                );
        });
        Util.OnClick(panel.Find("black"), go => { panel.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Opens the window that matches the stage status; other statuses such as Lock, Quartering or
    /// GetAwardEnd open nothing.
    /// </summary>
    void showPopWindow(SuLaStage stageInfo)
    {
        if (stageInfo == null)
        {
            return;
        }
        if (stageInfo.status == SuLaStage.StageStatus.Challenge)
        {
            updateChallengePanel(stageInfo);
        }
        else if (stageInfo.status == SuLaStage.StageStatus.Quarter)
        {
            updateQuarterPanel(stageInfo);
        }
        else if (stageInfo.status == SuLaStage.StageStatus.GetAward)
        {
            updateAwardPanel(stageInfo);
        }
    }

    /// <summary>
    /// Shows the quarter hero picker over the given cards, with live totals for the picked hero and
    /// two sort orders. It reports the pick through endCbk when the picker is closed.
    /// </summary>
    void showFormation2(List<HeroCard> cardsList, SuLaStage stage, System.Action<HeroCard> endCbk)
    {
        UnityEngine.Transform fmTs = transform.Find("UI_Formation_2");
        if (fmTs == null)
        {
            return;
        }
        fmTs.gameObject.SetActive(true);
        // Closing passes the picked card or null back to the quarter window and raises Guide_Ended
        // with whether a hero was picked.
        Util.OnClick(fmTs.Find("black"), go =>
        {
            fmTs.gameObject.SetActive(false);
            endCbk(quarterTeam.Count > 0 ? quarterTeam[0] : null);
            EventMgr.Ins.DoEvent(EvtType.Guide_Ended, quarterTeam.Count > 0);
        });
        int addSulaCoin = 0;
        int addGold = 0;
        // The opening totals include the bonus of a hero already in quarterTeam, if there is one.
        if (quarterTeam.members.Count > 0)
        {
            addSulaCoin = (int)caclSulaCoinInflu(stage, quarterTeam.members[0]);
            addGold = (int)caclGoldInflu(stage, quarterTeam.members[0]);
        }
        Util.Text(fmTs.Find("Buttom/Label_1"), (int)stage.sulaCoinQuarterGetBase + addSulaCoin);
        Util.Text(fmTs.Find("Buttom/Label_3"), (int)stage.goldQuarterGetBase + addGold);
        MyWrapContent wrap = fmTs.Find("Buttom/Container/Scroll View/WrapContent").GetComponetSafe<MyWrapContent>();
        if (wrap == null)
        {
            UnityEngine.Debug.Log("wrap null");
            return;
        }
        // The wrap content recycles a few item objects; realIndex maps each one to a card, and
        // items outside the list have their children hidden.
        wrap.ResetIndex(cardsList.Count);
        wrap.onInitializeItem = (go, index, realIndex) =>
        {
            int curIndex = realIndex;
            UnityEngine.Transform itemTs = go.transform;
            bool isDataExist = curIndex >= 0 && curIndex < cardsList.Count;
            NGUITools.SetActiveChildren(itemTs.gameObject, isDataExist);
            Util.SetActiveSafe(itemTs.Find("num"), false);
            Util.SetActiveSafe(itemTs.Find("name"), false);
            if (isDataExist)
            {
                var card = cardsList[curIndex];
                // Items are renamed to the card's typeId so a later click can find the previously
                // picked item with FindChild.
                itemTs.name = card.typeId + string.Empty;
                Util.DoSkin(itemTs.Find("icon"), card.typeId);
                Util.Text(itemTs.Find("name"), StrUtil.GetText(card.cardName));
                Util.Text(itemTs.Find("lv"), "Lv" + card.level);
                Util.GetComponetSafe<UISprite>(itemTs.Find("type")).spriteName = "F" + card.classId;
                Util.GetComponetSafe<UISprite>(itemTs.Find("box")).spriteName = Util.Color2Circle(card.color);
                Util.GetComponetSafe<StarLayer>(itemTs.Find("Star")).star = card.star;
                // A picked card sits 80 units higher, set with zero duration so recycled items
                // jump into place without animating.
                itemTs.DOLocalMoveY(quarterTeam.containsMember(card) ? 80 : 0, 0, false);
                // A click on the picked card unpicks it, and the totals drop back to base; a click
                // on another card moves the old one down and picks the new one. Both cases animate
                // over 0.2 seconds.
                Util.OnClick(go, g =>
                {
                    int curAddGold = 0;
                    int curAddSuLaCoin = 0;
                    if (quarterTeam.members.Count > 0)
                    {
                        bool isTheCurSelected = card.hero.heroid == quarterTeam.members[0].hero.heroid;
                        UnityEngine.Transform formeCard = wrap.transform.FindChild(quarterTeam.members[0].typeId + string.Empty);
                        if (formeCard != null)
                        {
                            formeCard.DOLocalMoveY(0, 0.2f, false);
                        }
                        quarterTeam.members.Clear();
                        if (!isTheCurSelected)
                        {
                            itemTs.DOLocalMoveY(80, 0.2f, false);
                            quarterTeam.Add(card);
                            curAddSuLaCoin = (int)caclSulaCoinInflu(stage, card);
                            curAddGold = (int)caclGoldInflu(stage, card);
                        }
                    }
                    else
                    {
                        itemTs.DOLocalMoveY(80, 0.2f, false);
                        quarterTeam.Add(card);
                        curAddSuLaCoin = (int)caclSulaCoinInflu(stage, card);
                        curAddGold = (int)caclGoldInflu(stage, card);
                    }
                    Util.Text(fmTs.Find("Buttom/Label_1"), (int)stage.sulaCoinQuarterGetBase + curAddSuLaCoin);
                    Util.Text(fmTs.Find("Buttom/Label_3"), (int)stage.goldQuarterGetBase + curAddGold);
                });
            }
        };
        wrap.ResetPosition();
        Util.Text(fmTs.Find("Right/Taps/2/Background/Label"), getGoldInfluAttCH(stage.detail));
        Util.Text(fmTs.Find("Right/Taps/2/Checkmark/Label"), getGoldInfluAttCH(stage.detail));
        UIToggle toggle = fmTs.Find("Right/Taps/1").GetComponetSafe<UIToggle>();
        if (toggle == null)
        {
            UnityEngine.Debug.Log("toggle null");
            return;
        }

        // Chooses the attribute used for sorting, the same one that scales quarter gold: ability
        // for "power", otherwise the cached attribute value.
        Func<HeroCard, float> getAttValue = null;
        if (getGoldInfluAtt(stage.detail) == "power")
        {
            getAttValue = c => c.ability;
        }
        else
        {
            string strAtt = getGoldInfluAtt(stage.detail);
            HeroAttribute att4Sort = HeroAttribute.AntiEvade;
            att4Sort = att4Sort.get(strAtt);
            getAttValue = c => c.attributeCache[att4Sort];
        }

        // Cleared first so that opening the picker again does not pile up sort handlers on the
        // same toggle.
        toggle.onChange.Clear();
        EventDelegate.Add(toggle.onChange, () =>
        {
            if (toggle.value)
            {
                // With the toggle on, cards sort by star, then attribute, then color, all
                // descending, and then by typeId ascending; the toggle off puts the attribute
                // before star.
                cardsList.Sort((x, y) =>
                {
                    if (x.star == y.star)
                    {
                        if (getAttValue(x) == getAttValue(y))
                        {
                            if (x.color == y.color)
                            {
                                return x.typeId.CompareTo(y.typeId);
                            }
                            return -x.color.CompareTo(y.color);
                        }
                        return -getAttValue(x).CompareTo(getAttValue(y));
                    }
                    return -x.star.CompareTo(y.star);
                });
            }
            else
            {
                cardsList.Sort((x, y) =>
                {
                    if (getAttValue(x) == getAttValue(y))
                    {
                        if (x.star == y.star)
                        {
                            if (x.color == y.color)
                            {
                                return x.typeId.CompareTo(y.typeId);
                            }
                            return -x.color.CompareTo(y.color);
                        }
                        return -x.star.CompareTo(y.star);
                    }
                    return -getAttValue(x).CompareTo(getAttValue(y));
                });
            }
            wrap.ResetPosition();
        });
        // Sets the toggle and then runs its handlers directly, so the list is sorted each time the
        // picker opens.
        toggle.Set(true);
        EventDelegate.Execute(toggle.onChange);
    }

    /// <summary>
    /// Leaves the panel scene and clears the current stage that OnEnable also clears.
    /// </summary>
    public void OnBack()
    {
        SceneMgr.Instance.Pop();
        PlayerData.Instance.currentStage = null;
    }

    /// <summary>
    /// Shows the patrol popup with a four-second progress bar and runs completeDo when the bar
    /// fills; returns without calling it when the popup object is missing.
    /// </summary>
    private void patrolAni(System.Action completeDo)
    {
        UnityEngine.Transform panel = transform.Find("PopupWindow_Patrol");
        if (panel == null)
        {
            return;
        }
        Util.SetActiveSafe(panel, true);

        Spine.Unity.SkeletonAnimation ske = panel.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        if (ske != null)
        {
            // Each time an animation ends, the skeleton switches to an attack animation picked
            // with RandomRange(1, 2).
            Spine.AnimationState.CompleteDelegate cbk = (state, trackIndex, loopCount) =>
            {
                ske.AnimationName = "attack" + NGUITools.RandomRange(1, 2);
            };
            ske.state.Complete -= cbk;
            ske.state.Complete += cbk;
        }
        UISlider progress = panel.Find("Progress Bar").GetComponetSafe<UISlider>();
        UILabel progressLab = panel.Find("Progress Bar/Label").GetComponetSafe<UILabel>();
        if (progress != null)
        {
            progress.onChange.Add(new EventDelegate(() =>
            {
                progressLab.text = ((int)(progress.value * 100)) + "%";
            }));
            progress.value = 0;
        }
        // Tweens the slider from 0 to 1 over 4 seconds; the onChange handler keeps the label at
        // the percentage, for example 0.37 gives "37%".
        var mytween = DOTween.To(() => progress.value, x => progress.value = x, 1, 4).OnComplete(() =>
        {
            if (completeDo != null)
            {
                completeDo();
            }
            Util.SetActiveSafe(panel, false);
        });
        // Closing the popup pauses the tween, so OnComplete and completeDo do not run and no sweep
        // request is sent.
        Util.OnClick(panel.Find("box/btn"), go =>
        {
            Util.SetActiveSafe(panel, false);
            mytween.Pause();
        });
    }

    /// <summary>
    /// Sweeps again, for the AP total, every stage that had got past Challenge before but is back
    /// at Lock or Challenge. The player confirms, and after the patrol animation the sweep reply is
    /// merged into a new state object.
    /// </summary>
    public void OnPatrol()
    {
        if (Util.ResCount(ResType.SuLaPatrolItem) <= 0)
        {
            Util.Tip(StrUtil.GetText("str_10561"));
            return;
        }

        string names = string.Empty;
        int stageApCostTotal = 0;
        foreach (var map in sulaMaps.Values)
        {
            foreach (var stage in map.sulaStages.Values)
            {
                // Compares preStatus with the current status; only stages that regressed are
                // counted in the names and the AP total.
                if (stage.preStatus != SuLaStage.StageStatus.Lock && stage.preStatus != SuLaStage.StageStatus.Challenge)
                {
                    if (stage.status == SuLaStage.StageStatus.Lock || stage.status == SuLaStage.StageStatus.Challenge)
                    {
                        names += "、" + StrUtil.GetText(stage.detail.stage_name);
                        stageApCostTotal += stage.apChallengeCost;
                    }
                }
            }
        }
        // Names are joined with a leading separator, and this drops the first one; for example
        // "、A、B" becomes "A、B".
        if (names.Length > 0)
        {
            names = names.Remove(0, 1);
        }
        // A zero AP total means no stage needs a sweep, so only a tip is shown and nothing is
        // sent.
        if (stageApCostTotal == 0)
        {
            Util.Tip(StrUtil.GetText("str_10547"));
        }
        else
        {
            Util.Alert(StrUtil.GetText("str_10548", stageApCostTotal, names), true, () =>
            {
                // Energy is checked after the confirmation, against the total computed before the
                // dialog opened.
                if (stageApCostTotal > PlayerData.Instance.energy)
                {
                    Util.Tip(StrUtil.GetText("str_10185"));
                    return;
                }
                patrolAni(() =>
                {
                    StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaSweeping
                    , ServerCommand.URLType.Game
                    )
                    .send<CommandDataObjects.SulaSweepingResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            // The sweep reply lacks formation and reset fields, so they are
                            // carried over from the current sulaInfo into the new object.
                            CommandDataObjects.SulaOpenResponce o = new CommandDataObjects.SulaOpenResponce();
                            o.maps = obj.maps;
                            o.sula_coin = obj.sula_coin;
                            o.playerinfo = obj.playerinfo;
                            o.formation_ids = sulaInfo.formation_ids;
                            o.reset_max_tms = sulaInfo.reset_max_tms;
                            o.reset_tms = sulaInfo.reset_tms;
                            o.reset_cd = sulaInfo.reset_cd;
                            PlayerData.Instance.SetItemOne(obj.item);
                            PlayerData.Instance.addLoot(obj.herolist);
                            PlayerData.Instance.addLoot(obj.eqplist);
                            PlayerData.Instance.addLoot(obj.itemlist);
                            // The coin gain is worked out before sulaInfo is replaced, since it
                            // subtracts the old total; for example 650 minus 500 gives 150.
                            updateResultPanel(true, obj.sula_coin - sulaInfo.sula_coin, obj.gold, obj.exp, obj.itemlist, obj.herolist, obj.eqplist);
                            sulaInfo = o;

                            updateMaps();
                        }
                    })
                    );
                });
            });
        }
    }

    /// <summary>
    /// Collected awards go to the in-panel Popup_result with coin and gold; patrol results instead
    /// create a UI_SweepResult under the parent with every loot list.
    /// </summary>
    void updateResultPanel(bool patrol, int sulaCoin, int gold, int exp = 0, List<PveGetItem> items = null, List<PveGetHero> heros = null, List<PveGetEqp> eqps = null)
    {
        if (!patrol)
        {
            UnityEngine.Transform getAwardPanel = transform.Find("Popup_result");
            if (getAwardPanel != null)
            {
                Util.Text(getAwardPanel.Find("bg/Item_1/Label"), sulaCoin);
                Util.Text(getAwardPanel.Find("bg/Item_2/Label"), gold);
                getAwardPanel.gameObject.SetActive(true);
                Util.OnClick(getAwardPanel.Find("black"), g =>
                {
                    getAwardPanel.gameObject.SetActive(false);
                });
            }
        }
        else
        {
            UnityEngine.GameObject obj = NGUITools.AddChild(transform.parent.gameObject, ResLoader.Load("c/UI_SweepResult") as UnityEngine.GameObject);
            obj.GetComponent<SweepResultPaenl>().reload(gold, sulaCoin, exp, items, heros, eqps);
        }
    }

    /// <summary>
    /// Creates the shop child once and reuses it afterward; each purchase refreshes the resource
    /// bar and counters.
    /// </summary>
    public void OnShop()
    {
        UnityEngine.Transform shopPanel = transform.Find("UI_Shop");
        if (shopPanel == null)
        {
            UnityEngine.GameObject go = NGUITools.AddChild(gameObject, ResLoader.Load("c/UI_Shop") as UnityEngine.GameObject);
            go.name = "UI_Shop";
            shopPanel = go.transform;
            // Sets the shop up as a Common shop with id 105.
            shopPanel.GetComponent<ShopPanel>().SetShop(ShopBase.ShopType.Common, 105, true);
            shopPanel.GetComponent<ShopPanel>().buyFinised += (int coin) =>
            {
                updateRes();
            };
            shopPanel.GetComponent<ShopPanel>().onBack += (int i) =>
            {
            };
        }
        shopPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// With resets left, it confirms and then asks the server to reset; the reply's maps, counters,
    /// formation and coin all become the new sulaInfo.
    /// </summary>
    public void OnReset()
    {
        if (sulaInfo.reset_tms > 0)
        {
            Util.Alert(StrUtil.GetText("str_10321"), true, () =>
            {
                StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaReset
                    , ServerCommand.URLType.Game
                    )
                    .send<CommandDataObjects.SulaResetResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            CommandDataObjects.SulaOpenResponce o = new CommandDataObjects.SulaOpenResponce();
                            o.maps = obj.maps;
                            o.reset_max_tms = obj.reset_max_tms;
                            o.reset_tms = obj.reset_tms;
                            o.reset_cd = obj.reset_cd;
                            o.sula_coin = obj.sula_coin;
                            o.formation_ids = obj.formation_ids;
                            o.playerinfo = obj.playerinfo;
                            sulaInfo = o;
                            updateMaps();
                        }
                    })
                    );
            });
        }
        else
        {
            Util.Tip(StrUtil.GetText("str_10327"));
        }
    }

    /// <summary>
    /// Sends the open command and passes the reply to clientDo on code 0 and to failDo otherwise,
    /// as the one element of the params array.
    /// </summary>
    UnityEngine.Coroutine openSuLa(ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
        return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaOpen, ServerCommand.URLType.Game)
                .send<CommandDataObjects.SulaOpenResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        if (clientDo != null)
                        {
                            clientDo(obj);
                        }
                    }
                    else
                    {
                        if (failDo != null)
                        {
                            failDo(obj);
                        }
                    }
                })
                );
    }

    /// <summary>
    /// Same pattern as openSuLa for the event map list command, whose reply gives the floor,
    /// hero_list and last_list.
    /// </summary>
    UnityEngine.Coroutine enterTrippyForrest(ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
        return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaAflist, ServerCommand.URLType.Game)
                .send<CommandDataObjects.SulaAflistResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        if (clientDo != null)
                        {
                            clientDo(obj);
                        }
                    }
                    else
                    {
                        if (failDo != null)
                        {
                            failDo(obj);
                        }
                    }
                })
                );
    }

    /// <summary>
    /// Same pattern for the event battle command, posting the hero ids as given.
    /// </summary>
    UnityEngine.Coroutine enterTrippyForrestBattle(string heroIds, ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
        return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaAfbattle, ServerCommand.URLType.Game)
                .addPostValue<string>("heroids", heroIds)
                .send<CommandDataObjects.SulaAfbattleResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        if (clientDo != null)
                        {
                            clientDo(obj);
                        }
                    }
                    else
                    {
                        if (failDo != null)
                        {
                            failDo(obj);
                        }
                    }
                })
                );
    }
}
