/*
 * Shows a detail popup for one rank slot of the current hero card. The left side shows the slot's
 * item, its stat bonuses and an equip button, and the right side walks through that item's
 * composition tree. reload fills the left side and starts the reloadRight coroutine, which redraws
 * the right side for the selected item key and pushes that key onto clickPaths so the back buttons
 * can return to the previous item. A material with ingredients gets a compose view, and one
 * without gets a list of stages that drop it. Successful server replies write into the shared card
 * held by CardManager and raise Rank_Equip so other panels redraw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Data;
using CommandDataObjects;
using System;
using System.Linq;

public class CardRankItemPanel : MonoBehaviour {
	/// <summary>
	/// Read from CardManager on every access, so after a card switch it gives the new card rather
	/// than a cached one.
	/// </summary>
	private HeroCard curCard {
		get {
			return CardManager.Instance.currentCard;
		}
	}

	public List<GameObject> titelItems;
	public GameObject toItem;
	private int slotIndex;

	/// <summary>
	/// Subscriptions made here are removed in OnDestroy, so they last exactly as long as the panel.
	/// </summary>
	private void Awake() {
		EventMgr.Ins.RegistEvent (EvtType.Rank_ComposeDetail, OnComposeDetail);
		EventMgr.Ins.RegistEvent (EvtType.Card_CardChange, OnIndexChanged);
		EventMgr.Ins.RegistEvent (EvtType.Rank_Equip, OnEquipCallback);
	}

	private void OnDestroy() {
		EventMgr.Ins.UnRegistEvent (EvtType.Card_CardChange, OnIndexChanged);
		EventMgr.Ins.UnRegistEvent (EvtType.Rank_ComposeDetail, OnComposeDetail);
		EventMgr.Ins.UnRegistEvent (EvtType.Rank_Equip, OnEquipCallback);
	}

	void OnIndexChanged(params object[] param) {}

	void OnComposeDetail (params object[] param) {

	}

	void OnEquipCallback (params object[] param) {
		
	}

	private CardDetialController controller;
	void Start () {
		// Taken from the parent, so this panel must sit under an object carrying
		// CardDetialController; OnBack and OnEquip rely on it.
		controller = transform.parent.GetComponent<CardDetialController>();
	}

	void Update () {
	
	}

	/// <summary>
	/// Stack of item keys visited on the right side; the last entry is the item currently shown.
	/// </summary>
	private List<string> clickPaths;
	private CommandDataObjects.Rank rankInfo;
	private ItemCompositioninfoResponce compositionInfo;

	/// <summary>
	/// Redraws the last shown slot when the popup is re-enabled; before the first reload rankInfo
	/// is null and nothing happens.
	/// </summary>
	void OnEnable ()
	{
		if (rankInfo != null) {
			reload (rankInfo);
		}
	}

	/// <summary>
	/// With init true every child is hidden first and shown again at the end of reloadRight; the
	/// slot arrows pass false so the popup is not blanked while switching slots.
	/// </summary>
	public void reload(CommandDataObjects.Rank info, bool init = true)
	{
		if (init) {
			NGUITools.SetActiveChildren(gameObject, false);
		}
		rankInfo = info;
		gameObject.SetActive (true);

		Util.OnClick (transform.Find ("TopLeft/btnBack"), delegate(GameObject go) {
			Destroy(gameObject);
		});
		var detail = Data.Material.create (int.Parse (info.item_key));

		// left
		Transform left = transform.Find ("Left");
		// Reset so composition browsing starts again from this slot's item.
		clickPaths = new List<string>();

		// reloadRight waits before doing anything, so its drawing runs after the rest of reload
		// has filled the left side.
		StartCoroutine(reloadRight(info.item_key));
		Util.Text(left.Find("Label_1"), detail.name);
		Util.Text(left.Find("Label_2"), string.Empty);
		Util.Text(left.Find("info/Label_1"), detail.desc);
		Util.DoTexture(left.Find("icon"), "award/" + detail.pic);
		left.Find("icon").GetComponentInChildren<UISprite>().spriteName = Util.Color2Item(detail.material_color);

		// Equip button: on success copies the new combat value and the slot's load and active
		// flags into the current card, takes one item from the inventory, reloads card data,
		// raises Rank_Equip and closes the popup if it still exists.
		Util.OnClick(left.Find("btn"), delegate(GameObject go) {
			ServerSender.Instance.StartCoroutine((ServerCommand.create(Command.RankPutonitem)
			                .addPostValue("heroid", curCard.hero.heroid)
			                .addPostValue("pos_id", info.pos_id))
			               .send<RankPutonitemResponce>(delegate(int code, RankPutonitemResponce obj) {
				if(code == 0) {
					HeroCard data = curCard;
					data.hero.ce = obj.hero.ce;
					CommandDataObjects.Rank rank = data.hero.ranks.Find(one => {return one.pos_id == info.pos_id;});
					rank.load = obj.load;
					rank.active = obj.active;

					Util.Decrease(Util.Detail(rankInfo), 1);

					CardManager.Instance.currentCard.reloadData();
					EventMgr.Ins.DoEvent(EvtType.Rank_Equip);
					// The popup may have been closed while the request was in flight, so it is
					// only destroyed if it still exists.
					if(!Util.GoExist(this)) return;
					Destroy(gameObject);
				}
			}, go.transform));
		});

		// bonus
		var bonus = Cala.getRankItemBonus(curCard, info.pos_id);
		// The grid has four labels, Label_2 to Label_5; label i+2 shows bonus i and the rest are
		// hidden. With two bonuses, Label_2 and Label_3 show and Label_4 and Label_5 hide. The
		// bonus value is cast to int before display.
		Transform grid = left.Find ("info/Grid");
		for(int i = 0; i < 4; ++i) {
			var bonusNode = grid.transform.Find("Label_" + (i + 2));
			bonusNode.gameObject.SetActive(i < bonus.Count);
			if(i < bonus.Count) {
				Util.Text(bonusNode, "+" + (int)bonus[i].Value);
				Util.Text(bonusNode.Find("Label"), Util.FormatBonus(bonus[i].Key));
			}
		}
	}

	/// <summary>
	/// Redraws the right side for item key who; needAddPath is false after composing so the same
	/// key is not pushed twice.
	/// </summary>
	IEnumerator reloadRight(string who, bool needAddPath = true)
	{
		yield return new WaitForSeconds(0f);
		// The equip button shows only when the slot is empty and at least one of its item is
		// owned; rechecking it here lets composing the item enable it.
		transform.Find ("Left/btn").gameObject.SetActive (rankInfo.load == 0 && Util.Num(Util.Detail(rankInfo)) > 0);
		Debug.Log (Util.Detail (rankInfo).name + ":" + Util.Num(Util.Detail(rankInfo)));
		var itemDetail = Data.Material.create (int.Parse (who));
		Debug.Log (Util.Num (itemDetail));
		// An empty ingredient list means the item cannot be composed, so tag_1 (drop sources) is
		// shown instead of tag_4 (compose).
		var parts = Util.GetNeeds (itemDetail);
		if(needAddPath) clickPaths.Add (who);

		var right = transform.Find ("Right");
		bool canCompose = parts.Count > 0;
		var tag1 = right.Find ("tag_1");
		var tag2 = right.Find ("tag_4");
		var detail = Data.Material.create (int.Parse (who));
		tag1.gameObject.SetActive (!canCompose);
		tag2.gameObject.SetActive (canCompose);

		if(!canCompose) {
			// Back shows only when there is a previous item. Clicking removes both the current and
			// the previous key, and reloadRight pushes the previous one again: [A,B,C] becomes
			// [A], then reloadRight(B) gives [A,B].
			tag1.Find("btn").gameObject.SetActive(clickPaths.Count > 1);
			Util.OnClick(tag1.Find("btn"), delegate(GameObject go) {
				int pathsCount = clickPaths.Count;
				string key = clickPaths[pathsCount - 2];
				clickPaths.RemoveRange(pathsCount - 2, 2);
				StartCoroutine(reloadRight(key));
			});

			// Each entry holds three ints that are joined with underscores into the stage key; the
			// second is compared to StageType.Elite.
			List<List<int>> realStage = Cala.GetLootGuideList(detail);

			Util.Text(tag1.Find("label_2"), StrUtil.GetText("str_10022"));
			// With no drop stages the text label shows in place of the stage list.
			tag1.Find("label_2").gameObject.SetActive(realStage.Count == 0);
			tag1.Find("library").gameObject.SetActive(realStage.Count != 0);
			Util.DoTexture(tag1.Find("icon"), "award/" + detail.pic);
			Util.Text(tag1.Find("icon/Label"), detail.name);
			tag1.Find("icon/Sprite").GetComponent<UISprite>().spriteName = Util.Color2Item(detail.material_color);
			tag1.Find("icon/Fragment").gameObject.SetActive(detail.fragment == 1);


			if(realStage.Count != 0) {
				int itemCount = realStage.Count;
				var wrap = tag1.Find("library/items/Scroll View/WrapContent").GetComponent<MyWrapContent>();
				wrap.ResetIndex(itemCount);
				// The row index is the negated realIndex r; rows outside 0 to itemCount-1 have
				// their children hidden.
				wrap.onInitializeItem = delegate (GameObject go, int i, int r) {
					int index = -r;
					Transform itemTs = go.transform;
					bool exsit = index >= 0 && index < itemCount;
					NGUITools.SetActiveChildren(itemTs.gameObject, exsit);
					if(exsit) {
						List<int> stage = realStage[index];
						string stageKey = stage[0] + "_" + stage[1] + "_" + stage[2];
						var stageInfo = TuituStageinfo.create(stageKey);

						// Elite stages get no title; the others format str_10023 with the
						// formatted first number and the map type name.
						string tit = stage[1] == (int)StageType.Elite ? string.Empty : StrUtil.GetText("str_10023");
						// Remaining tries come from the PlayerData cache. On a miss the label is
						// filled with an empty count and a PveShowstage request fetches the value,
						// caches it and fills the label, but only if the popup still exists.
						var pveShow = PlayerData.Instance.GetStageOne(stageInfo);
						if(pveShow == null) {
							Util.Text(itemTs.Find("label_3"), StrUtil.GetText("剩余次数：{0}", ""));
							ServerSender.Instance.StartCoroutine((ServerCommand.create(Command.PveShowstage)
							                .addPostValue("mapid", stageInfo.map_id)
							                .addPostValue("type", stageInfo.type_id)
							                .addPostValue("stageid", stageInfo.stage_id))
							               .send<PveShowstageResponce>(delegate(int code, PveShowstageResponce pvestage) {
								if(code == 0) {
									if(!Util.GoExist(this))  return;
									PlayerData.Instance.SetStageOne(pvestage, stageInfo);
									Util.Text(itemTs.Find("label_3"), StrUtil.GetText("剩余次数：{0}", pvestage.lefttms));
								}
							}));
						} else {
							Util.Text(itemTs.Find("label_3"), StrUtil.GetText("剩余次数：{0}", pveShow.lefttms));
						}
						Util.Text(itemTs.Find("label_1"), tit.Length == 0 ? string.Empty : string.Format(tit, Util.NumberFormat(stage[0]), Util.MapTypeName(stage[1])));
						Util.Text(itemTs.Find("label_2"), stageInfo.stage_name);
						// Tapping a row makes that stage current and pushes the Map scene in
						// Normal entry mode.
						Util.OnClick(itemTs.Find("item"), g => {
							UnityEngine.Debug.Log("stage: " + stageKey);
							PlayerData.Instance.currentStage = new StageInfo(stageInfo);

							MapPanel.entry = MapPanel.Entry.Normal;
							HelixSingleton<SceneMgr>.Instance.Push(GScene.Map, true);
						});
					}
				};
				// Called after the callback is assigned so the visible rows draw through it.
				wrap.UpdateAllItem();
			}
		} else {
			// Same back behaviour as on tag_1.
			tag2.Find("btn_2").gameObject.SetActive(clickPaths.Count > 1);
			tag2.Find("btn_2").gameObject.SetActive(clickPaths.Count > 1);
			Util.OnClick(tag2.Find("btn_2"), delegate(GameObject go) {
				int pathsCount = clickPaths.Count;
				string key = clickPaths[pathsCount - 2];
				clickPaths.RemoveRange(pathsCount - 2, 2);
				StartCoroutine(reloadRight(key));
			});
			// Compose: on success adds one to the owned count, through the slot's item detail if
			// who is the slot's item and otherwise through its material. It then removes the spent
			// items the reply lists, plays a sound, raises Rank_Equip and redraws the same key
			// without pushing it again.
			Util.OnClick(tag2.Find("btn_1"), delegate(GameObject go) {
				ServerSender.Instance.StartCoroutine((ServerCommand.create(Command.ItemComposition)
				                .addPostValue("item_key", who))					
				               .send<ItemCompositionResponce>(delegate(int c, ItemCompositionResponce o) {
					if(c == 0) 
					{ 
						if(rankInfo.item_key == who) {
							Util.Increase(Util.Detail(rankInfo), 1);
						}
						else 
						{
							var mat = Data.Material.create(int.Parse(who));
							if(mat != null)
								Util.Increase(mat, 1);
						}
						if(o.items != null)
							PlayerData.Instance.removeLoot(o.items);

						EventAudioListener.Instance.PlayOneShot("medal_comp");
						EventMgr.Ins.DoEvent(EvtType.Rank_Equip);
						if(!Util.GoExist(this)) return;
						StartCoroutine(reloadRight(who, false));
					}
				}, go.transform));
			});

			Util.DoTexture (tag2.Find("icon"), "award/" + detail.pic);
			tag2.Find("icon/Fragment").gameObject.SetActive(detail.fragment == 1);
			tag2.Find("icon/Sprite").GetComponentInChildren<UISprite>().spriteName = Util.Color2Item(detail.material_color);
			Util.Text(tag2.Find("icon/name"), detail.name);
			Util.Text(tag2.Find("Price/Label"), detail.combine_cost);

			// Four fixed cells; those past the ingredient count are hidden. The click handler
			// parses the cell's GameObject name as the index into parts, so cells must be named 0
			// to 3 in order. "+" marks ingredients that have drop stages, and clicking a cell
			// pushes that ingredient onto the path.
			UIGrid grid = tag2.Find("mats").GetComponent<UIGrid>();
			for(int i = 0; i < 4; ++i) {
				Transform cellTrans = grid.transform.GetChild(i);
				bool visable = i < parts.Count;
				cellTrans.gameObject.SetActive(visable);
				if(visable) {
				    var cellInfo = parts[i];
					var cellDetail = Data.Material.create(int.Parse(cellInfo.needkey));
					Util.DoTexture(cellTrans.Find("icon"), "award/" + cellDetail.pic);
					cellTrans.Find("Fragment").gameObject.SetActive(cellDetail.fragment == 1);
					cellTrans.Find("Sprite").GetComponent<UISprite>().spriteName = Util.Color2Item(cellDetail.material_color);
					Util.Text(cellTrans.Find("name"), cellDetail.name);
					Util.Text(cellTrans.Find("num"), cellInfo.havenum + "/" + cellInfo.neednum);
					cellTrans.Find("+").gameObject.SetActive(Cala.GetLootGuideList(cellDetail).Count > 0);
					System.Action<GameObject> action = (GameObject g) => {
						StartCoroutine(reloadRight(parts[int.Parse(g.name)].needkey, true));
					};
					Util.OnClick(cellTrans, new UIEventListener.VoidDelegate(action));
				} 
			}
			grid.enabled = true;
		}

		// Shows the children hidden by reload when init is true.
		NGUITools.SetActiveChildren(gameObject, true);
		// Arrows are bound only outside a soft guide. Slot positions wrap over 1 to 6: left from 1
		// goes to 6 and right from 6 goes to 1, and the target is reloaded with init false.
		if(!GuideManager.Instance.softGuideing && rankInfo != null) {
			Util.OnClick(transform.Find("btn_L"), go => {
				int nextPos = rankInfo.pos_id == 1 ? 6 : rankInfo.pos_id - 1;
				var nextRank = curCard.hero.ranks.Find(one => one.pos_id == nextPos);
				if(nextRank != null) {
					reload(nextRank, false);
				}
			});
			Util.OnClick(transform.Find("btn_R"), go => {
				int nextPos = rankInfo.pos_id == 6 ? 1 : rankInfo.pos_id + 1;
				var nextRank = curCard.hero.ranks.Find(one => one.pos_id == nextPos);
				if(nextRank != null) {
					reload(nextRank, false);
				}
			});
		}
	}

	public void OnBack ()
	{
		controller.OnRank ();
	}

	/// <summary>
	/// Equips through the controller's rank view instead of the popup; it indexes ranks by pos_id
	/// minus one, so the list must be ordered by pos_id starting at 1.
	/// </summary>
	public void OnEquip ()
	{
		HeroCard data = curCard;
		ServerSender.Instance.StartCoroutine ((ServerCommand.create (Command.RankPutonitem)
		                .addPostValue ("heroid", data.hero.heroid.ToString ())
		                .addPostValue ("pos_id", rankInfo.pos_id.ToString ()))
		               .send<RankPutonitemResponce> (delegate(int code, RankPutonitemResponce obj) {
			if (code == 0) {
				data.hero.ce = obj.hero.ce;
				data.hero.ranks [obj.pos_id - 1].active = obj.active;
				data.hero.ranks [obj.pos_id - 1].load = obj.load;
				if(Util.GoExist(controller)) controller.OnRank ();
			}
		}));
	}

	private delegate void ComposeFinished ();

}
