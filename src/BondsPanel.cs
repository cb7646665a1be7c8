/*
 * Fills a card's bonds panel whenever Card_CardChange fires with a HeroCard. It sets the title
 * icon and bond name, then shows up to two bonded cards in Grid/cell_0 and Grid/cell_1. reloadCell
 * uses the player's owned copy of each bonded card when there is one. Unowned cards are greyed out
 * and dimmed. Each cell lists three bond bonus attributes: cell_0 takes entries 0–2 and cell_1
 * takes entries 3–5 of the shown card's bonus list. Afterwards a coroutine re-enables the UIGrid.
 * Start wires the skill and info buttons to the parent CardDetialController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BondsPanel : MonoBehaviour
{
    /// <summary>
    /// Text color for owned cards and their values; unowned entries switch to gray.
    /// </summary>
    private Color oriTextColor = new Color(0.3137255f, 0.13333334f, 0f);

    private void Awake()
    {
        EventMgr.Ins.RegistEvent(EvtType.Card_CardChange, new Action<object[]>(this.OnIndexChanged));
    }

    private void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Card_CardChange, new Action<object[]>(this.OnIndexChanged));
    }

    private void OnIndexChanged(params object[] param)
    {
        HeroCard heroCard = param[0] as HeroCard;
        List<int> bondedCardIds = heroCard.bondedCardIds;
        transform.Find("title/icon").GetComponent<UISprite>().spriteName = "F" + heroCard.classId;
        Util.Text(this.transform.Find("title/name"), StrUtil.GetText(heroCard.baseCard.bond_name));
        // There are always two slots. A missing bond id becomes 0, which hides that cell. For
        // example, one bonded id leaves cell_1 inactive. reloadCell returns early if the card
        // lookup yields null.
        for (int i = 0; i < 2; i++)
        {
            int num = (i >= bondedCardIds.Count) ? 0 : bondedCardIds[i];
            Transform trans = this.transform.Find("Grid/cell_" + i);
            trans.gameObject.SetActive(num > 0);
            this.reloadCell(trans, DataLoader.Instance.getCard(num), heroCard);
        }
        base.StartCoroutine(this.moveLate());
    }

    private IEnumerator moveLate()
    {
        // Defers a frame so the cells toggled above are in place before the grid is re-enabled.
        yield return new WaitForSeconds(0f);
        this.transform.Find("Grid").GetComponent<UIGrid>().enabled = true;
        yield break;
    }

    private void reloadCell(Transform trans, HeroCard data, HeroCard target)
    {
        if (data == null)
        {
            return;
        }
        // Ownership is checked by card_id. Data is then replaced with the player's own instance,
        // matched by typeId, so level, stars, ability and bond rate come from the owned card.
        bool has = PlayerData.Instance.GetCardByTypeID(data.baseCard.card_id) != null;
        if (has)
        {
            HeroCard heroCard = PlayerData.Instance.cards.Find((HeroCard one) => one.typeId == data.typeId);
            if (heroCard != null)
            {
                data = heroCard;
            }
        }
        trans.Find("name").GetComponent<UILabel>().text = data.cardName;
        // For an unowned card: gray name, zero stars, half-transparent icon, ability "0", rate
        // hidden, and the NoCharacter and Label markers shown.
        trans.Find("name").GetComponent<UILabel>().color = (!has) ? Color.gray : this.oriTextColor;
        Transform transform = trans.Find("faceFrame");
        transform.Find("Star").GetComponent<StarLayer>().star = ((!has) ? 0 : data.star);
        Util.DoSkin(transform.Find("icon"), data.typeId, SkinType.Head, false, false);
        transform.Find("type").GetComponent<UISprite>().spriteName = "F" + data.classId;
        transform.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(data.color);
        transform.Find("lv").GetComponent<UILabel>().text = StrUtil.GetText("str_10468", new object[]
        {
            data.level
        });
        transform.Find("icon").GetComponent<UITexture>().alpha = ((!has) ? 0.5f : 1f);

        trans.Find("Grid/info_1/Label_2").GetComponent<UILabel>().text = (!has) ? "0" : ((int)data.ability + string.Empty);
        trans.Find("Grid/info_1/Label_2").GetComponent<UILabel>().color = (!has) ? Color.gray : this.oriTextColor;
        trans.Find("Rate").gameObject.SetActive(has);
        trans.Find("Rate").GetComponent<UILabel>().text = ((!has) ? string.Empty : Mathf.Round(data.bondRate * 100f) + "%");
        trans.Find("NoCharacter").gameObject.SetActive(!has);
        trans.Find("Label").gameObject.SetActive(!has);
        // The handler captures data and has, so clicks on an unowned card's face do nothing.
        Util.OnClick(transform, delegate (GameObject go)
        {
            if (!has)
            {
                return;
            }
            CardManager.Instance.goToCard(data);
        }, false);
        // Bonus values are read from the shown card (target), while unlock levels are compared
        // against the bonded card's level. For cell_1, the list needs at least six entries.
        List<CardBondBonus.Attribute> list = target.bondBonusedAttributes();
        int num = (!trans.name.Equals("cell_0")) ? 3 : 0;
        for (int i = 0; i < 3; i++)
        {
            Transform trans2 = trans.Find("Grid/info_" + (i + 2));
            int num2 = (int)target.getBondBonus(list[i + num].attribute);
            trans2.Find("Label_1").GetComponent<UILabel>().text = StringEnum.Name(list[i + num].attribute, true);
            float unlockLevel = list[i + num].unlockLevel;
            string text = string.Format(StrUtil.GetText("str_10001"), list[i + num].unlockLevel);
            // For an owned card at or above the unlock level, the label shows "+bonus" in green;
            // below it, the unlock text shows in gray. For unowned cards, row 0 shows str_10008
            // and the other rows show the unlock text. Example: unlock 30, level 45 gives "+N";
            // level 20 gives the unlock text.
            trans2.Find("Label_2").GetComponent<UILabel>().text = ((!has) ? ((i != 0) ? text : StrUtil.GetText("str_10008")) : ((float)data.level >= unlockLevel) ? ("+" + num2) : text);
            trans2.Find("Label_2").GetComponent<UILabel>().color = (!has) ? Color.gray : (((float)data.level >= unlockLevel) ? Color.green : Color.gray);
        }
    }

    private void Start()
    {
        // The button handlers reach the panel's parent, which must carry a CardDetialController.
        Util.OnClick(this.transform.Find("btnSkill").gameObject, delegate (GameObject go)
        {
            this.transform.parent.GetComponent<CardDetialController>().OnSkill();
        }, true);
        Util.OnClick(this.transform.Find("btnInfo").gameObject, delegate (GameObject go)
        {
            this.transform.parent.GetComponent<CardDetialController>().OnInit();
        }, true);
    }

    private void Update()
    {
    }
}
