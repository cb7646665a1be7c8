/*
 * Runs an NGUI inventory screen. The left side lists the player's loot for the current tab in a
 * recycled grid, four cells per row. The right side shows the selected item's details and its
 * action buttons: resolve, sell, use and view. goTick records the selection in currentItem, and
 * Update redraws the right panel through OnRight whenever last differs from it. Each server action
 * adjusts the item count, updates PlayerData's loot list and re-runs InitWrap. OnRemoveItem
 * pre-loads last with a neighbouring item so InitWrap can select that item once the removed one is
 * gone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CommandDataObjects;

public class InventoryPanel : MonoBehaviour
{

    /// <summary>
    /// Receives the quantity the player confirmed in updatePopup, as a decimal string, and sends
    /// the matching server request.
    /// </summary>
    private delegate void SoldCallback(string num);

    /// <summary>
    /// Callback for getHeroInfo; it gets the server response wrapped as the first element of its
    /// params array.
    /// </summary>
    private delegate void ClientDoHandler(params object[] param);

    /// <summary>
    /// The item selected in the current list; goTick sets it and OnRight reads it to fill the right
    /// panel.
    /// </summary>
    InventoryItem currentItem;
    /// <summary>
    /// Holds the item the right panel last showed, so Update can detect a new selection.
    /// OnRemoveItem and OnRight also store here the item InitWrap should reselect; goTick and the
    /// tab handlers clear it.
    /// </summary>
    InventoryItem last;
    /// <summary>
    /// Loot of the current tab, refetched from PlayerData on every InitWrap; grid cell indices and
    /// OnRemoveItem both index into it.
    /// </summary>
    List<InventoryItem> currentLoots;

    MyWrapContent wrap { get { return transform.Find("Left/Scroll View/wrap").GetComponent<MyWrapContent>(); } }

    UIScrollView scroll { get { return transform.Find("Left/Scroll View").GetComponent<UIScrollView>(); } }

    Transform tab { get { return transform.Find("Left/tab"); } }

    /// <summary>
    /// Creates the empty-list popup on first access as a hidden child, and refreshes its label text
    /// on every access.
    /// </summary>
    Transform popLULU
    {
        get
        {
            Transform p = transform.Find("UI_PopupLULU");
            if (p == null)
            {
                var prefab = NGUITools.AddChild(gameObject, ResLoader.Load("UI_PopupLULU") as GameObject);
                prefab.name = "UI_PopupLULU";
                p = prefab.transform;
                prefab.SetActive(false);
            }
            Util.Text(p.Find("Label"), StrUtil.GetText("str_10274"));
            return p;
        }
    }

    /// <summary>
    /// Wires the back button to push the main scene.
    /// </summary>
    void Start()
    {
        Util.OnClick(transform.Find("TopLeft/btnBack"), (GameObject go) =>
        {
            HelixSingleton<SceneMgr>.Instance.Push(GScene.Main, false, true);
        });


    }

    void OnEnable()
    {
        StartCoroutine(reloadData());
    }

    /// <summary>
    /// Destroys the whole panel when it is disabled, and clears every loot's selected flag so the
    /// next panel starts on its default selection.
    /// </summary>
    void OnDisable()
    {
        Destroy(gameObject);
        PlayerData.Instance.loots.ForEach((InventoryItem one) =>
        {
            one.selected = false;
        });
    }

    /// <summary>
    /// Yields once before building the grid, then rebuilds with no remembered item, so the selected
    /// or first item is chosen.
    /// </summary>
    IEnumerator reloadData()
    {
        yield return new WaitForSeconds(0f);
        
        last = null;

        InitWrap(false);
        scroll.ResetPosition();
    }

    /// <summary>
    /// Switches to the tab for t and sets each toggle on only if its numeric name equals that tab.
    /// int.TryParse writes 0 on failure, so the initial 5 never survives and a toggle with a
    /// non-numeric name counts as tab 0.
    /// </summary>
    public void GoTag(ItemType t)
    {
        Tag = (int)t;

        UIToggle[] toggles = transform.Find("Left/tab").GetComponentsInChildren<UIToggle>();

        for (int i = 0; i < toggles.Length; i++)
        {
            UIToggle one = toggles[i];

            int tag = 5;
            int.TryParse(one.name, out tag);

            one.Set(Tag == tag);
        }

        last = null;
        InitWrap (true);
    }

    /// <summary>
    /// Rebuilds the grid for the current Tag and chooses the selection. last is preferred, then an
    /// item already flagged selected, then the first item. bTab additionally refreshes all cells
    /// and scrolls back to the top.
    /// </summary>
    void InitWrap(bool bTab=false)
    {
        currentLoots = PlayerData.Instance.getLootsWithType((ItemType)Tag);

        if (currentLoots.Count > 0)
        {
            InventoryItem oneSelected = currentLoots.Find(delegate (InventoryItem one) { return one.selected == true; });

            // last is non-null here after a server action, or after OnRemoveItem picked a
            // neighbour. The tiny scroll nudges the recycled rows so they redraw.
            if (last!=null)
            {
                goTick (last);
                scroll.Scroll (.001f);
            }
            else
            {
                if (oneSelected == null)
                    goTick(currentLoots[0]);
                else
                    goTick(oneSelected);
            }
        }
        else
        {
            wrap.UpdateAllItem();
        }

        // The empty-list popup and the right panel are mutually exclusive: exactly one of them is
        // shown, depending on whether the tab has any loot.
        popLULU.gameObject.SetActive(currentLoots.Count <= 0);

        transform.Find("Right").gameObject.SetActive (currentLoots.Count > 0);
        // Integer division comes first, so the row count is Count/row + 1. For example, 9 items
        // gives 9/4 = 2, and 2.5 rounds up to 3 rows. 8 items also gives 3 rows, and 0 items gives
        // 1.
        wrap.ResetIndex(Mathf.CeilToInt(currentLoots.Count / row + .5f), true);

        // Raises the background sprite's depth when the list is empty and lowers it otherwise.
        transform.Find("Right/bg").GetComponent<UISprite>().depth = currentLoots.Count == 0 ? 55 : 10;
        // Called by the wrap for each recycled row. The row's child cells are named "0" to "3",
        // and each one is filled with the loot at the matching list position or hidden.
        wrap.onInitializeItem = (GameObject go, int wrapIndex, int realIndex) =>
        {
            // realIndex is negated to get the row number, so realIndex -2 gives row 2.
            int i = -realIndex;

            Transform tf = go.transform;
            {
                for (int j = 0; j < row; j++)
                {
                    // Flat list index of this cell. For example, row 2 with j = 1 gives k = 2*4 +
                    // 1 = 9.
                    int k = i * row + j;

                    var data = (k < 0 || k >= currentLoots.Count) ? null : currentLoots[k];

                    Transform cell = tf.Find(string.Empty + j);
                    if (cell != null && data != null)
                    {
                        cell.gameObject.SetActive (true);
                        Util.OnClick(cell.gameObject, (GameObject g) =>
                        {
                            goTick (data);

                        }, true);
                        OnUpdateCell(cell, data);
                    }
                    // Cells past the end of the list, such as the unused slots of the final row,
                    // are hidden.
                    if (cell != null && data == null)
                    {
                        cell.gameObject.SetActive (false);
                    }
                }
            }

        };

        if (bTab)
        {
            wrap.UpdateAllItem();
            wrap.SortBasedOnScrollMovement();
            scroll.ResetPosition();
        }
    }

    /// <summary>
    /// Fills one grid cell from data. The highlight follows the selected flag that goTick sets, and
    /// a level of zero or less shows no "+n" label.
    /// </summary>
    void OnUpdateCell(Transform cell, InventoryItem data)
    {
		if (data == null)
		{
			return;
		}

        Util.DoTexture(cell.Find("Texture"), data.icon);
        cell.Find("num").GetComponent<UILabel>().text = data.num.ToString();
        cell.Find("color").GetComponent<UISprite>().spriteName = Util.Color2Item(data.color);
        cell.Find("hightlight").gameObject.SetActive(data.selected);
        cell.Find("fragment").gameObject.SetActive(data.fragment);
        Util.Text(cell.Find("Label_2"), data.lv<=0 ? string.Empty : "+"+data.lv);
        Util.SetActiveSafe(cell.Find("Label_2"), true);
    }

    /// <summary>
    /// Makes data the only selected item in currentLoots and stores it in currentItem. Clearing
    /// last forces Update to redraw the right panel even when the same item is picked again. If
    /// data is not in the list, currentItem keeps its previous value.
    /// </summary>
    void goTick(InventoryItem data)
    {
        last = null;

        currentLoots.ForEach (delegate(InventoryItem one) {
            one.selected = one == data;
            if (one.selected)
            {
                currentItem = one;
            }
        });

        // Redraws every visible cell so the highlight moves to the new selection.
        wrap.UpdateAllItem();
    }

    /// <summary>
    /// Redraws the right panel once per selection change rather than each frame, because OnRight
    /// sets last to currentItem.
    /// </summary>
    void Update()
    {
        if (last != currentItem)
            OnRight();
    }

    /// <summary>
    /// Fills the right panel for currentItem and registers the click handlers of the four action
    /// buttons, each handler capturing this item.
    /// </summary>
    void OnRight()
    {

        

        Transform tf = transform.Find("Right");

        InventoryItem data = currentItem;
        last = currentItem;

        UILabel Label_1 = tf.Find("Label_1").GetComponent<UILabel>();

        UITexture Item = tf.Find("Item").GetComponent<UITexture>();
        UILabel item_num = tf.Find("Item/Label").GetComponent<UILabel>();
        UILabel Label_3 = tf.Find("Label_3").GetComponent<UILabel>();
        UILabel sold = tf.Find("Label_2_a").GetComponent<UILabel>();
        UISprite Box = tf.Find("Item/box").GetComponent<UISprite>();

        GameObject frag = tf.Find("Item/fragment").gameObject;

        Transform Grid = tf.Find("Grid");
        Util.SetActiveSafe(Grid, data.type == ItemType.Equip);

        Item.enabled = true;

        Transform tag_1 = tf.Find("tag_1");
        UIGrid tag_1_g = tf.Find("tag_1").GetComponent<UIGrid>();

        // btn_1 resolves equipment. btn_2 sells, and only items with no level can be sold. btn_3
        // uses Items that allow it. btn_4 previews Other items that have views.
        tag_1.Find("btn_1").gameObject.SetActive(data.type == ItemType.Equip);
        tag_1.Find("btn_2").gameObject.SetActive(data.canSold && data.lv == 0);
        tag_1.Find("btn_3").gameObject.SetActive(data.type == ItemType.Item && data.canUse);
        tag_1.Find("btn_4").gameObject.SetActive(data.view && data.type == ItemType.Other);


        Util.Text(tf.Find("Item/Label_2"), data.lv<=0 ? string.Empty : "+"+data.lv);
        Util.SetActiveSafe(tf.Find("Item/Label_2"), true);


        tag_1_g.repositionNow = true;

        Label_1.text = data.name;
        item_num.text = data.num.ToString();
        Label_3.text = data.desc;
        sold.text = data.sold.ToString();
        Util.SetActiveSafe(sold.transform, data.canSold);
        Box.spriteName = Util.Color2Item(data.color);
        frag.SetActive(data.fragment);

        Util.DoTexture(Item.transform, data.icon, false);

        // These two sprites under the description are shown for every type except equipment.
        Transform c = tf.Find("Label_3/Grid/Sprite (5)");
        Transform d = tf.Find("Label_3/Grid/Sprite (6)");

        if (c != null)
        {
            Util.SetActiveSafe(c, !(data.type == ItemType.Equip));
        }

        if (d != null)
        {
            Util.SetActiveSafe(d, !(data.type == ItemType.Equip));
        }

        // The equipment key is parsed as an integer id; TryParse leaves 0 for a non-numeric key.
        if (data.type == ItemType.Equip)
        {
            int eqp_id = 0;
            int.TryParse(data.key, out eqp_id);
            Equip eqp = new Equip(eqp_id);

            if (eqp != null)
            {
                UIGrid stat = Grid.GetComponent<UIGrid>();
                // Hides every stat label first. Each attribute then goes to Label_n, where n is
                // its 1-based position in the dictionary. Zero or negative values are skipped but
                // still use up their position, so a third attribute always lands on Label_3.
                Dictionary<HeroAttribute, int> sai = eqp.getAttributeByLv(data.lv, 1);
                int counters = 1;
                for (int i = 0; i < Grid.childCount; i++)
                {
                    Util.SetActiveSafe(Grid.GetChild(i), false);
                }

                Dictionary<HeroAttribute, int>.KeyCollection keyColl = sai.Keys;
                foreach (HeroAttribute s in keyColl)
                {
                    Transform e = stat.transform.Find("Label_" + counters);
                    int num = sai[s];
                    if (e != null && num > 0)
                    {
                        e.gameObject.SetActive(true);
                        Util.Text(e, num);
                        Util.Text(e.Find("Label"), StringEnum.Name(s, true));
                    }

                    counters++;
                }
                stat.enabled = true;
            }
            else
            {
                Util.SetActiveSafe(Grid, false);
            }

            // Opens the resolve popup. On confirm, it sends the key, the chosen quantity and the
            // level to the server.
            Util.OnClick(tag_1.Find("btn_1"), (GameObject go)=>{
                updatePopup(data, 1, delegate(string num){

                    StartCoroutine(ServerCommand.create(Command.EquipResolve, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue<string>("eqp_key", data.key)
                    .addPostValue<string>("num", num)
                    .addPostValue<int>("eqp_lv", data.lv)
                    .send<EquipResolveResponce>((code, obj) =>{

                        if (code != 0)
                            return;
                        
                        DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.INVENTORY_EQUIP_RESOLVE, 1);
                        //分解状况
                        if (obj.items == null)
                            return;

                        GameObject popup = transform.Find("Popup_3").gameObject;
                        popup.SetActive(true);
                        Util.OnClick(popup.transform.Find("black"), (GameObject o)=>{popup.SetActive(false);});

                        int i = 0;

                        // The result popup has 12 reward slots. A slot is shown only when a reward
                        // exists at that index with a non-zero count, and each shown reward is
                        // added to the player's loot.
                        for (i = 0; i < 12; i++)
                        {
                            bool b = i < obj.items.Count;
                            b = (b && obj.items[i].item_num!=0);
                            Transform item = popup.transform.Find("items").GetChild(i);
                            item.gameObject.SetActive(b);

                            if (b)
                            {
                                ItemOne pgi = obj.items[i];
                                Data.Material mat = Data.Material.create(int.Parse(pgi.item_key));

                                if (mat != null)
                                {
                                    Util.DoTexture(item, "award/" + mat.pic);
                                    item.Find("Label").GetComponent<UILabel>().text = pgi.item_num.ToString();
                                    Util.SetActiveSafe(item.Find("fragment"), mat.fragment>0);
                                    Util.SpriteName(item.Find("box"), Util.Color2Item(mat.material_color));
                                }

                                PlayerData.Instance.addLoot(pgi);
                            }
                        }

                        // Takes the resolved quantity off locally. At zero, OnRemoveItem runs
                        // before removeLoot so the neighbour lookup still finds the item in
                        // currentLoots.
                        data.num -= int.Parse(num);
                        if (data.num == 0)
                        {
                            OnRemoveItem(data);
                            PlayerData.Instance.removeLoot(data);
                        }

                        // last still holds either this item or the neighbour chosen by
                        // OnRemoveItem, so InitWrap reselects it, and the right panel redraws with
                        // the new count.
                        InitWrap(false);

                        EventAudioListener.Instance.PlayOneShot("equip_decomp");

                    }, go.transform));
                });
            });
            // Selling equipment additionally requires the player's sell-equipment switch to be
            // positive; this overrides the visibility set above.
            tag_1.Find("btn_2").gameObject.SetActive(data.canSold && data.lv == 0 && PlayerData.Instance.Switch.switch_sold_equip>0);
            Util.OnClick(tag_1.Find("btn_2"), (GameObject go)=>{
                updatePopup(data, 0, delegate(string num){

                    StartCoroutine(ServerCommand.create(Command.EquipSold, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue<string>("eqp_key", data.key)
                    .addPostValue<string>("num", num)
                    .addPostValue<int>("eqp_lv", data.lv)
                    .send<EquipSoldResponce>((code, obj) =>
                    {

                        if (code != 0)
                        {
                            return;
                        }

                        // Daily progress advances by the number of units sold rather than by 1.
                        DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.INVENTORY_ITEM_SOLD, int.Parse(num));

                        data.num -= int.Parse(num);
                        if (data.num == 0)
                        {
                            OnRemoveItem(data);
                            PlayerData.Instance.removeLoot(data);
                        }

                        InitWrap(false);
                        // The tip shows data.sold, the per-unit price that the popup also shows.
                        Util.Tip(string.Format(StrUtil.GetText("str_10112"), data.sold),null);
                    }, go.transform));

                });
            });
        }

        if (data.type == ItemType.Item)
        {
            Util.OnClick(tag_1.Find("btn_3"), (GameObject go) =>
            {  //使用后服务器返回item变少

                // Gift items with at least one positive card choice open the card-choice scene
                // instead of calling the server.
                if (data.choose_card != null)       //使用自定义礼包
                {
                    if (data.choose_card.FindAll(delegate(int o) { return o > 0; }).Count > 0)
                    {
                        HelixSingleton<CustomCardMgr>.Instance.SetCard(int.Parse(data.key));
                        HelixSingleton<SceneMgr>.Instance.Push(GScene.InventoryCard, false, true);
                        return;
                    }
                }

                // Uses exactly one unit per click.
                StartCoroutine(ServerCommand.create(Command.ItemUse, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue<string>("item_key", data.key)
                    .addPostValue<int>("use_num", 1)
                    .send<ItemUseResponce>((int code, ItemUseResponce obj) =>
                    {
                        if (code == 0)
                        {
                            data.num -= 1;
                            if (data.num == 0)
                            {
                                OnRemoveItem(data);
                                PlayerData.Instance.removeLoot(data);
                            }

                            PlayerData.Instance.addLoot(obj.herolist);//英雄
                            PlayerData.Instance.addLoot(obj.itemlist);//物品
                            PlayerData.Instance.addLoot(obj.eqplist); //装备

                            if (obj.itemlist != null && obj.itemlist.Count > 0)
                            {
                                Util.Award(0,null,null,obj.itemlist);
                            }
                            // Builds a comma list of the hero ids greater than zero. The card
                            // shown is the card_key of the last hero in the list.
                            if (obj.herolist != null && obj.herolist.Count > 0)
                            {
                                //金卡
                                string ids = string.Empty;
                                foreach (PveGetHero p in obj.herolist)
                                {
                                    if (p.heroid > 0)
                                    {
                                        ids += p.heroid + ",";
                                    }
                                }

                                int id = int.Parse(obj.herolist[obj.herolist.Count - 1].card_key);
                                if (ids != string.Empty)
                                {
                                    Util.CardAvg (obj.herolist, () => 
                                    {
                                        Util.CardShow(id);//显示金卡
                                    });

                                    // Trims the trailing comma, so "12,34," becomes "12,34".
                                    ids = ids.Substring(0, ids.Length - 1);
                                    // The callback stores the heroes a second time; ones[0] is the
                                    // HeroOneInfoResponce, because getHeroInfo passes it as the
                                    // only params argument.
                                    getHeroInfo(ids, delegate (object[] ones)
                                    {
                                        HeroOneInfoResponce resp = ones[0] as HeroOneInfoResponce;
                                        PlayerData.Instance.SetHeroAll(resp.heros, true);
                                    });
                                }
                                else
                                {
                                    Util.CardShow(id);//显示金卡
                                }
                            }

                            // Broadcasts the updated usage counters from the response so other
                            // screens can refresh them.
                            EventMgr.Ins.DoEvent(EvtType.Item_Use_Tms_Fighting, new object[] { obj.fighting_tms });
                            EventMgr.Ins.DoEvent(EvtType.Item_Use_Tms_Reset, new object[] { obj.reset_tms });
                            EventMgr.Ins.DoEvent(EvtType.Item_Use_Tms_PVP, new object[] { obj.freecount });

                            // One specific item key also shows the gold that was received.
                            if (data.key == "500028")
                            {
                                Util.Tip(StrUtil.GetText("use_box_get_gold_desc", new object[] { obj.gold }), null);
                            }

                            InitWrap(false);
                        }
                    }, go.transform));
            });
        }

        // Non-equipment items get the view handler and the item-sell handler; btn_2 for equipment
        // is handled in the block above.
        if (data.type != ItemType.Equip)
        {
            Util.OnClick(tag_1.Find("btn_4"), (GameObject o) =>
            {
                if (!data.view)
                    return;


                Debug.Log("view " + data.name);

                GameObject viewNode = NGUITools.AddChild(gameObject, ResLoader.Load<GameObject>("UI/UI_Inventory_View"));
                if (viewNode == null)
                {
                    return;
                }

                Util.OnClick(viewNode.transform.Find("black"), (GameObject oo) => { Destroy(viewNode); });
                // Picks one of the item's view ids at random; an index beyond the list falls back
                // to card 1.
                int viewNum = NGUITools.RandomRange(0, data.views.Count - 1);
                int viewIndex = viewNum >= data.views.Count ? 1 : data.views[viewNum];
                Util.DoTexture(viewNode.transform.Find("card"), "InventoryCard/card_" + viewIndex);                    
            });
            Util.OnClick(tag_1.Find("btn_2"), (GameObject o) =>
            {
                updatePopup(data, 0, delegate(string num){

                    StartCoroutine(ServerCommand.create(Command.ItemSold, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                        .addPostValue<string>("item_key", data.key)
                        .addPostValue<string>("sold_num", num)
                        .send<ItemSoldResponce>((code, obj) =>
                    {
                            //卖出

                            if (code != 0)
                            {
                                return;
                            }
                            DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.INVENTORY_ITEM_SOLD, int.Parse(num));

                            // The remaining count is taken from the server's response instead of
                            // being subtracted locally.
                            data.num = obj.item_num;
                            if (data.num == 0)
                            {
                                OnRemoveItem(data);
                                PlayerData.Instance.removeLoot(data);
                            }

	                        // Unlike the equipment sale, this tip shows the total price: unit
	                        // price times quantity.
	                        Util.Tip(string.Format(StrUtil.GetText("str_10112"), data.sold * int.Parse(num)),null);

                            InitWrap(false);

                    }, o.transform));

                });
            });
        }
    }


    /// <summary>
    /// Opens and fills the quantity popup for data. Confirming calls cbk with the quantity in the
    /// input box. confirmBtn 0 uses the sell popup; any other value uses the resolve popup, and 1
    /// also previews the materials returned.
    /// </summary>
    void updatePopup(InventoryItem data, int confirmBtn, SoldCallback cbk)
    {

        Transform pop = (confirmBtn != 0) ? transform.Find("Popup_2") : transform.Find("Popup_1");
        Transform Num = pop.Find("Label_3");
        Transform Sold = pop.Find("Label_4");

        UISlider slider = pop.Find("Progress Bar").GetComponent<UISlider>();
        Transform box = pop.Find("Item/box");
        Transform Lv = pop.Find("Item/Label_2");

        Util.SpriteName(pop.Find("Item/box"), Util.Color2Item(data.color));

        pop.gameObject.SetActive(true);
        Util.OnClick(pop.Find("btn_1"), (GameObject oo) =>{pop.gameObject.SetActive(false);});

        //base info
        Util.DoTexture(pop.Find("Item"), data.icon);
        pop.Find("Item/Label").GetComponent<UILabel>().text = string.Empty + data.num;
        pop.Find("Label_2").GetComponent<UILabel>().text = string.Empty + data.sold;
        pop.Find("Label_1").GetComponent<UILabel>().text = data.name;
        Util.SetActiveSafe(pop.Find("Item/fragment"), data.fragment);
        Util.SetActiveSafe(Lv, true);
        Util.Text(Lv, data.lv<=0 ? string.Empty : "+"+data.lv);
        if (confirmBtn == 1)
        {
            int i = 0;
            //分解
            for (i = 0; i < 4; i++)
            {
                pop.Find("items").GetChild(i).gameObject.SetActive(false);
            }

            Equip eqp = new Equip(data);

            List<PveGetItem> retItmes = eqp.getMatsBack();

            int counterrr = 0;
            foreach (PveGetItem p in retItmes)
            {
				int mat_key = 0;
				int.TryParse(p.item_key, out mat_key);
                Data.Material ma = Data.Material.create(mat_key);
                if (ma != null)
                {
                    Transform e = pop.Find("items").GetChild(counterrr);
                    if (e != null)
                    {
                        Util.DoTexture(e, "award/" + ma.pic);
                        e.gameObject.SetActive(true);
                        Util.SetActiveSafe(e.Find("fragment"), ma.fragment > 0);
                        Util.SpriteName(e.Find("box"), Util.Color2Item(ma.material_color));
                        counterrr++;
                    }
                }
            }

        }

        // Reads the quantity from the input's label. Zero, negative or unparseable values do
        // nothing, so the popup stays open.
        Util.OnClick(pop.Find("btn_2"), (GameObject num) =>
        {
            {
                int Num1 = 0;
                int.TryParse(Num.GetComponent<UILabel>().text, out Num1);
                if (Num1 <= 0)
                    return;
                cbk(Num1.ToString());

                pop.gameObject.SetActive(false);
            }
        });
        // Handlers are cleared before new ones are added, because this popup is reused and old
        // closures would still reference the previous item.
        slider.onChange.Clear();
        slider.onChange.Add(new EventDelegate(() =>
        {//-->滑动滑块时，更改数量，获得的货币
            // Converts the slider position to a quantity of at least 1. For example, 10 items at
            // 0.34 gives ceil(3.4) = 4, and the sell popup then shows 4 times the unit price.
            int num1 = (int)Mathf.Ceil(data.num * slider.value);
            num1 = (num1 == 0) ? 1 : num1;
            Num.GetComponent<UIInput>().value = num1 + string.Empty;

            if (confirmBtn == 0)
            {
                Sold.GetComponent<UILabel>().text = string.Empty + (num1 * data.sold);
            }
        }));
        slider.value = 0;
        UIInput input = Num.GetComponent<UIInput>();
        input.onChange.Clear();
        // Keeps the typed quantity within the item count and moves the slider to match it. Typing
        // 5 of 10 sets the slider to 0.5, and typing 1 sets it to 0.
        input.onChange.Add(new EventDelegate(() =>
        {//-->数字跟随改变
            int num = 1;
            // TryParse writes 0 when the text is not a number, overwriting the initial 1.
            int.TryParse(input.value, out num);
            if (num > data.num)
            {
                input.value = data.num + string.Empty;
            }

            int mum1 = (int)Mathf.Ceil(data.num * slider.value);

            if (mum1 != num)
            {
                slider.value = num == 1 ? 0 : (num / (float)data.num);
            }
        }));
        // Starts each opening at a quantity of 1, with the price label showing the unit price.
        input.value = 1 + string.Empty;
        Util.Text(Sold, data.sold);
    }

    int _tag = 0;
    int Tag
    {
        set { this._tag = value; }
        get { return this._tag; }
    }
    /// <summary>
    /// Toggle callback for the tab buttons. It ignores toggles being switched off and treats the
    /// toggle's name as the tab number; int.Parse throws on a non-numeric name.
    /// </summary>
    public void OnTabValueChanged(GameObject go)
    {
        UIToggle c = go.GetComponent<UIToggle>();
        if (!c.value)
            return;
        Debug.Log(c.name);
        Tag = int.Parse(c.name);
        last = null;
        InitWrap(true);
    }

    /// <summary>
    /// Picks the item to select after item is removed and stores it in last. The next item is
    /// preferred, then the previous one, then none. With 3 items, removing index 1 gives index 2,
    /// removing index 2 gives index 1, and removing the only item gives null. An item that is not
    /// found (-1) resolves to index 0.
    /// </summary>
    void OnRemoveItem(InventoryItem item)
    {
        if (currentLoots == null)
            return;

        if (currentLoots.Count == 0)
            return;

        int index = currentLoots.FindIndex(one => one == item);

        index = (index != (currentLoots.Count - 1)) ? index + 1 : (index != 0 ? (index - 1) : -1);
        last = index < 0 ? null : currentLoots[index];
    }

    /// <summary>
    /// Cells per grid row; the row count formula and the cell loop in InitWrap both use it.
    /// </summary>
    int row = 4;

    /// <summary>
    /// Requests details for the comma-separated hero ids and stores them in PlayerData. On success,
    /// clientDo is then called with the response. The coroutine is returned to the caller.
    /// </summary>
    Coroutine getHeroInfo(string ids, ClientDoHandler clientDo = null)
    {

        Coroutine a = StartCoroutine(ServerCommand.create(CommandDataObjects.Command.HeroOneInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
         .addPostValue<string>("heroids", ids)
         .send<CommandDataObjects.HeroOneInfoResponce>((int code, CommandDataObjects.HeroOneInfoResponce obj) =>
         {
             if (code == 0)
             {
                 PlayerData.Instance.SetHeroAll(obj.heros, true);


                 if (clientDo != null)
                 {
                     clientDo(obj);
                 }
             }
         }, null)
        );

        return a;
    }
}
