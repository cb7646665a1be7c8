/*
 * Runs the guild raid-boss PvP screen over a socket connection, taking the player from a room
 * lobby to a room of up to four players, then to a map where an enemy team is picked, and finally
 * into battle. OnEnable resets state, registers every server handler and then asks to enter the
 * mode. Most screen changes come from server replies, not button presses: each handler updates
 * shared fields (isInRoom, isInMap, curRoomInfo, curChooseInfoDict, chosenTeamId, curEnemysDetail)
 * and then redraws the part of the screen that depends on them. Buttons only send client commands.
 * The main chain is Pvp_roomsInfo, then Pvp_roomInfo, then the leader's ready sending
 * Pvp_enterMap, then Pvp_mapOp choices, then Pvp_startFight, Pvp_create, Pvp_enter and finally
 * Pvp_start, which builds both teams and starts the battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Helix;


public class GuildRaidPvpPanel : MonoBehaviour
{
	/// <summary>
	/// True from the first Pvp_roomInfo reply until initState or leaveRoom. It switches the right
	/// side between the room list and the room view, stops refreshRooms from polling, and makes
	/// OnDisable send a leave command.
	/// </summary>
	public bool isInRoom;
	public bool isInGame = true;

	/// <summary>
	/// Set by the Pvp_enterMap reply and cleared by Pvp_mapExit. While it is true, FixedUpdate
	/// counts inMapTime and room or choice updates redraw the choice marks.
	/// </summary>
	public bool isInMap;
	/// <summary>
	/// Worked out in reloadRoom from the local player's is_leader flag. It decides how ready
	/// behaves and which map buttons are shown.
	/// </summary>
	private bool isLeader;
	private bool isReady;

	/// <summary>
	/// Set when the formation adds a member and cleared when one is removed. ready refuses to do
	/// anything while it is false.
	/// </summary>
	private bool isHaveFormation;

	/// <summary>
	/// Set once a battle scene has been created, so OnDisable does not send a leave-room command
	/// for a player who is in a fight.
	/// </summary>
	public bool isStartBattle;

	/// <summary>
	/// Kept equal to curAllRooms.Count. It is the item count of the room list and the bound checked
	/// by updateRoomItem.
	/// </summary>
	private int roomsCount;

	/// <summary>
	/// Recounted on every reloadRoom. The leader, each bot and each ready player count as one.
	/// ready compares it with the number of players in the room.
	/// </summary>
	private int readyPlayerCount;

	private int guildScore;
	/// <summary>
	/// The remaining play count from the server. createRoom refuses at zero or below. joinRoom
	/// shows an alert at zero and then goes on with the join request.
	/// </summary>
	private int canPLayCount;
	private int guildRanking;
	/// <summary>
	/// The server's award weekday. OnRankRewardInfo maps 1 to 7 onto Monday to Sunday and treats
	/// any other value as Monday.
	/// </summary>
	private int awardWeekDay;

	/// <summary>
	/// Name of the room member with is_leader set, taken in reloadRoom and placed into invite
	/// messages.
	/// </summary>
	private string leaderName;

	/// <summary>
	/// Row index of the selected room in curAllRooms. -1 means no room is selected.
	/// </summary>
	private int selectedRoomIdx = -1;

	/// <summary>
	/// Enemy team that the room leader has chosen, found by reloadChooseInfo. It is reset to -1 on
	/// each map entry, and onChallengeStage uses it as the key into curEnemysDetail.
	/// </summary>
	private int chosenTeamId = -1;

	/// <summary>
	/// Enemy team whose detail popup was opened last. reloadChooseInfo uses it to swap that popup's
	/// buttons.
	/// </summary>
	private int popupInfoId = -1;

	/// <summary>
	/// List row of the selected room. Its "selected" marker is turned off before another row is
	/// selected.
	/// </summary>
	private Transform selectedRoomTs;

	/// <summary>
	/// Wait indicator shown after Pvp_startFight. FixedUpdate destroys it after 10 seconds and
	/// leaves the room.
	/// </summary>
	private GameObject wait;

	/// <summary>
	/// Rebuilt on each enable with the map-table entries whose type_id is 5.
	/// </summary>
	private List<Data.TuituMapinfo> mapInfo;

	private List<SocketCommandDataObjects.RoomCellInfo> curAllRooms;

	/// <summary>
	/// Enemy teams from the last Pvp_enterMap reply. Their order fixes which map slot shows which
	/// team.
	/// </summary>
	private List<SocketCommandDataObjects.PvpEnemyTeam> curEnemyTeams;

	/// <summary>
	/// Team id mapped to its decoded hero list, laid out in groups of three: a main hero followed
	/// by two bonded heroes. It is cleared on each map entry.
	/// </summary>
	private Dictionary<int, List<CommandDataObjects.HeroOneResponce>> curEnemysDetail = new Dictionary<int, List<CommandDataObjects.HeroOneResponce>>();

	/// <summary>
	/// Seconds spent on the map. The leader sends Pvp_exitMap once it passes 60.
	/// </summary>
	private float inMapTime;

	private float waitTime;


	/// <summary>
	/// Looks up the transform and component again on every read, with no caching.
	/// </summary>
	private MyWrapContent wrap
	{
		get
		{
			return this.transform.Find("Right_a/Scroll View/WrapContent").GetComponent<MyWrapContent>();
		}
	}

	private UIScrollView scroll
	{
		get
		{
			return this.transform.Find("Right_a/Scroll View").GetComponent<UIScrollView>();
		}
	}

	/// <summary>
	/// Null until reloadMapChoosePanel creates the UI_RaidContention child.
	/// </summary>
	private Transform mapChoosePanel
	{
		get
		{
			return this.transform.Find("UI_RaidContention");
		}
	}

	/// <summary>
	/// Its setter turns the server's choice string into curChooseInfoDict, a map from team id to
	/// the ids of the players who chose that team.
	/// </summary>
	private string mapChooseStr
	{
		get
		{
			return this.mapChooseStr;
		}
		set
		{
			// Null clears every choice, so reloadChooseInfo hides all marks.
			if (value == null)
			{
				this.curChooseInfoDict = null;
				return;
			}
			// Each ';' part is "playerId,teamId". For example "11,3;12,3;13,5" gives {3: [11, 12],
			// 5: [13]}.
			string[] array = value.Split(';');
			this.curChooseInfoDict = new Dictionary<int, List<int>>();
			foreach (string text in array)
			{
				string[] array3 = text.Split(',');
				int num = int.Parse(array3[0]);
				int num2 = int.Parse(array3[1]);
				// Players are grouped under the team they picked. A repeated pair adds the same
				// player id twice.
				if (this.curChooseInfoDict.ContainsKey(num2))
				{
					this.curChooseInfoDict[num2].Add(num);
				}
				else
				{
					this.curChooseInfoDict.Add(num2, new List<int>
					{
						num
					});
				}
			}
		}
	}

	private Transform formationBtn
	{
		get
		{
			return this.transform.Find("Right_b/btns/btn_1");
		}
	}

	private SocketCommandDataObjects.RoomInfoCmd _curRoomInfo;

	/// <summary>
	/// Can be set to null by initState. The setter then prunes choices only when curChooseInfoDict
	/// is not null.
	/// </summary>
	private SocketCommandDataObjects.RoomInfoCmd curRoomInfo
	{
		get
		{
			return this._curRoomInfo;
		}
		set
		{
			this._curRoomInfo = value;
			// Drops chosen player ids that are no longer in the room, so name lookups in
			// reloadChooseInfo only see current members. ForEach walks a copy of each list, so
			// removing ids from the original is safe.
			if (this.curChooseInfoDict != null)
			{
				var enumerator = this.curChooseInfoDict.Keys.GetEnumerator();
				while (enumerator.MoveNext())
				{
					int teamId = enumerator.Current;
					new List<int>(this.curChooseInfoDict[teamId]).ForEach(delegate(int playerId)
					{
						if (!this._curRoomInfo.players.Exists((SocketCommandDataObjects.PlayerInfo p) => p.id == playerId))
						{
							this.curChooseInfoDict[teamId].Remove(playerId);
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Leaves the room on the server unless a battle has started, hides every child panel except
	/// TopLeft and stops the five-second room polling. The next OnEnable redraws from a reset
	/// state.
	/// </summary>
	private void OnDisable()
	{
		if (this.isInRoom && !this.isStartBattle)
		{
			UnityEngine.Debug.Log("radibossPvp ondisable");
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_leaveRoom, 0).send(null);
		}
		// Hiding all children means reloadLobby and reloadRight must turn Left, Right_a and
		// Right_b back on.
		for (int i = 0; i < this.transform.childCount; i++)
		{
			this.transform.GetChild(i).gameObject.SetActive(false);
		}
		this.transform.Find("TopLeft").gameObject.SetActive(true);
		base.CancelInvoke("refreshRooms");
	}

	/// <summary>
	/// Hooks the formation's add and remove events so that each hero change is reported to the
	/// server with Pvp_changeFormation. The formation getter creates the panel when it is missing.
	/// </summary>
	private void Awake()
	{
		if (null == this.formation)
		{
			return;
		}
		// For a main card with bonds [a, b], the command carries main = card, count = 3, hero1 =
		// card, hero2 = a and hero3 = b. It is sent before the bonded cards are added locally.
		this.formation.addMember += delegate(HeroCard card)
		{
			// Makes the team width equal to the current member count.
			this.formation.mainTeam.width = this.formation.mainTeam.members.Count;
			// Only origin cards whose skeleton is ready count as active. Bonded cards outside this
			// set are not added.
			List<HeroCard> actived = PlayerData.Instance.originCards.FindAll((HeroCard c) => c.skeletonReady);
			List<HeroCard> otherCards = PlayerData.Instance.cards.FindAll((HeroCard c) => card.bondedCardIds.Contains(c.typeId));
			SocketClientCommand pvp_changeFormation = SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_changeFormation, 0);
			pvp_changeFormation.addSendData<int>("main", card.typeId);
			pvp_changeFormation.addSendData<int>("count", card.baseCard.bond.Count + 1);
			pvp_changeFormation.addSendData<int>("hero1", card.typeId);
			int heroNo = 2;
			foreach (int heroId in card.baseCard.bond)
			{
				pvp_changeFormation.addSendData<int>("hero" + heroNo, heroId);
				heroNo++;
			}
			pvp_changeFormation.send(null);
			// hcs is a second, separate copy of the bonded cards. Looping over it lets otherCards
			// be trimmed without changing the list being looped over.
			List<HeroCard> hcs = PlayerData.Instance.cards.FindAll((HeroCard c) => card.bondedCardIds.Contains(c.typeId));
			using (List<HeroCard>.Enumerator enumerator2 = hcs.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					HeroCard hc = enumerator2.Current;
					if (!actived.Contains(hc))
					{
						otherCards.Remove(hc);
					}
				}
			}
			// Adds the remaining active bonded cards under the local player's id and name.
			foreach (HeroCard card2 in otherCards)
			{
				if (card2 != null)
				{
					this.formation.manualAddMember(card2.typeId, PlayerData.Instance.playerID, PlayerData.Instance.name);
				}
			}
			this.isHaveFormation = true;
		};
		// Takes the card's active bonded cards out of the formation first, then tells the server
		// the main card now has count 0.
		this.formation.removeMember += delegate(HeroCard card)
		{
			List<HeroCard> actived2 = PlayerData.Instance.originCards.FindAll((HeroCard c) => c.skeletonReady);
			// bondedCards builds a new list on each read, so removing inactive cards from
			// otherCards2 leaves the enumeration below untouched.
			List<HeroCard> otherCards2 = card.bondedCards;
			using (List<HeroCard>.Enumerator enumerator3 = card.bondedCards.GetEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					HeroCard feedCard = enumerator3.Current;
					if (!actived2.Contains(feedCard))
					{
						otherCards2.Remove(feedCard);
					}
				}
			}
			foreach (HeroCard card2 in otherCards2)
			{
				if (card2 != null)
				{
					this.formation.manualRemoveMember(card2.typeId, PlayerData.Instance.playerID);
				}
			}
			// A count of 0 with no hero keys is the removal form of the same command used by
			// addMember.
			SocketClientCommand pvp_changeFormation = SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_changeFormation, 0);
			pvp_changeFormation.addSendData<int>("main", card.typeId);
			pvp_changeFormation.addSendData<int>("count", 0);
			pvp_changeFormation.send(null);
			this.isHaveFormation = false;
		};
	}

	/// <summary>
	/// Handlers must be registered before enterRaidBossPvp sends its request, so the
	/// EnterRaidbossPvpSystem reply has a handler to reach. The formation team is then cleared so
	/// no team from the last visit shows.
	/// </summary>
	private void OnEnable()
	{
		this.initState();
		this.initBossesMapInfo();
		this.initSocketServer();
		this.enterRaidBossPvp();
		if (null != this.formation)
		{
			this.formation.setTeam(null, false, null, false);
		}
	}

	/// <summary>
	/// Runs three timers from Time.deltaTime, which in FixedUpdate is the fixed step: the leader's
	/// map timeout, the season reward countdown and the wait timeout.
	/// </summary>
	private void FixedUpdate()
	{
		if (this.isInMap)
		{
			this.inMapTime += Time.deltaTime;
		}
		// Only the leader sends the exit after 60 seconds, and the counter restarts at 0 at that
		// point. Other players' counters go back to 0 when Pvp_mapExit arrives.
		if (this.isLeader && this.inMapTime > 60f)
		{
			this.inMapTime = 0f;
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_exitMap, 0).send(null);
		}

		// While the season popup is shown and time is left, the countdown drops one second each
		// time more than a second has built up. Each step goes through the rewardTimeScds setter,
		// which redraws the label.
		Transform popRewardTs = base.transform.Find("PopupSeason");
		if (popRewardTs != null && popRewardTs.gameObject.activeSelf && this.rewardTimeScds > 0.0)
		{
			this.rewardTimeTemp += Time.deltaTime;
			if (this.rewardTimeTemp > 1f)
			{

				this.rewardTimeScds -= 1.0;
				this.rewardTimeTemp = 0f;
			}
		}

		// If no battle reply removes the wait indicator within 10 seconds, it shows a tip, removes
		// the indicator and leaves the room.
		if (this.wait != null)
		{
			this.waitTime += Time.deltaTime;
			if (this.waitTime > 10f)
			{
				Util.Tip(StrUtil.GetText("str_10003"), null);
				UnityEngine.Object.Destroy(this.wait);
				this.wait = null;
				this.waitTime = 0f;
				this.leaveRoom();
			}
		}
	}

	/// <summary>
	/// Registers all socket handlers on this GameObject. Each one stores what the server sent and
	/// redraws the affected panel, so the screen follows server messages rather than local clicks.
	/// </summary>
	public void initSocketServer()
	{
		// Room list reply: it stores the rooms and redraws them, then handles a waiting jump from
		// GuildPanel once and clears it.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.RoomsInfoCmd>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_roomsInfo, delegate(SocketCommandDataObjects.RoomsInfoCmd obj)
		{
			UnityEngine.Debug.Log("GetRooms back");
			this.curAllRooms = obj.rooms;
			this.roomsCount = obj.rooms.Count;
			this.reloadAllRooms();
			if (GuildPanel.gotoRaidPvp != null)
			{
				UnityEngine.Debug.Log("GuildRaidPvpPanel gotoRaidPvp");
				// The jump string uses the invite message format "sender_0_leader_0", so part 2 is
				// the leader's name. For example "A_0_L_0" looks for a room led by "L".
				string[] gotoParts = GuildPanel.gotoRaidPvp.Split(new char[]
				{										'_'							});
				SocketCommandDataObjects.RoomCellInfo roomInfo = this.curAllRooms.Find((SocketCommandDataObjects.RoomCellInfo r) => r.leader_name == gotoParts[2]);
				if (roomInfo != null)
				{
					this.selectedRoomInfo = roomInfo;
					// joinRoom with no argument joins the room in selectedRoomInfo, which was just
					// set.
					this.joinRoom(null);
				}
				else
				{
					Util.Alert(StrUtil.GetText("str_10709"), false, null, null, string.Empty, false);
				}
				GuildPanel.gotoRaidPvp = null;
			}
		});
		// Room state reply: it marks the player as in a room, stores the room (which prunes stale
		// map choices), closes the create popup, redraws, and fills the invite list with guild
		// members not yet in the room.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.RoomInfoCmd>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_roomInfo, delegate(SocketCommandDataObjects.RoomInfoCmd obj)
		{
			this.isInRoom = true;
			this.curRoomInfo = obj;
			UnityEngine.Debug.Log("curRoomInfo.players.Count: " + this.curRoomInfo.players.Count);
			this.closeCreateRoomPanel();
			this.reloadRight();
			if (this.isInMap)
			{
				this.reloadChooseInfo();
			}
			// Needs a live GameObject named UI_Guild that carries a GuildPanel.
			List<CommandDataObjects.Member> guildMemberList = UnityEngine.GameObject.Find("UI_Guild").GetComponent<GuildPanel>().guild_info.members;
			guildMemberList = guildMemberList.FindAll((CommandDataObjects.Member m) => !obj.players.Exists((SocketCommandDataObjects.PlayerInfo p) => p.id == m.memberid));
			Util.FindSafe(this.transform, "PopupInvite").GetComponent<GuildRaidInvitePanel>().setMembers(guildMemberList);
			// The invite button is hidden only when four or more players are present and none of
			// them is a bot. Any bot keeps it visible.
			if (obj.players.Count >= 4 && !obj.players.Exists((SocketCommandDataObjects.PlayerInfo p) => p.is_bot == 1))
			{
				Util.SetActiveSafe(this.transform.Find("Right_b/btns/btn_3"), false);
			}
			else
			{
				Util.SetActiveSafe(this.transform.Find("Right_b/btns/btn_3"), true);
			}
		});
		// After the server confirms the leave, local state is reset and a fresh room list is
		// requested. The reply to that request redraws the lobby.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.LeaveRoomCmd>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_leaveRoom, delegate(SocketCommandDataObjects.LeaveRoomCmd obj)
		{
			this.initState();
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_getRooms, 0).send(null);
		});
		// Answers each server ping with a client ping.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.InPingCmd>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_inPing, delegate(SocketCommandDataObjects.InPingCmd obj)
		{
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_inPing, 0).send(null);
		});
		// The server gives a fight room id and key, which are sent straight back with
		// Pvp_enterFight.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.CreateFightCmd>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_create, delegate(SocketCommandDataObjects.CreateFightCmd obj)
		{
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_enterFight, 0).addSendData<int>("room_id", obj.room_id)
				.addSendData<string>("room_key", obj.room_key)
				.send(null);
		});



		// The reload and enter replies are handled the same way: each asks to load fight players,
		// passing along the server's add_time.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.ReloadCmd>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_reload, delegate(SocketCommandDataObjects.ReloadCmd obj)
		{
			UnityEngine.Debug.Log("Pvp_loadFightPlayer");
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_loadFightPlayer, 0).addSendData<long>("add_time", obj.add_time).send(null);
		});
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.EnterFightCmd>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_enter, delegate(SocketCommandDataObjects.EnterFightCmd obj)
		{
			UnityEngine.Debug.Log("Pvp_loadFightPlayer");
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_loadFightPlayer, 0).addSendData<long>("add_time", obj.add_time).send(null);
		});
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.FightInfoCmd>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_start, delegate(SocketCommandDataObjects.FightInfoCmd obj)
		{
			this.onChallengeStage(obj);
		});

		// Map entry: each enemy team's card_data is base64-decoded, unzipped and read as a JSON
		// hero list. Chosen and popup team ids are reset.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.PvpEnterMapInfo>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_enterMap, delegate(SocketCommandDataObjects.PvpEnterMapInfo obj)
		{
			UnityEngine.Debug.Log("Pvp_enterMap");
			this.isInMap = true;
			this.curEnemyTeams = obj.teams;
			this.curEnemysDetail.Clear();
			this.chosenTeamId = -1;
			this.popupInfoId = -1;
			try
			{
				obj.teams.ForEach(delegate(SocketCommandDataObjects.PvpEnemyTeam t)
				{
					byte[] decompressedBytes = Convert.FromBase64String(t.card_data);
					string text = ServerExtensions.UnZip(decompressedBytes);
					List<CommandDataObjects.HeroOneResponce> cardsOneInfo = JsonConvert.DeserializeObject<List<CommandDataObjects.HeroOneResponce>>(text);
					if (cardsOneInfo != null)
					{
						// Dictionary.Add throws on a repeated team id, which ends up in the catch
						// below.
						this.curEnemysDetail.Add(t.id, cardsOneInfo);
					}
				});
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.Log(ex.ToString());
				return;
			}
			this.reloadMapChoosePanel();
		});
		// Map exit clears the map flag, all choices and the timer, then hides the map panel.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.MapExitInfo>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_mapExit, delegate(SocketCommandDataObjects.MapExitInfo obj)
		{
			this.isInMap = false;
			this.mapChooseStr = null;
			this.inMapTime = 0f;
			Util.SetActiveSafe(this.mapChoosePanel, false);
		});
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.PvpMapChooseInfo>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.Pvp_mapOp, delegate(SocketCommandDataObjects.PvpMapChooseInfo obj)
		{
			// The setter rebuilds curChooseInfoDict from the string. The marks are redrawn only
			// while the player is on the map.
			this.mapChooseStr = obj.choose;
			if (this.isInMap)
			{
				this.reloadChooseInfo();
			}
		});
		// Mode entry reply: it cancels any earlier polling so only one five-second refreshRooms
		// loop runs, stores the guild stats and requests rooms.
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.RaidBossPvpInfo>(base.gameObject, SocketCommandDataObjects.SocketServerCommand.EnterRaidbossPvpSystem, delegate(SocketCommandDataObjects.RaidBossPvpInfo obj)
		{
			this.CancelInvoke("refreshRooms");
			this.InvokeRepeating("refreshRooms", 0f, 5f);
			this.guildScore = obj.score;
			this.canPLayCount = obj.count;
			this.guildRanking = obj.rank;
			this.awardWeekDay = obj.raidboss_pvp_award_week;
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_getRooms, 0).send(null);
			// The guide is shown only while the saved Zhenduo step is 0 or lower, and the step is
			// saved as 1 right away so it shows once.
			bool isFirstTime = HelixSingleton<GuideChecker>.Instance.Get(GuideType.Zhenduo) <= 0;
			if (isFirstTime)
			{
				RaidGuideLayer.create(2, base.gameObject);
				GuideListener.Instance.DoSave(1, GuideType.Zhenduo);
				HelixSingleton<GuideChecker>.Instance.Set(GuideType.Zhenduo, 1);
			}
		});
	}

	public void enterRaidBossPvp()
	{
		// The reply arrives through the EnterRaidbossPvpSystem handler registered in
		// initSocketServer.
		SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.EnterRaidbossPvpSystem, 0).addSendData<string>("uid", PlayerData.Instance.uid).send(null);
	}

	/// <summary>
	/// Asks the game server for the raid-boss award. On code 0 each non-null hero, item and
	/// equipment list is added to the player's loot. Any other code adds nothing.
	/// </summary>
	private IEnumerator getLastBattleReward()
	{
		return ServerCommand.create(CommandDataObjects.Command.RaidbossGetaward, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<CommandDataObjects.PveFightingresultResponce>(delegate (int code, CommandDataObjects.PveFightingresultResponce obj)
		{
			if (code == 0)
			{
				if (obj.herolist != null)
				{
					PlayerData.Instance.addLoot(obj.herolist);
				}
				if (obj.itemlist != null)
				{
					PlayerData.Instance.addLoot(obj.itemlist);
				}
				if (obj.eqplist != null)
				{
					PlayerData.Instance.addLoot(obj.eqplist);
				}
			}
		}, null);
	}	 

	/// <summary>
	/// Resets room and selection state. Map state (isInMap, chosenTeamId) is reset only by the map
	/// handlers.
	/// </summary>
	public void initState()
	{
		this.isInRoom = false;
		this.isLeader = false;
		this.isReady = false;
		this.selectedRoomIdx = -1;
		this.roomsCount = 0;
		this.selectedRoomInfo = null;
		this.curChooseInfoDict = null;
		// curChooseInfoDict is already null here, so the curRoomInfo setter skips its pruning loop
		// when given a null room.
		this.curRoomInfo = null;
	}

	/// <summary>
	/// Both table create calls run before TuituMapinfo.items is read.
	/// </summary>
	private void initBossesMapInfo()
	{
		Data.TuituStageinfo.create("0");
		Data.TuituMapinfo.create("0");
		this.mapInfo = new List<Data.TuituMapinfo>();
		foreach (var item in Data.TuituMapinfo.items)
		{
			if (item.Value.type_id == 5)
			{
				this.mapInfo.Add(item.Value);
			}
		}
	}

	/// <summary>
	/// Keeps the current selection only if a room with the same id, leader name and difficulty is
	/// still listed. Otherwise it clears the selection and rebuilds the whole lobby.
	/// </summary>
	private void reloadAllRooms()
	{
		SocketCommandDataObjects.RoomCellInfo roomInfoOld = null;
		if (this.selectedRoomInfo != null)
		{
			roomInfoOld = this.curAllRooms.Find((SocketCommandDataObjects.RoomCellInfo r) => r.id == this.selectedRoomInfo.id && r.leader_name == this.selectedRoomInfo.leader_name && r.difficulty == this.selectedRoomInfo.difficulty);
		}
		if (roomInfoOld == null)
		{
			this.selectedRoomInfo = null;
			this.selectedRoomIdx = -1;
			this.reloadLobby();
		}
		else if (this.selectedRoomTs != null)
		{
			this.selectedRoomTs.Find("selected").gameObject.SetActive(true);
			this.transform.Find("Right_a/btns/JoinRoom").gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Clears and hides the formation, fills the left stat labels, hides Join until a room is
	/// chosen, rebuilds the room list and hides the map panel.
	/// </summary>
	private void reloadLobby()
	{
		this.formation.setTeam(null, false, null, false);
		this.formation.gameObject.SetActive(false);
		Transform left = this.transform.Find("Left");
		left.gameObject.SetActive(true);
		left.Find("grid/sprite_1/label_2").GetComponent<UILabel>().text = this.canPLayCount.ToString();
		left.Find("grid/sprite_2/label_2").GetComponent<UILabel>().text = this.guildScore.ToString();
		// A rank of 0 shows the str_10549 text instead of a number.
		left.Find("grid/sprite_3/label_2").GetComponent<UILabel>().text = ((this.guildRanking == 0) ? StrUtil.GetText("str_10549") : this.guildRanking.ToString());
		this.transform.Find("Right_a/btns/JoinRoom").gameObject.SetActive(false);
		this.initWrapConfig();
		this.reloadRight();
		Util.SetActiveSafe(this.mapChoosePanel, false);
	}

	/// <summary>
	/// Right_a (the room list) shows in the lobby and Right_b (the room) shows inside a room. The
	/// back button appears only in the lobby.
	/// </summary>
	private void reloadRight()
	{
		Util.Text(this.transform.Find("Right_a/Label"), StrUtil.GetText("str_10300"));
		Util.SetActiveSafe(this.transform.Find("Right_a"), !this.isInRoom);
		Util.SetActiveSafe(this.transform.Find("Right_b"), this.isInRoom);
		Util.SetActiveSafe(this.transform.Find("TopLeft/btnBack"), !this.isInRoom);
		if (this.isInRoom)
		{
			this.reloadRoom();
		}
	}

	/// <summary>
	/// Fills up to four player slots from curRoomInfo and recounts readyPlayerCount. If a slot
	/// transform is missing or there is no room, it returns before the formation and buttons are
	/// updated.
	/// </summary>
	private void reloadRoom()
	{
		this.readyPlayerCount = 0;
		for (int i = 1; i <= 4; i++)
		{
			Transform playerInfo = this.transform.Find("Right_b/Grid/Player" + i);
			if (playerInfo == null || this.curRoomInfo == null)
			{
				return;
			}
			if (i > this.curRoomInfo.players.Count)
			{
				Util.SetActiveSafe(playerInfo, false);
			}
			else
			{
				SocketCommandDataObjects.PlayerInfo playerData = this.curRoomInfo.players[i - 1];
				if (playerData != null)
				{
					playerInfo.gameObject.SetActive(true);
					playerInfo.Find("name").GetComponent<UILabel>().text = playerData.name;
					playerInfo.Find("State").gameObject.SetActive(true);
					// The leader and bots count as ready on their own. With a leader, a bot, one
					// ready player and one player not ready, the count is 3 of 4, so the leader's
					// ready is refused.
					if (playerData.is_leader == 1)
					{
						playerInfo.Find("State").GetComponent<UISprite>().spriteName = "bag_leader";
						this.readyPlayerCount++;
						this.leaderName = playerData.name;
					}
					else
					{
						if (playerData.is_bot == 1)
						{
							playerInfo.Find("State").GetComponent<UISprite>().spriteName = "bag_bot";
							this.readyPlayerCount++;
						}
						else
						{
							if (playerData.is_ready == 1)
							{
								playerInfo.Find("State").GetComponent<UISprite>().spriteName = "bag_ready";
								this.readyPlayerCount++;
							}
							else
							{
								playerInfo.Find("State").gameObject.SetActive(false);
							}
						}
					}
					// Each player shows up to three hero slots. Slots past the hero count are
					// hidden.
					for (int j = 1; j <= 3; j++)
					{
						Transform cardInfo = playerInfo.Find("info_" + j);
						if (playerData.heros == null || j > playerData.heros.Count)
						{
							cardInfo.gameObject.SetActive(false);
						}
						else
						{
							SocketCommandDataObjects.HeroInfo hero = playerData.heros[j - 1];
							if (hero != null)
							{
								cardInfo.gameObject.SetActive(true);
								Data.Card cardData = Data.Card.create(hero.card_key);
								// A hero id of 0 draws the card locked, in a gray material, with
								// no star or level.
								if (hero.id != 0)
								{
									cardInfo.Find("Star").gameObject.SetActive(true);
									cardInfo.Find("lv").gameObject.SetActive(true);
									cardInfo.Find("Lock").gameObject.SetActive(false);
									cardInfo.Find("Star").GetComponent<StarLayer>().star = hero.star;
									cardInfo.Find("lv").GetComponent<UILabel>().text = "Lv " + hero.lv;
									cardInfo.Find("type").GetComponent<UISprite>().spriteName = "F" + cardData.class_type;
									string resPath = Util.GetSkinPathWithId(hero.card_key, hero.skin_id, SkinType.Story);
									Util.DoTexture(cardInfo.Find("Character"), resPath, false);
									cardInfo.Find("Character").GetComponent<UITexture>().material = (ResLoader.Load("battle/material/UIColor") as Material);
								}
								else
								{
									cardInfo.Find("Star").gameObject.SetActive(false);
									cardInfo.Find("lv").gameObject.SetActive(false);
									cardInfo.Find("Lock").gameObject.SetActive(true);
									cardInfo.Find("type").GetComponent<UISprite>().spriteName = "F" + cardData.class_type;
									string resPath = Util.GetSkinPathWithId(hero.card_key, hero.skin_id, SkinType.Story);
									Util.DoTexture(cardInfo.Find("Character"), resPath, false);
									cardInfo.Find("Character").GetComponent<UITexture>().material = (ResLoader.Load("battle/material/Graysquare") as Material);
								}
							}
						}
					}
				}
				else
				{
					playerInfo.gameObject.SetActive(false);
				}
			}
		}
		this.reloadFormation();
		// Finds the local player's entry. Its flags decide isReady and isLeader.
		SocketCommandDataObjects.PlayerInfo myPlayerInfo = this.curRoomInfo.players.Find((SocketCommandDataObjects.PlayerInfo c) => c.id == PlayerData.Instance.playerID);
		this.isReady = (myPlayerInfo.is_ready == 1);
		this.isLeader = (myPlayerInfo.is_leader == 1);
		UILabel label = this.transform.Find("Right_b/btns/btn_2/Label").GetComponent<UILabel>();
		// The ready or start button needs at least two players. Below that, a tip is shown
		// instead.
		this.transform.Find("Right_b/btns/btn_2").gameObject.SetActive(this.curRoomInfo.players.Count >= 2);
		this.transform.Find("Right_b/tip").gameObject.SetActive(this.curRoomInfo.players.Count < 2);
		if (this.isReady)
		{
			label.text = StrUtil.GetText("str_30080");
		}
		else
		{
			label.text = StrUtil.GetText("str_30379");
		}
		// The leader's label replaces the ready or unready label.
		if (this.isLeader)
		{
			label.text = StrUtil.GetText("str_10299");
		}
		// The formation button is hidden only for a non-leader who is ready.
		this.formationBtn.gameObject.SetActive(!this.isReady || this.isLeader);
	}

	/// <summary>
	/// Seconds left until the season award, kept as a double. FixedUpdate counts it down.
	/// </summary>
	private double _rewardTimeScds;
	private float rewardTimeTemp;

	/// <summary>
	/// Its setter also redraws the countdown label when the label is active. The format depends on
	/// size: 90061 s (1 day, 1 hour, 1 minute, 1 second) uses the day form with 1 and 1. 3725 s
	/// uses the hour form with 1 and 2. Under an hour it uses minutes and seconds.
	/// </summary>
	private double rewardTimeScds
	{
		get
		{
			return _rewardTimeScds;
		}
		set
		{
			_rewardTimeScds = value;
			Transform noAwardLabelTs = base.transform.Find("PopupSeason/Reward/box/Label");
			if (noAwardLabelTs != null && noAwardLabelTs.gameObject.activeSelf)
			{


				TimeSpan datetimeSpan = TimeSpan.FromSeconds(_rewardTimeScds);
				string timeText = string.Empty;
				if (datetimeSpan.Days > 0)
				{
					timeText = StrUtil.GetText("str_10555", datetimeSpan.Days, datetimeSpan.Hours);
				}
				else if (datetimeSpan.Hours > 0)
				{
					timeText = StrUtil.GetText("str_10556", datetimeSpan.Hours, datetimeSpan.Minutes);
				}
				else
				{
					timeText = StrUtil.GetText("str_10557", datetimeSpan.Minutes, datetimeSpan.Seconds);
				}
				Util.Text(noAwardLabelTs, timeText);
			}
		}
	}

	/// <summary>
	/// Opens the season popup. It fills a scrolling list of every rank tier with its rewards, shows
	/// the guild's own tier, and starts the countdown to the next award time.
	/// </summary>
	public void OnRankRewardInfo()
	{
		Transform panel = base.transform.Find("PopupSeason");
		Transform closeBtn = base.transform.Find("PopupSeason/black");
		MyWrapContent wrap = base.transform.Find("PopupSeason/Scroll View/WrapContent").GetComponent<MyWrapContent>();
		Data.GuildBossPvpRank.create(0);
		Dictionary<int, Data.GuildBossPvpRank> rewards = Data.GuildBossPvpRank.items;
		// Returns without opening the popup if any of these parts or the table is missing.
		if (null == panel || null == closeBtn || null == wrap || null == rewards)
		{
			return;
		}
		Util.OnClick(closeBtn, delegate(GameObject o)
		{
			Util.SetActiveSafe(panel, false);
		}, false);

		wrap.ResetIndex(rewards.Count, true);
		Dictionary<int, string> rankSpNames = new Dictionary<int, string>
		{
			{
				1,
				"1st"
			},
			{
				2,
				"2nd"
			},
			{
				3,
				"3rd"
			}
		};
		// The list gives a negated row number in r, as in initWrapConfig. Row 0 reads key 1 and
		// row 1 reads key 2, so tiers are read under keys 1 up to Count.
		wrap.onInitializeItem = delegate(GameObject go, int i, int r)
		{
			Data.GuildBossPvpRank rankRewardData = rewards[-r + 1];
			Transform rankSp = go.transform.Find("rankSp");
			Transform rankText = go.transform.Find("n");
			bool isSp = false;
			int rank;
			string spName;
			// A single-rank tier uses a sprite for ranks 1 to 3. Ranges are shown as text, for
			// example "4\n|\n10" for ranks 4 to 10.
			if (rankRewardData.minRank == rankRewardData.maxRank)
			{
				rank = rankRewardData.minRank;
				if (null != rankSp)
				{
					rankSpNames.TryGetValue(rank, out spName);
					if (spName != null)
					{
						Util.SpriteName(rankSp, spName);
						isSp = true;
					}
					else
					{
						Util.Text(rankText, rankRewardData.minRank + "\n|\n" + rankRewardData.maxRank);
						isSp = false;
					}
				}
			}
			else
			{
				Util.Text(rankText, rankRewardData.minRank + "\n|\n" + rankRewardData.maxRank);
				isSp = false;
			}
			Util.SetActiveSafe(rankSp, isSp);
			Util.SetActiveSafe(rankText, !isSp);
			// Each reward is a three-int list {type, id, count}. Entries from the reward table
			// give key = id and value = [type, count].
			List<List<int>> rankItems = new List<List<int>>();
			if (rankRewardData.gold > 0)
			{
				rankItems.Add(new List<int>
				{
					201,
					1,
					rankRewardData.gold
				});
			}
			if (rankRewardData.skillPoint > 0)
			{
				rankItems.Add(new List<int>
				{
					1,
					410000,
					rankRewardData.skillPoint
				});
			}
			if (rankRewardData.diamond > 0)
			{
				rankItems.Add(new List<int>
				{
					201,
					2,
					rankRewardData.diamond
				});
			}
			if (rankRewardData.reward.Count > 0)
			{
				using (Dictionary<int, List<int>>.KeyCollection.Enumerator enumerator = rankRewardData.reward.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						int key = enumerator.Current;
						int id = key;
						List<int> rewardValue = rankRewardData.reward[key];
						int type = rewardValue[0];
						int number = rewardValue[1];
						rankItems.Add(new List<int>
						{
							type,
							id,
							number
						});
					}
				}
			}
			Transform items = go.transform.Find("items");
			if (items != null)
			{
				// Reward slots past the number of rewards are hidden.
				for (int j = 0; j < items.childCount; j++)
				{
					Transform itemTs = items.GetChild(j);
					if (itemTs != null)
					{
						if (j < rankItems.Count)
						{
							Util.updateAwardBox(itemTs, rankItems[j], string.Empty, false, null, false);
						}
						Util.SetActiveSafe(itemTs, j < rankItems.Count);
					}
				}
			}
		};
		wrap.UpdateAllItem();
		Transform rankTag = panel.Find("Reward/rank");
		Transform rewardTs = panel.Find("Reward/items");
		Transform noAwardTS = panel.Find("Reward/label_noAward");
		Transform noAwardLabelTs = panel.Find("Reward/box/Label");
		if (null == rankTag || null == rewardTs || null == noAwardTS || null == noAwardLabelTs)
		{
			return;
		}
		// Rank 0 shows placeholder text and the no-award label in place of rewards.
		Util.Text(rankTag, (this.guildRanking == 0) ? StrUtil.GetText("str_10549") : this.guildRanking.ToString());
		Util.SetActiveSafe(rewardTs, this.guildRanking != 0);
		Util.SetActiveSafe(noAwardTS, this.guildRanking == 0);
		if (this.guildRanking != 0)
		{
			// Uses the first tier whose min to max range contains the guild's rank, then stops.
			foreach (Data.GuildBossPvpRank rankRewardData2 in rewards.Values)
			{
				if (rankRewardData2.minRank <= this.guildRanking && this.guildRanking <= rankRewardData2.maxRank)
				{
					List<List<int>> rankItems = new List<List<int>>();
					if (rankRewardData2.gold > 0)
					{
						rankItems.Add(new List<int>
						{
							201,
							1,
							rankRewardData2.gold
						});
					}
					if (rankRewardData2.skillPoint > 0)
					{
						rankItems.Add(new List<int>
						{
							1,
							410000,
							rankRewardData2.skillPoint
						});
					}
					if (rankRewardData2.diamond > 0)
					{
						rankItems.Add(new List<int>
						{
							201,
							2,
							rankRewardData2.diamond
						});
					}
					if (rankRewardData2.reward.Count > 0)
					{
						using (Dictionary<int, List<int>>.KeyCollection.Enumerator enumerator = rankRewardData2.reward.Keys.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								int key = enumerator.Current;
								int id = key;
								List<int> rewardValue = rankRewardData2.reward[key];
								int type = rewardValue[0];
								int number = rewardValue[1];
								rankItems.Add(new List<int>
								{
									type,
									id,
									number
								});
							}
						}
					}
					for (int i = 0; i < rewardTs.childCount; i++)
					{
						Transform itemTs = rewardTs.GetChild(i);
						if (itemTs != null)
						{
							if (i < rankItems.Count)
							{
								Util.updateAwardBox(itemTs, rankItems[i], string.Empty, false, null, false);
							}
							Util.SetActiveSafe(itemTs, i < rankItems.Count);
						}
					}
					break;
				}
			}
		}

		
		// Returns the date of the given weekday in the current week (Number 0) or the next week
		// (Number 1). From a Wednesday (3) to Monday (1) it gives −2 days with 0 and +5 days with
		// 1. On the same weekday it gives +7·Number days.
		Func<DateTime, DayOfWeek, int, DateTime> getThisWeekSomeDay = delegate (DateTime dt, DayOfWeek weekday, int Number)
		{
			int awardWeekDayInt = (int)weekday;
			int currWeekDayInt = (int)dt.DayOfWeek;
			if (currWeekDayInt == awardWeekDayInt)
			{
				return dt.AddDays((double)(7 * Number));
			}
			return dt.AddDays((double)(7 * Number - currWeekDayInt + awardWeekDayInt) + 0.0);
		};
		DateTime curDate = TimeManager.Instance.NowDateServer;
		DayOfWeek awardWeekDayEnum = DayOfWeek.Monday;
		switch (this.awardWeekDay)
		{
		case 1:
			{
				awardWeekDayEnum = DayOfWeek.Monday;
			}
			break;
		case 2:
			{
				awardWeekDayEnum = DayOfWeek.Tuesday;
			}
			break;
		case 3:
			{
				awardWeekDayEnum = DayOfWeek.Wednesday;
			}
			break;
		case 4:
			{
				awardWeekDayEnum = DayOfWeek.Thursday;
			}
			break;
		case 5:
			{
				awardWeekDayEnum = DayOfWeek.Friday;
			}
			break;
		case 6:
			{
				awardWeekDayEnum = DayOfWeek.Saturday;
			}
			break;
		case 7:
			{
				awardWeekDayEnum = DayOfWeek.Sunday;
			}
			break;
		default:
			{
				awardWeekDayEnum = DayOfWeek.Monday;
			}
			break;
		}
		// The award time is 05:00 on that weekday this week. If that has already passed, the same
		// time next week is used. From a Wednesday, Monday 05:00 is in the past, so the target
		// becomes the coming Monday.
		DateTime awardDateTime = getThisWeekSomeDay(curDate, awardWeekDayEnum, 0);
		awardDateTime = awardDateTime.Date.AddHours(5.0);
		if (curDate > awardDateTime)
		{
			awardDateTime = getThisWeekSomeDay(curDate, awardWeekDayEnum, 1);
			awardDateTime = awardDateTime.Date.AddHours(5.0);
		}
		TimeSpan timeSpan = awardDateTime - TimeManager.Instance.NowDateServer;
		// The setter draws the label right away, and FixedUpdate then counts it down.
		this.rewardTimeScds = timeSpan.TotalSeconds;

		Util.SetActiveSafe(panel, true);
	}

	/// <summary>
	/// Finds the UI_Formation child or creates it from the prefab. On every read it also turns on
	/// BLACK and sets the raid card list type, so each access has these side effects.
	/// </summary>
	private FormationPanel formation
	{
		get
		{
			Transform panelTs = this.transform.Find("UI_Formation");
			if (panelTs == null)
			{
				var prefab = ResLoader.Load("c/UI_Formation") as GameObject;
				var go = NGUITools.AddChild(this.gameObject, prefab);
				go.name = "UI_Formation";
				panelTs = go.transform;
			}

			panelTs.Find("BLACK").gameObject.SetActive(true);
			panelTs.GetComponent<FormationPanel>().cardListType = FormationPanel.CardListType.CardsOfMeInRaid;


			return panelTs.GetComponent<FormationPanel>();
		}
	}

	public void OnChangeTeam()
	{
		this.formation.gameObject.SetActive(true);
		this.reloadFormation();
	}

	/// <summary>
	/// Runs only while the formation is shown. For each team owner and each room player it rebuilds
	/// that player's team from the room's card keys. Owners no longer in the room get an empty list
	/// and name, and an id that appears in both sources is updated more than once.
	/// </summary>
	public void reloadFormation()
	{
		if (null == this.formation || !this.formation.gameObject.activeSelf)
		{
			return;
		}
		List<int> playerIds = new List<int>();
		playerIds.Add(this.formation.mainTeam.ownerId);
		using (List<Team>.Enumerator enumerator = this.formation.othersTeams.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Team team = enumerator.Current;
				playerIds.Add(team.ownerId);
			}
		}
		using (List<SocketCommandDataObjects.PlayerInfo>.Enumerator enumerator2 = this.curRoomInfo.players.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				SocketCommandDataObjects.PlayerInfo player = enumerator2.Current;
				playerIds.Add(player.id);
			}
		}
		using (List<int>.Enumerator enumerator3 = playerIds.GetEnumerator())
		{
			while (enumerator3.MoveNext())
			{
				int memberId = enumerator3.Current;
				SocketCommandDataObjects.PlayerInfo playerInfo = this.curRoomInfo.players.Find((SocketCommandDataObjects.PlayerInfo h) => h.id == memberId);
				string playerName = (playerInfo == null) ? string.Empty : playerInfo.name;
				List<int> cardIdList = new List<int>();
				if (playerInfo != null && playerInfo.heros != null && playerInfo.heros.Count > 0)
				{
					using (List<SocketCommandDataObjects.HeroInfo>.Enumerator enumerator4 = playerInfo.heros.GetEnumerator())
					{
						while (enumerator4.MoveNext())
						{
							SocketCommandDataObjects.HeroInfo cardInfo = enumerator4.Current;
							cardIdList.Add(cardInfo.card_key);
						}
					}
				}
				this.formation.updateTeam(cardIdList, memberId, playerName);
			}
		}
	}
    
	public void closeFormation()
	{
		if (this.formation != null)
		{
			this.formation.HideSelf();
		}
	}

	/// <summary>
	/// Set by selectRoom, by the gotoRaidPvp jump and by a room string passed to joinRoom.
	/// reloadAllRooms clears it when the room disappears.
	/// </summary>
	public SocketCommandDataObjects.RoomCellInfo selectedRoomInfo;

	/// <summary>
	/// Builds the local side from the fight players and the enemy side from the chosen team's
	/// decoded heroes, then starts the battle scene.
	/// </summary>
	public void onChallengeStage(SocketCommandDataObjects.FightInfoCmd fightInfo)
	{
		if (fightInfo == null)
		{
			return;
		}
		Team team1 = new Team(false);
		using (List<SocketCommandDataObjects.FightPlayerInfo>.Enumerator enumerator = fightInfo.players.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				SocketCommandDataObjects.FightPlayerInfo fightPlayer = enumerator.Current;
				List<CommandDataObjects.HeroOneResponce> heroes = new List<CommandDataObjects.HeroOneResponce>();
				// The first hero is the main card, except for bots, where the hero with the
				// highest ce is chosen.
				CommandDataObjects.HeroOneResponce mainHero = fightPlayer.heros[0];
				if (fightPlayer.bot == 1)
				{
					using (List<CommandDataObjects.HeroOneResponce>.Enumerator enumerator2 = fightPlayer.heros.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							CommandDataObjects.HeroOneResponce hero = enumerator2.Current;
							if (hero.ce > mainHero.ce)
							{
								mainHero = hero;
							}
						}
					}
				}
				// Every hero with a nonzero heroid, the main one included, goes into the support
				// list.
				using (List<CommandDataObjects.HeroOneResponce>.Enumerator enumerator3 = fightPlayer.heros.GetEnumerator())
				{
					while (enumerator3.MoveNext())
					{
						CommandDataObjects.HeroOneResponce hero = enumerator3.Current;
						if (hero.heroid != 0)
						{
							heroes.Add(hero);
						}
					}
				}
				// A player whose main hero has no card_key is left out of the team.
				if (mainHero.card_key != null)
				{
					HeroCard card = new HeroCard(mainHero, heroes);
					team1.Add(card);
				}
			}
		}
		HelixSingleton<SceneMgr>.Instance.Save();
		Team team2 = new Team(false);
		// Needs chosenTeamId to be a key from the last map entry. The indexer throws for a missing
		// key, such as −1.
		List<CommandDataObjects.HeroOneResponce> hero2 = this.curEnemysDetail[this.chosenTeamId];
		if (hero2 == null)
		{
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_enterMap, 0).send(null);
		}
		else
		{
			// Reads three entries per enemy card: main, then two supports whose heroid is not 0.
			// Six entries give two cards.
			for (int i = 0; i < hero2.Count; i += 3)
			{
				List<CommandDataObjects.HeroOneResponce> heroes2 = new List<CommandDataObjects.HeroOneResponce>();
				if (hero2[i + 1].heroid != 0)
				{
					heroes2.Add(hero2[i + 1]);
				}
				if (hero2[i + 2].heroid != 0)
				{
					heroes2.Add(hero2[i + 2]);
				}
				HeroCard card2 = new HeroCard(hero2[i], heroes2);
				team2.Add(card2);
			}
			SocketCommandDataObjects.PlayerInfo leaderInfo = this.curRoomInfo.players.Find((SocketCommandDataObjects.PlayerInfo p) => p.is_leader == 1);
			int leaderId = leaderInfo.id;
			// Picks the map from the first player's first hero level, capped at the number of PVP
			// entries minus one. With 100 entries, level 120 becomes 99. The random seed is that
			// level, since int.GetHashCode returns the value itself.
			int mainLv = this.curRoomInfo.players[0].heros[0].lv;
			mainLv = ((mainLv >= Data.PVP.items.Count) ? (Data.PVP.items.Count - 1) : mainLv);
			List<int> mapList = Data.PVP.create(mainLv).map;
			Helix.Random rnd = new Helix.Random(mainLv.GetHashCode());
			int mapIndex = rnd.Next(0, mapList.Count);
			Data.MapConfig mapData = Data.MapConfig.create(mapList[mapIndex]);
			// Falls back to map config 1 when the chosen map has no config. The finish callback
			// passes the result to the battle controller.
			BattleSceneController.createBattle(team1.members, team2.members, 0, null, null, leaderId.ToString(), BattleType.RaidBossPVP, (mapData != null) ? mapData : Data.MapConfig.create(1), delegate(bool win, string report)
			{
				if (null != BattleSceneController.Instance)
				{
					BattleSceneController.Instance.BattleEnd(win);
				}
			}, fightInfo.interval, 90);
			// Set after the battle is created, so disabling this panel during the fight does not
			// leave the room.
			this.isStartBattle = true;
		}
	}

	/// <summary>
	/// Sizes the room list to roomsCount, and each row maps its negated r to a room index.
	/// </summary>
	private void initWrapConfig()
	{
		this.wrap.ResetIndex(this.roomsCount, true);
		this.wrap.onInitializeItem = delegate(GameObject go, int i, int r)
		{
			this.updateRoomItem(go.transform, -r);
		};
		this.wrap.UpdateAllItem();
	}

	/// <summary>
	/// Fills one recycled room row. It hides rows past the room count and shows the leader name,
	/// "count/4", the selected marker, and a click handler for this index.
	/// </summary>
	private void updateRoomItem(Transform itemTs, int itemIdx)
	{
		if (itemIdx >= this.roomsCount)
		{
			NGUITools.SetActiveChildren(itemTs.gameObject, false);
			return;
		}
		SocketCommandDataObjects.RoomCellInfo roomInfo = this.curAllRooms[itemIdx];
		bool flag = 0 <= itemIdx && itemIdx < this.roomsCount;
		NGUITools.SetActiveChildren(itemTs.gameObject, flag);
		if (flag)
		{
			itemTs.Find("Label_1").GetComponent<UILabel>().text = roomInfo.leader_name;
			itemTs.Find("Label_2").GetComponent<UILabel>().text = StrUtil.GetText("str_10105") + "  " + roomInfo.count + "/4";
			itemTs.Find("selected").gameObject.SetActive(itemIdx == this.selectedRoomIdx);
			// The row is renamed to its room id.
			itemTs.name = roomInfo.id + string.Empty;
			Transform roomTs = itemTs;
			UIButton onClick = roomTs.GetComponent<UIButton>();
			EventDelegate.Callback eventFun = delegate()
			{
				this.selectRoom(itemTs, itemIdx);
			};
			// Clearing first keeps recycled rows from gathering one click handler per refresh.
			onClick.onClick.Clear();
			onClick.onClick.Add(new EventDelegate(eventFun));
		}
	}

	/// <summary>
	/// Stores the selection and then requests a fresh room list. The reply's reloadAllRooms shows
	/// the marker and Join button only if the room still exists.
	/// </summary>
	private void selectRoom(Transform roomTs, int itemIdx)
	{
		if (this.selectedRoomTs != null)
		{
			Util.SetActiveSafe(this.selectedRoomTs.Find("selected"), false);
		}
		this.selectedRoomTs = roomTs;
		this.selectedRoomIdx = itemIdx;
		this.selectedRoomInfo = null;
		if (this.curAllRooms != null && 0 <= itemIdx && itemIdx < this.curAllRooms.Count)
		{
			this.selectedRoomInfo = this.curAllRooms[itemIdx];
		}
		SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_getRooms, 0).send(null);
	}

	/// <summary>
	/// Called every 5 seconds through InvokeRepeating. It sends nothing while the player is in a
	/// room.
	/// </summary>
	public void refreshRooms()
	{
		if (!this.isInRoom)
		{
			UnityEngine.Debug.Log("refreshRooms");
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_getRooms, 0).send(null);
		}
	}

	public void createRoom()
	{
		UnityEngine.Debug.Log("create room");
		if (this.canPLayCount <= 0)
		{
			Util.Tip(StrUtil.GetText("str_10377"), null);
			return;
		}
		SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_createRoom, 0).addSendData<int>("player_id", PlayerData.Instance.playerID).send(null);
	}

	public void closeCreateRoomPanel()
	{
		if (null != this.transform.Find("PopupPanel"))
		{
			this.transform.Find("PopupPanel").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The leader goes to the map only when readyPlayerCount covers every player. Anyone else
	/// toggles their ready flag, sending 0 when ready and 1 when not.
	/// </summary>
	public void ready()
	{
		if (!this.isHaveFormation)
		{
			Util.Tip(StrUtil.GetText("str_10107"), null);
			return;
		}
		if (this.isLeader)
		{
			if (this.readyPlayerCount < this.curRoomInfo.players.Count)
			{
				Util.Tip(StrUtil.GetText("str_10108"), null);
				return;
			}
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_enterMap, 0).send(null);
			return;
		}
		else
		{
			int v = this.isReady ? 0 : 1;
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_getReady, 0).addSendData<int>("ready", v).send(null);
		}
	}

	/// <summary>
	/// Opens the invite popup. Each chosen member receives a guild chat message in the form
	/// "sender_0_leader_0", which the gotoRaidPvp handling splits on '_'.
	/// </summary>
	public void invite()
	{
		Util.SetActiveSafe(Util.FindSafe(this.transform, "PopupInvite"), true);
		Util.FindSafe(this.transform, "PopupInvite").GetComponent<GuildRaidInvitePanel>().cbk = delegate(int playerId)
		{
			string msgContent = PlayerData.Instance.name + "_" + 0 + "_" + this.leaderName + "_" + 0;
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.GuildChat, 0).addSendData<int>("msg_type", 4).addSendData<string>("msg", msgContent).addSendData<int>("to_player_id", playerId).sendChatCmd(null);
		};
	}

	public void enterMap()
	{
		SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_enterMap, 0).send(null);
	}

	/// <summary>
	/// Creates the map panel on first use. It gives the leader a back button that sends
	/// Pvp_exitMap, and binds one item slot to each enemy team by naming the slot with the team id.
	/// </summary>
	public void reloadMapChoosePanel()
	{
		if (null == this.mapChoosePanel)
		{
			var go = NGUITools.AddChild(base.gameObject, ResLoader.Load("UI/UI_RaidContention") as GameObject);
			go.name = "UI_RaidContention";
		}
		if (this.isLeader)
		{
			Util.SetActiveSafe(this.mapChoosePanel.Find("TopLeft"), true);
			Util.OnClick(this.mapChoosePanel.Find("TopLeft/btnBack").gameObject, delegate(GameObject o)
			{
				SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_exitMap, 0).send(null);
			}, true);
		}
		else
		{
			Util.SetActiveSafe(this.mapChoosePanel.Find("TopLeft"), false);
		}
		Util.SetActiveSafe(this.mapChoosePanel, true);
		Transform items = this.mapChoosePanel.Find("items");
		int index = 0;
		if (null != items)
		{
			foreach (Transform itemTs in items)
			{
				// index counts every child, so slot n shows enemy team n and extra slots are
				// hidden.
				bool active = index < this.curEnemyTeams.Count;
				Util.SetActiveSafe(itemTs, active);
				if (active)
				{
					itemTs.name = this.curEnemyTeams[index].id.ToString();
					Util.OnClick(itemTs.gameObject, delegate(GameObject o)
					{
						// The team id is read back from the slot name set above.
						int id = int.Parse(o.name);
						this.showEnemyDetail(id);
					}, true);
				}
				index++;
			}
		}
		this.reloadChooseInfo();
		Util.SetActiveSafe(this.mapChoosePanel.Find("popupInfo"), false);
	}

	/// <summary>
	/// Team id mapped to the players who chose that team. It is filled by the mapChooseStr setter
	/// and pruned when the room changes.
	/// </summary>
	private Dictionary<int, List<int>> curChooseInfoDict;

	/// <summary>
	/// Hides every choice mark, then for each chosen team shows up to four chooser names on the
	/// slot named with that team id. A team chosen by the leader becomes chosenTeamId.
	/// </summary>
	public void reloadChooseInfo()
	{
		Transform items = this.mapChoosePanel.Find("items");
		if (null == items)
		{
			return;
		}
		for (int i = 0; i < items.childCount; i++)
		{
			Transform itemTs = items.GetChild(i);
			if (itemTs != null)
			{
				Util.SetActiveSafe(itemTs.Find("mark/info"), false);
			}
		}
		if (this.curChooseInfoDict == null)
		{
			return;
		}
		using (Dictionary<int, List<int>>.KeyCollection.Enumerator enumerator = this.curChooseInfoDict.Keys.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				int teamId = enumerator.Current;
				Transform itemTs2 = this.mapChoosePanel.Find("items/" + teamId);
				if (!(null == itemTs2))
				{
					Util.SetActiveSafe(itemTs2.Find("mark/info"), true);
					for (int j = 1; j <= 4; j++)
					{
						if (!this.curChooseInfoDict.ContainsKey(teamId))
						{
							return;
						}
						Util.SetActiveSafe(itemTs2.Find("mark/info/name_" + j), j <= this.curChooseInfoDict[teamId].Count);
						if (j <= this.curChooseInfoDict[teamId].Count)
						{
							int playerId = this.curChooseInfoDict[teamId][j - 1];
							// The name is looked up in curRoomInfo. Its setter drops choices by
							// players who left, so each id here still has a room entry.
							string playerName = this.curRoomInfo.players.Find((SocketCommandDataObjects.PlayerInfo p) => p.id == playerId).name;
							itemTs2.Find("mark/info/name_" + j).GetComponent<UILabel>().text = playerName;
							if (this.curRoomInfo.players.Find((SocketCommandDataObjects.PlayerInfo p) => p.id == playerId).is_leader == 1)
							{
								this.chosenTeamId = teamId;
							}
							// If the popup detail is missing, the whole method returns, skipping
							// the remaining teams.
							Transform detailTs = this.mapChoosePanel.Find("popupInfo/detail");
							if (null == detailTs)
							{
								return;
							}
							// When the open popup shows the team that the local leader just chose,
							// its choose button is swapped for the start button.
							if (this.popupInfoId == teamId && playerId == PlayerData.Instance.playerID && this.isLeader)
							{
								Util.SetActiveSafe(detailTs.Find("btn_2"), false);
								Util.SetActiveSafe(detailTs.Find("btn_1"), true);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows one enemy team's popup: up to four main heroes (every third entry), their total ce,
	/// and a reward tier worked out from that total.
	/// </summary>
	public void showEnemyDetail(int id)
	{
		UnityEngine.Debug.Log("showEnemyDetail");
		if (this.curEnemyTeams == null)
		{
			return;
		}
		this.popupInfoId = id;
		SocketCommandDataObjects.PvpEnemyTeam target = this.curEnemyTeams.Find((SocketCommandDataObjects.PvpEnemyTeam t) => t.id == id);
		List<CommandDataObjects.HeroOneResponce> mainHeros = new List<CommandDataObjects.HeroOneResponce>();
		// This lookup runs before the null checks below.
		List<CommandDataObjects.HeroOneResponce> enemyCards = this.curEnemysDetail[id];
		if (target == null || enemyCards == null)
		{
			return;
		}
		for (int j = 0; j < enemyCards.Count; j += 3)
		{
			mainHeros.Add(enemyCards[j]);
		}
		Transform infoPanel = this.mapChoosePanel.Find("popupInfo");
		if (null == infoPanel)
		{
			return;
		}
		Util.SetActiveSafe(infoPanel, true);
		UIButton blackBtn = infoPanel.Find("black").GetComponent<UIButton>();
		EventDelegate.Callback eventFun = delegate()
		{
			Util.SetActiveSafe(infoPanel, false);
		};
		blackBtn.onClick.Clear();
		blackBtn.onClick.Add(new EventDelegate(eventFun));
		Transform detail = infoPanel.Find("detail");
		int totalCe = 0;
		for (int i = 0; i < 4; i++)
		{
			Transform playerTs = detail.Find("players/" + i);
			Util.SetActiveSafe(playerTs, i < mainHeros.Count);
			if (i < mainHeros.Count)
			{
				CommandDataObjects.HeroOneResponce hero = mainHeros[i];
				HeroCard card = DataLoader.Instance.getCard(hero);
				playerTs.Find("Star").GetComponent<StarLayer>().star = hero.star;
				string headPath = Util.GetSkinPathWithId(int.Parse(hero.card_key), hero.skin_id, SkinType.Head);
				Util.DoTexture(playerTs.Find("icon"), headPath, false);
				playerTs.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(card.color);
				playerTs.Find("type").GetComponent<UISprite>().spriteName = "F" + card.classId;
				Util.Text(playerTs.Find("lv"), StrUtil.GetText("str_10468", new object[]
				{
					hero.lv
				}));
				totalCe += hero.ce;
			}
		}
		detail.Find("battlepoints").GetComponent<UILabel>().text = totalCe.ToString();
		detail.Find("Title").GetComponent<UILabel>().text = target.guildname;
		// btn_2 sends this team as the player's choice. btn_1 starts the fight and shows the wait
		// indicator that FixedUpdate times out.
		Util.OnClick(detail.Find("btn_2"), delegate(GameObject o)
		{
			UnityEngine.Debug.Log("Pvp_mapOp " + id);
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_mapOp, 0).addSendData<int>("teamid", id).send(null);
		}, false);
		Util.OnClick(detail.Find("btn_1"), delegate(GameObject o)
		{
			UnityEngine.Debug.Log("Pvp_startFight");
			SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_startFight, 0).send(null);
			this.wait = Util.showWait();
		}, false);
		// The leader sees start only on the team already chosen. Other players can only choose.
		if (this.isLeader)
		{
			Util.SetActiveSafe(detail.Find("btn_2"), this.chosenTeamId != id);
			Util.SetActiveSafe(detail.Find("btn_1"), this.chosenTeamId == id);
		}
		else
		{
			Util.SetActiveSafe(detail.Find("btn_2"), true);
			Util.SetActiveSafe(detail.Find("btn_1"), false);
		}
		// The tier is floor(totalCe / 500 + 1). A total of 1234 gives 3.468, so tier 3. If that
		// tier has no entry, the entry at key Count − 1 is used.
		int num = (int)Math.Floor((double)(totalCe / 500f + 1f));
		Data.GuildBossPvp reward = Data.GuildBossPvp.create(num);
		if (reward == null)
		{
			num = Data.GuildBossPvp.items.Count - 1;
			reward = Data.GuildBossPvp.items[num];
		}
		Transform items = detail.Find("items");
		items.Find("item_1/num").gameObject.GetComponent<UILabel>().text = reward.gold.ToString();
		Util.DoTexture(items.Find("item_1/icon"), "award/gold", false);
		items.Find("item_1").GetComponent<ItemTipController>().Init(1, 201);
		items.Find("item_2/num").gameObject.GetComponent<UILabel>().text = reward.contribution.ToString();
		Util.DoTexture(items.Find("item_2/icon"), "award/g_active", false);
		items.Find("item_2").GetComponent<ItemTipController>().Init(600019, 3);
		items.Find("item_3/num").gameObject.GetComponent<UILabel>().text = reward.skillPoint.ToString();
		Util.DoTexture(items.Find("item_3/icon"), "award/410000", false);
		Data.Material materialData = Data.Material.create(410000);
		Util.SpriteName(items.Find("item_3/box"), Util.Color2Item(materialData.material_color));
		items.Find("item_3").GetComponent<ItemTipController>().Init(410000, 1);
	}

	/// <summary>
	/// Joins the selected room or one given as a string. The string's third comma part is split on
	/// '_' and part 2 is the difficulty, so "7,L,a_b_3" gives id 7, leader L and difficulty 3.
	/// </summary>
	public void joinRoom(string roomInfo = null)
	{
		if (this.canPLayCount <= 0)
		{
			Util.Alert(StrUtil.GetText("str_10687"), false, null, null, string.Empty, false);
		}
		if (roomInfo != null)
		{
			this.selectedRoomInfo = new SocketCommandDataObjects.RoomCellInfo();
			this.selectedRoomInfo.id = int.Parse(roomInfo.Split(new char[]
			{												','						})[0]);
			this.selectedRoomInfo.leader_name = roomInfo.Split(new char[]
			{														','							})[1];
			this.selectedRoomInfo.difficulty = int.Parse(roomInfo.Split(new char[]
			{																',' 									})[2].Split(new char[]
			{                                                                          '_'                                              })[2]);
			// A count of "0" lets a room built from a string pass the full-room check.
			this.selectedRoomInfo.count = "0";
		}
		if (this.selectedRoomInfo == null)
		{
			return;
		}
		// A room is refused when its count string parses to 4 or more.
		if (int.Parse(this.selectedRoomInfo.count) >= 4)
		{
			Util.Tip(StrUtil.GetText("str_10109"), null);
			return;
		}
		SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_enterRoom, 0).addSendData<int>("id", this.selectedRoomInfo.id).addSendData<string>("name", this.selectedRoomInfo.leader_name).addSendData<int>("difficulty", this.selectedRoomInfo.difficulty).send(null);
	}

	/// <summary>
	/// Clears the formation and shows the lobby at once, before the server confirms. The
	/// Pvp_leaveRoom reply then resets state and asks for rooms again.
	/// </summary>
	public void leaveRoom()
	{
		this.isInRoom = false;
		this.formation.mainTeam = null;
		this.formation.othersTeams.Clear();
		this.reloadLobby();
		SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Pvp_leaveRoom, 0).send(null);
	}
}
