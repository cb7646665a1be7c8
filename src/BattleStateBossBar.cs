/*
 * Subscribes to Battle_BossStateBarUpdate for its lifetime and sets the fill of the uGUI Image on
 * its child "bar" directly from the event, with no tween.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleStateBossBar : MonoBehaviour
{
    public BattleStateBossBar()
    {
    }

    private void Awake()
    {
        EventMgr.Ins.RegistEvent(EvtType.Battle_BossStateBarUpdate, new Action<object[]>(barUpdate));
    }

    private void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_BossStateBarUpdate, new Action<object[]>(barUpdate));
    }

    private void barUpdate(params object[] param)
    {
        // The first argument must be a boxed float. It is used as the fill amount as is.
        float num = (float)param[0];
        transform.Find("bar").GetComponent<Image>().fillAmount = num;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
