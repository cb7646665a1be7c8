using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class StageTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Map = "UI Root/Camera/CityMainUIBase/UI_Map/";
    const string Stage = Map + "UI_MapStage/yellow_window/";
    const string Box = Map + "Panel/BottomLeft/bottomleft/";

    /// <summary>A level 12 player (seeded as the test asks, fights from a fixed seed) logs in, reaches the main city and opens the chapter map.</summary>
    static void Play(Action<Player> seed, Action<World, Player> job)
    {
        var server = GameServerHost.Start(0);
        try
        {
            lock (server.World)
            {
                server.World.NewPlayerGuide = 500;
                server.World.NewPlayer = p => { p.Level = 12; p.Ap = p.MaxAp; p.Stage.Dice = new System.Random(7); seed?.Invoke(p); };
            }
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            Commands.Run("call " + Login + " WarningFinished");
            Commands.Run("click " + Windows + "window_2/Label_3");
            Commands.Run("click " + Windows + "window_2/btn");
            Commands.Run("click " + Windows + "window_3/btn_2");
            Commands.Run("type " + Windows + "window_4/Label_2 stage001");
            Commands.Run("type " + Windows + "window_4/Label_3 secret99");
            Commands.Run("type " + Windows + "window_4/Label_4 secret99");
            Commands.Run("click " + Windows + "window_4/btn_1");
            Commands.Run("click " + Login + "basePanel/area");
            Commands.Run("click " + Login + "listPanel/black");
            Commands.Run("click " + Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");
            Assert.Equal("Main", EngineHost.ActiveScene);
            Commands.Run("call UI Root/Camera/CityMainUIBase/MainUIPanel gotoQuest");
            Commands.Run("wait 2");
            Player me;
            lock (server.World) me = server.World.Players.Last();
            job(server.World, me);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }

    static void Stars(Player p, string stage, int star) => p.Stage.Records[stage] = new StageState.Record { Star = star };

    [Fact]
    public void Scratch()
    {
        var log = new System.IO.StreamWriter("/tmp/job15/test.txt") { AutoFlush = true };
        Console.SetOut(log);
        Play(p => { Stars(p, "1_1_1", 2); Stars(p, "1_1_2", 3); p.Vip = 1; p.SysJewel = 120; p.Heroes.ForEach(h => h.lv = 12); p.Stage.Records["1_1_2"].Used = 3; }, (w, me) =>
        {
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job15/scratch.txt"))
            {
                if (line.StartsWith("#")) continue;
                if (line == "!rival") { lock (w) { var r = w.Players.Find(o => o.Name == "Rival"); r.Stage.Records["1_1_1"] = new StageState.Record { Star = 3, BestTime = 41 }; } continue; }
                Console.WriteLine("> " + line);
                Commands.Run(line);
            }
        });
    }
}
