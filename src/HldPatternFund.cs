/*
 * Fills a fund-style activity panel: the banner, the description text, a purchase bar, and a list
 * of task bars with rewards and claim buttons. Show picks one of two purchase flows by activity
 * type. ACTIVITY_TYPE.Fund buys product 2001 through the payment SDK and then waits for a server
 * notification before refreshing. Other types confirm a 2000 diamond purchase and claim task key
 * 0/0. Task bars are cloned from a "bar" template as needed. Each bar's buttons claim that task's
 * award or open the VIP scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandDataObjects;
using Data;
using UnityEngine;

public class HldPatternFund : HldPattern
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void Show(GameActivity gameActivity, bool rePos=false)
    {
        this.updateBanner(gameActivity.bannerPath, gameActivity.bannerUrl);
        updateText(transform.Find("Panel/Table"), gameActivity.GetTimeContent(), StrUtil.GetText(gameActivity.content));
        // Fund activities are paid with real money through the SDK; every other type in this
        // pattern is bought with diamonds.
        if(gameActivity.type == ACTIVITY_TYPE.Fund)
        {
            updateFundBtn2(gameActivity);
        }
        else
        {
            updateFundBtn(gameActivity);
        }
        updateBarListTask(gameActivity);
        if(rePos){ Reposition(); }

        // Box sizing runs last, after text, buttons and task bars have changed the table's
        // content.
        updateBoxSize(transform.Find("Panel/Table"));
    }

    public override void Reposition()
    {
        var boardTs = transform.Find("Panel/Table");
        if (boardTs != null)
        {
            // Assigning a Vector2 sets the z position to 0.
            boardTs.localPosition = new Vector2(-88, 139);
        }
    }

    void updateFundBtn(GameActivity one, bool repos=false)
    {
        var trans = this.transform;
        var panelTs = trans;
        if (panelTs == null) { return; }

        var boardTs = panelTs.Find("Panel/Table");
        // Purchase state is read as the award of main key 0, param key 0: once it is taken, the
        // buy button is replaced by the icon.
        var alreadyGetState = one.AlreadyGet(0, 0);
        Util.SetActiveSafe(boardTs.Find("3_bar/btn"), !alreadyGetState);
        Util.SetActiveSafe(boardTs.Find("3_bar/icon"), alreadyGetState);
        Util.Text(boardTs.Find("3_bar/btn/Label"), StrUtil.GetText("str_10631"));
        Util.Text(boardTs.Find("3_bar/Label_1"), StrUtil.GetText("str_10405"));
        Util.Text(boardTs.Find("3_bar/Label_2"), 2000);
        Util.SetActiveSafe(boardTs.Find("3_bar/Label_2"), true);

        Util.OnClick(boardTs.Find("3_bar/btn"), go =>
        {
            Debug.Log(one.typeInt + " " + one.id + " " + 0);
            // The 2000 diamond price is checked locally before asking for confirmation. The
            // purchase itself is the GetAward call for key 0/0.
            if (Util.ResCount(ResType.Diamond) >= 2000)
            {
                Util.Alert(StrUtil.GetText("str_10426", 2000), true, () =>
                {
                    GetAward(one.typeInt, one.id, 0, 0, (objs) => {
                        Debug.Log("购买基金");
                    });
                });
            }
            else
            {
                // Lacking diamonds leads to the VIP scene only when VIP is enabled; otherwise a
                // plain tip is shown.
                if (PlayerData.Instance.enableVIP)
                {
                    var popBoxTs = Util.Alert(StrUtil.GetText("str_10014"), true, () => {
                        HelixSingleton<SceneMgr>.Instance.Push(GScene.VIP, false, true);
                    });
                    Util.Text(popBoxTs.transform.Find("btns/btn_ok/Label"), StrUtil.GetText("str_10015"));
                }
                else
                {
                    Util.Tip(StrUtil.GetText("str_10016"), null);
                }
            }
        });
    }

    void updateFundBtn2(GameActivity one, bool repos = false)
    {
        var trans = this.transform;
        var panelTs = trans;
        if (panelTs == null) { return; }

        var boardTs = panelTs.Find("Panel/Table");
        var alreadyGetState = one.AlreadyGet(0, 0);
        
        Util.SetActiveSafe(boardTs.Find("3_bar/btn"), !alreadyGetState);
        Util.SetActiveSafe(boardTs.Find("3_bar/icon"), alreadyGetState);

        var fund = PurchaseFund.create(2001);
        
        // Without the fund record the labels and click handler are not set up, though button
        // visibility has already been updated.
        if(fund == null) { return; }

        Util.Text(boardTs.Find("3_bar/btn/Label"), StrUtil.GetText("str_10191", fund.cost));
        Util.Text(boardTs.Find("3_bar/Label_1"), StrUtil.GetText("str_10630"));
        Util.SetActiveSafe(boardTs.Find("3_bar/Label_2"), false);

        Util.OnClick(boardTs.Find("3_bar/btn"), go =>
        {
            Debug.Log(one.typeInt + " " + one.id + " " + 0);

            PayFund(2001, (objs) =>
            {
                // The SDK result handler is installed only after PayFund's callback runs, and it
                // is replaced on each purchase. Anything other than a successful pay code stops
                // here.
                SDKListener.Instance.PaySDKResult = new SDKListener.SDKResultHandler(delegate (SDKInfo result)
                {
                    var callbackInfo = (SDKCallbackInfo<string>)result;
                    if (callbackInfo.errcode != SDKCallbackCode.CODE_PAY_SUCCESS) { return; }

                    // Fetches the player's rewards and redraws the panel, but only if it is still
                    // active, so a closed panel is not rebuilt.
                    Action refresh = () =>
                    {
                        AliveListener.Instance.getPlayerReward(one.id, one.typeInt, (o) =>
                        {
                            if (gameObject.activeInHierarchy)
                            {
                                Show(one);
                            }
                        });
                    };

                    // The listener is set before the wait starts, so an alive response produced by
                    // the wait's callback is caught. Only a notification containing "feed_fund":1
                    // refreshes the panel and ends the wait.
                    AliveListener.Instance.fundPayListener = new AliveListener.ListenerDelegate((CommandDataObjects.PlayerAliveResponce obj) =>
                    {
                        if (obj.notify_json.Contains("\"feed_fund\":1"))
                        {
                            refresh();
                            WaitListener.Instance.EndWait();
                        }
                    });

                    // The callback handed to BeginWait requests an alive poll; the two numbers are
                    // passed as they stand.
                    WaitListener.Instance.BeginWait(3f, 15f, () =>
                    {
                        AliveListener.Instance.InvokeAlive();
                    }, null);
                });
            });
        });
    }

    void updateBarListTask(GameActivity one, bool repos = false)
    {
        List<AvtCondition> tasks = one.tasks;
        var boardTs = this.transform;
        var tableTs = boardTs.FindSafe("Panel/Table");
        var gridTs = tableTs.FindSafe("4_Grid_Task");
        if(gridTs == null) { return; }
        // Every grid child is hidden first, so bars left over from a longer task list stay hidden.
        NGUITools.SetActiveChildren(gridTs.gameObject, false);
        var barPrefab = gridTs.Find("bar");
        var one_childCount = gridTs.childCount;
        // The template "bar" is cloned until the grid has at least one child per task. For
        // example, 2 children and 5 tasks add 3 clones.
        if (one_childCount < tasks.Count)
        {
            for(var index=0; index<tasks.Count-one_childCount; ++index)
            {
                NGUITools.AddChild(gridTs.gameObject, barPrefab.gameObject);
            }
        }

        // The collider is resized in a deferred step so the bounds include the bars laid out
        // below.
        StartCoroutine(late(() =>
        {
            var bounds = NGUIMath.CalculateRelativeWidgetBounds(tableTs);
            tableTs.GetComponent<BoxCollider>().center = bounds.center;
            tableTs.GetComponent<BoxCollider>().size = bounds.size;
        }));

        int realIndex = 0;
        foreach(var task in tasks)
        {
            // Tasks stop being shown when the grid runs out of children or a bar lacks its Grid
            // child.
            if(realIndex >= gridTs.childCount) { break; }
            var barTs = gridTs.GetChild(realIndex);
            var GridTs = barTs.FindSafe("Grid");
            if(GridTs == null) { break; }

            // update task
            var awards = task.award.getRewards();

            Util.SetActiveSafe(barTs, true);
            Util.Text(barTs.Find("Label_1"), task.description);

            var doneCount = task.doneSum;
            // Progress is clamped to the target: doneSum 7 with need 5 shows "5/5".
            doneCount = (task.need >= doneCount) ? doneCount : task.need;
            Util.Text(barTs.Find("Label_2"), doneCount + "/" + task.need);
            
            for(var n=0; n<GridTs.childCount; ++n)
            {
                var t_boxTs = GridTs.GetChild(n);
                if(n < awards.Count)
                {
                    Util.updateAwardBox(t_boxTs, awards[n], string.Empty, true);
                }
                Util.SetActiveSafe(t_boxTs, n < awards.Count);
            }

            var status = task.status;
            // The stamp marks a claimed task, btn claims a ready one, and btn_2 opens VIP only for
            // unfinished newbie-feed tasks.
            Util.SetActiveSafe(barTs.FindSafe("GameObject"), status == ACTIVITY_TASK_STATUS.ALREDYGET);
            Util.SetActiveSafe(barTs.FindSafe("btn"), status == ACTIVITY_TASK_STATUS.CANGET);
            Util.SetActiveSafe(barTs.FindSafe("btn_2"), one.type == ACTIVITY_TYPE.NEWBIE_FEED && status == ACTIVITY_TASK_STATUS.CANTGET);
            Util.OnClick(barTs.FindSafe("btn_2"), (go) => {
                HelixSingleton<SceneMgr>.Instance.Push(GScene.VIP, false, true);
            }, false);

            Util.OnClick(barTs.FindSafe("btn"), go =>
            {
                Debug.Log(one.type + " " + one.id + " " + task.mainKey + "+" + task.paramKey);
                // After a successful claim the bar's stamp is set; the buttons are not switched
                // here.
                GetAward(one.typeInt, one.id, task.mainKey, task.paramKey, (obj) => {
                    StampLayer.Set(barTs.Find("GameObject"), null);
                    Debug.Log("收取奖励成功");
                });
            });

            realIndex++;
        }
        
        // Both layouts are flagged for repositioning because bars were shown, hidden or cloned.
        gridTs.GetComponent<UIGrid>().repositionNow = true;
        tableTs.GetComponent<UITable>().repositionNow = true;

        if (repos)
        {
            // The vertical position is set in a deferred step, after the table has had its chance
            // to reposition.
            StartCoroutine(late(() =>
            {
                tableTs.localPosition = new Vector2(tableTs.localPosition.x, 148f);
            }));
        }
    }
}
