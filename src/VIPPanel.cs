/*
 * Shows the player's VIP level, progress towards the next level and a scrolling list of
 * purchasable items, and runs the in-app purchase flow. Start asks the server for VIP state,
 * stores it in static fields and keeps the panel hidden until queryProducts either refreshes it
 * directly or asks the SDK for store prices, whose success or failure events refresh it. Clicking
 * an item calls paySDK, which gets an order id from the server and passes a JSON payload to the
 * SDK. A successful SDK_PAY callback blocks input until PayListener reports the server result, and
 * then _receiveDiamond redraws. Event handlers are registered in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VIPPanel : MonoBehaviour
{
    /// <summary>
    /// Spinner returned by Util.showWait; uiWait(false) destroys it and clears the reference.
    /// </summary>
    GameObject wait;
    /// <summary>
    /// Progress fraction within the current level, saved in OnDisable and passed to updateExpSlide
    /// as the start value, so the next opening animates from the old position.
    /// </summary>
    float preExpRatio = 0f;
    /// <summary>
    /// Level-up count passed to updateExpSlide; OnDisable resets it to 0.
    /// </summary>
    int vipLvadd = 0;

    //以下是服务器数据
    static int vipItemsCount = 0;
    public static int vipExpPre = 0;
    /// <summary>
    /// Total accumulated exp from the server, compared against the cumulative per-level thresholds
    /// in Data.Vip.exp.
    /// </summary>
    public static int vipExp;
    public static string vipPurchaseId;
    public static int vipLeft;
    public static string feedListStr;
    public static Dictionary<string, string> realPrice = new Dictionary<string, string>();//string 是Ios id ,second是国人民币。


    public static int vip_overage20 = 0;//是否是成年玩家0，1，2,3


    /// <summary>
    /// Scans every key of the VIP table on each access; Max on an empty key list throws.
    /// </summary>
    int vipLevelMax
    {
        get
        {
            List<int> keys = Data.Vip.items.Keys.ToList();
            int Max = keys.Max();
            return Max;
        }
    }

    int vipLevelMin
    {
        get
        {
            List<int> keys = Data.Vip.items.Keys.ToList();
            int Min = keys.Min();
            return Min;
        }
    }

    /// <summary>
    /// Stored on PlayerData so other screens read the same level.
    /// </summary>
    public static int vipLevel
    {
        set
        {
            PlayerData.Instance.vip = value;
        }
        get
        {
            return PlayerData.Instance.vip;
        }
    }

    /// <summary>
    /// Looked up by hierarchy path on every access.
    /// </summary>
    MyWrapContent wrap
    {
        get
        {
            return transform.Find("library/Items/Scroll View/WrapContent").GetComponent<MyWrapContent>();
        }
    }

    /// <summary>
    /// Handlers are registered here, before Start sends its request, so SDK events raised later
    /// reach this panel. The item count assumes purchase ids run from 1 to Count.
    /// </summary>
    void Awake()
    {
        registerEvents();
        
        if (Data.Purchase.items == null)
        {
            Data.Purchase.create(0);
        }
        vipItemsCount = Data.Purchase.items.Count;
    }

    void OnDestroy()
    {
        unRegisterEvents();
    }

    /// <summary>
    /// The panel stays hidden after a non-zero response code, because only the success branch calls
    /// queryProducts, which is what shows it.
    /// </summary>
    void Start()
    {
        //获取vip登录信息
        StartCoroutine(ServerCommand.create(CommandDataObjects.Command.VipOpen, ServerCommand.URLType.Game).send<CommandDataObjects.VipOpenResponce>((code, obj) => {
            if (code == 0)
            {
                vip_overage20 = obj.over_20age;

                VIPPanel.vipLevel = obj.vip;
                vipExp = obj.viptotalexp;
                vipPurchaseId = obj.monthcard_purchaseid;
                vipLeft = obj.monthcard_leftday;
                feedListStr = obj.feed_list;
                refreshUI(false);
                queryProducts();

                gameObject.AddComponent<VipOverage20>();
            }
        }));
    }

    /// <summary>
    /// On first activation this runs before Start's reply arrives, so it draws from whatever the
    /// static fields already hold.
    /// </summary>
    void OnEnable()
    {
        updateTitleBar();
        initWrapConfig();
    }

    /// <summary>
    /// Example: thresholds 100 and 300 with vipExp 250 give (250 - 100) / (300 - 100) = 0.75; at
    /// max level the ratio is 1.
    /// </summary>
    void OnDisable()
    {
        int lvExpBegin = getVipExpNeedForLvUp(vipLevel - 1);
        int lvExpEnd = getVipExpNeedForLvUp(vipLevel);

        preExpRatio = vipLevel != vipLevelMax ? ((float)vipExp - (float)lvExpBegin) / ((float)lvExpEnd - (float)lvExpBegin) : 1f;
        vipLvadd = 0;
    }

    /// <summary>
    /// Checked every frame: while the "kbn" source plays the recharge voice, background music drops
    /// to 0.1, and otherwise it returns to the configured BgmVolume.
    /// </summary>
    void Update()
    {
        // 贵宾升级语音播放时降低背景音乐音量。
        AudioSource source = transform.Find("kbn").GetComponetSafe<AudioSource>();
        if (source != null)
        {
            AudioManager.Instance.setBGMVolume(source.isPlaying ? 0.1f : AudioManager.Instance.BgmVolume);
        }
    }

    /// <summary>
    /// Clamps out-of-range levels to the table ends: with max 15, level 16 returns level 15 data,
    /// which is how the "next level" display works at the top. A gap inside the range is logged and
    /// still passed to create.
    /// </summary>
    Data.Vip getVIPInf(int lv)
    {
        if (Data.Vip.items.ContainsKey(lv))
        {
            return Data.Vip.create(lv);
        }
        if (lv > vipLevelMax)
        {
            return Data.Vip.create(vipLevelMax);
        }
        if (lv < vipLevelMin)
        {
            return Data.Vip.create(vipLevelMin);
        }
        Debug.LogError(string.Format("cant find data of vip {0}, and it is between {1} and {2}.", lv, vipLevelMin, vipLevelMax));
        return Data.Vip.create(lv);
    }

    /// <summary>
    /// Returns the cumulative exp that ends level lv; any level below the minimum gives 0, so the
    /// lowest level's range starts at 0 exp.
    /// </summary>
    int getVipExpNeedForLvUp(int lv)
    {
        if (lv < vipLevelMin)
        {
            return 0;
        }

        return getVIPInf(lv).exp;
    }

    /// <summary>
    /// On the Apple path the query is "serverid;id1,id2,...;mark", with the trailing comma trimmed.
    /// The UI is shown later by the SDK_ProductInfo or SDK_ProductInfoFail handler. Other platforms
    /// show it at once.
    /// </summary>
    void queryProducts()
    {
        // 苹果端需要拉取充值列表。
        if (GameConfig.Config.sub == 5)
        {
            string productIds = string.Empty;
            foreach (var kv in Data.Purchase.items)
            {
                productIds += kv.Value.ios_id + ",";
            }
            productIds = productIds.Substring(0, productIds.Length - 1);
            string queryString = PlayerData.Instance.serverid + ";" + productIds + ";mark";
            SDKManager.instance.QueryProducts(queryString);
        }
        else
        {
            this.refreshUI(true);
        }
    }

    /// <summary>
    /// Parses feedListStr as "id:count;id:count": for "3:1;5:2", id 5 returns 2. Entries without a
    /// colon are skipped, and a duplicate id or non-numeric part throws, which is caught and
    /// returns 0.
    /// </summary>
    int getBuyCount(int id)
    {
        try
        {
            if (feedListStr == null || feedListStr == string.Empty)
            {
                return 0;
            }
            Dictionary<int, int> dic = new Dictionary<int, int>();
            foreach (var item in feedListStr.Split(';').ToList())
            {
                var pair = item.Split(':');
                if (pair.Length > 1)
                {
                    dic.Add(int.Parse(pair[0]), int.Parse(pair[1]));
                }
            }

            if (dic.ContainsKey(id))
            {
                return dic[id];
            }
            return 0;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
            return 0;
        }
    }

    /// <summary>
    /// itemID is the zero-based row index, and rows outside the item count are left untouched.
    /// Labels and tags are cleared first because the wrap content reuses row objects.
    /// </summary>
    void updateItem(Transform itemTs, int itemID)
    {
        if (itemID < 0 || itemID >= vipItemsCount)
        {
            return;
        }
        Data.Purchase purchaseData = Data.Purchase.create(itemID + 1);// id从1开始，spring列表是从0开始的

        itemTs.Find("Label_1").Text(purchaseData.name);
        itemTs.Find("Label_2").Text(string.Empty);
        itemTs.Find("Label_3").Text(string.Empty);

        itemTs.Find("icon").DoTexture("award/" + purchaseData.pic_main, false, false);
        // 标签
        itemTs.Find("tag_1").SetActiveSafe(false);
        itemTs.Find("tag_2").SetActiveSafe(false);

        // A "0" entry in pic_attach means no tag is shown.
        if (purchaseData.pic_attach.Count > 0 && purchaseData.pic_attach[0] != "0")
        {
            itemTs.Find("tag_1").SetActiveSafe(true);
            itemTs.Find("tag_1").SpriteName("tag_yellow");
            itemTs.Find("tag_1/Label").Text(purchaseData.pic_attach[0]);
        }
        if (purchaseData.pic_attach.Count > 1 && purchaseData.pic_attach[1] != "0")
        {
            itemTs.Find("tag_2").SetActiveSafe(true);
            itemTs.Find("tag_1").SpriteName("tag_yellow");
            itemTs.Find("tag_2/Label").Text(purchaseData.pic_attach[1]);
        }

        // Index 1 of diamond_present selects the text: 1 shows str_10189 with index 0, and a value
        // above 1 shows str_10190 with both values.
        if (purchaseData.diamond_present[1] == 1)    // 满足首次
        {
            itemTs.Find("Label_2").Text(StrUtil.GetText("str_10189", purchaseData.diamond_present[0]));
        }
        else if (purchaseData.diamond_present[1] > 1)
        {
            itemTs.Find("Label_3").Text(StrUtil.GetText("str_10190", purchaseData.diamond_present[1], purchaseData.diamond_present[0]));
        }

        if (purchaseData.item_type == 3)	// 是月卡
        {
            if (vipLeft > purchaseData.type_data[1])
            {
                itemTs.Find("btn/Normal/Sprite").SpriteName("btn_back_blue_up2");
            }
            // While days remain, Label_3 shows the days left and the diamond amount instead of the
            // bonus text.
            if (vipLeft > 0)
            {
                itemTs.Find("Label_3").Text(StrUtil.GetText("str_10188", vipLeft, purchaseData.diamond_present[0]));
            }
        }

        // 需要更新红点
        if (purchaseData.item_type == 2)
        {
            // 单笔购买
            bool hitDay = this.getBuyCount(purchaseData.ID) < purchaseData.type_data[0];
            // For type 2, while the buy count is below type_data[0], the tag turns red and Label_3
            // shows diamond_gain * (type_data[1] - 1): gain 60 with type_data[1] of 2 shows 60.
            itemTs.Find("tag_1").SpriteName(hitDay ? "tag_red" : "tag_yellow");
            if (hitDay)
            {
                itemTs.Find("tag_1").SetActiveSafe(true);
                itemTs.Find("tag_2").SetActiveSafe(false);
                itemTs.Find("tag_1/Label").Text(StrUtil.GetText("str_10388"));
                itemTs.Find("Label_3").Text(StrUtil.GetText("str_10389", purchaseData.diamond_gain * (purchaseData.type_data[1] - 1)));
            }
        }

        // Every row's button is re-enabled and reset to red each time it is drawn.
        itemTs.Find("btn").GetComponetSafe<BoxCollider>().enabled = true;
        itemTs.Find("btn/Normal/Sprite").SpriteName("btn_back_red_up");
        Transform btnTs = itemTs.Find("btn");
        // 不同平台显示的数据不同
        btnTs.Find("Normal/Label").Text(Util.getRealPrice(purchaseData));

        // The id is compared as a string because vipPurchaseId is stored as one. The same month
        // card with more than type_data[1] days left shows a tip instead of buying.
        btnTs.OnClick((GameObject go) => {
            int shopId = (itemID + 1);
            Data.Purchase sdkPai = Data.Purchase.create(shopId);
            if (VIPPanel.vipPurchaseId == sdkPai.ID + string.Empty && VIPPanel.vipLeft > sdkPai.type_data[1])
            {
                Util.Tip(StrUtil.GetText("str_10284"), null);
                return;
            }

            this.paySDK(shopId);
        });
    }

    /// <summary>
    /// Optional callback for paySDK, run after the server accepts the order and before the SDK is
    /// called.
    /// </summary>
    private delegate void ClientDoHandler(params object[] param);

    /// <summary>
    /// lvExpEnd is the threshold that ends the current level: with vipExp 250 and end 300 the tip
    /// reports 50 more exp to the next level's name. The progress bar animates from preExpRatio to
    /// the current ratio.
    /// </summary>
    void updateTitleBar()
    {
        Transform titleTs = transform.Find("TitileBar");
        Data.Vip vipInf = getVIPInf(vipLevel);
        Data.Vip vipNextInf = getVIPInf(vipLevel + 1);

        int lvExpBegin = getVipExpNeedForLvUp(vipLevel - 1);
        int lvExpEnd = getVipExpNeedForLvUp(vipLevel);

        titleTs.Find("lv_1").Text(Util.Num2Roman(vipInf.icon_num));
        titleTs.Find("lv_2").Text(Util.Num2Roman(vipNextInf.icon_num));
        titleTs.Find("exp").Text(vipExp + "/" + lvExpEnd);
        titleTs.Find("tips").Text(StrUtil.GetText("str_10192", lvExpEnd - vipExp, StrUtil.GetText(vipNextInf.name)));
        titleTs.Find("lv_1/icon").SpriteName(vipInf.icon);
        titleTs.Find("lv_2/icon").SpriteName(vipNextInf.icon);
        // 进度条变化，vip升级时有动画变化
        titleTs.Find("Progress Bar").updateExpSlide(preExpRatio, vipLevel != vipLevelMax ? ((float)vipExp - (float)lvExpBegin) / ((float)lvExpEnd - (float)lvExpBegin) : 1f, vipLvadd);
        // 最高级时特殊显示
        if (vipLevel >= vipLevelMax)
        {
            titleTs.Find("exp").SetActiveSafe(false);
            titleTs.Find("tips").Text(StrUtil.GetText("str_10283"));
        }
        else
        {
            titleTs.Find("exp").Text(vipExp + "/" + lvExpEnd);
            titleTs.Find("tips").Text(StrUtil.GetText("str_10192", lvExpEnd - vipExp, StrUtil.GetText(vipNextInf.name)));
        }
    }

    /// <summary>
    /// Subscribes a result handler on this object's PayListener and blocks input. Success goes
    /// through _receiveDiamond, which also calls uiWait(false), and failure shows a tip.
    /// </summary>
    void waitServerPayResult()
    {
        PayListener pl = PayListener.Get(gameObject);
        pl.PayResult += (bool success) =>
        {
            if (success)
            {
                _receiveDiamond();
            }
            else
            {
                Util.Tip(StrUtil.GetText("str_10384"), null);
            }
            this.uiWait(false);
        };
        uiWait(true);
    }

    /// <summary>
    /// Disables every BoxCollider under the panel, inactive ones included, so nothing can be
    /// clicked while waiting. Re-enabling switches all of them on regardless of their previous
    /// state.
    /// </summary>
    void uiWait(bool isWait)
    {
        if (isWait)
        {
            this.wait = Util.showWait();
            BoxCollider[] boxes = transform.GetComponentsInChildren<BoxCollider>(true);
            if (boxes != null)
            {
                foreach (var box in boxes)
                {
                    box.enabled = false;
                }
            }
        }
        else
        {
            BoxCollider[] boxes = transform.GetComponentsInChildren<BoxCollider>(true);
            if (boxes != null)
            {
                foreach (var box in boxes)
                {
                    box.enabled = true;
                }
            }

            if (this.wait != null)
            {
                GameObject.Destroy(this.wait);
                this.wait = null;
            }
        }
    }

    /// <summary>
    /// The title bar appears only when PlayerData allows recharge; the library is shown either way.
    /// </summary>
    void refreshUI(bool show = true)
    {
        if (show)
        {
            transform.Find("TitileBar").SetActiveSafe(true && PlayerData.Instance.enableRecharge);
            transform.Find("library").SetActiveSafe(true);
            updateTitleBar();
            initWrapConfig();
        }
        else
        {
            transform.Find("TitileBar").SetActiveSafe(false);
            transform.Find("library").SetActiveSafe(false);
        }
    }

    /// <summary>
    /// r is negated before use, so r values 0, -1, -2 map to items 0, 1, 2; other values fall
    /// outside the range that updateItem accepts.
    /// </summary>
    void initWrapConfig()
    {
        wrap.ResetIndex(vipItemsCount);
        wrap.onInitializeItem += (GameObject go, int i, int r) => {
            this.updateItem(go.transform, -r);
        };
        wrap.UpdateAllItem();
    }

    //  event
    public void registerEvents()
    {
        // Each registration here must be paired with the matching removal in unRegisterEvents.
        EventMgr.Ins.RegistEvent(EvtType.SDK_PAY, _resultPay);
        EventMgr.Ins.RegistEvent(EvtType.VIP_Feed, _receiveDiamond);
        EventMgr.Ins.RegistEvent(EvtType.SDK_ProductInfo, _sdkProductInfo);
        EventMgr.Ins.RegistEvent(EvtType.SDK_ProductInfoFail, _sdkProductInfoFail);
    }

    public void unRegisterEvents()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.SDK_PAY, _resultPay);
        EventMgr.Ins.UnRegistEvent(EvtType.VIP_Feed, _receiveDiamond);
        EventMgr.Ins.UnRegistEvent(EvtType.SDK_ProductInfo, _sdkProductInfo);
        EventMgr.Ins.UnRegistEvent(EvtType.SDK_ProductInfoFail, _sdkProductInfoFail);
    }

	/// <summary>
	/// Same request as Start, but it redraws with show=true and skips the product query.
	/// </summary>
	private void reGetVipInfo() {

		StartCoroutine(ServerCommand.create(CommandDataObjects.Command.VipOpen, ServerCommand.URLType.Game).send<CommandDataObjects.VipOpenResponce>((code, obj) => {
			if (code == 0)
			{
				vip_overage20 = obj.over_20age;
				VIPPanel.vipLevel = obj.vip;
				vipExp = obj.viptotalexp;
				vipPurchaseId = obj.monthcard_purchaseid;
				vipLeft = obj.monthcard_leftday;
				feedListStr = obj.feed_list;
				refreshUI();
			}
		}));
	}

    /// <summary>
    /// args[0] is JSON for SDKCallbackInfo. Only a success code acts, and cancel and fail do
    /// nothing. The this == null check uses Unity's overloaded equality, which is true for a
    /// destroyed object, so callbacks after destruction exit.
    /// </summary>
    private void _resultPay(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        if (args.Length < 1)
        {
            return;
        }
        if (this == null)
        {
            return;
        }

        string info = args[0].ToString();
        Debug.Log("vip pay result: " + info);
        if (string.IsNullOrEmpty(info))
        {
            return;
        }
        SDKCallbackInfo<string> callbackInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<SDKCallbackInfo<string>>(info);
        switch (callbackInfo.errcode)
        {
            case SDKCallbackCode.CODE_PAY_SUCCESS:
                this.waitServerPayResult();
                break;
            case SDKCallbackCode.CODE_PAY_CANCEL:
                break;
            case SDKCallbackCode.CODE_PAY_FAIL:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// When set, its voice clip is played on the "kbn" object as diamonds arrive.
    /// </summary>
    public static Data.Purchase curPurchaseItem;

    /// <summary>
    /// Reached from the VIP_Feed event or a successful server pay result. It redraws from the
    /// static fields without fetching them again.
    /// </summary>
    private void _receiveDiamond(params object[] param)
    {
        Debug.Log("_receiveDiamond 收到钻石");
        if (curPurchaseItem != null)
        {
            AudioManager.Instance.playCharacterSound("se/voice/ch/recharge/" + curPurchaseItem.voice, transform.Find("kbn").gameObject);
        }

        GameActivityFactory.Instance.buyVip = true;
        this.uiWait(false);

        this.refreshUI();
    }

    /// <summary>
    /// Expects entries "id|name|intPrice|display" joined by ';'. Only id and display are stored,
    /// entries with fewer than four parts are ignored, and the first of any duplicate id is kept.
    /// The dictionary is replaced on each call.
    /// </summary>
    private void _sdkProductInfo(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        if (args.Length != 1)
        {
            return;
        }
        if (this == null)
        {
            return;
        }

        string info = args[0].ToString();
        if (string.IsNullOrEmpty(info))
        {
            return;
        }
        realPrice = new Dictionary<string, string>();
        string[] query = info.Split(';');
        foreach (var content in query)
        {
            string[] perStr = content.Split('|');
            if (perStr.Length > 3)
            {
                string id = perStr[0];
                string name = perStr[1];
                string realIntPrice = perStr[2];
                string value = perStr[3];
                if (!realPrice.ContainsKey(id))
                {
                    realPrice.Add(id, value);
                }
            }
        }

        this.refreshUI();
    }

    /// <summary>
    /// The panel is still shown, with prices from Util.getRealPrice and the current realPrice
    /// contents.
    /// </summary>
    private void _sdkProductInfoFail(params object[] args)
    {
        this.refreshUI();
    }

    /// <summary>
    /// Does nothing when the panel has no VIPPrivilege child; otherwise it opens it at the current
    /// level.
    /// </summary>
    public void ShowPrivilege()
    {
        Transform vp = transform.Find("VIPPrivilege");
        if (vp == null)
        {
            return;
        }
        vp.gameObject.SetActive(true);
        vp.GetComponent<VIPPrivilegePanel>().setCurLevel(vipLevel);
    }

    /// <summary>
    /// Called when [back click].
    /// </summary>
    public void OnBack()
    {
        HelixSingleton<SceneMgr>.Instance.Pop();
    }

    /// <summary>
    /// The server creates an order for the purchase id and device idfa. Its orderid fills both
    /// extension and OrderId in the payload sent to SDKManager.onPurchase, and any other response
    /// code stops there.
    /// </summary>
    void paySDK(int id, ClientDoHandler clientDo = null)
    {
        Data.Purchase purchase = Data.Purchase.create(id);
        if (purchase == null)
        {
            return;
        }

        StartCoroutine(ServerCommand.create(CommandDataObjects.Command.VipSdkpay, ServerCommand.SendType.Post)
            .addPostValue<int>("purchaseid", purchase.ID)
            .addPostValue<string>("idfa", AccountInfo.inf.idfa)
            .send<CommandDataObjects.VipSdkpayResponce>((code, obj) => {
                if (code == 0)
                {
                    if (clientDo != null)
                    {
                        clientDo();
                    }

                    SDKPayInfo info = new SDKPayInfo();
                    info.purchaseId = purchase.ID + string.Empty;
                    info.productId = purchase.ios_id + string.Empty;
                    info.productName = StrUtil.GetText(purchase.name);
                    info.productDesc = StrUtil.GetText(purchase.name);
                    info.price = purchase.cost + string.Empty;
                    info.coinNum = PlayerData.Instance.diamond + string.Empty;
                    info.buyNum = purchase.diamond_gain + string.Empty;
                    info.currency = "钻石";
                    info.rate = "10";
                    info.extension = obj.orderid;
                    info.server = PlayerData.Instance.serverid.ToString();
                    info.roleID = PlayerData.Instance.uid;
                    info.playerid = PlayerData.Instance.playerID + string.Empty;
                    info.OrderId = obj.orderid;
                    info.rolelevel = PlayerData.Instance.level + string.Empty;
                    string param = info.ToJson();
                    SDKManager.instance.onPurchase(param, 1);
                }
            }));
    }
}
