using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class StageTests
{
    const string Map = "UI Root/Camera/CityMainUIBase/UI_Map/";
    const string Stage = Map + "UI_MapStage/yellow_window/";
    const string Box = Map + "Panel/BottomLeft/bottomleft/";

    /// <summary>The seeded tester (level 12, fights from a fixed seed, seeded as the test asks), or another account, logs in, reaches the main city and opens the chapter map.</summary>
    static void Play(Action<Player> seed, Action<World, Player> job, string account = "tester01")
    {
        TestGame.Play(account, (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " gotoQuest");
            Commands.Run("wait 2");
            job(w, me);
        }, seed: me =>
        {
            me.Stage.Dice = new System.Random(7);
            seed?.Invoke(me);
        });
    }

    static void Stars(Player p, string stage, int star) => p.Stage.Records[stage] = new StageState.Record { Star = star };

    /// <summary>pve_showmap and pve_openbox: the chapter's star bar, then the first chest (2 stars reached) opened for its gold and diamonds.</summary>
    [Fact]
    public void ChapterMapShowsStarsAndOpensChest()
    {
        Play(p => Stars(p, "1_1_1", 2), (w, me) =>
        {
            Assert.Contains("Label_1 label=\"2/2\"", Commands.Run("show " + Box));
            Assert.Contains("box_1", Commands.Run("show " + Box + "Btn_1"));
            int gold = me.Gold, jewel = me.SysJewel;
            Commands.Run("click " + Box + "Btn_1");
            Commands.Run("wait 2");
            Commands.Run("click " + Map + "PopupWindow_Reward/box/btn");
            Assert.Contains("Label_1 label=\"已领取\"", Commands.Run("show " + Box));
            Assert.Contains("box_2", Commands.Run("show " + Box + "Btn_1"));
            lock (w) Assert.Equal((gold + 1000, jewel + 10, true), (me.Gold, me.SysJewel, me.Stage.Boxes.Contains("1_1_1")));
        });
    }

    /// <summary>A chest whose opening the server refuses stays closed: closed and tapped again, it opens.</summary>
    [Fact]
    public void RefusedChestCanBeOpenedAgain()
    {
        Play(p => Stars(p, "1_1_1", 2), (w, me) =>
        {
            lock (w) Stars(me, "1_1_1", 1);
            Commands.Run("click " + Box + "Btn_1");
            Commands.Run("wait 2");
            Commands.Run("click " + Map + "PopupWindow_Reward/box/btn");
            Commands.Run("click " + Map + "PopupWindow_Reward/blackbg");
            Assert.Contains("Label_1 label=\"2/2\"", Commands.Run("show " + Box));
            lock (w) Stars(me, "1_1_1", 2);
            Commands.Run("click " + Box + "Btn_1");
            Commands.Run("wait 2");
            Commands.Run("click " + Map + "PopupWindow_Reward/box/btn");
            Assert.Contains("Label_1 label=\"已领取\"", Commands.Run("show " + Box));
            lock (w) Assert.Contains("1_1_1", me.Stage.Boxes);
        });
    }

    /// <summary>A skill's buff merged with one of another effect that has follow-ups: the new buff is added with them.</summary>
    [Fact]
    public void MergedBuffOfAnotherEffectKeepsItsFollowUps()
    {
        var attack = new Buff(1, Effects.AttackUp, 10f, 0f, 60, 1);
        var crit = new Buff(2, Effects.CritUp, 5f, 0f, 60, 1).addFollow(new Buff(3, Effects.CritUp, 7f, 0f, 60, 1));
        attack.merge(crit);
        Assert.Equal(5f, attack[Effects.Crit, Buff.Method.Add]);
        Assert.Single(crit.follows);
    }

    /// <summary>pve_showstage and pve_buytms: a stage with no attempts left offers a new day's for 50 diamonds.</summary>
    [Fact]
    public void StageWindowBuysAttempts()
    {
        Play(p => { Stars(p, "1_1_1", 3); Stars(p, "1_1_2", 1); p.Stage.Records["1_1_2"].Used = 3; p.SysJewel = 120; }, (w, me) =>
        {
            Commands.Run("click " + Map + "Panel/map/1-1/2/node");
            Assert.Contains("Label_1 label=\"0\"", Commands.Run("show " + Stage + "info"));
            Commands.Run("click " + Stage + "btn_5");
            Commands.Run("click " + Map + "花费50钻石重置今日挑战次数？/btns/btn_ok");
            Assert.Contains("Label_1 label=\"3\"", Commands.Run("show " + Stage + "info"));
            lock (w) Assert.Equal((70, 3), (me.SysJewel, me.Stage.Records["1_1_2"].Bought));
        });
    }

    /// <summary>formation_save from the stage window: a hero taken out of the team is saved, and the window's team shows three.</summary>
    [Fact]
    public void StageWindowChangesTeam()
    {
        Play(null, (w, me) =>
        {
            const string Team = Map + "UI_MapStage/UI_Formation/";
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            Commands.Run("call " + Map + "UI_MapStage OnChangeTeam");
            Commands.Run("click " + Team + "Buttom/Container/Scroll View/WrapContent/50401");
            Commands.Run("call " + Team + " HideSelf");
            Assert.DoesNotContain("3\n", Commands.Run("show " + Stage + "Team/box/grid").Replace("\r", ""));
            lock (w) Assert.Equal(new[] { "50602", "30501", "50102" }.OrderBy(k => k), me.FormationHeroes(1).Select(h => h.card_key).OrderBy(k => k));
        });
    }

    /// <summary>friend_usefriendcaptain: a friend's captain picked on the team's friends tab is registered, then the fight starts.</summary>
    [Fact]
    public void FriendCaptainJoinsFight()
    {
        Play(null, (w, me) =>
        {
            const string Team = Map + "UI_MapStage/UI_Formation/";
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            Commands.Run("call " + Map + "UI_MapStage OnChangeTeam");
            Commands.Run("call " + Team + "Toggle_1 CardListTabChange");
            Commands.Run("click " + Team + "Buttom/Container/Scroll View/WrapContent/50401");
            Assert.Contains("Label_5 label=\"Ally\"", Commands.Run("show " + Team + "Buttom"));
            Commands.Run("call " + Team + " HideSelf");
            Commands.Run("call " + Stage + "btn_2 onChallengeStage");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            lock (w) Assert.Equal(new[] { GameServer.Commands.MailFriends.Captain(w.Players.Find(o => o.Name == "Ally")).heroid }, me.Stage.UsedFriendHeroes);
        });
    }

    /// <summary>The diamonds for new attempts are checked before asking: with too few, a tip and nothing bought.</summary>
    [Fact]
    public void BuyingAttemptsWithoutDiamondsIsRefused()
    {
        Play(p => { Stars(p, "1_1_1", 3); Stars(p, "1_1_2", 1); p.Stage.Records["1_1_2"].Used = 3; p.SysJewel = 20; }, (w, me) =>
        {
            Commands.Run("click " + Map + "Panel/map/1-1/2/node");
            Commands.Run("click " + Stage + "btn_5");
            Assert.Null(EngineHost.FindPath(Map + "花费50钻石重置今日挑战次数？"));
            lock (w) Assert.Equal((20, 0), (me.SysJewel, me.Stage.Records["1_1_2"].Bought));
        });
    }

    /// <summary>A stage with no attempts left is not fought: no fight starts and no stamina is taken.</summary>
    [Fact]
    public void FightWithoutAttemptsIsRefused()
    {
        Play(p => { Stars(p, "1_1_1", 3); Stars(p, "1_1_2", 1); p.Stage.Records["1_1_2"].Used = 3; }, (w, me) =>
        {
            int ap = me.Ap;
            Commands.Run("click " + Map + "Panel/map/1-1/2/node");
            Commands.Run("call " + Stage + "btn_2 onChallengeStage");
            Assert.Equal("Main", EngineHost.ActiveScene);
            lock (w) Assert.Equal((ap, null), (me.Ap, me.Stage.Fighting));
        });
    }

    /// <summary>pve_fighting → the two-wave battle on the client (paused, a skill cast) → pve_fightingresult → the reward → the map with the stars and the chest they reach opened at once; then a won fight on 1-2 leaves the server's attempts in its window.</summary>
    [Fact]
    public void WonBattleReportsStarsAndMapShowsThem()
    {
        Play(null, (w, me) =>
        {
            int ap = me.Ap, gold = me.Gold;
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            Commands.Run("call " + Stage + "btn_2 onChallengeStage");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Assert.Contains("Wave label=\"波次 1/2\"", Commands.Run("show UI Root/Camera/TopUI"));
            Commands.Run("call UI Root/Camera/BattleScene OnBtnPause");
            string paused = Commands.Run("show UI Root/Camera/TopUI");
            Commands.Run("wait 3");
            Assert.Equal(paused, Commands.Run("show UI Root/Camera/TopUI"));
            Commands.Run("click UI Root/Camera/BattleScene/pausePopup/btn_2");
            Commands.Run("click UI Root/Camera/BattleScene/controlPanel/PrefHeroController(Clone)/Btn50602");
            Commands.Run("wait 40");
            string reward = Commands.Run("show UI Root/BattleRewardPanel");
            Assert.Contains("Sprite2", reward);
            int star = reward.Contains("Sprite3") ? 3 : 2;
            lock (w) Assert.Equal((star, ap - 6), (me.Stage.Records["1_1_1"].Star, me.Ap));
            Assert.Contains("0 label=\"" + (me.Gold - gold) + "\"", reward);
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");
            Assert.Contains("Label_1 label=\"" + star + "/2\"", Commands.Run("show " + Box));
            Commands.Run("click " + Box + "Btn_1");
            Commands.Run("wait 2");
            Commands.Run("click " + Map + "PopupWindow_Reward/box/btn");
            Assert.Contains("Label_1 label=\"已领取\"", Commands.Run("show " + Box));
            Commands.Run("click " + Map + "Panel/map/1-1/2/node");
            Assert.Contains("Label_1 label=\"3\"", Commands.Run("show " + Stage + "info"));
            Commands.Run("call " + Stage + "btn_2 onChallengeStage");
            Commands.Run("wait 40");
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");
            Commands.Run("click " + Map + "Panel/map/1-1/2/node");
            Assert.Contains("Label_1 label=\"2\"", Commands.Run("show " + Stage + "info"));
        });
    }

    /// <summary>A lost battle gives nothing; back on the map the lose guide shows its tip.</summary>
    [Fact]
    public void LostBattleShowsLoseTip()
    {
        Play(p => { p.Formations[0].list = p.Heroes[0].heroid.ToString(); p.Heroes[0].lv = 1; }, (w, me) =>
        {
            int ap = me.Ap;
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            Commands.Run("call " + Stage + "btn_2 onChallengeStage");
            Commands.Run("wait 60");
            Assert.Equal("Main", EngineHost.ActiveScene);
            Assert.Contains("Label label=\"提升英雄等级，战力更强！\"", Commands.Run("show " + Map + "UI_yindaoLULU"));
            lock (w) Assert.Equal((false, ap, null), (me.Stage.Records.ContainsKey("1_1_1"), me.Ap, me.Stage.Fighting));
        });
    }

    /// <summary>pve_sweeping: a 3-star elite stage of the seeded VIP 1 keeper01 cleared once from the chest's animation, for its stamina and an attempt.</summary>
    [Fact]
    public void SweepClearsThreeStarStage()
    {
        Play(null, (w, me) =>
        {
            int ap = me.Ap, gold = me.Gold;
            Commands.Run("click " + Map + "Panel/map/1-1/2/node");
            Commands.Run("click " + Stage + "btn_3");
            Commands.Run("wait 5");
            Commands.Run("click " + Map + "BoxOpenAni(Clone)/black");
            Commands.Run("wait 2");
            lock (w) Assert.Equal((ap - 8, 1), (me.Ap, me.Stage.Records["1_1_2"].Used));
            Assert.Contains("gold label=\"" + (me.Gold - gold) + "\"", Commands.Run("show " + Map + "UI_SweepResult(Clone)"));
        }, "keeper01");
    }

    /// <summary>pve_rank: the players who cleared the stage, by team power.</summary>
    [Fact]
    public void StageRankingListsClearers()
    {
        Play(p => Stars(p, "1_1_1", 1), (w, me) =>
        {
            lock (w) w.Players.Find(o => o.Name == "Rival").Stage.Records["1_1_1"] = new StageState.Record { Star = 3, BestTime = 41 };
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            Commands.Run("click " + Stage + "btn_rank");
            string rank = Commands.Run("show UI Root/Camera/CityMainUIBase/UI_MapRank/scroll/WrapContent");
            foreach (var name in new[] { "Keeper", "Rival", me.Name }) Assert.Contains("name label=\"" + name + "\"", rank);
            Assert.DoesNotContain("Ally", rank);
            Assert.Contains("label label=\"战力\"", rank);
        });
    }
}
