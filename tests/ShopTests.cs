using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class ShopTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Base = "UI Root/Camera/CityMainUIBase/";
    const string Main = Base + "MainUIPanel";

    readonly ITestOutputHelper output;
    public ShopTests(ITestOutputHelper output) { this.output = output; }

    static void Play(Action<GameServer.World, GameServer.Player> job)
    {
        var server = GameServer.GameServerHost.Start(0);
        try
        {
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            Commands.Run("call " + Login + " WarningFinished");
            Commands.Run("click " + Windows + "window_2/Label_3");
            Commands.Run("click " + Windows + "window_2/btn");
            Commands.Run("type " + Windows + "window_3/Label_2 tester01");
            Commands.Run("type " + Windows + "window_3/Label_3 pass1234");
            Commands.Run("click " + Windows + "window_3/btn_1");
            Commands.Run("click " + Login + "basePanel/area");
            Commands.Run("click " + Login + "listPanel/black");
            Commands.Run("click " + Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");
            Assert.Equal("Main", EngineHost.ActiveScene);
            GameServer.Player me;
            lock (server.World) me = server.World.Players.Find(p => p.Name == "Tester");
            job(server.World, me);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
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
        Play((w, me) =>
        {
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job10/scratch.txt"))
            {
                if (line.StartsWith("#")) continue;
                output.WriteLine("> " + line);
                if (line.StartsWith("asset ")) { output.WriteLine(Tree(((GameObject)Resources.Load(line.Substring(6))).transform, 0)); continue; }
                if (line.StartsWith("comps ")) { var g = EngineHost.FindPath(line.Substring(6)); output.WriteLine(string.Join(",", g.GetComponents<Component>().Select(c => c.GetType().FullName + ":" + c.GetType().Assembly.GetName().Name))); continue; }
                if (line.StartsWith("tree ")) { output.WriteLine(Tree(EngineHost.FindPath(line.Substring(5)).transform, 0)); continue; }
                output.WriteLine(Commands.Run(line));
            }
        });
    }
}
