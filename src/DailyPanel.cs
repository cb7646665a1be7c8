/*
 * Shows the daily task screen: a scrolling list of tasks the player can claim or jump to, and a
 * bar of milestone chests that open as the day's progress total rises. The static panel() method
 * finds or creates the panel, and Unity then runs Start as a coroutine. Start fetches task status
 * from the server into DailyComplete.Instance.info, rebuilds the list through loadWrap, and lays
 * out the chests. Every status check reads that shared info object. After each successful claim,
 * Start runs again, so the status is fetched fresh and every row and chest is drawn again.
 */
using System.Collections;
using System.Collections.Generic;
using CommandDataObjects;
using UnityEngine;
using System.Linq;
using System;

public class DailyPanel : MonoBehaviour
{
    public static DailyPanel panel()
    {
        // The lookup runs before the scene check, but a panel it finds is still dropped when there
        // is no current scene root, because null is returned first.
        var dailyPanel = FindObjectOfType<DailyPanel>();
        var p = HelixSingleton<SceneMgr>.Instance.Cur;
        if(p == null)
        {
            return null;
        }
        if(dailyPanel == null)
        {
            // The prefab goes under the parent of the current scene root, not under the root
            // itself, so it sits beside the scene's UI.
            var go = NGUITools.AddChild(p.transform.parent.gameObject, ResLoader.Load("UI/UI_Daily") as GameObject);
            go.name = "UI_Daily";
            dailyPanel = go.GetComponent<DailyPanel>();
        }

        return dailyPanel;
    }

    public static void open()
    {
        panel();
    }

    MyWrapContent wrap
    {
        get{
            // This looks the child up again on every access, so the value is null if the prefab
            // has no such path.
            return Util.GetComponetSafe<MyWrapContent>(this.transform.Find("Scroll View/wrap"));
        }
    }

    DaytaskGetinfoResponce responce
    {
        get{
            var inf = DailyComplete.Instance.info;

            return inf;
        }
    }

    /// <summary>
    /// Returns 0 both when the server info has not arrived and when the task id is not in the list.
    /// </summary>
    int getTaskCount(int id)
    {
        if (responce == null)
        {
            return 0;
        }

        var task = responce.task_list.Find(o => o.taskid == id);
        return task != null ? task.count : 0;
    }

    /// <summary>
    /// With no server info, every task counts as status 1, which shows the done sprite and hides
    /// the claim button. A task missing from a loaded list counts as not open.
    /// </summary>
    bool getTaskOpen(int id)
    {
        if (responce == null)
        {
            return true;
        }

        var task = responce.task_list.Find(o => o.taskid == id);
        return task != null ? task.status == 1 : false;
    }

    /// <summary>
    /// Progress entries are matched by progressid, and callers pass the chest's progress value. So
    /// the server keys milestone status by the threshold itself, for example 30 rather than the
    /// chest index.
    /// </summary>
    bool getProgressOpen(int id)
    {
        if (responce == null)
        {
            return true;
        }

        var task = responce.progress_list.Find(o => o.progressid == id);
        return task != null ? task.status == 1 : false;
    }

    void onBack()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Main);
    }

    private bool started = false;
    void loadWrap()
    {
        var allTask = Data.DayTask.create();

        // Tasks are sorted with the highest sort value first. Tasks above the player's level are
        // then dropped, so a level 5 player never sees a task with unlock_lv 6.
        var taskList = DailyComplete.Instance.local;
        taskList = taskList.OrderByDescending(o => o.sort).ToList();
        taskList = taskList.FindAll(o => PlayerData.Instance.level >= o.inf.unlock_lv);

        wrap.ResetIndex(taskList.Count);
        wrap.onInitializeItem = delegate(GameObject go, int i, int r)
        {
            var ts = go.transform;

            // The wrap passes row indexes that grow negative, so row r shows task -r. Row 0 shows
            // the first task, row -2 the third, and any positive or out-of-range row hides its
            // children.
            var id = -r;
            var isShow = id >= 0 && id < taskList.Count;
            NGUITools.SetActiveChildren(go, isShow);
            if(isShow)
            {
                DailyComplete.DailyOne itemData = taskList[id];
                var detail = itemData.inf;
                Util.Text(ts.Find("name"), detail.content);
                Util.Text(ts.Find("value"), detail.progress);
                Util.Text(ts.Find("progress"), itemData.progress + "/" + detail.need);

                var isOpen = getTaskOpen(detail.id);
                // A row is claimable only when it is not open and its progress meets need. For
                // example, with progress 3 and need 5, cantGet is true: the button turns red and
                // shows the go-to text.
                var cantGet = isOpen || detail.need > itemData.progress;
                Util.SpriteName(ts.Find("btn"), isOpen ? "btn_back_blue_up2" : (cantGet ? "btn_back_red_up" : "btn_back_orangel_up"));
                Util.LabelColorEff(ts.Find("btn/Label"), cantGet && !isOpen ? new Color(0.5137255f,0.011764706f,0.011764706f) : new Color(0.35686275f,0.15294118f,0.07058824f));
                Util.Text(ts.Find("btn/Label"), isOpen ? "str_10153" : (cantGet ? StrUtil.GetText("前往") : "str_30060"));

                Util.SetActiveSafe(ts.Find("sprite"), isOpen);
                Util.SetActiveSafe(ts.Find("value"), !isOpen);
                Util.SetActiveSafe(ts.Find("btn"), !isOpen);
                Util.OnClick(ts.Find("btn"), delegate(GameObject g)
                {
                    // Only rows that are not open show the button, so clicking a claimable row
                    // sends the request, and clicking an unfinished row calls Go on its data.
                    if(cantGet)
                    {
                        if(!isOpen)
                        {
                            itemData.Go();
                        }
                        else
                        {
                            Util.Tip(StrUtil.GetText("不可领取"));
                        }

                        return;
                    }

                    Debug.Log("getAward" + detail.content);
                    ServerSender.Instance.StartCoroutine(ServerCommand
                        .create(Command.DaytaskGetaward)
                        .addPostValue("type", "task")
                        .addPostValue("param", detail.id)
                        .send<DaytaskGetawardResponce>(delegate(int code, DaytaskGetawardResponce obj)
                    {
                        if(0 == code)
                        {
                            Debug.Log("领取 " + detail.content);
                            PlayerData.Instance.addLoot(obj.herolist);
                            PlayerData.Instance.addLoot(obj.itemlist);
                            PlayerData.Instance.addLoot(obj.eqplist);
                            // 领取任务奖励
                            Util.Tip(StrUtil.GetText("str_10403"));
                            // Starting Start again fetches the updated status and redraws the rows
                            // and chests, so the claimed task switches to its done state.
                            StartCoroutine(Start());
                        }
                    }));
                });

                // loot
                var loot = ts.Find("loots");
                if(loot != null)
                {
                    // The first awards.Count slots get award data and the other slots are hidden.
                    // With 2 awards and 4 slots, slots 2 and 3 are hidden.
                    for(var i2 = 0; i2 < loot.childCount; ++ i2)
                    {
                        var one = loot.GetChild(i2);
                        if(i2 < itemData.awards.Count)
                        {
                            Util.updateAwardBox(one, itemData.awards[i2]);
                        }
                        Util.SetActiveSafe(one, i2 < itemData.awards.Count);
                    }
                }
            }
        };
    }

    /// <summary>
    /// Runs as a coroutine. The list is built only after the status request finishes, whether the
    /// request worked or failed. A failed request leaves the previous info in place.
    /// </summary>
    IEnumerator Start()
    {
        Util.OnClick(this.transform.Find("black"), (go) =>
        {
            onBack();
        });

        if(!started)
        {
            // On the first run the list stays hidden until data arrives, so stale or default rows
            // are never shown. Later runs skip this and refresh in place.
            Util.SetActiveSafe(wrap.transform, false);
        }
        yield return StartCoroutine(ServerCommand
            .create(Command.DaytaskGetinfo)
            .send<DaytaskGetinfoResponce>(delegate(int code, DaytaskGetinfoResponce obj)
        {
            if(0 == code)
            {
                DailyComplete.Instance.info = obj;
            }
        }));

        loadWrap();
        if(!started)
        {
            Util.SetActiveSafe(wrap.transform, true);
        }
        wrap.UpdateAllItem();

        var progressLocal = DailyComplete.Instance.progressLocal;
        // current is read once per run, and the click handlers below capture it. It only updates
        // when Start runs again.
        var current = DailyComplete.Instance.GetProgressLocal();
        Util.SetActiveSafe(this.transform.Find("UI_PopupLULU"), DailyComplete.Instance.AllAwardGot());

        var boxParent = this.transform.Find("bottom/ProgressBar/box");
        if(boxParent != null && progressLocal != null)
        {
            // Child i of the box container shows milestone i. Children beyond the milestone count
            // are hidden.
            for(var i = 0; i < boxParent.childCount; ++ i)
            {
                var boxTs = boxParent.GetChild(i);
                var boxInf = i < progressLocal.Count ? progressLocal[i] : null;
                if(boxInf != null)
                {
                    Util.Text(boxTs.Find("Label"), boxInf.progress);
                    // The x position scales with the threshold. A threshold of 45 gives 552 * 0.5
                    // = 276.
                    boxTs.localPosition = new Vector3(552 * (boxInf.progress / 90.0f), 0, 0);

                    var finished = current >= boxInf.progress;
                    var open = getProgressOpen(boxInf.progress);
                    // box_0 means the threshold is not reached, box_1 means it is reached and not
                    // yet opened, and box_2 means it is reached and opened. Exactly one of the
                    // three is active.
                    Util.SetActiveSafe(boxTs.Find("box_0"), !finished);
                    Util.SetActiveSafe(boxTs.Find("box_1"), finished && !open);
                    Util.SetActiveSafe(boxTs.Find("box_2"), finished && open);

                    UIPlayTween[] tweens = boxTs.GetComponents<UIPlayTween>();
                    if(tweens != null && tweens.Length > 0)
                    {
                        foreach(var t in tweens)
                        {
                            t.enabled = !finished && !open;
                        }
                    }

                    // bind event
                    Util.OnClick(boxTs, delegate (GameObject goo)
                    {
                        var n = 0;
                        // The milestone index comes from the clicked object's name, so box
                        // children must be named 0, 1, 2 and so on. A name that does not parse
                        // falls back to milestone 0.
                        int.TryParse(goo.name, out n);
                        var nowOpen = progressLocal[n];
                        if(current < nowOpen.progress)
                        {
                            return;
                        }
                        if(getProgressOpen(nowOpen.progress))
                        {
                            return;
                        }

                        System.Action openBox = delegate()
                        {
                            // Fills the reward popup from the milestone's awards and hides unused
                            // slots. Confirming sends a progress claim keyed by the threshold
                            // value.
                            var rewardPanel = this.transform.Find("PopupWindow_Reward");
                            var rewardGrid = rewardPanel.Find("box/grid");
                            var awards = nowOpen.awards();
                            for(var j = 0; j < rewardGrid.childCount; ++ j)
                            {
                                var it = rewardGrid.GetChild(j);
                                var itData = j < awards.Count ? awards[j] : null;
                                if(itData != null)
                                {
                                    Util.updateAwardBox(it, itData);
                                }
                                Util.SetActiveSafe(it, itData != null);
                            }

                            Util.OnClick(rewardPanel.Find("blackbg"), (goooo) =>
                            {
                                Util.SetActiveSafe(rewardPanel, false);
                            });

                            // btn
                            Util.OnClick(rewardPanel.Find("box/btn"), (goooo) =>
                            {
                                ServerSender.Instance.StartCoroutine(ServerCommand
                                    .create(Command.DaytaskGetaward)
                                    .addPostValue("type", "progress")
                                    .addPostValue("param", nowOpen.progress)
                                    .send<DaytaskGetawardResponce>(delegate(int code, DaytaskGetawardResponce obj)
                                {
                                    if(0 == code)
                                    {
                                        PlayerData.Instance.addLoot(obj.herolist);
                                        PlayerData.Instance.addLoot(obj.itemlist);
                                        PlayerData.Instance.addLoot(obj.eqplist);

                                        StartCoroutine(Start());
                                        // 领取任务奖励
                                        Util.Tip(StrUtil.GetText("str_10403"));
                                    }
                                }));

                                // The popup closes as soon as the request is sent, without waiting
                                // for the server reply. A failed claim shows no message.
                                Util.SetActiveSafe(rewardPanel, false);
                            });

                            Util.SetActiveSafe(rewardPanel, true);
                        };

                        var skeleton = goo.transform.Find("box_ani").GetComponent<Spine.Unity.SkeletonAnimation>();
                        if(skeleton == null)
                        {
                            return;
                        }
                        Util.SetActiveSafe(skeleton.transform, true);
                        Util.SetActiveSafe(goo.transform.Find("box_1"), false);
                        // The aniBlack overlay stays up while the box1 animation plays. The End
                        // handler below removes it, restores box_1 and only then opens the reward
                        // popup.
                        Util.SetActiveSafe(aniBlack, true);
                        skeleton.state.SetAnimation(0, "box1", false);
                        // loadBoxAni delays the End subscription until a later frame, after the
                        // skeleton is activated below.
                        StartCoroutine(loadBoxAni(delegate()
                        {
                            Spine.AnimationState.StartEndDelegate del = null;
                            del = delegate(Spine.AnimationState state, int track) {
                                Util.SetActiveSafe(aniBlack, false);
                                Util.SetActiveSafe(skeleton.transform, false);
                                Util.SetActiveSafe(goo.transform.Find("box_1"), true);

                                openBox();
                            };
                            skeleton.state.End += del;
                        }));
                        skeleton.gameObject.SetActive(true);
                    });

                    // box loot
                    var singleAwards = boxInf.awards();
                    var popup = boxTs.Find("popup/grid");
                    for(var j = 0; j < popup.childCount; ++ j)
                    {
                        var it = popup.GetChild(j);
                        var itData = j < singleAwards.Count ? singleAwards[j] : null;
                        if(itData != null)
                        {
                            Util.updateAwardBox(it, itData);
                        }
                        Util.SetActiveSafe(it, itData != null);
                    }

                    var bg = Util.GetComponetSafe<UISprite>(boxTs.Find("popup/bg"));
                    if(bg != null && singleAwards.Count > 0)
                    {
                        // The popup background widens by 96 per award plus 15. Three awards give a
                        // width of 303.
                        bg.width = 96 * singleAwards.Count + 15;
                    }

                    var grid = Util.GetComponetSafe<UIGrid>(popup);
                    if(grid != null)
                    {
                        grid.repositionNow = true;
                    }
                }
                Util.SetActiveSafe(boxTs, boxInf != null);
            }
        }
        Util.Text(this.transform.Find("bottom/value"), current);
        var slider = this.transform.Find("bottom/ProgressBar").GetComponent<UISlider>();
        if(slider != null)
        {
            // The slider uses the same scale as the box positions, so 45 fills half the bar.
            slider.value = current / 90.0f;
        }

        if(!started)
        {
            started = true;
        }
    }

    /// <summary>
    /// Runs each time the panel is shown again. It rebuilds the list from the cached info without a
    /// new server request.
    /// </summary>
    void OnEnable()
    {
        if(wrap != null)
        {
            loadWrap();
            wrap.UpdateAllItem();
        }
    }

    void OnDisable()
    {
        // Clears the daily flag in RedTipManager whenever the panel is hidden or destroyed.
        RedTipManager.Instance.daily = false;
    }

    void Update()
    {
    }

    Transform aniBlack{
        get{
            return this.transform.Find("aniBlack");
        }
    }

    private delegate void boxAniFinished();
    /// <summary>
    /// WaitForSeconds(0) still yields, so cbk runs on a later frame and never within the same call.
    /// </summary>
    IEnumerator loadBoxAni(boxAniFinished cbk)
    {
        yield return new WaitForSeconds(0);
        cbk();
    }
}
