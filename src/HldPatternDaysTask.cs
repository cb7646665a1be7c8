/*
 * Renders a multi-day task activity into an NGUI panel: Show casts the activity to DaysTasks and
 * fills today's task rows, a percentage milestone bar and the overall multi-day reward section.
 * Today's conditions are split by type, so type 21 conditions become milestone boxes on the
 * progress bar and all others become rows with rewards and a claim or go-to button. Two popups
 * chain together: Popup_1 lists every day, clicking a day hides it and opens Popup_2 with that
 * day's conditions, and closing Popup_2 reopens Popup_1. Each list reuses a template child under
 * its grid, cloning it when entries outnumber children and hiding unused ones. Click handlers
 * capture each task's status at draw time, so they act on that snapshot until the panel is
 * redrawn.
 */
using System.Collections.Generic;
using C2CS;
using UnityEngine;

public class HldPatternDaysTask : HldPattern
{

    void Start()
    {

    }


    void Update()
    {

    }



    /// <summary>
    /// Always redraws the content; the scroll view is reset only when rePos is true, so a plain
    /// refresh keeps the player's scroll position.
    /// </summary>
    public override void Show(GameActivity gameActivity, bool rePos = false)
    {
        updateDaysTasksAvt(gameActivity);
        if (rePos) Reposition();
    }

    /// <summary>
    /// Puts the scroll view back at its start position after the content has been rebuilt.
    /// </summary>
    public override void Reposition()
    {
        var scrollView = Util.GetComponetSafe<UIScrollView>(transform.Find("Scroll View"));
        scrollView.ResetPosition();
    }


    /// <summary>
    /// 多日任务
    /// </summary>
    /// <param name="one"></param>

    void updateDaysTasksAvt(GameActivity one, bool repos = false)
    {
        // The cast throws if Show receives any activity other than DaysTasks.
        DaysTasks realOne = (DaysTasks)one;
        var panel = transform;
        // cur task
        if (panel == null || realOne.todayAvtDayConditions == null) return;
        Util.Text(panel.Find("Scroll View/content/day_lb"), realOne.GetTaskContent(realOne.todayIndex));
        Util.Text(panel.Find("Scroll View/content/1_dateLabel"), realOne.GetTimeContent());
        Util.SetActiveSafe(panel.Find("Scroll View/content/completed"), realOne.TaskGetStatus(realOne.todayIndex) == ACTIVITY_TASK_STATUS.ALREDYGET);

        // Type 21 conditions are left out here because they are drawn as percentage milestones on
        // the bar below instead of as rows.
        updateBarList(panel.Find("Scroll View/content/4_Grid_Task"), realOne.todayAvtDayConditions.conditions.FindAll(c => c.type != 21));

        var avtCons = realOne.todayAvtDayConditions.conditions.FindAll(c => c.type == 21);
        var avtPercents = new List<AvtPercent>();
        foreach (var c in avtCons)
        {
            avtPercents.Add(new AvtPercent(c));
        }
        updateBarPercent(panel.Find("Scroll View/content/3_Bar_Percent"), avtPercents, repos);



        // sum 
        var taskSumTs = panel.Find("task_sum");
        // The summary uses index 0 for the overall multi-day task, while todayIndex selects
        // today's entry above; for example, progress 3 with daysNeed 7 shows "3/7".
        Util.Text(taskSumTs.Find("need_desc_lb"), StrUtil.GetText(StrDictionary.str_10564, realOne.daysNeed));
        Util.Text(taskSumTs.Find("need_num_lb"), realOne.GetTaskProgress(0) + "/" + realOne.daysNeed);
        Util.SetActiveSafe(taskSumTs.Find("complete_tx"), realOne.TaskGetStatus(0) == ACTIVITY_TASK_STATUS.ALREDYGET);
        var btnTs = taskSumTs.Find("task_show_btn");
        // Sprite and label follow the same test as the click handler: status NOTREACH claims the
        // overall reward, any other status opens the day list popup.
        Util.SpriteName(btnTs, realOne.TaskGetStatus(0) != ACTIVITY_TASK_STATUS.NOTREACH ? "btn_back_red_up" : "btn_back_orangel_up");
        Util.Text(btnTs.Find("Label"), realOne.TaskGetStatus(0) != ACTIVITY_TASK_STATUS.NOTREACH ? StrUtil.GetText(StrDictionary.str_10565) : StrUtil.GetText(StrDictionary.str_30060));

        Util.OnClick(btnTs, go =>
        {
            // The status is read again at click time rather than captured, so this button follows
            // the activity's current state for the overall task.
            if (realOne.TaskGetStatus(0) == ACTIVITY_TASK_STATUS.NOTREACH)
            {
                Debug.Log("领取奖励多日总奖励");
                GetAward(realOne.typeInt, realOne.id, 0, 0);
            }
            else
            {
                Debug.Log("查看任务");
                updateDaysTasksPop(panel.Find("Popup_1"), realOne.tasksDays);
            }
        });
    }

    // update task list
    void updateBarList(Transform barGridTs, List<AvtCondition> tasks)
    {
        if (barGridTs == null) return;
        // Every row is hidden first, so rows left over from a longer previous list stay hidden
        // unless a task fills them again.
        NGUITools.SetActiveChildren(barGridTs.gameObject, false);
        var barTpl = barGridTs.Find("bar");
        var childCount = barGridTs.childCount;
        // The template "bar" is itself a child and is counted; with 1 child and 3 tasks, 2 clones
        // are added, giving 3 rows.
        if (childCount < tasks.Count)
        {
            for (var i = 0; i < tasks.Count - childCount; i++)
            {
                NGUITools.AddChild(barGridTs.gameObject, barTpl.gameObject);
            }
        }

        var j = 0;
        foreach (var task in tasks)
        {
            // Rows are filled in order, and the loop stops at the first row without a "Grid" or
            // the first task whose activity cannot be found, leaving all later rows hidden.
            if (j >= barGridTs.childCount) break;
            var barTs = barGridTs.GetChild(j);
            var awardGridTs = Util.FindSafe(barTs, "Grid");
            if (awardGridTs == null) break;
            var awardGrid = task.award.getRewards();
            var one = GameActivityFactory.Instance.GetGameActivity(task.gameActivityId);
            if (one == null) break;
            Util.SetActiveSafe(barTs, true);
            Util.Text(barTs.Find("Label_1"), task.description);
            var doSum = task.doneSum;
            // The shown count is capped at the requirement, so doneSum 7 with need 5 displays
            // "5/5".
            doSum = (task.need >= doSum) ? doSum : task.need;
            Util.Text(barTs.Find("Label_2"), doSum + "/" + task.need);
            // Reward slots are fixed children of the row's grid; only the first awardGrid.Count
            // slots are shown, and rewards beyond the slot count are not displayed.
            for (var i = 0; i < awardGridTs.childCount; i++)
            {
                var awardTs = awardGridTs.GetChild(i);
                if (i < awardGrid.Count)
                {
                    Util.updateAwardBox(awardTs, awardGrid[i], "");
                }
                Util.SetActiveSafe(awardTs, (i < awardGrid.Count));
            }
            var getStutus = task.status;
            Util.SetActiveSafe(barTs.Find("GameObject"), getStutus == ACTIVITY_TASK_STATUS.ALREDYGET);
            // The button is shown for a claimable task (NOTREACH), or for CANTGET when mouduleId
            // names a scene to jump to.
            Util.SetActiveSafe(barTs.Find("btn"), getStutus == ACTIVITY_TASK_STATUS.NOTREACH || (getStutus == ACTIVITY_TASK_STATUS.CANTGET && task.mouduleId != 0));
            Util.Text(barTs.Find("btn/Label"), getStutus != ACTIVITY_TASK_STATUS.NOTREACH ? StrUtil.GetText("前往") : StrUtil.GetText("领取"));
            // getStutus is captured when the row is drawn, so the click acts on that status until
            // the list is rebuilt.
            Util.OnClick(barTs.Find("btn"), go =>
            {
                if (getStutus == ACTIVITY_TASK_STATUS.NOTREACH)
                {
                    GetAward(one.typeInt, one.id, task.mainKey, task.paramKey, obj =>
                    {
                        Debug.Log("收取奖励成功");
                        StampLayer.Set(barTs.Find("GameObject"));
                    });
                }
                else
                {
                    Debug.Log("前往");
                    // mouduleId is cast directly to the scene enum and pushed onto the scene
                    // stack.
                    HelixSingleton<SceneMgr>.Instance.Push((GScene)task.mouduleId, false, true);
                }
            });

            j++;
        }
        // Lays the active rows out again after rows were shown, hidden or added.
        barGridTs.GetComponent<UIGrid>().Reposition();
    }

    void updateBarPercent(Transform barPercentTs, List<AvtPercent> avtPercents, bool repos = false)
    {
        var panel = this.transform;
        var percentBoxsTs = Util.FindSafe(barPercentTs, "percent_boxs");
        var percentBoxTpl = Util.FindSafe(percentBoxsTs, "percent_box");
        var progressBarTs = Util.FindSafe(barPercentTs, "progressbar");
        var pos0Ts = Util.FindSafe(progressBarTs, "pos_0");
        var pos100Ts = Util.FindSafe(progressBarTs, "pos_100");
        // The item tip lives two levels above this panel and is shared by all milestone boxes.
        var itemTipTs = Util.FindSafe(panel.parent.parent, "ItemTip");
        // Any missing node or an empty milestone list leaves the bar untouched, including the
        // slider value.
        if (percentBoxTpl == null || pos0Ts == null || pos100Ts == null || itemTipTs == null || avtPercents == null || avtPercents.Count <= 0) return;
        // The world-space width between pos_0 and pos_100 is the full length over which boxes are
        // placed.
        var offsetX = pos100Ts.position.x - pos0Ts.position.x;
        // Unlike the row lists, clones are added before the children are hidden, so the new clones
        // start hidden too.
        var tmpVal = avtPercents.Count - percentBoxsTs.childCount;
        if (tmpVal > 0)
        {
            for (var i = 0; i < tmpVal; i++)
            {
                NGUITools.AddChild(percentBoxsTs.gameObject, percentBoxTpl.gameObject);
            }
        }
        NGUITools.SetActiveChildren(percentBoxsTs.gameObject, false);
        var j = 0;
        GameActivity one = null;
        var maxPercent = 0;
        // The largest percent maps to pos_100; every other milestone is placed relative to it.
        avtPercents.ForEach(ap => maxPercent = (maxPercent >= ap.percent) ? maxPercent : ap.percent);
        foreach (var percentTask in avtPercents)
        {
            if (j >= percentBoxsTs.childCount) break;
            var boxTs = percentBoxsTs.GetChild(j);
            var posTs = boxTs.Find("pos");
            // A box without "pos" exits the whole method, so the slider value at the end is not
            // updated either.
            if (posTs == null) return;
            Util.SetActiveSafe(boxTs, true);
            var awards = percentTask.award.getRewards();
            one = GameActivityFactory.Instance.GetGameActivity(percentTask.gameActivityId);
            if (one == null) break;
            var getStutus = percentTask.status;
            updatePercentBox(boxTs.Find("box"), getStutus);
            Util.Text(boxTs.Find("percent"), percentTask.percent);
            // Box x equals pos_0 plus the width times percent over the max; with width 400 and
            // percents 30, 60 and 100, boxes land 120, 240 and 400 from pos_0.
            boxTs.position = new Vector3(pos0Ts.position.x + offsetX * percentTask.percent / maxPercent, boxTs.position.y, boxTs.position.z);

            // Assigning onPress and onClick, rather than adding to them, replaces any handler set
            // by an earlier redraw of the same box.
            UIEventListener.Get(boxTs.gameObject).onPress = (go, state) =>
            {
                if (getStutus != ACTIVITY_TASK_STATUS.ALREDYGET) updateItemTip(itemTipTs, posTs, state, awards);
            };

            UIEventListener.Get(boxTs.gameObject).onClick = go =>
            {
                // Only a box in the NOTREACH state can be opened; other states ignore the click.
                if (getStutus != ACTIVITY_TASK_STATUS.NOTREACH) return;
                // The box is first shown as opening (CANGET with the extra flag), and the reward
                // popup is built in its callback.
                updatePercentBox(boxTs.Find("box"), ACTIVITY_TASK_STATUS.CANGET, true, gVoid =>
                {
                    var pop = this.transform.parent.parent.Find("Popup_ItemBox");
                    if (pop == null) return;
                    pop.gameObject.SetActive(true);
                    Util.OnClick(pop.Find("blackbg"), g => pop.gameObject.SetActive(false));
                    Util.OnClick(pop.Find("box/btn"), g =>
                    {
                        // After a successful claim the popup closes and the box is redrawn as
                        // claimed; the captured getStutus keeps its old value until the bar is
                        // redrawn.
                        GetAward(one.typeInt, one.id, percentTask.mainKey, percentTask.paramKey,
                            obj =>
                            {
                                Debug.Log("收取奖励");
                                pop.gameObject.SetActive(false);
                                updatePercentBox(boxTs.Find("box"), ACTIVITY_TASK_STATUS.ALREDYGET);
                            });
                    });
                    var percentGrid = Util.GetComponetSafe<UIGrid>(pop.Find("box/grid"));
                    if (percentGrid == null) return;
                    // Popup reward slots beyond the number of awards are hidden, and awards beyond
                    // the slot count are not shown.
                    for (var i = 0; i < percentGrid.transform.childCount; i++)
                    {
                        var awardTs = percentGrid.transform.GetChild(i);
                        if (i < awards.Count)
                        {
                            Util.updateAwardBox(awardTs, awards[i], "");
                            Util.SetActiveSafe(awardTs, true);
                        }
                        else
                        {
                            Util.SetActiveSafe(awardTs, false);
                        }
                    }
                    percentGrid.repositionNow = true;
                });

            };
            j++;
        }

        // one holds the last activity looked up, so a null lookup that ended the loop skips this;
        // the fill uses the first milestone's doneSum, so 45 with a max of 100 gives 0.45.
        if (one != null) progressBarTs.GetComponent<UISlider>().value = avtPercents[0].doneSum / (float)maxPercent;
    }

    /// <summary>
    /// 多日任务领取界面
    /// </summary>
    /// <param name="popTs"></param>
    /// <param name="daysTasks"></param>
    void updateDaysTasksPop(Transform popTs, List<AvtDayConditions> daysTasks)
    {
        var panel = popTs;
        if (panel == null || daysTasks == null || daysTasks.Count <= 0) return;
        panel.gameObject.SetActive(true);
        // The activity is looked up from the first day only and is assumed to be a DaysTasks
        // shared by every day.
        var one = (DaysTasks)GameActivityFactory.Instance.GetGameActivity(daysTasks[0].gameActivityId);
        var grid = panel.Find("Scroll View/Grid");
        NGUITools.SetActiveChildren(grid.gameObject, false);
        var barTpl = grid.Find("bar");
        var childCount = grid.childCount;
        // Same template cloning as the task rows: the "bar" template counts as one of the
        // children.
        if (childCount < daysTasks.Count)
        {
            for (var i = 0; i < daysTasks.Count - childCount; i++)
            {
                NGUITools.AddChild(grid.gameObject, barTpl.gameObject);
            }
        }

        var j = 0;
        foreach (var task in daysTasks)
        {
            if (j >= grid.childCount) break;
            var item = grid.GetChild(j);
            var diffTask = task;
            Util.SetActiveSafe(item, true);
            // mainKey is the day number shown in the label and is compared with todayIndex below
            // to mark the current day.
            Util.Text(item.Find("day"), StrUtil.GetText(StrDictionary.str_10562, task.mainKey));
            Util.OnClick(item, go =>
            {
                panel.gameObject.SetActive(false);
                // Opening a day hides this popup; Popup_2 shows only that day's non-milestone
                // conditions, matching what the main rows leave out.
                updateOneDayTasksPop(panel.parent.Find("Popup_2"), diffTask.conditions.FindAll(c => c.type != 21));
            });
            Util.SetActiveSafe(item.Find("completed_tx"), task.status == ACTIVITY_TASK_STATUS.ALREDYGET);
            Util.SetActiveSafe(item.Find("today_tx"), one.todayIndex == task.mainKey);
            j++;
        }
        grid.GetComponent<UIGrid>().Reposition();

        Util.OnClick(panel.Find("black"), go => panel.gameObject.SetActive(false));

        var bottom = panel.Find("bottom");
        if (bottom == null) return;
        Util.Text(bottom.Find("Label_1"), StrUtil.GetText(StrDictionary.str_10563, one.daysNeed));
        var avtAwards = one.totalAward.getRewards();
        // At most five total-reward slots named "item (0)" to "item (4)" are filled, and the loop
        // stops at the first missing slot.
        for (var i = 0; i < 5; i++)
        {
            var awardTs = bottom.Find("grid/item (" + i + ")");
            if (awardTs == null) break;
            if (i < avtAwards.Count)
            {
                awardTs.gameObject.SetActive(true);
                Util.updateAwardBox(awardTs, avtAwards[i], "", false);
            }
            else
            {
                awardTs.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 一天tasks的popup
    /// </summary>
    /// <param name="popTs"></param>
    /// <param name="tasks"></param>

    void updateOneDayTasksPop(Transform popTs, List<AvtCondition> tasks)
    {
        var panel = popTs;
        if (panel == null) return;
        panel.gameObject.SetActive(true);
        var grid = panel.Find("Scroll View/Grid");
        NGUITools.SetActiveChildren(grid.gameObject, false);
        var barTpl = grid.Find("bar");
        var childCount = grid.childCount;
        // Rows are reused and cloned the same way as in the day list, with the template counting
        // as an existing child.
        if (childCount < tasks.Count)
        {
            for (var i = 0; i < tasks.Count - childCount; i++)
            {
                NGUITools.AddChild(grid.gameObject, barTpl.gameObject);
            }
        }

        var j = 0;
        foreach (var task in tasks)
        {
            if (j >= grid.childCount) break;
            var item = grid.GetChild(j);
            Util.SetActiveSafe(item, true);
            Util.Text(item.Find("name"), task.description);
            Util.SetActiveSafe(item.Find("completed_tx"), task.status == ACTIVITY_TASK_STATUS.ALREDYGET);
            var doSum = task.doneSum;
            // As in the main rows, progress is capped at the requirement before display.
            doSum = (task.need >= doSum) ? doSum : task.need;
            Util.Text(item.Find("num"), doSum + "/" + task.need);
            j++;
        }
        grid.GetComponent<UIGrid>().Reposition();

        // Closing this popup returns to the day list by showing Popup_1 again.
        Util.OnClick(panel.Find("black"), go =>
        {
            Util.SetActiveSafe(panel.parent.Find("Popup_1"), true);
            panel.gameObject.SetActive(false);
        });
    }
}
