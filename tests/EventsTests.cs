using System.Linq;
using Xunit;

[Collection("engine")]
public class EventsTests
{
    const string Main = "UI Root/Camera/CityMainUIBase/MainUIPanel";
    const string Events = "UI Root/Camera/CityMainUIBase/UI_Events/";
    const string Rows = Events + "Scroll View/Grid/";
    const string Days = Events + "Patterns/HldPatternDaysTask/Scroll View/content/4_Grid_Task/";

    static int[] Listed => GameActivityFactory.Instance.gameActivities.Select(a => a.id).ToArray();

    /// <summary>The list row of an activity: the template row "bar", then its clones.</summary>
    static string Row(int id) { int i = System.Array.IndexOf(Listed, id); return Rows + (i == 0 ? "bar" : "bar(Clone)#" + (i - 1)); }

    /// <summary>Loading fetches the world's activities; player_alive's active flag fetches them all again, and the open list grows.</summary>
    [Fact]
    public void ListLoadsAndRefreshesOnActiveFlag()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            Assert.Equal(new[] { 102, 101, 4101, 104, 112, 107, 108, 109, 110 }, Listed);
            Commands.Run("call " + Main + " OnHoliday");
            Assert.Contains("no object at", Commands.Run("show " + Rows + "bar(Clone)#" + (Listed.Length - 1)));
            lock (w)
            {
                w.Actives.Add(new GameServer.ActiveInfo { id = 105, active_type = 1, active_order = 11, active_name = "HldPatternText", content = "Summer festival",
                    start_time = (int)GameServer.World.Now - 60, end_time = (int)GameServer.World.Now + 86400 });
                me.NotifyFlags.Add("active");
            }
            Commands.Run("wait 16");
            Assert.Equal(new[] { 102, 101, 4101, 104, 112, 107, 108, 109, 110, 105 }, Listed);
            Commands.Run("click " + Row(105));
            Assert.Contains("2_contentLabel label=\"Summer festival\"", Commands.Run("show " + Events + "Patterns/HldPatternText"));
        });
    }

    /// <summary>The days-task entry: today's conditions with their progress from active_getconditionsum.</summary>
    [Fact]
    public void DaysTaskPaneShowsConditionProgress()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(104));
            string first = Commands.Run("show " + Days + "bar"), second = Commands.Run("show " + Days + "bar(Clone)");
            Assert.Contains("Label_1 label=\"登录3次\"", first);
            Assert.Contains("Label_2 label=\"3/3\"", first);
            Assert.Contains("Label_2 label=\"2/5\"", second);
        });
    }

    /// <summary>A reached condition is claimed: its gold is given and the row stamped; the unreached one only offers its screen.</summary>
    [Fact]
    public void ReachedConditionClaimedUnreachedNot()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            int gold;
            lock (w) gold = me.Gold;
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(104));
            Assert.Contains("label=\"前往\"", Commands.Run("show " + Days + "bar(Clone)/btn"));
            Commands.Run("click " + Days + "bar/btn");
            lock (w)
            {
                Assert.Equal(gold + 1000, me.Gold);
                Assert.Equal("{\"day1\":{\"condition1\":1}}", me.ActiveAwards[104]);
            }
            Assert.Contains("GameObject", Commands.Run("show " + Days + "bar"));
            Assert.Contains("is not active", Commands.Run("show " + Days + "bar/btn"));
        });
    }

    /// <summary>The daily quiz: today's questions, the first answered right and the second left; its score and gold given, the player ranked.</summary>
    [Fact]
    public void QuizAnsweredScoredAndRanked()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            int gold;
            lock (w) gold = me.Gold;
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(108));
            const string Quiz = Events + "Patterns/HldPatternQA/";
            Assert.Contains("label=\"开始答题\"", Commands.Run("show " + Quiz + "ans_btn"));
            Commands.Run("click " + Quiz + "ans_btn");
            Assert.Contains("Q1、1+1=?", Commands.Run("show " + Quiz + "Popup_ans/Label"));
            // The answers come shuffled: the right one is the row showing "2".
            int right = Enumerable.Range(0, 3).First(i => Commands.Run("show " + Quiz + "Popup_ans/ans_grid/" + i + "/label").Contains("label=\"2\""));
            Commands.Run("click " + Quiz + "Popup_ans/ans_grid/" + right);
            Commands.Run("click " + Quiz + "Popup_ans/btn_1");
            Assert.Contains("第2题（共2题）", Commands.Run("show " + Quiz + "Popup_ans/title"));
            Commands.Run("click " + Quiz + "Popup_ans/btn_1");
            Assert.Contains("score label=\"10\"", Commands.Run("show " + Quiz + "Popup_award"));
            lock (w)
            {
                Assert.Equal(gold + 100, me.Gold);
                Assert.Equal(10, me.QuizScore);
            }
            Assert.Contains("name label=\"Tester\"", Commands.Run("show " + Quiz + "rank/player_rank"));
        });
    }

    /// <summary>The quiz pane offers the quiz again while its window runs; the server refuses a second try the same day.</summary>
    [Fact]
    public void SecondQuizSameDayRefused()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            lock (w) { me.QuizDay = (int)(GameServer.World.Now / 86400); me.QuizScore = 20; }
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(108));
            Commands.Run("click " + Events + "Patterns/HldPatternQA/ans_btn");
            Assert.Contains("content label=\"Already answered today\"", Commands.Run("show " + Events.TrimEnd('/')));
            Assert.DoesNotContain("Q1", Commands.Run("show " + Events + "Patterns/HldPatternQA/Popup_ans"));
            lock (w) Assert.Equal(20, me.QuizScore);
        });
    }

    /// <summary>The guild boss ranking: opening the events screen refreshes it alone (active_getsome), so a score changed since login shows in its pane.</summary>
    [Fact]
    public void GuildBossRankingRefreshedOnOpen()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            lock (w) w.Guilds.Find(g => g.Id == me.GuildId).BossScore = 1500;
            Commands.Run("call " + Main + " OnHoliday");
            Assert.Equal("1500", ((LieMoWangZhe)GameActivityFactory.Instance.GetGameActivity(109)).myRank.score);
            // The list's rows may hold the activity drawn before the refresh came back: open the screen again.
            Commands.Run("click " + Events + "Black");
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(109));
            const string Rank = Events + "Patterns/HldPatternDemonHunter/rank/";
            string mine = Commands.Run("show " + Rank + "player_rank");
            Assert.Contains("name label=\"Vanguard\"", mine);
            Assert.Contains("score label=\"1500\"", mine);
            Assert.Contains("rank_sp sprite=1st", mine);
            Assert.Contains("score label=\"1500\"", Commands.Run("show " + Rank + "ScrollView_rank/WrapContent/item0"));
        });
    }

    /// <summary>A button-only entry: the demon challenge's button leads to its screen.</summary>
    [Fact]
    public void ButtonEntryLeadsToItsScreen()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(110));
            const string Pane = Events + "Patterns/HldPatternTextBtn/";
            Assert.Contains("2_contentLabel label=\"Demon challenge\"", Commands.Run("show " + Pane + "Panel/Table"));
            Commands.Run("click " + Pane + "btn");
            Assert.Equal(GScene.Devil, HelixSingleton<SceneMgr>.Instance.current);
        });
    }

    /// <summary>A stamina sale at rate 0 makes the next stamina purchase free; the sale is then used up and the next one costs its price.</summary>
    [Fact]
    public void StaminaSaleMakesOnePurchaseFree()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            const string Ap = Main + "/TopRight/ResourcesBar/topRitht/grid/Ap/value";
            lock (w)
            {
                w.Actives.Add(new GameServer.ActiveInfo { id = 111, active_type = 5, active_order = 11, active_name = "HldPatternText", json_info = "{\"rate\":0}",
                    start_time = (int)GameServer.World.Now - 60, end_time = (int)GameServer.World.Now + 86400 });
                me.NotifyFlags.Add("active");
            }
            Commands.Run("wait 16");
            Commands.Run("click " + Ap);
            Assert.Contains("第1次免费获得", Commands.Run("show " + Main));
            MainCityTests.Confirm();
            lock (w)
            {
                Assert.Equal(300, me.SysJewel);
                Assert.Equal(new[] { "0" }, me.ActiveStatus["5"]);
            }
            Commands.Run("click " + Ap);
            Assert.Contains("第2次购买花费100钻石", Commands.Run("show " + Main));
        });
    }

    /// <summary>A returning player's recall entry lists the recall activity alone; the events entry lists the rest.</summary>
    [Fact]
    public void RecallEntryListsRecallUse()
    {
        VipTests.Play("comeback01", false, (w, me) =>
        {
            Commands.Run("click " + Main + "/Left/Left/btn");
            Assert.Equal(new[] { 103 }, Listed);
            Assert.Contains("label=\"回归奖励\"", Commands.Run("show " + Events + "box"));
            Commands.Run("click " + Events + "Black");
            Commands.Run("call " + Main + " OnHoliday");
            Assert.DoesNotContain(103, Listed);
            Assert.Contains("label=\"活动\"", Commands.Run("show " + Events + "box"));
        });
    }

    /// <summary>Level rewards: the level-10 reward is claimed at level 12 and its gold and diamonds given; the level-15 one offers no claim.</summary>
    [Fact]
    public void LevelRewardClaimedOnlyWhenReached()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            int gold, jewel;
            lock (w) { gold = me.Gold; jewel = me.SysJewel; }
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(112));
            const string Rows = Events + "Patterns/HldPatternFund/Panel/Table/4_Grid_Task/";
            Assert.Contains("is not active", Commands.Run("show " + Rows + "bar(Clone)#2/btn"));
            Assert.Contains("Label_2 label=\"10/10\"", Commands.Run("show " + Rows + "bar(Clone)#1"));
            Commands.Run("click " + Rows + "bar(Clone)#1/btn");
            lock (w)
            {
                Assert.Equal(new[] { gold + 5000, jewel + 50 }, new[] { me.Gold, me.SysJewel });
                Assert.Equal(new[] { "10" }, me.ActiveStatus["14"]);
            }
            Assert.Contains("GameObject", Commands.Run("show " + Rows + "bar(Clone)#1"));
        });
    }

    /// <summary>Award boxes: 100 exp past the level cap opens a box, then 5 spring coins a red packet; each draw is given and what is left shown.</summary>
    [Fact]
    public void AwardBoxAndRedPacketOpen()
    {
        VipTests.Play("ally0001", false, (w, me) =>
        {
            const string Box = Events + "Patterns/HldPatternAwardBox/";
            int wealth;
            lock (w) wealth = me.Gold + me.SysJewel;
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(106));
            Assert.Contains("num label=\"250/100\"", Commands.Run("show " + Box + "num"));
            Commands.Run("click " + Box + "btn_search");
            Commands.Run("wait 5");
            Assert.Contains("num label=\"150/100\"", Commands.Run("show " + Box + "num"));
            Assert.Contains("btn_sure", Commands.Run("show " + Box + "Popup_getAward"));
            lock (w)
            {
                Assert.Equal(150, me.OverflowExp);
                Assert.Contains(me.Gold + me.SysJewel - wealth, new[] { 2000, 50 });
                wealth = me.Gold + me.SysJewel;
            }

            Commands.Run("click " + Row(107));
            Assert.Contains("num label=\"12/5\"", Commands.Run("show " + Box + "num"));
            Commands.Run("click " + Box + "btn_search");
            Assert.Contains("num label=\"7/5\"", Commands.Run("show " + Box + "num"));
            lock (w)
            {
                Assert.Equal(7, me.Items.Find(i => i.item_key == "600024").item_num);
                Assert.Contains(me.Gold + me.SysJewel - wealth, new[] { 3000, 80 });
            }
        });
    }
}
