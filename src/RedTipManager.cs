/*
 * Holds the flags behind notification dots: a lazily created singleton of booleans, plus a
 * per-card cache of whether a card has an open story stage. Several setters raise a grouping flag
 * when set true, such as mail, talk and friend raising community; setting them false never lowers
 * it. Some flags are computed from other managers on each read instead of being stored. Reset
 * drops the singleton and the card cache together, so both are rebuilt on next use.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardRedTip
{
	public int cardid;
	public bool storyTip;
	private static List<CardRedTip> cardsTip = new List<CardRedTip>();

	/// <summary>
	/// storyTip is computed once, here. It is true when the player owns a card of this type, the id
	/// is in legend_card_list, map "&lt;id&gt;_7" exists, and some stage from 1 up to stage_num is
	/// unlocked but not completed. For id 105 the stages checked are 105_7_1, 105_7_2 and so on,
	/// stopping at the first missing stage.
	/// </summary>
	public CardRedTip(int id)
	{
		cardid = id;
		bool has = PlayerData.Instance.cards.Exists(c => c.typeId == id);
		bool isInList = false;
		if(PlayerData.Instance.Switch != null && PlayerData.Instance.Switch.legend_card_list != null){
			isInList = PlayerData.Instance.Switch.legend_card_list.Contains(id.ToString());
		}
		var map = Data.TuituMapinfo.create(cardid + "_7");

		if(has && isInList != false && map != null)
		{
			for(int i = 0; i < map.stage_num; ++i)
			{
				Data.TuituStageinfo stage = Data.TuituStageinfo.create(cardid + "_7_" + (i + 1));
				if(stage == null)
					break;
				bool completed = LibraryPanel.isStageCompleted(stage.map_id, stage.stage_id);
				bool unlock = LibraryPanel.isStageUnLock(stage.map_id, stage.stage_id);
				if(!completed && unlock)
				{
					storyTip = true;
					break;
				}
			}
		}
		else
			storyTip = false;
	}

	/// <summary>
	/// Returns the cached entry for id, so storyTip is not recomputed until Reset clears the cache.
	/// </summary>
	public static CardRedTip create(int id)
	{
		CardRedTip cardTip = cardsTip.Find(c => c.cardid == id);
		if(cardTip == null)
		{
			cardTip = new CardRedTip(id);
			cardsTip.Add(cardTip);
		}
		return cardTip;
	}

	public static void Reset()
	{
		cardsTip = new List<CardRedTip>();
	}
}

public class RedTipManager {

	private static RedTipManager instance;
	public static RedTipManager Instance{
		get {
			if (instance == null)
				instance = new RedTipManager ();
			return instance;
		}
	}

	private bool _tower;
	private bool _mail;
	private bool _sula;
	private bool _talk;
	private bool _friend;

	public bool demon;

	private bool _heroBook;
	public bool achieveAward;

	private bool _menu;
	private bool _community;

    public bool draw;
	public bool starup;

	private bool _sponsor;

	public bool daily;

	private bool _worldChat;
	private bool _guildChat;
	private bool _chat;

	private bool _raidInvite;
	private bool _chatInvite;

	public List<string> raidBossRoomIds = new List<string> ();

	public bool tower{
		get {return _tower;}
		set {
			_tower = value;
		}
	}

	public bool mail{
		get {return _mail;}
		set {
			_mail = value;
			if(_mail)
				community = true;
		}
	}

	public bool sula{
		get {return _sula;}
		set {
			_sula = value;
		}
	}

	public bool talk{
		get {return _talk;}
		set {
			_talk = value;
			if(_talk)
				community = true;
		}
	}

	public bool friend{
		get {return _friend;}
		set {
			_friend = value;
			if(_friend)
				community = true;
		}
	}

	public bool monthLogin{
		get {return MonthLoginMgr.instance.HasAward();}
	}

	public bool activity{
		get {return GameActivityFactory.Instance.ActivitiesGetStatus(GameActivityFactory.UseType.Holiday) == ACTIVITY_TASK_STATUS.CANGET;}
	}

	public bool recallActivity{
		get {return GameActivityFactory.Instance.ActivitiesGetStatus(GameActivityFactory.UseType.Recall) == ACTIVITY_TASK_STATUS.CANGET;}
	}

	/// <summary>
	/// Derived from the pending room ids. Setting false clears them; setting true has no effect.
	/// </summary>
	public bool raidBoss{
		get{ return raidBossRoomIds.Count > 0;}
		set{
			if(!value)
				raidBossRoomIds.Clear();
		}
	}

	public bool heroBook{
		get {return _heroBook;}
		set {
			_heroBook = value;
			if(_heroBook)
				menu = true;
		}
	}

	public bool menu{
		get {return _menu;}
		set {
			_menu = value;
		}
	}

	public bool community{
		get {return _community;}
		set {
			_community = value;
		}
	}

	public bool sponsor
	{
		// The stored flag only reads true once the player's level is above 10, so at level 10 it
		// reads false even when set.
		get {return _sponsor && PlayerData.Instance.level > 10;}
		set {
			_sponsor = value;
		}
	}

	public bool worldChat{
		get {return _worldChat;}
		set {
			_worldChat = value;
			if(_worldChat)
				chat = true;
		}
	}

	public bool guildChat{
		get {return _guildChat;}
		set {
			_guildChat = value;
			if(_guildChat)
				chat = true;
		}
	}

	public bool chat{
		get {return _chat;}
		set {
			_chat = value;
		}
	}

	public bool raidInvite{
		get {return _raidInvite;}
		set {
			_raidInvite = value;
			if(_raidInvite)
				chatInvite = true;
		}
	}

	public bool chatInvite{
		get {return _chatInvite;}
		set {
			_chatInvite = value;
		}
	}

	public bool mainShopHotTip {
		get {
			GameActivity activity = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Diamond_Shop,-1);
			return activity != null;
		}
	}

	/// <summary>
	/// Only ever raises starup; it stays true until something else sets it false.
	/// </summary>
	public void AddCard(int id)
	{
		var card = PlayerData.Instance.originCards.Find(c=>c.typeId == id);
		if(card != null && HeroCardCultivate.canStarUp(card))
			Instance.starup = true;
	}

	public static void Reset()
	{
		instance = null;
		CardRedTip.Reset();
	}
}
