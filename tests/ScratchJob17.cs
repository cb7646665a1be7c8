using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ScratchJob17
{
    [Fact]
    public void Run()
    {
        if (Environment.GetEnvironmentVariable("SCRATCH17") == null) return;
        var server = GameServerHost.Start(0);
        var log = new System.IO.StreamWriter("/tmp/job17/test.txt") { AutoFlush = true };
        Console.SetOut(log);
        try
        {
            var me = server.World.Players.First();
            me.Level = 30;
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            const string L = "GameInit/LoginController330/", W = L + "WindowPanel/";
            foreach (var line in new[] { "call " + L + " WarningFinished", "click " + W + "window_2/Label_3", "click " + W + "window_2/btn",
                "type " + W + "window_3/Label_2 tester01", "type " + W + "window_3/Label_3 pass1234", "click " + W + "window_3/btn_1",
                "click " + L + "basePanel/area", "click " + L + "listPanel/scroll/WrapContent/0/0", "click " + W + "window_0/bottom/startBtn", "wait 5" })
                Commands.Run(line);
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job17/scratch.txt"))
            {
                Console.WriteLine("> " + line);
                if (line.StartsWith("?")) { void P(Transform t, string ind) { Console.WriteLine(ind + t.name + " " + t.gameObject.activeSelf); foreach (Transform c in t) P(c, ind + "  "); } P(EngineHost.FindPath(line.Substring(1)).transform, ""); continue; }
                Commands.Run(line);
            }
        }
        finally { server.Stop(); EngineHost.Reset(); }
    }
}
