using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class TowerGemTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Base = "UI Root/Camera/CityMainUIBase/";
    const string Gem = Base + "UI_Jiejing/";
    const string Explore = Gem + "Explore/";

    /// <summary>Logs tester01 in (raised to the level the screens open at), reaches the main city, then plays the job.</summary>
    static void Play(Action<World, Player> job, Action<Player> before = null)
    {
        var server = GameServerHost.Start(0);
        try
        {
            var me = server.World.Players.First();
            lock (server.World) { me.Level = 30; me.Items.Add(new ItemOne { item_key = "700101", item_type = 6, item_num = 3 }); before?.Invoke(me); }
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            foreach (var line in new[] { "call " + Login + " WarningFinished", "click " + Windows + "window_2/Label_3", "click " + Windows + "window_2/btn",
                "type " + Windows + "window_3/Label_2 tester01", "type " + Windows + "window_3/Label_3 pass1234", "click " + Windows + "window_3/btn_1",
                "click " + Login + "basePanel/area", "click " + Login + "listPanel/scroll/WrapContent/0/0", "click " + Windows + "window_0/bottom/startBtn", "wait 5" })
                Commands.Run(line);
            Assert.Equal("Main", EngineHost.ActiveScene);
            job(server.World, me);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }

    static string Run(params string[] lines) => string.Concat(lines.Select(Commands.Run));

    static void OpenExplore() => Run("call " + Base + "MainUIPanel OnGem", "click " + Gem + "All/button_1");

    /// <summary>A team unlocked for gold, sent with a hero to the first stage, hurried with diamonds, and back with its gem.</summary>
    [Fact]
    public void ExpeditionUnlocksTeamRunsTaskAndAwards()
    {
        Play((w, me) =>
        {
            OpenExplore();
            Assert.Contains("slot_add", Run("show " + Explore + "Main/slots/2"));
            Assert.Contains("price_g label=\"1000\"", Run("click " + Explore + "Main/slots/2/slot_add", "show " + Explore + "Popup_lanwei"));
            Assert.Contains("btn_1", Run("click " + Explore + "Popup_lanwei/btn_g", "show " + Explore + "Main/slots/2"));
            lock (w) { Assert.Equal(59000, me.Gold); Assert.Equal(1, me.Gem.Teams[1].status); }

            Run("click " + Explore + "Main/slots/1/btn_1");
            Assert.Contains("title label=\"矿洞入口\"", Run("show " + Explore + "Task/Scroll View/Scroll View/wrap/5"));
            Run("click " + Explore + "Task/Scroll View/Scroll View/wrap/5", "click " + Explore + "Character/ready/btn_1",
                "click " + Explore + "Card/Scroll View/wrap/0", "click " + Explore + "Card/btn");
            Assert.Contains("battle_2 label=\"1000\"", Run("show " + Explore + "Character/ready"));
            Assert.Contains("time label=\"0:10:00\"", Run("click " + Explore + "Character/ready/btn_2", "show " + Explore + "Main/slots/1/btn_2"));
            lock (w) Assert.Equal("1_1", me.Gem.Tasks.Single().Stage);

            Run("click " + Explore + "Main/slots/1/btn_2/btn_quick", "click " + Gem + "花费5钻石立即完成探索/btns/btn_ok");
            Assert.Contains("btn_3", Run("show " + Explore + "Main/slots/1"));
            Assert.Contains("icon texture=700101", Run("click " + Explore + "Main/slots/1/btn_3", "show " + Explore + "Resoult/team/hero1"));
            lock (w)
            {
                Assert.Equal(295, me.SysJewel);
                Assert.Equal(5, me.Items.Where(i => i.item_key == "700101").Sum(i => i.item_num));
                Assert.Equal(1, me.Gem.Stages.Single().pass_tms);
                Assert.Empty(me.Gem.Tasks);
                Assert.Single(me.Gem.Resting);
            }
        });
    }

    /// <summary>Three gems fused into the next level for gold, then one set into a hero's first slot.</summary>
    [Fact]
    public void GemsFuseAndGoIntoAHeroSlot()
    {
        Play((w, me) =>
        {
            Run("call " + Base + "MainUIPanel OnGem", "click " + Gem + "All/button_2", "click " + Gem + "Fusion/left_1/tab/1");
            Assert.Contains("price label=\"100\"", Run("show " + Gem + "Fusion/right_1"));
            Assert.Contains("texture=700102", Run("click " + Gem + "Fusion/right_1/btn_1", "show " + Gem + "Fusion/left_1/Scroll View"));
            lock (w)
            {
                Assert.Equal(59900, me.Gold);
                Assert.Equal(1, me.Items.Where(i => i.item_key == "700101").Sum(i => i.item_num));
                Assert.Equal(1, me.Items.Where(i => i.item_key == "700102").Sum(i => i.item_num));
            }

            Run("click " + Gem + "Fusion/TopLeft/btnBack", "click " + Gem + "All/button_3", "click " + Gem + "Fusion/left_2/tab/1",
                "click " + Gem + "Fusion/right_2/btn_1", "click " + Gem + "Fusion/middle/item_1/btn_1");
            Assert.Contains("titleName label=\"见习剑士\"", Run("show " + Gem + "Fusion/right_4"));
            Assert.Contains("name label=\"红晶石", Run("click " + Gem + "Fusion/right_4/btn_1", "show " + Gem + "Fusion/right_4/bar_1"));
            lock (w)
            {
                Assert.Contains(me.Heroes.Find(h => h.card_key == "50401").gems, g => g.set_type == 1);
                Assert.Equal(1, me.Items.Where(i => i.item_type == 6).Sum(i => i.item_num));
            }
        });
    }

    /// <summary>Too little gold for a team: the server refuses, takes nothing and the team stays locked.</summary>
    [Fact]
    public void TeamUnlockWithoutGoldIsRefused()
    {
        Play((w, me) =>
        {
            OpenExplore();
            Run("click " + Explore + "Main/slots/2/slot_add", "click " + Explore + "Popup_lanwei/btn_g");
            Assert.Contains("slot_add", Run("show " + Explore + "Main/slots/2"));
            lock (w) { Assert.Equal(500, me.Gold); Assert.Equal(0, me.Gem.Teams[1].status); }
        }, me => me.Gold = 500);
    }
    [Fact]
    public void Scratch()
    {
        if (Environment.GetEnvironmentVariable("SCRATCH17") == null) return;
        var log = new System.IO.StreamWriter("/tmp/job17/test.txt") { AutoFlush = true };
        Console.SetOut(log);
        Play((w, me) =>
        {
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job17/scratch.txt"))
            {
                if (line.StartsWith("#")) continue;
                if (line == "!hour") { lock (w) me.Tower.GainFrom -= 3600; continue; }
                if (line.StartsWith("!")) { lock (w) Console.WriteLine("WORLD " + Newtonsoft.Json.JsonConvert.SerializeObject(new { me.Gold, me.SysJewel, me.Tower, items = me.Items.Where(i => i.item_type == 1) })); continue; }
                Console.WriteLine("> " + line);
                Commands.Run(line);
            }
        });
    }
}
