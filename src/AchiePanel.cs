/*
 * A Unity panel with three tabs: daily tasks, achievements and challenges. Achievements and
 * challenges share one recycled list (wrap), and daily tasks use a second one (wrap2). The daily
 * tab reads task and progress statuses from DailyComplete.Instance.info, which Start fetches from
 * the server and each daily claim replaces through reloadDailyInfo. Each claim button sends a
 * server command, adds the returned heroes, equipment and items through
 * PlayerData.Instance.addLoot, and then redraws the affected list. onTagValueChange switches tabs,
 * and the AchieUpdate event refreshes the shared list's visible rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommandDataObjects;
using Data;

public class AchiePanel : MonoBehaviour
{
    bool started = false;

    /// <summary>
    /// Callback type that loadBoxAni invokes once its wait has passed.
    /// </summary>
    private delegate void boxAniFinished();

    /// <summary>
    /// Looked up on every access instead of cached. The achievement and challenge tabs both draw
    /// into this one list, so whichever tab loaded last owns its onInitializeItem handler.
    /// </summary>
    MyWrapContent wrap
    {
        get
        {
            return Util.GetComponetSafe<MyWrapContent>(transform.Find("Achievement/ScrollView/wrap"));
        }
    }
    /// <summary>
    /// List for the daily tab, also resolved through transform.Find on every access.
    /// </summary>
    MyWrapContent wrap2
    {
        get
        {
            return Util.GetComponetSafe<MyWrapContent>(transform.Find("Daily/Scroll View/wrap"));
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Registered in Awake rather than OnEnable, so the subscription exists even while the
        // panel is disabled; doUpdate checks Util.GoExist before touching the list.
        EventMgr.Ins.RegistEvent(EvtType.AchieUpdate, doUpdate);
    }
    void Destroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.AchieUpdate, doUpdate);
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // Clicking the "black" background leaves the panel through onBack.
        Util.OnClick(transform.Find("black"), delegate(GameObject go) { onBack(); });

        // Start runs after the first OnEnable, so the daily list may already be drawn with no
        // info. In that state getTaskOpen and getProgressOpen return true. On code 0 the response
        // is stored and the daily list is redrawn, but only if its tab is visible.
        yield return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.DaytaskGetinfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<DaytaskGetinfoResponce>((code, obj) =>
        {
            if (code == 0)
            {
                DailyComplete.Instance.info = obj;
                if (wrap2.gameObject.activeInHierarchy)
                {
                    loadDailyWrap();
                }
            }
        }));
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only redraws the visible rows of the shared list, using whichever row handler was installed
    /// last (achievements or challenges).
    /// </summary>
    void doUpdate(params object[] args)
    {
        if (!Util.GoExist(this))
            return;

        Debug.Log("update");
        wrap.UpdateAllItem();
    }

    /// <summary>
    /// AchieListener is initialised before any tab can load, and the daily list is redrawn on each
    /// enable if its tab is showing.
    /// </summary>
    void OnEnable()
    {
        AchieListener.Instance.Init();
        if (wrap2.gameObject.activeInHierarchy)
        {
            loadDailyWrap();
        }
    }

    /// <summary>
    /// updateAll false keeps the scroll position. Redraws after a claim pass false so the list does
    /// not jump back to the top.
    /// </summary>
    void loadAchievementWrap(bool updateAll = true)
    {
        List<AchieListener.AchieOne> list = AchieListener.Instance.achies;
        if (list == null) return;

        // Works on a copy sorted by ascending sortid. The row closures capture this copy, not
        // AchieListener's list.
        list = list.OrderBy((AchieListener.AchieOne o) => { return o.sortid; }).ToList();

        // Fills one row from list[itemID]. By default, receive shows when count has reached
        // require and the entry is not ended, and goto shows while count is below require. Types
        // 43 and 44 override both buttons below.
        System.Action<Transform, int> reloadCell = delegate(Transform itemTs, int itemID) 
        {
            var achie = list[itemID];
            
            int hasNum = achie.data.count;
            int totalNum = achie.require;

            Util.Text(itemTs.Find("title"), StrUtil.GetText(achie.detail.name) + DataAchievementEx.numFormat(achie));
            Util.Text(itemTs.Find("info_1"), StrUtil.GetText(achie.detail.desc, totalNum));

            Util.SetActiveSafe(itemTs.Find("btn_receive"), hasNum >= totalNum && !achie.ended);
            Util.SetActiveSafe(itemTs.Find("btn_goto"), hasNum < totalNum && !achie.ended);

            string infoStr = string.Empty;
            // Type 17 treats require and count as PVP stage ids. Types 43 and 44 treat count as a
            // rank-derived value. Every other type shows a plain count/require progress line.
            switch(achie.data.type)
            {
                case 17:
                    //　新手PVP战役
                    {
                        // Both the target and the current value are passed to PVP.create to get
                        // stage names. A current value of 0, or a stage that PVP.create does not
                        // find, shows the "none" text.
                        var stage = totalNum;
                        var local = PVP.create(stage);
                        Util.Text(itemTs.Find("info_1"), StrUtil.GetText(achie.detail.desc, local != null ? StrUtil.GetText(local.name) : string.Empty));
                        if (hasNum >= totalNum && achie.ended)
                        {
                            // 完成状态
                            Util.Text(itemTs.Find("info_3"), StrUtil.GetText("已完成"));
                        }
                        else
                        {
                            var nstage = hasNum;
                            var local2 = PVP.create(nstage);
                            infoStr = hasNum == 0 || local2 == null ? StrUtil.GetText("当前：无") : StrUtil.GetText("当前：") + StrUtil.GetText(local2.name);
                            Util.Text(itemTs.Find("info_3"), infoStr);
                        }
                    }
                    break;

                case 43:
                case 44:
                    {
                        // Converts count into a rank. Example: stage1_require 100 and count 95
                        // give r = 6, which qualifies when require is 10. Count 0 shows the
                        // no-ranking text instead.
                        var r = achie.detail.stage1_require + 1 - hasNum;
                        if (r <= totalNum && achie.ended)
                        {
                            // 完成状态
                            Util.Text(itemTs.Find("info_3"), StrUtil.GetText("已完成"));
                        }
                        else
                        {
                            infoStr = hasNum == 0 ? StrUtil.GetText("暂无排名") : StrUtil.GetText("当前排名：") + r + string.Empty;
                            Util.Text(itemTs.Find("info_3"), infoStr);
                        }

                        Util.Text(itemTs.Find("info_1"), StrUtil.GetText(achie.detail.desc, totalNum));

                        Util.SetActiveSafe(itemTs.Find("btn_receive"), r <= totalNum && !achie.ended);
                        // A count of 0 keeps goto visible even for an ended entry. Otherwise goto
                        // shows only while the rank is outside the target and the entry is not
                        // ended.
                        Util.SetActiveSafe(itemTs.Find("btn_goto"), hasNum == 0 || (r > totalNum && !achie.ended));
                    }
                    break;
                default:
                    {
                        if (hasNum >= totalNum && achie.ended)
                        {
                            // 完成状态
                            Util.Text(itemTs.Find("info_3"), StrUtil.GetText("已完成"));
                        }
                        else
                        {
                            infoStr = StrUtil.GetText("进度：") + hasNum + "/" + totalNum;
                            Util.Text(itemTs.Find("info_3"), infoStr);
                        }
                    }
                    break;
            }


            // The row prefab is shared with the challenge tab, so the challenge-only refresh
            // button, price and info_2 are hidden here.
            Util.SetActiveSafe(itemTs.Find("btn_refresh"), false);
            Util.SetActiveSafe(itemTs.Find("price"), false);
            Util.SetActiveSafe(itemTs.Find("completed"), achie.ended);
            Util.SetActiveSafe(itemTs.Find("info_3"), !achie.ended);
            Util.SetActiveSafe(itemTs.Find("info_2"), false);

            // Sends the entry type and progress + 1 as the stage to claim. On success the server's
            // progress is written back before ended is checked.
            Util.OnClick(itemTs.Find("btn_receive"), delegate(GameObject oo)
            {
                Debug.Log("领取");
                // Started on ServerListener.Instance rather than on this panel. Unity stops a
                // behaviour's coroutines when its GameObject is deactivated, and this keeps the
                // request running if the panel closes.
                ServerListener.Instance.StartCoroutine(ServerCommand.create(CommandDataObjects.Command.AchievementGetaward, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<int>("type", achie.data.type).addPostValue<int>("progress", achie.data.progress + 1).send<AchievementGetawardResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        achie.data.progress = obj.progress;
                        PlayerData.Instance.addLoot(obj.herolist);
                        PlayerData.Instance.addLoot(obj.eqplist);
                        PlayerData.Instance.addLoot(obj.itemlist);

                        oo.SetActive(false);

                        // A finished entry plays the stamp on "completed" first and redraws when
                        // the stamp calls back. Otherwise the list is redrawn at once. Both
                        // redraws keep the scroll position.
                        if (achie.ended)
                        {
                           // 完成状态
                            StampLayer.Set(itemTs.Find("completed"), () => 
                            {
                                loadAchievementWrap(false);
                                Util.Tip(StrUtil.GetText("已领取"));
                            });
                        }
                        else
                        {
                            loadAchievementWrap(false);
                            Util.Tip(StrUtil.GetText("已领取"));
                        }
                    }
                }, oo.transform));
            });
            Util.OnClick(itemTs.Find("btn_goto"), delegate (GameObject oo)
            {
                Debug.Log("前往");
                achie.Go();
            });
            
            // The award grid must have at least four children, because GetChild(i) is called for i
            // 0 to 3. Slots beyond the award count are hidden, and a fifth or later award is not
            // displayed.
            var grid = itemTs.GetComponentInChildren<UIGrid>();
            var awardsList = achie.awards;
            for (int i = 0; i < 4; i++)
            {
                Transform child = grid.transform.GetChild(i);
                var award = i < awardsList.Count ? awardsList[i] : null;

                if(award != null) Util.updateAwardBox(child, award, string.Empty, true);

                Util.SetActiveSafe(child, award != null);
            }
        };

        // Scrolling resets only on a full reload.
        if (updateAll)
        {
            wrap.ResetPosition();
        }

        wrap.ResetIndex(list.Count, true);

        // Maps a wrap slot to a list index as -r, so r = -3 draws list[3]. Any r that gives an
        // index outside the list deactivates the slot's children.
        wrap.onInitializeItem = delegate(GameObject go, int i, int r)
        {
            Transform item = go.transform;

            int id = -r;
            bool shouldActive = id >= 0 && id < list.Count;
            NGUITools.SetActiveChildren(item.gameObject, shouldActive);

            if (!shouldActive) return;

            reloadCell(item, id);
        };
        wrap.UpdateAllItem();
    }

    /// <summary>
    /// Always resets the scroll position. It replaces the shared list's row handler, so later
    /// AchieUpdate refreshes draw challenges.
    /// </summary>
    void loadChallengeWrap()
    {
        List<AchieListener.ChallenOne> list = AchieListener.Instance.challes;
        if (list == null) return;

        System.Action<Transform, int> reloadCell = delegate(Transform itemTs, int itemID)
        {
            // The free-refresh value is read when each row is drawn. free <= 0 selects the
            // free-refresh wording, and free > 0 shows the price.
            var free = AchieListener.Instance.free;
            var challen = list[itemID];

            int hasNum = challen.data.count;
            int totalNum = challen.detail.require;

            Util.Text(itemTs.Find("title"), StrUtil.GetText(challen.detail.name));
            Util.Text(itemTs.Find("info_1"), StrUtil.GetText(challen.detail.desc));
            Util.Text(itemTs.Find("btn_refresh/Label"), StrUtil.GetText(AchieListener.Instance.free <= 0 ? "免费刷新" : "刷新"));

            // The completed text shows when count has reached require and the entry is not ended.
            // Ended entries hide info_2 entirely further down.
            if (hasNum >= totalNum && !challen.ended)
            {
                // 完成状态
                Util.Text(itemTs.Find("info_2"), StrUtil.GetText("已完成"));
            }
            else
            {
                // A require of int.MaxValue shows no progress text.
                Util.Text(itemTs.Find("info_2"), totalNum == int.MaxValue ? string.Empty : StrUtil.GetText("进度：") + hasNum + "/" + totalNum);
            }

            Util.SetActiveSafe(itemTs.Find("price"), free > 0);
            Util.SetActiveSafe(itemTs.Find("btn_refresh"), true);

            Util.SetActiveSafe(itemTs.Find("info_2"), !challen.ended);
            Util.SetActiveSafe(itemTs.Find("info_3"), false);

            Util.SetActiveSafe(itemTs.Find("btn_receive"), hasNum >= totalNum && !challen.ended);
            Util.SetActiveSafe(itemTs.Find("btn_goto"), hasNum < totalNum && !challen.ended);

            Util.SetActiveSafe(itemTs.Find("completed"), challen.ended);

            Util.OnClick(itemTs.Find("btn_receive"), delegate(GameObject oo)
            {
                Debug.Log("领取");
                // Claims by the challenge's index. On success award is set to 1 locally, and after
                // the stamp only the visible rows are refreshed, not the whole list.
                ServerListener.Instance.StartCoroutine(ServerCommand.create(CommandDataObjects.Command.ChallengeGetaward, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<int>("index", challen.index).send<CommandDataObjects.ChallengeGetawardResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        challen.data.award = 1;
                        PlayerData.Instance.addLoot(obj.herolist);
                        PlayerData.Instance.addLoot(obj.eqplist);
                        PlayerData.Instance.addLoot(obj.itemlist);

                        oo.SetActive(false);

                        // 完成状态
                        StampLayer.Set(itemTs.Find("completed"), () =>
                        {
                            Util.Tip(StrUtil.GetText("已领取"));

                            wrap.UpdateAllItem();
                        });
                    }
                }, oo.transform));
            });
            Util.OnClick(itemTs.Find("btn_goto"), delegate (GameObject oo)
            {
                Debug.Log("前往");
                challen.Go();
            });
            Util.OnClick(itemTs.Find("btn_refresh"), delegate(GameObject oo)
            {
                // Asks for confirmation first. The "free" value sent is 0 when free > 0 and 1
                // otherwise.
                Util.Alert(StrUtil.GetText(free <= 0 ? "是否免费刷新挑战？" : "是否花费20钻石刷新挑战"), true, delegate() 
                {
                    ServerListener.Instance.StartCoroutine(ServerCommand.create(CommandDataObjects.Command.ChallengeRefresh, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<int>("index", challen.index).addPostValue<int>("free", free > 0 ? 0 : 1).send<CommandDataObjects.ChallengeRefreshResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            // The whole challenge list is replaced by the server's new entries,
                            // and the free counter is taken from the response before the tab is
                            // reloaded.
                            AchieListener.Instance.challes.Clear();
                            AchieListener.Instance.free = obj.free;
                            // Indices are assigned from 1 in response order: three entries get 1,
                            // 2 and 3. These are the values later sent as "index" when claiming or
                            // refreshing.
                            int index = 1;
                            obj.info.ForEach(delegate(ChallengeOne o) { AchieListener.Instance.challes.Add(AchieListener.ChallenOne.create(o, index)); index++; });
                            loadChallengeWrap();
                        }
                    }));
                });
            });

            // Same four-slot award grid rule as the achievement rows.
            var grid = itemTs.GetComponentInChildren<UIGrid>();
            var awardsList = challen.awards;
            for (int i = 0; i < 4; i++)
            {
                Transform child = grid.transform.GetChild(i);
                var award = i < awardsList.Count ? awardsList[i] : null;

                if (award != null)
                    Util.updateAwardBox(child, award, string.Empty, true);

                Util.SetActiveSafe(child, award != null);
            }
        };

        wrap.ResetPosition();
        wrap.ResetIndex(list.Count, true);

        wrap.onInitializeItem = delegate(GameObject go, int i, int r)
        {
            Transform item = go.transform;

            int id = -r;
            bool shouldActive = id >= 0 && id < list.Count;
            NGUITools.SetActiveChildren(item.gameObject, shouldActive);

            if (!shouldActive) return;

            reloadCell(item, id);
        };
        wrap.UpdateAllItem();
    }

    /// <summary>
    /// Toggle names "1", "2" and "3" select daily, achievement and challenge. Only the toggle
    /// switching on acts, so the matching off event from the previous toggle does nothing.
    /// </summary>
    public void onTagValueChange(GameObject go)
    {
        UIToggle toggle = Util.GetComponetSafe<UIToggle>(go.transform);

        if (toggle == null) return;

        Debug.Log(string.Format("{0} : {1}", go.name, toggle.value));
        // The daily list is loaded before its container is shown, while the other two tabs show
        // their container first and then load.
        if (toggle.name == "1" && toggle.value)
        {
            loadDailyWrap();

            Util.SetActiveSafe(transform.Find("Achievement"), false);
            Util.SetActiveSafe(transform.Find("Daily"), true);
            Util.Text(toggle.transform.Find("Checkmark/Title"), StrUtil.GetText("每日任务"));
        }
        else if (toggle.name == "2" && toggle.value)
        {
            Util.SetActiveSafe(transform.Find("Achievement"), true);
            Util.SetActiveSafe(transform.Find("Daily"), false);
            loadAchievementWrap();
            Util.Text(toggle.transform.Find("Checkmark/Title"), StrUtil.GetText("成就"));
        }
        else if (toggle.name == "3" && toggle.value)
        {
            Util.SetActiveSafe(transform.Find("Achievement"), true);
            Util.SetActiveSafe(transform.Find("Daily"), false);
            loadChallengeWrap();
            Util.Text(toggle.transform.Find("Checkmark/Title"), StrUtil.GetText("挑战"));
        }
    }

    /// <summary>
    /// Shortcut to the stored daily info. It is null until Start's request or a daily claim fills
    /// it.
    /// </summary>
    private DaytaskGetinfoResponce responce { get { return DailyComplete.Instance.info; } }

    /// <summary>
    /// Returns 0 when no info is stored or no task has the given id.
    /// </summary>
    private int getTaskCount(int id)
    {
        if (responce == null) return 0;

        var task = responce.task_list.Find(o => o.taskid == id);

        return task != null ? task.count : 0;
    }
    /// <summary>
    /// Returns true while no info is stored, and false for an id missing from task_list. Status 1
    /// is what the daily rows treat as done: the sprite is shown and the button hidden.
    /// </summary>
    private bool getTaskOpen(int id)
    {
        if (responce == null) return true;

        var task = responce.task_list.Find(o => o.taskid == id);

        return task != null ? task.status == 1 : false;
    }
    /// <summary>
    /// Same rule over progress_list keyed by progressid. The callers pass a reward threshold, so
    /// progressid is matched against threshold values.
    /// </summary>
    private bool getProgressOpen(int id)
    {
        if (responce == null) return true;

        DaytaskProgress task = responce.progress_list.Find(o => o.progressid == id);

        return task != null ? task.status == 1 : false;
    }

    /// <summary>
    /// Pushes the main scene onto SceneMgr.
    /// </summary>
    private void onBack()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Main);
    }


    /// <summary>
    /// Redraws the whole daily tab: the reward boxes on the progress bar, the current value, the
    /// slider and the task list. Claims call it again after the stored info has been replaced.
    /// </summary>
    void loadDailyWrap()
    {
        var progressLocal = DailyComplete.Instance.progressLocal;
        var current = DailyComplete.Instance.GetProgressLocal();

        // UI_PopupLULU is shown only when AllAwardGot reports true.
        Util.SetActiveSafe(transform.Find("UI_PopupLULU"), DailyComplete.Instance.AllAwardGot());

        // 读任务信息
        var boxTs = transform.Find("Daily/bottom/ProgressBar/box");
        // One box child per threshold in progressLocal. Boxes beyond the thresholds are hidden at
        // the end of the loop.
        if (boxTs != null && progressLocal != null)
        {
            for (int i = 0; i < boxTs.childCount; i++)
            {
                var child = boxTs.GetChild(i);
                var progress = i >= progressLocal.Count ? null : progressLocal[i];

                if (progress != null)
                {
                    Util.Text(child.Find("Label"), progress.progress);
                    // Places the box along a 710-unit bar where 90 is full. A threshold of 45 sits
                    // at x = 355.
                    child.localPosition = new Vector3((710 * (progress.progress / 90f)), 0, 0);

                    // box_0 means not reached, box_1 means reached but not claimed, and box_2
                    // means reached and claimed.
                    bool canGet = current >= progress.progress;
                    bool gotGet = getProgressOpen(progress.progress);
                    Util.SetActiveSafe(child.Find("box_0"), !canGet);//未达到成就
                    Util.SetActiveSafe(child.Find("box_1"), canGet && !gotGet);
                    Util.SetActiveSafe(child.Find("box_2"), canGet ? gotGet : false);

                    // Tweens are enabled only for boxes that are neither reached nor claimed.
                    var comps = child.GetComponents<UIPlayTween>();
                    if (comps != null)
                    {
                        foreach (var item in comps)
                        {
                            item.enabled = !canGet && !gotGet;
                        }
                    }

                    // The index comes from the clicked box's name, not the loop variable, so box
                    // children must be named "0", "1", and so on. A non-numeric name parses as 0.
                    Util.OnClick(child, delegate (GameObject goo) 
                    {
                        int n = 0;
                        int.TryParse(goo.name, out n);
                        DayTaskProgressAward nowOpen = progressLocal[n];
                        // Clicks on unreached or already claimed boxes do nothing.
                        if (current < nowOpen.progress)
                            return;

                        if (getProgressOpen(nowOpen.progress))
                            return;

                        // Fills the reward popup with this threshold's awards. Its button claims
                        // the "progress" reward for the threshold, and a successful reply replaces
                        // the stored info and redraws the tab.
                        System.Action openBox = delegate()
                        {
                            Transform rewardPanel = transform.Find("PopupWindow_Reward");
                            Transform rewardGrid = rewardPanel.Find("box/grid");
                            var itemList = nowOpen.awards();
                            for (int j = 0; j < rewardGrid.childCount; j++)
                            {
                                Transform itemTs = rewardGrid.GetChild(j);
                                var itemData = j >= itemList.Count ? null : itemList[j];
                                if (itemData != null)
                                {
                                    Util.updateAwardBox(itemTs, itemData, string.Empty, true);
                                }
                                Util.SetActiveSafe(itemTs, itemData != null);
                            }
                            Util.OnClick(rewardPanel.Find("blackbg"), delegate (GameObject gooo) 
                            {
                                Util.SetActiveSafe(rewardPanel, false);
                            });
                            Util.OnClick(rewardPanel.Find("box/btn"), delegate (GameObject gooo)
                            {
                                ServerSender.Instance.StartCoroutine(ServerCommand.create(CommandDataObjects.Command.DaytaskGetaward, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<string>("type", "progress").addPostValue<int>("param", nowOpen.progress).send<DaytaskGetawardResponce>((code, obj) =>
                                {
                                    if (code == 0)
                                    {
                                        PlayerData.Instance.addLoot(obj.herolist);
                                        PlayerData.Instance.addLoot(obj.itemlist);
                                        PlayerData.Instance.addLoot(obj.eqplist);
                                        reloadDailyInfo(obj);
                                        Util.Tip(StrUtil.GetText("str_10403"));
                                        loadDailyWrap();
                                    }
                                }));
                                // The popup closes as soon as the request starts, without waiting
                                // for the reply.
                                Util.SetActiveSafe(rewardPanel, false);
                            });
                            Util.SetActiveSafe(rewardPanel, true);
                        };

                        // The box needs a box_ani child. Without a SkeletonAnimation on it, the
                        // click ends here.
                        Spine.Unity.SkeletonAnimation skeleton = goo.transform.Find("box_ani").GetComponent<Spine.Unity.SkeletonAnimation>();
                        if (skeleton == null) return;

                        Util.SetActiveSafe(skeleton.transform, true);
                        Util.SetActiveSafe(goo.transform.Find("box_1"), false);
                        // aniBlack is shown while the box animation plays and is hidden again in
                        // the end handler.
                        Util.SetActiveSafe(aniBlack, true);

                        // Plays "box1" once on track 0. The End handler is attached one wait
                        // later; it hides the overlay and animation, restores box_1 and opens the
                        // reward popup.
                        skeleton.state.SetAnimation(0, "box1", false);
                        StartCoroutine(loadBoxAni(delegate () 
                        {
                            
                            Spine.AnimationState.StartEndDelegate func = null;
                            func = delegate(Spine.AnimationState state, int track)
                            {
                                Util.SetActiveSafe(aniBlack, false);
                                Util.SetActiveSafe(skeleton.transform, false);
                                Util.SetActiveSafe(goo.transform.Find("box_1"), true);
                                openBox();
                            };
                            skeleton.state.End += func;
                            
                        }));

                        skeleton.gameObject.SetActive(true);
                    });
                    // Fills the hover popup grid with the same awards and hides unused slots.
                    var cloutList = progress.awards();
                    var awardRootTs = child.Find("popup/grid");
                    for (int j = 0; j < awardRootTs.childCount; j++)
                    {
                        Transform itemTs = awardRootTs.GetChild(j);
                        var itemData = j >= cloutList.Count ? null : cloutList[j];
                        if (itemData != null)
                        {
                            Util.updateAwardBox(itemTs, itemData, string.Empty, true);
                        }
                        Util.SetActiveSafe(itemTs, itemData != null);
                    }

                    // The background widens by 96 per award plus 15, so three awards give a width
                    // of 303.
                    UISprite bg = Util.GetComponetSafe<UISprite>(child.Find("popup/bg"));
                    if (bg != null && cloutList.Count > 0)
                        bg.width = 96 * cloutList.Count + 15;

                    UIGrid grid = Util.GetComponetSafe<UIGrid>(awardRootTs);
                    if (grid != null)
                        grid.repositionNow = true;
                }
                Util.SetActiveSafe(child, progress != null);
            }
        }

        // 本地每日进度
        Util.Text(transform.Find("Daily/bottom/value"), current);
        // The bar needs a UISlider. Its value uses the same full value of 90 as the box positions.
        UISlider slider = transform.Find("Daily/bottom/ProgressBar").GetComponent<UISlider>();
        if (slider != null)
        {
            slider.value = current / 90f;
        }

        if (!started)
        {
            started = true;
        }

        // 读取每日任务信息

        var taskDefault = DayTask.create(0);
        // Tasks are sorted by descending sort and kept only if the player's level reaches
        // unlock_lv.
        var taskList = DailyComplete.Instance.local.OrderByDescending(o => o.sort).ToList().FindAll(o =>PlayerData.Instance.level >= o.inf.unlock_lv);

        wrap2.ResetPosition();
        wrap2.ResetIndex(taskList.Count, true);
        wrap2.onInitializeItem = delegate(GameObject go, int i, int r)
        {
            Transform itemTs = go.transform;

            // Same -r slot-to-index mapping as the other lists.
            int id = -r;
            bool shouldActive = id >= 0 && id < taskList.Count;
            NGUITools.SetActiveChildren(itemTs.gameObject, shouldActive);

            if (!shouldActive) return;

            DailyComplete.DailyOne itemData = taskList[id];
            Data.DayTask detail = itemData.inf;

            Util.Text(itemTs.Find("name"), detail.content); ;
            Util.Text(itemTs.Find("value"), detail.progress);
            Util.Text(itemTs.Find("progress"), itemData.progress + "/" + detail.need); ;

            // Done tasks show the sprite and hide the button.
            var taskOpen = getTaskOpen(detail.id); // 任务状态
            // Undone tasks below their need show a red "go" button. Undone tasks at or past their
            // need show an orange claim button.
            var cantGet = taskOpen || detail.need > itemData.progress; // 可领取状态

            Util.SpriteName(itemTs.Find("btn"), taskOpen ? "btn_back_blue_up2" : (cantGet ? "btn_back_red_up" : "btn_back_orangel_up"));
            // The brown label colour is used when the task is claimable or done, and red
            // otherwise.
            Util.LabelColorEff(itemTs.Find("btn/Label"), (!cantGet || taskOpen) ? new Color(0.35686275f, 0.15294118f, 0.07058824f) : new Color(0.5137255f, 0.011764706f, 0.011764706f));
            Util.Text(itemTs.Find("btn/Label"), StrUtil.GetText(taskOpen ? "str_10153" : (cantGet ? "前往" : "str_30060")));

            Util.SetActiveSafe(itemTs.Find("sprite"), taskOpen);
            Util.SetActiveSafe(itemTs.Find("value"), !taskOpen);
            Util.SetActiveSafe(itemTs.Find("btn"), !taskOpen);

            // In the go state the click runs the task's Go unless it is done. In the claim state
            // it sends the "task" claim.
            Util.OnClick(itemTs.Find("btn"), delegate(GameObject g)
            {
                // 前往
                if (cantGet)
                {
                    if (!taskOpen) itemData.Go();
                    else Util.Tip(StrUtil.GetText("不可领取"));
                    return;
                }

                Debug.Log("getAward" + detail.content);
                // On success the stored info is replaced, the button is hidden and the stamp
                // plays. The whole daily tab is redrawn only after the stamp calls back.
                ServerSender.Instance.StartCoroutine(ServerCommand.create(CommandDataObjects.Command.DaytaskGetaward, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<string>("type", "task").addPostValue<int>("param", detail.id).send<DaytaskGetawardResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        Debug.Log("领取 " + detail.content);
                        PlayerData.Instance.addLoot(obj.herolist);
                        PlayerData.Instance.addLoot(obj.itemlist);
                        PlayerData.Instance.addLoot(obj.eqplist);
                        reloadDailyInfo(obj);
                        g.SetActive(false);
                        StampLayer.Set(itemTs.Find("sprite"), delegate 
                        {
                            Util.Tip(StrUtil.GetText("str_10403"));
                            loadDailyWrap();
                        });
                    }
                }));
            });

            // Reward slots in "loots" beyond the task's award count are hidden.
            var root = itemTs.Find("loots");
            if (root != null)
            {
                for (int j = 0; j < root.childCount; j++)
                {
                    var rewardTs = root.GetChild(j);
                    if (j < itemData.awards.Count)
                    {
                        Util.updateAwardBox(rewardTs, itemData.awards[j], string.Empty, true);
                    }
                    Util.SetActiveSafe(rewardTs, j < itemData.awards.Count);
                }
            }
           
        };

        wrap2.UpdateAllItem();
    }

    /// <summary>
    /// Builds a fresh info object from the two lists returned by a claim, so getTaskOpen and
    /// getProgressOpen see the new statuses without another request.
    /// </summary>
    void reloadDailyInfo(DaytaskGetawardResponce obj)
    {
        var response = new DaytaskGetinfoResponce();
        response.progress_list = obj.progress_list;
        response.task_list = obj.task_list;

        DailyComplete.Instance.info = response;
    }

    /// <summary>
    /// Leaving the panel clears both red-tip flags for daily tasks and achievement awards.
    /// </summary>
    void OnDisable()
    {
        RedTipManager.Instance.daily = false;
        RedTipManager.Instance.achieveAward = false;
    }

    /// <summary>
    /// Delays the callback by a zero-second WaitForSeconds, so it runs on a later frame than the
    /// click that started the animation.
    /// </summary>
    IEnumerator loadBoxAni(boxAniFinished cbk)
    {
        yield return new WaitForSeconds(0);

        cbk();
    }

    /// <summary>
    /// Looked up by name on each access, like the list properties.
    /// </summary>
    Transform aniBlack { get { return transform.Find("aniBlack"); } }
}
