using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class InventoryTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Main = "UI Root/Camera/CityMainUIBase/MainUIPanel";

    readonly ITestOutputHelper output;
    public InventoryTests(ITestOutputHelper output) { this.output = output; }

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
            Commands.Run("click " + Login + "listPanel/scroll/WrapContent/0/0");
            Commands.Run("click " + Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");
            Assert.Equal("Main", EngineHost.ActiveScene);
            GameServer.Player me;
            lock (server.World) me = server.World.Players.First();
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
        var log = new System.IO.StreamWriter("/tmp/j9/console.log") { AutoFlush = true };
        Console.SetOut(log);
        Play((w, me) =>
        {
            foreach (var line in System.IO.File.ReadAllLines("/tmp/j9/scratch.txt"))
            {
                if (line.StartsWith("#")) continue;
                if (line.StartsWith("!")) { var t = EngineHost.FindPath(line.Substring(1)).transform; for (int i = 0; i < t.childCount; i++) output.WriteLine(t.GetChild(i).name + " " + t.GetChild(i).gameObject.activeSelf + " " + string.Join(",", t.GetChild(i).GetComponents<Component>().Select(c => c.GetType().Name))); output.WriteLine(string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name + ":" + ((c as Behaviour)?.enabled)))); continue; }
                output.WriteLine("> " + line);
                output.WriteLine(Commands.Run(line));
            }
        });
    }
}
