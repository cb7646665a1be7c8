using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class HeroesTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Main = "UI Root/Camera/CityMainUIBase/MainUIPanel";

    readonly ITestOutputHelper output;
    public HeroesTests(ITestOutputHelper output) { this.output = output; }

    static void Play(Action<GameServer.World, GameServer.Player> job)
    {
        var server = GameServer.GameServerHost.Start(0);
        try
        {
            lock (server.World)
            {
                server.World.NewPlayerGuide = 500;
                server.World.NewPlayer = p => { p.Level = 12; p.Gold = 60000; GameServer.Commands.Heroes.GiveKit(p); };
            }
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            Commands.Run("call " + Login + " WarningFinished");
            Commands.Run("click " + Windows + "window_2/Label_3");
            Commands.Run("click " + Windows + "window_2/btn");
            Commands.Run("click " + Windows + "window_3/btn_2");
            Commands.Run("type " + Windows + "window_4/Label_2 heroes01");
            Commands.Run("type " + Windows + "window_4/Label_3 secret99");
            Commands.Run("type " + Windows + "window_4/Label_4 secret99");
            Commands.Run("click " + Windows + "window_4/btn_1");
            Commands.Run("click " + Login + "basePanel/area");
            Commands.Run("click " + Login + "listPanel/black");
            Commands.Run("click " + Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");
            Assert.Equal("Main", EngineHost.ActiveScene);
            GameServer.Player me;
            lock (server.World) me = server.World.Players.Last();
            job(server.World, me);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }

    static void Tree(Transform t, int d)
    {
        Console.WriteLine(new string(' ', 2 * d) + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name)) + "]");
        for (int i = 0; i < t.childCount; i++) Tree(t.GetChild(i), d + 1);
    }

    [Fact]
    public void Scratch()
    {
        var log = new System.IO.StreamWriter("/tmp/job8/log.txt") { AutoFlush = true };
        Console.SetOut(log);
        Play((w, me) =>
        {
            var pf = Resources.Load<GameObject>("UI/CardPackageList");
            Tree(pf.transform, 0); var cl = NGUITools.AddChild(EngineHost.FindPath("UI Root"), pf); Tree(cl.transform, 0);
            Console.WriteLine("DBG2 " + (Data.Material.create(1101) == null) + " " + string.Join(",", me.Heroes[0].ranks.Select(r => r.item_key)) + " " + string.Join(",", PlayerData.Instance.originCards[0].hero.ranks.Select(r => r.item_key)));
            Console.WriteLine("DBG " + pf.transform.childCount + " " + (pf.transform.childCount > 0 ? pf.transform.GetChild(0).name : "") + " " + pf.GetComponentsInChildren<MyWrapContent>(true).Length);
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job8/scratch.txt"))
            {
                if (line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (line.StartsWith("tree ")) { Tree(EngineHost.FindPath(line.Substring(5)).transform, 0); continue; }
                Commands.Run(line);
            }
        });
    }
}
