using UnityEngine;
using Xunit;

[Collection("engine")]
public class LoginTests
{
    /// <summary>Splash, login screen, user notice, a new account, the server list, start, a new player, loading, the main city.</summary>
    [Fact]
    public void NewAccountReachesMainCityWithItsPlayer()
    {
        var server = GameServer.GameServerHost.Start(0);
        try
        {
            // Past the tutorial, so the new player goes from loading straight to the main city.
            lock (server.World) server.World.NewPlayerGuide = 500;
            PlayerPrefs.DeleteAll();
            Launch.Start(server.Port);
            Assert.Equal("Login", EngineHost.ActiveScene);

            Commands.Run("call " + TestGame.Login + " WarningFinished");
            Assert.Contains("(disabled)", Commands.Run("show " + TestGame.Windows + "window_2"));
            Commands.Run("click " + TestGame.Windows + "window_2/Label_3");
            Commands.Run("click " + TestGame.Windows + "window_2/btn");
            Commands.Run("click " + TestGame.Windows + "window_3/btn_2");
            Commands.Run("type " + TestGame.Windows + "window_4/Label_2 newhero01");
            Commands.Run("type " + TestGame.Windows + "window_4/Label_3 secret99");
            Commands.Run("type " + TestGame.Windows + "window_4/Label_4 secret99");
            Commands.Run("click " + TestGame.Windows + "window_4/btn_1");
            Commands.Run("click " + TestGame.Windows + "window_0/area");
            Assert.Contains("Label_3 label=\"S1\"", Commands.Run("show " + TestGame.Windows + "window_1/scroll/WrapContent/0/0"));
            Commands.Run("click " + TestGame.Windows + "window_1/scroll/WrapContent/0/0");
            // The pick closes the list and brings back the start window with the chosen server.
            Assert.Contains("is not active", Commands.Run("show " + TestGame.Windows + "window_1"));
            Assert.Contains("label=\"S1\"", Commands.Run("show " + TestGame.Windows + "window_0/area"));
            Commands.Run("click " + TestGame.Windows + "window_0/bottom/startBtn");
            Commands.Run("wait 5");

            Assert.Equal("Main", EngineHost.ActiveScene);
            string uid;
            lock (server.World) uid = server.World.FindAccount("newhero01").Uid;
            Assert.Contains("name label=\"玩家" + uid + "\"", Commands.Run("show " + TestGame.Main + "/TopLeft/TopLeft/nameBox"));
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }

    /// <summary>The guest button signs in with the device's id and reaches the main city; a second start on the same device is the same guest.</summary>
    [Fact]
    public void GuestLoginKeepsOneGuestPerDevice()
    {
        var server = GameServer.GameServerHost.Start(0);
        try
        {
            lock (server.World) server.World.NewPlayerGuide = 500;
            var uids = new string[2];
            for (int i = 0; i < 2; i++)
            {
                PlayerPrefs.DeleteAll();
                Launch.Start(server.Port);
                Commands.Run("call " + TestGame.Login + " WarningFinished");
                Commands.Run("click " + TestGame.Windows + "window_2/Label_3");
                Commands.Run("click " + TestGame.Windows + "window_2/btn");
                Commands.Run("click " + TestGame.Windows + "window_3/btn_3");
                Commands.Run("click " + TestGame.Windows + "window_0/area");
                Commands.Run("click " + TestGame.Windows + "window_1/black");
                Commands.Run("click " + TestGame.Windows + "window_0/bottom/startBtn");
                Commands.Run("wait 5");
                Assert.Equal("Main", EngineHost.ActiveScene);
                uids[i] = PlayerData.Instance.uid;
                EngineHost.Reset();
            }
            Assert.Equal(uids[0], uids[1]);
            lock (server.World) Assert.Single(server.World.Accounts, a => a.Visitor && a.Uid == uids[0]);
        }
        finally
        {
            server.Stop();
            EngineHost.Reset();
        }
    }
}
