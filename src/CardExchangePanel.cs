/*
 * Drives a card exchange shop screen. It asks the server for the shop state, builds a
 * CardExchangeManager from the reply and lists the first three offers in window_1. Clicking an
 * offer that is not yet exchanged opens window_2, where the player picks cards in a formation
 * panel until the required count is met and then confirms. A successful exchange plays a card
 * animation when heroes come back, then shows a result panel before returning to the list. A
 * once-per-second timer counts down manager.refreshCD and reloads the shop at zero. Each server
 * call runs as a coroutine on ServerSender.Instance and reaches its callback only when the
 * response code is 0.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;

public class CardExchangePanel : MonoBehaviour {
    /// <summary>
    /// Replaced by a new instance after every successful open or refresh, so no reference to an
    /// older one should be kept. It is null until the first open succeeds, which several methods
    /// check.
    /// </summary>
    public CardExchangeManager manager;

    /// <summary>
    /// Server callbacks pass the typed response object as param[0].
    /// </summary>
    delegate void ClientDoHandler(params object[] param);

    /// <summary>
    /// Main shows window_1 with the offer list, and Exchange shows window_2 with the detail view.
    /// changePanel keeps exactly one of them active.
    /// </summary>
    enum ExchangePanel {
        Main,
        Exchange,
    }

    #region cycle methods

    /// <summary>
    /// The countdown starts only after the first open succeeds, so updateTime can read manager
    /// without a null check.
    /// </summary>
    void Start() {
        exchangeOpen((objs) => {
            changePanel(ExchangePanel.Main);
            this.InvokeRepeating("updateTime",0,1);
        });
    }

    /// <summary>
    /// On first activation this runs before Start, while manager is still null, so only the
    /// unconditional changePanel below runs. Later activations show the cached data at once and
    /// redraw when the reload request returns.
    /// </summary>
    void OnEnable() {
        if (manager != null && manager.shouldReload) {
            Debug.Log("should reload");
            exchangeOpen((objs) => {
                changePanel(ExchangePanel.Main);
            });
        }
        changePanel(ExchangePanel.Main);
    }

    /// <summary>
    /// Restores the page buttons that the Exchange view hides.
    /// </summary>
    void OnDisable() {
        DrawShopManager.Instance.showPageBtn = true;
    }

    void Update() {

    }
    #endregion
    /// <summary>
    /// The decrement happens before the activity check so the countdown keeps pace even when the
    /// panel is hidden. While refreshCD stays at or below zero, each tick issues another open
    /// request until a response replaces manager.
    /// </summary>
    void updateTime()
    {
        manager.refreshCD--;
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        updateCDLabel();
        if (manager.refreshCD <= 0)
        {
            exchangeOpen((objs) => {
                changePanel(ExchangePanel.Main);
            });
        }
    }
    /// <summary>
    /// The text comes ready-made from manager.refreshCDLabel.
    /// </summary>
    void updateCDLabel()
    {
        if (manager != null)
        {
            Util.Text(Util.FindSafe(transform, "window_1/time"), manager.refreshCDLabel);
        }
    }

    /// <summary>
    /// showPageBtn is reset to true on every switch and cleared only when entering Exchange with a
    /// non-null offer. Passing a null offer with Exchange shows window_2 without filling it.
    /// </summary>
    void changePanel(ExchangePanel panel,CardExchangeInfo exchangeInfo = null) {
        DrawShopManager.Instance.showPageBtn = true;
        Transform window1 = transform.Find("window_1");
        Transform window2 = transform.Find("window_2");
        if (window1 == null || window2 == null) {
            return;
        }
        window1.gameObject.SetActive(panel == ExchangePanel.Main);
        window2.gameObject.SetActive(panel == ExchangePanel.Exchange);
        switch (panel) {
            case ExchangePanel.Main:
                updateMainPanel();
                break;
            case ExchangePanel.Exchange:
                if (exchangeInfo != null) {
                    // Drops the previous selection so each visit to the detail view starts from
                    // zero chosen cards.
                    exchangeInfo.ClearUsedCards();
                    updateDetailPanel(exchangeInfo);
                    DrawShopManager.Instance.showPageBtn = false;
                }
                break;
        }
    }

    void updateMainPanel() {
        bool trueValue = true;
        Transform window1 = transform.Find("window_1");
        if (window1 == null) {
            return;
        }
        // At least three offers are needed; with fewer, or no manager yet, the list window is
        // hidden instead of being partly filled.
        if (manager == null || manager.cardExchangeInfs.Count < 3) {
            window1.gameObject.SetActive(false);
            return;
        }
        window1.gameObject.SetActive(true);
        for (int i = 0; i < 3; i++) {
            CardExchangeInfo exchangeInf = manager.cardExchangeInfs[i];
            HeroCard card = exchangeInf.heroCard;
            // If slot card_N is missing, the loop stops and later offers are not drawn.
            Transform cardRoot = window1.Find("card_" + (i + 1));
            if (cardRoot == null) {
                break;
            }
            Transform cardPic = cardRoot.Find("card");
            Transform cardBg = cardRoot.Find("card_bg");
            Util.DoSkin(cardPic, card.typeId, SkinType.Card);
            // The exchanged state is captured when the list is built. Redrawing through
            // changePanel(Main) after an exchange is what updates it.
            bool exchanged = manager.IsExchanged(exchangeInf.exchangeID);
            cardPic.GetComponent<UITexture>().shader = exchanged ? Shader.Find("Unlit/Transparent Colored Gray") : Shader.Find("Unlit/Transparent Colored");
            Util.SetActiveSafe(cardRoot.Find("soldout_tex"), exchanged);
            Util.SetActiveSafe(cardPic, true);
            Util.SetActiveSafe(cardBg, false);
            Transform num = cardRoot.Find("num");
            Transform done = cardRoot.Find("done");
            Util.Text(num, exchangeInf.requireCount);
            Util.SpriteName(Util.FindSafe(num, "ur"), Util.Color2Quality(exchangeInf.requireColor));
            Util.SetActiveSafe(num, !exchanged);
            Util.SetActiveSafe(done, exchanged == trueValue);
            // Exchanged offers also lose their collider, besides being grayed out and marked sold
            // out.
            cardRoot.GetComponent<BoxCollider>().enabled = !exchanged;
            Util.OnClick(cardRoot, (GameObject go) => {
                Debug.Log("卡牌id:" + card.typeId);
                if (exchanged) {
                    Util.Tip("已兑换");
                } else {
                    changePanel(ExchangePanel.Exchange, exchangeInf);
                }
            });
        }
        int cost = manager.GetRefreshCost();
        // A refresh cost of 0 shows the localized string instead of the number.
        Util.Text(window1.Find("Cost"), cost != 0 ? string.Empty + cost : StrUtil.GetText("str_10011"));

        Transform refreshBtn = window1.Find("btn");
        Util.OnClick(refreshBtn, (go) => {
            // The cost is read again at click time rather than reusing the value shown in the
            // label.
            int refreshCost = manager.GetRefreshCost();
            string alertText = refreshCost != 0 ? StrUtil.GetText("str_10177", refreshCost, Util.ResName(ResType.Diamond)) : StrUtil.GetText("str_10544");
            // Only confirming the alert sends the refresh. On success, the list is redrawn from
            // the manager built from the refresh reply.
            Util.Alert(alertText, true, () => {
                exchangeRefresh((objs) => {
                    Debug.Log("刷新");
                    changePanel(ExchangePanel.Main);
                });
            });
        });
    }

    /// <summary>
    /// Builds the detail view for one offer: the card picture, the description, the
    /// selected-to-required counter and the formation panel used to pick cards.
    /// </summary>
    void updateDetailPanel(CardExchangeInfo exchangeInfo) {
        if (exchangeInfo == null) {
            return;
        }
        Transform window2 = transform.Find("window_2");
        if (window2 == null) {
            return;
        }
        window2.gameObject.SetActive(true);
        // Hides the confirm and result subpanels that a previous exchange may have left open.
        Util.SetActiveSafe(window2.Find("exchange_confirm_panel"), false);
        Util.SetActiveSafe(window2.Find("exchange_get_panel"), false);
        Transform back = window2.Find("back_btn");
        Util.OnClick(back, (GameObject go) => {
            changePanel(ExchangePanel.Main);
        });

        HeroCard card = exchangeInfo.heroCard;
        Transform cardTransform = window2.Find("card");
        if (cardTransform == null) {
            return;
        }
        Transform cardpic = cardTransform.Find("card_pic");
        Util.DoSkin(cardpic, card.typeId, SkinType.Card);
        Transform info1 = window2.Find("info_1");
        Util.Text(info1.Find("desc_lb"), exchangeInfo.description);
        Transform info2 = window2.Find("info_2");
        Transform exchangeBtnTs = info2.Find("exchange_btn");
        // Redraws the counter and button state; it is rerun after every selection change. For
        // example, with 3 of 3 chosen, full is true, the count is tinted and the button turns
        // orange; with 2 of 3 chosen, the blue button stays.
        System.Action updateCardDemand = () => {
            bool full = exchangeInfo.usedCards.Count >= exchangeInfo.requireCount;
            string colorRgb = full ? "[180C0BFF]" : "";
            Util.Text(info2.Find("card_name_lb"), card.cardName);
            Util.Text(info2.Find("card_need_lb"), colorRgb + exchangeInfo.usedCards.Count + "[-][180C0BFF]/" + exchangeInfo.requireCount + "[-]");
            Util.SpriteName(info2.Find("color_sp"), Util.Color2Quality(exchangeInfo.requireColor));
            Util.SpriteName(exchangeBtnTs, full ? "btn_back_orangel_up" : "btn_back_blue_up2");
        };
        updateCardDemand();
        // Fullness is checked again on click, so a short selection shows a tip instead of the
        // confirm panel.
        Util.OnClick(exchangeBtnTs, (GameObject go) =>{
            bool full = exchangeInfo.usedCards.Count >= exchangeInfo.requireCount;
            if (!full) {
                Util.Tip(StrUtil.GetText("str_10539"));
                return;
            }
            updateExchangeConfirm(exchangeInfo);
        });
        CardExchangFormationPanel selectPanel = transform.Find("window_2/Formation").GetComponent<CardExchangFormationPanel>();
        // Limits how many cards can be picked to the offer's required count.
        selectPanel.maxCardsCount = exchangeInfo.requireCount;
        selectPanel.OnChanged = () => {
            // The selection replaces usedCards wholesale on each change, not incrementally.
            exchangeInfo.usedCards = selectPanel.GetSelectedCards();
            updateCardDemand();
        };
        List<HeroCard> usableCards = exchangeInfo.GetUsableCards();
        selectPanel.SetCards(usableCards);
        // The right label shows the required color and how many usable cards exist.
        selectPanel.SetRightLabel(StrUtil.GetText("str_10540", Util.Color2En(exchangeInfo.requireColor)),
            usableCards.Count.ToString());
    }

    /// <summary>
    /// Shows the confirm panel for an offer and wires its buttons. The sure button sends the
    /// exchange with the selected cards, and the cancel button only hides the panel.
    /// </summary>
    void updateExchangeConfirm(CardExchangeInfo exchangeInfo) {
        if (exchangeInfo == null) {
            return;
        }
        Transform panel = transform.Find("window_2/exchange_confirm_panel");
        if (panel == null) {
            return;
        }
        panel.gameObject.SetActive(true);
        Util.Text(panel.Find("cost_lb"), exchangeInfo.GetExchagneConfirmLabel());
        Transform sureBtn = panel.Find("sure_btn");
        Transform cancelBtn = panel.Find("cancel_btn");
        Util.OnClick(sureBtn, go => {
            // 确定
            string usedItems = string.Empty;
            // Builds a comma-separated list of type ids. For example, types 101 and 102 give
            // ",101,102", and removing the first character leaves "101,102". An empty selection
            // sends no request.
            foreach (HeroCard hc in exchangeInfo.usedCards) {
                usedItems += "," + hc.typeId;
            }
            if (!string.IsNullOrEmpty(usedItems)) {
                usedItems = usedItems.Remove(0, 1);
                exchangeCard(exchangeInfo.exchangeID, usedItems, (objs) => {
                    Debug.Log("回到选择界面");
                    panel.gameObject.SetActive(false);
                    // 动画
                    CommandDataObjects.ExchangeGetexchangeResponce responce = objs[0] as
                        CommandDataObjects.ExchangeGetexchangeResponce;
                    List<int> ids = new List<int>();
                    // Hero card_key strings from the response are parsed as ints to feed the card
                    // animation.
                    responce.heros.ForEach(h => ids.Add(int.Parse(h.card_key)));
                    // With returned heroes, the result panel opens when the animation finishes.
                    // Otherwise it opens at once.
                    if (ids.Count > 0){
                        GameObject cardAvg = Util.CardAvg(ids, ()=> {
                            updateExchangeGet(exchangeInfo);
                        });
                        if (cardAvg != null) {
                            cardAvg.transform.localPosition = new Vector3(0, 0, 870);
                        }
                    }
                    else{
                        updateExchangeGet(exchangeInfo);
                    }
                });
            }
        });
        Util.OnClick(cancelBtn, go => {
                panel.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Shows the obtained card on the result panel. Its sure button returns to the list, which
    /// redraws the offers with their updated exchanged state.
    /// </summary>
    void updateExchangeGet(CardExchangeInfo exchangeInfo) {
        if (exchangeInfo == null) {
            return;
        }
        Transform panel = transform.Find("window_2/exchange_get_panel");
        if (panel == null) {
            return;
        }
        panel.gameObject.SetActive(true);
        HeroCard card = exchangeInfo.heroCard;
        Transform exchangeCard = panel.Find("card");
        Transform cardPic = Util.FindSafe(exchangeCard, "hero");
        Util.DoSkin(cardPic, card.typeId, SkinType.Card);
        TweenAlpha ray = Util.GetComponetSafe<TweenAlpha>(panel.Find("Ray"));
        // Restarts the ray fade from fully opaque to transparent each time the panel opens.
        if (ray != null) {
            ray.from = 1;
            ray.to = 0;
            ray.ResetToBeginning();
            ray.Play();
        }
        Transform sureBtn = panel.Find("sure_btn");
        Util.OnClick(sureBtn, go => {
            // 确定
            panel.gameObject.SetActive(false);
            changePanel(ExchangePanel.Main);
        });
    }

    #region command

    /// <summary>
    /// 兑换商店主界面请求
    /// </summary>
    Coroutine exchangeOpen(ClientDoHandler clientDo = null) {
        // The manager is rebuilt before clientDo runs, so callbacks draw from the new data.
        // Non-zero codes leave the manager unchanged and skip the callback.
        return ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.ExchangeOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                                                    .send<ExchangeOpenResponce>(new CommandCallback<ExchangeOpenResponce>((code, obj) => {
                                                        if (code == 0) {
                                                            manager = new CardExchangeManager(obj);
                                                            if (clientDo != null) {
                                                                clientDo(obj);
                                                            }
                                                        }
                                                    })));
    }

    /// <summary>
    /// 兑换英雄
    /// </summary>
    Coroutine exchangeCard(int idGet, string usedList, ClientDoHandler clientDo = null) {
        // Sends the offer id and the comma-separated consumed card list as exchange_id and
        // consume_list.
        return ServerSender.Instance.StartCoroutine(ServerCommand.create(CommandDataObjects.Command.ExchangeGetexchange, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                                                    .addPostValue("exchange_id", idGet)
                                                    .addPostValue("consume_list", usedList)
                                                    .send<ExchangeGetexchangeResponce>(new CommandCallback<ExchangeGetexchangeResponce>((code, obj) => {
                                                        if (code == 0) {
                                                            CommandDataObjects.ExchangeOpenResponce info = manager.info;
                                                            // Records the exchange locally by appending its id
                                                            // to have_list in the stored open response, without
                                                            // asking the server again.
                                                            info.have_list = info.have_list + "," + idGet;
                                                            // Stores the hero and card data from the response in
                                                            // PlayerData.
                                                            PlayerData.Instance.SetHeroAll(obj.heros);
                                                            PlayerData.Instance.SetFoodAll(obj.cards, true);
                                                            if (clientDo != null) {
                                                                clientDo(obj);
                                                            }
                                                        }
                                                    })));
    }

    /// <summary>
    /// 兑换番商店刷新
    /// </summary>
    Coroutine exchangeRefresh(ClientDoHandler clientDo = null) {
        // The refresh reply is copied field by field into an ExchangeOpenResponce because the
        // manager is built from that type. Only these five fields are carried over. The callback
        // still receives the refresh response itself.
        return ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.ExchangeRefreshcard, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                                                    .send<ExchangeRefreshcardResponce>((code, obj) => {
                                                        if (code == 0) {
                                                            var tObj = new ExchangeOpenResponce();
                                                            tObj.buy_tms = obj.buy_tms;
                                                            tObj.exchange_list = obj.exchange_list;
                                                            tObj.have_list = obj.have_list;
                                                            tObj.refresh_tms = obj.refresh_tms;
                                                            tObj.sys_refresh_cd = obj.sys_refresh_cd;
                                                            manager = new CardExchangeManager(tObj);
                                                            if (clientDo != null) {
                                                                clientDo(obj);
                                                            }
                                                        }
                                                    }));
    }

    /// <summary>
    /// 兑换商店重置
    /// </summary>
    Coroutine exchangeBuyTms(ClientDoHandler clientDo = null) {
        // Only forwards the response to the callback on code 0; the manager is not rebuilt here.
        return ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.ExchangeBuytms, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                                                    .send<ExchangeBuytmsResponce>((code, obj) => {
                                                        if (code == 0 && clientDo != null) {
                                                            clientDo(obj);
                                                        }
                                                    }));
    }
    #endregion
}
