using System;
using System.Linq;
using UnityEngine;
using GameServer;
using Xunit;

[Collection("engine")]
public class SulaScratchTests
{
    const string Sula = TestGame.Base + "UI_SuLa/";
    static void Log(string s) => System.IO.File.AppendAllText("/tmp/sula-out.txt", s + "\n");
    static void Heroes_Give(Player me) { me.Items.Add(new ItemOne { item_key = "500020", item_type = 2, item_num = 2 }); }
    static void Open() { Commands.Run("call " + TestGame.Main + " OnSula"); Commands.Run("wait 2"); }

    [Fact]
    public void Shop()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Open();
            Console.WriteLine("XXX before shop");
            Commands.Run("call " + Sula + " OnShop");
            Commands.Run("wait 3");
            Console.WriteLine("XXX after shop");
            Log("SHOP " + Commands.Run("show " + Sula + "UI_Shop"));
        }, seed: me => { me.Level = 30; me.SulaCoin = 250; });
    }

    [Fact]
    public void Award()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Open();
            Log("MAPS " + Commands.Run("show " + Sula + "Maps"));
            Commands.Run("click " + Sula + "Maps/1/Stages/1");
            Log("AW " + Commands.Run("show " + Sula + "AwardWindow"));
            Commands.Run("click " + Sula + "AwardWindow/btn");
            Log("RES " + Commands.Run("show " + Sula + "Popup_result"));
            Log("MAPS3 " + Commands.Run("show " + Sula + "Maps"));
            lock (w) Log("gold " + me.Gold + " coin " + me.SulaCoin + " st " + me.Sula.Status["1_1"]);
        }, seed: me => { me.Level = 30; me.Sula.Status["1_1"] = 3; me.Sula.Status["1_2"] = 1;
            me.Sula.Posts["1_1"] = new SulaState.Post { HeroId = me.Heroes.First(h => h.card_key == "50602").heroid, End = World.Now - 1 }; });
    }

    [Fact]
    public void ResetSweep()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Open();
            Log("num " + Commands.Run("show " + Sula + "num"));
            Commands.Run("call " + Sula + " OnReset");
            TestGame.Confirm(Sula);
            Log("AFTER RESET " + Commands.Run("show " + Sula + "Maps") + Commands.Run("show " + Sula + "num"));
            lock (w) Heroes_Give(me);
            Commands.Run("call " + Sula + " OnShop");
            Commands.Run("wait 2");
            Log("SHOP " + Commands.Run("show " + Sula + "UI_Shop"));
            Commands.Run("call " + Sula + " OnBack");
            Commands.Run("call " + TestGame.Main + " OnSula");
            Commands.Run("wait 2");
            Log("num3 " + Commands.Run("show " + Sula + "num3"));
            Commands.Run("call " + Sula + " OnPatrol");
            Log("PATROL " + Commands.Run("show " + TestGame.Base));
            TestGame.Confirm(Sula);
            Commands.Run("wait 5");
            Log("AFTER PATROL " + Commands.Run("show " + TestGame.Base));
            lock (w) Log("gold " + me.Gold + " coin " + me.SulaCoin + " st " + me.Sula.Status["1_1"] + me.Sula.Status["1_2"] + " ap " + me.Ap);
        }, seed: me => { me.Level = 30; me.Sula.Status["1_1"] = 4; me.Sula.Status["1_2"] = 2; });
    }

    [Fact]
    public void Forest()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Open();
            Log("EBM " + Commands.Run("show " + Sula + "EventBossMap"));
            Commands.Run("click " + Sula + "EventBossMap");
            Commands.Run("click " + Sula + "ChallengeWindow/yellow_window/btn_4");
            foreach (var hero in new[] { "50401", "30501" }) Commands.Run("click " + Sula + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + hero);
            Commands.Run("call " + Sula + "UI_Formation HideSelf");
            Log("CW " + Commands.Run("show " + Sula + "ChallengeWindow"));
            Commands.Run("click " + Sula + "ChallengeWindow/yellow_window/btn_2");
            Log("scene " + EngineHost.ActiveScene);
            Commands.Run("wait 60");
            Log("REWARD " + Commands.Run("show UI Root/BattleRewardPanel"));
            lock (w) Log("gold " + me.Gold + " coin " + me.SulaCoin + " floor " + me.Sula.Floor + " ap " + me.Ap + " team " + me.Sula.ForestTeam);
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 5");
            Log("scene " + EngineHost.ActiveScene);
            Commands.Run("click " + Sula + "EventBossMap");
            Log("CW2 " + Commands.Run("show " + Sula + "ChallengeWindow"));
        }, before: w => w.Actives.Add(new ActiveInfo { id = 3201, active_type = 32, start_time = (int)World.Now - 86400, end_time = (int)World.Now + 86400, json_info = "{\"current_floor\":1}" }),
        seed: me => { me.Level = 30; me.Heroes.ForEach(h => h.lv = 60); });
    }
}
