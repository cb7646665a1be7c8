/*
 * Holds the team slots Team_0 to Team_3 and the boss HP bar. Assigning heroes gives the local
 * player's own hero to Team_0 and the other allied heroes to Team_1 onward. The switch and
 * pullback callbacks from the battle are passed on to the matching HeroGroupControl, and state bar
 * events update the boss bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandDataObjects;
using DG.Tweening;
using SocketCommandDataObjects;
using UnityEngine;

public class HeroGroupControlPanel : MonoBehaviour
{

    FightInfoCmd fightInfoCmd;
    FightPlayerInfo playerInfo;
    SkillAnimationController skillAnimationController;
    public UISlider bossHpBar;
    public UISlider bossHpBar_down;
    public UILabel bossHpLabel;
    public UILabel bossName;
    public UITexture bossFace;

    void Awake()
    {
        EventMgr.Ins.RegistEvent(EvtType.Battle_StateBarUpdate, barUpdate);
    }

    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_StateBarUpdate, barUpdate);
    }

    void barUpdate(params object[] param)
    {
        // param[2] and param[3] hold current and total HP. Example: 250.7 of 1000 sets both bars
        // toward 0.2507 and the label to "250/1000".
        float curr = (float)param[2];
        float total = (float)param[3];
        float percent = curr / total;
        if (bossHpBar.value != percent)
        {
            // The front bar jumps at once while the "down" bar trails over 1 s, leaving a strip
            // that shows the damage just taken.
            DOTween.To(() => bossHpBar.value, x => bossHpBar.value = x, percent, 0f);
            DOTween.To(() => bossHpBar_down.value, x => bossHpBar_down.value = x, percent, 1f);
        }
        bossHpLabel.text = (int)curr + "/" + (int)total;
    }
    public List<HeroController> heroes
    {
        set
        {
            for (int i = 0; i < 4; i++)
            {
                transform.Find("Team_" + i).gameObject.SetActive(false);
            }

            // Allied heroes whose heroid appears in PlayerData's cards go to Team_0. If several
            // match, the last one assigned stays.
            var selfList = value.FindAll(h => h.isSelf && PlayerData.Instance.cards.Find(hh => hh.hero.heroid == h.card.hero.heroid) != null);
            foreach (var v in selfList)
            {
                var rootPanel = transform.Find("Team_0");
                if (rootPanel != null)
                {
                    rootPanel.gameObject.GetComponent<HeroGroupControl>().hero = v;
                    rootPanel.gameObject.GetComponent<HeroGroupControl>().isSelf = true;
                    rootPanel.gameObject.SetActive(true);
                }
            }

            // The remaining allied heroes fill Team_1, Team_2 and so on, in list order.
            var otherList = value.FindAll(h => h.isSelf == true);
            int count = 1;
            foreach (var v in otherList)
            {
                if (!selfList.Contains(v))
                {
                    var obj = transform.Find("Team_" + count).gameObject;
                    obj.GetComponent<HeroGroupControl>().hero = v;
                    obj.SetActive(true);
                    count++;
                }
            }


            //Boss
            var boss = value.Find(h => !h.isSelf);
            bossName.text = boss.card.cardName;
            // The label starts at full HP; barUpdate takes over on later events.
            bossHpLabel.text = (int)boss.totalHp + "/" + (int)boss.totalHp;
        }
    }

    public void SwitchHeroCallBack(HeroController ctl)
    {
        // The local player's switch restarts Team_0's cooldown. Other teams are found by ids
        // containing the new card type and only get the new hero, with no cooldown.
        if (PlayerData.Instance.cards.Find(hh => hh.hero.heroid == ctl.card.hero.heroid) != null)
        {
            transform.Find("Team_0").gameObject.GetComponent<HeroGroupControl>().switchHeroCallBack(ctl);
        }
        else
        {
            for (int i = 1; i < 4; i++)
            {
                var obj = transform.Find("Team_" + i).gameObject.GetComponent<HeroGroupControl>();
                if (obj != null && obj.hero != null && obj.ids.Contains(ctl.card.typeId))
                {
                    obj.hero = ctl;
                }
            }
        }
    }

    public void pullbackHeroCallBack(HeroController ctl)
    {
        if (PlayerData.Instance.cards.Find(hh => hh.hero.heroid == ctl.card.hero.heroid) != null)
        {
            transform.Find("Team_0").gameObject.GetComponent<HeroGroupControl>().pullbackHeroCallBack();
        }
    }
}
