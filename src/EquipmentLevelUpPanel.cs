/*
 * Drives an equipment detail panel for the current hero card. The Left area shows the selected
 * slot's equipment and its stats. The Right area switches among six tag panels: level-up, max
 * level, class-up requirements, material composition, recommended stages and material description.
 * The selected slot is kept in CardManager.Instance.eqpSlotID and moved by pageMgr; a page change
 * clears the material history and calls updateAll, which redraws Left and, through the
 * lvUpPanelEnabled toggle, lets TabLvOrStageUp choose a tag. Clicking a material pushes it onto
 * itemStack and opens tag 1, 4 or 6, and SynthesisBack pops it. Server actions change local card
 * and bag data on success and redraw only while the panel object still exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EquipmentLevelUpPanel : MonoBehaviour
{
	/// <summary>
	/// Page index equals the equipment slot index; initPageMgr sets its range to 0..5 and its
	/// starting page.
	/// </summary>
	private PageManager pageMgr = new PageManager(true, 1, 1, 1);

	/// <summary>
	/// Read again from CardManager on every access, so every method works on whichever card is
	/// current at that moment.
	/// </summary>
	private HeroCard curCard { get { return CardManager.Instance.currentCard; } }

	/// <summary>
	/// Looked up by path on every access; it is the scroll list of stages used by tag 1.
	/// </summary>
	private MyWrapContent tag1wrap { get { return Util.GetComponetSafe<MyWrapContent>(transform.Find("Right/tag_1/library/items/Scroll View/WrapContent")); } }

	/// <summary>
	/// Tab 1 selected means the level-up side; unselected means the class-up requirement side (tab
	/// 2).
	/// </summary>
	private bool lvUpPanelEnabled
	{
		get { return Util.GetComponetSafe<UIToggle>(transform.Find("Right/tab/1")).value; }
		set
		{
			var bOld = Util.GetComponetSafe<UIToggle>(transform.Find("Right/tab/1")).value;
			// TabLvOrStageUp runs before the toggles are changed below, so its own read of this
			// property still sees the old toggle state.
			TabLvOrStageUp();
			// Toggles are only written when the requested value differs, so setting the same value
			// just re-runs TabLvOrStageUp.
			if (bOld != value)
			{
				Util.GetComponetSafe<UIToggle>(transform.Find("Right/tab/1")).Set(value);
				Util.GetComponetSafe<UIToggle>(transform.Find("Right/tab/2")).Set(!value);
			}
		}
	}


	private void Awake()
	{
		// Wires paging before Start; relies on CardManager already holding a current card with a
		// hero.
		initPageMgr();
	}

	private void Start()
	{
		// Effects stay stopped until OnLevelUp or OnStageUp plays them.
		Util.StopParticle(transform);
	}

	/// <summary>
	/// Tag 0 means no Right panel: tabs and box are hidden and Left is centred at x = 0; any other
	/// tag shifts Left to x = -382 to make room. Tags 1, 4 and 6 read a Data.Material from objs[0],
	/// so callers pass one for those tags.
	/// </summary>
	private void setTagPanel(int tag, params object[] objs)
	{
		var left = transform.Find("Left");
		if (null != left)
		{
			if (0 == tag)
			{
				Util.SetActiveSafe(transform.Find("Right/tab"), false);
				Util.SetActiveSafe(transform.Find("Right/box"), false);

				left.localPosition = new Vector2(0.0f, left.localPosition.y);
			}
			else
			{
				Util.SetActiveSafe(transform.Find("Right/tab"), true);
				Util.SetActiveSafe(transform.Find("Right/box"), true);

				left.localPosition = new Vector2(-382.0f, left.localPosition.y);
			}
		}
		// Activates only the panel whose number matches tag; with tag 0 all six are hidden.
		for (var t = 1; t <= 6; ++t)
		{
			Util.SetActiveSafe(getTagPanelTs(t), t == tag);
		}
		switch (tag)
		{
		case 1:
			showTag1(objs[0] as Data.Material);
			break;
		case 2:
			showTag2();
			break;
		case 3:
			showTag3();
			break;
		case 4:
			showTag4(objs[0] as Data.Material);
			break;
		case 5:
			showTag5();
			break;
		case 6:
			showTag6(objs[0] as Data.Material);
			break;
		}
	}

	private void initPageMgr()
	{
		// Arrow buttons only appear when the hero has more than one equipment.
		Util.SetActiveSafe(transform.Find("btn_L"), curCard.hero.equips.Count > 1);
		Util.SetActiveSafe(transform.Find("btn_R"), curCard.hero.equips.Count > 1);
		// On a page change the slot id follows the page, the material history is dropped because
		// it belongs to the old equipment, and everything is redrawn.
		pageMgr.changePg += () =>
		{
			CardManager.Instance.eqpSlotID = pageMgr.curPage;
			itemStack.Clear();
			updateAll();
		};
		pageMgr.minPage = 0;
		pageMgr.maxPage = 5;
		// The handler is attached before curPage is assigned from the stored slot id.
		pageMgr.curPage = CardManager.Instance.eqpSlotID;
	}

	/// <summary>
	/// Rebinds the button each time a panel is drawn; Clear first so the old material's click is
	/// not kept alongside the new one.
	/// </summary>
	private void updateItemCallback(UIButton itemBtn, Data.Material item)
	{
		EventDelegate.Callback Click = ()=>
		{
			// Order of choice: a material with a recipe opens composition (tag 4), else one with
			// recommended stages opens the stage list (tag 1), else the description (tag 6).
			if(Util.GetNeeds(item).Count > 0)
			{
				setTagPanel(4, item);
			}
			else if (item.recommend_stage.Count > 0)
			{
				setTagPanel(1, item);
			}
			else
			{
				setTagPanel(6, item);
			}
			// Pushed after the panel is drawn; the stack top is what Synthesis composes and what
			// SynthesisBack pops.
			itemStack.Push(item);
		};
		itemBtn.onClick.Clear();
		itemBtn.onClick.Add(new EventDelegate(Click));
	}

	/// <summary>
	/// isServer is true only after a server upgrade, so updateEquipInfo can float stat gains.
	/// </summary>
	private void updateAll(bool isServer = false)
	{
		var equip = getSlotEqp(CardManager.Instance.eqpSlotID);
		if (null == equip)
			return;
		updateEquipInfo(isServer);
		Debug.Log("update all");

		// Only page 0 (equipment type 6) has the class-up tab; there the level-up side is chosen
		// until the item hits max level. Other slots always use the level-up side.
		if (0 == pageMgr.curPage)
		{
			Util.SetActiveSafe(transform.Find("Right/tab/2"), true);
			lvUpPanelEnabled = !equip.isMaxLevel;
		}
		else
		{
			Util.SetActiveSafe(transform.Find("Right/tab/2"), false);
			lvUpPanelEnabled = true;
		}
	}

	private void updateEquipInfo(bool isServer)
	{
		var equip = getSlotEqp(CardManager.Instance.eqpSlotID);
		var left = transform.Find("Left");
		if (null == equip || null == left)
			return;
		// Level label reads "+N", and is blank for level 0 or below.
		Util.Text<string>(left.Find("icon/Label"), equip.level <= 0 ? string.Empty : "+" + equip.level);
		Util.DoTexture(left.Find("icon"), equip.icon);
		// Type 6 equipment shows a formatted stage number and a localized word before its name;
		// other types show the name alone.
		Util.Text<string>(left.Find("Label_1"), equip.detail.eqp_type != 6 ? equip.name.GetText() : equip.stage.NumberFormat() + "str_10026".GetText() + equip.name.GetText());
		Util.Text<string>(left.Find("Label_2"), "str_10468".GetText(equip.evolveInfo.eqplv));
		Util.SetActiveSafe(left.Find("Label_2"), equip.canLevelUp);
		Util.GetComponetSafe<UISprite>(left.Find("icon/Sprite")).spriteName = Util.Color2Item(equip.detail.eqp_color);

		var text = string.Empty;
		// Type 6 takes its description from the card built from equip.cardKey; if that card cannot
		// be created the text stays empty.
		if (equip.detail.eqp_type == 6)
		{
			var Card = Data.Card.create(equip.cardKey);
			if (Card != null)
				text = Card.eqp_desc;		
		}
		else
		{
			text = equip.detail.eqp_desc;
		}
		Util.Text<string>(left.Find("info/Label_1"), text);

		// Rows Label_2 to Label_5 hold up to four attributes in dictionary order. A missing row is
		// skipped without advancing i, so the next attribute tries the same row.
		var attr = equip.getAttributeByLv();
		var i = 0;
		foreach (var o in attr)
		{
			var item = left.Find("info/Grid/Label_" + (i + 2));
			if (null == item)
				continue;
			if (i < attr.Count)
			{
				int des;
				// The row still shows the previous number; comparing it with the new value gives
				// the gain. Example: row shows 120, new value 135, so a tip "15" floats when
				// isServer is set.
				if (int.TryParse(Util.GetComponetSafe<UILabel>(item).text, out des))
				{
					if (o.Value > des)
					{
						if (isServer)
							LabelFx.Instance.DoFx(item, string.Empty + (o.Value - des), LabelFx.FxType.Tip);
					}
				}
				Util.Text<int>(item, o.Value);
				Util.Text<string>(item.Find("Label"), StringEnum.Name(o.Key, true).GetText() + ":");
				++i;
			}
		}
		// Hides the rows past the attribute count; with 2 attributes, Label_4 and Label_5 are
		// hidden.
		for (var k = 0; k < 4; ++k)
		{
			var item = left.Find("info/Grid/Label_" + (k + 2));
			Util.SetActiveSafe(item, k < attr.Count);
		}

		// Level-up and unload buttons are hidden for type 6 equipment.
		Util.SetActiveSafe(left.Find("btn"), equip.detail.eqp_type != 6);
		Util.SetActiveSafe(left.Find("btn_discharge"), equip.detail.eqp_type != 6);

        // Pushes the card's current data back into PlayerData after every redraw.
        PlayerData.Instance.reloadCard(curCard);

	}

	/// <summary>
	/// With no item passed, shows the material on top of itemStack; with an empty stack it draws
	/// nothing.
	/// </summary>
	private void showTag1(Data.Material item = null)
	{
		if (null == item)
		{
			if (itemStack.Count > 0)
			{
				item = itemStack.Peek();
			}
			else
			{
				return;
			}
		}
		canFightStage = new List<List<int>>();

        // Only stages that PlayerData reports as unlocked through DidTuituUnload are listed.
        foreach (KeyValuePair<int, List<int>> de in item.recommend_stage)
        {
            if(PlayerData.Instance.DidTuituUnload(de.Value))
            {
                canFightStage.Add(de.Value);
            }
        }

		var tag1 = getTagPanelTs(1);
		if (null == tag1)
			return;

		// Each stage entry holds three numbers that are joined into a stage id below; the sort
		// puts the highest first number first and then the highest third number.
		canFightStage = canFightStage.OrderByDescending(o => o[0]).ThenByDescending(o => o[2]).ToList();//10002,5,3
		var itemCount = canFightStage.Count;

		Util.Text<string>(tag1.Find("icon/Label"), item.name);
		Util.DoTexture(tag1.Find("icon"), "award/" + item.pic);
		// The icon is grey when no stage can be entered.
		Util.GetComponetSafe<UITexture>(tag1.Find("icon")).color = itemCount > 0 ? Color.white : Color.gray;
		Util.GetComponetSafe<UISprite>(tag1.Find("icon/Sprite")).spriteName = Util.Color2Item(item.material_color);
		Util.SetActiveSafe(tag1.Find("icon/Fragment"), item.fragment == 1);
		Util.SetActiveSafe(tag1.Find("library"), itemCount > 0);
		Util.SetActiveSafe(tag1.Find("label_2"), itemCount <= 0);
		// With no stage the list is hidden and a message label is shown instead.
		if (itemCount == 0)
		{
			Util.Text<string>(tag1.Find("label_2"), "str_10027".GetText());
			return;
		}

		// The row count is set before onInitializeItem is assigned; the callback fills rows by
		// index.
		tag1wrap.ResetIndex(itemCount, true);
		tag1wrap.onInitializeItem = (go, i, r) =>
		{
			if (null == go)
				return;
			// index is the negated row value r; only 0..itemCount-1 get content and other rows
			// have their children hidden.
			var index = -r;
			var itemTs = go.transform;
			var isItemActive = index >= 0 && index < itemCount;
			NGUITools.SetActiveChildren(itemTs.gameObject, isItemActive);
			if (isItemActive)
			{
				var stageInfo = canFightStage[index];
				if (stageInfo.Count < 2)
					return;
				// Builds an id such as "10002_5_3" from the three numbers and looks up the stage
				// data with it.
				var stageID = stageInfo[0] + "_" + stageInfo[1] + "_" + stageInfo[2];
				// Second number 4 gets no chapter text.
				var stageChapter = stageInfo[1] == 4 ? string.Empty : "str_10028".GetText(stageInfo[0].NumberFormat()) + Util.MapTypeName(stageInfo[1]);
				var stageDetail = Data.TuituStageinfo.create(stageID);
				// Stages of type 4 have unlimited attempts and need no attempt lookup.
				if(stageDetail.type_id == 4)
				{
					Util.Text<string>(itemTs.Find("label_3"), "剩余次数：无限制".GetText());
				}
				else
				{
					// Uses the cached attempt count when PlayerData has one; otherwise shows an
					// empty count and asks the server.
					var stageinfo = PlayerData.Instance.GetStageOne(stageDetail);
	                if (stageinfo == null)
	                {
	                    Util.Text<string>(itemTs.Find("label_3"), "剩余次数：{0}".GetText(string.Empty));

	                    ServerSender.Instance.StartCoroutine(ServerCommand
	                        .create(CommandDataObjects.Command.PveShowstage
	                                    , ServerCommand.URLType.Game
	                                    , ServerCommand.SendType.Get)
	                        .addPostValue<int>("mapid", stageDetail.map_id)
	                        .addPostValue<int>("type", stageDetail.type_id)
	                        .addPostValue<int>("stageid", stageDetail.stage_id)
	                        .send(new CommandCallback<CommandDataObjects.PveShowstageResponce>((code, pvestage) =>
	                        {
	                            if (code == 0)
	                            {
	                                // The reply can arrive after the panel is destroyed, so UI
	                                // writes stop then; the cache is only filled on a success
	                                // code.
	                                if(!Util.GoExist(this))
	                                	return;
	                                PlayerData.Instance.SetStageOne(pvestage, stageDetail);
	                                Util.Text<string>(itemTs.Find("label_3"), "剩余次数：{0}".GetText(pvestage.lefttms));
	                            }
	                        }), null));
	                }
	                else
	                {
	                    Util.Text<string>(itemTs.Find("label_3"), "剩余次数：{0}".GetText(stageinfo.lefttms));
	                }
				}
                Util.Text<string>(itemTs.Find("label_1"), stageChapter);
				if (null != stageDetail)
					Util.Text<string>(itemTs.Find("label_2"), Data.TuituStageinfo.create(stageID).stage_name);
				EventDelegate.Callback Click = () =>
				{
					Debug.Log("stage: " + stageID);
					// Stores the chosen stage before switching scene; type 4 stages open
					// Adventure, all others open Map in normal entry mode.
					PlayerData.Instance.currentStage = new StageInfo(stageDetail);
					if(stageDetail.type_id == 4)
					{
						SceneMgr.Instance.Push(GScene.Adventure, bContinue: true);
					}
					else
					{
						MapPanel.entry = MapPanel.Entry.Normal;
						SceneMgr.Instance.Push(GScene.Map, bContinue: true);
					}
				};
				var itemBtn = Util.GetComponetSafe<UIButton>(go.transform.Find("item"));
				itemBtn.onClick.Clear();
				itemBtn.onClick.Add(new EventDelegate(Click));
			}
		};
		tag1wrap.ResetPosition();
	}

	/// <summary>
	/// Level-up view for the current level L: shows L and L+1, the cost for the card's colour, the
	/// attribute gains and up to four required materials.
	/// </summary>
	private void showTag2()
	{
		var equip = getSlotEqp(CardManager.Instance.eqpSlotID);

		var tag2 = getTagPanelTs(2);
		if (null == equip || null == tag2)
			return;

		Util.Text<string>(tag2.Find("Lv_1"), "str_10468".GetText(equip.level));
		Util.Text<string>(tag2.Find("Lv_2"), "str_10468".GetText(equip.level + 1));
		Util.Text<int>(tag2.Find("Price/Label"), equip.getStrengthenCostByLv(curCard.color));
		Util.DoTexture(tag2.Find("icon_1"), equip.icon);
		Util.DoTexture(tag2.Find("icon_2"), equip.icon);
		Util.GetComponetSafe<UISprite>(tag2.Find("icon_1/Sprite")).spriteName = Util.Color2Item(equip.detail.eqp_color);
		Util.GetComponetSafe<UISprite>(tag2.Find("icon_2/Sprite")).spriteName = Util.Color2Item(equip.detail.eqp_color);

		var attr = equip.getAttributeDeltByLv();
		var i = 0;
		foreach (var o in attr)
		{
			// Gain rows are Grid_1/Label_1..Label_4, filled in dictionary order, with surplus rows
			// hidden by the loop below.
			var item = tag2.Find("Grid_1/Label_" + (i + 1));
			if (null == item)
				continue;
			if (attr.ContainsKey(o.Key))
			{
				Util.Text<string>(item, "+" + o.Value);
				Util.Text<string>(item.Find("Label"), "+" + StringEnum.Name(o.Key, true));
				++i;
			}
		}
		for (var k = 0; k < 4; ++k)
		{
			var item = tag2.Find("Grid_1/Label_" + (k + 1));
			Util.SetActiveSafe(item, k < attr.Count);
		}

		// All material children are hidden first so only the slots refilled below show.
		if (null != tag2.Find("Grid_2"))
			NGUITools.SetActiveChildren(tag2.Find("Grid_2").gameObject, false);
		var info = equip.getStrengthenMatInfoByLv();
		for (var k = 0; k < 4; ++k)
		{
			var item = tag2.Find("Grid_2/" + (k + 1));
			Util.SetActiveSafe(item, k < info.Count);
		}
		var j = 0;
		foreach (var id in info.Keys)
		{
			var item = tag2.Find("Grid_2/" + (j + 1));
			// Bag count is 0 when the player holds none of that material.
			var bag = PlayerData.Instance.getLootsWithType(ItemType.Material).Find(it => it.key == id.ToString());
			var mat = Data.Material.create(id);
			var bagNum = null != bag ? bag.num : 0;
			var num = info[id];
			if (null == mat || null == item)
				continue;
			item.gameObject.SetActive(true);
			Util.Text<string>(item.Find("Label"), bagNum + "/" + num);
			Util.DoTexture(item.Find("icon_1"), "award/" + mat.pic);
			Util.GetComponetSafe<UISprite>(item.Find("icon_1/Sprite")).spriteName = Util.Color2Item(mat.material_color);
			Util.SetActiveSafe(item.Find("icon_1/Fragment"), mat.fragment == 1);

			// Example: 3 held, 5 needed gives "3/5", a grey icon, and a "+" mark if the material
			// can be composed. The mark is yellow for equipment fragments and green otherwise.
			var isBlack = bagNum < num;
			var ifeqpfrag = false;
			var ableComposed = Cala.canCompose4EqpMat(mat, out ifeqpfrag);
			item.Find("+").GetComponent<UISprite>().color = ifeqpfrag ? Color.yellow : Color.green;
			Util.SetActiveSafe(item.Find("+"), ableComposed && isBlack);
			Util.GetComponetSafe<UITexture>(item.Find("icon_1")).color = isBlack ? Color.gray : Color.white;
			updateItemCallback(item.GetComponent<UIButton>(), mat);
			++j;
		}
	}

	/// <summary>
	/// Shown when the equipment is at max level; only draws the equipment icon, level and name.
	/// </summary>
	private void showTag3()
	{
		var equip = getSlotEqp(CardManager.Instance.eqpSlotID);
		if (null == equip)
			return;
		var tag3 = getTagPanelTs(3);
		Util.Text<string>(tag3.Find("icon/Label"), equip.level <= 0 ? string.Empty : "+" + equip.level);
		Util.DoTexture(tag3.Find("icon"), equip.icon);
		Util.Text<string>(tag3.Find("icon/name"), equip.name.GetText());
		Util.GetComponetSafe<UISprite>(tag3.Find("icon/Sprite")).spriteName = Util.Color2Item(equip.detail.eqp_color);
	}

	/// <summary>
	/// Composition view for a material: its price and up to four ingredients under mats/0..mats/3
	/// with held/needed counts.
	/// </summary>
	private void showTag4(Data.Material item = null)
	{
		if (null == item)
		{
			if (itemStack.Count > 0)
			{
				item = itemStack.Peek();
			}
			else
			{
				return;
			}
		}
		var equip = getSlotEqp(CardManager.Instance.eqpSlotID);
		var tag4 = getTagPanelTs(4);
		if (null == equip || null == tag4)
			return;

		Util.DoTexture(tag4.Find("icon"), "award/" + item.pic);
		Util.Text<string>(tag4.Find("icon/name"), item.name);
		Util.Text<int>(tag4.Find("Price/Label"), item.combine_cost);
		Util.GetComponetSafe<UISprite>(tag4.Find("icon/Sprite")).spriteName = Util.Color2Item(item.material_color);
		Util.SetActiveSafe(tag4.Find("icon/Fragment"), item.fragment == 1);

		var mats = Util.GetNeeds(item);
		for (int i = 0; i < 4; ++i)
		{
			var matTag = tag4.Find("mats/" + i);
			if (null == matTag)
				continue;
			matTag.gameObject.SetActive(i < mats.Count);
			if (i < mats.Count)
			{
				var matInfo = mats[i];

				var lootKey = matInfo.needkey;
				var lootNum = matInfo.neednum;
				var lootMaterialInfo = PlayerData.Instance.getLootsWithType(ItemType.Material).Find(m => m.key == lootKey);
				var lootMaterialCount = null != lootMaterialInfo ? lootMaterialInfo.num : 0;
				// needkey is a string and is parsed as an int id; held counts are matched on the
				// string key.
				var mat = Data.Material.create(int.Parse(matInfo.needkey));
				if (null == mat)
				{
					continue;
				}

				Util.Text<string>(matTag.Find("name"), mat.name);
				Util.Text<string>(matTag.Find("num"), lootMaterialCount + "/" + lootNum);
				Util.DoTexture(matTag.Find("icon"), "award/" + mat.pic);
				Util.GetComponetSafe<UISprite>(matTag.Find("Sprite")).spriteName = Util.Color2Item(mat.material_color);
				Util.SetActiveSafe(matTag.Find("Fragment"), mat.fragment == 1);

				var isBlack = lootMaterialCount < lootNum;
				var ifeqpfrag = false;
				var ableComposed = Cala.canCompose4EqpMat(mat, out ifeqpfrag);
				matTag.Find("+").GetComponent<UISprite>().color = ifeqpfrag ? Color.yellow : Color.green;
				matTag.Find("+").gameObject.SetActive(ableComposed && isBlack);
				matTag.Find("icon").GetComponent<UITexture>().color = isBlack ? Color.gray : Color.white;
				updateItemCallback(matTag.GetComponent<UIButton>(), mat);
			}
		}
		// The grid is repositioned once after the children's visibility has changed.
		tag4.Find("mats").GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Class-up requirement view: equipment icon, cost for the card's colour and the evolution
	/// materials in children named "1", "2" and so on.
	/// </summary>
	private void showTag5()
	{
		var equip = getSlotEqp(CardManager.Instance.eqpSlotID);
		var tag5 = getTagPanelTs(5);
		if (null == equip || null == tag5)
			return;
		Util.StopParticle(tag5);
		Util.Text<string>(tag5.Find("icon_0/Label"), equip.level <= 0 ? string.Empty : "+" + equip.level);
		Util.DoTexture(tag5.Find("icon_0"), equip.icon);
		Util.Text<string>(tag5.Find("icon_0/name"), equip.name.GetText());
		Util.GetComponetSafe<UISprite>(tag5.Find("icon_0/Sprite")).spriteName = Util.Color2Item(equip.detail.eqp_color);

		// The price label is only written when evolution_cost has at least as many entries as the
		// card's colour value.
		if (equip.detail.evolution_cost.Count >= curCard.color)
		{
			Util.Text<int>(tag5.Find("Price/Label"), equip.getEvolutionCost(curCard.color));
		}

		var mats = equip.detail.evolution;
		var i = 1;
		// The child index only advances for a material that was drawn, so a skipped one leaves its
		// slot for the next.
		foreach (var id in mats.Keys)
		{
			var item = tag5.Find(i + string.Empty);
			var bag = PlayerData.Instance.getLootsWithType(ItemType.Material).Find(it => it.key == id.ToString());
			var bagNum = null != bag ? bag.num : 0;
			var num = mats[id];
			var mat = Data.Material.create(id);
			if (null == mat || null == item)
				continue;
			var isBlack = bagNum < num;
			var ifeqpfrag = false;
			bool ableComposed = Cala.canCompose4EqpMat(mat, out ifeqpfrag);
			item.Find("+").GetComponent<UISprite>().color = ifeqpfrag ? Color.yellow : Color.green;
			Util.SetActiveSafe(item.Find("+"), ableComposed && isBlack);
			Util.GetComponetSafe<UITexture>(item.Find("icon")).color = isBlack ? Color.gray : Color.white;
			Util.GetComponetSafe<UISprite>(item.Find("icon/Sprite")).spriteName = Util.Color2Item(mat.material_color);
			Util.DoTexture(item.Find("icon"), "award/" + mat.pic);
			Util.Text<string>(item.Find("Label"), "" + bagNum + "/" + num);
			Util.Text<string>(item.Find("name"), mat.name);
			Util.SetActiveSafe(item.Find("icon/Fragment"), mat.fragment == 1);
			updateItemCallback(item.GetComponent<UIButton>(), mat);
			++i;
		}
	}

	/// <summary>
	/// Description view for a material with neither recipe nor recommended stage.
	/// </summary>
	private void showTag6(Data.Material item = null)
	{
		if (null == item)
		{
			if (itemStack.Count > 0)
			{
				item = itemStack.Peek();
			}
			else
			{
				return;
			}
		}
		var tag6 = getTagPanelTs(6);
		if (null != tag6)
		{
			// This view builds the texture path from the item id, while the other views use pic.
			Util.DoTexture(tag6.Find("icon"), "award/" + item.id);
			Util.Text<string>(tag6.Find("label_2"), item.recommend_desc.GetText());
			Util.Text<string>(tag6.Find("icon/name"), item.name.GetText());
			Util.GetComponetSafe<UISprite>(tag6.Find("icon/Sprite")).spriteName = Util.Color2Item(item.material_color);
			Util.SetActiveSafe(tag6.Find("icon/Fragment"), item.fragment == 1);

			var btns = tag6.Find("btns");
			if (null == btns) return;
			var btn_go_bag = btns.Find("btn_go_bag");
			if (null == btn_go_bag) return;
			// The bag button is only shown for materials with a non-zero eqp_color; its click
			// checks the same value again.
			btn_go_bag.gameObject.SetActive(item.eqp_color != 0);

			Util.OnClickBtn(btn_go_bag, () =>
			{
				if (item.eqp_color != 0)
				{
					// The panel is closed first, then the inventory scene is pushed.
					OnBack();
					SceneMgr.Instance.Push(GScene.Inventory, false, true);	
				}
			}, true);

			var grid = btns.GetComponent<UIGrid>();
			if(null != grid)	grid.Reposition();		
		}
	}

	/// <summary>
	/// Tags 1..6 map to Right/tag_1..tag_6; any other value returns null.
	/// </summary>
	private Transform getTagPanelTs(int tag)
	{
		Transform ts = null;
		switch (tag)
		{
		case 1:
			ts = transform.Find("Right/tag_1");
			break;
		case 2:
			ts = transform.Find("Right/tag_2");
			break;
		case 3:
			ts = transform.Find("Right/tag_3");
			break;
		case 4:
			ts = transform.Find("Right/tag_4");
			break;
		case 5:
			ts = transform.Find("Right/tag_5");
			break;
		case 6:
			ts = transform.Find("Right/tag_6");
			break;
		}
		return ts;
	}

	/// <summary>
	/// History of materials the player has clicked through; cleared on page change and in
	/// TabLvOrStageUp.
	/// </summary>
	private Stack<Data.Material> itemStack = new Stack<Data.Material>();

	private Equip getSlotEqp(int slot, HeroCard card = null)
	{
		card = null != card ? card : CardManager.Instance.currentCard;
		// Slot 0 holds equipment type 6; slots 1..5 hold the type with the same number. Example:
		// slot 3 finds type 3.
		var type = slot == 0 ? 6 : slot;
		var eqp = card.hero.equips.Find(e => e.eqp_type == type);
		if (null == eqp)
			return null;
		// A new Equip is built on every call, so callers holding one keep the values from when it
		// was built.
		return new Equip(eqp, card.baseCard.card_id);
	}

	/// <summary>
	/// Chooses the Right panel: none when the equipment cannot level, tag 2 or 3 on the level-up
	/// side by max level, tag 5 on the class-up side.
	/// </summary>
	public void TabLvOrStageUp()
	{
		var equip = getSlotEqp(CardManager.Instance.eqpSlotID);
		if (null == equip)
			return;
		itemStack.Clear();

		//不可升级界面
		if (!equip.canLevelUp)
		{
			setTagPanel(0);
			return;
		}
		if (lvUpPanelEnabled)
		{
			//等级满了
			if (equip.isMaxLevel)
			{
				//显示阶级升级界面
				setTagPanel(3);
			}
			else
			{
				//显示等级升级界面
				setTagPanel(2);
			}
		}
		else
		{
			//显示阶级升级需求界面
			setTagPanel(5);
		}
	}


	void OnEnable()
	{
		// Refreshes the stage rows when the panel shows again, for example after returning from a
		// stage.
		if(null != tag1wrap) tag1wrap.UpdateAllItem();
	}

	public void OnLevelUp(GameObject go)
	{
		var curEquip = getSlotEqp(CardManager.Instance.eqpSlotID);
		if (null == curEquip)
			return;
		ServerSender.Instance.StartCoroutine(
			ServerCommand
			.create(CommandDataObjects.Command.EquipLevelup
			                , ServerCommand.URLType.Game
			                , ServerCommand.SendType.Get)
			.addPostValue<int>("heroid", curEquip.heroID)
			.addPostValue<int>("eqp_key", curEquip.detail.eqp_id)
			.send(new CommandCallback<CommandDataObjects.EquipLevelupResponce>((code, obj) =>
			{
				if (code == 0)
				{
					// curEquip was built before the request, so materials are counted for the
					// level that was just paid for; the bag is then reduced locally by those
					// amounts.
					var mat = curEquip.getStrengthenMatInfoByLv();
					foreach (var o in mat)
					{
						Util.Decrease(Data.Material.create(o.Key), o.Value);
					}

					// The equipment from the reply replaces the entry with the same eqp_key, and
					// the hero's combat value is copied before the card reloads.
					var index = curCard.hero.equips.FindIndex(e => e.eqp_key == obj.equip.eqp_key);
					curCard.hero.equips[index] = obj.equip;
					curCard.hero.ce = obj.hero.ce;
					curCard.reloadData();
					// Card data is updated even if the panel is gone; only the redraw, tip, effect
					// and sound need it alive.
					if (Util.GoExist(this))
					{
						updateAll(true);
						Util.Tip("str_10029".GetText());
						Util.PlayParticle(transform);
						EventAudioListener.Instance.PlayOneShot("equip_lvup");
					}

					if (KoreaCardVoicePlayer.isSpecialCard(curCard.typeId))
					{
						KoreaCardVoicePlayer.play(curCard.typeId, "equipup");
					}
				}
			}), go.transform));
	}

	public void OnStageUp(GameObject go)
	{
		var curEquip = getSlotEqp(CardManager.Instance.eqpSlotID);
		if (null == curEquip)
			return;
		ServerSender.Instance.StartCoroutine(
			ServerCommand
			.create(CommandDataObjects.Command.EquipClassup
			                , ServerCommand.URLType.Game
			                , ServerCommand.SendType.Get)
			.addPostValue<int>("heroid", curEquip.heroID)
			.addPostValue<int>("eqp_key", curEquip.detail.eqp_id)
			.send(new CommandCallback<CommandDataObjects.EquipClassupResponce>((code, obj) =>
			{
				if (code == 0)
				{
					// Evolution materials are deducted from the bag locally after the server
					// accepts.
					var mats = curEquip.detail.evolution;
					foreach (var o in mats)
					{
						Util.Decrease(Data.Material.create(o.Key), o.Value);
					}

					if (Util.GoExist(this))
					{
						setTagPanel(5);
						Util.PlayParticle(getTagPanelTs(5));
						EventAudioListener.Instance.PlayOneShot("equip_rankup");
						// The class-up effect plays on tag 5 first, and the full redraw waits 3
						// seconds.
						StartCoroutine(DelayToInvoke.DelayDo(() => updateAll(true), 3.0f));
					}
					var eqptype = curEquip.detail.eqp_type;
					// Finds the entry to replace by equipment type, not by key.
					var index = curCard.hero.equips.FindIndex(e => e.eqp_type == eqptype);
					Debug.Log("........." + index);
					curCard.hero.equips[index] = obj.equip;
					curCard.hero.ce = obj.hero.ce;
					curCard.reloadData();
				}
			}), go.transform));	
	}

	public void OnUnload(GameObject go)
	{
		var curEquip = getSlotEqp(CardManager.Instance.eqpSlotID);
		if (null == curEquip)
			return;

		// Asks for confirmation showing unloadCost; the request is only sent from the confirm
		// callback.
		Util.Alert("str_10532".GetText(curEquip.unloadCost)
		           , true
		           , () => ServerSender.Instance.StartCoroutine(
		               ServerCommand
		               .create(CommandDataObjects.Command.HeroUnloadequip
		                               , ServerCommand.URLType.Game
		                               , ServerCommand.SendType.Get)
		               .addPostValue<int>("heroid", curEquip.heroID)
		               .addPostValue<int>("eqp_key", curEquip.detail.eqp_id)
		               .send(new CommandCallback<CommandDataObjects.HeroUnloadequipResponce>((code, obj) =>
		        {
		            if (code == 0)
		            {
		                // On success the whole hero is replaced, the removed equipment is stored
		                // in PlayerData, and the panel closes.
		                curCard.hero = obj.hero;
		                curCard.reloadData();
		                PlayerData.Instance.SetEquipOne(obj.equip);
		                PlayerData.Instance.reloadCard(curCard);
		                Util.Tip("str_10533".GetText());
		                OnBack();
		            }
		        }), go.transform)));
	}

	public void OnChange()
	{
		var curEquip = getSlotEqp(CardManager.Instance.eqpSlotID);
		if (null == curEquip)
			return;
	    // Hands the swap over to the parent CardDetialController and marks CardManager as
	    // equipping.
	    GetComponentInParent<CardDetialController>().OnEquip();
		CardManager.Instance.isEquiping = true;
	}

	/// <summary>
	/// Steps the page down until a slot with equipment is found; the page change handler from
	/// initPageMgr is what redraws.
	/// </summary>
	public void TurnLeft()
	{
		var equip = null as Equip;
		while(true)
		{
			pageMgr.curPage--;
			equip = getSlotEqp(pageMgr.curPage);
			if (null != equip) break;
		}
	}

	/// <summary>
	/// Same as TurnLeft, stepping upwards.
	/// </summary>
	public void TurnRight()
	{
		var equip = null as Equip;
		while(true)
		{
			equip = getSlotEqp(++pageMgr.curPage);
			if (null != equip) break;
		}
	}

	/// <summary>
	/// Composes the material at the top of itemStack; does nothing when the history is empty.
	/// </summary>
	public void Synthesis(GameObject go)
	{
		if (itemStack.Count < 1)
			return;
		var item = itemStack.Peek();
		ServerSender.Instance.StartCoroutine(ServerCommand
        .create(CommandDataObjects.Command.ItemComposition
                        , ServerCommand.URLType.Game
                        , ServerCommand.SendType.Get)
        .addPostValue<int>("item_key", item.id)
        .send(new CommandCallback<CommandDataObjects.ItemCompositionResponce>((code, obj) =>
        {
            if (code == 0)
            {
                // On success each recipe ingredient is removed from the bag and one of the product
                // is added, then tag 4 is redrawn for the same item so its counts update.
                var mats = Util.GetNeeds(item);
                foreach (var o in mats)
                {
                    Util.Decrease(Data.Material.create(int.Parse(o.needkey)), o.neednum);
                }
                Util.Increase(Data.Material.create(item.id), 1);
                if (Util.GoExist(this))
                {
                    setTagPanel(4, item);
					EventAudioListener.Instance.PlayOneShot("equip_frag_comp");
                }
                Util.Tip("str_10383".GetText());
                return;
            }
        }), go.transform));
	}

	/// <summary>
	/// Leaves the current material: shows the previous one's composition view if any remain,
	/// otherwise goes back to tag 2 or tag 5 by the toggle.
	/// </summary>
	public void SynthesisBack()
	{
		if (itemStack.Count > 0)
		{
			itemStack.Pop();
		}
		if (itemStack.Count > 0)
		{
			setTagPanel(4, itemStack.Peek());
		}
		else if (lvUpPanelEnabled)
		{
			setTagPanel(2);
		}
		else
		{
			setTagPanel(5);
		}
	}

	/// <summary>
	/// Filled by showTag1 and read by row index inside the tag 1 list callback.
	/// </summary>
	List<List<int>> canFightStage = new List<List<int>>();

	public void OnBack()
	{
		// Tells listeners the card changed before the panel object is destroyed.
		EventMgr.Ins.DoEvent(EvtType.Card_CardChange, curCard);
		Destroy(gameObject);
	}

}
