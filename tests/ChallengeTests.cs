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

    /// <summary>The seeded tester, raised to level 20 (fights from a fixed seed, seeded as the test asks), logs in, opens the adventure and a map (the first, the lowest of the list, unless asked).</summary>
    static void PlayAdventure(Action<Player> seed, Action<World, Player> job, string map = "item2") => TestGame.Play("tester01", (w, me) =>
    {
        Commands.Run("call " + Base + "MainUIPanel gotoRisk");
        Commands.Run("wait 3");
        Commands.Run("click " + Adv + "container/Scroll View/wrap/" + map);
        Commands.Run("wait 2");
        job(w, me);
    }, seed: me =>
    {
        me.Level = 20; me.Stage.Dice = new System.Random(7);
        seed?.Invoke(me);
    });

    /// <summary>pve_showmap/pve_showstage type 4 on the second map (level 30), the team picked (formation_save sn 3, the map id + 1), pve_fighting → the battle → pve_fightingresult: an attempt and the stamina taken, the stars kept.</summary>
    [Fact]
    public void AdventureTeamIsPickedAndStageFought()
    {
        PlayAdventure(p => p.Level = 30, (w, me) =>
        {
            Assert.Contains("Title label=\"冒险2-1\"", Commands.Run("show " + Popup));
            Assert.Contains("2 label=\"需要等级40\"", Commands.Run("show " + Popup + "Tips"));
            Assert.Contains("value label=\"4/4\"", Commands.Run("show " + Adv + "ResourcesBar"));
            Commands.Run("click " + Popup + "btn");
            foreach (var hero in new[] { "50401", "30501", "50602", "50102" }) Commands.Run("click " + Adv + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + hero);
            Commands.Run("call " + Adv + "UI_Formation HideSelf");
            Assert.Contains("icon texture=50401", Commands.Run("show " + Popup + "Team"));
            int ap = me.Ap, gold = me.Gold;
            Commands.Run("click " + Popup + "btn_2");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 60");
            string reward = Commands.Run("show UI Root/BattleRewardPanel");
            lock (w)
            {
                Assert.Equal(4, me.FormationHeroes(3).Count());
                Assert.Equal((3, ap - 6), (me.Stage.AdventureLeft, me.Ap));
                Assert.Equal(reward.Contains("Sprite3") ? 3 : 2, me.Stage.Records["2_4_1"].Star);
            }
            Assert.Contains("0 label=\"" + (me.Gold - gold) + "\"", reward);
        }, "item1");
    }

    /// <summary>pve_sweeping: a 3-star adventure stage cleared at once, for an attempt of the day and its stamina; the map opens again afterwards.</summary>
    [Fact]
    public void AdventureSweepTakesAnAttempt()
    {
        PlayAdventure(p => p.Stage.Records["1_4_1"] = new StageState.Record { Star = 3 }, (w, me) =>
        {
            int ap = me.Ap, gold = me.Gold;
            Commands.Run("click " + Popup + "btn_1");
            Commands.Run("wait 3");
            lock (w) Assert.Equal((3, ap - 6), (me.Stage.AdventureLeft, me.Ap));
            Assert.Contains("gold label=\"" + (me.Gold - gold) + "\"", Commands.Run("show " + Base + "UI_SweepResult(Clone)"));
            // Closed, the sweep's result gives back the map list, and the map opens again.
            Commands.Run("click " + Base + "UI_SweepResult(Clone)/blackbg");
            Commands.Run("click " + Adv + "container/Scroll View/wrap/item2");
            Commands.Run("wait 2");
            Assert.Contains("Title label=\"冒险1\"", Commands.Run("show " + Popup));
        });
    }

    /// <summary>pve_buytms type 4: with no attempts left the attempts icon offers one more for the first price, which is taken.</summary>
    [Fact]
    public void AdventureAttemptIsBought()
    {
        PlayAdventure(p => p.Stage.AdventureLeft = 0, (w, me) =>
        {
            Commands.Run("click " + Adv + "ResourcesBar/topRitht/grid/LeftCount/bg/icon");
            var dialog = EngineHost.FindPath(Adv).transform.Cast<Transform>().Last(t => t.gameObject.activeSelf && t.Cast<Transform>().Any(c => c.name == "Label_info"));
            Assert.StartsWith("今日可购买冒险1次，第1次购买花费50钻石", dialog.name);
            Commands.Run("click " + Adv + dialog.name + "/btns/btn_ok");
            lock (w) Assert.Equal((1, 1, 250), (me.Stage.AdventureLeft, me.Stage.AdventureBought, me.SysJewel));
            Assert.Contains("value label=\"1/4\"", Commands.Run("show " + Adv + "ResourcesBar"));
        });
    }

    /// <summary>With the day's adventure attempts used up the server refuses the fight: no battle, nothing taken.</summary>
    [Fact]
    public void AdventureWithoutAttemptsIsRefused()
    {
        PlayAdventure(p => { p.Stage.AdventureLeft = 0; p.Formations.Add(new OneFormation { sn = 2, list = p.Heroes[0].heroid.ToString() }); }, (w, me) =>
        {
            int ap = me.Ap;
            Commands.Run("click " + Popup + "btn_2");
            Assert.Equal("Main", EngineHost.ActiveScene);
            Assert.Contains("今日挑战次数已用完", Commands.Run("show"));
            lock (w) Assert.Equal((0, ap, null), (me.Stage.AdventureLeft, me.Ap, me.Stage.Fighting));
        });
    }

    const string Gold = Base + "UI_AdventureGold/";

    /// <summary>Opens the gold adventure from its activity's button in the events screen, with the lucky coins the test gives.</summary>
    static void PlayGold(int coins, Action<World, Player> job) => TestGame.Play("tester01", (w, me) =>
    {
        Commands.Run("call " + Base + "MainUIPanel OnHoliday");
        int i = GameActivityFactory.Instance.gameActivities.FindIndex(a => a.id == 141);
        Commands.Run("click " + Base + "UI_Events/Scroll View/Grid/" + (i == 0 ? "bar" : "bar(Clone)#" + (i - 1)));
        Commands.Run("click " + Base + "UI_Events/Patterns/HldPatternTextBtn/btn");
        Commands.Run("wait 2");
        job(w, me);
    }, seed: me =>
    {
        me.Stage.Dice = new System.Random(7);
        if (coins > 0) me.Items.Add(new ItemOne { item_key = GameServer.Commands.Challenge.LuckyCoin, item_type = 3, item_num = coins });
    });

    /// <summary>goldendungeon_show → goldendungeon_battle (the cost taken) → the battle → goldendungeon_result: a win pays gold and climbs a floor.</summary>
    [Fact]
    public void GoldAdventureRunPaysGold()
    {
        PlayGold(0, (w, me) =>
        {
            Assert.Contains("lb_title label=\"金币冒险·稳健\"", Commands.Run("show " + Gold + "objs_entry/0"));
            Commands.Run("click " + Gold + "objs_entry/0");
            string popup = Commands.Run("show " + Gold + "AdventurePopup");
            Assert.Contains("lb_gold_cost label=\"2000\"", popup);
            Assert.Contains("icon texture=50401", popup);
            int gold = me.Gold;
            Commands.Run("click " + Gold + "AdventurePopup/btn_launch");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 60");
            string reward = Commands.Run("show UI Root/BattleRewardPanel");
            lock (w)
            {
                bool won = reward.Contains("grid_res");
                Assert.Equal((won ? 1 : 0, null), ((me.GoldAdventure.Floors.TryGetValue(16, out int f) ? f : 0), me.GoldAdventure.Fighting));
                if (won) Assert.Contains("0 label=\"" + (me.Gold - gold + 2000) + "\"", reward);
                else Assert.Equal(gold - 2000, me.Gold);
            }
        });
    }

    /// <summary>The normal mode costs a lucky coin: without one the server refuses the run, and no gold is taken.</summary>
    [Fact]
    public void GoldAdventureWithoutLuckyCoinIsRefused()
    {
        PlayGold(0, (w, me) =>
        {
            Commands.Run("click " + Gold + "objs_entry/1");
            int gold = me.Gold;
            Commands.Run("click " + Gold + "AdventurePopup/btn_launch");
            Assert.Equal("Main", EngineHost.ActiveScene);
            lock (w) Assert.Equal((gold, null), (me.Gold, me.GoldAdventure.Fighting));
        });
    }

    const string Devil = Base + "UI_DevilChallenge/";

    /// <summary>demon_open/demon_rank, the team picked (formation_save sn 100), demon_battle → the WorldBoss battle → demon_result posted on the next open: the damage taken from the boss
    /// and paid in gold, ranked (demon_rankbase); once the boss's hour is over, the rank reward comes by mail.</summary>
    [Fact]
    public void WorldBossFightIsPostedAndRanked() => TestGame.Play("tester01", (w, me) =>
    {
        Commands.Run("call " + Base + "MainUIPanel OnRaidBoss");
        Commands.Run("wait 2");
        Assert.Contains("Title label=\"上古魔神\"", Commands.Run("show " + Devil + "Left"));
        Commands.Run("click " + Devil + "Right/btn_2");
        Commands.Run("click " + Devil + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50401");
        Commands.Run("call " + Devil + "UI_Formation HideSelf");
        Commands.Run("click " + Devil + "Right/btn_3");
        Assert.Equal("SceneBattle", EngineHost.ActiveScene);
        Commands.Run("wait 60");
        Assert.Equal("Main", EngineHost.ActiveScene);
        string loot = Commands.Run("show " + Devil + "BattleRewardPanel/grid_res");
        Commands.Run("click " + Devil + "BattleRewardPanel/black");
        string result = Commands.Run("show " + Devil + "PopupClear");
        lock (w)
        {
            Assert.Equal("50401", me.FormationHeroes(100).Single().card_key);
            long dealt = w.Demon.Records[me.Id].Dps;
            Assert.Contains("0 label=\"" + dealt + "\"", loot);
            Assert.True(dealt > 0);
            Assert.Equal(w.Demon.Blood - dealt, w.Demon.LeftBlood);
            Assert.Contains("info_3\n    point label=\"" + dealt + "\"", result);
        }
        Assert.Contains("item0\n        name label=\"见习剑士\"", result);
        Commands.Run("click " + Devil + "Right/btn_1");
        Commands.Run("click " + Devil + "PopupRank/Scroll View/wrap/item0");
        Assert.Contains("damage_2 label=\"" + w.Demon.Records[me.Id].MaxDps + "\"", Commands.Run("show " + Devil + "PopupTeam"));
        // The rank rewards list each row's awards, down to the last row's gold.
        Commands.Run("click " + Devil + "PopupRank/i_btn");
        Assert.Contains("Label label=\"10000\"", Commands.Run("show " + Devil + "PopupEvent/Scroll View"));
        lock (w) w.Demon.StartTime -= 3600;
        Commands.Run("call " + Devil.TrimEnd('/') + " OnEnable");
        lock (w) Assert.Equal("魔神排名奖励", me.Mails.Last().title);
    });
}
