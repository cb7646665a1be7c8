/*
 * Runs the card-draw screen as a small state machine over DrawPanel. changePanel records the
 * current state and shows or hides each child UI branch to match it. Pool data lives in
 * DrawShopManager and is refreshed by a PickOpen request in three cases: on Start, on re-enable
 * when enableRefresh is set, and from the once-per-second updateTime tick. A draw goes from Draw1
 * or Draw10 through confirmDraw's cost check to getResult, which sends PickCard or PickGetbox. The
 * response fills DrawShopManager's result lists and leads to Surprise, an animation or the
 * friendship popup; the Draw_AniOver event then leads through optional card AVG playback to the
 * result panel. The inServer flag, set while a draw request is pending, blocks draws, page turns,
 * hiding the result and going back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CommandDataObjects;

public class CardDrawPanel : MonoBehaviour
{
	/// <summary>
	/// Each value is one screen state; changePanel maps it to the set of visible children, and
	/// several public handlers refuse or redirect depending on it.
	/// </summary>
	enum DrawPanel
	{
		Main,// 抽卡主界面
		Animation1,// 抽1张动画
		Animation10,// 抽10张动画
		Result,// 展示抽卡结果
		Surprise,// 抽卡惊喜弹窗
		GetNewCard,	//获得新卡弹出界面
		ExchangeCard,//兑换卡界面信道
		FriendDrawResult,//友情值抽卡结果界面
	}

	/// <summary>
	/// True from the moment pickCard or pickItem sends its request until its callback runs in
	/// either branch; OnEnable also resets it to false.
	/// </summary>
	bool inServer = false;


	/// <summary>
	/// Holds Main, the enum's first value, until changePanel first runs.
	/// </summary>
	DrawPanel curPanel;

	/// <summary>
	/// Set by getCardDrawResult when the circus coin count rose across the response; the next
	/// changePanel call, whichever state it targets, shows the coin notice on the result panel and
	/// clears it.
	/// </summary>
	bool getCircusCoin = false;
	/// <summary>
	/// When this is set before the panel is re-enabled, OnEnable sends PickOpen again; pickOpen
	/// clears it after a successful response.
	/// </summary>
	public static bool enableRefresh = false;
	/// <summary>
	/// Reads true only when entry was requested and the exchange-card switch equals 1, so callers
	/// can set it without checking the switch; OnDisable clears it.
	/// </summary>
	public static bool enterCardExchange { get { return _enterCardExchange && PlayerData.Instance.Switch.switch_exchangecard == 1; } set { _enterCardExchange = value; } }
	private static bool _enterCardExchange = false;

	/// <summary>
	/// Looked up by path on each access; transform.Find gives null if the path is missing.
	/// </summary>
	Transform drawPanel { get { return transform.Find("DrawUI/Camera/UI_CardDraw/DrawPanel"); } }
	Transform drawResult { get { return transform.Find("DrawUI/Camera/UI_CardDraw/DrawResult"); } }
	ResourcesController resCtrl { get { return this.GetComponentInChildren<ResourcesController>(); } }
	/// <summary>
	/// Counts the exchange page as one extra page when its switch is on, so 3 pubs give 4 pager
	/// dots.
	/// </summary>
	int pageCount { get { return PlayerData.Instance.Switch.switch_exchangecard == 1 ? DrawShopManager.Instance.pubCount + 1 : DrawShopManager.Instance.pubCount; } }
	/// <summary>
	/// The instantiated page of the current pub, found under Pubs by its pubUIName; null when no
	/// pub is selected or updatePage has not yet created that page.
	/// </summary>
	Transform curShopTs
	{
		get
		{
			DrawPub pub = DrawShopManager.Instance.currentPub;
			if (pub == null)
				return null;
			return Util.FindSafe(drawPanel, "Pubs/" + pub.pubUIName);
		}
	}

	/// <summary>
	/// Registers this instance on DrawShopManager and subscribes drawAniOver to Draw_AniOver;
	/// OnDestroy removes the subscription.
	/// </summary>
	void Awake()
	{
		DrawShopManager.Instance.drawPanel = this;
		EventMgr.Ins.RegistEvent(EvtType.Draw_AniOver, drawAniOver);
	}

	void OnDestroy()
	{
		EventMgr.Ins.UnRegistEvent(EvtType.Draw_AniOver, drawAniOver);
	}

	/// <summary>
	/// Hides the pager and top-right buttons, wires the result panel's back and draw-again
	/// callbacks, then fetches pool data; only once that response succeeds does the one-second
	/// timer start and a first page get chosen.
	/// </summary>
	void Start()
	{
		Util.SetActiveSafe(drawPanel.Find("Page"), false);
		Util.SetActiveSafe(drawPanel.Find("TopRight"), false);
		DrawResultPanel resultPanel = drawResult.GetComponent<DrawResultPanel>();
		if(resultPanel != null)
		{
			resultPanel.DoBack = delegate(GameObject go) {
				HideResultPanel();
			};
			resultPanel.DoDrawAgain = delegate(GameObject go) {
				DrawAgain();
			};
		}
		pickOpen((objs) =>
		{
			InvokeRepeating("updateTime", 0f, 1f);
			// During the guide, or on the second ten-draw guide step, pool id 1 is forced and the
			// flag is consumed so later visits open normally.
			if (GuideManager.Instance.guideing || GuideManager.Instance.isSecondPick10)
			{
				DrawShopManager.Instance.goByPubId(1);
				GuideManager.Instance.isSecondPick10 = false;
			}
			else if(enterCardExchange)
			{
				showExchangeCardPanel();
			}
			else 
			{
				DrawShopManager.Instance.first();
			}
		});
	}

	void OnEnable()
	{
		// Unlike Start, this re-selects pool 1 without clearing isSecondPick10.
		if (GuideManager.Instance.isSecondPick10)//判断是否进行新手抽卡引导
		{
			DrawShopManager.Instance.goByPubId(1);
		}
		inServer = false;
		// PickOpen is re-sent here only when enableRefresh has been set since the last successful
		// fetch.
		if (enableRefresh)
		{
			pickOpen((objs) =>
			{
				updatePage();
			});
		}
		if(enterCardExchange)
			showExchangeCardPanel();
	}

	void Update()
	{ 
		// Lowers background music to 0.1 while the current pub's Log audio is playing and restores
		// the configured volume otherwise; this check runs every frame.
		if(curShopTs != null)
		{
			AudioSource aud = Util.GetComponetSafe<AudioSource>(curShopTs.Find("Log"));
			if(aud != null)
			{
				AudioManager.Instance.setBGMVolume(aud.isPlaying ? 0.1f : AudioManager.Instance.BgmVolume);
			}			
		}
	}

	void OnDisable()
	{
		// Clears the draw red-dot flag; pickOpen sets it again when any shown pub offers a free
		// single draw.
		RedTipManager.Instance.draw = false;
		enterCardExchange = false;
	}

	/// <summary>
	/// Called every second by the InvokeRepeating set up in Start. TimeGo runs before the activity
	/// check, so the manager's clocks advance on each tick; refresh and label work happen only
	/// while the panel is active in the hierarchy.
	/// </summary>
	void updateTime()
	{
		DrawShopManager.PubRefreshType t = DrawShopManager.Instance.TimeGo();
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		// refreshingCD is a cooldown between refreshes: PickOpen is sent only when it is 0, then
		// it is reset to refreshCD and counted down once per tick. A pub-level refresh also waits
		// until the Main panel shows, while a free-single-draw refresh fires in any state.
		if(DrawShopManager.Instance.refreshingCD == 0)
		{
			if(t == DrawShopManager.PubRefreshType.PUB && curPanel == DrawPanel.Main)
			{
				DrawShopManager.Instance.refreshingCD = DrawShopManager.Instance.refreshCD;
				pickOpen((objs) =>
				{
					updatePage();
				});
			}
			else if(t == DrawShopManager.PubRefreshType.FREE1)
			{
				DrawShopManager.Instance.refreshingCD = DrawShopManager.Instance.refreshCD;
				pickOpen((objs) =>
				{
					updatePage();
				});
			}
		}
		// The setter stops the countdown at zero, so a refresh fires in any later tick where one
		// is due.
		-- DrawShopManager.Instance.refreshingCD;
		updateCDLabel();
	}

	/// <summary>
	/// Fills the single and ten-draw buttons of the current pub from EnoughToDraw, reading the
	/// resource type and cost it returns. A cost of 0 shows the localized free text in place of a
	/// number, and on the single button it also shows the tip marker.
	/// </summary>
	void updateCost()
	{
		if(curShopTs == null)
		{
			return;
		}
		Transform t1 = curShopTs.Find("draw/BTNs/Button_1");
		Transform t2 = curShopTs.Find("draw/BTNs/Button_2");
		if(t1 == null || t2 == null)
		{
			return;
		}
		ResType resType;
		int resCost;
		bool enough = DrawShopManager.Instance.currentPub.EnoughToDraw(1, out resType, out resCost, true);
		Util.SpriteName(t1.Find("icon"), Util.ResSpriteName(resType));
		Util.Text(t1.Find("Normal/Label"), resCost != 0 ? resCost.ToString() : StrUtil.GetText("str_10011"));
		Util.SetActiveSafe(Util.FindSafe(t1, "tip"), resCost == 0);

		enough = DrawShopManager.Instance.currentPub.EnoughToDraw(10, out resType, out resCost, true);
		Util.SpriteName(t2.Find("icon"), Util.ResSpriteName(resType));
		Util.Text(t2.Find("Normal/Label"), resCost != 0 ? resCost.ToString() : StrUtil.GetText("str_10011"));

		Transform offTag = t2.Find("offTag");
		if(offTag != null)
		{
			// All offTag children are hidden first, so only the one named by the pub's tenOffTag
			// stays visible.
			NGUITools.SetActiveChildren(offTag.gameObject, false);
			Util.SetActiveSafe(offTag.Find(DrawShopManager.Instance.currentPub.tenOffTag), true);
		}
	}

	/// <summary>
	/// Writes the pool end countdown into the shared TimeBanner and the free-draw countdown into
	/// the pub's own label, each only when that pub uses it; runs on every tick and each time a
	/// page is rebuilt.
	/// </summary>
	void updateCDLabel()
	{
		if(curShopTs != null)
		{
			DrawPub pub = DrawShopManager.Instance.currentPub;
			if(pub.showEndTm)
			{
				Util.Text(Util.FindSafe(drawPanel, "TimeBanner/time"), DrawShopManager.Instance.currentPub.activeCDLabel);
			}
			if(pub.enableFree1)
			{
				Util.Text(curShopTs.Find("draw/timeLabel"), DrawShopManager.Instance.currentPub.freeCDLabel);
			}
		}
	}

	/// <summary>
	/// Shows total pager dots and highlights the one at curIndex through its blue child. Existing
	/// children are reused and missing ones are cloned from the child named 0; with 2 dots present
	/// and total 4, two clones are added. Children past total stay hidden, and a curIndex outside
	/// the range highlights none.
	/// </summary>
	void updatePagePoint(int curIndex, int total)
	{
		Transform pagePointTs = Util.FindSafe(drawPanel, "Bottom/Grid");
		if(pagePointTs != null)
		{
			NGUITools.SetActiveChildren(pagePointTs.gameObject, false);
			Transform first = pagePointTs.Find("0");
			if(first != null)
			{
				for(int i = 0; i < total; ++i)
				{
					GameObject ponit = null;
					if(i < pagePointTs.childCount)
					{
						ponit = pagePointTs.GetChild(i).gameObject;
					}
					else
					{
						ponit = NGUITools.AddChild(pagePointTs.gameObject, first.gameObject);
					}
					ponit.SetActive(true);
					Util.SetActiveSafe(ponit.transform.Find("blue"), i == curIndex);
				}
			}
			pagePointTs.GetComponent<UIGrid>().repositionNow = true;
		}
	}

	/// <summary>
	/// Builds the current pub's page on its first visit from the prefab named by its detail type,
	/// naming it pubUIName so curShopTs finds it later; the banner, board texture and draw buttons
	/// are wired only at creation. Each call then hides the other pubs, fades this one in, and
	/// refreshes pager, cost, timers and the draw/summary toggle.
	/// </summary>
	public void updatePage() 
	{
		DrawPub curShop = DrawShopManager.Instance.currentPub;
		if(curShop == null || !gameObject.activeInHierarchy)
		{
			return;
		}
		GameObject go;
		Transform pubTs = Util.FindSafe(drawPanel, "Pubs/" + curShop.pubUIName);
		if(pubTs == null)
		{
			go = NGUITools.AddChild(drawPanel.Find("Pubs").gameObject, ResLoader.Load("draw/" + DrawShopManager.Instance.currentPub.detail.type) as GameObject);
			if(go == null)
			{
				return;
			}
			go.name = curShop.pubUIName;
			pubTs = go.transform;
			DrawBanner banner = pubTs.GetComponentInChildren<DrawBanner>();
			if(banner != null)
			{
				banner.SetBannerList(curShop.banners);
			}
			// Pools paid in friendship value all use the Shop_3 board texture; other pools use
			// their own detail type.
			Util.DoTexture(Util.FindSafe(pubTs, "kbn"), "draw/kbn/" + (curShop.costType != ResType.FriendshipValue ? curShop.detail.type : "Shop_3" )+ "_kbn");
			Util.OnClick(pubTs.Find("draw/BTNs/Button_1"), (g) => { Draw1(); });
			Util.OnClick(pubTs.Find("draw/BTNs/Button_2"), (g) => { Draw10(); });
		}
		if(pubTs == null)
		{
			return;
		}
		// The shop button shows only for active-shop pubs and opens the shop id of the pub current
		// at this call.
		Util.SetActiveSafe(drawPanel.Find("TopRight/btn_3"), curShop.isActiveShop);
		Util.OnClick(drawPanel.Find("TopRight/btn_3"), (g) => { onShop(curShop.detail.shop_id); });
		Util.SetActiveSafe(curShopTs.Find("draw/timeLabel"), curShop.enableFree1);
		Util.SetActiveSafe(Util.FindSafe(drawPanel, "TimeBanner"), DrawShopManager.Instance.currentPub.showEndTm);

		Transform parent = Util.FindSafe(drawPanel, "Pubs");
		if(parent != null)
		{
			// Hides every pub page, this one included; it is shown again only in the TweenAlpha
			// branch below.
			NGUITools.SetActiveChildren(parent.gameObject, false);
		}
		TweenAlpha tweenA = pubTs.GetComponent<TweenAlpha>();
		if(tweenA != null)
		{
			pubTs.gameObject.SetActive(true);
			tweenA.from = 0;
			tweenA.to = 1;
			tweenA.ResetToBeginning();
			tweenA.Play();
		}

		updatePagePoint(DrawShopManager.Instance.curPubIndex, pageCount);
		updateCost();
		updateCDLabel();
		ClickDraw();
		// Switches to Main only from Main or the exchange page, so a refresh arriving mid-draw or
		// on the result screen leaves that state in place.
		if(curPanel == DrawPanel.Main || curPanel == DrawPanel.ExchangeCard)
		{
			changePanel(DrawPanel.Main);
		}
	}

	/// <summary>
	/// Opens the shop for shopID as a child named UI_Shop_&lt;id&gt;, created once and reused while
	/// it exists. Closing destroys the object, so the next call rebuilds it; closing and buying
	/// both refresh the resource bar.
	/// </summary>
	void onShop(int shopID)
	{
		string shopUIName = "UI_Shop_" + shopID;
		Transform shopTs = transform.Find(shopUIName);
		if(shopTs == null)
		{
			GameObject go = NGUITools.AddChild(gameObject, ResLoader.Load("c/UI_Shop") as GameObject);
			go.name = shopUIName;
			shopTs = go.transform;
			shopTs.GetComponent<ShopPanel>().SetShop(ShopBase.ShopType.Common, shopID, false);
			shopTs.GetComponent<ShopPanel>().OnClose += () => { resCtrl.DoUpdate(); Destroy(shopTs.gameObject); };
			shopTs.GetComponent<ShopPanel>().buyFinisedVoid += () => { resCtrl.DoUpdate(); };
			ShopPanel panel = shopTs.GetComponent<ShopPanel>();
			// The AVG placement handler is cached in a static field, so every shop instance shares
			// one delegate that moves the spawned object to a fixed local position.
			if(ceu == null)
				ceu = avgGo => {
					if(avgGo != null)
					{
						avgGo.transform.localPosition = new Vector3(0, 0, 870f);
					}
				};
			panel.OnCardAvg += ceu;
			shopTs.position = drawPanel.position;
		}
		Util.SetActiveSafe(shopTs, true);
	}
    static ShopPanel.GameObjectHandler ceu;
    static System.Action<Transform, int> cev;
	
	/// <summary>
	/// Fills the drop-rate summary for the current pub. Only the first three rarity groups of
	/// names/colors are drawn; each group's card ids come from detail.display keyed by color, laid
	/// out four per line, and a group with no ids is hidden. show_chance entries 0, 1 and 2 gate
	/// the group total chance, the group tip and the per-card chance.
	/// </summary>
	void updateSummary()
	{
		DrawPub draw = DrawShopManager.Instance.currentPub;
		if(draw == null)
			return;
		// names and colors are parallel arrays: index i pairs a rarity label with the color key
		// used in display, total_chance and tip.
		string[] names = { "UR", "SR", "R", "UC", "C" };
		int[] colors = { 5, 4, 3, 2, 1 };
		int lineCardsCount = 4;
		Transform summary = Util.FindSafe(drawPanel, "Summary/panel/summary");
		if(summary == null)
			return;
		Data.Draw detail = draw.detail;
		if (cev == null)
		{
		    // Grows a line to count card slots by cloning card0; it only adds slots, and surplus
		    // ones are hidden further down.
		    cev = (Transform parentTs, int count) =>
		    {
		        Transform template = parentTs.Find("card0");
		        int need = count - parentTs.childCount;
		        for (int i = 1; i <= need; ++i)
		        {
		            GameObject go = NGUITools.AddChild(parentTs.gameObject, template.gameObject);
		            go.name = "card" + (parentTs.childCount - 1);
		            if (go != null)
		            {
		                go.transform.localScale = template.localScale;
		            }
		        }
		        parentTs.GetComponent<UIGrid>().repositionNow = true;
		    };
		}
        Action<Transform, int> createCards = cev;
		// line0 is padded to four cards before any clone is made, so each cloned line already
		// holds a full set of slots. For example, 10 ids give CeilToInt(10/4) = 3 lines, so with
		// only line0 present two lines are added.
		Action<Transform, int> createLinesAndCards = (Transform parentTs, int count) =>
		{
			Transform template = parentTs.Find("line0");
			int need = count - parentTs.childCount;
            createCards(template, lineCardsCount);
			for(int i = 1; i <= need; ++i)
			{
				GameObject go = NGUITools.AddChild(parentTs.gameObject, template.gameObject);
				go.name = "line" + (parentTs.childCount - 1);
				if(go != null)
				{
					go.transform.localScale = template.localScale;
                }
			}
			parentTs.GetComponent<UIGrid>().repositionNow = true;
		};

		for(int i = 0; i < 3; ++i)
		{
			string key = names[i];
			int color = colors[i];
			List<int> ids = detail.display.ContainsKey(color) ? detail.display[color] : new List<int>();
			
			int lineCount = Mathf.CeilToInt((float)ids.Count / (float)lineCardsCount);
			Transform cardParent = summary.Find(names[i] + "/grid");
			createLinesAndCards(cardParent, lineCount);
			Transform candColor = summary.Find(key);
			if(candColor == null)
				continue;

			candColor.localPosition = new Vector3(candColor.localPosition.x, 0 - i, candColor.localPosition.z);
			Util.Text(candColor.Find("TitleDrop/lb_chance"), detail.total_chance.ContainsKey(color)
			          && detail.show_chance[0] == 1	//是否显示总概率
				? StrUtil.GetText("str_10628", detail.total_chance[color])
				: string.Empty);
			Util.Text(candColor.Find("TitleDrop/info"), detail.tip.ContainsKey(color)
			          && detail.show_chance[1] == 1
				? StrUtil.GetText(detail.tip[color])
				: string.Empty);


			if(ids.Count == 0)
			{
				candColor.gameObject.SetActive(false);
				continue;
			}
			else
			{
				candColor.gameObject.SetActive(true);
			}
			
			// Every line is hidden first; a line is shown again only when at least one of its
			// cards has data.
			NGUITools.SetActiveChildren(cardParent.gameObject, false);
			for(int line = 0; line < lineCount; ++line)
			{
				Transform lineTs = summary.Find(key + "/grid/line" + line);
				NGUITools.SetActiveChildren(lineTs.gameObject, false);
				for(int j = 0; j < lineCardsCount; ++ j)
				{
					int id = line * lineCardsCount + j;
					Transform template = lineTs.Find("card" + j);
					
					if(lineTs == null || template == null)
						break;
					if(id < ids.Count)
					{
						int key1 = ids[id];
						HeroCard card = DataLoader.Instance.getCard(key1);
					    if (card != null)
					    {
					        // Cards from the latest draw are marked new, and icon_new shows for
					        // ids still in previewNew, which ClickSummary prunes right after this
					        // runs.
					        ShowCard(card, template, DrawShopManager.Instance.resultNew.Exists(rid => rid == key1));
					        Util.SetActiveSafe(template.Find("icon_new"),
					            DrawShopManager.Instance.previewNew.Exists(pid => pid == key1));
					        if (detail.card_chance.ContainsKey(key1) && detail.show_chance[2] == 1)
					        {
					            Util.Text(template.Find("drop"), StrUtil.GetText("str_10627", detail.card_chance[key1][0]));
					            // card_chance[key] holds the chance text at index 0, and "1" at
					            // index 1 turns on the UP icon.
					            Util.SetActiveSafe(template.Find("drop/icon_UP"), detail.card_chance[key1][1] == "1");
					            Util.SetActiveSafe(template.Find("drop"), true);
					        }

					        template.gameObject.SetActive(true);
					        lineTs.gameObject.SetActive(true);
					    }
					}
					else
					{
						break;
					}
				}
			}
		}

		// The summary's top position is reset on each call; the table layout and the collider
		// sized to its bounds are done after a zero-second wait through late.
		summary.localPosition = new Vector2(summary.localPosition.x, 277);
		StartCoroutine(late(() =>
		{
			UITable summaryTable = summary.GetComponent<UITable>();
			summaryTable.Reposition();
			Bounds summaryBound = NGUIMath.CalculateRelativeWidgetBounds(summary);
			summary.GetComponent<BoxCollider>().center = summaryBound.center;
			summary.GetComponent<BoxCollider>().size = summaryBound.size;
		}));
	}
	
	/// <summary>
	/// Defers action past the current frame by yielding WaitForSeconds(0); a null action is
	/// skipped.
	/// </summary>
	IEnumerator late(System.Action action)
	{
		yield return new WaitForSeconds(0f);
		if(action != null)
		{
			action();
		}
	}


	/// <summary>
	/// Draws one card into cardTs; ten-draw slots (isTen) hold the card under a card child and get
	/// a back texture by color. All children are hidden first, then hero skin, Ray and Shadow are
	/// shown, Glow only for color 4 and up, icon_new by isNew, and black when the player owns no
	/// origin card of that typeId.
	/// </summary>
	public static void ShowCard(HeroCard card, Transform cardTs, bool isNew = false, bool isTen = false)
	{
		if(card == null || cardTs == null)
			return;
		Transform cardRoot;
		if(!isTen)
		{
			cardRoot = cardTs;
		}
		else
		{
			cardRoot = cardTs.Find("card");
			Util.DoTexture(cardTs.Find("Back"), Util.Color2BackPath(card.color));
		}

		if(cardRoot == null)
			return;
		NGUITools.SetActiveChildren(cardRoot.gameObject, false);
		
		Transform hero = cardRoot.Find("hero");
		Util.DoSkin(hero, card.typeId, SkinType.Card);
		Util.SetActiveSafe(hero, true);
		
		Transform rayTs = cardRoot.Find("Ray");
		if(rayTs != null)
			rayTs.gameObject.SetActive(true);
		Transform color = cardRoot.Find("Glow");
		if(color != null)
			color.gameObject.SetActive(card.color >= 4);
		
		Transform newTag = cardRoot.Find("icon_new");
		if(newTag != null)
			newTag.gameObject.SetActive(isNew);
		
		Transform black = cardRoot.Find("black");
		if(black != null)
			black.gameObject.SetActive(!PlayerData.Instance.originCards.Exists(c => c.typeId == card.typeId));
		
		Transform shadow = cardRoot.Find("Shadow");
		if(shadow != null)
			shadow.gameObject.SetActive(true);
	}


	/// <summary>
	/// Friendship-value pools go through the item box request; all others use the card request.
	/// </summary>
	void getResult()
	{
		if(DrawShopManager.Instance.currentPub.costType == ResType.FriendshipValue)
		{
			getFriendDrawResult();
		}
		else
		{
			getCardDrawResult();
		}
	}
	/// <summary>
	/// Sends PickCard with ten as "1" when currentDrawCount is 10, else "0". On success it rebuilds
	/// newCardList (heroes first, then food cards repeated card_num times), resultNew and avgNew,
	/// merges the results into PlayerData and picks the next state: Surprise if any card has color
	/// 5 or higher, else the matching animation. On failure it returns to Main.
	/// </summary>
	void getCardDrawResult()
	{
		pickCard(DrawShopManager.Instance.currentPub.pubInfo.pubid, DrawShopManager.Instance.currentPub.drawID,
		         (DrawShopManager.Instance.currentDrawCount - 10 == 0 ? "1" : "0"), GuideManager.Instance.PostID(), (objs) =>
		{
			PickCardResponce response = objs[0] as PickCardResponce;
			bool hasur = false;
			// These three lists are replaced on every draw, while previewNew keeps growing across
			// draws.
			DrawShopManager.Instance.newCardList = new List<HeroCard>();
			DrawShopManager.Instance.resultNew = new List<int>();
			DrawShopManager.Instance.avgNew = new List<int>();
			foreach (HeroOneResponce h in response.heros)
			{
				HeroCard card = DataLoader.Instance.getCard(h);
			    card.AddNew();
				DrawShopManager.Instance.newCardList.Add(card);
				if(card.color >= 5)
				{
					hasur = true;
				}
				int key = card.typeId;
				DrawShopManager.Instance.resultNew.Add(key);
				// Only ids not yet in previewNew become avgNew candidates, and the listed ids and
				// any id below 30000 are kept out of avgNew.
				if(!DrawShopManager.Instance.previewNew.Exists(id => id == key))
				{
					DrawShopManager.Instance.previewNew.Add(key);
					if (key != 30501 && key != 30201 && key != 30401 && key != 30601 && key != 30101 && key >= 30000)
					    DrawShopManager.Instance.avgNew.Add(key);
				}
			}
			foreach(SimpleCard c in response.cards)
			{
				bool first = !PlayerData.Instance.foodCards.Exists(card => card.card_key == c.card_key);
				for(int i = 0; i < c.card_num; ++i)
				{
					HeroCard card = DataLoader.Instance.getCard(int.Parse(c.card_key));
					DrawShopManager.Instance.newCardList.Add(card);
					if(card.color >= 5)
					{
						hasur = true;
					}
				}
			}
			PlayerData.Instance.AddFoodAll(response.cards);
			HeroAllResponce all = new HeroAllResponce();
			all.heros = response.heros;
			PlayerData.Instance.SetHeroAll(all);
			// The circus coin count is sampled before and after SetItemNum, and a rise sets
			// getCircusCoin.
			int cCoinBefore = Util.ResCount(ResType.CircusCoin);
			PlayerData.Instance.SetItemNum(response.items);
			getCircusCoin = cCoinBefore < Util.ResCount(ResType.CircusCoin);
			if(this.GoExist())
			{
				if(hasur)
				{
					changePanel(DrawPanel.Surprise);
					// surpriseDelay calls SurpriseEnd after 2.5 s; it is started by name because
					// SurpriseEnd stops it by name, and StopCoroutine with a string only stops
					// coroutines started that way.
					StartCoroutine("surpriseDelay");
				}
				else
				{
					changePanel((DrawShopManager.Instance.currentDrawCount - 10 == 0) ? DrawPanel.Animation10 : DrawPanel.Animation1);
				}
			}
		}, (objs) =>
		{
			changePanel(DrawPanel.Main);
		});
	}

	/// <summary>
	/// Sends PickGetbox and, when a DrawItemPanel exists under the draw UI's parent, enters
	/// FriendDrawResult with the award popup anchored to the single-draw button; closing the popup
	/// returns to Main.
	/// </summary>
	void getFriendDrawResult()
	{
		DrawPub pub = DrawShopManager.Instance.currentPub;
		pickItem(pub.pubInfo.pubid, pub.pubInfo.drawid, (objs) =>
		{
			DrawItemPanel panel = DrawItemPanel.Get(drawPanel.parent.gameObject);
			if(panel != null)
			{
				PickGetboxResponce response = objs[0] as PickGetboxResponce;
				changePanel(DrawPanel.FriendDrawResult);
				panel.Init(DrawItemPanel.DrawAwardBoxType.FriendAwardBoxAvt, pub.awardsListForFriendDraw, curShopTs.Find("draw/BTNs/Button_1"),()=>
					{
						changePanel(DrawPanel.Main);
					});
				panel.UpdatePopAward(response.section);
				panel.UpdateCost(pub.cost, pub.costType);
			}
		});
	}

	/// <summary>
	/// While a guider is active every check is skipped and the draw is sent. Otherwise enough
	/// balance asks for confirmation, except on draw-again or during the guide; too little returns
	/// to Main with a message picked by resource type, and for diamonds it offers the VIP scene
	/// when VIP is enabled.
	/// </summary>
	void confirmDraw(bool again = false)//抽卡的动画及弹窗提示
	{
		Func<bool> doDraw = () => { getResult(); return true; };
		if (GuideManager.Instance.curGuider != null)
		{
			doDraw();
		}
		else
		{
			ResType resType;
			int resCost;
			int count = DrawShopManager.Instance.currentDrawCount;
			bool enough = DrawShopManager.Instance.currentPub.EnoughToDraw(count, out resType, out resCost, false);
			if(enough)
			{
				if(!again && !GuideManager.Instance.guideing)
				{
					string l = resType == ResType.FriendshipValue ? "str_10684" : "str_10012";
					Util.Alert(StrUtil.GetText(l, resCost, Util.ResName(resType), count), true,
				           () => { doDraw(); }, null);
				}
				else
				{
					doDraw();
				}
				
			}
			else
			{
				changePanel(DrawPanel.Main);
				if(resType == ResType.Gold)
				{
					Util.Tip(StrUtil.GetText("str_10013"));
				}
				else if(resType == ResType.Diamond)
				{
					if(PlayerData.Instance.enableVIP)
					{
						Transform alert = Util.Alert(StrUtil.GetText("str_10014"), true,
						                             cew ?? (cew = () =>
						{ HelixSingleton<SceneMgr>.Instance.Push(GScene.VIP, false, true); }), null);
						Util.Text(alert.transform.Find("btns/btn_ok/Label"), StrUtil.GetText("str_10015"));
					}
					else
					{
						Util.Tip(StrUtil.GetText("str_10016"));
					}
				}
                else if (resType == ResType.FriendshipValue)
                {
                    Util.Tip(StrUtil.GetText("友情值不足"));
                }
				else
				{
					UnityEngine.Debug.Log("资源类型不在 [金币,钻石,友情值] 之中");
				}
			}
		}
	}
	static System.Action cew;

	/// <summary>
	/// Plays the AVG for cardIDs and then fills the result panel, without switching the state to
	/// Result.
	/// </summary>
	void showAvg(List<int> cardIDs, bool skipResultAni = false)
	{
		changePanel(DrawPanel.GetNewCard);
		Util.CardAvg(cardIDs, () =>
		             {
			DrawResultPanel panel = drawResult.GetComponent<DrawResultPanel>();
			panel.ShowDrawResult(DrawShopManager.Instance.newCardList,
			                     DrawShopManager.Instance.resultNew,
			                     DrawShopManager.Instance.currentPub,
			                     skipResultAni);
		});
	}
	
	
	/// <summary>
	/// The exchange page shows gold and diamond; active-shop pubs put circus coin in front of
	/// those, and friendship pools put friendship value in front.
	/// </summary>
	void setResBar()
	{
		if(resCtrl == null)
			return;
		DrawPub pub = DrawShopManager.Instance.currentPub;
		if(curPanel == DrawPanel.ExchangeCard)
			resCtrl.ResetResType(new List<ResType>() { ResType.Gold, ResType.Diamond },
			                     ResourcesController.PanelType.Normal);
		else if(pub.isActiveShop)
		{
			resCtrl.ResetResType(new List<ResType>() { ResType.CircusCoin, ResType.Gold, ResType.Diamond }, 
			                     ResourcesController.PanelType.Normal);
		}
		else
		{
            if (pub.costType == ResType.FriendshipValue)
            {
                resCtrl.ResetResType(new List<ResType>() { ResType.FriendshipValue, ResType.Gold, ResType.Diamond }, 
                    ResourcesController.PanelType.Normal);
            }
            else
            {
                resCtrl.ResetResType(new List<ResType>() { ResType.Gold, ResType.Diamond }, 
                                 ResourcesController.PanelType.Normal);
            }            
		}
	}

	/// <summary>
	/// Central state switch: every visibility rule below keys off panel. curPanel is set first
	/// because setResBar reads it. DrawAni and ExchangePanel prefabs are loaded on first use and
	/// then found by name; DrawAni receives the drawn cards and the pool id each time an animation
	/// state is entered.
	/// </summary>
	void changePanel(DrawPanel panel)
	{
		curPanel = panel;
		updateCost();
		DrawPub pub = DrawShopManager.Instance.currentPub;

		setResBar();//设置资源栏

		/*抽卡初始动画*/
		Transform ani = transform.Find("DrawAni");
		bool show = panel == DrawPanel.Animation1 || panel == DrawPanel.Animation10;
		if (show)
		{	   
			if (ani == null)
			{
				var go = NGUITools.AddChild(gameObject, ResLoader.Load("draw/DrawAni") as GameObject);
				// If the animation prefab fails to load, the method returns here and skips every
				// later visibility change.
				if (go == null)
					return;
				go.name = "DrawAni";
				ani = go.transform;
			}
           Util.GetComponetSafe<DrawAni>(ani).showDrawAni(DrawShopManager.Instance.newCardList, pub.detail.id);

		}
		Util.SetActiveSafe(ani,show);

        Transform exchangePanel =  drawPanel.Find("ExchangePanel");

        if (this.curPanel == DrawPanel.ExchangeCard)
        {
            if(exchangePanel == null)
            {
				var go = NGUITools.AddChild(drawPanel.gameObject, ResLoader.Load("draw/ExchangePanel") as GameObject); ;
				exchangePanel = go.transform;
                exchangePanel.localPosition = UnityEngine.Vector2.zero;
				exchangePanel.name = "ExchangePanel";               
            }
            Util.SetActiveSafe(exchangePanel, true);
        }
        else
        {
            Util.SetActiveSafe(exchangePanel, false);
        }
		Transform itemPoup = drawPanel.Find("Popup_getAward");
		Util.SetActiveSafe(itemPoup, panel == DrawPanel.FriendDrawResult);

		Util.SetActiveSafe(Util.FindSafe(drawPanel, "Pubs"), panel != DrawPanel.ExchangeCard);
		
		Util.SetActiveSafe(drawResult, panel == DrawPanel.Result);
		DrawResultPanel drawResultPanel = Util.GetComponetSafe<DrawResultPanel>(drawResult);
		if(getCircusCoin && drawResultPanel != null)
		{
			drawResultPanel.ShowCircusCoin();
			getCircusCoin = false;
		}

		// DrawUI is hidden in the two animation states and in GetNewCard, and shown in all other
		// states.
		Transform drawCamera = transform.Find("DrawUI");
		Util.SetActiveSafe(drawCamera, panel == DrawPanel.Main || panel == DrawPanel.Result
			                                                      || panel == DrawPanel.Surprise
			                                                      || panel == DrawPanel.ExchangeCard
			                                                      || panel == DrawPanel.FriendDrawResult);
		
		Transform drawPanelTs = this.drawPanel;
		Util.SetActiveSafe(drawPanelTs, panel == DrawPanel.Main
		                   || panel == DrawPanel.Surprise
		                   || panel == DrawPanel.ExchangeCard
		                   || panel == DrawPanel.FriendDrawResult);
		if (panel == DrawPanel.Main)
		{
			ClickDraw();
		}
		// The drawPanel's UIButton is enabled only in Surprise.
		Util.GetComponetSafe<UIButton>(this.drawPanel).enabled = panel == DrawPanel.Surprise;
		
		Transform resourceBar = Util.FindSafe(drawPanel, "ResourcesBar");
		if(resourceBar != null)
		{
			resourceBar.gameObject.SetActive(panel != DrawPanel.Surprise && panel != DrawPanel.FriendDrawResult);
			if(resourceBar.gameObject.activeInHierarchy)
			{
				resCtrl.DoUpdate();
			}
		}

		Util.SetActiveSafe(Util.FindSafe(curShopTs, "kbn/effect"), panel != DrawPanel.FriendDrawResult);


		Util.SetActiveSafe(Util.FindSafe(this.drawPanel, "TimeBanner"), 
		                   panel != DrawPanel.Surprise && panel != DrawPanel.ExchangeCard 
		                   && panel != DrawPanel.FriendDrawResult && pub.showEndTm == true);
		Util.SetActiveSafe(Util.FindSafe(this.drawPanel, "Page"), 
		                   panel != DrawPanel.Surprise && panel != DrawPanel.FriendDrawResult);
		Util.SetActiveSafe(Util.FindSafe(this.drawPanel, "TopRight"), pub.costType != ResType.FriendshipValue
		                   && panel != DrawPanel.Surprise && panel != DrawPanel.ExchangeCard && panel != DrawPanel.FriendDrawResult);
		Util.SetActiveSafe(Util.FindSafe(this.drawPanel, "TopLeft"), panel != DrawPanel.Surprise && panel != DrawPanel.FriendDrawResult);
		Util.SetActiveSafe(Util.FindSafe(this.drawPanel, "Bottom"), panel != DrawPanel.Surprise && panel != DrawPanel.FriendDrawResult);
		
		Util.SetActiveSafe(Util.FindSafe(curShopTs, "draw"), panel != DrawPanel.Surprise);
		
		Util.DoTexture(Util.FindSafe(drawPanel, "bg/GameObject"), panel != DrawPanel.Surprise 
		               ? "AVG/Bg/bg3c" : "AVG/Bg/bgUR");		
		if(curShopTs != null)
		{
			// Log's scale tween restarts on every state change, but Log is only visible during
			// Surprise.
			curShopTs.Find("Log").GetComponent<TweenScale>().ResetToBeginning();
			curShopTs.Find("Log").GetComponent<TweenScale>().PlayForward();
			Util.SetActiveSafe(Util.FindSafe(curShopTs, "Log"), panel == DrawPanel.Surprise);
		}
		
		// The Surprise voice clip is chosen by pool type; other types play no clip.
		if(panel == DrawPanel.Surprise)
		{
			if(pub.detail.type == "Shop_2")
			{
				AudioManager.Instance.playCharacterSound("se/voice/ch/get_ur", Util.FindSafe(curShopTs, "Log").gameObject, true);
			}
			else if (pub.detail.type == "Shop_1")
			{
			    AudioManager.Instance.playCharacterSound("se/voice/ch/get_ur_2", Util.FindSafe(curShopTs, "Log").gameObject, true);
			}
		}
	}

	IEnumerator surpriseDelay()
	{
		yield return new WaitForSeconds(2.5f);
		SurpriseEnd();
	}
	

	/// <summary>
	/// Handles Draw_AniOver, and param[0] must be the bool skip flag. If the draw produced unseen
	/// cards (avgNew), their AVG plays first and Result opens from its callback; otherwise Result
	/// opens at once. In the guide, an unskipped animation with a Guider in param[1] marks that
	/// guider and advances it.
	/// </summary>
	void drawAniOver(params object[] param)
	{
		bool isSkip = (bool)param[0];
		if(DrawShopManager.Instance.avgNew.Count > 0)
		{
			changePanel(DrawPanel.GetNewCard);
			Util.CardAvg(DrawShopManager.Instance.avgNew, () => 
			             {
				changePanel(DrawPanel.Result);
				DrawResultPanel drawResultPanel = Util.GetComponetSafe<DrawResultPanel>(drawResult);
				if(drawResultPanel != null)
				{
					drawResultPanel.ShowDrawResult(DrawShopManager.Instance.newCardList, 
					                               DrawShopManager.Instance.resultNew,
					                               DrawShopManager.Instance.currentPub,
					                               isSkip);
				}
			});
		}
		else
		{
			changePanel(DrawPanel.Result);
			DrawResultPanel drawResultPanel = Util.GetComponetSafe<DrawResultPanel>(drawResult);
			if(drawResultPanel != null)
			{
				drawResultPanel.ShowDrawResult(DrawShopManager.Instance.newCardList, DrawShopManager.Instance.resultNew,
				                               DrawShopManager.Instance.currentPub, isSkip);
			}
		}
		//抽卡跳过按钮。
		if(!isSkip)
		{
			if (GuideManager.Instance.guideing && param.Length > 1)
			{
				Guider guider = param[1] as Guider;
				if (guider != null)
				{
					guider.marked = true;
					guider.controlTapped();
				}
			}
		}
	}

	/// <summary>
	/// Ignored while a request is pending. A repeat from the friendship popup skips confirmation.
	/// Count(1) runs before the checks; a free single draw goes straight to getResult without a
	/// cost prompt.
	/// </summary>
	public void Draw1(bool again = false)
	{
		if(inServer)
			return;
		if(curPanel == DrawPanel.FriendDrawResult)
		{
			again = true;
		}
		DrawShopManager.Instance.currentPub.Count(1);
		if(!DrawShopManager.Instance.currentPub.free1)
		{
			confirmDraw(again);
		}
		else
		{
			getResult();
		}
	}

	public void Draw10(bool again = false)
	{
		if(inServer)
			return;
		// Same flow as Draw1 for ten cards, gated by free10 and without the friendship popup
		// override.
		DrawShopManager.Instance.currentPub.Count(10);
		if(!DrawShopManager.Instance.currentPub.free10)
		{
			confirmDraw(again);
		}
		else
		{
			getResult();
		}
	}

	/// <summary>
	/// Repeats the last draw size with confirmation skipped; a count other than 1 or 10 does
	/// nothing.
	/// </summary>
	public void DrawAgain()
	{
		if(DrawShopManager.Instance.currentDrawCount == 1)
		{
			Draw1(true);
		}
		else if(DrawShopManager.Instance.currentDrawCount == 10)
		{
			Draw10(true);
		}
	}

	/// <summary>
	/// Shows the draw buttons and hides the summary, swapping which top-right button is visible.
	/// </summary>
	public void ClickDraw()
	{
		Transform draw = Util.FindSafe(drawPanel, "TopRight/btn_1");
		Transform summary = Util.FindSafe(drawPanel, "TopRight/btn_2");
		Util.SetActiveSafe(draw, false);
		Util.SetActiveSafe(summary, true);
		Util.SetActiveSafe(Util.FindSafe(drawPanel, "Summary"), false);
		Util.SetActiveSafe(Util.FindSafe(curShopTs, "draw"), true);
	}

	/// <summary>
	/// Shows the summary, which updateSummary fills before the swap, and hides the draw buttons.
	/// </summary>
	public void ClickSummary()
	{
		Transform draw = Util.FindSafe(drawPanel, "TopRight/btn_1");
		Transform summary = Util.FindSafe(drawPanel, "TopRight/btn_2");
		updateSummary();
		Util.SetActiveSafe(draw, true);
		Util.SetActiveSafe(summary, false);
		Util.SetActiveSafe(Util.FindSafe(drawPanel, "Summary"), true);
		Util.SetActiveSafe(Util.FindSafe(curShopTs, "draw"), false);
		
		// previewNew is copied first because a List cannot be changed while it is enumerated. Ids
		// found in any of this pub's display groups are removed, so their new markers clear once
		// this summary has been shown.
		List<int> nnew = new List<int>(DrawShopManager.Instance.previewNew.ToArray());
		foreach(int id in DrawShopManager.Instance.previewNew)
		{
			foreach(List<int> have in DrawShopManager.Instance.currentPub.detail.display.Values)
			{
				if(have.Contains(id))
				{
					nnew.Remove(id);
				}
			}
		}
		DrawShopManager.Instance.previewNew = nnew;
	}

	/// <summary>
	/// The state guard plus StopCoroutine mean only the first of the delayed call or a direct call
	/// advances to the animation.
	/// </summary>
	public void SurpriseEnd()
	{
		if(curPanel != DrawPanel.Surprise)
			return;
		StopCoroutine("surpriseDelay");
		changePanel((DrawShopManager.Instance.currentDrawCount - 10 == 0) ? DrawPanel.Animation10 : DrawPanel.Animation1);
	}

	public void HideResultPanel()
	{
		if(inServer)
			return;
		changePanel(DrawPanel.Main);
	}

	/// <summary>
	/// Resets to the draw view before popping the scene, so the next visit opens on the draw
	/// buttons.
	/// </summary>
	public void OnBack()
	{
		if(inServer)
			return;
		ClickDraw();
		HelixSingleton<SceneMgr>.Instance.Pop();
	}

	/// <summary>
	/// The exchange page's dot index is pubCount, the extra last page counted by pageCount.
	/// </summary>
	void showExchangeCardPanel()
	{
		changePanel(DrawPanel.ExchangeCard);
		updatePagePoint(DrawShopManager.Instance.pubCount, pageCount);
		ClickDraw();
	}
	/// <summary>
	/// With the exchange page switched on, pages wrap through it: left from pub index 0 opens it,
	/// and left from it goes to DrawShopManager.last; every other case uses previous.
	/// </summary>
	public void TurnLeft()
	{
		if(inServer)
			return;
		if(curPanel == DrawPanel.ExchangeCard)
		{
			DrawShopManager.Instance.last();
		}
		else if(DrawShopManager.Instance.curPubIndex == 0 && PlayerData.Instance.Switch.switch_exchangecard == 1)
		{
			showExchangeCardPanel();
		}
		else
		{
			DrawShopManager.Instance.previous();
		}
	}

	/// <summary>
	/// Mirror of TurnLeft: right from the last pub opens the exchange page, and right from that
	/// page returns to first.
	/// </summary>
	public void TurnRight()
	{
		if(inServer)
			return;
		if(curPanel == DrawPanel.ExchangeCard)
		{
			DrawShopManager.Instance.first();
		}
		else if(DrawShopManager.Instance.curPubIndex == DrawShopManager.Instance.lastPubIndex
		        && PlayerData.Instance.Switch.switch_exchangecard == 1) { 
			showExchangeCardPanel();
		}
		else
		{
			DrawShopManager.Instance.next();
		}
	}
	
	/// <summary>
	/// Fetches pool state. On success it stores friendship value, active pools and shown pubs, sets
	/// the draw red dot when a shown pub has a free single draw, and schedules a local push for the
	/// coin pool's free timer when that option is on. It then refreshes costs, clears enableRefresh
	/// and calls clientDo; on failure nothing runs.
	/// </summary>
	private Coroutine pickOpen(ClientDoHandler clientDo = null)
	{
		return StartCoroutine(ServerCommand
		                     .create(Command.PickOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
		                     .send<PickOpenResponce>((code, obj) =>
	     {
			if(code == (int)NetErrorCode.Success)
			{
				PlayerData.Instance.friendValue = obj.friend_value;
				DrawShopManager.Instance.SetActivePubPools(obj.pub_pool);
				DrawShopManager.Instance.SetShowPubs(obj.pubs);
				foreach(DrawPub pub in DrawShopManager.Instance.showPubs)
				{
					if(pub.free1)
					{
						RedTipManager.Instance.draw = true;
					}
                    if (pub.detail.id == (int)DrawPubEnumID.CoinPool)
                    {
                        if (HelixSingleton<OptionSetting>.Instance.IsPushOn((int)PushType.MysteryMerchant))
                        {
                            SDKManager.instance.jpush_localPush((int)PushType.MysteryMerchant, pub.freeCD, StrUtil.GetText("str_10429"));
                        }
                    } 
				}
				updateCost();
				enableRefresh = false;
				if(clientDo != null)
				{
					clientDo(obj);
				}
			}
		}));
	}
	
	/// <summary>
	/// Sets inServer before sending and clears it in both callback branches. guidetype is sent only
	/// when a guide id is present. The coroutine runs on ServerSender, so disabling this panel does
	/// not stop it. A diamond ten-draw increments pick10_tms and reports the first one when the
	/// count was 0.
	/// </summary>
	private Coroutine pickCard(int pubid, int drawid, string ten, string postgid, ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
	{
		inServer = true;
		return ServerSender.Instance.StartCoroutine(ServerCommand
		                                      .create(Command.PickCard, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
		                                      .addPostValue("pubid", pubid)
		                                      .addPostValue("drawid", drawid)
		                                      .addPostValue("ten", ten)
		                                      .addPostValue("guideid", postgid)
		                                      .addPostValue("guidetype", postgid.Length != 0 ? GuideType.Main.Name() : string.Empty)
		                                      .send<PickCardResponce>((code, obj) =>
	     {
			if(code == (int)NetErrorCode.Success)
			{
				DrawShopManager.Instance.updateShowPubs(obj.pubs);
				DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.DRAW_DO, 1);

				if (DrawShopManager.Instance.currentDrawCount == 10 && 
					DrawShopManager.Instance.currentPub.costType == ResType.Diamond)
				{
					if(PlayerData.Instance.Info.extendinfo.pick10_tms == 0)
						SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_First_Draw_Ten, 0d, string.Empty);
					PlayerData.Instance.Info.extendinfo.pick10_tms++;
				}
				foreach(DrawPub pub in DrawShopManager.Instance.showPubs)
				{
					if(pub.detail.id == (int)DrawPubEnumID.CoinPool)
					{
						if(HelixSingleton<OptionSetting>.Instance.IsPushOn((int)PushType.MysteryMerchant))
						{
							SDKManager.instance.jpush_localPush((int)PushType.MysteryMerchant, pub.freeCD, StrUtil.GetText("str_10429"));
						}
					}
				}

				if(clientDo != null)
				{
					clientDo(obj);
				}
				EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
				inServer = false;
			}
			else 
			{
				if(failDo != null)
				{
					failDo(code);
				}
				inServer = false;
			}
		}));
	}

    /// <summary>
    /// On success it replaces friendship value, adds badge, coin and sula coin, adds the loot
    /// lists, then requests full info for hero ids above 0; heroids 12, 0 and 15 give "12,15" once
    /// the trailing comma is trimmed.
    /// </summary>
    private Coroutine pickItem(int pubid, int drawid, ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
        inServer = true;
        return ServerSender.Instance.StartCoroutine(ServerCommand
                                              .create(Command.PickGetbox, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                                              .addPostValue("pubid", pubid)
                                              .addPostValue("drawid", drawid)
                                              .send<PickGetboxResponce>((code, obj) =>
        {
            if (code == (int)NetErrorCode.Success)
            {
                DrawShopManager.Instance.updateShowPubs(obj.pubs);
                PlayerData.Instance.friendValue = obj.friend_value;
                PlayerData.Instance.badge += obj.badge;
                PlayerData.Instance.coin += obj.coin;
                PlayerData.Instance.sulaCoin += obj.sula_coin;
                PlayerData.Instance.addLoot(obj.eqplist);
                PlayerData.Instance.addLoot(obj.itemlist);
                PlayerData.Instance.addLoot(obj.herolist);

				string getHeroIds = string.Empty;
				foreach(PveGetHero hero in obj.herolist)
				{
                    if (hero.heroid > 0)
					   getHeroIds +=  hero.heroid + ",";
				}
				if(getHeroIds != string.Empty)
				{
					getHeroIds = getHeroIds.Substring(0, getHeroIds.Length - 1);
					getHeroInfo(getHeroIds, ones =>
					            {
						HeroOneInfoResponce info = ones[0] as HeroOneInfoResponce;
						PlayerData.Instance.SetHeroAll(info.heros);
					});
				}

                if (clientDo != null)
                {
                    clientDo(obj);
                }              
                inServer = false;
            }
            else
            {
                if (failDo != null)
                {
                    failDo(code);
                }
                inServer = false;
            }
        }));
    }

	/// <summary>
	/// Calls clientDo only on success; failures are dropped.
	/// </summary>
	private void getHeroInfo(string ids, ClientDoHandler clientDo = null)
	{
		ServerSender.Instance.StartCoroutine(ServerCommand
		                                     .create(Command.HeroOneInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
		                                     .addPostValue("heroids", ids)
		                                     .send<HeroOneInfoResponce>((code, obj) =>
	    {
            if (code == (int)NetErrorCode.Success)
            {
                if (clientDo != null)
                {
                    clientDo(obj);
                }
                
            }
		}));
	}

	/// <summary>
	/// Callback shape for the request helpers: on success param[0] is the typed response, and
	/// failDo receives the integer error code.
	/// </summary>
	delegate void ClientDoHandler(params object[] param);
}
