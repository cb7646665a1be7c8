using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ChallengeTests
{
    const string Base = "UI Root/Camera/CityMainUIBase/";
    const string Adv = Base + "UI_Adventure/";
    const string Popup = Adv + "AdventurePopup/";

    /// <summary>The seeded tester, raised to level 20 (fights from a fixed seed, seeded as the test asks), logs in and opens the adventure.</summary>
    static void PlayAdventure(Action<Player> seed, Action<World, Player> job) => MailFriendsTests.Play("tester01", (w, me) =>
    {
        Commands.Run("call " + Base + "MainUIPanel gotoRisk");
        Commands.Run("wait 3");
        job(w, me);
    }, w =>
    {
        var me = w.Players.Find(p => p.Name == "Tester");
        me.Level = 20; me.Stage.Dice = new System.Random(7);
        seed?.Invoke(me);
    });

    /// <summary>pve_showmap/pve_showstage type 4 → pve_fighting → the battle → pve_fightingresult: an attempt and the stamina taken, the stars kept.</summary>
    [Fact]
    public void AdventureStageIsFought()
    {
        PlayAdventure(null, (w, me) =>
        {
            Commands.Run("click " + Adv + "container/Scroll View/wrap/item2");
            Commands.Run("wait 2");
            Commands.Run("click " + Popup + "btn");
            foreach (var hero in new[] { "50401", "30501", "50602", "50102" }) Commands.Run("click " + Adv + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + hero);
            Commands.Run("call " + Adv + "UI_Formation HideSelf");
            Console.WriteLine(Commands.Run("show " + Popup));
            lock (w) Console.WriteLine(string.Join(",", me.FormationHeroes(2).Select(h => h.card_key)));
            Commands.Run("click " + Popup + "btn_2");
            Commands.Run("wait 3");
            Console.WriteLine(EngineHost.ActiveScene);
            Commands.Run("wait 60");
            Console.WriteLine(Commands.Run("show UI Root/BattleRewardPanel"));
            lock (w) Console.WriteLine(me.Stage.AdventureLeft + " " + me.Ap + " " + string.Join(",", me.Stage.Records.Select(k => k.Key + ":" + k.Value.Star)));
        });
    }
}
