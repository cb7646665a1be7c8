using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class RaidTests
{
    const string Guild = "UI Root/Camera/CityMainUIBase/UI_Guild";
    const string Boss = Guild + "/GuildRaidBoss/";

    /// <summary>Runs frames until the text shows under path (socket replies arrive on their own thread), at most about ten seconds.</summary>
    static string Until(string path, string text, int tries = 100)
    {
        string shown = Commands.Run("show " + path);
        for (int i = 0; i < tries && !shown.Contains(text); i++)
        {
            Thread.Sleep(100);
            Commands.Run("wait 0.2");
            shown = Commands.Run("show " + path);
        }
        return shown;
    }

    /// <summary>Opens the raid boss screen from the guild screen once its socket is signed in, and waits for the lobby.</summary>
    static void OpenBoss()
    {
        // The screen opens once the guild screen's raid socket is signed in; before that it only tips.
        for (int i = 0; i < 50 && !EngineHost.FindPath(Guild + "/GuildRaidBoss").activeSelf; i++)
        {
            Commands.Run("call " + Guild + " OnGuildRaidBoss");
            Thread.Sleep(100);
            Commands.Run("wait 0.2");
        }
        Assert.Contains("Title label=\"魔龙巢穴\"", Until(Boss + "Left", "魔龙巢穴"));
    }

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
            Assert.Contains("State sprite=bag_leader", Until(Boss + "Right_b", "Ally"));
            Commands.Run("call " + Boss + " OnChangeTeam");
            Commands.Run("click " + Boss + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50401");
            Commands.Run("call " + Boss + " closeFormation");
            Assert.Contains("Character texture=50401_a", Until(Boss + "Right_b/Grid/Player1", "50401_a"));
            Commands.Run("call " + Boss + " askForSupport");
            Assert.Contains("State sprite=bag_bot", Until(Boss + "Right_b/Grid/Player2", "bag_bot"));
            lock (w) Assert.Equal(2, w.RaidRooms.Single().Seats.Count);
            Commands.Run("call " + Boss + " ready");
            string reward = Until("UI Root/BattleRewardPanel", "grid_res", 600);
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Assert.Contains("0 label=\"300\"", reward);
            lock (w)
            {
                Assert.Empty(w.RaidRooms);
                Assert.Equal(1, me.RaidPass);
                Assert.Equal(0, me.RaidAward);
                Assert.Equal(20, me.Coin);
            }
        });
    }

    /// <summary>An award left from a won fight is taken when the raid screen opens (raidboss_info says it is not done), once.</summary>
    [Fact]
    public void LeftAwardIsTakenOnOpening()
    {
        GuildTests.Play("ally0001", (w, me) =>
        {
            OpenBoss();
            lock (w) { Assert.Equal(0, me.RaidAward); Assert.Equal(20, me.Coin); }
            Commands.Run("call " + Guild + "/GuildRaidBoss/TopLeft/btnBack OnClick");
            OpenBoss();
            lock (w) Assert.Equal(20, me.Coin);
        }, w => w.Players.Find(p => p.Name == "Ally").RaidAward = 1);
    }

    /// <summary>The lobby lists the guild's open room; leaving the room the player made closes it and shows the lobby again.</summary>
    [Fact]
    public void RoomIsListedAndClosedOnLeaving()
    {
        GuildTests.Play("ally0001", (w, me) =>
        {
            OpenBoss();
            Commands.Run("call " + Boss + " reloadCreateRoomPanel");
            Commands.Run("click " + Boss + "PopupPanel/Panel/Create");
            Until(Boss + "Right_b", "Ally");
            Commands.Run("call " + Boss + " leaveRoom");
            Assert.Contains("Right_a", Until(Guild + "/GuildRaidBoss", "Right_a"));
            lock (w) Assert.Empty(w.RaidRooms);
        });
    }

    [Fact]
    public void Scratch()
    {
        if (Environment.GetEnvironmentVariable("SCRATCH14") == null) return;
        var log = new System.IO.StreamWriter("/tmp/job14/test.txt") { AutoFlush = true };
        Console.SetOut(log);
        GuildTests.Play("ally0001", (w, me) =>
        {
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job14/scratch.txt"))
            {
                Console.WriteLine("> " + line);
                if (line.StartsWith("mv ")) { var sv = EngineHost.FindPath(line.Substring(3)); Console.WriteLine(sv.GetComponent<UIScrollView>().movement + " " + string.Join(",", sv.transform.Find("WrapContent").Cast<Transform>().Select(t => t.name + "@" + t.localPosition))); continue; }
                if (line.StartsWith("until ")) { Console.WriteLine(Until(line.Split('|')[0].Substring(6), line.Split('|')[1], 600)); continue; }
                Console.WriteLine(Commands.Run(line));
            }
        });
    }
}
