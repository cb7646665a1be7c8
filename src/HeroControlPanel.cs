/*
 * Battle HUD panel for one hero. SetController binds a HeroController, sets up the icon and class
 * sprite, and subscribes to the hp and sp update events. Each handler skips events unless they
 * come from the bound hero's id and that hero is isSelf. It then tweens the bar over 0.4 seconds
 * and turns warning, status and ready-effect children on or off. Clicking the button finds the
 * live hero with the same id and casts its skill through BattleSceneController.
 */
using UnityEngine;

public class HeroControlPanel : MonoBehaviour {
    public GameObject imgHp;
    public GameObject imgSp;
    public GameObject imgIcon;
    public GameObject imgType;
    public GameObject btn;

    public Transform Stun;
    public Transform Ice;

    private HeroController hero;
    /// <summary>
    /// Half and Danger are looked up under btn on every access and may be null, so callers check
    /// them first.
    /// </summary>
    private Transform Half { get { return btn.transform.Find("Half"); } }
    private Transform Danger { get { return btn.transform.Find("Danger"); } }

    // Use this for initialization
    void Start()
    {
        // The click finds the current hero in the scene list by id instead of using the stored
        // controller.
        Util.OnClick(btn, delegate (GameObject go)
        {
            if (hero == null)
                return;
            var target = BattleSceneController.Instance.heroes.Find(o => o.isSelf && o.id == hero.id);
            if (target != null)
            {
                BattleSceneController.Instance.castSkill(target, true, 0);
            }
            return;
        }, false);

        btn.gameObject.AddComponent<Guider>();
    }

    public void SetController(HeroController ctrl)
    {
        this.hero = ctrl;
        btn.name = "Btn" + ctrl.card.typeId;
        Util.DoSkin(imgIcon.transform, ctrl.card.typeId, SkinType.Head, false, false);
        imgType.GetComponent<UISprite>().spriteName = "F" + ctrl.card.classId;
        imgIcon.GetComponent<UITexture>().material = ResLoader.Load("battle/material/UIHeadBattle") as Material;

        // Unsubscribing before subscribing keeps a second SetController call from adding the
        // handlers twice.
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_HpUpdate, OnHp);
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_SpUpdate, OnSp);

        EventMgr.Ins.RegistEvent(EvtType.Battle_HpUpdate, OnHp);
        EventMgr.Ins.RegistEvent(EvtType.Battle_SpUpdate, OnSp);
    }
    private void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_HpUpdate, OnHp);
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_SpUpdate, OnSp);
    }
    void OnHp(params object[] param) {
        var target = param[0] as HeroController;
        if (this.hero == null)
            return;

        if (target.id != this.hero.id)
            return;

        if (!target.isSelf)
            return;
        
        var hp = imgHp.GetComponent<UISlider>();
        // param[1] is the hp fraction; the thresholds below compare it against 0.25 and 0.5.
        var nextValue = (float)param[1];
        if (hp.value != (float)param[1])
        {
            DG.Tweening.DOTween.To(() => hp.value, x => hp.value = x, nextValue, 0.4f);
        }

        // For example, 0.4 shows Half, and 0.2 shows Danger unless the hero is dead.
        var isHalf = nextValue > 0.25f && nextValue <= 0.5f;
        var isDanger = nextValue <= 0.25f && ! target.dead;

        if (Half != null)
            Half.gameObject.SetActive(isHalf);
        if (Danger != null)
            Danger.gameObject.SetActive(isDanger);

        // The bar stays green unless the hero is in danger or dead.
        imgHp.GetComponentInChildren<UISprite>().spriteName = !isDanger && !target.dead ? "bar_avt_blood_green" : "bar_avt_blood_red";

        if (target.dead)
        {
            UITexture texture = imgIcon.GetComponent<UITexture>();
            texture.material = ResLoader.Load("battle/material/Grayscale") as Material;
        }

        if (Ice != null) Util.SetActiveSafe(Ice, target.ice);
        if (Stun != null) Util.SetActiveSafe(Stun, target.stun);
    }

    /// <summary>
    /// isfull tracks when sp crosses 1 so that the full sound plays once per fill and not on every
    /// update.
    /// </summary>
    private bool isfull;
    void OnSp(params object[] param) {
        var target = param[0] as HeroController;
        if (this.hero == null)
            return;
        
        if (target.id != this.hero.id)
            return;

        if (!target.isSelf)
            return;
        
        var sp = imgSp.GetComponent<UISprite>();
        if (sp.fillAmount != (float)param[1])
        {
            DG.Tweening.DOTween.To(() => sp.fillAmount, x => sp.fillAmount = x, (float)param[1], 0.4f);
        }

        //满
        if (!isfull && (float)param[1] >= 1)
        {
            isfull = true;
            EventAudioListener.Instance.PlayOneShot("sp_full");
        }

        // The flag is cleared once sp falls below 1, so the next fill plays the sound again.
        if (isfull && (float)param[1] < 1)
            isfull = false;

        // The ready effect shows only while sp is full and the hero is alive.
        if (btn != null)
            btn.transform.Find("Effect").gameObject.SetActive((float)param[1] >= 1 && !target.dead);
    }

    void Update() {
        
    }
}
