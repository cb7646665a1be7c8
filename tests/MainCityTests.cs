using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class MainCityTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Base = "UI Root/Camera/CityMainUIBase/";
    const string Main = Base + "MainUIPanel";

    readonly ITestOutputHelper output;
    public MainCityTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>From the start to the main city as a new player past the tutorial, then the job.</summary>
    static void Play(Action<GameServer.World, GameServer.Player> job)
    {
        var server = GameServer.GameServerHost.Start(0);
        try
        {
            lock (server.World) server.World.NewPlayerGuide = 500;
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            Commands.Run("call " + Login + " WarningFinished");
            Commands.Run("click " + Windows + "window_2/Label_3");
            Commands.Run("click " + Windows + "window_2/btn");
            Commands.Run("click " + Windows + "window_3/btn_2");
            Commands.Run("type " + Windows + "window_4/Label_2 citizen01");
            Commands.Run("type " + Windows + "window_4/Label_3 secret99");
            Commands.Run("type " + Windows + "window_4/Label_4 secret99");
            Commands.Run("click " + Windows + "window_4/btn_1");
            Commands.Run("click " + Login + "basePanel/area");
            Commands.Run("click " + Login + "listPanel/black");
            Commands.Run("click " + Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");
            Assert.Equal("Main", EngineHost.ActiveScene);
            GameServer.Player me;
            lock (server.World) me = server.World.Players.Find(p => p.Uid == server.World.FindAccount("citizen01").Uid);
            job(server.World, me);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }

    /// <summary>Clicks OK on the confirmation dialog open under the panel at path (a dialog is named after its text).</summary>
    static string Confirm(string path)
    {
        foreach (Transform child in EngineHost.FindPath(path).transform)
            if (child.gameObject.activeSelf && child.Cast<Transform>().Any(t => t.name == "Label_info"))
                return Commands.Run("click " + path + "/" + child.name + "/btns/btn_ok");
        return "no dialog under " + path;
    }

    [Fact]
    public void Scratch()
    {
        var log = new System.IO.StreamWriter("/tmp/job7-log.txt") { AutoFlush = true };
        Console.SetOut(log);
        Play((w, me) =>
        {
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job7-scratch.txt"))
            {
                if (line.StartsWith("#")) continue;
                if (line.StartsWith("!ok ")) { output.WriteLine(Confirm(line.Substring(4))); continue; }
                if (line.StartsWith("!mail")) { lock (w) { w.SendMail(me, null, "Hi", "Hello"); w.Marquee = "2|0|Second notice"; me.Ap = 30; } continue; }
                if (line.StartsWith("!state")) { output.WriteLine(EngineHost.ActiveScene + " " + PlayerData.Instance.name + " " + HelixSingleton<SceneMgr>.Instance.current); continue; }
                if (line.StartsWith("!jewel ")) { lock (w) me.SysJewel = int.Parse(line.Substring(7)); continue; }
                if (line.StartsWith("!world")) { lock (w) output.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new { me.Name, me.Icon, me.SysJewel, me.Gold, me.Ap, me.BuyApTms, me.BuyGoldTms })); continue; }
                output.WriteLine("> " + line);
                output.WriteLine(Commands.Run(line));
            }
        });
    }
}
