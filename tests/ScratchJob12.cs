using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
[Collection("engine")]
public class ScratchJob12
{
    readonly ITestOutputHelper output;
    public ScratchJob12(ITestOutputHelper o) { output = o; }
    [Fact]
    public void Scratch()
    {
        var sw = new System.IO.StringWriter(); var old = Console.Out; Console.SetOut(sw);
        try
        {
            var m = typeof(MailFriendsTests).GetMethod("Play", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            m.Invoke(null, new object[] { "tester01", (Action<GameServer.World, GameServer.Player>)((w, me) =>
            {
                string F = "UI Root/Camera/CityMainUIBase/UI_Friend/";
                Commands.Run("call UI Root/Camera/CityMainUIBase/MainUIPanel OnFriend");
                Commands.Run("click " + F + "friend/btn_1");
                Commands.Run("show " + F + "UI_Formation");
                string R = F + "UI_Formation/Buttom/Container/Scroll View/WrapContent/";
                Commands.Run("click " + R + "50401");
                Commands.Run("click " + R + "50602");
                Commands.Run("show " + F + "UI_Formation");
                Commands.Run("call " + F + "UI_Formation HideSelf");
                Commands.Run("show " + F);
            }), null });
        }
        finally { Console.SetOut(old); output.WriteLine(sw.ToString()); }
    }
}
