/*
 * Shows the six rank slots of the current hero card, eight summed stat bonuses and the rank title,
 * and sends the equip-all and rank-up requests. A card change runs OnReload, which caches the
 * current card in cur and redraws through updateSlots, and Rank_Equip from the item popup also
 * redraws. OnSlotClick opens PopupRank for a slot through CardRankItemPanel. cur is set only by
 * OnRankOpen, so updateSlots and OnSlotClick need a Card_CardChange event first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CommandDataObjects;
using Data;
using DG.Tweening;

public class CardRankPanel : MonoBehaviour 
{
	public List<UILabel> displayNode;
	public List<GameObject> itemSlots;
	public List<CommandDataObjects.Rank> items;

	#region Data

	public HeroCard currentData {
		get { return CardManager.Instance.currentCard; }
	}

	private HeroCard cur;

	#endregion

	/// <summary>
	/// Order matches the Info/1 to Info/8 labels: Info/1 shows hp and Info/8 shows anti_critical.
	/// </summary>
	private string[] bonusName = new string[] 
	{ "hp", "def1", "anti_evade", "critical", "atk", "def2", "evade", "anti_critical" };
	private RankOpenResponce responce;

	void Awake()
	{
		EventMgr.Ins.RegistEvent (EvtType.Rank_LevelUp, rankupCallback);
		EventMgr.Ins.RegistEvent (EvtType.Rank_Equip, OnEquip);
		EventMgr.Ins.RegistEvent (EvtType.Card_CardChange, OnReload);
	}

	void OnDestroy()
	{
		EventMgr.Ins.UnRegistEvent (EvtType.Rank_LevelUp, rankupCallback);
		EventMgr.Ins.UnRegistEvent (EvtType.Rank_Equip, OnEquip);
		EventMgr.Ins.UnRegistEvent (EvtType.Card_CardChange, OnReload);
	}

	void OnEquip(params object[] param)
	{
		updateSlots(false);
	}

	void OnReload(params object[] param)
	{
		// Controller is looked up lazily here because Start does nothing.
		if (null == controller)
			controller = transform.parent.GetComponent<CardDetialController>();
		StartCoroutine(OnRankOpen());
	}

	/// <summary>
	/// The first parameter must be a bool; true moves to the next card.
	/// </summary>
	void rankupCallback(params object[] param)
	{
		if((bool)param[0]) {
			CardManager.Instance.goNextCard(true);
		}
	}

	/// <summary>
	/// Stops particles and waits before reading the current card and redrawing; skipped when the
	/// panel is gone.
	/// </summary>
	IEnumerator OnRankOpen()
	{
		
		if (Util.GoExist (this)) {
			Util.StopParticle(transform);
			yield return new WaitForSeconds(0f);
			cur = CardManager.Instance.currentCard;

			updateSlots(false);
		}
	}

	void Start () 
	{
		
	}

	/// <summary>
	/// Fills six cells by index from cur.hero.ranks, so at least six ranks are needed. "+" marks
	/// empty, active slots whose item is owned, and "+w" marks empty slots whose item can be looted
	/// or composed. Unequipped textures are grey, and update true keeps the particles running.
	/// </summary>
	void updateSlots(bool update = false) 
	{
		NGUITools.SetActiveChildren (gameObject, false);
		items = cur.hero.ranks;
		for (int i = 0; i < 6; ++i) {
			Transform cell = itemSlots[i].transform;
			var cellData = items[i];
			var matrial = Data.Material.create (int.Parse (cellData.item_key));

			cell.Find("+").gameObject.SetActive (cellData.load == (int)EquipState.No 
			                                     && cellData.active == 1 && Util.Num(Util.Detail(cellData)) > 0);
			var indexData = items.Find(one => {return one.pos_id == cellData.pos_id;});
			if(indexData != null) {
				indexData.load = cellData.load;
				indexData.item_key = cellData.item_key;
				indexData.active = cellData.active;
			}
			cell.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Item(matrial.material_color);
			Util.DoTexture (cell.Find("Texture"), "award/" + matrial.id);
			cell.Find("Texture").GetComponent<UITexture> ().color = (cellData.load != (int)EquipState.No ? Color.white : Color.gray);
			cell.Find("+w").gameObject.SetActive((Cala.canLoot(matrial) || Cala.canCompose(matrial)) 
			                                     && cellData.load == (int)EquipState.No);
		}
		// The bonus dictionary is indexed with every bonusName entry, so all eight keys must be
		// present.
		var bonus = Cala.GetTotalRankBonus (currentData);
		for (int i = 1; i <= 8; ++i) {
			transform.Find(("Info/" + i + "/Label")).GetComponent<UILabel>().text = "+" + (int)bonus[bonusName[i - 1]];
		}
		transform.Find ("Title").GetComponent<UILabel> ().text = StrUtil.GetText("str_10024") + HeroCardCultivate.getRankName(currentData);

		NGUITools.SetActiveChildren (gameObject, true);
		if (!update)
			Util.StopParticle (transform);

		// When no slot is empty, the RankUp guide step runs after a zero-second wait.
		if (items.FindAll(one => one.load == (int)EquipState.No).Count == 0) {
			StartCoroutine(guideLater());
		}
	}

	IEnumerator guideLater() 
	{
		yield return new WaitForSeconds(0);
		GuideManager.Instance.RunConditionStep (GuideType.RankUp, false);
	}

	void Update () {
	
	}

	void OnEnable ()
	{
		
	}

	private CardDetialController controller;

	public void OnBack()
	{
		controller.OnInit();
	}

	public void OnSlotClick(GameObject sender)
	{
		// The clicked object's name must be the slot index, 0 to 5.
		CommandDataObjects.Rank target = cur.hero.ranks [int.Parse(sender.name)];
		GameObject go = controller.LoadPanel ("PopupRank");
		go.GetComponent<CardRankItemPanel>().reload (target);
	}

	public void OnEquipAll()
	{
		// Sent only if some empty slot's item is owned. On success, slots not already equipped
		// take load and active from the reply and use up one item each. The reply's hero then
		// replaces the local one, the card is reloaded and the slots redraw.
		var toEquip = currentData.hero.ranks.FindAll (o => o.load == (int)EquipState.No);
		if (toEquip.Count == 0)
			return;
		var canPut = toEquip.FindAll(o => 
		                             PlayerData.Instance.getLootNums(ItemType.Material, o.item_key) > 0);
		if (canPut.Count == 0)
			return;

		var data = currentData;
		ServerSender.Instance.StartCoroutine((ServerCommand.create(Command.RankPutonallitem)
			.addPostValue("heroid", data.hero.heroid))
		               .send<RankPutonallitemResponce>(delegate(int code, RankPutonallitemResponce obj) {
			if(code == 0) {
				obj.ranks.ForEach(one => {
					var rank = data.hero.ranks.Find(o => o.pos_id == one.pos_id);
					if(rank != null && rank.load != (int)EquipState.Yes) {
						rank.load = one.load;
						rank.active = one.active;
						Util.Decrease(Util.Detail(rank), 1);
					}
				});
				data.hero = obj.hero;
				PlayerData.Instance.reloadCard(data);
				if(Util.GoExist(this))
					updateSlots();
			}
		}));
	}

	/// <summary>
	/// On success copies item key, load and active for each returned slot, plays a sound and a
	/// voice line for special cards, and stores the new rank level. If the panel still exists it
	/// redraws with particles kept and shows the Effect node.
	/// </summary>
	public void OnRankup(GameObject go)
	{
		var data = currentData;
		ServerSender.Instance.StartCoroutine((ServerCommand.create(Command.RankUp)
						.addPostValue("heroid", data.hero.heroid.ToString()))
			.send<RankUpResponce>(delegate(int code, RankUpResponce obj) {
				if(code == 0) 
				{
					EventAudioListener.Instance.PlayOneShot("medal_rankup");
					obj.ranks.ForEach(one => {
						var rank = data.hero.ranks.Find(o => o.pos_id == one.pos_id);
						if(rank != null) {
							rank.item_key = one.item_key;
							rank.load = one.load;
							rank.active = one.active;
						}
					});


					if(KoreaCardVoicePlayer.isSpecialCard(data.typeId))
						KoreaCardVoicePlayer.play(data.typeId, "rankup");

					data.hero.rank_lv = obj.rank_lv;
					if(Util.GoExist(this)) 
					{
						updateSlots(true);
						transform.Find("Effect").gameObject.SetActive(true);
					}
		}
			}, go.transform));
	}
}
