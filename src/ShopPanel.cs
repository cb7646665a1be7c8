/*
 * Drives a shop screen: it loads a shop's item list from the game server, shows it in a scrolling
 * grid with a detail box for the selected item, and sends buy and refresh requests. Common shops
 * load through the once-per-second cdTimeReduce tick when freeCD reaches zero. Activity shops load
 * through openDiamondShop. Both paths replace the shared shop object that every display method
 * reads. The inServer flag marks a pending common-shop request and blocks buying, refreshing,
 * reloading and closing until the reply arrives. Server replies also write currencies, loot and
 * heroes into PlayerData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopPanel : MonoBehaviour
{
    /// <summary>
    /// Listeners are told when the panel closes (OnClose, then onBack with 0), after a purchase or
    /// refresh (buyFinised with the coin value from the reply, buyFinisedVoid), and get the object
    /// Util.CardAvg returns for bought heroes (OnCardAvg).
    /// </summary>
    public event VoidHandler OnClose;
    public event GameObjectHandler OnCardAvg;
    public event OnBuyFinishedVoid buyFinisedVoid;
    public event OnBuyFinished buyFinised;
    public event OnBuyFinished onBack;

    /// <summary>
    /// Seconds left until the next automatic reload of a common shop; always written through the
    /// freeCD property so the label stays in step.
    /// </summary>
    private int _freeCD = 0;
    private ShopBase shop;
    /// <summary>
    /// True while a common-shop open, buy or refresh request is pending; the diamond-shop requests
    /// do not set it.
    /// </summary>
    private bool inServer = false;
    /// <summary>
    /// Price of a manual refresh, taken from the last open or refresh reply and checked in
    /// RefreshShop before asking for confirmation.
    /// </summary>
    private int refreshCost = 0;
    /// <summary>
    /// Numeric id of the selected entry, compared with ShopItemBase.itemId as a string or parsed
    /// int; buy requests send it as the item key.
    /// </summary>
    private int selItemID = 0;
    /// <summary>
    /// Grid cell of the selected entry; wrap cells are renamed by updateItem, so after a buy its
    /// name is checked against selItemID before the cell is stamped.
    /// </summary>
    private Transform selItemTrans;
    /// <summary>
    /// Price colour used in updateItem when the player cannot afford an item.
    /// </summary>
    private Color red = new Color(0.733333349f, 0.164705887f, 0.113725491f);
    /// <summary>
    /// Set by SetShop; when false, updateResBar hides the resource bar and stops.
    /// </summary>
    private bool showResBar = true;

    /// <summary>
    /// Looked up by path on every access, so it always reflects the current hierarchy.
    /// </summary>
    private MyWrapContent wrap
    {
        get { return this.transform.Find("rightbox/library/records/Scroll View/WrapContent").GetComponent<MyWrapContent>(); }
    }

    private ResourcesController resController
    {
        get
        {
            return (Util.GetComponetSafe<ResourcesController>(transform.Find("TopRight/ResourcesBar")));
        }
    }

    private int freeCD
    {
        get { return _freeCD; }
        // Negative values are clamped to zero, and the countdown label is rewritten on every set;
        // for example, 3725 seconds shows as 01:02:05.
        set
        {
            _freeCD = value >= 0 ? value : 0;
            TimeSpan freeCDTs = new TimeSpan(0, 0, 0, freeCD);
            string dateStr = string.Format("{0:D2}:{1:D2}:{2:D2}", freeCDTs.Hours, freeCDTs.Minutes, freeCDTs.Seconds);
            Util.Text(this.transform.Find("rightbox/objs_refresh/time"), dateStr);
        }
    }

    void Awake()
    {

    }

    void Start()
    {
        Util.OnClick(transform.Find("TopLeft/btnBack"), delegate (GameObject go)
        {
            OnBack();
        });
        // The shop content stays hidden until the first successful load shows it again.
        setActiveByPaths(false, "leftbox", "rightbox", "Black", "leftbtn", "rightbtn", "TopLeft", "TopRight");

        // Runs cdTimeReduce once per second, starting at once.
        InvokeRepeating("cdTimeReduce", 0f, 1f);
    }

    void OnEnable()
    {
        // Refreshes the resource bar each time the panel is shown again.
        if (this.resController != null)
        {
            this.resController.DoUpdate();
        }
    }

    private void cdTimeReduce()
    {
        // Activity shops skip the countdown and reload themselves once the server clock reaches
        // nextUpdateTime, rebuilding the grid with updateShop(true).
        if (shop != null && shop.shopType == ShopBase.ShopType.Activity && gameObject.activeInHierarchy)
        {
            if (TimeManager.Instance.NowIntServer >= shop.nextUpdateTime)
            {
                openDiamondShop(delegate (object[] objs)
                {
                    updateShop(true);
                });
            }
            return;
        }
       
        // Because the setter clamps at zero, a counter already at 0 stays 0, so the reload below
        // is tried on every tick while no request is pending. SetShop sets it to 0 so a common
        // shop loads on the next tick.
        freeCD--;
        if (freeCD == 0 && gameObject.activeInHierarchy && !inServer)
        {
            // With no shop set, a common shop with id 102 is created so the tick can still load
            // one.
            if (shop == null)
            {
                shop = new ShopForCommon(102);
            }
            if(shop == null)
            {
                return;
            }
            // On success the hidden panels are shown, the countdown restarts from refreshcd and
            // the first item is selected; on failure the panel closes through OnBack.
            inServer = true;
            this.openShop(this.shop.shopId, delegate (object[] objs)
            {
                inServer = false;
                setActiveByPaths(true, "leftbox", "rightbox", "Black", "TopLeft", "TopRight");
                CommandDataObjects.ShopOpenResponce response = objs[0] as CommandDataObjects.ShopOpenResponce;
                updateRefreshPanel(response.freetms, response.cost, response.refreshcd);
                updateShop(true);
                updateResBar();
            }, delegate (object[] objs)
            {
                inServer = false;
                OnBack();
            });
        }
    }

    private void updateRefreshPanel(int freeTms, int cost, int refreshCD)
    {
        // With freeTms at 0 the refresh cost number is shown, otherwise the text for key
        // str_10011.
        Util.Text(this.transform.Find("rightbox/objs_refresh/price"), freeTms == 0 ? cost + string.Empty : StrUtil.GetText("str_10011"));
        Util.Text(this.transform.Find("rightbox/bg/Label"), this.shop.name);
        Util.SpriteName(transform.Find("rightbox/objs_refresh/price/Sprite"), Util.ResSpriteName(shop.costType));

        // A shop whose refreshCount is 0 hides both the refresh button and its price.
        bool btnIsActive = this.shop.refreshCount != 0;
        Util.SetActiveSafe(transform.Find("rightbox/objs_refresh/btn"), btnIsActive);
        Util.SetActiveSafe(transform.Find("rightbox/objs_refresh/price"), btnIsActive);

        this.freeCD = refreshCD;
    }

    private void updateShop(bool resetSelItem)
    {
        // With resetSelItem the first cell and first item are selected and the grid scrolls back
        // to the start, so shopItems must hold at least one item.
        initWrapConfig();
        if (resetSelItem)
        {
            selectItem(this.wrap.transform.Find("item (0)"), int.Parse(shop.shopItems[0].itemId));
            this.wrap.ResetPosition();
        }
        if (resController != null)
        {
            resController.DoUpdate();
        }

        // The refresh panel belongs to common shops and the shop-time label to activity shops;
        // each is hidden for the other type.
        Util.SetActiveSafe(transform.Find("rightbox/objs_refresh"), this.shop.shopType == ShopBase.ShopType.Common);
        Util.SetActiveSafe(transform.Find("rightbox/lb_shopTime"), this.shop.shopType == ShopBase.ShopType.Activity);
        Util.Text(transform.Find("rightbox/lb_shopTime"), shop.shopTimeTip);
    }

    private void updateResBar()
    {
        if (shop == null)
        {
            return;
        }
        if (resController == null)
        {
            return;
        }
        resController.gameObject.SetActive(showResBar);
        if (!showResBar)
        {
            return;
        }
        // Shop ids not listed below leave the list empty. An activity shop afterwards gets Diamond
        // alone, whatever its id.
        List<ResType> resTypes = new List<ResType>();
        switch (shop.shopId)
        {
            case 104:
                { 

                    resTypes = new List<ResType> { ResType.PvpPoint, ResType.Diamond };
                }
                break;
            case 105:
                {
                    resTypes = new List<ResType> { ResType.Ap, ResType.SuLaPoint, ResType.Gold };
                }
                break;
            case 103:
                {
                    resTypes = new List<ResType> { ResType.GuildPoint, ResType.Gold, ResType.Diamond };
                }
                break;
            case 202:
                {
                    resTypes = new List<ResType> { ResType.TowerCoin, ResType.Diamond};
                }
                break;
        }
        if(this.shop.shopType == ShopBase.ShopType.Activity)
        {
            resTypes = new List<ResType> { ResType.Diamond};
        }
        resController.ResetResType(resTypes, ResourcesController.PanelType.Normal);
    }

    private void updateIcon(int id, Transform iconTs)
    {
        // Finds the item by parsed numeric id and passes its type, id and count to
        // Util.updateAwardBox; an unknown id or a missing icon leaves the box unchanged.
        ShopItemBase itemInf = shop.shopItems.Find(delegate (ShopItemBase s) { return int.Parse(s.itemId) == id; });
        if (itemInf == null)
        {
            return;
        }
        if(iconTs == null)
        {
            return;
        }

        Util.updateAwardBox(iconTs, new List<int> { (int)itemInf.detail.type, itemInf.detail.id, itemInf.detail.num });
    }

    private void updateItemDetailInfo(int id)
    {
        Transform leftBox = this.transform.Find("leftbox");
        // Matches by string, so id 7 finds itemId "7" but not "07".
        ShopItemBase itemInf = shop.shopItems.Find(delegate (ShopItemBase s) { return s.itemId == id.ToString(); });
        if (leftBox == null || itemInf == null)
        {
            return;
        }

        updateIcon(int.Parse(itemInf.itemId), leftBox.Find("item"));
        Util.Text(leftBox.Find("name"), itemInf.name);
        Util.Text(leftBox.Find("price"), itemInf.price);
        Util.SpriteName(leftBox.Find("price/Sprite"), Util.ResSpriteName(itemInf.costType));
        Util.Text(leftBox.Find("detail"), itemInf.desc);
    }


    private void initWrapConfig()
    {
        // Sets the cell count to the item count, then installs the fill callback before asking for
        // a redraw, so every visible cell is filled from the current list.
        this.wrap.ResetIndex(shop.shopItems.Count);

        this.wrap.onInitializeItem = delegate (GameObject go, int i, int r)
        {
            // The negated row value is the list index: r = -2 fills the cell with shopItems[2].
            updateItem(go.transform, -r);
        };
        this.wrap.UpdateAllItem();
    }

    private void updateItem(Transform itemTs, int itemID)
    {
        if (itemTs == null)
        {
            return;
        }
        // Indexes outside the list hide the cell's children instead of filling them.
        bool isObjs = itemID >= 0 && itemID < shop.shopItems.Count;
        NGUITools.SetActiveChildren(itemTs.gameObject, isObjs);
        if (isObjs)
        {
            ShopItemBase itemInf = shop.shopItems[itemID];
            int id = 0;
            // A non-numeric itemId stops here, after the children were already made visible.
            if (!int.TryParse(itemInf.itemId, out id))
            {
                return;
            }

            // The discount labels are only written when discount is set; otherwise the cell keeps
            // whatever text it had from an earlier item.
            bool hasDiscount = itemInf.discount;
            int priceToPay = itemInf.price;
            if (hasDiscount)
            {
                Util.Text(itemTs.Find("offPrice"), itemInf.discountTip);
                Util.Text(itemTs.Find("price (1)"), itemInf.originPrice);
            }
            // The cell is renamed to the item id so BuyShopItem can match it against selItemID.
            itemTs.name = itemInf.itemId;
            Util.Text(itemTs.Find("price"), priceToPay);
            Util.Text(itemTs.Find("name"), itemInf.name);
            
            // Shows the price in red when the player's count of the cost resource is below it; for
            // example, 40 owned against a price of 50.
            Util.GetComponetSafe<UILabel>(itemTs.Find("price")).color = Util.ResCount(itemInf.costType) >= priceToPay ? Color.black : red;
            Util.SetActiveSafe(itemTs.Find("selected"), int.Parse(itemInf.itemId) == selItemID);
            updateIcon(int.Parse(itemInf.itemId), itemTs.Find("item"));
            
            itemState state;
            // Sold out takes priority over locked, so an item with soldOut 1 and unlock 0 counts
            // as SoldOut.
            if (itemInf.soldOut == 1)
            {
                state = itemState.SoldOut;
            }
            else if (itemInf.unlock == 0)
            {
                state = itemState.Lock;
            }
            else
            {
                state = itemState.Sold;
            }

            Util.Text(itemTs.Find("lb_leftNum"), itemInf.leftCountTip);

            Util.Text(itemTs.Find("lockLV"), itemInf.lockTip);
            Util.SpriteName(itemTs.Find("price/Sprite"), Util.ResSpriteName(itemInf.costType));
            
            Util.DoTexture(itemTs.Find("icon"), "language/" + (itemInf.detail.type == ItemType.Skin ? "icon_goumai" : "icon_lingqu"), false, false);

            Util.GetComponetSafe<UILabel>(itemTs.Find("name")).color = state != itemState.Lock ? new Color(0.2196078f, 0f, 0f) : Color.black;
            // Sold-out cells hide all price labels and show the stamp icon. Discount labels appear
            // only when the item is discounted and not sold out. The lock label appears only for
            // locked items.
            Util.SetActiveSafe(itemTs.Find("price"), state != itemState.SoldOut);
            Util.SetActiveSafe(itemTs.Find("price (1)"), state != itemState.SoldOut ? hasDiscount : false);
            Util.SetActiveSafe(itemTs.Find("offPrice"), state != itemState.SoldOut ? hasDiscount : false);
            Util.SetActiveSafe(itemTs.Find("icon"), state == itemState.SoldOut);
            Util.SetActiveSafe(itemTs.Find("lockLV"), state == itemState.Lock);
            // The click handler is set again on each redraw, and its closure captures this item so
            // a click selects it.
            Util.OnClick(itemTs, delegate (GameObject go)
            {
                selectItem(itemTs, int.Parse(itemInf.itemId));
            }, false);
        }
    }

    /// <param name="id">shop_id</param>
    public void SetShop(ShopBase.ShopType shopType, int id, bool showResBar)
    {
        this.showResBar = showResBar;
        // Switching to a different shop id hides the content until the new shop's data arrives.
        if (shop != null && id != shop.shopId)
        {
            setActiveByPaths(false, "leftbox", "rightbox", "Black", "leftbtn", "rightbtn", "TopLeft", "TopRight");
        }
        Transform buyBtn = transform.Find("leftbox/btn");
        // A common shop is only created here. Its items load on the next cdTimeReduce tick because
        // freeCD is set to 0. An activity shop is fetched at once.
        if (shopType == ShopBase.ShopType.Common)
        {
            shop = new ShopForCommon(id);
            this.freeCD = 0;
            // The buy button's handler goes through Util.OnClickBtn on every call: BuyShopItem for
            // common shops, buyDiamondShopItem for activity shops.
            Util.OnClickBtn(buyBtn, delegate ()
            {
                BuyShopItem(buyBtn.gameObject);
            });
        }
        else
        {
            openDiamondShop(delegate (object[] objs)
            {
                setActiveByPaths(true, "leftbox", "rightbox", "Black", "TopLeft", "TopRight");
                updateShop(true);
                updateResBar();
            });
            Util.OnClickBtn(buyBtn, delegate () 
            {
                buyDiamondShopItem();
            });
        }

        
    }

    public void BuyShopItem(GameObject go)
    {
        // Ignored while a request is pending, so a double click cannot send two purchases.
        if (inServer)
        {
            return;
        }

        ShopItemBase item = shop.shopItems.Find(delegate (ShopItemBase s) { return s.itemId == this.selItemID.ToString(); });
        if (item == null)
        {
            return;
        }
        // Builds the request first; it is run below only after the checks pass, and for diamond
        // prices only after the player confirms.
        System.Action doBuy = delegate ()
        {
            inServer = true;

            // Runs on ServerSender rather than this component, so the reply is still handled if
            // this panel is deactivated meanwhile; UI work in the reply is guarded by
            // Util.GoExist(this).
            ServerSender.Instance.StartCoroutine(ServerCommand.create(CommandDataObjects.Command.ShopBuy, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue("shop_key", shop.shopId)
                .addPostValue("item_key", selItemID)
            .send<CommandDataObjects.ShopBuyResponce>(delegate (int code, CommandDataObjects.ShopBuyResponce obj)
            {
                inServer = false;
                if (code == 0)
                {
                    // On code 0 the player's currencies are overwritten with the reply's values
                    // before buyFinised reports the new coin value.
                    PlayerData.Instance.badge = obj.badge;
                    PlayerData.Instance.coin = obj.coin;
                    PlayerData.Instance.sulaCoin = obj.sula_coin;
                    PlayerData.Instance.towerCoin = obj.towerleague_coin;
                    if (buyFinised != null)
                    {
                        buyFinised(obj.coin);
                    }
                    PlayerData.Instance.addLoot(obj.eqplist);
                    PlayerData.Instance.addLoot(obj.itemlist);
                    PlayerData.Instance.addLoot(obj.herolist);
                    PlayerData.Instance.SetItemNum(obj.item_coin_list);
                    GameObject go1;
                    if (Util.GoExist(this))
                    {
                        go1 = Util.CardAvg(obj.herolist);
                        if (OnCardAvg != null)
                        {
                            OnCardAvg(go1);
                        }
                    }
                    
                    // Joins positive hero ids with commas and drops the trailing one; heroes 12
                    // and 7 give "12,7," and then "12,7".
                    string heroids = string.Empty;
                    foreach (CommandDataObjects.PveGetHero heroInf in obj.herolist)
                    {
                        if (heroInf.heroid > 0)
                        {
                            heroids += heroInf.heroid + ",";
                        }
                    }
                    if(heroids != string.Empty)
                    {
                        heroids = heroids.Substring(0, heroids.Length - 1);

                        getHeroInfo(heroids,delegate (object[] ones)
                        {
                            CommandDataObjects.HeroOneInfoResponce herosResponce = ones[0] as CommandDataObjects.HeroOneInfoResponce;
                            PlayerData.Instance.SetHeroAll(herosResponce.heros, true);

                        });
                    }
                        
                    // The local counters change here, while soldOut keeps the value the item
                    // already held.
                    if (item != null)
                    {
                        item.buyTmsLeft -= 1;
                        item.boughtTms++;
                    }
                    Util.Tip(StrUtil.GetText("str_10171"));
                    if(Util.GoExist(this))
                    {
                        wrap.UpdateAllItem();
                        if (buyFinisedVoid != null)
                        {
                            buyFinisedVoid();
                        }
                        if (this.resController != null)
                        {
                            this.resController.DoUpdate();
                        }
                    }
                    // Stamps the selected cell only if it still shows the bought item; a reused
                    // cell now carrying another id is left alone.
                    if (this.selItemTrans != null && this.selItemTrans.name == selItemID.ToString()
                        && item.soldOut == 1)
                    {
                        StampLayer.Set(selItemTrans.Find("icon"));
                    }
                    
                }
            }
            , go.transform));
        };

        int totalPrice = item.price;
        // Checks run in order: locked, sold out, not enough of the cost resource. Each failing
        // check only shows a tip.
        if (item.unlock == 0)
        {
            Util.Tip(StrUtil.GetText("str_10172"));
        }
        else if (item.soldOut == 1)
        {
            Util.Tip(StrUtil.GetText("str_10173"));
        }
        else if (Util.ResCount(item.costType) < totalPrice)
        {
            Util.Tip(StrUtil.GetText("str_10174", Util.ResName(item.costType)));
        }
        else
        {
            // Diamond prices ask for confirmation through Util.Alert with the price; other
            // currencies buy at once.
            if (item.costType == ResType.Diamond)
            {
                Util.Alert(StrUtil.GetText("str_10175", item.price, Util.ResName(item.costType)), true, doBuy);
            }
            else
            {
                doBuy();
            }
        }
    }

    public void RefreshShop(GameObject go)
    {
        // Ignored while a request is pending.
        if (inServer)
        {
            return;
        }

        Action doRefresh = delegate ()
        {
            inServer = true;
            ServerSender.Instance.StartCoroutine(
            ServerCommand.create(CommandDataObjects.Command.ShopRefresh, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue("shop_key", shop.shopId)
            .send<CommandDataObjects.ShopRefreshResponce>(delegate (int code, CommandDataObjects.ShopRefreshResponce obj)
            {
                inServer = false;
                if (code == 0)
                {
                    // The reply's list replaces all items. updateShop(false) then redraws the grid
                    // but keeps the current selection.
                    shop.shopItems = ShopItemBase.ParseItemList(obj.items);
                    refreshCost = obj.cost;

                    PVPManager.Instance.level = obj.pvp;
                    PlayerData.Instance.badge = obj.badge;
                    PlayerData.Instance.guildLv = obj.guild;
                    PlayerData.Instance.coin = obj.coin;
                    PlayerData.Instance.sulaCoin = obj.sula_coin;
                    PlayerData.Instance.towerCoin = obj.towerleague_coin;
                    PlayerData.Instance.SetItemNum(obj.item_coin_list);
                    if (Util.GoExist(this))
                    {
                        updateRefreshPanel(obj.freetms, obj.cost, obj.refreshcd);
                        updateShop(false);

                        if (buyFinised != null)
                        {
                            buyFinised(obj.coin);
                        }
                        if (buyFinisedVoid != null)
                        {
                            buyFinisedVoid();
                        }

                        Util.Tip(StrUtil.GetText("str_10457"));
                        if (this.resController != null)
                        {
                            this.resController.DoUpdate();
                        }
                    }

                }
            }, go.transform));
        };

        // An unaffordable refresh only shows a tip. Otherwise the player confirms the refreshCost
        // price before doRefresh sends the request.
        if (Util.ResCount(shop.costType) < refreshCost)
        {
            Util.Tip(StrUtil.GetText("str_10174", Util.ResName(shop.costType)));
        }
        else
        {
            Util.Alert(StrUtil.GetText("str_10456", refreshCost, Util.ResName(shop.costType)), true, delegate ()
            {
                doRefresh();

            });
        }
    }

    public void OnBack()
    {
        // Closing waits for any pending request so its reply does not land on a hidden panel.
        if (inServer)
        {
            return;
        }
        // OnClose fires before the panel is deactivated; onBack fires after, with 0.
        if (OnClose != null)
        {
            OnClose();
        }
        if (HelixSingleton<SceneMgr>.Instance.current == GScene.Main)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
        if (this.onBack != null)
        {
            onBack(0);
        }
    }

    private void selectItem(Transform itemTs, int itemID)
    {
        if (itemTs == null)
        {
            return;
        }
        // Stores the id and cell, then shows the "selected" marker on this cell alone by walking
        // every sibling in the grid.
        selItemID = itemID;
        selItemTrans = itemTs;
        for (int i = 0; i < itemTs.parent.childCount; i++)
        {
            Transform other = itemTs.parent.GetChild(i);
            if (other != null)
            {
                Util.SetActiveSafe(other.Find("selected"), other == itemTs);
            }
        }

        // Refreshes the left detail box for the new selection.
        updateItemDetailInfo(itemID);
    }


    /// <summary>
    /// Paths that do not resolve are skipped, so callers can list optional parts.
    /// </summary>
    private void setActiveByPaths(bool show, params string[] paths)
    {
        foreach (string path in paths)
        {
            Transform ts = transform.Find(path);
            if (ts != null)
            {
                ts.gameObject.SetActive(show);
            }
        }
    }

    /// <summary>
    /// Callbacks get the reply object as param[0] when one is passed, and an empty array otherwise.
    /// </summary>
    private delegate void ClientDoHandler(params object[] param);

    /// <summary>
    /// Runs on this component. On code 0 it writes the items and refresh cost into the current
    /// shop, so shop must already be set, then copies player values and passes the reply to
    /// clientDo. Any other code calls failDo with no arguments.
    /// </summary>
    private Coroutine openShop(int id, ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
        return StartCoroutine(
            ServerCommand.create(CommandDataObjects.Command.ShopOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue("shop_key", id)
        .send<CommandDataObjects.ShopOpenResponce>(delegate (int code, CommandDataObjects.ShopOpenResponce obj)
        {
            if (code == 0)
            {
                this.shop.shopItems = ShopItemBase.ParseItemList(obj.items);
                refreshCost = obj.cost;

                PVPManager.Instance.level = obj.pvp;
                PlayerData.Instance.badge = obj.badge;
                PlayerData.Instance.guildLv = obj.guild;
                PlayerData.Instance.coin = obj.coin;
                PlayerData.Instance.sulaCoin = obj.sula_coin;
                PlayerData.Instance.towerCoin = obj.towerleague_coin;
                PlayerData.Instance.SetItemNum(obj.item_coin_list);

                if (clientDo != null)
                {
                    clientDo(new object[] { obj });
                }
            }
            else
            {
                if (failDo != null)
                {
                    failDo();
                }
            }
        }));
    }

    /// <summary>
    /// Replaces shop with a new ShopForActivity and sorts the items by descending order, so order 5
    /// comes before order 2. clientDo gets an empty argument array. A non-zero code calls nothing.
    /// </summary>
    private void openDiamondShop(ClientDoHandler clientDo = null)
    {
        StartCoroutine(
            ServerCommand.create(CommandDataObjects.Command.DimaondstoreInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
        .send<CommandDataObjects.DimaondstoreInfoResponce>(delegate (int code, CommandDataObjects.DimaondstoreInfoResponce obj)
        {
            if (code == 0)
            {
                this.shop = new ShopForActivity();
                shop.shopItems = ShopItemBase.ParseItemList(obj.product_list);

                shop.shopItems.Sort(delegate (ShopItemBase x, ShopItemBase y)
                {
                    return x.order <= y.order ? 1 : -1;
                });

                if (clientDo != null)
                {
                    clientDo();
                }
            }
        }));
    }

    private void buyDiamondShopItem(ClientDoHandler clientDo = null)
    {
        // Sends selItemID without BuyShopItem's local checks or the inServer guard; the loot is
        // granted before the item is looked up locally.
        StartCoroutine(
            ServerCommand.create(CommandDataObjects.Command.DimaondstoreBuy, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue("id", this.selItemID)
        .send<CommandDataObjects.DimaondstoreBuyResponce>(delegate (int code, CommandDataObjects.DimaondstoreBuyResponce obj)
        {
            if (code == 0)
            {
                PlayerData.Instance.addLoot(obj.eqplist);
                PlayerData.Instance.addLoot(obj.itemlist);
                PlayerData.Instance.addLoot(obj.herolist);
                GameObject go1;
                if (Util.GoExist(this))
                {
                    go1 = Util.CardAvg(obj.herolist);
                    if (OnCardAvg != null)
                    {
                        OnCardAvg(go1);
                    }
                }

                string heroids = string.Empty;
                foreach (CommandDataObjects.PveGetHero heroInf in obj.herolist)
                {
                    if (heroInf.heroid > 0)
                    {
                        heroids += heroInf.heroid + ",";
                    }
                }
                if (heroids != string.Empty)
                {
                    heroids = heroids.Substring(0, heroids.Length - 1);

                    getHeroInfo(heroids, delegate (object[] ones)
                    {
                        CommandDataObjects.HeroOneInfoResponce herosResponce = ones[0] as CommandDataObjects.HeroOneInfoResponce;
                        PlayerData.Instance.SetHeroAll(herosResponce.heros, true);

                    });
                }

                ShopItemBase item = shop.shopItems.Find(delegate (ShopItemBase s) { return s.itemId == selItemID.ToString(); });
                if (item == null)
                {
                    // A missing local item skips the counter, the UI refresh, the stamp and
                    // clientDo.
                    return;
                }
                if (item != null)
                {
                    // Only boughtTms is raised here, since activity items have no buyTmsLeft
                    // update.
                    item.boughtTms++;
                }
                Util.Tip(StrUtil.GetText("str_10171"));
                if (Util.GoExist(this))
                {
                    wrap.UpdateAllItem();
                    if (buyFinisedVoid != null)
                    {
                        buyFinisedVoid();
                    }
                    if (this.resController != null)
                    {
                        this.resController.DoUpdate();
                    }
                }
                if (this.selItemTrans != null && this.selItemTrans.name == selItemID.ToString()
                    && item.soldOut == 1)
                {
                    StampLayer.Set(selItemTrans.Find("icon"));
                }

                if (clientDo != null)
                {
                    clientDo();
                }
            }
        }));
    }

    /// <summary>
    /// ids is a comma-separated list such as "12,7". On code 0 PlayerData gets the heroes before
    /// clientDo, which receives the reply as objs[0].
    /// </summary>
    private void getHeroInfo(string ids, ClientDoHandler clientDo = null)
    {
        ServerSender.Instance.StartCoroutine(
            ServerCommand.create(CommandDataObjects.Command.HeroOneInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue("heroids", ids)
        .send<CommandDataObjects.HeroOneInfoResponce>(delegate (int code, CommandDataObjects.HeroOneInfoResponce obj)
        {
            if (code == 0)
            {
                PlayerData.Instance.SetHeroAll(obj.heros, true);

                if (clientDo != null)
                {
                    clientDo(new object[] { obj });
                }
            }
        }));
    }

    /// <summary>
    /// Display state of a grid cell, chosen in updateItem.
    /// </summary>
    private enum itemState { Sold, SoldOut, Lock }

    public delegate void VoidHandler();
    public delegate void GameObjectHandler(GameObject go);
    public delegate void OnBuyFinishedVoid();
    public delegate void OnBuyFinished(int coin);
}
