/*
 * Shows purchasable gift packs from the server in a three-per-row scrolling list and drives the
 * purchase of one. On enable, GetGiftsInf fetches the gifts when the static refresh flag is set.
 * queryProducts then either asks the SDK for store product info, parsed by _sdkProductInfo, or
 * shows the list at once. Clicking an item opens a reward popup whose buy button runs PayGift: it
 * opens an order on the server and hands it to the SDK. After a reported payment, the panel waits
 * for a server notice before fetching the gifts again.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;
using System.Linq;
using SimpleJSON;
using CommandDataObjects;
using System.Security.Authentication;

public class GiftPanel : MonoBehaviour {
    public List<ExtendGiftInfo> allGiftInfs = new List<ExtendGiftInfo>();
    /// <summary>
    /// Filters on every access, so each read builds a new list; a Count read and a later index
    /// agree only while the gifts and their active flags stay unchanged.
    /// </summary>
    public List<ExtendGiftInfo> activeGiftInfs { get { return allGiftInfs.FindAll(gi => gi.active); } }

    /// <summary>
    /// Static, so it is shared by all instances and outlives the panel. OnEnable clears it after a
    /// successful fetch. A payment finished while the panel is inactive sets it again, so the next
    /// enable re-fetches.
    /// </summary>
    public static bool refresh = true;
    public static Dictionary<string, string> realPrice = new Dictionary<string, string>();

    void Awake() {
        registerEvents();
        // Awake runs before OnEnable, so a newly created panel fetches on its first enable even if
        // an earlier instance cleared the flag.
        refresh = true;
    }

    void OnDestroy() {
        unRegisterEvents();
    }
    void Start() {
        PurchaseGift.create(0);
        InvokeRepeating("updateTime", 0f, 3f);
        Util.SetActiveSafe(transform.Find("PurchaseItems"), false);
        Util.OnClick(transform.Find("TopLeft/btnBack"), go => {
            SceneMgr.Instance.Pop();
        });
    }

    void queryProducts() {
        // Only when sub is 5 does the panel wait for SDK product info; otherwise the list is shown
        // straight from the server data.
        if(VersionInf.inf.sub == 5)
        {
            string productids = string.Empty;
            foreach (ExtendGiftInfo gi in allGiftInfs)
            {
                productids = productids + gi.giftData.ios_id + ",";
            }
            // Drops the trailing comma: ids a and b give "a,b," and then "a,b". With no gifts the
            // string stays empty and is left alone.
            if (productids.Length > 0) productids = productids.Substring(0, productids.Length - 1);

            // Request format is "serverid;id1,id2,...;mark", one ios_id per gift, separated by
            // commas.
            string productID = PlayerData.Instance.serverid + ";" + productids + ";mark";
            SDKManager.instance.QueryProducts(productID);
        }
        else
        {
            Util.SetActiveSafe(transform.Find("PurchaseItems"), true);
            updatePanel();
        }
    }

    public void registerEvents() {
        EventMgr.Ins.RegistEvent(EvtType.SDK_ProductInfo, _sdkProductInfo);
        EventMgr.Ins.RegistEvent(EvtType.SDK_ProductInfoFail, _sdkProductInfoFail);
    }
    public void unRegisterEvents() {
        EventMgr.Ins.UnRegistEvent(EvtType.SDK_ProductInfo, _sdkProductInfo);
        EventMgr.Ins.UnRegistEvent(EvtType.SDK_ProductInfoFail, _sdkProductInfoFail);
    }
    void _sdkProductInfo(params object[] args) {
        if (args == null) {
            return;
        }
        if (args.Length != 1) {
            return;
        }
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // reply arriving after the panel is gone is dropped.
        if (this == null) {
            return;
        }
        string resultString = args [0].ToString ();
        if (string.IsNullOrEmpty (resultString)) {
            return;
        }

        realPrice = new Dictionary<string, string>();

        string[] priceInfo = resultString.Split(';');
        foreach(string info in priceInfo)
        {
            // Entries are split on ';' and fields on '|'. Entries with fewer than four fields are
            // skipped, so "x|a|b|c" maps x to c while "x|a|b" adds nothing. On a duplicate id the
            // first entry wins.
            string[] pinfo = info.Split('|');
            if (pinfo.Length > 3)
            {
                string ios_id = pinfo[0];
                string price = pinfo[1];
                string pricemicro = pinfo[2];
                string pricecurrencycode = pinfo[3];

                if(!realPrice.ContainsKey(ios_id))
                {
                    realPrice.Add(ios_id, pricecurrencycode);
                }
            }
        }

        updatePanel();
        Util.SetActiveSafe(transform.Find("PurchaseItems"), true);
    }
    void _sdkProductInfoFail(params object[] args) {
        Util.SetActiveSafe(transform.Find("PurchaseItems"), true);
    }
	void OnEnable()
	{
        Debug.Log(TimeManager.Instance.NowDateServer);

		// The flag is cleared only in the success callback, so a failed fetch leaves it set and
		// the next enable tries again.
		if (refresh)
		{
			GetGiftsInf(objs =>
			{
                queryProducts();
                refresh = false;
			});
		}
	}
    void updateTime() {
        if (!gameObject.activeInHierarchy) { return; }
        MyWrapContent content = transform.Find("PurchaseItems/WrapContent").GetComponent<MyWrapContent>();
        if (content != null) {
            content.UpdateAllItem();
        }

        // A rebuild here keeps the scroll position. If several gifts report true in one tick, the
        // panel is rebuilt once per such gift.
        foreach (ExtendGiftInfo inf in allGiftInfs) {
            if (inf.CheckPlayerGiftInfo()) {
                Debug.Log("refresh.....");
                updatePanel(false);
            }
        }
    }
    void updatePanel(bool repos = true) {
        updatePurchaseItems(repos);
    }
    void updatePurchaseItems(bool repos) {
        var content = transform.Find("PurchaseItems/WrapContent").GetComponent<MyWrapContent>();
        int itemCount = activeGiftInfs.Count;
        int lineItemsCount = 3;
        int repeatCount = Mathf.CeilToInt((float)itemCount / lineItemsCount);

        content.ResetIndex(repeatCount,true);
        content.onInitializeItem = (go, i, r) =>
        {
            for (int j = 0; j < lineItemsCount; j++)
            {
                var bg = go.transform.Find("item_" + j);
                // Rows hold three items, so 7 gifts give ceil(7/3) = 3 rows. Row numbers count
                // down from 0, hence the negation: r = -2 maps to indices 6, 7 and 8, and indices
                // 7 and 8 are hidden by updatePurchaseItem.
                updatePurchaseItem(bg, -r * lineItemsCount + j);
            }
        };
        // true resets the scroll to the start; false only redraws the current rows, as the timed
        // and post-payment refreshes do.
        if (repos)
        {
            content.ResetPosition();
        }
        else
        {
            content.UpdateAllItem();
        }
    }

  
    void updatePurchaseItem(Transform itemTs, int listIndex) {
        if (itemTs == null) { return; }
        Util.SetActiveSafe(itemTs, listIndex < activeGiftInfs.Count);
        if (listIndex >= activeGiftInfs.Count) { return; }

        ExtendGiftInfo inf = activeGiftInfs[listIndex];
        ImageLoader.Instance.SetTexture(itemTs.Find("icon"), inf.iconPath, inf.giftBase.icon);
        Util.Text(itemTs.Find("name"), StrUtil.GetText(inf.name));
        Util.Text(itemTs.Find("price"), StrUtil.GetText(inf.displayPrice));
        Util.Text(itemTs.Find("content"), inf.refreshTmText);
        Util.SetActiveSafe(itemTs.Find("soldout_tex"), inf.soldout);
        Util.SetActiveSafe(itemTs.Find("tip"), inf.leftDays > 0);
        Util.Text(itemTs.Find("tip/Label"), StrUtil.GetText("剩余{0}天", inf.leftDays));
        // The handler captures this gift, so the popup shows the gift bound when the row was last
        // drawn.
        Util.OnClick(itemTs, g => {
            updatePopAwards(inf, true);
        });
    }
    void updatePopAwards(ExtendGiftInfo inf, bool repos) {
        Transform panel = transform.Find("Popup");
        if (panel == null) { return; }
        panel.gameObject.SetActive(true);
        Util.OnClick(panel.Find("black"), go => {
            panel.gameObject.SetActive(false);
        });
        Util.Text(panel.Find("title"), StrUtil.GetText(inf.name));
        Transform lb = panel.Find("label");
        Transform btn = panel.Find("btn");
        if (btn == null) { return; }
        Util.SetActiveSafe(lb, !inf.soldout);
        Util.SetActiveSafe(btn, !inf.soldout);
        Util.Text(btn.Find("Normal/Label"), StrUtil.GetText(inf.displayPrice));
        Util.OnClick(btn, go => {
            panel.gameObject.SetActive(false);
            // PayGift runs this callback before starting the SDK purchase, so the result handler
            // is set before the SDK can answer.
            PayGift(inf, (param)=>{
                SDKListener.Instance.PaySDKResult = (SDKInfo result) => {
                    SDKCallbackInfo<string> res = (SDKCallbackInfo<string>)result;
                    // Only the pay-success code is handled; any other SDK result leaves the panel
                    // as it is.
                    switch (res.errcode) {
                        case SDKCallbackCode.CODE_PAY_SUCCESS:
                            // This local shadows the static field, hence GiftPanel.refresh below.
                            // An active panel re-fetches and redraws without moving the scroll; an
                            // inactive one only sets the flag for its next OnEnable.
                            System.Action refresh = () => {
                                if (gameObject.activeInHierarchy) {
                                    GetGiftsInf(objs => {
                                        updatePanel(false);
                                    });
                                } else {
                                    GiftPanel.refresh = true;
                                }
                            };
                            // The refresh waits for a notify_json containing "feed_gift":1, which
                            // also ends the wait begun below.
                            AliveListener.Instance.giftPayListener = obj => {
                                if (obj.notify_json.Contains("\"feed_gift\":1")) {
                                    refresh();
                                    WaitListener.Instance.EndWait();
                                }
                            };
                            WaitListener.Instance.BeginWait(3f, 15f, () => {
                                AliveListener.Instance.InvokeAlive();
                            });
                            break;
                    }
                };
            }
            );
        });
        
        MyWrapContent content = panel.Find("AwardItems/WrapContent").GetComponent<MyWrapContent>();
        var awards1 = inf.giftDetail.award.getRewards();
        var awards2 = inf.giftDetail.ext_award.getRewards();
        // Rewards are the base awards, then, only when extText is set, an empty separator list and
        // the extra awards. Two base awards and one extra give [a, b, [], c], four rows.
        List<List<int>> awards = new List<List<int>>();
        awards.AddRange(awards1);
        if (!string.IsNullOrEmpty(inf.giftDetail.extText)) {
            awards.Add(new List<int>{});
            awards.AddRange(awards2);
        }
        int itemCount = awards.Count;
        content.ResetIndex(itemCount,true);
        content.onInitializeItem = (go, i, r) => {
            var ts = go.transform;
            bool hideMask = -r >= 0 && -r < itemCount;
            NGUITools.SetActiveChildren(ts.gameObject, hideMask);

            if (hideMask) {
                // An empty entry is the separator and shows extText instead of an award box; in
                // the example above, row -2 shows the text.
                bool active = awards[-r].Count > 0;
                
                Util.SetActiveSafe(ts.Find("ext_lb"), !active);
                Util.SetActiveSafe(ts.Find("item"), active);
                if (active) {
                    Util.updateAwardBox(ts.Find("item"), awards[-r], string.Empty, true, ts.Find("item/name"), true);
                }
                if (!active) {
                    Util.Text(ts.Find("ext_lb"), inf.giftDetail.extText);
                }
            }
        };
        if (repos)
        {
            content.ResetPosition();
        }
        else
        {
            content.UpdateAllItem();
        }
    }

    #region UDP
    delegate void ClientDoHandler(params object[] param);
    /// <summary>
    /// On a non-zero code allGiftInfs is left unchanged and clientDo is not called.
    /// </summary>
    void GetGiftsInf(ClientDoHandler clientDo = null) {
        StartCoroutine(ServerCommand.create(Command.GiftGetall)
            .addPostValue("channel_gift", AccountInfo.inf.krChannelID)
            .send<GiftGetallResponce>((code, obj) => {
            if (code == 0) {
                    allGiftInfs = new List<ExtendGiftInfo>();

                    foreach (GiftInfo g in obj.gifts)
                    {
                        PlayerGiftInfo pGift = obj.player_gifts.Find(pg => pg.id == g.id);
                        allGiftInfs.Add(new ExtendGiftInfo(g, pGift));
                    }

                    // Sorting by gift_order sets the row order. List.Sort is not stable, so gifts
                    // with equal gift_order may appear in any order.
                    allGiftInfs.Sort((x, y) => x.giftBase.gift_order.CompareTo(y.giftBase.gift_order));

                    if (clientDo != null) clientDo();
                }
            }));
    }

    /// <summary>
    /// Opens a server order for the gift. On code 0 it runs clientDo first, then passes a purchase
    /// description carrying the returned orderid to the SDK.
    /// </summary>
    void PayGift(ExtendGiftInfo inf, ClientDoHandler clientDo = null) {
        StartCoroutine(ServerCommand.create(Command.GiftSdkpaygift)
            .addPostValue("id", inf.giftBase.id)
            .addPostValue("idfa", AccountInfo.inf.idfa)
            .send<GiftSdkpaygiftResponce>((code, obj) => {
                if (code == 0) {
                    if (clientDo != null) clientDo();
                    SDKPayInfo content = new SDKPayInfo();
                    content.purchaseId = inf.giftData.id + string.Empty;
                    content.productId = inf.giftData.ios_id + string.Empty;
                    content.productName = StrUtil.GetText(inf.name);
                    content.productDesc = StrUtil.GetText(inf.name);
                    content.price = inf.giftData.cost + string.Empty;
                    content.coinNum = PlayerData.Instance.diamond + string.Empty;
                    content.buyNum = "1"; //购买物品的数量
                    content.currency = "运营礼包";
                    content.rate = "10";
                    content.playerid = PlayerData.Instance.playerID + string.Empty;
                    content.@extension = obj.orderid;
                    content.server = PlayerData.Instance.serverid.ToString();
                    content.roleID = PlayerData.Instance.uid;
                    content.OrderId = obj.orderid;

                    content.rolelevel = PlayerData.Instance.level + string.Empty;
                    SDKManager.instance.onPurchase (content.ToJson (), 1);
                }
            }))
                ;
    }
    #endregion
}
