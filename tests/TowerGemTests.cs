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

    [Fact]
    public void Scratch()
    {
        var log = new System.IO.StreamWriter("/tmp/job17/test.txt") { AutoFlush = true };
        Console.SetOut(log);
        Play((w, me) =>
        {
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job17/scratch.txt"))
            {
                if (line.StartsWith("#")) continue;
                if (line.StartsWith("!")) { lock (w) Console.WriteLine("WORLD " + Newtonsoft.Json.JsonConvert.SerializeObject(new { me.Gold, me.SysJewel, me.Gem, items = me.Items.Where(i => i.item_type == 6) })); continue; }
                if (line.StartsWith("?")) { void P(Transform t, string ind) { Console.WriteLine(ind + t.name + " " + t.gameObject.activeSelf); foreach (Transform c in t) P(c, ind + "  "); } P(line.StartsWith("?UI Root") ? EngineHost.FindPath(line.Substring(1)).transform : ((GameObject)Resources.Load(line.Substring(1))).transform, ""); continue; }
                Console.WriteLine("> " + line);
                Commands.Run(line);
            }
        });
    }
}
