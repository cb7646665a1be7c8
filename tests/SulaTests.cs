using System;
using System.Linq;
using UnityEngine;
using GameServer;
using Xunit;

[Collection("engine")]
public class SulaTests
{
    const string Sula = TestGame.Base + "UI_SuLa/";
    const string Window = Sula + "ChallengeWindow/yellow_window/";
    const string Stage1 = Sula + "Maps/1/Stages/1";

    /// <summary>The tester at level 30, seeded as the test asks, opens the SuLa screen.</summary>
    static void Play(Action<Player> seed, Action<World, Player> job, Action<World> before = null) =>
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnSula");
            Commands.Run("wait 2");
            job(w, me);
        }, before, seed: me => { me.Level = 30; me.Stage.Dice = new System.Random(7); seed(me); });

    static int HeroId(Player p, string card) => p.Heroes.First(h => h.card_key == card).heroid;

    /// <summary>sula_open → the first stage's window, the team picked (sula_formation), sula_fighting → the battle → sula_fightingresult:
    /// the stamina taken, gold and coins given, the stage opened for stationing and the next for fighting.</summary>
    [Fact]
    public void SulaStageIsFoughtWithThePickedTeam()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnSula");
            Commands.Run("wait 2");
            Assert.Contains("name label=\"挑战\"", Commands.Run("show " + Sula + "Maps/1/Stages/1"));
            Commands.Run("click " + Sula + "Maps/1/Stages/1");
            Commands.Run("click " + Window + "btn_4");
            foreach (var hero in new[] { "50401", "30501", "50602", "50102" }) Commands.Run("click " + Sula + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + hero);
            Commands.Run("call " + Sula + "UI_Formation HideSelf");
            Assert.Contains("icon texture=50401", Commands.Run("show " + Window + "Team"));
            int ap = me.Ap, gold = me.Gold;
            Commands.Run("click " + Window + "btn_2");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 60");
            string reward = Commands.Run("show UI Root/BattleRewardPanel");
            lock (w)
            {
                Assert.Equal(4, me.Sula.Team.Split('_').Length);
                Assert.Equal((2, 1, ap - 6, 10), (me.Sula.Status["1_1"], me.Sula.Status["1_2"], me.Ap, me.SulaCoin));
                Assert.Contains("0 label=\"" + (me.Gold - gold) + "\"", reward);
            }
            Assert.Contains("1 label=\"10\"", reward);
        }, seed: me => { me.Level = 30; me.Stage.Dice = new System.Random(7); });
    }

    /// <summary>A map that lacks its second stage still shows its first, cleared, with the base and road reached.</summary>
    [Fact]
    public void MapWithoutItsSecondStageIsDrawn()
    {
        Play(me => me.Sula.Status["1_1"] = 2, (w, me) =>
        {
            Assert.Contains("name label=\"可驻守\"", Commands.Run("show " + Stage1));
            Assert.Contains("\n  base", Commands.Run("show " + Sula + "Maps/1"));
            Assert.Contains("\n  0", Commands.Run("show " + Sula + "Roads"));
        });
    }

    /// <summary>sula_live: a hero picked (one stationed elsewhere not offered) for a cleared stage, its star and power bonuses added to the
    /// coins and gold shown, is stationed for the VIP level's hour.</summary>
    [Fact]
    public void HeroIsStationedOnAClearedStage()
    {
        Play(me =>
        {
            me.Sula.Status["1_1"] = 2; me.Sula.Status["1_2"] = 3;
            me.Sula.Posts["1_2"] = new SulaState.Post { HeroId = HeroId(me, "50401"), End = World.Now + 3600 };
        }, (w, me) =>
        {
            Assert.Contains("name label=\"可驻守\"", Commands.Run("show " + Stage1));
            Commands.Run("click " + Stage1);
            Commands.Run("click " + Sula + "QuarterWindow/btn2");
            Assert.DoesNotContain("texture=50401", Commands.Run("show " + Sula + "UI_Formation_2/Buttom/Container"));
            Commands.Run("click " + Sula + "UI_Formation_2/Buttom/Container/Scroll View/WrapContent/50602");
            Commands.Run("click " + Sula + "UI_Formation_2/black");
            string window = Commands.Run("show " + Sula + "QuarterWindow");
            Assert.Contains("Label_1 label=\"01:00:00\"", window);
            Assert.Contains("bar_4\n    Label_1 label=\"160\"\n    Label_2 label=\"6\"", window.Replace("\r", ""));
            Commands.Run("click " + Sula + "QuarterWindow/btn1");
            string stage = Commands.Run("show " + Stage1);
            Assert.Contains("name label=\"驻守中\"", stage);
            Assert.Contains("time label=", stage);
            lock (w) Assert.Equal((3, HeroId(me, "50602")), (me.Sula.Status["1_1"], me.Sula.Posts["1_1"].HeroId));
        });
    }

    /// <summary>sula_awardinfo / sula_getaward: a station whose countdown ends offers its award (with the hero's bonuses), taken once.</summary>
    [Fact]
    public void StationAwardIsTakenWhenItsTimeIsUp()
    {
        Play(me =>
        {
            me.Sula.Status["1_1"] = 3; me.Sula.Status["1_2"] = 1;
            me.Sula.Posts["1_1"] = new SulaState.Post { HeroId = HeroId(me, "50602"), End = World.Now + 3 };
        }, (w, me) =>
        {
            int gold = me.Gold;
            Assert.Contains("name label=\"驻守中\"", Commands.Run("show " + Stage1));
            System.Threading.Thread.Sleep(3100);
            Commands.Run("wait 3");
            Assert.Contains("name label=\"领取\"", Commands.Run("show " + Stage1));
            Commands.Run("click " + Stage1);
            Assert.Contains("Label label=\"6\"", Commands.Run("show " + Sula + "AwardWindow/Grid/item"));
            Assert.Contains("Label label=\"160\"", Commands.Run("show " + Sula + "AwardWindow/Grid/item (1)"));
            Commands.Run("click " + Sula + "AwardWindow/btn");
            Assert.Contains("Label label=\"6\"", Commands.Run("show " + Sula + "Popup_result/bg/Item_1"));
            Assert.DoesNotContain("领取", Commands.Run("show " + Sula + "Maps"));
            lock (w) Assert.Equal((gold + 160, 6, 4, false), (me.Gold, me.SulaCoin, me.Sula.Status["1_1"], me.Sula.Posts.ContainsKey("1_1")));
        });
    }

    /// <summary>sula_reset: after a confirmation the stages lock again, the first open to fight, one reset fewer.</summary>
    [Fact]
    public void ResetLocksTheStagesAgain()
    {
        Play(me => { me.Sula.Status["1_1"] = 4; me.Sula.Status["1_2"] = 2; }, (w, me) =>
        {
            Assert.Contains("num label=\"3/3\"", Commands.Run("show " + Sula + "num"));
            Commands.Run("call " + Sula + " OnReset");
            TestGame.Confirm(Sula);
            Assert.Contains("num label=\"2/3\"", Commands.Run("show " + Sula + "num"));
            Assert.Contains("name label=\"挑战\"", Commands.Run("show " + Stage1));
            lock (w) Assert.Equal((2, 1, 0, 4, 2), (me.Sula.ResetLeft, me.Sula.Status["1_1"], me.Sula.Status["1_2"], me.Sula.Before["1_1"], me.Sula.Before["1_2"]));
        });
    }

    /// <summary>With no resets left the reset is refused with a tip, and nothing is sent.</summary>
    [Fact]
    public void ResetWithoutResetsLeftIsRefused()
    {
        Play(me => { me.Sula.Status["1_1"] = 4; me.Sula.ResetLeft = 0; }, (w, me) =>
        {
            Commands.Run("call " + Sula + " OnReset");
            Assert.Contains("content label=\"今日重置次数已用完\"", Commands.Run("show " + Sula));
            lock (w) Assert.Equal((0, 4), (me.Sula.ResetLeft, me.Sula.Status["1_1"]));
        });
    }

    static void Reset(Player me)
    {
        me.Sula.Status["1_1"] = 1; me.Sula.Status["1_2"] = 0; me.Sula.Before["1_1"] = 4; me.Sula.Before["1_2"] = 2;
        me.Items.Add(new ItemOne { item_key = "500020", item_type = 2, item_num = 1 });
    }

    /// <summary>sula_sweeping: a patrol item clears again the stages cleared before the reset, for their stamina, gold, exp and coins.</summary>
    [Fact]
    public void PatrolSweepsTheStagesClearedBeforeTheReset()
    {
        Play(Reset, (w, me) =>
        {
            int ap = me.Ap, gold = me.Gold;
            Assert.Contains("num3 label=\"1\"", Commands.Run("show " + Sula + "num3"));
            Commands.Run("call " + Sula + " OnPatrol");
            TestGame.Confirm(Sula);
            Commands.Run("wait 5");
            string result = Commands.Run("show " + TestGame.Base + "UI_SweepResult(Clone)");
            Assert.Contains("sula label=\"30\"", result);
            Assert.Contains("name label=\"可驻守\"", Commands.Run("show " + Sula + "Maps/1/Stages/2"));
            Assert.Contains("num3 label=\"0\"", Commands.Run("show " + Sula + "num3"));
            lock (w)
            {
                Assert.Equal((ap - 12, 30, 2, 2), (me.Ap, me.SulaCoin, me.Sula.Status["1_1"], me.Sula.Status["1_2"]));
                Assert.InRange(me.Gold - gold, 1000, 1200);
                Assert.DoesNotContain(me.Items, i => i.item_key == "500020");
            }
        });
    }

    /// <summary>A patrol whose stamina is more than the player has is refused with a tip after the confirmation, and nothing is sent.</summary>
    [Fact]
    public void PatrolWithoutStaminaIsRefused()
    {
        Play(me => { Reset(me); me.Ap = 10; }, (w, me) =>
        {
            Commands.Run("call " + Sula + " OnPatrol");
            TestGame.Confirm(Sula);
            Commands.Run("wait 5");
            Assert.Contains("content label=\"体力不足\"", Commands.Run("show " + Sula));
            lock (w) Assert.Equal((10, 1, 1), (me.Ap, me.Sula.Status["1_1"], me.Items.Single(i => i.item_key == "500020").item_num));
        });
    }

    /// <summary>The trippy forest: sula_aflist → the floor's window, a team picked, sula_afbattle → the battle → sula_afresult: the floor climbed, its rewards given.</summary>
    [Fact]
    public void TrippyForestFloorIsClimbed()
    {
        Play(me => me.Heroes.ForEach(h => h.lv = 60), (w, me) =>
        {
            int ap = me.Ap;
            Commands.Run("click " + Sula + "EventBossMap");
            Assert.Contains("name label=\"迷幻森林第1层\"", Commands.Run("show " + Window + "name"));
            Commands.Run("click " + Window + "btn_4");
            foreach (var hero in new[] { "50401", "30501" }) Commands.Run("click " + Sula + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + hero);
            Commands.Run("call " + Sula + "UI_Formation HideSelf");
            Commands.Run("click " + Window + "btn_2");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 60");
            Assert.Contains("1 label=\"15\"", Commands.Run("show UI Root/BattleRewardPanel/grid_res"));
            lock (w) Assert.Equal((2, 15, ap - 6), (me.Sula.Floor, me.SulaCoin, me.Ap));
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 5");
            Commands.Run("click " + Sula + "EventBossMap");
            Assert.Contains("name label=\"迷幻森林第2层\"", Commands.Run("show " + Window + "name"));
        });
    }

    /// <summary>A floor lost: the floor stays, the heroes fielded fall and leave the team the window restores.</summary>
    [Fact]
    public void TrippyForestHeroesFallenAreNotFieldedAgain()
    {
        Play(me => { }, (w, me) =>
        {
            Commands.Run("click " + Sula + "EventBossMap");
            Commands.Run("click " + Window + "btn_4");
            Commands.Run("click " + Sula + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50401");
            Commands.Run("call " + Sula + "UI_Formation HideSelf");
            Commands.Run("click " + Window + "btn_2");
            Commands.Run("wait 60");
            lock (w) Assert.Equal((1, HeroId(me, "50401").ToString()), (me.Sula.Floor, string.Join(",", me.Sula.Fallen)));
            Commands.Run("wait 5");
            Commands.Run("click " + Sula + "EventBossMap");
            Assert.DoesNotContain("icon texture", Commands.Run("show " + Window + "Team"));
        });
    }

    /// <summary>The SuLa shop (105): an item bought for SuLa coins, the balance shown and kept.</summary>
    [Fact]
    public void ShopSellsForSulaCoins()
    {
        Play(me => me.SulaCoin = 250, (w, me) =>
        {
            int stones;
            lock (w) stones = me.Items.Where(i => i.item_key == "1104").Sum(i => i.item_num);
            Commands.Run("call " + Sula + " OnShop");
            Commands.Run("wait 2");
            Commands.Run("click " + Sula + "UI_Shop/rightbox/library/records/Scroll View/WrapContent/10501");
            Commands.Run("call " + Sula + "UI_Shop BuyShopItem");
            Assert.Contains("value label=\"150\"", Commands.Run("show " + Sula + "UI_Shop/TopRight/ResourcesBar/topRitht/grid/SuLaPoint"));
            lock (w) Assert.Equal((150, 8), (me.SulaCoin, me.Items.Where(i => i.item_key == "1104").Sum(i => i.item_num) - stones));
        });
    }

    /// <summary>Running SuLa welfare activities (33 a fight's stamina, 35 its coins, 36 a station's gold), each json_info "rate" a percent.</summary>
    static Action<World> Welfare(params (int type, int rate)[] rates) => w =>
    {
        foreach (var (type, rate) in rates)
            w.Actives.Add(new ActiveInfo { id = 3300 + type, active_type = type, json_info = "{\"rate\":" + rate + "}",
                start_time = (int)World.Now - 60, end_time = (int)World.Now + 86400 });
    };

    /// <summary>Half-stamina and double-coin welfare: the window shows the stage's stamina halved; the fight takes 3 and gives 20 coins.</summary>
    [Fact]
    public void SulaWelfareHalvesFightStaminaAndDoublesCoins()
    {
        Play(me => me.Sula.Team = string.Join("_", new[] { "50401", "30501", "50602", "50102" }.Select(c => HeroId(me, c))), (w, me) =>
        {
            int ap = me.Ap;
            Commands.Run("click " + Stage1);
            string window = Commands.Run("show " + Window);
            Assert.Contains("Label_3 label=\"3\"", window);
            Assert.Contains("icon_Hot_1", window);
            Commands.Run("click " + Window + "btn_2");
            Commands.Run("wait 60");
            Assert.Contains("1 label=\"20\"", Commands.Run("show UI Root/BattleRewardPanel"));
            lock (w) Assert.Equal((ap - 3, 20, 2), (me.Ap, me.SulaCoin, me.Sula.Status["1_1"]));
        }, Welfare((33, 50), (35, 200)));
    }

    /// <summary>Double station gold: the station window shows the stage's base gold doubled, and a station's award gives its base doubled
    /// (the hero's power bonus not).</summary>
    [Fact]
    public void SulaWelfareDoublesStationBaseGold()
    {
        Play(me =>
        {
            me.Sula.Status["1_1"] = 2; me.Sula.Status["1_2"] = 3;
            me.Sula.Posts["1_2"] = new SulaState.Post { HeroId = HeroId(me, "50602"), End = World.Now + 3 };
        }, (w, me) =>
        {
            int gold = me.Gold;
            Commands.Run("click " + Stage1);
            string window = Commands.Run("show " + Sula + "QuarterWindow/bar_3");
            Assert.Contains("Label_2 label=\"200\"", window);
            Assert.Contains("icon_Hot_1", window);
            Commands.Run("click " + Sula + "QuarterWindow/black");
            System.Threading.Thread.Sleep(3100);
            Commands.Run("wait 3");
            Commands.Run("click " + Sula + "Maps/1/Stages/2");
            Assert.Contains("Label label=\"520\"", Commands.Run("show " + Sula + "AwardWindow/Grid/item (1)"));
            Commands.Run("click " + Sula + "AwardWindow/btn");
            lock (w) Assert.Equal(gold + 520, me.Gold);
        }, Welfare((36, 200)));
    }
}
