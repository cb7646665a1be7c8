/*
 * Runs the card selection screen on top of the CustomCardMgr singleton. OnEnable opens the list
 * view for UseType.All and the detail view otherwise. Tapping a card in the list moves the cursor
 * by card id. The detail view shows the stats, bonds and skills of the current card, and Update
 * draws the portrait again every frame from the cursor. btn_2 sends the chosen card to the server
 * with the item key, applies the returned items, cards and heroes to PlayerData, then pops the
 * scene. Both sub-panels are built from resources the first time they are used.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;

public class CustomCardPanel : MonoBehaviour {
	public Transform pic;

	/// <summary>
	/// Number of cards per grid row. OnList uses it to count the rows and to turn a row number into
	/// card indices.
	/// </summary>
	private int row = 5;
	/// <summary>
	/// Attributes shown in the stat grid, each mapped to the category that
	/// HeroCardCultivate.GetLimit uses to scale its bar. Grid children are taken by position, in
	/// the order the keys are enumerated.
	/// </summary>
	private Dictionary<HeroAttribute, int> displayConfig = new Dictionary<HeroAttribute, int> {
		{ HeroAttribute.TotalHp, 3 },
		{ HeroAttribute.Attack, 0 },
		{ HeroAttribute.PhysicalDefence, 0 },
		{ HeroAttribute.SpellDefence, 0 },
		{ HeroAttribute.AntiEvade, 1 },
		{ HeroAttribute.Evade, 1 },
		{ HeroAttribute.Crit, 1 },
		{ HeroAttribute.AntiCrit, 1 },
		{ HeroAttribute.BackPower, 2 },
		{ HeroAttribute.BackDefence, 2 },
	};

	private static UIEventListener.VoidDelegate bgv;

	void Start() {
		Util.OnClick (transform.Find ("TopLeft/btnBack"), delegate(GameObject go) {
			HelixSingleton<SceneMgr>.Instance.Pop();
		});

		// Confirms the current card as the item's choice, sending item_key and card_key as a Game
		// GET command.
		Util.OnClick(transform.Find("btn_2"), delegate (GameObject go) {
			if (HelixSingleton<CustomCardMgr>.Instance.Current == null) {
				return;
			}
			Debug.Log(Current.card_id);
			ServerSender.Instance.StartCoroutine(ServerCommand
				.create(CommandDataObjects.Command.ItemSelectcard, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.addPostValue<int> ("item_key", HelixSingleton<CustomCardMgr>.Instance.item_key)
				.addPostValue<string> ("card_key", Current.card_id.ToString())
				.send<CommandDataObjects.ItemSelectcardResponce>(new CommandCallback<CommandDataObjects.ItemSelectcardResponce>((code, obj) => {
					// A non-zero code ends the callback before any player data is changed.
					if (code != 0) {
						return;
					}

					var items = new List<CommandDataObjects.ItemOne>();
					items.Add(obj.item);
					PlayerData.Instance.SetItemNum(items);
					if (obj.cards != null) {
						PlayerData.Instance.AddFoodAll(obj.cards);
					}

					// Collects the card keys of returned heroes whose heroid is above zero, so
					// that CardAvg can play for them before the screen closes.
					var ids = new List<int>();
					if (obj.heros != null) {
						obj.heros.ForEach(one => {
							if (one.heroid > 0) {
								ids.Add(int.Parse(one.card_key));
							}
						});
						var type = new CommandDataObjects.HeroAllResponce();
						type.heros = obj.heros;
						PlayerData.Instance.SetHeroAll(type, true);
					}

					// Pops this scene, switches any open InventoryPanel to its Item tab, then
					// shows the chosen card.
					var back = new System.Action(() => {
						HelixSingleton<SceneMgr>.Instance.Pop();
						var panel = GameObject.FindObjectOfType<InventoryPanel>();
						if (panel != null) {
							panel.GoTag(ItemType.Item);
						}
						Util.CardShow(Current.card_id, ()=>{});
					});

					// With no new heroes the screen closes at once; otherwise it closes after the
					// CardAvg callback.
					if (ids.Count == 0) {
						back();
					} else {
						Util.CardAvg(ids, ()=>{
							back();
						});
					}
				}), go.transform));
		});
		Util.OnClick (transform.Find ("btn_1"), delegate(GameObject go) {
			OnDetail();
		});
		Util.OnClick (transform.Find ("btn_3"), delegate(GameObject go) {
			OnList();
		});
	}

	void OnEnable() {
		if (HelixSingleton<CustomCardMgr>.Instance.Empty()) {
			return;
		}
		// The title and the three action buttons depend on useType: only All shows btn_1, btn_2
		// and btn_3. The arrows need more than one card.
		Util.Text (transform.Find ("TopLeft/titleLabel/Label"), HelixSingleton<CustomCardMgr>.Instance.useType != CustomCardMgr.UseType.All ? StrUtil.GetText("角色预览") : StrUtil.GetText("道具使用"));
		Util.SetActiveSafe(transform.Find("btn_1"), HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.All);
		Util.SetActiveSafe(transform.Find("btn_2"), HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.All);
		Util.SetActiveSafe(transform.Find("btn_3"), HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.All);
		Util.SetActiveSafe (transform.Find ("CharacterPanel/btnRight"), HelixSingleton<CustomCardMgr>.Instance.cards.Count > 1);
		Util.SetActiveSafe (transform.Find ("CharacterPanel/btnLeft"), HelixSingleton<CustomCardMgr>.Instance.cards.Count > 1);
		// The portrait stays hidden until Update draws it for the current card.
		Util.SetActiveSafe (pic, false);
		if (HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.All) {
			OnList ();
		} else {
			OnDetail ();
		}
	}

	/// <summary>
	/// Rebuilds the whole detail view. The arrow handlers call it again after moving the cursor, so
	/// every binding below is set again for the new card.
	/// </summary>
	void OnDetail() {
		Util.SetActiveSafe(dlgList, false);
		Util.SetActiveSafe(dlgDetail, true);
		Util.SetActiveSafe(transform.Find("btn_1"), false);
		Util.SetActiveSafe(transform.Find("btn_3"), (true && HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.All));
		Util.SetActiveSafe (transform.Find ("CharacterPanel/btnRight"), HelixSingleton<CustomCardMgr>.Instance.cards.Count > 1);
		Util.SetActiveSafe (transform.Find ("CharacterPanel/btnLeft"), HelixSingleton<CustomCardMgr>.Instance.cards.Count > 1);
		Util.SetActiveSafe(transform.Find("CharacterPanel/0/bg/Label"), HelixSingleton<CustomCardMgr>.Instance.useType != CustomCardMgr.UseType.FriendList);
		Util.OnClick(dlgDetail.Find("btnRight"), delegate(GameObject go) {
			HelixSingleton<CustomCardMgr>.Instance.Next();
			OnDetail();
		});
		Util.OnClick(dlgDetail.Find("btnLeft"), delegate(GameObject go) {
			HelixSingleton<CustomCardMgr>.Instance.Prev();
			OnDetail();
		});

		var tab0 = dlgDetail.Find("tab/0");
		var tab1 = dlgDetail.Find("tab/1");
		var page0 = dlgDetail.Find("0");
		var page1 = dlgDetail.Find("1");
		// Each page starts visible or hidden to match its tab's toggle state.
		Util.SetActiveSafe(page0, tab0.GetComponent<UIToggle>().value);
		Util.SetActiveSafe(page1, tab1.GetComponent<UIToggle>().value);
		Util.OnClick(tab0, delegate(GameObject go) {
			Util.SetActiveSafe(page0, true);
			Util.SetActiveSafe(page1, false);
		}); 
		Util.OnClick(tab1, delegate(GameObject go) {
			Util.SetActiveSafe(page1, true);
			Util.SetActiveSafe(page0, false);
		});	
		// Shows the catalogue card at level 40. In FriendList mode it is replaced by the hero card
		// at the cursor, which carries that hero's own data.
		var card = DataLoader.Instance.getCard(Current.card_id); 
		card.level = 40;
		card.reloadData();
		if (HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.FriendList) {
			card = HelixSingleton<CustomCardMgr>.Instance.detailCards.Find(c => c.baseCard.card_id == Current.card_id);
			card = HelixSingleton<CustomCardMgr>.Instance.detailCards[HelixSingleton<CustomCardMgr>.Instance.index];
			card.reloadData();
		}
		// Walks the grid children in step with the keys. For example, 500 against a limit of 1000
		// tweens the bar to 0.5 over 0.2 seconds.
		var index = 0;
		foreach (var key in displayConfig.Keys) {
			var one = page0.Find("info/Grid").GetChild(index);
			var green = one.Find("Green").GetComponent<UISlider>();
			Util.Text(one.Find("Number"), (int)card[key]);
			Util.Text(one.Find("Label"), StringEnum.Name(key));
			DOTween.To(() => green.value, x => green.value = x, (float)card[key] / HeroCardCultivate.GetLimit(card, displayConfig[key]), 0.2f);
			index++;
		}
		Util.BackRankTransform(page0.Find("info/BackPower"), (float)card[HeroAttribute.BackPower]);
		Util.BackRankTransform(page0.Find ("info/BackDefence"), (float)card [HeroAttribute.BackDefence]);
		Util.SpriteName(page0.Find("title_1/icon"), "F" + card.classId);
		Util.Text(page0.Find("title_1/name"), card.cardName);
		var bondIds = card.bondedCardIds;
		Util.Text(page0.Find("title_2/name"), StrUtil.GetText(card.baseCard.bond_name));
		// Two bond slots; a missing bond id counts as 0 and hides its slot.
		for (int i = 0; i < 2; i++) {
			int one = i >= bondIds.Count ? 0 : bondIds[i];
			Transform item = page0.Find("Bonds/item_" + (i + 1));
			item.gameObject.SetActive(one > 0);
			if (one > 0) {
				Util.Head(item.Find("faceFrame"), one, 0, 0);
			}
		}
		Util.SetActiveSafe(page0.Find("Bonds"), HelixSingleton<CustomCardMgr>.Instance.useType != CustomCardMgr.UseType.FriendList);
		var parent = page1.Find("skillList");
		// The active skill goes first, so button 0 is the active one, followed by the passives.
		var ids = new List<int>();
		ids.Add(Current.active_skill_id);
		ids.AddRange(Current.passive_skill_id);
		// Fills the shared description area from a skill, or clears it when given null. Skilltype
		// 1 shows the icon, and any other type shows the name in its place.
		var reloadSkill = new System.Action<CommandDataObjects.Skill>(one => {
			if (one == null) {
				Util.Text(parent.Find("name"), string.Empty);
				Util.Text(parent.Find("skillicon/name"), string.Empty);
				Util.DoTexture(parent.Find("skillicon"), string.Empty, false);
				Util.Text(parent.Find("discription"), string.Empty);
				return;
			}
			var skill = SkillData.create(int.Parse(one.skill_key));
			var isActive = one.skilltype == 1;
			Util.Text(parent.Find("name"), StrUtil.GetText(skill.skill_name));
			Util.Text(parent.Find("skillicon/name"), !isActive ? StrUtil.GetText(skill.skill_name) : string.Empty);
			Util.DoTexture(parent.Find("skillicon"), isActive ? "skill/" + skill.icon : string.Empty, false);
			Util.Text(parent.Find("discription"), skill.skill_desc.description(one.skilllv));
			if (HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.FriendList) {
				parent.Find("discription").GetComponent<UILabel>().color = Color.white;
			}
		});	

		// Four skill buttons. When there are fewer ids, the rest get 0 and are hidden by the id >
		// 100000 test at the end of the loop.
		for (int i = 0; i < 4; i++) {
			var id = i >= ids.Count ? 0 : ids[i];
			var one = parent.Find("btns").GetChild(i);
			// In FriendList mode, a slot whose skill the hero does not have is hidden and skipped.
			if (HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.FriendList) {
				var sk = card.hero.skills.Find(o => o.skill_key == id.ToString()); 
				Util.SetActiveSafe (one, sk != null);
				if (sk == null) {
					continue;
				}
			}
			var skill = SkillData.create(id);
			var isActive = i == 0;
			if (skill != null && id > 100000) {
				// Builds a display-only skill at level 1, typed by slot. In FriendList mode it
				// takes the level and type of the hero's own skill.
				var vskill = new CommandDataObjects.Skill();
				vskill.skilllv = 1;
				vskill.skilltype = isActive ? 1 : 2;
				vskill.skill_key = id.ToString();

				if (HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.FriendList) {
					var sk = card.hero.skills.Find(o => o.skill_key == id.ToString()); 
					vskill.skilllv = sk.skilllv;
					vskill.skilltype = sk.skilltype;
				}

				Util.SetActiveSafe(one.Find("icon"), isActive);
				Util.SetActiveSafe(one.Find("back_1"), isActive);
				Util.SetActiveSafe(one.Find("name"), !isActive);
				Util.Text(one.Find("name"), StrUtil.GetText(skill.skill_name));
				Util.DoTexture(one.Find("icon"), "skill/" + skill.icon, false);
				Util.SetActiveSafe (one.Find ("lv"), HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.FriendList);
				Util.Text (one.Find ("lv"), StrUtil.GetText ("str_10468", vskill.skilllv));

				// The active skill's description is shown first; clicking any button replaces it.
				if (isActive) {
					reloadSkill(vskill);
				}
				Util.OnClick(one, delegate(GameObject go) {
					reloadSkill(vskill);
				});
			}
			Util.SetActiveSafe(one, skill != null && id > 100000);
		}
	}

	/// <summary>
	/// Shows the card grid and binds each row's items to cards taken from the manager's list.
	/// </summary>
	void OnList() {
		Util.SetActiveSafe(dlgList, true);
		Util.SetActiveSafe(dlgDetail, false);
		Util.SetActiveSafe(transform.Find("btn_1"), true);
		Util.SetActiveSafe(transform.Find("btn_3"), false);
		var panel = dlgList.GetComponentInChildren<MyWrapContent>();
		var cards = HelixSingleton<CustomCardMgr>.Instance.cards;
		Debug.Log(cards.Count);
		// Integer division runs first: with 7 cards, 7 / 5 = 1, plus 0.5 gives 1.5, which rounds
		// up to 2 rows.
		panel.ResetIndex(Mathf.CeilToInt(cards.Count / row + 0.5f), true);
		panel.ResetPosition();
		panel.onInitializeItem = (go, wrapIndex, realIndex) => {
			// Row numbers are realIndex negated, so a realIndex of -1 gives row 1, which holds
			// cards 5 to 9.
			var index = -realIndex;
			var parent = go.transform;
			for (int i = 0; i < row; i++) {
				int one = index * row + i;
				// Slots past the end of the list get null, which hides that item.
				var data = one < 0 || one >= cards.Count ? null : cards[one];
				var item = parent.Find("item_" + (i + 1));
				if (item != null && data != null) {
					item.gameObject.SetActive(true);
					Util.Head (item.Find ("faceFrame"), data.card_id, 0, 0);
					Util.Text (item.Find ("name"), StrUtil.GetText (data.card_name));
					// Tapping an item moves the cursor to that card id. Select leaves the cursor
					// as it is if the id is not in the list.
					Util.OnClick (item, delegate(GameObject goo) {
						HelixSingleton<CustomCardMgr>.Instance.Select(data.card_id);
					});
				}
				if (item != null && data == null) {
					item.gameObject.SetActive(false);
				}
			}
		};
		panel.UpdateAllItem();
	}

	/// <summary>
	/// Draws the current card's portrait every frame, so moving the cursor shows up without any
	/// other call.
	/// </summary>
	void Update() {
		var one = HelixSingleton<CustomCardMgr>.Instance.Current;
		if (one != null) {
			Util.SetActiveSafe (pic, true);
			Util.DoSkin(pic, one.pic, SkinType.Story, false, false);

			// FriendList mode draws over it with the hero's own skin, looked up by type id and
			// skin id.
			if (HelixSingleton<CustomCardMgr>.Instance.useType == CustomCardMgr.UseType.FriendList) {
				var heroCard = HelixSingleton<CustomCardMgr>.Instance.detailCards[HelixSingleton<CustomCardMgr>.Instance.index];
				var path = Util.GetSkinPathWithId(heroCard.typeId, heroCard.hero.skin_id, SkinType.Story);
				Util.DoTexture(pic, path, false);
			} 
		}
	}

	/// <summary>
	/// Finds the list sub-panel, and on first use creates it from resources and names it so that
	/// later Find calls reach it.
	/// </summary>
	private Transform dlgList {
		get {
			var panel = transform.Find("CardPanel"); 
			if (panel == null) {
				var go = NGUITools.AddChild(gameObject, ResLoader.Load("UI/Inventory/CardPanel") as GameObject);
				go.name = "CardPanel";
				panel = go.transform;
			}
			return panel;
		}
	}

	private Transform dlgDetail {
		get {
			var panel = transform.Find("CharacterPanel"); 
			if (panel == null) {
				var go = NGUITools.AddChild(gameObject, ResLoader.Load("UI/Inventory/CharacterPanel") as GameObject);
				go.name = "CharacterPanel";
				panel = go.transform;
			}
			return panel;
		}
	}

	/// <summary>
	/// Shortcut to the manager's wrapped cursor card.
	/// </summary>
	private Data.Card Current
	{
		get{ return HelixSingleton<CustomCardMgr>.Instance.Current; }
	}
}
