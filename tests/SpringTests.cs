using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SpringTests
{
    const string Events = TestGame.Base + "UI_Events/";
    const string Spring = TestGame.Base + "UI_MapSpring/";
    const string Map = Spring + "map/Chapter_Spring/";
    const string Window = Spring + "SpringChallengeWindow/";

    /// <summary>The seeded tester (fights from a fixed seed, seeded as the test asks) opens the map from its activity's button in the events screen.</summary>
    static void Play(ACTIVITY_TYPE type, Action<Player> seed, Action<World, Player> job) => TestGame.Play("tester01", (w, me) =>
    {
        Commands.Run("call " + TestGame.Main + " OnHoliday");
        int i = GameActivityFactory.Instance.gameActivities.FindIndex(a => a.typeInt == (int)type);
        Commands.Run("click " + Events + "Scroll View/Grid/" + (i == 0 ? "bar" : "bar(Clone)#" + (i - 1)));
        Commands.Run("click " + Events + "Patterns/HldPatternTextBtn/btn");
        Commands.Run("wait 2");
        job(w, me);
    }, seed: me =>
    {
        me.Stage.Dice = new System.Random(7);
        seed?.Invoke(me);
    });

    static void PickTeam(params string[] heroes)
    {
        Commands.Run("click " + Window + "btnFormation");
        foreach (var hero in heroes) Commands.Run("click " + Window + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + hero);
        Commands.Run("call " + Window + "UI_Formation HideSelf");
    }

    static int Coins(Player p) => p.Items.Find(i => i.item_key == GameServer.Commands.Spring.Coin)?.item_num ?? 0;

    /// <summary>spring_show → the current stage's window, the team picked (formation_save sn 201), spring_battle → the battle → spring_result:
    /// gold and exp given, the stage won, and back on the map the next stage opens.</summary>
    [Fact]
    public void SpringStageIsWonAndTheNextOpens()
    {
        Play(ACTIVITY_TYPE.Spring_Battle, null, (w, me) =>
        {
            Assert.Contains("Label label=\"春日踏青\"", Commands.Run("show " + Spring + "TopLeft"));
            Assert.Contains("is not active", Commands.Run("show " + Map + "2"));
            Commands.Run("click " + Map + "1");
            Assert.Contains("name label=\"春游1\"", Commands.Run("show " + Window));
            PickTeam("50401", "30501", "50602", "50102");
            Assert.Contains("icon texture=50401", Commands.Run("show " + Window + "gridTeam"));
            int gold = me.Gold;
            Commands.Run("click " + Window + "btnFight");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 60");
            string reward = Commands.Run("show UI Root/BattleRewardPanel");
            lock (w)
            {
                Assert.Equal((1, 4, null), (me.Spring.Cleared, me.FormationHeroes(201).Count(), me.Spring.Fighting));
                Assert.Contains("0 label=\"" + (me.Gold - gold) + "\"", reward);
            }
            Assert.Contains("exp label=\"10\"", reward);
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");
            Assert.Equal("Main", EngineHost.ActiveScene);
            Assert.DoesNotContain("is not active", Commands.Run("show " + Map + "2"));
            Assert.Contains("1 sprite=road_green", Commands.Run("show " + Map + "road"));
        });
    }

    /// <summary>custompve_open → custompve_show (the stage's texts and reward) → custompve_battle (its spring coin taken) → the battle
    /// with the server's enemies → custompve_result: the gold given and the next stage open.</summary>
    [Fact]
    public void CustomStageIsWonForItsCost()
    {
        Play(ACTIVITY_TYPE.Custom_PVE, me => me.Items.Add(new ItemOne { item_key = GameServer.Commands.Spring.Coin, item_type = 3, item_num = 3 }), (w, me) =>
        {
            Assert.Contains("Label label=\"自定义关卡名\"", Commands.Run("show " + Spring + "TopLeft"));
            Commands.Run("click " + Map + "1");
            string window = Commands.Run("show " + Window);
            Assert.Contains("name label=\"林间试炼\"", window);
            Assert.Contains("enemylv label=\"8\"", window);
            Assert.Contains("icon texture=600016", window);
            PickTeam("50401", "30501", "50602", "50102");
            int gold = me.Gold;
            Commands.Run("click " + Window + "btnFight");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Assert.Equal(2, PlayerData.Instance.getLootNums(ItemType.Other, GameServer.Commands.Spring.Coin));
            Commands.Run("wait 60");
            Assert.Contains("0 label=\"800\"", Commands.Run("show UI Root/BattleRewardPanel"));
            lock (w) Assert.Equal((1, 2, gold + 800), (me.Spring.CustomCleared, Coins(me), me.Gold));
        });
    }

    /// <summary>Another round on the repeat map costs a spring coin: without one the server refuses it, and no battle starts.</summary>
    [Fact]
    public void SpringRepeatWithoutCoinIsRefused()
    {
        Play(ACTIVITY_TYPE.Spring_Battle, me => me.Spring.Cleared = 2, (w, me) =>
        {
            Commands.Run("click " + Map + "point_eff");
            Assert.Contains("cost label=\"1\"", Commands.Run("show " + Window));
            PickTeam("50401");
            Commands.Run("click " + Window + "btnFight");
            Assert.Equal("Main", EngineHost.ActiveScene);
            Assert.Contains("Not enough spring coins", Commands.Run("show " + TestGame.Base.TrimEnd('/')));
            lock (w) Assert.Equal((2, null), (me.Spring.Cleared, me.Spring.Fighting));
        });
    }

    /// <summary>A repeat round won: its spring coin taken on the server shows on the map's bar as well (the result's item list).</summary>
    [Fact]
    public void SpringRepeatRoundTakesItsCoin()
    {
        Play(ACTIVITY_TYPE.Spring_Battle, me => { me.Spring.Cleared = 2; me.Items.Add(new ItemOne { item_key = GameServer.Commands.Spring.Coin, item_type = 3, item_num = 12 }); }, (w, me) =>
        {
            Commands.Run("click " + Map + "point_eff");
            PickTeam("50401", "30501", "50602", "50102");
            Commands.Run("click " + Window + "btnFight");
            Commands.Run("wait 60");
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");
            Assert.Contains("SpringCoin\n        value label=\"11\"", Commands.Run("show " + Spring + "ResourcesBar").Replace("\r", ""));
            lock (w) Assert.Equal(11, Coins(me));
        });
    }

    /// <summary>The second custom stage's limit (female heroes only) keeps the tester's male heroes out of the team, so it is not fought and costs nothing.</summary>
    [Fact]
    public void CustomStageLimitKeepsHeroesOut()
    {
        Play(ACTIVITY_TYPE.Custom_PVE, me => { me.Spring.CustomCleared = 1; me.Items.Add(new ItemOne { item_key = GameServer.Commands.Spring.Coin, item_type = 3, item_num = 5 }); }, (w, me) =>
        {
            Commands.Run("click " + Map + "2");
            Assert.Contains("name label=\"花海决斗\"", Commands.Run("show " + Window));
            PickTeam("50401");
            Assert.Contains("content label=\"card exist\"", Commands.Run("show " + Spring.TrimEnd('/')));
            Commands.Run("click " + Window + "btnFight");
            Assert.Equal("Main", EngineHost.ActiveScene);
            Assert.Contains("content label=\"请先配置阵容\"", Commands.Run("show " + Spring.TrimEnd('/')));
            lock (w) Assert.Equal((1, 5, null), (me.Spring.CustomCleared, Coins(me), me.Spring.Fighting));
        });
    }
}
