/*
 * Shows a helper hero's portrait, class icon and SP fill in a side panel, with a button that casts
 * the battle's leftHelper skill. SetController binds the panel to a hero and subscribes to SP and
 * HP events. The handlers react only to that hero's local events: they play a sound when SP first
 * fills and gray out and slide the panel away on death.
 */
using DG.Tweening;
using UnityEngine;

public class HeroSupportControlPanel : MonoBehaviour
{
    public GameObject imgSp;
    public GameObject imgIcon;
    public GameObject imgType;
    public GameObject btn;

    HeroController hero;
    bool isfull;
    void Start()
    {
        // Casts for BattleSceneController.leftHelper, not the bound hero, and does nothing if that
        // helper is missing or dead.
        Util.OnClick(btn, go =>
        {
            var leftHelper = BattleSceneController.Instance.leftHelper;
            if (leftHelper != null && !leftHelper.dead)
            {
                BattleSceneController.Instance.castSkill(leftHelper, true, 0);
            }
        }, false);
        btn.gameObject.AddComponent<Guider>();
    }
    public void SetController(HeroController ctrl)
    {
        hero = ctrl;
        // The button's name carries the card type id.
        btn.name = "Btn" + ctrl.card.typeId;
        string path = Util.GetSkinPathWithId(ctrl.card.typeId, ctrl.card.hero.skin_id, SkinType.Head);
        Util.DoTexture(imgIcon.transform, path, false, false);
        imgType.GetComponent<UISprite>().spriteName = "F" + ctrl.card.classId;
        imgIcon.GetComponent<UITexture>().material = ResLoader.Load("battle/material/UIHeadBattle") as Material;
        // Unregister before register so calling SetController again does not add the handlers
        // twice.
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_SpUpdate, OnSp);
        EventMgr.Ins.RegistEvent(EvtType.Battle_SpUpdate, OnSp);
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_HpUpdate, OnHp);
        EventMgr.Ins.RegistEvent(EvtType.Battle_HpUpdate, OnHp);
    }
    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_SpUpdate, OnSp);
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_HpUpdate, OnHp);
    }
    void OnSp(params object[] param)
    {
        HeroController ctrl = param[0] as HeroController;
        // Uses Unity's null check, so events arriving before SetController, or after the hero
        // object is destroyed, are ignored.
        if (!hero)
            return;
        
        
        if (ctrl.id != hero.id) return;
        
        if (!ctrl.isSelf)
            return;
        var sp = imgSp.GetComponent<UISprite>();
        if (sp.fillAmount != ((float)param[1]))
            DOTween.To(() => sp.fillAmount, x => sp.fillAmount = x, ((float)param[1]), 0.4f);
        // isfull latches the full state, so "sp_full" plays once each time SP rises to 1 and can
        // play again only after it drops below 1.
        if (!isfull && (float)param[1] >= 1f)
        {
            isfull = true;
            EventAudioListener.Instance.PlayOneShot("sp_full");
        }
        if (isfull && (float)param[1] < 1f)
        {
            isfull = false;
        }
        Util.SetActiveSafe(Util.FindSafe(transform,"Effect"), (float)param[1] >= 1f && !ctrl.dead);
    }

    void OnHp(params object[] param)
    {
        HeroController ctrl = param[0] as HeroController;
        if (!hero)
            return;
        
        
        if (ctrl.id != hero.id) return;
        
        if (!ctrl.isSelf)
            return;
        
        if(ctrl.dead)
        {
            var tex = imgIcon.GetComponent<UITexture>();
            tex.material = ResLoader.Load("battle/material/Grayscale") as Material;
            // Needs a TweenPosition on this object, which moves the panel when its hero dies.
            gameObject.GetComponent<TweenPosition>().PlayForward();
        }
    }
}
