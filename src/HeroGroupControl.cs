/*
 * Drives one team slot of the battle HUD: the current hero's portrait and HP/SP bars in Panel0,
 * two bonded-card portraits in Panel1 and Panel2, and a button. Assigning hero records it in
 * BattleSceneController.heroSnapshoots, subscribes to HP and SP events and redraws every panel
 * through reloadData. FixedUpdate fills the button and portraits as the two cooldowns run out.
 * switchHero and pullbackHero send requests to BattleSceneController. The matching callbacks
 * restart the cooldowns, and switchHeroCallBack also swaps in the new hero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandDataObjects;
using DG.Tweening;
using UnityEngine;

public class HeroGroupControl : MonoBehaviour
{
    public HeroController _hero;
    public bool isSelf;
    int herosCount;


    /// <summary>
    /// Click gate for pullbackHero: a value of 0 blocks it, and a tween brings it back to 1 (3 s
    /// after OnEnable, 2 s after each use).
    /// </summary>
    private float pullbacking;
    /// <summary>
    /// Starts equal to switchCD, so the first FixedUpdate passes the cooldown check once and calls
    /// reloadData.
    /// </summary>
    private float switchCdProcess = 5f;
    /// <summary>
    /// Click gate for switchHero: set to 0 on use and tweened back to 1 over 0.5 s, which blocks
    /// repeated clicks.
    /// </summary>
    private float switching = 1f;

    private float switchCD = 5;
    private float pullBackCD = 5;


    private float pullBackCdProcess = 5f;   // 拉回CD进度（pullback不是拉回，是上场）
    /// <summary>
    /// Built fresh on every read as [current typeId, bondedCardIds[0], bondedCardIds[1]]. Example:
    /// typeId 10 and bonded [20, 30] with card 20 not owned gives [10, 30, 20], so an owned bonded
    /// card always sits in slot 1.
    /// </summary>
    public List<int> ids
    {
        get
        {
            List<int> ids = new List<int>();
            ids.Add(_hero.card.typeId);
            ids.Add(_hero.card.bondedCardIds[0]);
            ids.Add(_hero.card.bondedCardIds[1]);

            // 玩家没有container里的卡，就把nextid和container交换位置
            if (hero.card.playerCards.Find(c => c.card_key == ids[1] + string.Empty) == null)
            {
                var tmp = ids[1];
                ids[1] = ids[2];
                ids[2] = tmp;
            }
            return ids;
        }
    }

    public HeroController hero
    {
        get { return _hero; }
        set
        {
            // Snapshots are keyed by heroid; an existing entry is repointed to the new controller
            // rather than replaced.
            int id = value.card.hero.heroid;
            var dic = BattleSceneController.Instance.heroSnapshoots;
            if (dic.ContainsKey(id))
            {
                dic[id].hero = value;
            }
            else
            {
                dic.Add(id, new HeroSnapshoot(value));
            }


            // Unregistering first stops the handlers from being added twice when hero is set more
            // than once.
            EventMgr.Ins.UnRegistEvent(EvtType.Battle_HpUpdate, OnHp);
            EventMgr.Ins.UnRegistEvent(EvtType.Battle_SpUpdate, OnSp);
            EventMgr.Ins.RegistEvent(EvtType.Battle_HpUpdate, OnHp);
            EventMgr.Ins.RegistEvent(EvtType.Battle_SpUpdate, OnSp);

            // Must come before reloadData, which reads hero and ids.
            _hero = value;
            reloadData();
        }
    }

    UISprite btnSprite
    {
        get
        {
            // Looked up by child name on every access; null when the prefab has no "btn" child.
            if (transform.Find("btn") == null)
                return null;
            return transform.Find("btn").GetComponent<UISprite>();
        }
    }


    void OnEnable()
    {
        DOTween.To(() => pullbacking, x => pullbacking = x, 1f, 3F);
        // The handlers dereference hero, so they are only registered once a hero has been
        // assigned.
        if (_hero != null)
        {
            EventMgr.Ins.UnRegistEvent(EvtType.Battle_HpUpdate, OnHp);
            EventMgr.Ins.UnRegistEvent(EvtType.Battle_SpUpdate, OnSp);
            EventMgr.Ins.RegistEvent(EvtType.Battle_HpUpdate, OnHp);
            EventMgr.Ins.RegistEvent(EvtType.Battle_SpUpdate, OnSp);
        }
    }

    void OnDisable()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_HpUpdate, OnHp);
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_SpUpdate, OnSp);

    }

    void FixedUpdate()
    {

        if (isSelf)
        {
            // Only the local player's slot shows the pullback cooldown on its button. The button's
            // UIButton becomes usable once the progress reaches pullBackCD.
            if (pullBackCdProcess <= pullBackCD)
            {
                pullBackCdProcess += Time.deltaTime;
                if (btnSprite != null && btnSprite.type == UIBasicSprite.Type.Filled)
                {
                    btnSprite.fillAmount = pullBackCdProcess / pullBackCD;
                    transform.Find("btn").GetComponent<UIButton>().enabled = pullBackCdProcess >= pullBackCD;
                }
            }
        }

        // Over 5 s the bonded portraits fill from 0 to 1 while their buttons stay disabled. On the
        // frame the progress crosses switchCD, reloadData runs once, and the check then stops
        // passing until switchHeroCallBack resets the progress.
        if (switchCdProcess <= switchCD)
        {
            switchCdProcess += Time.deltaTime;
            // Starts at 1 because Panel0 is the active hero. Because of the swap in ids, panels 1
            // to herosCount-1 are the owned bonded slots as long as the current card is owned.
            for (int i = 1; i < herosCount; i++)
            {
                var t = transform.Find("Panel" + i);
                var gs = t.transform.Find("FaceFrame/face").GetComponent<UITexture>();
                if (gs.type == UIBasicSprite.Type.Filled)
                {
                    gs.fillAmount = switchCdProcess / switchCD;
                    t.transform.Find("FaceFrame").GetComponent<UIButton>().isEnabled = switchCdProcess >= switchCD;
                }
            }
            if (switchCdProcess >= switchCD)
            {
                reloadData();
            }
        }

    }

    void reloadData()
    {
        //一个队伍最多支持3个英雄
        herosCount = 0;
        for (int i = 0; i < 3; i++)
        {
            var tf = transform.Find("Panel" + i + "/FaceFrame");
            var card = hero.card.playerCards.Find(c => c.card_key == ids[i] + string.Empty);
            herosCount += card == null ? 0 : 1;
            // Owned cards use their own key and skin. Unowned ones fall back to the raw id with
            // skin 0. switchHero later reads the resulting texture name back as a card key.
            var tempPath = Util.GetSkinPathWithId(int.Parse(card != null ? card.card_key : ids[i].ToString()), card != null ? card.skin_id : 0, SkinType.Head);
            Util.DoTexture(tf.Find("face"), tempPath, false, false);
            if (tf.Find("face/face_g"))
                Util.DoSkin(tf.Find("face/face_g"), ids[i], SkinType.Head,false,false);
            // Unowned slots are grayscaled, locked and not clickable.
            tf.Find("face").GetComponent<UITexture>().material = card != null ? ResLoader.Load("battle/material/UIHeadBattle") as Material : ResLoader.Load("battle/material/Grayscale") as Material;
            if (tf.gameObject.GetComponent<UIButton>())
                tf.gameObject.GetComponent<UIButton>().enabled = card != null;

            if (tf.Find("lock") != null)
                tf.Find("lock").gameObject.SetActive(card == null);
            if (tf.Find("type") != null)
                tf.Find("type").GetComponent<UISprite>().spriteName = "F" + DataLoader.Instance.getCard(ids[i]).classId;



            var snapShoots = BattleSceneController.Instance.heroSnapshoots;
            //更新HP和SP状态。
            if (card != null && snapShoots != null && snapShoots.ContainsKey(card.heroid))
            {
                var hpbar = tf.Find("HPBar");
                if (hpbar != null)
                {
                    // HP ratio from the snapshot. Example: hp 300 of 1000 gives 0.3, which is at
                    // most 0.33, so the bar turns red and Danger shows. At exactly 0 the bar stays
                    // green with no Danger, and the dead flag grays the face.
                    float hpV = snapShoots[card.heroid].hp / snapShoots[card.heroid].totalHp;
                    hpbar.GetComponent<UISlider>().value = hpV;
                    bool isDanger = 0 < hpV && hpV <= 0.33f;
                    var count = "bar_avt_blood_green";
                    if (isDanger)
                        count = "bar_avt_blood_red";
                    tf.Find("face").GetComponent<UITexture>().material = snapShoots[card.heroid].dead ? ResLoader.Load("battle/material/Grayscale") as Material : ResLoader.Load("battle/material/UIHeadBattle") as Material;
                    if (hpbar.Find("Foreground") != null && hpbar.Find("Danger") != null)
                    {
                        hpbar.Find("Foreground").GetComponent<UISprite>().spriteName = count;
                        hpbar.Find("Danger").gameObject.SetActive(isDanger);
                    }
                }
                var spbar = transform.Find("Panel" + i + "/FaceFrame/SPBar");
                if (spbar != null)
                {
                    var sprite = spbar.GetComponent<UISprite>();
                    var target = snapShoots[card.heroid].sp;
                    // The tween runs only when the value changed, taking 0.4 s to reach the
                    // snapshot's sp.
                    if (sprite.fillAmount != target)
                        DOTween.To(() => sprite.fillAmount, x => sprite.fillAmount = x, target, 0.4f);
                }
            }
        }
        // Applied after the loop, so the button follows the current hero's dead flag whatever the
        // panels showed.
        if (transform.Find("btn"))
            transform.Find("btn").GetComponent<UIButton>().isEnabled = !hero.dead;
    }

    void OnHp(params object[] param)
    {

        // Expects param[0] to be the HeroController and param[1] its HP ratio as a float. Events
        // for other card types or non-local heroes are ignored.
        HeroController ctrl = param[0] as HeroController;

        if (ctrl.card.typeId != hero.card.typeId) return;

        if (!ctrl.isSelf)
            return;
        var hpbar = transform.Find("Panel0/FaceFrame/HPBar");
        var hp = hpbar.GetComponent<UISlider>();
        if (hp.value != ((float)param[1]))
            DOTween.To(() => hp.value, x => hp.value = x, ((float)param[1]), 0.4f);
        // Unlike reloadData, a ratio of 0 counts as danger here, but Danger is hidden while the
        // hero is dead.
        bool isDanger = (float)param[1] <= 0.33f;
        var count = "bar_avt_blood_green";
        if (isDanger)
            count = "bar_avt_blood_red";
        if (hpbar.Find("Foreground") != null && hpbar.Find("Danger") != null)
        {
            hpbar.Find("Foreground").GetComponent<UISprite>().spriteName = count;
            hpbar.Find("Danger").gameObject.SetActive(isDanger && !hero.dead);
        }

        transform.Find("Panel0/FaceFrame/face").GetComponent<UITexture>().material = hero.dead ? ResLoader.Load("battle/material/Grayscale") as Material : ResLoader.Load("battle/material/UIHeadBattle") as Material;
        if (transform.Find("btn"))
            transform.Find("btn").GetComponent<UIButton>().isEnabled = !hero.dead;
    }

    void OnSp(params object[] param)
    {

        HeroController ctrl = param[0] as HeroController;

        if (ctrl.card.typeId != hero.card.typeId) return;

        if (!ctrl.isSelf)
            return;
        var spbar = transform.Find("Panel0/FaceFrame/SPBar");
        // param[1] is the SP fill ratio, and 1 or more means full. Prefabs without an SPBar show
        // the SPTip object instead of the glow effect.
        bool isFull = (float)param[1] >= 1f;
        if (spbar != null)
        {
            var sp = spbar.GetComponent<UISprite>();
            if (sp.fillAmount != ((float)param[1]))
                DOTween.To(() => sp.fillAmount, x => sp.fillAmount = x, ((float)param[1]), 0.4f);
            transform.Find("Panel0/FaceFrame/Effect").gameObject.SetActive(isFull && !hero.dead);
        }
        else
        {
            spbar = transform.Find("Panel0/FaceFrame/SPTip");
            spbar.gameObject.SetActive(isFull && !hero.dead);
        }
    }

    /// <summary>
    /// 放技能
    /// </summary>
    public void CastSkill()
    {
        BattleSceneController.Instance.castSkill(hero, true, 0);
    }

    /// <summary>
    /// 切换英雄
    /// </summary>
    /// <param name="go"></param>
    public void switchHero(GameObject go)
    {
        if (switching < 0.99f) return;
        // The portrait's texture name holds either a card key or a skin resource id, depending on
        // what reloadData loaded.
        string cardId = go.transform.Find("FaceFrame/face").GetComponent<UITexture>().mainTexture.name;


        var snapShoots = BattleSceneController.Instance.heroSnapshoots;
        var card = hero.card.playerCards.Find(h => h.card_key == cardId);
        if (card == null)
        {
            // When the name is a skin resource id, the matching Data.Skin entry gives the card id
            // to look up instead.
            int resourceId = int.Parse(cardId);
            cardId = Data.Skin.items.ToList().Find(i => i.Value.resource_id == resourceId).Value.card_id + string.Empty;
            card = hero.card.playerCards.Find(h => h.card_key == cardId);
        }

        int id = card.heroid;
        // A hero whose snapshot is dead cannot be switched in.
        if (snapShoots.ContainsKey(id) && snapShoots[id].dead)
            return;
        switching = 0;
        // Index 0 picks bondedCardIds[0]; any other card goes to slot 1.
        int index = hero.card.bondedCardIds[0] + string.Empty == cardId ? 0 : 1;
        BattleSceneController.Instance.switchHero(hero, index, true);
        DOTween.To(() => switching, x => switching = x, 1f, 0.5f);
    }

    public void switchHeroCallBack(HeroController ctl)
    {
        hero = ctl;
        // Restarting the cooldown makes FixedUpdate refill the bonded portraits and redraw them
        // when it ends.
        switchCdProcess = 0f;
    }
    public void pullbackHero()
    {
        // Blocked while the gate tween is below 1 or the current hero is dead.
        if (pullbacking < 0.999F) return;
        if (hero.dead) return;
        Debug.Log("pullback hero");
        BattleSceneController.Instance.pullback(hero, true);
        pullbacking = 0F;
        DOTween.To(() => pullbacking, x => pullbacking = x, 1F, 2F);
    }
    public void pullbackHeroCallBack()
    {
        // Restarts the button's fill in FixedUpdate; this is only visible on the isSelf slot.
        pullBackCdProcess = 0f;
    }


}
