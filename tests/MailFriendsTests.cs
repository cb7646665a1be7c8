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
                lock (w) { me.Applies[w.Players.Find(p => p.Name == "Rival").Id] = 1; me.Applies[w.Players.Find(p => p.Name == "Tester").Id] = 1; }
                Commands.Run("call " + Main + " OnFriend");
                string F = Base + "UI_Friend/";
                Commands.Run("show " + F + "friend");
                Commands.Run("click " + F + "friend/ScrollView/wrap/item0/btn_visit");
                Commands.Run("show " + F + "friend/ScrollView/wrap/item0");
                Commands.Run("click " + F + "friend/ScrollView/wrap/item0/btn_get");
                Commands.Run("show " + F + "friend/ScrollView/wrap/item0");
                Commands.Run("show " + F + "ResourcesBar");
                Commands.Run("click " + F + "friend/ScrollView/wrap/item0/btn_mail");
                Commands.Run("type " + F + "popup_mail/Scroll View/Input Hi there");
                Commands.Run("click " + F + "popup_mail/btn_2");
                Commands.Run("call " + F + "tabs/3 OnTabChanged");
                Commands.Run("show " + F + "approval");
                Commands.Run("click " + F + "approval/ScrollView/wrap/item0/btn_1");
                Commands.Run("show " + F + "approval");
                Commands.Run("click " + F + "approval/ScrollView/wrap/item0/btn_2");
                Commands.Run("show " + F + "approval");
                Commands.Run("call " + F + "tabs/2 OnTabChanged");
                Commands.Run("show " + F + "add");
                Commands.Run("type " + F + "add/search Tes");
                Commands.Run("show " + F + "add");
                Commands.Run("click " + F + "add/ScrollView/wrap/item0/btn_option");
                Commands.Run("show " + F + "add");
                Commands.Run("type " + F + "add/search ");
                Commands.Run("show " + F + "add");
                Commands.Run("call " + F + "tabs/1 OnTabChanged");
                Commands.Run("show " + F + "friend");
                Commands.Run("click " + F + "friend/ScrollView/wrap/item0/btn_option");
                Commands.Run("click " + F + "popup_option/box/btn_delfriend");
                Commands.Run("show " + F);
                lock (w) output.WriteLine("WORLD friends=" + string.Join(",", me.Friends) + " fv=" + me.FriendValue + " ap=" + me.Ap + " tester applies=" + string.Join(",", w.Players.Find(p => p.Name == "Tester").Applies.Keys) + " allymail=" + w.Players.Find(p => p.Name == "Ally").Mails.Count);
            });
        }
        finally { Console.SetOut(old); output.WriteLine(sw.ToString()); }
    }
}
