/*
 * Shows a newbie sprint activity. Show sets the banner and text, then binds each activity task to
 * a numbered slot under Button_Time. Each slot shows its first reward, a claimed stamp, and one of
 * two buttons by task status: a direct claim button or a replacement claim button that asks for
 * confirmation first. Both buttons call GetAward and stamp the slot on success.
 */
using CommandDataObjects;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 活动面板 - 新手冲刺
/// </summary>
public class HldPatternDayAP : HldPattern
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
        updateText(transform.Find("Panel/Table"), gameActivity.GetTimeContent(), StrUtil.GetText(gameActivity.content));
        updateButton_Time(gameActivity);

        if (rePos)
            Reposition();
    }

    public override void Reposition()
    {

    }

    #region
    private void updateButton_Time(GameActivity one, bool repos = false)
    {
        // Direct cast, needed for getTask and replacementCount; any other activity class throws
        // here.
        NewbieAp realOne = (NewbieAp)one;
        Transform panel = this.transform;

        if (panel == null)
            return;

        List<AvtCondition> tasks = one.tasks;
        for (int ii = 0; ii < tasks.Count; ii++)
        {
            // Slots are numbered from 1, so task index 0 maps to Button_Time/1 and getTask(1); a
            // missing slot or a task with no reward is skipped.
            Transform itemTs = panel.Find("Button_Time/" + (ii + 1));
            AvtCondition task = (AvtCondition)realOne.getTask(ii + 1);
            List<List<int>> awards = task.award.getRewards();

            if (itemTs == null || awards.Count < 1)
                continue;

            Util.updateAwardBox(itemTs.Find("item"), awards[0], string.Empty, true);
            var getStutus = task.status;
            Util.SetActiveSafe(itemTs.Find("item/lingqu"), getStutus == ACTIVITY_TASK_STATUS.ALREDYGET);
            //奖励一
            Util.SetActiveSafe(itemTs.Find("btn"), getStutus == ACTIVITY_TASK_STATUS.CANGET);
            Util.OnClick(itemTs.Find("btn"), delegate (GameObject go)
            {
                GetAward(one.typeInt, one.id, task.mainKey, task.paramKey,
                obj =>
                {
                    StampLayer.Set(itemTs.Find("item/lingqu"));
                    Debug.Log("收取奖励");
                });
            });
            //奖励二
            Util.SetActiveSafe(itemTs.Find("btn_2"), getStutus == ACTIVITY_TASK_STATUS.REPLACEMENTGET);
            Util.OnClick(itemTs.Find("btn_2"), delegate (GameObject go)
            {
                // The prompt key is formatted with the next attempt number and an amount with a
                // resource name: count 0 gives 1, 2000, gold; 1 gives 2, 50, diamond; 2 gives 3,
                // 200, diamond. Other counts keep the key as it is.
                string tip = "str_10485";
                int replacementCount = realOne.replacementCount;
                if (replacementCount == 0) tip = StrUtil.GetText(tip, replacementCount + 1, 2000, Util.ResName(ResType.Gold));
                else if (replacementCount == 1) tip = StrUtil.GetText(tip, replacementCount + 1, 50, Util.ResName(ResType.Diamond));
                else if (replacementCount == 2) tip = StrUtil.GetText(tip, replacementCount + 1, 200, Util.ResName(ResType.Diamond));
                // The claim is sent only after the player confirms the alert.
                Util.Alert(tip, true, () =>
                {
                   GetAward(one.typeInt, one.id, task.mainKey, task.paramKey,
                    obj =>
                    {
                        StampLayer.Set(itemTs.Find("item/lingqu"));
                        Debug.Log("收取奖励");
                    });
                });
                
            });
        }
    }
    #endregion

}
