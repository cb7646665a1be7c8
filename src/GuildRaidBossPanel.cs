/*
 * Drives the guild raid-boss screen: a lobby that lists team rooms for the current boss map, a
 * room view with up to four players and their heroes, a create-room popup with rewards per
 * difficulty, and the start of the team battle. OnEnable loads boss map data, registers socket
 * handlers and sends EnterRaidbossSystem. Its reply starts a five-second room poll and asks for
 * GuildRewardInfo, whose reply fills curMapKey and the room list and builds the lobby. Entering a
 * room switches the right side to the room view. The StartFight reply then builds the other
 * players' teams and opens the battle scene. The flags isInRoom, isLeader, isReady, isAddedBot and
 * isHaveFormation are shared by the handlers and the reload methods and decide which buttons show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CommandDataObjects;
using SocketCommandDataObjects;

/// <summary>
/// Must sit on the panel root whose children are reached by fixed paths such as "Left", "Right_a",
/// "Right_b", "TopLeft", "PopupPanel" and "PopupInvite".
/// </summary>
public class GuildRaidBossPanel : MonoBehaviour
{
    /// <summary>
    /// Seconds left until the next 05:00 server-time reset; write it through refreshCD so it is
    /// clamped and the label is redrawn.
    /// </summary>
    private int _refreshCD;
    public bool isInGame = true;
    public bool isInRoom;
    public bool isStartBattle;

    /// <summary>
    /// isAddedBot is set by reloadRoom when a bot occupies a slot, and askForSupport reads it to
    /// decide whether to add or remove the bot.
    /// </summary>
    private bool isLeader;
    private bool isAddedBot;
    private bool isReady;
    /// <summary>
    /// Becomes true after the player's own main card is added to the formation and false after it
    /// is removed; ready() refuses to act without it.
    /// </summary>
    private bool isHaveFormation;
    private int roomsCount;
    /// <summary>
    /// Number of room slots counted as ready by reloadRoom: the leader, any bot, and players with
    /// is_ready set.
    /// </summary>
    private int readyCount;

    /// <summary>
    /// Seconds spent without GuildRewardInfo; FixedUpdate raises an alert when it passes 5 and then
    /// starts counting again from 0.
    /// </summary>
    private float openedTime;
    private float waitTime;
    /// <summary>
    /// Index into curAllRooms of the room picked in the lobby list; -1 means no room is picked.
    /// </summary>
    private int selectedRoomIdx = -1;
    /// <summary>
    /// Has the form "map_id_type_id" and is matched against mapInfo entries; null until the
    /// GuildRewardInfo reply arrives.
    /// </summary>
    private string curMapKey;
    private string leaderName;
    private List<Data.TuituMapinfo> mapInfo;
    private Transform selectedRoomTs;
    private GameObject wait;

    /// <summary>
    /// Indexed by difficulty minus one, so a difficulty of 1 to 3 maps to entries 0 to 2; the same
    /// keys select the label colour in colors.
    /// </summary>
    string[] difficultys = {"str_30041", "str_30040", "str_30042"};
    Dictionary<string, Color> colors = new Dictionary<string, Color>()
	{
		{"str_30041", new Color(1f,1f,1f)},
		{"str_30040", new Color(228f/255f,218f/255f,129f/255f)},
        {"str_30042", new Color(1f,136f/255f,114f/255f)}
	};
	/// <summary>
	/// Difficulty in use, from 1 to 3: the one picked in the create popup or the one of the room
	/// that was joined; initState does not reset it.
	/// </summary>
	int roomDiffcuilty = 1;
    GuildRewardInfoCmd curRewardInfo;
    List<RoomCellInfo> curAllRooms;
    public RoomCellInfo selectedRoomInfo;
    RoomInfoCmd curRoomInfo;

    /// <summary>
    /// wrap and scroll look up their components by path on each read and cache nothing.
    /// </summary>
    private MyWrapContent wrap
    {
        get
        {
            return transform.Find("Right_a/Scroll View/WrapContent").GetComponent<MyWrapContent>();
        }
    }
    private UIScrollView scroll
    {
        get
        {
            return transform.Find("Right_a/Scroll View").GetComponent<UIScrollView>();
        }
    }

    /// <summary>
    /// The setter clamps negative values to 0 and redraws the countdown label, so each decrement in
    /// cdTimeReduce updates the screen.
    /// </summary>
    int refreshCD
    {
        get
        {
            return _refreshCD;
        }
        set
        {
            _refreshCD = value >= 0 ? value : 0;
            updateFreeCDStr();
        }
    }

    Transform formationBtn
    {
        get
        {
            return transform.Find("Right_b/btns/btn_1");
        }
    }

    /// <summary>
    /// Builds the stage key "map_id_type_id_difficulty" from the current map and roomDiffcuilty;
    /// for example map 3 of type 5 at difficulty 2 gives "3_5_2". Requires curMapKey to match a
    /// loaded map and the key to exist in the stage table.
    /// </summary>
    public Data.TuituStageinfo curStageInfo{
        get{
            Data.TuituMapinfo mapInfo = this.mapInfo.Find(c=>c.map_id + "_" + c.type_id == curMapKey);
            string id = mapInfo.map_id + "_" + mapInfo.type_id + "_" + roomDiffcuilty;
            return Data.TuituStageinfo.items[id];
        }
    }
    /// <summary>
    /// Each entry is int[5]: {icon id, colour, fragment flag, item kind, item id}.
    /// reloadCreateRoomPanel uses entry 0 as the icon path and passes entries 4 and 3 to the item
    /// tip. The kind is 4 for cards, 1 for materials, 5 for equipment and 3 for other items. A
    /// display list whose first value is 0 is skipped as a whole.
    /// </summary>
    public List<int[]> displayPaths
    {
        get
        {
            List<int[]> _displayPaths = new List<int[]>();
			if (curStageInfo.card_display[0] != 0) 
			{
				curStageInfo.card_display.ForEach(delegate(int line) {
					var card = Data.Card.create(line);
					_displayPaths.Add(new int[] {line, card.color_id, 0, 4, line});
				});
			}
			if (curStageInfo.item_display[0] != 0) 
			{
				curStageInfo.item_display.ForEach(delegate(int line) {
					var material = Data.Material.create(line);
					if (material != null) {
						_displayPaths.Add(new int[] {material.pic, material.material_color, material.fragment, 1, line});
					}
				});
			}
			if (curStageInfo.eqp_display[0] != 0)
			{
				curStageInfo.eqp_display.ForEach(delegate(int line) {
					var equip = Data.Equipment.create(line);
					if (equip != null) {
						_displayPaths.Add(new int[] {line, equip.eqp_color, 0, 5, line}); 
					}
				});
			}
			if (curStageInfo.other_item_display[0] != 0) 
			{
				curStageInfo.other_item_display.ForEach(delegate(int line) {
					var otherItem = Data.OtherItem.create(line);
					if (otherItem != null) {
						_displayPaths.Add(new int[] {line, otherItem.color_id, 0, 3, line});
					}
				});
			}
            return _displayPaths;
        }
    }

    /// <summary>
    /// Leaving the screen while in a room tells the server to leave, unless the battle has started.
    /// It hides every child but TopLeft and stops the countdown and room polling so none keep
    /// running while the panel is off.
    /// </summary>
    void OnDisable()
    {
        if(isInRoom && !isStartBattle)
        {
            Debug.Log("radiboss ondisable");
            SocketClientCommand.create(ClientCommand.LeaveRoom).send();
        }
        for(int i = 0; i<transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        transform.Find("TopLeft").gameObject.SetActive(true);
        CancelInvoke("cdTimeReduce");
        CancelInvoke("refreshRooms");
    }

    /// <summary>
    /// Hooks the formation panel so that adding or removing the player's main card also adds or
    /// removes its bonded buddies and reports the change to the server.
    /// </summary>
    void Awake()
    {
        EventMgr.Ins.DoEvent(EvtType.Guide_Ended, new object[] { gameObject });
        // The server message lists the main card first and then each bonded id in order. For
        // example, a main card with two bonds sends count 3, hero1 = main, hero2 and hero3 = the
        // bond ids.
        formation.addMember += delegate(HeroCard card) {
            
            formation.mainTeam.width = formation.mainTeam.members.Count;

			// Only the player's own cards that are skeleton-ready may be auto-added as buddies.
			var originCards = PlayerData.Instance.originCards.FindAll(c => c.skeletonReady);
            var buddyIncardlist = PlayerData.Instance.cards.FindAll(c => card.bondedCardIds.Contains(c.typeId));

			var cmd = SocketClientCommand.create (ClientCommand.ChangeFormation);
			cmd.addSendData ("main", card.typeId);
			cmd.addSendData ("count", card.baseCard.bond.Count + 1);
            cmd.addSendData ("hero1", card.typeId);
            int index = 2;
			foreach(var item in card.baseCard.bond)
			{
                cmd.addSendData("hero" + index, item);
                index++;
			}
            cmd.send();

			// This query matches the one for buddyIncardlist, so the loop removes every bonded
			// card that is not in the filtered originCards list.
			var heroIncardlist = PlayerData.Instance.cards.FindAll(c => card.bondedCardIds.Contains(c.typeId));
			foreach(var item in heroIncardlist)
			{
				if (!originCards.Contains (item)) 
				{
					buddyIncardlist.Remove(item);
				}
			}

			foreach(var item in buddyIncardlist)
			{
				if(item != null)
				{
					formation.manualAddMember(item.typeId, PlayerData.Instance.playerID, PlayerData.Instance.name);
				}
			}
			// Set only after the server message and the local buddy additions are done, which lets
			// ready() proceed.
			isHaveFormation = true;
        };
        formation.removeMember += delegate(HeroCard card) {

			// Buddies are removed locally first, then count 0 is sent for the main card, which
			// clears the player's entry on the server.
			var originCards = PlayerData.Instance.originCards.FindAll(c => c.skeletonReady);
			List <HeroCard> buddys = card.bondedCards;

			// bondedCards builds a new list on each read, so calling Remove on buddys while
			// iterating card.bondedCards with foreach does not disturb the loop.
			foreach(var item in card.bondedCards)
			{
				if(!originCards.Contains(item))
				{
					buddys.Remove(item);
				}
			}

			foreach(var item in buddys)
			{
				if(item != null)
				{
					formation.manualRemoveMember(item.typeId, PlayerData.Instance.playerID);
				}
			}
			var cmd = SocketClientCommand.create (ClientCommand.ChangeFormation);
			cmd.addSendData ("main", card.typeId);
			cmd.addSendData ("count", 0);
			cmd.send ();
			isHaveFormation = false;
        };
    }

    /// <summary>
    /// The order matters: state is reset and mapInfo is filled before any socket reply needs
    /// curStageInfo, and handlers are registered before EnterRaidbossSystem is sent. Separately,
    /// the HTTP RaidbossInfo call fetches the last battle's reward when is_done is 0.
    /// </summary>
    void OnEnable ()
    {
        initState ();
        initBossesMapInfo ();
        initSocketServer ();
        formation.setTeam ();
        enterRaidBoss();
        StartCoroutine (ServerCommand.create (Command.RaidbossInfo, ServerCommand.URLType.Game).send<RaidbossInfoResponce>((code, obj) => {
            if(code == 0 && obj.is_done == 0)
            {
                StartCoroutine(getLastBattleReward());
            }  
        }));
    }

    /// <summary>
    /// Time.deltaTime inside FixedUpdate gives the fixed step, so both timers count real seconds.
    /// The first alerts every 5 s while no reward info has arrived. The second drops the wait
    /// indicator and leaves the room if StartFight gets no reply within 10 s.
    /// </summary>
    void FixedUpdate()
    {
        if (curRewardInfo == null)
        {
            openedTime += Time.deltaTime;
            if(openedTime > 5)
            {
                Util.Alert(StrUtil.GetText("str_10003"));
                openedTime = 0;
            }
        }
        if(wait != null)
        {
            waitTime += Time.deltaTime;
            if(waitTime > 10)
            {
                Util.Tip(StrUtil.GetText("str_10003"));
                GameObject.Destroy(wait);
                wait = null;
                waitTime = 0;
                leaveRoom();
            }
        }
    }

    public void initSocketServer()
    {
        // The reward-info reply replaces the room list and map key and rebuilds the lobby. If
        // GuildPanel.gotoRaidBoss is set, it is split on '_'. Part 2 is read as the leader name
        // and part 3 as the difficulty, the layout that invite() builds. The matching room is
        // joined and gotoRaidBoss is cleared, whether or not a room matched.
        SocketServerConnector.Instance.registServerHandler<GuildRewardInfoCmd>(gameObject, SocketServerCommand.GuildRewardInfo, obj=>{
            curRewardInfo = obj;
            curAllRooms = obj.rooms;
            curMapKey = obj.map_key;
            roomsCount = obj.rooms.Count;
            reloadLobby();
            if(GuildPanel.gotoRaidBoss != null)
            {
                Debug.Log("GuildRaidBossPanel gotoRaidBoss");
                string[] value = GuildPanel.gotoRaidBoss.Split('_');
                int diff = int.Parse(value[3]);
                var info = curAllRooms.Find(r=>(r.leader_name == value[2]) && (r.difficulty == diff));
                if(info != null)
                {
                    selectedRoomInfo = info;
                    joinRoom();
                }
                else
                {
                    Util.Alert(StrUtil.GetText("str_10709"));
                }
                GuildPanel.gotoRaidBoss = null;
            } 
        });
        // A room-list poll reply only replaces the list and count; reloadAllRooms then checks that
        // the selected room still exists.
        SocketServerConnector.Instance.registServerHandler<RoomsInfoCmd>(gameObject, SocketServerCommand.GetRooms, obj=>{
            Debug.Log("GetRooms back");
            curAllRooms = obj.rooms;
            roomsCount = obj.rooms.Count;
            reloadAllRooms();
        });
        // Each room update marks the player as in a room and clears isAddedBot, which reloadRoom
        // sets again if a bot is listed. The invite list keeps guild members at or above the stage
        // unlock level who are not already in the room. btn_3 is hidden only when four or more
        // players are present and none of them is a bot.
        SocketServerConnector.Instance.registServerHandler<RoomInfoCmd>(gameObject, SocketServerCommand.RoomInfo, obj => {
            isInRoom = true;
            isAddedBot = false;
            curRoomInfo = obj;
            closeCreateRoomPanel();
            reloadRight();
            List<CommandDataObjects.Member> members = GameObject.Find("UI_Guild").GetComponent<GuildPanel>().guild_info.members;
            members = members.FindAll(m =>(m.lv >= curStageInfo.unlock_lv) && !obj.players.Exists(p=>p.id == m.memberid));
            Util.FindSafe(transform, "PopupInvite").GetComponent<GuildRaidInvitePanel>().setMembers(members);
            Util.SetActiveSafe(transform.Find("Right_b/btns/btn_3"), true);
            if(obj.players.Count >= 4)
            {
                if(!obj.players.Exists(p=>p.is_bot == 1))
                {
                    Util.SetActiveSafe(transform.Find("Right_b/btns/btn_3"), false);
                }
            }   
		});
        // The server confirmed the leave: state is reset and reward info is requested again, which
        // rebuilds the lobby through the GuildRewardInfo handler.
        SocketServerConnector.Instance.registServerHandler<LeaveRoomCmd>(gameObject, SocketServerCommand.LeaveRoom, obj => {
            initState();
            SocketClientCommand.create(ClientCommand.GuildRewardInfo).send();
            transform.Find("Left/BarPanel/Checkmark").gameObject.SetActive(false);
        });
        // Both ping kinds are answered at once with the matching client command.
        SocketServerConnector.Instance.registServerHandler<AddPingCmd>(gameObject, SocketServerCommand.AddPing, obj=>{
                SocketClientCommand.create(ClientCommand.AddPing).send();
            });

        SocketServerConnector.Instance.registServerHandler<InPingCmd>(gameObject, SocketServerCommand.InPing, obj=>{
                SocketClientCommand.create(ClientCommand.InPing).send();
            });


        // The fight handshake runs in order: CreateFight is answered with EnterFight and the room
        // id and key. EnterFight, or Reload, is answered with LoadFightPlayer and the server's
        // add_time. StartFight hands the fight data to onChallengeStage.
        SocketServerConnector.Instance.registServerHandler<CreateFightCmd>(gameObject, SocketServerCommand.CreateFight, obj => {
			SocketClientCommand.create (ClientCommand.EnterFight).addSendData ("room_id", obj.room_id).addSendData ("room_key", obj.room_key).send ();
        });

        SocketServerConnector.Instance.registServerHandler<ReloadCmd>(gameObject, SocketServerCommand.Reload, obj => {
				SocketClientCommand.create(ClientCommand.LoadFightPlayer).addSendData("add_time", obj.add_time).send ();
         });

        SocketServerConnector.Instance.registServerHandler<EnterFightCmd>(gameObject, SocketServerCommand.EnterFight, obj => {
				SocketClientCommand.create(ClientCommand.LoadFightPlayer).addSendData("add_time", obj.add_time).send ();
         });

        SocketServerConnector.Instance.registServerHandler<FightInfoCmd>(gameObject, SocketServerCommand.StartFight, obj => {
            onChallengeStage(obj);
        });

          // CancelInvoke comes before InvokeRepeating so that repeated entries leave only one
          // five-second poll running. The raid guide is shown only while the Shoumo guide value is
          // 0 or less, and it is then saved as 1 both remotely and locally.
          SocketServerConnector.Instance.registServerHandler<AuthInfo>(gameObject, SocketServerCommand.EnterRaidbossSystem, obj => {
            
            CancelInvoke("refreshRooms");
            InvokeRepeating("refreshRooms", 0, 5);

            SocketClientCommand.create(ClientCommand.GuildRewardInfo).send();
            var isShow = HelixSingleton<GuideChecker>.Instance.Get(GuideType.Shoumo) <= 0;
            if (isShow)
            {
                RaidGuideLayer.create(1, this.gameObject);
                GuideListener.Instance.DoSave(1, GuideType.Shoumo);
                HelixSingleton<GuideChecker>.Instance.Set(GuideType.Shoumo, 1);
            }
        });
    }
    public void enterRaidBoss()
    {
        SocketClientCommand.create(ClientCommand.EnterRaidbossSystem).addSendData("uid", PlayerData.Instance.uid).send();
    }

    /// <summary>
    /// Returns the coroutine of the HTTP request. On code 0, each non-null hero, item and equipment
    /// list from the last raid battle is added to the player's loot.
    /// </summary>
    IEnumerator getLastBattleReward()
    {
        return ServerCommand.create(Command.RaidbossGetaward, ServerCommand.URLType.Game).send<PveFightingresultResponce>((code, obj) => {
				if (code == 0) {
					if (obj.herolist != null) {
                        PlayerData.Instance.addLoot(obj.herolist);
					}
					if (obj.itemlist != null) {
                        PlayerData.Instance.addLoot(obj.itemlist);
					}
					if (obj.eqplist != null) {
                        PlayerData.Instance.addLoot(obj.eqplist);
					}
				}
		});
    }

    /// <summary>
    /// Clearing curRewardInfo restarts the FixedUpdate alert timer until the next reward reply.
    /// roomDiffcuilty, isHaveFormation and isStartBattle are left as they are.
    /// </summary>
    public void initState()
    {
        isInRoom = false;
        isLeader = false;
        isAddedBot = false;
        isReady = false;
        selectedRoomIdx = -1;
        roomsCount = 0;
        openedTime = 0;
        curMapKey = null;
        selectedRoomInfo = null;
        curRewardInfo = null;
    }

    /// <summary>
    /// The TimeSpan's Hours field excludes whole days, which works here because the countdown stays
    /// under 24 hours; 7200 s shows as "02:00:00".
    /// </summary>
    void updateFreeCDStr()
    {
        TimeSpan ts = new TimeSpan(0, 0, 0, refreshCD);
        int hour = ts.Hours;
        int minute = ts.Minutes;
        int second = ts.Seconds;
        string format = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, second);
        transform.Find("Left/BarPanel/Time").GetComponent<UILabel>().text = format;
    }

    /// <summary>
    /// Runs once a second. When the count reaches 0 while the panel is active, state is reset and
    /// reward info is requested, and its reply restarts the countdown through reloadLobby.
    /// </summary>
    void cdTimeReduce()
    {
        refreshCD -= 1;
        if (refreshCD == 0 && gameObject.activeInHierarchy) {
            initState();
            SocketClientCommand.create(ClientCommand.GuildRewardInfo).send();
        }
    }

    /// <summary>
    /// Counts the seconds to the next 05:00 server time. At 03:00 that is 7200 s until today's
    /// 05:00, and at 06:00 it is 82800 s until tomorrow's. At exactly 05:00 the comparison fails
    /// and the result is 0.
    /// </summary>
    void initRefreshTime()
    {
        DateTime dt = TimeManager.Instance.NowDateServer;
        DateTime todayRefreshTime = dt.Date.AddHours(5);
        DateTime tomorrowRefreshTime = dt.Date.AddDays(1).AddHours(5);
        TimeSpan timeSpan;
        if (dt > todayRefreshTime)
            timeSpan = tomorrowRefreshTime - dt;
        else
            timeSpan = todayRefreshTime - dt;
        this.refreshCD = System.Convert.ToInt32(timeSpan.TotalSeconds);

        CancelInvoke("cdTimeReduce");
        InvokeRepeating("cdTimeReduce", 0, 1);
    }

    /// <summary>
    /// Keeps only maps whose type_id is 5. curStageInfo, reloadLobby and the room list search this
    /// list by curMapKey.
    /// </summary>
    void initBossesMapInfo()
    {
        Data.TuituStageinfo.create("0");
        Data.TuituMapinfo.create("0");
        mapInfo = new List<Data.TuituMapinfo>();
        foreach (KeyValuePair<string, Data.TuituMapinfo> info in Data.TuituMapinfo.items)
        {
            if(info.Value.type_id == 5)
            {
                mapInfo.Add(info.Value);
            }
        }
    }

    /// <summary>
    /// Whole seconds from the Unix epoch, converted to local time, up to time; the int cast drops
    /// the fraction.
    /// </summary>
    private int ConvertDateTimeInt(DateTime time)
    {
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (int)(time - startTime).TotalSeconds;
    }

    /// <summary>
    /// Rebuilds the lobby side. It returns early, before any UI is touched, when curMapKey matches
    /// no map. It needs curRewardInfo to be set, which the reward handler does before calling it.
    /// </summary>
    void reloadLobby()
    {
        formation.setTeam();
        formation.gameObject.SetActive(false);
        var mapInfo = this.mapInfo.Find(c=>c.map_id + "_" + c.type_id == curMapKey);
        if(mapInfo == null)
        {
            return;
        }
        Transform transform = base.transform.Find("Left");
        transform.gameObject.SetActive(true);
        transform.Find("CharacterPanel/Texture").GetComponent<UITexture>().mainTexture = ResLoader.Load("battle/raidboss/" + mapInfo.map_pic) as Texture;
        Util.DoTexture(transform.Find("CharacterPanel"), string.Empty, false, false);
        transform.Find("BarPanel/Title").GetComponent<UILabel>().text = mapInfo.map_name;
        transform.Find("BarPanel/difficult").gameObject.SetActive(isInRoom);
        transform.Find("Support").gameObject.SetActive(false);
        transform.Find("ContentLabel").GetComponent<UILabel>().text = mapInfo.map_desc;
        transform.Find("Grid").gameObject.SetActive(true);
        // is_pass holds one bit per difficulty, with the lowest bit for difficulty 1. For example,
        // 5 becomes "101", which marks difficulties 1 and 3 done and leaves 2 open. The length
        // checks keep short strings from being indexed out of range.
        string isPass = System.Convert.ToString (curRewardInfo.is_pass, 2);
		transform.Find("Grid/difficult_1/completed").gameObject.SetActive(1 <= isPass.Length && isPass[isPass.Length - 1] == '1');
        transform.Find("Grid/difficult_2/completed").gameObject.SetActive(2 <= isPass.Length && isPass[isPass.Length - 2] == '1');
        transform.Find("Grid/difficult_3/completed").gameObject.SetActive(3 <= isPass.Length && isPass[isPass.Length - 3] == '1');

        // Restarts the daily countdown, and JoinRoom stays hidden until reloadAllRooms confirms a
        // selected room.
        initRefreshTime();
        base.transform.Find("Right_a/btns/JoinRoom").gameObject.SetActive(false);
        initWrapConfig();
        reloadRight();
    }

    /// <summary>
    /// Right_a holds the lobby list and Right_b the room view. The back button is hidden inside a
    /// room, so the player has to leave through the room controls.
    /// </summary>
    void reloadRight()
    {
        Util.Text(transform.Find("Right_a/Label"), StrUtil.GetText("str_10300"));
        transform.Find("Right_a").gameObject.SetActive(!isInRoom);
        transform.Find("Right_b").gameObject.SetActive(isInRoom);
        transform.Find("TopLeft/btnBack").gameObject.SetActive(!isInRoom);
        if(isInRoom)
        {
            reloadRoom();
        }        
    }

    /// <summary>
    /// Fills four player slots from curRoomInfo and counts ready slots. It returns early if a slot
    /// object is missing, which skips the rest of the refresh. Slots past the player count are
    /// hidden, and each player shows up to three heroes.
    /// </summary>
    void reloadRoom()
    {
        readyCount = 0;
        for(int i = 1; i<=4; i++)
        {
            var rp = transform.Find("Right_b/Grid/Player" + i);
            if(rp == null)
            {
                return;
            }
            if(i > curRoomInfo.players.Count)
            {
                rp.gameObject.SetActive(false);
                continue;
            }
            PlayerInfo pInfo = curRoomInfo.players[i-1];
            if(pInfo != null)
            {
                rp.gameObject.SetActive(true);
                rp.Find("name").GetComponent<UILabel>().text = pInfo.name;
                rp.Find("State").gameObject.SetActive(true);

                // The leader and bots count as ready by default; other players count only when
                // is_ready is 1.
                if(pInfo.is_leader == 1)
                {
                    rp.Find("State").GetComponent<UISprite>().spriteName = "bag_leader";
                    readyCount ++;
                    leaderName = pInfo.name;
                }
                else if(pInfo.is_bot == 1)
                {
                    rp.Find("State").GetComponent<UISprite>().spriteName = "bag_bot";
                    isAddedBot = true;
                    readyCount ++;
                }
                else if(pInfo.is_ready == 1)
                {
                    rp.Find("State").GetComponent<UISprite>().spriteName = "bag_ready";
                    readyCount ++;
                }
                else
                {
                    rp.Find("State").gameObject.SetActive(false);
                }
                for(int j = 1; j<= 3; j++)
                {
                    var card = rp.Find("info_" + j);
                    if(pInfo.heros == null || j> pInfo.heros.Count)
                    {
                        card.gameObject.SetActive(false);
                        continue;
                    }
                    HeroInfo hInfo = pInfo.heros[j-1];
                    if(hInfo != null)
                    {
                        card.gameObject.SetActive(true);
                        Data.Card dCard = Data.Card.create(hInfo.card_key);
                        // A hero with id 0 is shown locked, with no star or level and a grey
                        // material, while the rest use the colour material.
                        if(hInfo.id != 0)
                        {
                            card.Find("Star").gameObject.SetActive(true);
                            card.Find("lv").gameObject.SetActive(true);
                            card.Find("Lock").gameObject.SetActive(false);
                            card.Find("Star").GetComponent<StarLayer>().star = hInfo.star;
                            card.Find("lv").GetComponent<UILabel>().text = StrUtil.GetText("str_10468", hInfo.lv);
                            card.Find("type").GetComponent<UISprite>().spriteName = "F" + dCard.class_type;

							var iconPath = Util.GetSkinPathWithId(hInfo.card_key, hInfo.skin_id, SkinType.Story);
							Util.DoTexture(card.Find("Character"), iconPath, false, false);
							card.Find("Character").GetComponent<UITexture>().material = ResLoader.Load("battle/material/UIColor") as Material;
                        }
                        else
                        {
                            card.Find("Star").gameObject.SetActive(false);
                            card.Find("lv").gameObject.SetActive(false);
                            card.Find("Lock").gameObject.SetActive(true);
                            card.Find("type").GetComponent<UISprite>().spriteName = "F" + dCard.class_type;

							var iconPath = Util.GetSkinPathWithId(hInfo.card_key, hInfo.skin_id, SkinType.Story);
							Util.DoTexture(card.Find("Character"), iconPath, false, false);
							card.Find("Character").GetComponent<UITexture>().material = ResLoader.Load("battle/material/Graysquare") as Material;
                        }                        
                    }
                }
            }
            else
            {
                rp.gameObject.SetActive(false);
            }
        }
        reloadFormation();
        // Assumes the local player is in the room's list; their ready and leader flags come from
        // the server data.
        PlayerInfo me = curRoomInfo.players.Find(c=>c.id == PlayerData.Instance.playerID);
        isReady = me.is_ready == 1 ? true : false;
        isLeader = me.is_leader == 1 ? true : false;

        UILabel readyLabel = transform.Find("Right_b/btns/btn_2/Label").GetComponent<UILabel>();
        // The ready/start button needs at least two players; below that the tip is shown instead.
        transform.Find("Right_b/btns/btn_2").gameObject.SetActive(curRoomInfo.players.Count >= 2);
        transform.Find("Right_b/tip").gameObject.SetActive(curRoomInfo.players.Count < 2);
        if(isReady)
        {
            readyLabel.text = StrUtil.GetText("str_30080");
        }
        else
        {
            readyLabel.text = StrUtil.GetText("str_30379");
        }
        // For the leader this label replaces the ready or cancel text set above.
        if(isLeader)
        {
            readyLabel.text = StrUtil.GetText("str_10299");
        }

        // A non-leader who is ready cannot change the formation; the leader always can.
        formationBtn.gameObject.SetActive(!isReady || isLeader);
        Transform support = transform.Find("Left/Support");
        int count = curRoomInfo.players.Count;
        // The support option shows to the leader when a bot is already present, or when the
        // formation is set, there are 2 or 3 players and all are ready. For example, 3 players
        // with readyCount 3 qualifies, but 4 players does not.
        bool isNormal = (isHaveFormation && 2 <= count && count < 4 && readyCount == count);
        if(isLeader && (isNormal || isAddedBot))
        {
            support.gameObject.SetActive(true);
            support.Find("Label").GetComponent<UILabel>().text = !isAddedBot ? StrUtil.GetText("str_10257") : StrUtil.GetText("str_10258");
        }
        else
        {
            support.gameObject.SetActive(false);
        }

        transform.Find("Left/BarPanel/Checkmark").gameObject.SetActive(isAddedBot);

        Transform diff = transform.Find("Left/BarPanel/difficult");
        if(diff != null)
        {
            diff.gameObject.SetActive(true);
            UILabel label = diff.Find("Label").GetComponent<UILabel>();
            label.text = difficultys[roomDiffcuilty-1];
            label.color = colors[difficultys[roomDiffcuilty-1]];
        }

        transform.Find("Left/Grid").gameObject.SetActive(false);
    }

	/// <summary>
	/// The formation panel is created from the prefab under this panel on first use. Every read
	/// turns on its BLACK child and sets the card list type, so even a read made only to check
	/// state has these effects.
	/// </summary>
	FormationPanel formation {
		get {
			Transform formationPanel = base.transform.Find ("UI_Formation");
			if (formationPanel == null) {
				GameObject panel = NGUITools.AddChild (gameObject, ResLoader.Load ("c/UI_Formation") as GameObject);
				panel.name = "UI_Formation";
				formationPanel = panel.transform;
			}
			formationPanel.Find ("BLACK").gameObject.SetActive (true);
			formationPanel.GetComponent<FormationPanel> ().cardListType = FormationPanel.CardListType.CardsOfMeInRaid;

			return formationPanel.GetComponent<FormationPanel> ();
		}
	}

	public void OnChangeTeam()
	{
		formation.gameObject.SetActive(true);
		reloadFormation();
	}

    /// <summary>
    /// Does nothing while the formation panel is hidden. It collects owner ids from the panel's
    /// teams and from the room's players, so an id can appear more than once. An owner who is no
    /// longer in the room gets an empty card list and an empty name.
    /// </summary>
    public void reloadFormation()
    {
        if( !formation.gameObject.activeSelf){ return; }
        List<int> owners = new List<int>();
        owners.Add(formation.mainTeam.ownerId);
        foreach(var team in formation.othersTeams)
        {
            owners.Add(team.ownerId);
        }        
        foreach(PlayerInfo player in curRoomInfo.players)
        {
            owners.Add(player.id);
        }
        
        foreach(int ownerId in owners)
        {
            PlayerInfo playerInfo = curRoomInfo.players.Find(h=>h.id == ownerId);
            string pName = playerInfo == null ? "" : playerInfo.name;
            List<int> cardIds = new List<int>();
            if(playerInfo != null && playerInfo.heros != null && playerInfo.heros.Count > 0)
            {
                foreach(HeroInfo hero in playerInfo.heros)
                {
                    cardIds.Add(hero.card_key);
                }
            }
            formation.updateTeam(cardIds, ownerId, pName);
        } 
    }

    public void closeFormation()
    {
        formation.HideSelf();
    }

    /// <summary>
    /// Builds the other players' team. A player's leader is their first hero, but for a bot it is
    /// the hero with the highest ce, and the first one wins a tie. Heroes with heroid 0 are left
    /// out. A player whose leader has no card_key adds no card.
    /// </summary>
    public void onChallengeStage(FightInfoCmd fightInfo)
    {
        var otherTeam = new Team();
        foreach (FightPlayerInfo player in fightInfo.players)
        {
            var heroResponceList = new List<CommandDataObjects.HeroOneResponce>();
            var leader = player.heros[0];
            if (player.bot == 1)
            {
                 foreach(var hero in player.heros)
                 {
                     if(hero.ce > leader.ce)
                     {
                         leader = hero;
                     }
                 }
            }
            foreach(var hero in player.heros)
            {
                if(hero.heroid != 0)
                {
                    heroResponceList.Add(hero);
                }
            }
            if (leader.card_key != null)
            {
                HeroCard card = new HeroCard(leader, heroResponceList);
                otherTeam.Add(card);
            }
        }

        // The scene is saved before the battle scene is created. On a win, the battle callback
        // also records daily boss-win progress.
        HelixSingleton<SceneMgr>.Instance.Save();
        var stage = new StageInfo(this.curStageInfo);
		BattleSceneController.createBattle(stage, null, fightInfo.seed, BattleType.RaidBoss, (bool win, string report) => {
			if (BattleSceneController.Instance != null) {
				BattleSceneController.Instance.BattleEnd (win);
				if (win) {
					DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.STAGE_BOSS_WIN, 1);
				}
			}
		},
			otherTeam.members,
			fightInfo.interval);
        // Set after the battle is created, so disabling the panel for the battle does not send
        // LeaveRoom.
        isStartBattle = true;
    }

    /// <summary>
    /// The wrap passes a real index that is used negated, so a value of -2 fills the item with
    /// curAllRooms[2].
    /// </summary>
    void initWrapConfig()
    {
        wrap.ResetIndex(roomsCount, true);
        wrap.onInitializeItem = (go, i, r) => {
            updateRoomItem(go.transform, -r);
        };
        wrap.UpdateAllItem();
    }

    /// <summary>
    /// Items past roomsCount hide all their children. A room is also hidden when the player's level
    /// is below the unlock level of that room's difficulty, which is looked up per room.
    /// </summary>
    void updateRoomItem(Transform itemTs, int itemIdx)
    {
        if(itemIdx >= roomsCount)
        {
            NGUITools.SetActiveChildren(itemTs.gameObject, false);
            return;
        }      
        RoomCellInfo info = curAllRooms[itemIdx];
		var mapInfo = this.mapInfo.Find(c=>c.map_id + "_" + c.type_id == curMapKey);
		string id = mapInfo.map_id + "_" + mapInfo.type_id + "_" + info.difficulty;
		var stageInfo = Data.TuituStageinfo.items[id];

		bool isActive = 0 <= itemIdx && itemIdx < roomsCount && PlayerData.Instance.level >= stageInfo.unlock_lv;
        NGUITools.SetActiveChildren(itemTs.gameObject, isActive);

		if (isActive) {
				
				itemTs.Find ("Label_1").GetComponent<UILabel>().text = info.leader_name;
				itemTs.Find ("Label_2").GetComponent<UILabel>().text = StrUtil.GetText("str_10105") + "  " + info.count + "/4";
				itemTs.Find ("Label_3").GetComponent<UILabel>().text = difficultys[info.difficulty-1];
				itemTs.Find ("Label_3").GetComponent<UILabel>().color = colors[difficultys[info.difficulty-1]];
				itemTs.Find ("Label_4").Find ("Lv").GetComponent<UILabel>().text = stageInfo.unlock_lv + "";
				if(stageInfo.unlock_lv > PlayerData.Instance.level) {
					itemTs.Find ("Label_4").Find ("Lv").GetComponent<UILabel>().color = Color.red;
				}
                else {
					itemTs.Find ("Label_4").Find ("Lv").GetComponent<UILabel>().color = Color.black;
				}
				itemTs.Find ("selected").gameObject.SetActive (itemIdx == selectedRoomIdx);
				itemTs.name = info.id + "";
				var itemBtn = itemTs.GetComponent<UIButton>();

				// The click list is cleared before adding, because the wrap reuses item objects
				// and handlers would pile up otherwise.
				EventDelegate.Callback changeName = delegate {
					selectRoom (itemTs, itemIdx);
				};
				itemBtn.onClick.Clear ();
				itemBtn.onClick.Add (new EventDelegate (changeName));
			}
	}

    /// <summary>
    /// The selection is stored at once, but JoinRoom appears only after the GetRooms reply runs
    /// reloadAllRooms and confirms that the room still exists.
    /// </summary>
    void selectRoom(Transform roomTs, int itemIdx)
    {
        if(selectedRoomTs != null)
        {
            selectedRoomTs.Find ("selected").gameObject.SetActive(false);
        }
        selectedRoomTs = roomTs;
        selectedRoomIdx = itemIdx;
        selectedRoomInfo = null;
        if(0 <= itemIdx && itemIdx < curAllRooms.Count)
        {
            selectedRoomInfo = curAllRooms[itemIdx];
        }
        SocketClientCommand.create (ClientCommand.GetRooms).send ();
    }

    /// <summary>
    /// A room matches only when its id, leader name and difficulty all agree. If the selected room
    /// is gone, the selection is cleared and the lobby is rebuilt, which hides JoinRoom again.
    /// </summary>
    void reloadAllRooms()
    {
        RoomCellInfo info = null;
        if(selectedRoomInfo != null)
        {
            info = curAllRooms.Find(r=>(r.id == selectedRoomInfo.id) && (r.leader_name == selectedRoomInfo.leader_name) && (r.difficulty == selectedRoomInfo.difficulty));
        }
        if(info == null)
        {
            selectedRoomInfo = null;
            selectedRoomIdx = -1;
            reloadLobby();
        }
        else if (selectedRoomTs != null)
        {
            selectedRoomTs.Find("selected").gameObject.SetActive(true);
            transform.Find("Right_a/btns/JoinRoom").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called every 5 s once the raid system is entered; it polls only while the player is outside
    /// a room.
    /// </summary>
    public void refreshRooms(){
        if(!isInRoom)
        {
            Debug.Log("refreshRooms");
            SocketClientCommand.create (ClientCommand.GetRooms).send ();
        }
    }

    /// <summary>
    /// Shows the create-room popup for the current map and roomDiffcuilty, with completion state,
    /// unlock levels, guild rewards and display items.
    /// </summary>
    public void reloadCreateRoomPanel()
    {
        Data.TuituMapinfo mapInfo = this.mapInfo.Find(c=>c.map_id + "_" + c.type_id == curMapKey);
        Transform popup = transform.Find("PopupPanel");
        popup.gameObject.SetActive(true);
        Transform panel = popup.Find("Panel");
        panel.Find("Title").GetComponent<UILabel>().text = mapInfo.map_name;
        panel.Find("Content").GetComponent<UILabel>().text = mapInfo.map_desc;
        panel.Find("lv").GetComponent<UILabel>().text = curStageInfo.unlock_lv + "";
		string isPass = System.Convert.ToString (curRewardInfo.is_pass, 2);
		// Uses the same bit order as reloadLobby: difficulty 2 with is_pass 2 ("10") reads the
		// first character and shows completed.
		panel.Find("completed").gameObject.SetActive(roomDiffcuilty <= isPass.Length && isPass[isPass.Length - roomDiffcuilty] == '1');

		// The buttons for difficulties 2 and 3 lose their collider and show the unlock level when
		// the player is below it.
		string id = mapInfo.map_id + "_" + mapInfo.type_id + "_" + 2;
		Data.TuituStageinfo info = Data.TuituStageinfo.items[id];

		if (PlayerData.Instance.level < info.unlock_lv) {

			var btnTs = panel.Find("btns/2");
			btnTs.GetComponent<BoxCollider>().enabled = false;
			btnTs.Find("Label").GetComponent<UILabel>().text = StrUtil.GetText("str_10001", info.unlock_lv);
			btnTs.Find("Label").GetComponent<UILabel>().color = colors[difficultys[2]];
		}

		id = mapInfo.map_id + "_" + mapInfo.type_id + "_" + 3;
		info = Data.TuituStageinfo.items[id];

		if (PlayerData.Instance.level < info.unlock_lv) {

			var btnTs = panel.Find("btns/3");
			btnTs.GetComponent<BoxCollider>().enabled = false;
			btnTs.Find("Label").GetComponent<UILabel>().text = StrUtil.GetText("str_10001", info.unlock_lv);
			btnTs.Find("Label").GetComponent<UILabel>().color = colors[difficultys[2]];
		}


		// Each guildCoin and guildExp entry maps keys 1..Count to {min level, max level, amount},
		// and the first range that contains the level wins. With {1:[1,30,100], 2:[31,60,200]},
		// level 40 gives 200. If no range matches, the reward slot stays hidden.
		int lv = PlayerData.Instance.level;
		int buffCoin = 0;
		var coinDic = curStageInfo.guildCoin;
		for(int i = 1; i <= coinDic.Count; i++)
		{
			if(coinDic.ContainsKey(i) && (coinDic[i][0] <= lv) && (lv <= coinDic[i][1]))
			{
				buffCoin = coinDic[i][2];
				break;
			}
		}

		int buffExp = 0;
		var expDic = curStageInfo.guildExp;
		for(int i = 1; i <= expDic.Count; i++)
		{
			if(expDic.ContainsKey(i) && (expDic[i][0] <= lv) && (lv <= expDic[i][1]))
			{
				buffExp = expDic[i][2];
				break;
			}
		}

        // num is the first slot for display items, after the coin, exp and contribution slots.
        int num = 3;
		if (buffCoin > 0) 
		{
			var coinTs = popup.Find("Panel/Items").GetChild (0);
			coinTs.gameObject.SetActive(true);
			coinTs.Find ("Label").gameObject.SetActive(true);
			coinTs.Find ("Label").gameObject.GetComponent<UILabel>().text = buffCoin + "";
			Util.DoTexture (coinTs.Find ("icon"), "award/g_coin", false, false);
			coinTs.GetComponent<ItemTipController> ().Init (600017, 3);
		} 
		else 
		{
			var coinTs = popup.Find("Panel/Items").GetChild (0);
			coinTs.Find ("Label").gameObject.SetActive(false);
			coinTs.gameObject.SetActive(false);
		}

		if (buffExp > 0) 
		{
			var coinTs = popup.Find("Panel/Items").GetChild(1);
			coinTs.gameObject.SetActive(true);
			coinTs.Find ("Label").gameObject.SetActive(true);
			coinTs.Find ("Label").gameObject.GetComponent<UILabel>().text = buffExp + "";
			Util.DoTexture (coinTs.Find ("icon"), "award/g_exp", false, false);
			coinTs.GetComponent<ItemTipController> ().Init (600018, 3);
		} 
		else 
		{
			var coinTs = popup.Find("Panel/Items").GetChild(1);
			coinTs.Find ("Label").gameObject.SetActive(false);
			coinTs.gameObject.SetActive(false);
		}

		if (curStageInfo.contribution > 0) 
		{
			var coinTs = popup.Find("Panel/Items").GetChild(2);
			coinTs.gameObject.SetActive(true);
			coinTs.Find ("Label").gameObject.SetActive(true);
			coinTs.Find ("Label").gameObject.GetComponent<UILabel>().text = curStageInfo.contribution + "";
			Util.DoTexture (coinTs.Find ("icon"), "award/g_active", false, false);
			coinTs.GetComponent<ItemTipController> ().Init (600019, 3);
		}
		else 
		{
			var coinTs = popup.Find("Panel/Items").GetChild(2);
			coinTs.Find ("Label").gameObject.SetActive(false);
			coinTs.gameObject.SetActive(false);
		}
		var paths = displayPaths;
		// The reward slots hold 8 items. Slots 0-2 are kept for coin, exp and contribution,
		// display items fill the rest from slot 3, and any beyond 8 are not shown.
		for (int window = num; window < 8; window ++) 
		{
			Transform item = popup.Find("Panel/Items").GetChild(window);
			item.gameObject.SetActive((window < paths.Count + num));
			if(window < paths.Count + num)
			{
				Util.DoTexture (item.Find ("icon"), "award/" + paths[window - num][0], false, false);
				item.GetComponent<ItemTipController> ().Init (paths[window - num][4], paths[window - num][3]);
			}
		}
		// Create re-registers its click handler on each reload, so the handler reads the current
		// roomDiffcuilty.
		Util.OnClick(panel.Find("Create").gameObject, delegate(GameObject go) {
			confirmCreate();
		}, true);
	}

	/// <summary>
	/// Below the unlock level an alert is shown and the room is created only from its callback;
	/// otherwise the room is created at once. The request carries the map key and roomDiffcuilty.
	/// </summary>
	void confirmCreate()
	{
		Func<bool> create = delegate {
            Debug.Log("create room");
            SocketClientCommand.create (ClientCommand.CreateRoom).addSendData ("player_id", PlayerData.Instance.playerID).addSendData("map_key", curMapKey).addSendData ("difficulty", roomDiffcuilty).send ();
            return true;
        };

		if (curStageInfo.unlock_lv > PlayerData.Instance.level)
        {
            Util.Alert(StrUtil.GetText("str_10106"), false, ()=>{
                create();
            });
        }
        else
        {
            create();
        }
	}

	/// <summary>
	/// The button object's name is its difficulty number; picking the current one again does
	/// nothing.
	/// </summary>
	public void changeRoomDiffculty(GameObject go) {
		int diff = int.Parse (go.name);
		if (roomDiffcuilty == diff) {
			return;
		}
		roomDiffcuilty = diff;
		reloadCreateRoomPanel ();
	}

    public void closeCreateRoomPanel()
    {
        if(transform.Find("PopupPanel") != null)
        {
            transform.Find("PopupPanel").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both roles need a formation first. The leader may start only when readyCount covers every
    /// player, and the wait object stays until FixedUpdate's 10-second timeout clears it. A
    /// non-leader sends the opposite of their current ready state.
    /// </summary>
    public void ready()
    {
        if(!isHaveFormation){
            Util.Tip(StrUtil.GetText("str_10107"));
            return;
        }
        if(isLeader)
        {
            if(readyCount < curRoomInfo.players.Count)
            {
                Util.Tip(StrUtil.GetText("str_10108"));
                return;
            }
            SocketClientCommand.create (ClientCommand.StartFight).send ();
            wait = Util.showWait();
        }
        else
        {
            int readyStatus = !isReady ? 1 : 0;
            SocketClientCommand.create (ClientCommand.GetReady).addSendData ("ready", readyStatus).send ();
        }
    }  

    /// <summary>
    /// Each invite sends a type-3 guild chat with "name_unlockLv_leaderName_difficulty". leaderName
    /// is the leader seen in the last reloadRoom.
    /// </summary>
    public void invite()
    {
        Util.SetActiveSafe(Util.FindSafe(transform, "PopupInvite"), true);
        Util.FindSafe(transform, "PopupInvite").GetComponent<GuildRaidInvitePanel>().cbk = (playerId)=>{
            string message = PlayerData.Instance.name + "_" + curStageInfo.unlock_lv + "_" + leaderName + "_" + roomDiffcuilty;
            SocketClientCommand.create(ClientCommand.GuildChat).addSendData("msg_type", 3).addSendData("msg", message).addSendData("to_player_id", playerId).sendChatCmd();
        };
    }

    /// <summary>
    /// An invite string is parsed as "id,leaderName,a_b_difficulty", and part 2 after splitting on
    /// '_' is the difficulty. Its count is set to "0" so the capacity check lets it through. A
    /// listed room with count 4 or more is refused.
    /// </summary>
    public void joinRoom(string roomInfo = null)
    {
        if(roomInfo != null)
        {
            selectedRoomInfo = new RoomCellInfo();
            selectedRoomInfo.id = int.Parse(roomInfo.Split(',')[0]);
            selectedRoomInfo.leader_name = roomInfo.Split(',')[1];
            selectedRoomInfo.difficulty = int.Parse(roomInfo.Split(',')[2].Split('_')[2]); 
            selectedRoomInfo.count = "0";
        }
        if(int.Parse(selectedRoomInfo.count) >= 4)
        {
            Util.Tip(StrUtil.GetText("str_10109"));
            return;
        }
        SocketClientCommand.create(ClientCommand.EnterRoom).addSendData("id", selectedRoomInfo.id).addSendData("name",selectedRoomInfo.leader_name).addSendData("difficulty", selectedRoomInfo.difficulty).send();
        // The difficulty is taken from the selected room, which is set both for listed rooms
        // and for invite links.
        roomDiffcuilty = selectedRoomInfo.difficulty;
    }

    /// <summary>
    /// The local teams are cleared and the lobby is redrawn before the server confirms; the
    /// LeaveRoom reply then resets state and requests reward info.
    /// </summary>
    public void leaveRoom()
    {
        isInRoom = false;
        formation.mainTeam = null;
        formation.othersTeams.Clear();
        reloadLobby();
        SocketClientCommand.create (ClientCommand.LeaveRoom).send ();
    }

    /// <summary>
    /// Toggles the bot: is_add is 0 when a bot is already in the room and 1 when none is.
    /// </summary>
    public void askForSupport()
    {
        int isAdd = isAddedBot ? 0 : 1;
        SocketClientCommand.create(ClientCommand.AddBot).addSendData("is_add", isAdd).send();
    }

}
