using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class RaidTests
{
    const string Guild = "UI Root/Camera/CityMainUIBase/UI_Guild";
    const string Boss = Guild + "/GuildRaidBoss/";
    const string Pvp = Guild + "/GuildRaidPVP/";

    static string Show(string path) => Commands.Run("show " + path);

    /// <summary>The names in the seats of the world's one raid room.</summary>
    static string[] Seats(GameServer.World w) { lock (w) return w.RaidRooms.Single().Seats.Select(o => o.Name).ToArray(); }

    /// <summary>Opens a raid screen from the guild screen (whose socket signed in as it opened); its lobby shows text.</summary>
    static void Open(string handler, string screen, string text)
    {
        Commands.Run("call " + Guild + " " + handler);
        Assert.Contains(text, Show(Guild + "/" + screen + "/Left"));
    }

    static void OpenBoss() => Open("OnGuildRaidBoss", "GuildRaidBoss", "Title label=\"魔龙巢穴\"");

    /// <summary>Opens the raid PVP screen; its lobby shows the fights left.</summary>
    static void OpenPvp(int left) => Open("OnGuildRaidBossPvp", "GuildRaidPVP", "sprite_1\n      label_2 label=\"" + left + "\"");

    /// <summary>
    /// The leader creates a room, picks a hero (the team joins with its bonds), adds the bot and starts: the fight is
    /// created, entered and started over the socket, the battle runs on the stand-in's turns to its end, and the award is taken.
    /// </summary>
    [Fact]
    public void RaidBossFightFromRoomToAward()
    {
        GuildTests.Play("ally0001", (w, me) =>
        {
            OpenBoss();
            Commands.Run("call " + Boss + " reloadCreateRoomPanel");
            Commands.Run("click " + Boss + "PopupPanel/Panel/Create");
            Assert.Contains("State sprite=bag_leader", Show(Boss + "Right_b"));
            Commands.Run("call " + Boss + " OnChangeTeam");
            Commands.Run("click " + Boss + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50401");
            Commands.Run("call " + Boss + " closeFormation");
            Assert.Contains("Character texture=50401_a", Show(Boss + "Right_b/Grid/Player1"));
            Commands.Run("call " + Boss + " askForSupport");
            Assert.Contains("State sprite=bag_bot", Show(Boss + "Right_b/Grid/Player2"));
            lock (w) Assert.Equal(2, w.RaidRooms.Single().Seats.Count);
            Commands.Run("call " + Boss + " ready");
            Commands.Run("wait 60");
            string reward = Show("UI Root/BattleRewardPanel");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Assert.Contains("0 label=\"300\"", reward);
            lock (w)
            {
                Assert.Empty(w.RaidRooms);
                Assert.Equal(1, me.RaidPass);
                Assert.Equal(0, me.RaidAward);
                Assert.Equal(20, me.Coin);
                Assert.Equal(1, me.Challenges.Find(c => c.id == 4).count);
            }
        });
    }

    /// <summary>
    /// The leader takes a room onto the PVP map, picks the other guild's team (its power sets the award) and starts: the fight is
    /// created, entered and started over the socket, runs on the stand-in's turns to a win, and the award is taken.
    /// </summary>
    [Fact]
    public void RaidPvpFightFromMapToAward()
    {
        GuildTests.Play("ally0001", (w, me) =>
        {
            int gold;
            lock (w) gold = me.Gold;
            OpenPvp(3);
            Commands.Run("call " + Pvp + " createRoom");
            Assert.Contains("State sprite=bag_leader", Show(Pvp + "Right_b/Grid/Player1"));
            Commands.Run("call " + Pvp + " OnChangeTeam");
            Commands.Run("click " + Pvp + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50401");
            Commands.Run("call " + Pvp + " closeFormation");
            // The leader alone takes the room onto the map (the prefab's start button), which lists the Raiders' team by its guild id.
            Commands.Run("call " + Pvp + " ready");
            string map = Pvp + "UI_RaidContention/";
            int raiders;
            lock (w) raiders = w.Guilds.Find(g => g.Name == "Raiders").Id;
            Commands.Run("click " + map + "items/" + raiders);
            string detail = Commands.Run("show " + map + "popupInfo/detail");
            Assert.Contains("Title label=\"Raiders\"", detail);
            Assert.Contains("num label=\"2000\"", detail);
            Commands.Run("click " + map + "popupInfo/detail/btn_2");
            Assert.Contains("name_1 label=\"Ally\"", Show(map + "items/" + raiders + "/mark"));
            Commands.Run("click " + map + "popupInfo/detail/btn_1");
            Commands.Run("wait 60");
            string reward = Show("UI Root/BattleRewardPanel");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Assert.Contains("0 label=\"2000\"", reward);
            lock (w)
            {
                Assert.Empty(w.RaidRooms);
                Assert.Equal((gold + 2000, 2, 0), (me.Gold, me.RaidPvpLeft, me.RaidPvpAward));
                Assert.Equal(40, w.Guilds.Find(g => g.Id == me.GuildId).RaidPvpPoint);
            }
        });
    }

    /// <summary>With no raid PVP fights left the lobby shows none, and making a room is refused by the client's own check: only the tip shows.</summary>
    [Fact]
    public void PvpRoomIsRefusedWithoutFightsLeft()
    {
        GuildTests.Play("ally0001", (w, me) =>
        {
            OpenPvp(0);
            Commands.Run("call " + Pvp + " createRoom");
            Assert.Contains("今日挑战次数已用完", Commands.Run("show " + Guild));
            Assert.DoesNotContain("Right_b", Commands.Run("show " + Pvp));
            lock (w) Assert.Empty(w.RaidRooms);
        }, w => TestGame.Named(w, "Ally").RaidPvpLeft = 0);
    }

    /// <summary>An award left from a won fight is taken when the raid screen opens (raidboss_info says it is not done): the stage's gold and guild coins; a first entry shows the raid guide's steps.</summary>
    [Fact]
    public void LeftAwardIsTakenOnOpening()
    {
        int gold = 0;
        GuildTests.Play("ally0001", (w, me) =>
        {
            lock (w) gold = me.Gold;
            OpenBoss();
            lock (w) { Assert.Equal(0, me.RaidAward); Assert.Equal(20, me.Coin); Assert.Equal(gold + 300, me.Gold); }
            Assert.Equal(gold + 300, PlayerData.Instance.gold);
            Commands.Run("click " + Boss + "yindao_raid/btnRight");
            Assert.Contains("content label=\"在房间里选择难度", Commands.Run("show " + Boss + "yindao_raid"));
            lock (w) Assert.Equal(1, me.Guide("shoumo"));
        }, w => { var ally = w.Players.Find(p => p.Name == "Ally"); ally.RaidAward = 1; ally.Guides.RemoveAll(g => g.guidetype == "shoumo"); });
    }

    /// <summary>The lobby lists a guild member's open room; the player joins it from its row, sees both seats, and leaves it to the lobby again.</summary>
    [Fact]
    public void PlayerJoinsAListedRoomAndLeaves()
    {
        GuildTests.Play("ally0001", (w, me) =>
        {
            OpenBoss();
            string row = Boss + "Right_a/Scroll View/WrapContent/1";
            Assert.Contains("Label_1 label=\"Tester\"", Show(row));
            Commands.Run("click " + row);
            Commands.Run("call " + Boss + " joinRoom");
            string room = Show(Boss + "Right_b/Grid/Player2");
            Assert.Contains("name label=\"Ally\"", room);
            Assert.Contains("name label=\"Tester\"", Commands.Run("show " + Boss + "Right_b/Grid/Player1"));
            Assert.Equal(new[] { "Tester", "Ally" }, Seats(w));
            Commands.Run("call " + Boss + " leaveRoom");
            Assert.Contains("Right_a", Commands.Run("show " + Guild + "/GuildRaidBoss"));
            Assert.Equal(new[] { "Tester" }, Seats(w));
        }, w =>
        {
            var room = new GameServer.RaidRoom { Id = w.NextRaidRoom++, GuildId = 1, MapKey = "1_5", Difficulty = 1 };
            room.Seats.Add(new GameServer.RaidRoom.Seat { Id = w.Players.Find(p => p.Name == "Tester").Id, Name = "Tester" });
            w.RaidRooms.Add(room);
        });
    }

    /// <summary>A full room (four seats) is refused by the client's own check: only the tip shows, and the room is unchanged.</summary>
    [Fact]
    public void FullRoomIsNotJoined()
    {
        GuildTests.Play("ally0001", (w, me) =>
        {
            OpenBoss();
            string row = Boss + "Right_a/Scroll View/WrapContent/1";
            Assert.Contains("Label_2 label=\"人数  4/4\"", Show(row));
            Commands.Run("click " + row);
            Commands.Run("call " + Boss + " joinRoom");
            Assert.Contains("房间已满", Commands.Run("show " + Guild));
            Assert.Contains("Right_a", Commands.Run("show " + Guild + "/GuildRaidBoss"));
            lock (w) Assert.Equal(4, w.RaidRooms.Single().Seats.Count);
        }, w =>
        {
            var room = new GameServer.RaidRoom { Id = w.NextRaidRoom++, GuildId = 1, MapKey = "1_5", Difficulty = 1 };
            for (int i = 0; i < 4; i++) room.Seats.Add(new GameServer.RaidRoom.Seat { Id = 9000 + i, Name = "M" + i });
            w.RaidRooms.Add(room);
        });
    }
}
