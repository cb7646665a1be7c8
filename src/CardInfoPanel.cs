/*
 * Fills a hero card detail view each time a Card_CardChange event is raised with the card as its
 * first argument. The view shows level, an experience bar, ability, class icon, name, ten
 * attribute bars and six equipment slots. Slot presses go to CardDetialController on the parent
 * object. That controller opens equipping when the card has no equipment of the slot's type and
 * opens level-up when it does. The event is registered in Awake and unregistered in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening;

public class CardInfoPanel : MonoBehaviour {

    /// <summary>
    /// Maps each shown attribute to the category passed to HeroCardCultivate.GetLimit, which gives
    /// its bar's maximum. Grid child i shows the i-th key as enumerated.
    /// </summary>
    private Dictionary<HeroAttribute, int> displayConfig = new Dictionary<HeroAttribute, int>
    {
        { HeroAttribute.TotalHp , 3 },
        { HeroAttribute.Attack , 0 },
        { HeroAttribute.PhysicalDefence , 0 },
        { HeroAttribute.SpellDefence , 0 },
        { HeroAttribute.AntiEvade , 1 },
        { HeroAttribute.Evade , 1 },
        { HeroAttribute.Crit , 1 },
        { HeroAttribute.AntiCrit , 1 },
        { HeroAttribute.BackPower, 2 },
        { HeroAttribute.BackDefence , 2 },
    };

    void Awake() {
        EventMgr.Ins.RegistEvent(EvtType.Card_CardChange, OnIndexChanged);
        //装备界面
        for (int eqp = 0; eqp <= 5; eqp++) {
            // Slot 0 stands for equipment type 6 and uses the button "equip/btn0"; slots 1 to 5
            // use their own index as the type.
            int type = (eqp == 0) ? 6 : eqp;
            Transform btn = (eqp != 0) ? transform.Find("equip/eqp" + eqp) : transform.Find("equip/btn0");
            Util.OnClick(btn.gameObject, (go) => OnEqpCellPress(go, type), true);
        }
    }

    public void OnEqpCellPress(GameObject go, int type = 6) {

        // Presses are ignored while a guide is running.
        if (GuideManager.Instance.guideing)
            return;

        if (go == null) {
            go = transform.Find("equip/btn0").gameObject;
        }

        CommandDataObjects.Equip eqp = CardManager.Instance.currentCard.hero.equips.Find((e) => { return e.eqp_type == type; });
        // The slot id is the fourth character of the object name: "eqp3" gives 3 and "btn0" gives
        // 0. Only single-digit slots can be read this way.
        CardManager.Instance.eqpSlotID = int.Parse(go.name.Substring(3, 1));

        if (eqp == null) {
            transform.parent.GetComponent<CardDetialController>().OnEquip();
        } else {
            transform.parent.GetComponent<CardDetialController>().OnEquipLvUp();
        }
    }

    void OnDestroy() {
        EventMgr.Ins.UnRegistEvent(EvtType.Card_CardChange, OnIndexChanged);
    }

    void OnIndexChanged(params object[] param) {
        HeroCard card = param[0] as HeroCard;
        Transform tran = transform;
        // 信息
        tran.Find("strLevel").GetComponent<UILabel>().text = string.Empty + card.level;
        // 经验
        int levelExp = DataLoader.Instance.getCardExp(card.level, card.color, card.typeId);
        int exp = card.exp;
        // The bar fill is current experience over the experience needed for this level. For
        // example, 50 of 200 gives 0.25.
        tran.Find("EXP").Find("Progress").GetComponent<UISlider>().value = (float)exp / (float)levelExp;
        tran.Find("EXP").Find("Number").GetComponent<UILabel>().text = exp + "/" + levelExp;
        // 综合战力
        tran.Find("battlePoint").GetComponent<UILabel>().text = ((int)card.ability) + string.Empty;
        tran.Find("title/icon").GetComponent<UISprite>().spriteName = "F" + card.classId;
        Util.Text(tran.Find("title/name"), card.cardName);
        // 属性
        int i = 0;
        foreach (HeroAttribute attrPair in displayConfig.Keys) {
            Transform grid = tran.Find("info/Grid").GetChild(i);
            UISlider green = grid.Find("Green").GetComponent<UISlider>();
            Util.Text(grid.Find("Number"), (int)card[attrPair]);
            Util.Text(grid.Find("Label"), StringEnum.Name(attrPair));
            // Animates each bar from its current value to the attribute over its limit over 0.2
            // seconds instead of jumping.
            DOTween.To(() => {
                return green.value;
            }, x => {
                green.value = x;
            }, (float)card[attrPair] / HeroCardCultivate.GetLimit(card, displayConfig[attrPair]), 0.2f);
            i = i + 1;
        }
        Util.BackRankTransform(tran.Find("info/BackPower"), card[HeroAttribute.BackPower]);
        Util.BackRankTransform(tran.Find("info/BackDefence"), card[HeroAttribute.BackDefence]);
        // 装备
        for (int eqp = 0; eqp < 6; eqp++) {
            // Uses the same slot-to-type mapping as Awake. Here, though, slot 0 is looked up as
            // "equip/eqp0".
            int type = (eqp == 0) ? 6 : eqp;
            CommandDataObjects.Equip comEqp = card.hero.equips.Find((e) => { return e.eqp_type == type; });
            Equip equp = null;
            if (comEqp != null) {
                equp = new Equip(comEqp, card.baseCard.card_id);
            }
            Transform btn = transform.Find("equip/eqp" + eqp);
            Util.DoTexture(btn.Find("icon"), equp != null ? equp.icon : string.Empty);
            if (eqp != 0) {
                // Empty slots get the color-1 frame and show their placeholder texture.
                btn.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Item(equp != null ? equp.detail.eqp_color : 1);
                btn.Find("Texture").gameObject.SetActive(equp == null);
                Util.Text(btn.Find("Label"), equp != null && equp.level > 0 ? "+" + equp.level : string.Empty);
            } else if (equp != null) {
                // The weapon frame is picked by stage divided by 2 in integer division. For
                // example, stage 5 gives "frame_weapon02".
                Util.DoTexture(btn.Find("box"), "weaponBG/frame_weapon0" + equp.stage / 2);
            }
            if (eqp <= 1) {
                btn = transform.Find("equip/btn0");
                // Adds a Guider to btn0 only when one is missing, so repeated refreshes do not
                // stack components.
                if (btn.GetComponent<Guider>() == null) {
                    btn.gameObject.AddComponent<Guider>();
                }
            }
        }
    }

    #region cycle

    void Start() {

    }

    void Update() {

    }

    #endregion

    #region  UI事件方法
    /// <summary>
    /// Forwards to the parent controller's skill view.
    /// </summary>
    public void OnSkill() {
        transform.parent.GetComponent<CardDetialController>().OnSkill();
    }

    /// <summary>
    /// Forwards to the parent controller's bonds view.
    /// </summary>
    public void OnBonds() {
        transform.parent.GetComponent<CardDetialController>().OnBonds();
    }
    #endregion
}
