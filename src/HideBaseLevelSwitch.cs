/*
 * Keeps its GameObject shown only while the player's level is at least level, and re-enables the
 * parent UIGrid when visibility changes.
 */
using UnityEngine;

public class HideBaseLevelSwitch : MonoBehaviour
{
    public int level = 1;

    private void DoHide()
    {
        bool active = PlayerData.Instance.level >= level;
        // Acts only when the state changes. An inactive object gets no Update, so showing it again
        // depends on the Player_Levelup event.
        if (gameObject.activeInHierarchy != active)
        {
            gameObject.SetActive(active);
            var gd = transform.parent.GetComponent<UIGrid>();
            if (gd != null)
            {
                gd.enabled = true;
            }
        }
    }

    void Onlevelup(params object[] args)
    {
        DoHide();
    }

    void Start()
    {
        //events
        EventMgr.Ins.RegistEvent(EvtType.Player_Levelup, Onlevelup);
    }

    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Player_Levelup, Onlevelup);
    }

    void Update()
    {
        DoHide();
    }
}
