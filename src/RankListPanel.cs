/*
 * Shows four leaderboards (PVP, ce, guild and guild raid PVP) as tabs, each drawn into a recycled
 * scrolling list plus a row for the local player or guild. Start seeds empty responses, then load
 * fetches the four rankings one after another. Each successful response replaces its field, and
 * its callback redraws that tab. The curTag setter switches the visible tab. Clicking a player row
 * opens a popup whose data is fetched once and then cached in playersInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using CommandDataObjects;

public class RankListPanel : MonoBehaviour
{
	/// <summary>
	/// Each response is replaced wholesale by its fetch callback. Start and those callbacks keep
	/// rankinglist and myranking non-null, so the update methods read them without checks.
	/// </summary>
	CommandDataObjects.RankingPvpResponce pvpRanking = new CommandDataObjects.RankingPvpResponce();
	CommandDataObjects.RankingCeResponce ceRanking = new CommandDataObjects.RankingCeResponce ();
	CommandDataObjects.RankingGuildResponce guildRanking = new CommandDataObjects.RankingGuildResponce ();
	CommandDataObjects.RankingGuildResponce guildRaidPvpRanking = new CommandDataObjects.RankingGuildResponce ();
	/// <summary>
	/// Cache of player detail responses, looked up by playerid. It only grows, so a player's popup
	/// keeps the first fetched data for the life of this panel.
	/// </summary>
	List<PvpShowotherplayerResponce> playersInfo = new List<PvpShowotherplayerResponce>();

	/// <summary>
	/// Tab number, matching the Ranks/Rank_N child names. Assigning it hides every child of Ranks,
	/// shows Rank_N if it exists and resets that tab's scroll position. A value with no matching
	/// child leaves all tabs hidden.
	/// </summary>
	int _curTag = 1 ;
	int curTag
	{
		set {
			_curTag = value ;
			NGUITools.SetActiveChildren (this.transform.Find("Ranks").gameObject, false);
			Transform rank = this.transform.Find("Ranks/Rank_"+value);
			if (rank != null) {
				rank.gameObject.SetActive (true);
				rank.Find("library/Items/Scroll View/WrapContent").GetComponent<MyWrapContent>().ResetPosition();
			}
		}
		get { return _curTag ; }
	}

	void Start ()
	{
        // Empty placeholders let the update methods and the tab setter run before any response
        // arrives. They also stay in place when a fetch returns a non-zero code, since its
        // callback is then skipped.
        pvpRanking.rankinglist = new List<RankingPvp>();
        pvpRanking.myranking = new RankingPvp();
        ceRanking.rankinglist = new List<RankingCe>();
        ceRanking.myranking = new RankingCe();
        guildRanking.rankinglist = new List<RankingGuild>();
        guildRanking.myranking = new RankingGuild();
        guildRaidPvpRanking.rankinglist = new List<RankingGuild>();
        guildRaidPvpRanking.myranking = new RankingGuild();

		StartCoroutine (load ());
	}

    void OnEnable()
    {
        // Reassigning the same value reruns the setter, so the visible tab and its scroll position
        // are restored each time the panel is enabled again.
        curTag = curTag;
    }

	IEnumerator load ()
	{
		// Ranks and the tab bar stay hidden until all four requests have been awaited in order, so
		// no tab can be chosen mid-load.
		transform.Find ("Ranks").gameObject.SetActive (false);
		Util.SetActiveSafe (transform.Find ("TopLeft/Taps"), false);

		//在这lock面板，避免出现updatecrank实例化偏移
		yield return getPVPList (doit => {
			updateRank1 ();
		});
		yield return getCeList (doit => {
			updateRank2 ();
		});
		yield return getGuildList (doit => {
			updateRank3 ();
		});
		yield return getGuildRaidPvpList (doit => {
			updateRank4();
		});

		transform.Find ("Ranks").gameObject.SetActive (true);
		Util.SetActiveSafe (transform.Find ("TopLeft/Taps"), true);
	}

	public void ChangeTag (GameObject go)
	{
		// UIToggle reports a toggle turning off as well as on, so only the one turning on switches
		// tabs. Its GameObject name must parse as the tab number: a toggle named "3" shows Rank_3,
		// and a non-numeric name makes int.Parse throw.
		if (go.GetComponent<UIToggle>().value) {
			curTag = int.Parse (go.name);
		}
	}

	/// <summary>
	/// The fetch methods pass the decoded response as param[0].
	/// </summary>
	delegate void ClientDoHandler (params object[] param);

    //========初始化========

	void updateRank1 ()
	{
		Transform rankTs = transform.Find ("Ranks/Rank_1");

		MyWrapContent wrap = rankTs.Find("library/Items/Scroll View/WrapContent").GetComponent<MyWrapContent>();
		// Sizes the recycled list to the entry count before the item callback is assigned and
		// UpdateAllItem redraws the rows.
		wrap.ResetIndex (pvpRanking.rankinglist.Count,true);
		wrap.onInitializeItem = delegate (GameObject go, int i, int realindex) {
			Transform itemTs = go.transform;
			// Negating realindex gives the list position, so realindex 0, -1 and -2 map to entries
			// 0, 1 and 2. A positive realindex, or one past the end, hides the row's children
			// instead of filling them.
			int index = -realindex;
			bool inRange = index >= 0 && index < pvpRanking.rankinglist.Count;
			NGUITools.SetActiveChildren(itemTs.gameObject, inRange);
			if (inRange) {
				RankingPvp itemData = pvpRanking.rankinglist[index];
				Util.Text(itemTs.Find("Label_1"), itemData.playername);
				Util.Text(itemTs.Find("Label_2"), StrUtil.GetText("str_10468",itemData.lv));
				Util.Text(itemTs.Find("Label_3"), "" + itemData.score);

				Util.DoSkin(itemTs.Find("faceFrame/icon"), itemData.iconid,SkinType.Head);
                itemTs.Find("icon").gameObject.SetActive(false);
                itemTs.Find("Label_4").gameObject.SetActive(false);
                itemTs.Find("face").gameObject.SetActive(false);

				setRank(itemTs.Find("Rank"),itemData.sn);

				UIButton btn = itemTs.GetComponent<UIButton>();
				// The handler captures this row's entry. Rows are recycled, so onClick is cleared
				// first to keep one handler per row. Entries with playerid 0 do nothing when
				// clicked.
				EventDelegate.Callback cb = ()=>{
					if(itemData.playerid != 0)
						showPlayerDetail(itemData.playerid);
				};
				btn.onClick.Clear();
				btn.onClick.Add(new EventDelegate(cb));
			}
		};
		wrap.UpdateAllItem();

		Transform playerInfoTs = rankTs.Find("PlayerInfo");
		RankingPvp me = pvpRanking.myranking;
		// A playerid of 0, as in the empty placeholder, marks no ranking for the local player. The
		// row then falls back to the local PlayerData name, level and icon, with the str_10281
		// text in place of a score.
		bool active = pvpRanking.myranking.playerid != 0;
		Util.Text(playerInfoTs.Find("Label_1"), active ? me.playername : PlayerData.Instance.name);
		Util.Text(playerInfoTs.Find("Label_2"), StrUtil.GetText("str_10468", active ? me.lv+"" : PlayerData.Instance.level+""));
		Util.Text(playerInfoTs.Find("Label_3"),  active ? "" + me.score : StrUtil.GetText("str_10281"));
		// Rank comes from sn even without a ranking. With sn 0, setRank hides every medal and the
		// number.
		setRank(playerInfoTs.Find("Rank"), me.sn);

        playerInfoTs.Find("icon").gameObject.SetActive(false);

		Util.DoSkin(playerInfoTs.Find("faceFrame/icon"),active ? me.iconid : PlayerData.Instance.iconid,SkinType.Head);
	}

	void updateRank2 ()
	{
		Transform rankTs = transform.Find ("Ranks/Rank_2");
		
		
		MyWrapContent wrap = rankTs.Find ("library/Items/Scroll View/WrapContent").GetComponent<MyWrapContent> ();
		wrap.ResetIndex (ceRanking.rankinglist.Count, true);

		// Same row mapping as the PVP tab, showing ce instead of score.
		wrap.onInitializeItem = delegate (GameObject go, int i, int realindex) {
			int index = -realindex;
			Transform itemTs = go.transform;
			bool inRange = index >= 0 && index < ceRanking.rankinglist.Count;
			NGUITools.SetActiveChildren(itemTs.gameObject, inRange);

			if (inRange) {
				RankingCe itemData = ceRanking.rankinglist[index];
				Util.Text(itemTs.Find("Label_1"), ""+itemData.playername);
				Util.Text(itemTs.Find("Label_2"), ""+StrUtil.GetText("str_10468",itemData.lv));
				Util.Text(itemTs.Find("Label_3"), ""+ itemData.ce );
				Util.DoSkin(itemTs.Find("faceFrame/icon"),itemData.iconid,SkinType.Head);
                itemTs.Find("Label_4").gameObject.SetActive(false);
                itemTs.Find("face").gameObject.SetActive(false);

				setRank(itemTs.Find("Rank"), itemData.sn );

				UIButton btn = itemTs.GetComponent<UIButton>();
				EventDelegate.Callback cb = ()=>{
					if(itemData.playerid != 0)
						showPlayerDetail(itemData.playerid);
				};
				btn.onClick.Clear();
				btn.onClick.Add(new EventDelegate(cb));
			}
		};
		wrap.UpdateAllItem();

		Transform playerInfoTs = rankTs.Find("PlayerInfo");
		RankingCe me = ceRanking.myranking;
		bool active = ceRanking.myranking.playerid != 0;
		Util.Text(playerInfoTs.Find("Label_1"),  active ? me.playername : PlayerData.Instance.name);
		Util.Text(playerInfoTs.Find("Label_2"),  StrUtil.GetText("str_10468", active ? me.lv+"" : PlayerData.Instance.level+"" ));
		Util.Text(playerInfoTs.Find("Label_3"),  active ? me.ce+"" : "--");
		setRank(playerInfoTs.Find("Rank"), me.sn );

        // The head frame is hidden when the local player has no ce ranking.
        playerInfoTs.Find("faceFrame").gameObject.SetActive(active);

		Util.DoSkin(playerInfoTs.Find("faceFrame/icon"),active ? me.iconid : PlayerData.Instance.iconid,SkinType.Head);
	}

	void updateRank3 ()
	{
		Transform rankTs = transform.Find ("Ranks/Rank_3");
		
		
		MyWrapContent wrap = rankTs.Find ("library/Items/Scroll View/WrapContent").GetComponent<MyWrapContent> ();
		// Guilds with zero activepoint are removed from the stored list itself before sizing. They
		// are neither counted nor shown, and the item callback indexes the filtered list.
		guildRanking.rankinglist.RemoveAll (r => r.activepoint == 0);
		wrap.ResetIndex (guildRanking.rankinglist.Count, true);
		wrap.onInitializeItem = delegate (GameObject go, int i, int realindex) {
			Transform itemTs = go.transform;
			int index = -realindex;
			bool inRange = index >= 0 && index < guildRanking.rankinglist.Count;
			NGUITools.SetActiveChildren(itemTs.gameObject, inRange);
			if (inRange) {
				RankingGuild itemData = guildRanking.rankinglist[index];
				Util.Text(itemTs.Find("Label_1"), itemData.guildname);
				Util.Text(itemTs.Find("Label_2"),  StrUtil.GetText("str_10468",itemData.guildlv));
				Util.Text(itemTs.Find("Label_3"), "" + itemData.activepoint);
				Util.Text(itemTs.Find("Label_4"), itemData.member+"/"+itemData.maxmember);
				itemTs.Find("face").gameObject.SetActive(false);
				setRank(itemTs.Find("Rank"),itemData.sn);
				
				UIButton btn = itemTs.GetComponent<UIButton>();
				// Guild rows get an empty handler, which replaces any player click handler left on
				// a recycled row.
				EventDelegate.Callback cb = ()=>{
				};
				btn.onClick.Clear();
				btn.onClick.Add(new EventDelegate(cb));
			}
		};
		wrap.UpdateAllItem();

		Transform playerInfoTs = rankTs.Find("PlayerInfo");
		RankingGuild me = guildRanking.myranking;
		// guildid 0 marks no guild ranking, so every field shows a dash placeholder.
		bool active = guildRanking.myranking.guildid != 0;
		Util.Text(playerInfoTs.Find("Label_1"), active ? me.guildname : StrUtil.GetText("str_10282"));
		Util.Text(playerInfoTs.Find("Label_2"), active ? StrUtil.GetText("str_10468",me.guildlv) : "--");
		Util.Text(playerInfoTs.Find("Label_3"),  active ? "" + me.activepoint : "--");
		Util.Text(playerInfoTs.Find("Label_4"), active ? me.member+"/"+me.maxmember : "--/--");

		// With zero activepoint the rank uses the inactive style: no medal, and the str_10534 text
		// only when sn is non-zero.
		setRank(playerInfoTs.Find("Rank"), me.sn,me.activepoint != 0);
	}

	void updateRank4 ()
	{
		Transform rankTs = transform.Find ("Ranks/Rank_4");
		
		
		MyWrapContent wrap = rankTs.Find ("library/Items/Scroll View/WrapContent").GetComponent<MyWrapContent> ();
		// Same filtering and layout as updateRank3, except the level is written as "Lv" plus
		// guildlv.
		guildRaidPvpRanking.rankinglist.RemoveAll (r => r.activepoint == 0);
		wrap.ResetIndex (guildRaidPvpRanking.rankinglist.Count, true);
		wrap.onInitializeItem = delegate (GameObject go, int i, int realindex) {
			Transform itemTs = go.transform;
			int index = -realindex;
			bool inRange = index >= 0 && index < guildRaidPvpRanking.rankinglist.Count;
			NGUITools.SetActiveChildren(itemTs.gameObject, inRange);
			if (inRange) {
				RankingGuild itemData = guildRaidPvpRanking.rankinglist[index];
				Util.Text(itemTs.Find("Label_1"), itemData.guildname);
				Util.Text(itemTs.Find("Label_2"),  "Lv" + itemData.guildlv);
				Util.Text(itemTs.Find("Label_3"), "" + itemData.activepoint);
				Util.Text(itemTs.Find("Label_4"), itemData.member+"/"+itemData.maxmember);
				itemTs.Find("face").gameObject.SetActive(false);
				setRank(itemTs.Find("Rank"),itemData.sn);
				
				UIButton btn = itemTs.GetComponent<UIButton>();
				EventDelegate.Callback cb = ()=>{
				};
				btn.onClick.Clear();
				btn.onClick.Add(new EventDelegate(cb));
			}
		};
		wrap.UpdateAllItem();
		
		Transform playerInfoTs = rankTs.Find("PlayerInfo");
		RankingGuild me = guildRaidPvpRanking.myranking;
		bool active = guildRaidPvpRanking.myranking.guildid != 0;
		Util.Text(playerInfoTs.Find("Label_1"), active ? me.guildname : StrUtil.GetText("str_10282"));
		Util.Text(playerInfoTs.Find("Label_2"),  active ? "Lv" + me.guildlv : "--");
		Util.Text(playerInfoTs.Find("Label_3"),  active ? "" + me.activepoint : "--");
		Util.Text(playerInfoTs.Find("Label_4"), active ? me.member+"/"+me.maxmember : "--/--");
		
		setRank(playerInfoTs.Find("Rank"), me.sn,me.activepoint != 0);
	}

	/// <summary>
	/// Opens the popup with only its background showing. It then fills the popup from the cache or,
	/// on a cache miss, once getPlayerbyID succeeds. If that request fails, the popup keeps just
	/// the background.
	/// </summary>
	void showPlayerDetail (int playerID)
	{
		if (playerID == 0) {
			Debug.Log("player id = 0");
			return;
		}

		Transform popTs = transform.Find ("PopopPanel");
		Transform teamTs = popTs.Find ("Team");
		popTs.gameObject.SetActive (true);
		NGUITools.SetActiveChildren (teamTs.gameObject, false);

		teamTs.Find ("bg").gameObject.SetActive (true);

		PvpShowotherplayerResponce playerInfo = playersInfo.Find(p => p.playerid == playerID);

		Action showPlayerInfo = () => {
			NGUITools.SetActiveChildren (teamTs.gameObject, true);

			Util.Text (teamTs.Find ("Name"), playerInfo.playername);
			Util.Text (teamTs.Find ("battlePoint"), "" + playerInfo.ce);
			Util.Text (teamTs.Find ("win_1"), "" + playerInfo.wincount);
			Util.Text (teamTs.Find ("win_2"), playerInfo.winrate + "%");

			Util.DoSkin (teamTs.Find ("0/icon"), playerInfo.iconid, SkinType.Head);
			teamTs.Find ("0/type").gameObject.SetActive (false);

			// Slots 1 to 4 show formation entries 0 to 3. For example, a two-hero formation fills
			// slots 1 and 2 and hides 3 and 4. Slot 0 holds the player's own head icon.
			for (int i = 1; i <= 4; i++)
			{
				if (i - 1 < playerInfo.formation.Count)
				{
					teamTs.Find(i + "").gameObject.SetActive (true);
					HeroOneResponce formation = playerInfo.formation [i - 1];
					HeroCard card = DataLoader.Instance.getCard (formation);

					Util.Text (teamTs.Find (i + "/lv"), StrUtil.GetText ("str_10468", card.level));
					Util.DoSkin (teamTs.Find (i + "/icon"), card.typeId, SkinType.Head);
					teamTs.Find (i + "/box").GetComponent<UISprite> ().spriteName = Util.Color2Circle (card.color);
					teamTs.Find (i + "/type").GetComponent<UISprite> ().spriteName = "F" + card.classId;

					teamTs.Find (i + "/Star").GetComponent<StarLayer> ().star = formation.star;
				}
				else
					teamTs.Find (i + "").gameObject.SetActive (false);
			}
		};

		if (playerInfo == null) {//取player信息
			getPlayerbyID (playerID, doit => {
				// The response arrives as doit[0]. It is cached before drawing, so reopening this
				// player skips the request.
				playerInfo = doit [0] as PvpShowotherplayerResponce;

				playersInfo.Add (playerInfo);
				showPlayerInfo ();
			});
		} else {
			showPlayerInfo ();
		}
	}


	public void HidePlayerDetail ()
	{
		Transform popTs = transform.Find ("PopopPanel");
		popTs.gameObject.SetActive (false);
	}

	/// <summary>
	/// Children 1 to 3 are medals for the top three, and n shows any other rank as text. In the
	/// active style, rank 2 shows only medal 2, rank 7 shows n with "7", and rank 0 shows nothing.
	/// The inactive style hides the medals and shows n with the str_10534 text only when rank is
	/// non-zero.
	/// </summary>
	void setRank (Transform rankTs,int rank,bool active = true)
	{

		if (!active) {
			for (int i = 1; i <= 3; i++)
			{
				rankTs.Find (i+"").gameObject.SetActive (false);
			}
			rankTs.Find ("n").gameObject.SetActive (rank != 0);
			Util.Text (rankTs.Find ("n"), StrUtil.GetText ("str_10534"));
		} else {
			for (int i = 1; i <= 3; i++)
			{
				rankTs.Find (i+"").gameObject.SetActive (i == rank);
			}
			rankTs.Find ("n").gameObject.SetActive (rank > 3);
			Util.Text (rankTs.Find ("n"), rank + "");
		}
	}

	public void OnBack ()
	{
		HelixSingleton<SceneMgr>.Instance.Pop ();
	}

    //获取PVP排行榜数据
	Coroutine getPVPList (ClientDoHandler clientDo = null)
	{
		// On code 0 the response replaces pvpRanking, and missing lists are filled in so
		// updateRank1 can read them. On any other code nothing changes and the callback is
		// skipped. The returned Coroutine lets load yield until it ends.
		Coroutine coru = StartCoroutine(ServerCommand.create(CommandDataObjects.Command.RankingPvp, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.send<CommandDataObjects.RankingPvpResponce>((code, obj) => {
				if (code == 0){
					pvpRanking = obj;
					
					if (pvpRanking.rankinglist	== null)
						pvpRanking.rankinglist = new List<RankingPvp>();
					if (pvpRanking.myranking == null)
						pvpRanking.myranking = new RankingPvp();
					if(clientDo != null) clientDo(obj);
				}
			}));
		return coru;
	}

    //获取战力排行榜数据
	Coroutine getCeList (ClientDoHandler clientDo = null)
	{
		// Same pattern as getPVPList, storing into ceRanking for updateRank2.
		Coroutine coru = StartCoroutine(ServerCommand.create(CommandDataObjects.Command.RankingCe, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.send<CommandDataObjects.RankingCeResponce>((code, obj) => {
				if (code == 0){
					ceRanking = obj;
					if (ceRanking.rankinglist	== null)
						ceRanking.rankinglist = new List<RankingCe>();
					if (ceRanking.myranking == null)
						ceRanking.myranking = new RankingCe();
					if(clientDo != null) clientDo(obj);
				}
			}));
		return coru;
	}

    //获取公会排行榜数据
	Coroutine getGuildList (ClientDoHandler clientDo = null)
	{
		// Same pattern as getPVPList, storing into guildRanking for updateRank3.
		Coroutine coru = StartCoroutine(ServerCommand.create(CommandDataObjects.Command.RankingGuild, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.send<CommandDataObjects.RankingGuildResponce>((code, obj) => {
				if (code == 0){
					guildRanking = obj;
					if (guildRanking.rankinglist == null)
						guildRanking.rankinglist = new List<RankingGuild>();
					if (guildRanking.myranking == null)
						guildRanking.myranking = new RankingGuild();
					if(clientDo != null) clientDo(obj);
				}
			}));
		return coru;
	}

    //获取玩家详细信息
	Coroutine getPlayerbyID (int playerID, ClientDoHandler clientDo = null)
	{
		// Sends the player id with player_type 1. Unlike the ranking fetches, it stores nothing
		// itself and calls back only on code 0.
		Coroutine coru = StartCoroutine (ServerCommand.create (CommandDataObjects.Command.PvpShowotherplayer, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
		                               .addPostValue ("playerid", playerID)
		                               .addPostValue ("player_type", 1)
		                               .send<CommandDataObjects.PvpShowotherplayerResponce> ((code, obj) => {
			if (code == 0 && clientDo != null) clientDo (obj);
		}));
		return coru;
	}

	Coroutine getGuildRaidPvpList (ClientDoHandler clientDo = null)
	{
		// Same pattern as getGuildList, but uses the RankingRaidbosspvp command and stores into
		// guildRaidPvpRanking.
		Coroutine coru = StartCoroutine(ServerCommand.create(CommandDataObjects.Command.RankingRaidbosspvp, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.send<CommandDataObjects.RankingGuildResponce>((code, obj) => {
				if (code == 0){
					guildRaidPvpRanking = obj;
					if (guildRaidPvpRanking.rankinglist == null)
						guildRaidPvpRanking.rankinglist = new List<RankingGuild>();
					if (guildRaidPvpRanking.myranking == null)
						guildRaidPvpRanking.myranking = new RankingGuild();
					if(clientDo != null) clientDo(obj);
				}
			}));
		return coru;
	}
}
