/*
 * Lists the player's equipment for one slot of the current hero card, lets the player pick a
 * piece, and asks the server to put it on. On Awake it builds a filtered, sorted list and points
 * the wrap content's item callback at updateItem, which fills each row and wires its button.
 * Clicking a row stores the pick in curSelectEquip. If the worn piece has resolve entries, the
 * Decomposition view opens; otherwise Decomposition() sends the request at once. The reply updates
 * player data, then either shows returned items in Popup_3 or destroys the panel, while inServer
 * blocks a second request.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using CommandDataObjects;

public class EquipmentChoosePanel : MonoBehaviour
{
    /// <summary>
    /// Set by a row's click callback and read by Decomposition and its reply, so Decomposition has
    /// to run after a row was clicked.
    /// </summary>
    private Equip curSelectEquip;
    /// <summary>
    /// True from sending until the reply arrives, so repeated clicks send only one request.
    /// </summary>
    bool inServer;

    /// <summary>
    /// Read fresh on each access, so it follows whatever card CardManager holds at that moment.
    /// </summary>
    HeroCard curCard { get { return CardManager.Instance.currentCard; } }

    /// <summary>
    /// Looked up by path on every access rather than cached.
    /// </summary>
    MyWrapContent wrap { get { return Util.GetComponetSafe<MyWrapContent>(transform.Find("Choose/library/equips/Scroll View/WrapContent")); } }

    UIScrollView scroll { get { return Util.GetComponetSafe<UIScrollView>(transform.Find("Choose/library/equips/Scroll View")); } }

    /// <summary>
    /// Instantiates the popup from the "UI_PopupLULU" resource the first time, hidden, and finds it
    /// by name afterwards; the label text is set on every access. Returns null if the resource
    /// gives no object.
    /// </summary>
    Transform popLULU
    {
        get
        {
            var _tf = transform.Find("UI_PopupLULU");
            if (_tf == null)
            {
                var _go = NGUITools.AddChild(gameObject, ResLoader.Load("UI_PopupLULU") as GameObject);
                if (_go == null) { return null; }
                _go.name = "UI_PopupLULU";
                _tf = _go.transform;
                _go.SetActive(false);
            }
            Util.Text(_tf.Find("Label"), StrUtil.GetText("str_10273"));
            return _tf;
        }
    }

    private void Awake()
    {
        initWrapConfig();
    }

    private void Start()
    {
    }

    private void initWrapConfig()
    {
        // Slot ID 0 maps to type 6; getSlotEqp uses the same mapping, so the list and the worn
        // piece refer to the same slot.
        int type = CardManager.Instance.eqpSlotID != 0 ? CardManager.Instance.eqpSlotID : 6;
        List<InventoryItem> eqpList = PlayerData.Instance.getLootsWithType(ItemType.Equip);
        List<Equip> eqps = new List<Equip>();
        foreach (var loot in eqpList)
        {
            eqps.Add(new Equip(loot));
        }
        eqps = eqps.FindAll(e => e.detail.eqp_type == type);
        // The popup shows only when no owned equipment matches the slot.
        Util.SetActiveSafe(popLULU, eqps.Count < 1);
        // Highest level first, then higher color, then lower eqp_id; with levels 5, 5, 3 and
        // colors 2 and 4 on the level-5 pieces, the level-5 color-4 piece comes first.
        eqps = eqps.OrderByDescending(o => o.level).ThenByDescending(o => o.detail.eqp_color).ThenBy(o => o.detail.eqp_id).ToList();
        wrap.ResetIndex(eqps.Count);
        // The row index r is negated to get the list position: r = -2 shows eqps[2], while r = 1
        // gives -1, so the row gets null and is blanked by updateItem.
        wrap.onInitializeItem = (go, i, r) =>
        {
            Equip d = null;
            if (-r < eqps.Count && -r >= 0) { d = eqps[-r]; }
            updateItem(go.transform, d, -r);
        };
    }

    /// <summary>
    /// For an empty row, hides all children; otherwise it fills name, icon, colored frame, "+level"
    /// tag and up to four attribute labels, and sets the button's click handler.
    /// </summary>
    private void updateItem(Transform eqpTs, Equip eqpData, int index)
    {
        if (eqpTs == null) { return; }
        eqpTs.gameObject.SetActive(true);
        if (eqpData != null)
        {
            NGUITools.SetActiveChildren(eqpTs.gameObject, true);
        }
        else
        {
            NGUITools.SetActiveChildren(eqpTs.gameObject, false);
            return;
        }
        Util.Text(eqpTs.Find("name"), StrUtil.GetText(eqpData.detail.eqp_name));
        Util.DoTexture(eqpTs.Find("icon"), eqpData.icon);
        Util.GetComponetSafe<UISprite>(eqpTs.Find("icon/Sprite")).spriteName = Util.Color2Item(eqpData.detail.eqp_color);
        // Level 0 or below shows no tag; level 3 shows "+3".
        Util.Text(eqpTs.Find("icon/Label"), eqpData.level <= 0 ? string.Empty : ("+" + eqpData.level));
        Util.SetActiveSafe(eqpTs.Find("icon/Label"), true);
        Util.SetActiveSafe(eqpTs.Find("selected"), false);
        Util.SetActiveSafe(eqpTs.Find("Label"), false);
        // Null when the slot is empty; the click callback below also captures this value.
        Equip curEquip = getSlotEqp(CardManager.Instance.eqpSlotID);
        var deltAttributes = eqpData.getAttributeDeltFromEquip(curEquip);
        Dictionary<HeroAttribute, int> attributes = eqpData.getAttributeByLv(eqpData.level);
        int j = 0;
        foreach (var a in attributes)
        {
            // attribute label
            var _label = eqpTs.Find("Grid/Label_" + (j + 1));
            // Stops at the first missing Grid/Label_N, so attributes beyond the available labels
            // are not shown.
            if (_label == null) { break; }
            Util.Text(_label, StringEnum.Name(a.Key, true) + ":");
            Util.Text(_label.Find("Label"), a.Value);
            var delt = deltAttributes[a.Key];
            // Green when the attribute would rise over the worn piece, dark brown when equal, red
            // when it would fall.
            if (delt > 0)
            {
                Util.GetComponetSafe<UILabel>(_label.Find("Label")).color = new Color(86 / 255.0f, 187 / 255.0f, 55 / 255.0f);
            }
            else if (delt == 0)
            {
                Util.GetComponetSafe<UILabel>(_label.Find("Label")).color = new Color(59 / 255.0f, 37 / 255.0f, 14 / 255.0f);
            }
            else
            {
                Util.GetComponetSafe<UILabel>(_label.Find("Label")).color = new Color(192 / 255.0f, 69 / 255.0f, 67 / 255.0f);
            }
            j++;
        }
        // Hides labels past the attribute count; with 2 attributes, Label_3 and Label_4 are
        // hidden.
        for (int i = 0; i < 4; i++)
        {
            var _attrLabel = eqpTs.Find("Grid/Label_" + (i + 1));
            Util.SetActiveSafe(_attrLabel, i < attributes.Count);
        }
        UIButton _btn = Util.GetComponetSafe<UIButton>(eqpTs.Find("Button"));
        if (_btn == null) { return; }
        // Only the row showing list position 0 gets a Guider component.
        if (index == 0)
        {
            _btn.gameObject.AddComponent<Guider>();
        }
        var m_callback = new EventDelegate.Callback(() =>
        {
            curSelectEquip = eqpData;
            // showDecomposition draws from the worn piece's getMatsBack, not from its arguments,
            // so each resolve entry redraws the same view.
            if (curEquip != null && curEquip.detail.resolve.Any())
            {
                foreach (var e in curEquip.detail.resolve)
                {
                    showDecomposition(e.Key, e.Value);
                }
            }
            else
            {
                // With nothing worn, or a worn piece that breaks down into nothing, equipping starts at once.
                Decomposition();
            }
        });
        // Clearing first keeps a single handler on the button when the row is refilled for another
        // item.
        _btn.onClick.Clear();
        _btn.onClick.Add(new EventDelegate(m_callback));
    }

    /// <summary>
    /// Hides Choose, shows Decomposition and fills Item_1 to Item_8 with the materials the worn
    /// piece gives back, hiding slots past the list's end. The worn piece must exist, which the
    /// click callback ensures by calling this only when curEquip is not null.
    /// </summary>
    private void showDecomposition(int itemKey, int num)
    {
        Transform _tf = transform.Find("Decomposition");
        if (_tf == null) { return; }
        _tf.gameObject.SetActive(true);
        Util.SetActiveSafe(transform.Find("Choose"), false);
        Equip curEquip = getSlotEqp(CardManager.Instance.eqpSlotID);
        var backmats = curEquip.getMatsBack();
        Debug.Log("Local : ");
        for (int i = 1; i < 9; i++)
        {
            Transform _itemTf = _tf.Find("Item_" + i);
            if (_itemTf == null) { continue; }
            if (backmats.Count > i - 1)
            {
                PveGetItem info = backmats[i - 1];
                // item_key is parsed as an int; if no material can be created, the slot is skipped
                // and left in its previous state.
                Data.Material metarial = Data.Material.create(int.Parse(info.item_key));
                if (metarial == null) { continue; }
                Debug.Log(info.item_key + "  " + info.item_num);
                _itemTf.gameObject.SetActive(true);
                Util.DoTexture(_itemTf.Find("Icon"), "award/" + metarial.pic);
                Util.Text(_itemTf.Find("Label"), info.item_num);
                Util.SpriteName(_itemTf, Util.Color2Item(metarial.material_color));
                Util.SetActiveSafe(Util.FindSafe(_itemTf, "fragment"), metarial.fragment == 1);
            }
            else
            {
                _itemTf.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows up to 12 returned items in "Item (1)" to "Item (12)" and hides the rest; tapping
    /// "black" destroys the whole panel.
    /// </summary>
    private void showResult(List<ItemOne> items)
    {
        Transform _tf = transform.Find("Popup_3");
        if (_tf == null) { return; }
        _tf.gameObject.SetActive(true);
        Util.OnClick(_tf.Find("black"), (go) => { DestroyObject(gameObject); });
        // Slots whose material cannot be created are skipped and keep their previous state.
        for (int i = 1; i < 13; i++)
        {
            Transform _itemtf = _tf.Find("items/Item (" + i + ")");
            if (_itemtf == null) { continue; }
            if (i <= items.Count)
            {
                ItemOne item = items[i - 1];
                Data.Material metarial = Data.Material.create(int.Parse(item.item_key));
                if (metarial == null) { continue; }
                _itemtf.gameObject.SetActive(true);
                Util.DoTexture(_itemtf, "award/" + metarial.pic);
                Util.Text(_itemtf.Find("Label"), item.item_num);
                Util.GetComponetSafe<UISprite>(_itemtf.Find("box")).spriteName = Util.Color2Item(metarial.material_color);
                Util.SetActiveSafe(_itemtf.Find("fragment"), metarial.fragment == 1);
            }
            else
            {
                _itemtf.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sends HeroPutonequip with the hero id and the selected piece's type, id and evolve level.
    /// Any nonzero code only clears inServer.
    /// </summary>
    public void Decomposition()
    {
        if (inServer) { return; }
        inServer = true;
        ServerSender.Instance.StartCoroutine(
            ServerCommand.create(Command.HeroPutonequip)
            .addPostValue("heroid", curCard.hero.heroid)
            .addPostValue("eqp_type", curSelectEquip.detail.eqp_type)
            .addPostValue("eqp_key", curSelectEquip.detail.eqp_id)
            .addPostValue("eqp_lv", curSelectEquip.evolveInfo.eqplv)
            .send<HeroPutonequipResponce>(
                new CommandCallback<HeroPutonequipResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        inServer = false;
                        Debug.Log("Server : ");
                        List<ItemOne> itemsShow = new List<ItemOne>();
                        if (obj.items != null)
                        {
                            foreach (var item in obj.items)
                            {
                                Debug.Log(item.item_key + " " + item.item_num);
                                // Items with a count of zero or less are neither added to the
                                // player's loot nor shown.
                                if (item.item_num > 0)
                                {
                                    PlayerData.Instance.addLoot(item);
                                    itemsShow.Add(item);
                                }
                            }
                        }
                        // Hero data is replaced from the reply before the card is reloaded, so the
                        // card reflects the new equipment.
                        PlayerData.Instance.SetHeroOne(obj.hero);
                        PlayerData.Instance.reloadCard(curCard);
                        // Matches the chosen piece by key and level; if no loot matches, nothing
                        // is removed.
                        var _loot = PlayerData.Instance.getLootsWithType(ItemType.Equip).Find(e => e.key == curSelectEquip.evolveInfo.eqp_key && e.lv == curSelectEquip.level);
                        if (_loot != null)
                        {
                            PlayerData.Instance.removeLoot(_loot, 1);
                        }
                        CardManager.Instance.isEquiping = false;
                        EventAudioListener.Instance.PlayOneShot("equip_change_mage");
                        // Player data is updated even if the panel was destroyed while waiting;
                        // only the UI steps need it to still exist.
                        if (Util.GoExist(this))
                        {
                            EventMgr.Ins.DoEvent(EvtType.Card_CardChange, new object[] { curCard });
                            if (itemsShow.Count > 0)
                            {
                                showResult(itemsShow);
                            }
                            else
                            {
                                DestroyObject(gameObject);
                            }
                        }
                    }
                    else
                    {
                        inServer = false;
                    }
                })
            ));
    }

    /// <summary>
    /// Goes back to the list without sending anything; curSelectEquip stays set.
    /// </summary>
    public void CancelDecomposition()
    {
        Transform _tf = transform.Find("Decomposition");
        Util.SetActiveSafe(_tf, false);
        Util.SetActiveSafe(transform.Find("Choose"), true);
    }

    /// <summary>
    /// Always raises Card_CardChange. When isEquiping is set, it calls the parent
    /// CardDetialController's OnEquipLvUp, clears the flag and keeps the panel; otherwise it
    /// destroys the panel.
    /// </summary>
    public void OnBack()
    {
        EventMgr.Ins.DoEvent(EvtType.Card_CardChange, new object[] { curCard });
        if (CardManager.Instance.isEquiping)
        {
            var controller = transform.GetComponentInParent<CardDetialController>();
            if (controller != null)
            {
                controller.OnEquipLvUp();
            }
            CardManager.Instance.isEquiping = false;
        }
        else
        {
            DestroyObject(gameObject);
        }
    }

    /// <summary>
    /// Returns the piece the card wears in the slot's type, with 0 treated as 6, or null if there
    /// is none; the card defaults to the current card.
    /// </summary>
    private Equip getSlotEqp(int slot, HeroCard card = null)
    {
        card = card != null ? card : CardManager.Instance.currentCard;
        int type = slot != 0 ? slot : 6;
        var eqpData = card.hero.equips.Find(e => e.eqp_type == type);
        if (eqpData == null) { return null; }
        return new Equip(eqpData, card.baseCard.card_id);
    }
}
