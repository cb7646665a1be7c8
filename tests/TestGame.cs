using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Starts the game against a fresh server stand-in for a test, and the paths and lookups many tests share.</summary>
internal static class TestGame
{
    internal const string Login = "GameInit/LoginController330/";
    internal const string Windows = Login + "WindowPanel/";
    internal const string Base = "UI Root/Camera/CityMainUIBase/";
    internal const string Main = Base + "MainUIPanel";

    /// <summary>
    /// Starts a fresh stand-in, runs before on its world, starts the game and reaches the main city as account, then runs the job
    /// with the account's player. The account is one of the world's (password pass1234), or with newAccount a new one it
    /// registers (password secret99), whose player starts past the tutorial (unless before sets the world's first guide step), and
    /// reaches scene. seed runs on a world account's player before the game starts.
    /// </summary>
    internal static void Play(string account, Action<GameServer.World, GameServer.Player> job, Action<GameServer.World> before = null,
        bool newAccount = false, Action<GameServer.Player> seed = null, string scene = "Main")
    {
        var server = GameServer.GameServerHost.Start(0);
        try
        {
            lock (server.World)
            {
                if (newAccount) server.World.NewPlayerGuide = 500;
                before?.Invoke(server.World);
                seed?.Invoke(PlayerOf(server.World, account));
            }
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            Commands.Run("call " + Login + " WarningFinished");
            Commands.Run("click " + Windows + "window_2/Label_3");
            Commands.Run("click " + Windows + "window_2/btn");
            if (newAccount)
            {
                Commands.Run("click " + Windows + "window_3/btn_2");
                Commands.Run("type " + Windows + "window_4/Label_2 " + account);
                Commands.Run("type " + Windows + "window_4/Label_3 secret99");
                Commands.Run("type " + Windows + "window_4/Label_4 secret99");
                Commands.Run("click " + Windows + "window_4/btn_1");
            }
            else
            {
                Commands.Run("type " + Windows + "window_3/Label_2 " + account);
                Commands.Run("type " + Windows + "window_3/Label_3 pass1234");
                Commands.Run("click " + Windows + "window_3/btn_1");
            }
            Commands.Run("click " + Windows + "window_0/area");
            Commands.Run("click " + Windows + "window_1/black");
            Commands.Run("click " + Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");
            Assert.Equal(scene, EngineHost.ActiveScene);
            GameServer.Player me;
            lock (server.World) me = PlayerOf(server.World, account);
            job(server.World, me);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }

    /// <summary>The player of the world's account with this name.</summary>
    internal static GameServer.Player PlayerOf(GameServer.World w, string account)
    {
        lock (w)
        {
            string uid = w.FindAccount(account).Uid;
            return w.Players.Find(p => p.Uid == uid);
        }
    }

    /// <summary>The world's player with this name.</summary>
    internal static GameServer.Player Named(GameServer.World w, string name) { lock (w) return w.Players.Find(p => p.Name == name); }

    /// <summary>The player's diamonds, given and paid for.</summary>
    internal static int Jewels(GameServer.World w, GameServer.Player p) { lock (w) return p.SysJewel + p.UserJewel; }

    /// <summary>Clicks OK on the newest dialog open under screen (a dialog is named after its text).</summary>
    internal static void Confirm(string screen)
    {
        var dialog = EngineHost.FindPath(screen).transform.Cast<Transform>()
            .Last(t => t.gameObject.activeSelf && t.Cast<Transform>().Any(c => c.name == "Label_info"));
        Commands.Run("click " + screen.TrimEnd('/') + "/" + dialog.name + "/btns/btn_ok");
    }
}
