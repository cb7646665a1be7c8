/*
 * Shows the outcome of a card draw in one of two popup windows, one for a single card and one for
 * ten, each created from a loaded prefab the first time its property is read and found again later
 * by its child name. ShowDrawResult picks the window by card count and sets up the share button
 * and its SDK callback. It then shuffles the cards, fills the cost label and the card slots, and
 * after 0.2 seconds reveals the cards, either with a sound or by jumping ahead in the animation
 * when skipping. Both windows' two buttons hide the shown cards and then call the DoDrawAgain or
 * DoBack delegates that the owner assigns. A separate coin popup can be shown or hidden, and
 * clicking its backdrop destroys it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CommandDataObjects;

public class DrawResultPanel : MonoBehaviour
{
    /// <summary>
    /// Callback type for pickShare; it is invoked with no arguments once the server accepts the
    /// share claim.
    /// </summary>
    private delegate void ClientDoHandler(params object[] param);

    /// <summary>
    /// Every read looks the window up by name; if it is missing, the prefab is instantiated under
    /// this object and renamed so later lookups find it. Reading this property can therefore create
    /// the window. It returns null on every read while the prefab fails to load.
    /// </summary>
    Transform draw1Ts
    {
        get
        {
            Transform ts = transform.Find("PopopWindow_DrawOne");
            if (ts == null)
            {
                GameObject obj = NGUITools.AddChild(gameObject, ResLoader.Load("draw/PopopWindow_DrawOne") as GameObject);
                if (obj == null)
                {
                    return null;
                }
                obj.name = "PopopWindow_DrawOne";
                // Each window is checked with transform.Find rather than through draw1Ts or
                // draw10Ts, because reading those properties would create a window that does not
                // exist yet just to hide it.
                Util.OnClick(obj.transform.Find("btn_1"), (g) =>
                {
                    if (transform.Find("PopopWindow_DrawOne") != null)
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw1Ts, "card (0)"), false);
                    }
                    if (transform.Find("PopopWindow_DrawTen") != null)
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw10Ts, "CardSettlement"), false);
                    }
                    if (DoDrawAgain != null)
                    {
                        DoDrawAgain(g);
                    }
                });
                // Same hiding as btn_1, but this button hands off to DoBack instead of
                // DoDrawAgain.
                Util.OnClick(obj.transform.Find("btn_2"), (g) =>
                {
                    if (transform.Find("PopopWindow_DrawOne") != null)
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw1Ts, "card (0)"), false);
                    }
                    if (transform.Find("PopopWindow_DrawTen") != null)
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw10Ts, "CardSettlement"), false);
                    }
                    if (DoBack != null)
                    {
                        DoBack(g);
                    }
                });
                ts = obj.transform;
            }
            return ts;
        }
    }
    /// <summary>
    /// Mirrors draw1Ts for the ten-card window, and its buttons run the same hide-then-callback
    /// handlers.
    /// </summary>
    Transform draw10Ts
    {
        get
        {
            Transform ts = transform.Find("PopopWindow_DrawTen");
            if (ts == null)
            {
                GameObject obj = NGUITools.AddChild(gameObject, ResLoader.Load("draw/PopopWindow_DrawTen") as GameObject);
                if (obj == null)
                {
                    return null;
                }
                obj.name = "PopopWindow_DrawTen";
                Util.OnClick(obj.transform.Find("btn_1"), (g) =>
                {
                    if (transform.Find("PopopWindow_DrawOne") != null)
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw1Ts, "card (0)"), false);
                    }
                    if (transform.Find("PopopWindow_DrawTen") != null)
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw10Ts, "CardSettlement"), false);
                    }
                    if (DoDrawAgain != null)
                    {
                        DoDrawAgain(g);
                    }
                });
                Util.OnClick(obj.transform.Find("btn_2"), (g) =>
                {
                    if (transform.Find("PopopWindow_DrawOne") != null)
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw1Ts, "card (0)"), false);
                    }
                    if (transform.Find("PopopWindow_DrawTen") != null)
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw10Ts, "CardSettlement"), false);
                    }
                    if (DoBack != null)
                    {
                        DoBack(g);
                    }
                });
                ts = obj.transform;
            }
            return ts;
        }
    }
    /// <summary>
    /// Created the same way as the draw windows, but clicking "black" destroys the whole popup, so
    /// the next read instantiates a fresh one from the prefab.
    /// </summary>
    Transform circusCoinTs
    {
        get
        {
            Transform ts = transform.Find("PopopWindow_CircusCoin");
            if (ts == null)
            {
                GameObject obj = NGUITools.AddChild(gameObject, ResLoader.Load("draw/PopopWindow_CircusCoin") as GameObject);
                if (obj == null)
                {
                    return null;
                }
                obj.name = "PopopWindow_CircusCoin";
                Util.OnClick(obj.transform.Find("black"), (g) =>
                {
                    Destroy(obj);
                });
                ts = obj.transform;
            }
            return ts;
        }
    }
    /// <summary>
    /// A plain path lookup that returns null while the window does not exist; unlike draw1Ts, it
    /// never creates it, which lets OnDisable call it freely.
    /// </summary>
    Animator card1Ani
    {
        get
        {
            return Util.GetComponetSafe<Animator>(transform.Find("PopopWindow_DrawOne/card (0)"));
        }
    }
    Animator card10Ani
    {
        get
        {
            return Util.GetComponetSafe<Animator>(transform.Find("PopopWindow_DrawTen/CardSettlement/CardGrid"));
        }
    }
    // 用于进行抽卡和返回
    public UIEventListener.VoidDelegate DoBack, DoDrawAgain;

    // Use this for initialization
    private void Start()
    {
    }
    /// <summary>
    /// Shows the owned amount over the cost, in red when short: owning 80 with a cost of 100 gives
    /// "80/100" in red. For diamond costs where a ticket may be used and one is held, the icon and
    /// label switch to the ticket count over 1, in white.
    /// </summary>
    private void updateCost(Transform panel, ResType costtype, int cost, bool canUseTicket)
    {
        Util.SpriteName(Util.FindSafe(panel, "Cost/type"), Util.ResSpriteName(costtype));
        Util.Text(Util.FindSafe(panel, "Cost"), Util.ResCount(costtype) + "/" + cost);
        Util.GetComponetSafe<UILabel>(Util.FindSafe(panel, "Cost")).color = Util.ResCount(costtype) < cost ? Color.red : Color.white;
        if (costtype == ResType.Diamond)
        {
            if (canUseTicket)
            {
                // Comparing against draw1Ts and draw10Ts reads those properties, so the other
                // window gets created if it is missing.
                if (panel == draw1Ts && Util.ResCount(ResType.DiamondDrawOneItem) > 0)
                {
                    Util.SpriteName(Util.FindSafe(panel, "Cost/type"), "500012");
                    Util.Text(Util.FindSafe(panel, "Cost"), Util.ResCount(ResType.DiamondDrawOneItem) + "/" + 1);
                    Util.GetComponetSafe<UILabel>(Util.FindSafe(panel, "Cost")).color = Color.white;
                }
                else if (panel == draw10Ts && Util.ResCount(ResType.DiamondDrawTenItem) > 0)
                {
                    Util.SpriteName(Util.FindSafe(panel, "Cost/type"), "500013");
                    Util.Text(Util.FindSafe(panel, "Cost"), Util.ResCount(ResType.DiamondDrawTenItem) + "/" + 1);
                    Util.GetComponetSafe<UILabel>(Util.FindSafe(panel, "Cost")).color = Color.white;
                }
            }
        }
    }
    // 显示抽卡结果
    public void ShowDrawResult(List<HeroCard> newCardList, List<int> resultNew, DrawPub currentShop, bool isSkip)
    {
        List<HeroCard> newCards = newCardList;
        // Exactly ten cards selects the ten-card window. Any other count takes the single-card
        // path, which reads newCards[0] and so expects at least one card.
        bool isTen = newCards.Count == 10;
        // Both properties are read here before the null check, so after the first call both
        // windows exist and only the chosen one stays active.
        Util.SetActiveSafe(draw1Ts, !isTen);
        Util.SetActiveSafe(draw10Ts, isTen);

        if (draw1Ts == null || draw10Ts == null || currentShop == null)
        {
            Debug.LogError("抽卡结果显示失败!");
            return;
        }
        // 判断分享条件
        bool canShare = false;

        if (isTen)
        {
            canShare = true;
        }
        else
        {
            // A single draw allows sharing when any drawn card's color is above 3; a ten-card draw
            // always allows it.
            foreach (HeroCard nc in newCards)
            {
                if (nc.color > 3)
                {
                    canShare = true;
                }
            }
        }
        // Sharing is turned off whenever the shop's first singleCost entry equals 1, whatever the
        // cards are.
        canShare = canShare && (currentShop.detail.singleCost[0] != 1);
        if (canShare && PlayerData.Instance.drawShareSetting.opened == 1)
        {
            Util.SetActiveSafe(draw1Ts.Find("btn_3"), true);
            Util.SetActiveSafe(draw10Ts.Find("btn_3"), true);
            // The award label and icon are shown only while the player still has a share award to
            // collect.
            Util.SetActiveSafe(draw1Ts.Find("Cost (1)"), PlayerData.Instance.shareHasAward);
            Util.SetActiveSafe(draw10Ts.Find("Cost (1)"), PlayerData.Instance.shareHasAward);
            Util.Text(draw1Ts.Find("Cost (1)"), PlayerData.Instance.shareAward.Value);
            Util.Text(draw10Ts.Find("Cost (1)"), PlayerData.Instance.shareAward.Value);
            Util.SpriteName(draw1Ts.Find("Cost (1)/type"), Util.ResSpriteName(PlayerData.Instance.shareAward.Key));
            Util.SpriteName(draw10Ts.Find("Cost (1)/type"), Util.ResSpriteName(PlayerData.Instance.shareAward.Key));
            // 增加分享按钮的点击响应
            SDKListener.Instance.ShareSdkResult = sdkInf =>
            {
                // 找到sdk返回值
                SDKCallbackInfo<string> shareInf = (SDKCallbackInfo<string>)(object)sdkInf;
                // The SDK callback is reassigned with each qualifying result. On success,
                // pickShare claims the award, and its callback hides the award labels in both
                // windows.
                if (shareInf.errcode == SDKCallbackCode.CODE_SHARE_SUCCESS)// 如果成功
                {
                    // 首先向服务器发送请求,获得奖励并且改变Label 显示
                    pickShare(obj =>
                    {
                        Util.SetActiveSafe(Util.FindSafe(draw1Ts, "Cost (1)"), false);
                        Util.SetActiveSafe(Util.FindSafe(draw10Ts, "Cost (1)"), false);
                    });
                }
                else
                {
                    Debug.Log("分享取消或者分享失败");
                }
            };
            // The two share buttons differ only in their text keys; both use the same screenshot
            // and thumbnail names under SDKShareInfo.shareImgDirPath.
            Util.OnClick(draw1Ts.Find("btn_3"), go =>
            {
                SDKShareInfo inf = new SDKShareInfo();
                inf.title = StrUtil.GetText("str_10576");
                inf.summary = StrUtil.GetText("str_10577");
                inf.appname = Application.productName;
                inf.target_url = "http://game.example";
                inf.image_url = SDKShareInfo.shareImgDirPath + "/drawShareShot.jpg";
                inf.thumbImage_url = SDKShareInfo.shareImgDirPath + "/shareThumbImg.jpg";
                SDKManager.instance.OnShare(inf);

            });
            Util.OnClick(draw10Ts.Find("btn_3"), go =>
            {
                SDKShareInfo inf = new SDKShareInfo();
                inf.title = StrUtil.GetText("str_10578");
                inf.summary = StrUtil.GetText("str_10579");
                inf.appname = Application.productName;
                inf.target_url = "http://game.example";
                inf.image_url = SDKShareInfo.shareImgDirPath + "/drawShareShot.jpg";
                inf.thumbImage_url = SDKShareInfo.shareImgDirPath + "/shareThumbImg.jpg";
                SDKManager.instance.OnShare(inf);
            });
        }
        else
        {
            // With sharing unavailable, both windows' share buttons and award labels are hidden.
            Util.SetActiveSafe(draw1Ts.Find("btn_3"), false);
            Util.SetActiveSafe(draw10Ts.Find("btn_3"), false);
            Util.SetActiveSafe(draw1Ts.Find("Cost (1)"), false);
            Util.SetActiveSafe(draw10Ts.Find("Cost (1)"), false);
        }

        // 随机排序，修改显示顺序
        for (int i = 0; i < newCards.Count; i++)
        {
            // Swaps each position with a random one from the whole list; Range's int upper bound
            // is exclusive, so pos stays within 0..Count-1. newCards is the caller's list, so the
            // caller sees the new order.
            int pos = UnityEngine.Random.Range(0, newCards.Count);
            HeroCard hc = newCards[i];
            newCards[i] = newCards[pos];
            newCards[pos] = hc;
        }
        if (isTen)
        {

            updateCost(draw10Ts, currentShop.costType, currentShop.tenCost, currentShop.canUseTicket);
            for (int i = 0; i < newCards.Count; i++)
            {
                // A card is marked new when its typeId appears in resultNew.
                bool newbool = resultNew.Exists(id => id == newCards[i].typeId);
                // The loop variable i is shared by all the closures, so each click handler
                // captures its own copy of the slot index.
                int index = i;
                // Slots are named Card1 to Card10, so card i goes to slot i+1.
                CardDrawPanel.ShowCard(newCards[i], Util.FindSafe(draw10Ts, "CardSettlement/CardGrid/Card" + (i + 1)), newbool, true);
                Util.OnClick(Util.FindSafe(draw10Ts, "CardSettlement/CardGrid/Card" + (i + 1)), go =>
                {
                    HeroCard hc = newCards[index];
                    // Cards with color below 3 cannot be previewed. The preview list keeps only
                    // cards with color 3 and up, so clicking a color-4 card among colors 2, 3 and
                    // 5 opens a list of the 3, 4 and 5 cards.
                    if (hc.color < 3)
                    {
                        Util.Tip(StrUtil.GetText("不能预览无法上场的卡牌角色"));
                        return;
                    }

                    HelixSingleton<CustomCardMgr>.Instance.useType = CustomCardMgr.UseType.NoList;
                    var cardList = newCards.FindAll(x => x.color > 2);
                    HelixSingleton<CustomCardMgr>.Instance.InitCards(cardList, hc.typeId);
                    HelixSingleton<SceneMgr>.Instance.Push(GScene.InventoryCard, false, true);
                });
            }
        }
        else
        {
            // A single draw uses oneCost, and its preview passes the whole list unfiltered, since
            // the color check has already passed for its only card.
            updateCost(draw1Ts, currentShop.costType, currentShop.oneCost, currentShop.canUseTicket);
            bool newbool = resultNew.Exists(id => id == newCards[0].typeId);
            CardDrawPanel.ShowCard(newCards[0], Util.FindSafe(draw1Ts, "card (0)"), newbool, false);
            Util.OnClick(Util.FindSafe(draw1Ts, "card (0)"), go =>
            {
                HeroCard hc = newCards[0];
                if (hc.color < 3)
                {
                    Util.Tip(StrUtil.GetText("不能预览无法上场的卡牌角色"));
                    return;
                }

                // 如果有卡片可以预览
                HelixSingleton<CustomCardMgr>.Instance.useType = CustomCardMgr.UseType.NoList;
                HelixSingleton<CustomCardMgr>.Instance.InitCards(newCards, hc.typeId);
                HelixSingleton<SceneMgr>.Instance.Push(GScene.InventoryCard, false, true);
            });
        }

        // The reveal runs in a coroutine on this object, so deactivating the panel within the 0.2
        // seconds stops it and the cards stay hidden.
        delayDo(() =>
        {
            if (isTen)
            {
                Util.SetActiveSafe(Util.FindSafe(draw10Ts, "CardSettlement"), true);
                Animator ani = card10Ani;
                if (ani == null)
                {
                    return;
                }
                ani.enabled = true;
                if (isSkip)
                {
                    // When skipping, the third argument of Animator.Play starts the state at the
                    // given normalized time instead of from the start, and no sound plays.
                    ani.Play("CardGrid", 0, 140);
                }
                else
                {
                    AudioManager.Instance.playSound("se/ui/draw10_result", draw10Ts.gameObject);
                }
            }
            else
            {
                // Unlike the ten-card branch, this calls gameObject directly on the lookup result.
                Util.FindSafe(draw1Ts, "card (0)").gameObject.SetActive(true);
                Animator ani1 = card1Ani;
                if (ani1 == null)
                {
                    return;
                }
                ani1.enabled = true;
                if (isSkip)
                {
                    ani1.Play("1Card", 0, 10);
                }
                else
                {
                    AudioManager.Instance.playSound("se/ui/draw1_result", draw1Ts.gameObject);
                }
            }
        }, 0.2f);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Turns off both animators so a reopened panel does not resume an old reveal; the delayed
    /// reveal turns them back on.
    /// </summary>
    private void OnDisable()
    {
        if (card1Ani != null)
        {
            card1Ani.enabled = false;
        }
        if (card10Ani != null)
        {
            card10Ani.enabled = false;
        }
    }

    /// <summary>
    /// Reading circusCoinTs creates the popup if needed, so showing it works even after its
    /// backdrop destroyed it.
    /// </summary>
    public void ShowCircusCoin()
    {
        Util.SetActiveSafe(circusCoinTs, true);
    }

    /// <summary>
    /// Hiding also reads circusCoinTs, so a missing popup is instantiated only to be deactivated.
    /// </summary>
    public void HideCircusCoin()
    {
        Util.SetActiveSafe(circusCoinTs, false);
    }

    /// <summary>
    /// Waits the given scaled time, then runs the action once.
    /// </summary>
    private IEnumerator delay(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }

    private void delayDo(Action action, float delaySeconds)
    {
        StartCoroutine(delay(action, delaySeconds));
    }

    /// <summary>
    /// The request runs on ServerSender's coroutine host rather than on this panel, so it is not
    /// stopped when the panel is disabled. On code 0, it stores the returned share settings, which
    /// the opened check in ShowDrawResult reads, and then calls clientDo. Any other code does
    /// nothing.
    /// </summary>
    private Coroutine pickShare(ClientDoHandler clientDo = null)
    {
        return ServerSender.Instance.StartCoroutine(
            ServerCommand.create(Command.PickShare, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .send<PickShareResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    Debug.Log("分享成功");
                    PlayerData.Instance.drawShareSetting = obj.share_setting;
                    if (clientDo != null)
                    {
                        clientDo();
                    }
                }
            })
        );
    }


}
