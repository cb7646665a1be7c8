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
            int[] before = Listed;
            Assert.Equal(new[] { 102, 101, 4101, 3201, 104, 112, 107, 108, 109, 110, 113, 114, 115, 116, 117, 118, 119, 123, 124, 125, 141, 131 }, before);
            Commands.Run("call " + Main + " OnHoliday");
            Assert.Contains("no object at", Commands.Run("show " + Rows + "bar(Clone)#" + (Listed.Length - 1)));
            lock (w)
            {
                w.Actives.Add(new GameServer.ActiveInfo { id = 105, active_type = 1, active_order = 11, active_name = "HldPatternText", content = "Summer festival",
                    start_time = (int)GameServer.World.Now - 60, end_time = (int)GameServer.World.Now + 86400 });
                me.NotifyFlags.Add("active");
            }
            Commands.Run("wait 16");
            Assert.Equal(before.Take(10).Append(105).Concat(before.Skip(10)), Listed);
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

    /// <summary>A reached condition is claimed: its gold is given and the row stamped; the unreached one only offers its screen; the days done claim the grand award.</summary>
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
            Commands.Run("click " + Events + "Patterns/HldPatternDaysTask/task_sum/task_show_btn");
            lock (w) Assert.Equal(("{\"day1\":{\"condition1\":1},\"award\":\"1\"}", gold + 1000 + 2000), (me.ActiveAwards[104], me.Gold));
        });
    }

    /// <summary>The daily quiz: today's questions, the first answered right and the second left; its score and gold given, the player ranked third behind two others, with that tier's reward.</summary>
    [Fact]
    public void QuizAnsweredScoredAndRanked()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            int gold;
            lock (w)
            {
                gold = me.Gold;
                foreach (var other in w.Players.Where(o => o != me).Take(2)) { other.QuizDay = (int)(GameServer.World.Now / 86400); other.QuizScore = 20; }
            }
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
            // Third, the player is shown the second tier's 50 diamonds, and the quiz is not offered again.
            Assert.Contains("Label label=\"50\"", Commands.Run("show " + Quiz + "awards"));
            Assert.Contains("label=\"已答题\"", Commands.Run("show " + Quiz + "ans_btn"));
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

    /// <summary>The guild boss ranking: opening the events screen refreshes it alone (active_getsome), so a score changed since login shows in its pane, with its rank's rewards.</summary>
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
            Assert.Contains("Label label=\"30000\"", Commands.Run("show " + Events + "Patterns/HldPatternDemonHunter/awards"));
            Assert.Contains("score label=\"1500\"", Commands.Run("show " + Rank + "ScrollView_rank/WrapContent/item0"));
            Commands.Run("click " + Rank + "player_rank/i_btn");
            Assert.Contains("Label label=\"25000\"", Commands.Run("show " + Events + "Patterns/HldPatternDemonHunter/Popup_GuildAward/Scroll View/WrapContent/1/items"));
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

    /// <summary>A progress bar: the reached condition is claimed and fills half the bar; the half box is then opened, the full one refused.</summary>
    [Fact]
    public void ProgressBarConditionThenBoxClaimed()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            const string Bar = Events + "Patterns/HldPatternProgressBar/Panel/Table/";
            const string Boxes = Bar + "3_Bar_Percent/percent_boxs/";
            int gold, jewel;
            lock (w) { gold = me.Gold; jewel = me.SysJewel; }
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(113));
            Assert.Contains("box_unget", Commands.Run("show " + Boxes + "percent_box"));
            Commands.Run("click " + Bar + "4_Grid_Percent/bar/btn");
            Assert.Contains("progressbar value=0.5", Commands.Run("show " + Bar + "3_Bar_Percent"));
            Assert.Contains("box_canGet", Commands.Run("show " + Boxes + "percent_box"));
            Commands.Run("click " + Boxes + "percent_box");
            Commands.Run("wait 2");
            Commands.Run("click " + Events + "Popup_ItemBox/box/btn");
            Assert.Contains("box_alredyGet", Commands.Run("show " + Boxes + "percent_box"));
            Commands.Run("click " + Boxes + "percent_box(Clone)");
            Commands.Run("wait 2");
            Commands.Run("click " + Events + "Popup_ItemBox/box/btn");
            Assert.Contains("content label=\"Not reached yet\"", Commands.Run("show " + Events.TrimEnd('/')));
            lock (w)
            {
                Assert.Equal(new[] { gold + 2000, jewel + 20 }, new[] { me.Gold, me.SysJewel });
                Assert.Equal("{\"condition1\":1,\"percent1\":1}", me.ActiveAwards[113]);
            }
        });
    }

    /// <summary>The first top-up pane offers only the VIP screen while unpaid; a recharge the test marks paid makes its reward claimable and given.</summary>
    [Fact]
    public void FirstTopUpClaimableOnlyOncePaid()
    {
        VipTests.Play("firstpay01", true, (w, me) =>
        {
            const string Task = Events + "Patterns/HldPatternFund/Panel/Table/4_Grid_Task/bar/";
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(116));
            Assert.Contains("btn_2", Commands.Run("show " + Task));
            Assert.Contains("is not active", Commands.Run("show " + Task + "btn"));
            Commands.Run("click " + Task + "btn_2");
            Commands.Run("click " + TestGame.Base + "UI_VIP/library/Items/Scroll View/WrapContent/1/btn");
            Commands.Run("wait 3");
            int gold;
            lock (w) { gold = me.Gold; Assert.True(w.MarkPaid(w.Orders.Single().OrderId)); }
            Commands.Run("wait 16");
            Commands.Run("call " + TestGame.Base + "UI_VIP OnBack");
            Commands.Run("click " + Row(116));
            Commands.Run("click " + Task + "btn");
            lock (w)
            {
                Assert.Equal(gold + 10000, me.Gold);
                Assert.Equal(new[] { "1" }, me.ActiveStatus["17"]);
            }
        });
    }

    /// <summary>The sign-ins: the newbie and the daily one each give their first day; the next day's cell offers nothing the same day.</summary>
    [Fact]
    public void SignInsGiveOneDayADay()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            const string Cells = Events + "Patterns/HldPatternDaySign/ScrollView_Sign/Grid/";
            int gold;
            lock (w) gold = me.Gold;
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(117));
            Assert.Contains("Label_2", Commands.Run("show " + Cells + "item (0)"));
            Commands.Run("click " + Cells + "item (0)");
            Commands.Run("click " + Cells + "item (0)(Clone)#0");
            Assert.Contains("lingqu", Commands.Run("show " + Cells + "item (0)"));
            Commands.Run("click " + Row(119));
            Commands.Run("click " + Cells + "item (0)");
            lock (w)
            {
                Assert.Equal(gold + 800 + 500, me.Gold);
                Assert.Equal("1", me.ActiveStatus["18"][1]);
                Assert.Equal("1", me.ActiveStatus["43"][2]);
            }
        });
    }

    /// <summary>Puts the world in the time zone (whole minutes, within 12 hours of UTC) where it is now about hour o'clock.</summary>
    static void At(GameServer.World w, double hour) => w.TimezoneOffset = ((int)(hour * 3600 - GameServer.World.Now % 86400) + 86400 * 3 / 2) % 86400 / 60 * 60 - 43200;

    const string Slots = Events + "Patterns/HldPatternDayAP/Button_Time/";

    /// <summary>Daily stamina at 18:30: the open slot is taken free, the morning one made up for 2000 gold after a confirm, the evening one not offered.</summary>
    [Fact]
    public void DailyStaminaTakenOrMadeUp()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            int gold, ap;
            lock (w) { gold = me.Gold; ap = me.Ap; }
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(118));
            Assert.Contains("is not active", Commands.Run("show " + Slots + "3/btn"));
            Commands.Run("click " + Slots + "2/btn");
            Assert.Contains("lingqu", Commands.Run("show " + Slots + "2/item"));
            Commands.Run("click " + Slots + "1/btn_2");
            Assert.Contains("第1次补领需花费2000金币", Commands.Run("show " + Events.TrimEnd('/')));
            TestGame.Confirm(Events);
            lock (w)
            {
                Assert.Equal(new[] { gold - 2000, ap + 120 }, new[] { me.Gold, me.Ap });
                Assert.Equal(new[] { "1", "1", "0", "1" }, me.ActiveStatus["19"].Skip(1));
            }
        }, before: w => At(w, 18.5));
    }

    /// <summary>A make-up the player can't pay for is refused: no stamina given, the slot left open.</summary>
    [Fact]
    public void MakeUpWithoutGoldRefused()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Row(118));
            Commands.Run("click " + Slots + "1/btn_2");
            TestGame.Confirm(Events);
            Assert.Contains("金币不足", Commands.Run("show " + Events.TrimEnd('/')));
            lock (w)
            {
                Assert.Equal(new[] { 1000, me.MaxAp }, new[] { me.Gold, me.Ap });
                Assert.Equal("0", me.ActiveStatus["19"][1]);
            }
        }, before: w => At(w, 14.5), seed: p => p.Gold = 1000);
    }

    /// <summary>A cultivate discount of half the skill cost for the swordsman: the skill screen shows the lower price and the server takes it.</summary>
    [Fact]
    public void CultivateDiscountHalvesSkillPrice()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            const string Detail = TestGame.Base + "UI_CardDetail/";
            int gold;
            lock (w) gold = me.Gold;
            Commands.Run("call " + Main + " OnCard");
            Commands.Run("click " + TestGame.Base + "UI_CardPackage/CardPackageList/Scroll View/Grid/0/2");
            Commands.Run("call " + Detail + " OnSkill");
            Assert.Contains("price label=\"125\"", Commands.Run("show " + Detail + "SkillPanel/skillList"));
            Commands.Run("click " + Detail + "SkillPanel/skillList/btn");
            lock (w) Assert.Equal(gold - 125, me.Gold);
        }, before: w => w.Actives.Add(new GameServer.ActiveInfo { id = 120, active_type = 29, json_info = "{\"reduction\":\"50401,0,50,0\"}",
            start_time = (int)GameServer.World.Now - 60, end_time = (int)GameServer.World.Now + 86400 }));
    }
}
