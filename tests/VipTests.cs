using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class VipTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Base = "UI Root/Camera/CityMainUIBase/";
    const string Main = Base + "MainUIPanel";
    const string Vip = Base + "UI_VIP/";
    const string Rows = Vip + "library/Items/Scroll View/WrapContent/";

    readonly ITestOutputHelper output;
    public VipTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>Runs the job against a fresh stand-in: a new account past the tutorial, in the main city.</summary>
    static void Play(Action<GameServer.World> job)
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
            Commands.Run("type " + Windows + "window_4/Label_2 vipfan01");
            Commands.Run("type " + Windows + "window_4/Label_3 secret99");
            Commands.Run("type " + Windows + "window_4/Label_4 secret99");
            Commands.Run("click " + Windows + "window_4/btn_1");
            Commands.Run("click " + Login + "basePanel/area");
            Commands.Run("click " + Login + "listPanel/black");
            Commands.Run("click " + Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");
            Assert.Equal("Main", EngineHost.ActiveScene);
            job(server.World);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }

    static GameServer.Player Me(GameServer.World w)
    {
        lock (w) return w.Players.Find(p => p.Uid == w.FindAccount("vipfan01").Uid);
    }

    static string Tree(Transform t, int d)
    {
        var sb = new System.Text.StringBuilder();
        sb.Append(' ', d * 2).Append(t.name).Append(t.gameObject.activeSelf ? "" : " (off)");
        foreach (var c in t.gameObject.GetComponents<Component>()) sb.Append(" [").Append(c.GetType().Name).Append(']');
        foreach (var l in t.gameObject.GetComponents<UILabel>()) sb.Append(" label=\"").Append(l.text).Append('"');
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++) sb.Append(Tree(t.GetChild(i), d + 1));
        return sb.ToString();
    }

    [Fact]
    public void Scratch()
    {
        var sw = new System.IO.StringWriter();
        var old = Console.Out;
        Console.SetOut(sw);
        try
        {
            Play(w =>
            {
                foreach (var line in System.IO.File.ReadAllLines("/tmp/job11/scratch.txt"))
                {
                    if (line.StartsWith("#")) continue;
                    sw.WriteLine("> " + line);
                    if (line.StartsWith("tree ")) { sw.WriteLine(Tree(EngineHost.FindPath(line.Substring(5)).transform, 0)); continue; }
                    if (line.StartsWith("paid")) { lock (w) sw.WriteLine("paid " + w.MarkPaid(w.Orders.Last().OrderId)); continue; }
                    if (line.StartsWith("me")) { lock (w) { var p = Me(w); sw.WriteLine($"me vip={p.Vip} exp={p.VipExp} jewel={p.SysJewel}+{p.UserJewel} gold={p.Gold} card={p.MonthCardId} orders={w.Orders.Count}"); } continue; }
                    if (line.StartsWith("give ")) { lock (w) { Me(w).SysJewel += int.Parse(line.Substring(5)); } continue; }
                    Commands.Run(line);
                }
            });
        }
        finally { Console.SetOut(old); output.WriteLine(sw.ToString()); }
    }
}
