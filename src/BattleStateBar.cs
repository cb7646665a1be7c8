/*
 * Drives the battle status bar. Awake looks up the scene object named "Wave" and subscribes
 * barUpdate to Battle_StateBarUpdate, and OnDestroy removes that subscription. Each event carries
 * both sides' current and max values; barUpdate tweens the two sprite fills toward the new ratios
 * and writes the raw numbers as "current/max". waveUpdate writes the wave counter into the label
 * on the Wave object.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleStateBar : MonoBehaviour
{
    public UISprite self;

    public UISprite enemy;

    public UILabel leftNum;

    public UILabel rightNum;

    public UILabel leftName;

    public UILabel rightName;

    public Transform Wave;

    public void updateData(List<HeroController> leftTeam, List<HeroController> rightTeam)
    {
    }

    private void Start()
    {
    }

    private void Awake()
    {
        this.Wave = GameObject.Find("Wave").transform;
        EventMgr.Ins.RegistEvent(EvtType.Battle_StateBarUpdate, new Action<object[]>(this.barUpdate));
    }

    private void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_StateBarUpdate, new Action<object[]>(this.barUpdate));
    }

    public void waveUpdate(int current, int total, bool hasBoss = false)
    {
        if (this.Wave != null)
        {
           // The counter is blanked on boss waves and on single-wave battles (1 of 1). For
           // example, current 2 and total 3 show the localized prefix followed by "2/3".
           this.Wave.GetComponent<UILabel>().text = ((!hasBoss) && ((current != 1) || (total != 1))) ? (StrUtil.GetText("str_10007") + current + "/" + total) : string.Empty;
        }
    }

    private void barUpdate(params object[] param)
    {
        // Expected order is left current, left max, right current, right max. Each must be a boxed
        // float, since unboxing any other type throws.
        float num = (float)param[0];
        float num2 = (float)param[1];
        float num3 = (float)param[2];
        float num4 = (float)param[3];
        // The fill is current over max, so 30 of 120 gives 0.25.
        float num5 = num / num2;
        float num6 = num3 / num4;
        // A tween starts only when the fill differs from the target. Each tween runs for 0.4
        // seconds from the fill's current value.
        if (this.self.fillAmount != num5)
        {
            DOTween.To(() => this.self.fillAmount, delegate(float x)
            {
                this.self.fillAmount = x;
            }, num5, 0.4f);
        }
        if (this.enemy.fillAmount != num6)
        {
            DOTween.To(() => this.enemy.fillAmount, delegate(float x)
            {
                this.enemy.fillAmount = x;
            }, num6, 0.4f);
        }
        // The cast truncates, so 45.7 of 120 shows as "45/120".
        this.leftNum.text = (int)num + "/" + (int)num2;
        this.rightNum.text = (int)num3 + "/" + (int)num4;
    }

    private void Update()
    {
    }
}
