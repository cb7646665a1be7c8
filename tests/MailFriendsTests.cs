using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class MailFriendsTests
{
    const string Login = "GameInit/LoginController330/";
    const string Windows = Login + "WindowPanel/";
    const string Base = "UI Root/Camera/CityMainUIBase/";
    const string Main = Base + "MainUIPanel";

    readonly ITestOutputHelper output;
    public MailFriendsTests(ITestOutputHelper output) { this.output = output; }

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
            Commands.Run("type " + Windows + "window_4/Label_2 mailfan01");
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

    [Fact]
    public void Scratch()
    {
        var sw = new System.IO.StringWriter();
        var old = Console.Out;
        Console.SetOut(sw);
        try
        {
            Play((w, me) =>
            {
                lock (w)
                {
                    var ally = w.Players.Find(p => p.Name == "Ally");
                    me.Level = 12; me.Friends.Add(ally.Id); ally.Friends.Add(me.Id);
                    w.SendMail(me, ally, "Hello", "A gift for the road.", new GameServer.MailMoney { gold = 1000 });
                }
                Commands.Run("call " + Main + " OnMail");
                Commands.Run("show " + Base + "UI_MailBox");
                Commands.Run("click " + Base + "UI_MailBox/Mail_a/Scroll View/WrapContent/item0");
                Commands.Run("show " + Base + "UI_MailBox");
                Commands.Run("call " + Base + "UI_MailBox ReceiveItems");
                Commands.Run("show " + Base + "UI_MailBox");
                Commands.Run("show " + Main + "/TopRight/ResourcesBar");
                Commands.Run("call " + Base + "UI_MailBox OnBack");
                Commands.Run("call " + Main + " OnFriend");
                Commands.Run("show " + Base);
            });
        }
        finally { Console.SetOut(old); output.WriteLine(sw.ToString()); }
    }
}
