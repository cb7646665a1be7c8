using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PvpTests
{
    const string Arena = TestGame.Base + "UI_PVP/";
    const string Page = Arena + "PVP/";
    const string Ranks = TestGame.Base + "UI_RankList/";

    /// <summary>The seeded tester (level 12) logs in with the arena state the test gives, and opens the arena.</summary>
    static void PlayArena(Action<Player> seed, Action<World, Player> job) => TestGame.Play("tester01", (w, me) =>
    {
        Commands.Run("call " + TestGame.Main + " gotoArena");
        Commands.Run("wait 3");
        job(w, me);
    }, w =>
    {
        var me = TestGame.Named(w, "Tester");
        me.Pvp.Dice = new System.Random(7);
        me.Pvp.Day = (int)(World.Now / 86400);
        seed?.Invoke(me);
    });

    /// <summary>Clicks OK on the confirmation dialog open under the arena.</summary>
    static void Confirm() => TestGame.Confirm(Arena);

    /// <summary>Starts a match, lets the battle run out, closes the after-battle stats and returns to the arena; tells whether it was won.</summary>
    static bool Fight(string handler)
    {
        Commands.Run("call " + Page + "bottom/btn_0 " + handler);
        Commands.Run("wait 2");
        Assert.Contains("name label=\"Tester\"", Commands.Run("show " + Arena + "PVP_VS/Blue"));
        Commands.Run("wait 2");
        Assert.Equal("SceneBattle", EngineHost.ActiveScene);
        Commands.Run("wait 100");
        string stats = Commands.Run("show UI Root/UI_PVP_AfterBattle(Clone)/Title");
        Assert.Contains("name_1 label=\"Tester\"", stats);
        Commands.Run("click UI Root/UI_PVP_AfterBattle(Clone)/btn");
        Commands.Run("wait 5");
        Assert.Equal("Main", EngineHost.ActiveScene);
        return stats.Contains("victory_1");
    }

    /// <summary>pvp_open: the tier's score bar, the player's rank, the top five by tier and score, and the history.</summary>
    [Fact]
    public void ArenaShowsRankScoreHistoryAndTopFive()
    {
        PlayArena(p => { p.Pvp.Score = 70; p.Pvp.History.Add(new HistoryOne { playerid = 1002, playername = "Rival", lv = 15, win = 1, time = (int)World.Now }); }, (w, me) =>
        {
            Assert.Contains("Point label=\"70/100\"", Commands.Run("show " + Page + "Title_1"));
            string left = Commands.Run("show " + Page + "LeftPage");
            Assert.True(left.IndexOf("Ally") < left.IndexOf("Rival"));
            Assert.Contains("name label=\"Tester\"\n    battlePoint label=\"70\"", left.Replace("\r", ""));
            Assert.Contains("Rank\n      2", left.Replace("\r", ""));
            Assert.Contains("name label=\"Rival\"", Commands.Run("show " + Page + "RightPage/library/records/Scroll View/WrapContent/0"));
            Assert.Contains("value label=\"5/5\"", Commands.Run("show " + Page + "ResourcesBar"));
        });
    }

    /// <summary>pvp_normalmatch → the VS screen → the battle on the client → pvp_fightingresult with the report → the stats → the arena's result; the fight counts for the day's task and challenge.</summary>
    [Fact]
    public void ScoreMatchFightsAndReportsResult()
    {
        PlayArena(p => p.Pvp.Score = 50, (w, me) =>
        {
            bool won = Fight("OnScoreUp");
            lock (w)
            {
                Assert.Equal((won ? 70 : 40, 4, won ? 10 : 3), (me.Pvp.Score, me.Pvp.FreeCount, me.Badge));
                Assert.Equal((1, 1), (me.DayTasks.Find(t => t.taskid == 2).count, me.Challenges.Find(c => c.id == 2).count));
                Assert.NotEqual("", me.Pvp.Report);
                var defence = TestGame.Named(w, "Rival").Pvp.History.Single();
                Assert.Equal(("Tester", won ? 0 : 1), (defence.playername, defence.win));
            }
            Assert.Contains("Point label=\"" + me.Pvp.Score + "/100\"", Commands.Run("show " + Page + "Title_1"));
            Assert.Contains("add label=\"+20\"", Commands.Run("show " + Arena + "PVP_WIN_2"));
            Assert.Contains("name label=\"Rival\"", Commands.Run("show " + Page + "RightPage/library/records/Scroll View/WrapContent/0"));
        });
    }

    /// <summary>pvp_levelupmatch at the tier's full score: a promotion match against the next tier, its mark in the series.</summary>
    [Fact]
    public void PromotionMatchJoinsTheSeries()
    {
        PlayArena(p => p.Pvp.Score = 100, (w, me) =>
        {
            bool won = Fight("OnLevelUp");
            lock (w) Assert.Equal((won ? "1" : "0", 5, "Ally"), (string.Join(",", me.Pvp.LevelUpLog), me.Pvp.FreeCount, me.Pvp.History.Single().playername));
            Assert.Contains("OOXX_1 sprite=" + (won ? "icon_pvp_circle" : "icon_pvp_fork"), Commands.Run("show " + Arena + "PVP_WIN_1"));
        });
    }

    /// <summary>pvp_buymatchtms: the attempts icon offers one more for the day's price, which is taken.</summary>
    [Fact]
    public void BuysMatchAttempt()
    {
        PlayArena(p => p.Pvp.FreeCount = 0, (w, me) =>
        {
            Commands.Run("click " + Page + "ResourcesBar/topRitht/grid/LeftCount/bg/icon");
            Confirm();
            lock (w) Assert.Equal((1, 1, 280), (me.Pvp.BuyCount, me.Pvp.BuyTmsDay, me.SysJewel));
            Assert.Contains("value label=\"1/5\"", Commands.Run("show " + Page + "ResourcesBar/topRitht/grid/LeftCount"));
        });
    }

    /// <summary>The season reward popup lists the rank rewards; pvp_showotherplayer from the top five, and pvp_formationsave: a hero out of the defence team is saved.</summary>
    [Fact]
    public void ShowsPlayerAndSavesDefenceTeam()
    {
        PlayArena(null, (w, me) =>
        {
            Commands.Run("click " + Page + "Title_1/season_bar/i_btn");
            Assert.Contains("Label label=\"25000\"", Commands.Run("show " + Page + "PopupSeason/Scroll View/WrapContent/1/items"));
            Commands.Run("click " + Page + "PopupSeason/black");
            Commands.Run("click " + Page + "LeftPage/rank_other/0");
            string team = Commands.Run("show " + Page + "Team");
            Assert.Contains("Name label=\"Ally\"", team);
            Assert.Contains("battlePoint label=\"8000\"", team);
            Commands.Run("click " + Page + "Team/black");

            Commands.Run("call " + Page + "bottom/btn_3 ChangeTeam");
            Commands.Run("click " + Arena + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50401");
            Commands.Run("call " + Arena + "UI_Formation HideSelf");
            lock (w) Assert.Equal(new[] { "30501", "50102", "50602" }, GameServer.Commands.Pvp.Team(me).Select(h => h.card_key).OrderBy(k => k));
            Assert.DoesNotContain("3\n", Commands.Run("show " + Page + "PVP_Heros").Replace("\r", ""));
        });
    }

    /// <summary>ranking_pvp, ranking_ce, ranking_guild and ranking_raidbosspvp on their tabs; a row opens the player.</summary>
    [Fact]
    public void RankingsListPlayersAndGuilds()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " gotoRankList");
            Commands.Run("wait 3");
            string pvp = Commands.Run("show " + Ranks + "Ranks/Rank_1");
            Assert.True(pvp.IndexOf("Ally") < pvp.IndexOf("Rival") && pvp.IndexOf("Rival") < pvp.IndexOf("Tester"));
            Commands.Run("click " + Ranks + "TopLeft/Taps/2");
            Assert.Contains("Label_3 label=\"" + me.Ce + "\"", Commands.Run("show " + Ranks + "Ranks/Rank_2/PlayerInfo"));
            Commands.Run("click " + Ranks + "TopLeft/Taps/3");
            string guilds = Commands.Run("show " + Ranks + "Ranks/Rank_3/library");
            Assert.Contains("Label_1 label=\"Vanguard\"", guilds);
            Assert.Contains("Label_3 label=\"35\"", guilds);
            Assert.DoesNotContain("Rearguard", guilds);
            Commands.Run("click " + Ranks + "TopLeft/Taps/4");
            string raid = Commands.Run("show " + Ranks + "Ranks/Rank_4");
            Assert.True(raid.IndexOf("Rearguard") < raid.IndexOf("Vanguard"));
            Commands.Run("click " + Ranks + "TopLeft/Taps/1");
            Commands.Run("click " + Ranks + "Ranks/Rank_1/library/Items/Scroll View/WrapContent/1");
            Assert.Contains("Name label=\"Rival\"", Commands.Run("show " + Ranks + "PopopPanel/Team"));
        }, w =>
        {
            w.Guilds[0].ActivePoint = 35; w.Guilds[0].RaidPvpPoint = 10;
            w.CreateGuild(TestGame.Named(w, "Rival"), "Rearguard").RaidPvpPoint = 90;
        });
    }

    /// <summary>A score match without attempts left is refused before asking: a tip, and no fight.</summary>
    [Fact]
    public void MatchWithoutAttemptsIsRefused()
    {
        PlayArena(p => p.Pvp.FreeCount = 0, (w, me) =>
        {
            Commands.Run("call " + Page + "bottom/btn_0 OnScoreUp");
            Commands.Run("wait 3");
            Assert.Equal("Main", EngineHost.ActiveScene);
            Assert.Contains("挑战次数不足", Commands.Run("show " + Arena));
            lock (w) Assert.Null(me.Pvp.Fighting);
        });
    }

    /// <summary>The day's purchases are checked before asking: past the VIP level's limit, a tip and nothing bought.</summary>
    [Fact]
    public void BuyingPastTheDayLimitIsRefused()
    {
        PlayArena(p => { p.Pvp.FreeCount = 0; p.Pvp.BuyTmsDay = 2; }, (w, me) =>
        {
            Commands.Run("click " + Page + "ResourcesBar/topRitht/grid/LeftCount/bg/icon");
            Assert.Contains("今日购买次数已用完", Commands.Run("show " + Arena));
            lock (w) Assert.Equal((0, 300), (me.Pvp.BuyCount, me.SysJewel));
        });
    }

    /// <summary>The server checks the price: with too few diamonds the purchase is refused and nothing changes.</summary>
    [Fact]
    public void BuyingWithoutDiamondsIsRefused()
    {
        PlayArena(p => { p.Pvp.FreeCount = 0; p.SysJewel = 5; }, (w, me) =>
        {
            Commands.Run("click " + Page + "ResourcesBar/topRitht/grid/LeftCount/bg/icon");
            Confirm();
            Assert.Contains("钻石不足", Commands.Run("show"));
            lock (w) Assert.Equal((0, 0, 5), (me.Pvp.BuyCount, me.Pvp.BuyTmsDay, me.SysJewel));
            Assert.Contains("value label=\"0/5\"", Commands.Run("show " + Page + "ResourcesBar/topRitht/grid/LeftCount"));
        });
    }
}
