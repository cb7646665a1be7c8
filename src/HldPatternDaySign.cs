/*
 * Shows a daily sign-in activity as a grid of reward cells inside ScrollView_Sign. Show sets the
 * banner and fills the grid; Reposition resets the scroll view. The grid is grown by cloning a
 * template cell until there is one cell per task. Each cell in turn then gets a task's first
 * reward, a claimed stamp, a ready label, and a click that claims only if the task was claimable
 * when the grid was filled.
 */
using CommandDataObjects;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 活动面板 - 每日签到
/// </summary>
public class HldPatternDaySign : HldPattern
{
    void Start()
    {

    }

    void Update()
    {

    }

    public override void Show(GameActivity gameActivity, bool rePos = false)
    {
        updateBanner(gameActivity.bannerPath, gameActivity.bannerUrl);
        updateScrollviewSign(gameActivity);

        if (rePos)
            Reposition();
    }

    public override void Reposition()
    {
        UIScrollView scrollView = Util.GetComponetSafe<UIScrollView>(Util.FindSafe(transform, "ScrollView_Sign"));
        if (scrollView != null)
            scrollView.ResetPosition();
    }

    #region 累计签到
    private void updateScrollviewSign(GameActivity one, bool repos = false)
    {
        Transform panel = this.transform;
        Transform scrollView = Util.FindSafe(panel, "ScrollView_Sign");
        Transform grid = Util.FindSafe(scrollView, "Grid");

        if (scrollView == null)
            return;

        //隐藏
        NGUITools.SetActiveChildren(grid.gameObject, false);

        //补充窗口
        List<AvtCondition> tasks = one.tasks;
        // item (0) is the template; with 3 cells and 7 tasks, 4 clones are added and the grid is
        // told to reposition.
        Transform mode = grid.Find("item (0)");
        int difItemNum = grid.childCount;
        if (difItemNum < tasks.Count)
        {
            for (int ii = 0; ii < tasks.Count - difItemNum; ii++)
            {
                GameObject newItem = NGUITools.AddChild(grid.gameObject, mode.gameObject);
                if (newItem != null)
                    newItem.transform.localScale = mode.localScale;
            }
            grid.GetComponent<UIGrid>().repositionNow = true;
        }

        //数据赋值
        int jj = 0;
        foreach (var task in tasks)
        {
            // Stops once the tasks outnumber the cells.
            if (jj >= grid.childCount)
                break;

            Transform itemTs = grid.GetChild(jj);
            List<List<int>> awards = task.award.getRewards();

            // A skipped task does not advance jj, so the next task fills the same cell.
            if (itemTs == null || awards.Count < 1)
                continue;

            Util.SetActiveSafe(itemTs, true);
            var getStutus = task.status;
            Util.SetActiveSafe(itemTs.Find("lingqu"), getStutus == ACTIVITY_TASK_STATUS.ALREDYGET);
            Util.SetActiveSafe(itemTs.Find("Label_2"), getStutus == ACTIVITY_TASK_STATUS.CANGET);
            Util.updateAwardBox(itemTs, awards[0], string.Empty, getStutus != ACTIVITY_TASK_STATUS.CANGET);
            Util.OnClick(itemTs, delegate (GameObject go)
            {
                Debug.Log(one.type + " " + one.id + " " + task.mainKey + "+" + task.paramKey);
                // Status is the value captured when the grid was filled, not re-read on click.
                if (getStutus != ACTIVITY_TASK_STATUS.CANGET)
                    return;
                GetAward(one.typeInt, one.id, task.mainKey, task.paramKey,
                obj =>
                {
                    StampLayer.Set(itemTs.Find("lingqu"));
                    Debug.Log("收取奖励");
                }, null, itemTs);
            });
            jj++;
        }

        // The scroll reset goes through late, so it runs after the grid update instead of at once.
        if (repos)
        {
            StartCoroutine(late(() =>
            {
                panel.Find("ScrollView_Sign").GetComponetSafe<UIScrollView>().ResetPosition();
            }));
        }
    }
    #endregion
}
