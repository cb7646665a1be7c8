using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class GuildTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Base = "UI Root/Camera/CityMainUIBase/";
    const string Main = Base + "MainUIPanel";
    const string Guild = Base + "UI_Guild";
    const string Panel = Guild + "/GuildPanel/";
    const string List = Guild + "/ApplicationPanel/";
    const string Chat = "UI Root/Camera/MainLeftChat";

    /// <summary>Logs in with a seeded account (password pass1234) against a fresh stand-in, opens the guild screen from the main city, then runs the job.</summary>
    static void Play(string account, Action<GameServer.World, GameServer.Player> job, Action<GameServer.World> before = null, bool open = true)
    {
        var server = GameServer.GameServerHost.Start(0);
        try
        {
            if (before != null) lock (server.World) before(server.World);
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            Commands.Run("call " + Login + " WarningFinished");
            Commands.Run("click " + Windows + "window_2/Label_3");
            Commands.Run("click " + Windows + "window_2/btn");
            Commands.Run("type " + Windows + "window_3/Label_2 " + account);
            Commands.Run("type " + Windows + "window_3/Label_3 pass1234");
            Commands.Run("click " + Windows + "window_3/btn_1");
            Commands.Run("click " + Login + "basePanel/area");
            Commands.Run("click " + Login + "listPanel/black");
            Commands.Run("click " + Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");
            Assert.Equal("Main", EngineHost.ActiveScene);
            GameServer.Player me;
            lock (server.World) me = server.World.Players.Find(p => p.Uid == server.World.FindAccount(account).Uid);
            if (open)
            {
                Commands.Run("call " + Main + " OnGuild");
                Commands.Run("wait 2");
            }
            job(server.World, me);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }

    static GameServer.Player Named(GameServer.World w, string name) { lock (w) return w.Players.Find(p => p.Name == name); }

    /// <summary>Clicks OK on the newest dialog open on the guild screen (a dialog is named after its text).</summary>
    static void Confirm()
    {
        var dialog = EngineHost.FindPath(Guild).transform.Cast<Transform>().Last(t => t.gameObject.activeSelf && t.Find("btns/btn_ok") != null);
        Commands.Run("click " + Guild + "/" + dialog.name + "/btns/btn_ok");
        Commands.Run("wait 3");
    }

    /// <summary>The row of a list under path whose text holds label.</summary>
    static string Row(string path, string label) =>
        path + EngineHost.FindPath(path).transform.Cast<Transform>().First(t => t.gameObject.activeSelf && Commands.Run("show " + path + t.name).Contains(label)).name;

    [Fact]
    public void Explore()
    {
        Play("rival001", (w, me) =>
        {
            Console.WriteLine(Commands.Run("show " + Guild));
            Commands.Run("click " + List + "Bottom/btn_2");
            Commands.Run("type " + List + "PopopPanel_1/name Falcons");
            Commands.Run("click " + List + "PopopPanel_1/btn_1");
            Console.WriteLine(Commands.Run("show " + Guild));
            Confirm();
            Console.WriteLine(Commands.Run("show " + Guild));
        });
    }
}
