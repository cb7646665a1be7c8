/*
 * Drives the daily screen, its achievement and challenge tabs and the month sign-in through typed
 * UI commands, then checks the game server world's player state. Each test starts through
 * TestGame.Play with an account and a body that gets the world and the player; some tests pass a
 * seed that sets the player's state before play. Commands.Run clicks, calls, waits and shows
 * objects by the scene paths built from the constants below, and "show" returns text that the
 * asserts search. Gold is read before a claim so that rewards can be checked as differences.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class DailyTests
{
    const string Base = TestGame.Base;
    const string Main = TestGame.Main;
    const string Daily = Base + "UI_Daily/";
    const string Tasks = Daily + "Daily/Scroll View/wrap/";
    const string Cells = Daily + "Achievement/ScrollView/wrap/";
    const string Sign = Base + "UI_DailyCheck/";
    const string Days = Sign + "Scroll View/Wrap Content/line0/";

    /// <summary>
    /// The scene manager's current scene, compared after a click to see where a button led.
    /// </summary>
    static GScene Current => HelixSingleton<SceneMgr>.Instance.current;

    /// <summary>
    /// Reads gold under the world's lock, as the other reads of world state here do.
    /// </summary>
    static int Gold(GameServer.World w, GameServer.Player p) { lock (w) return p.Gold; }

    /// <summary>
    /// A new player's stamina bought in the main city finishes a daily task: its notice opens the daily
    /// screen, where the task is claimed, then the first progress box; a "go" button opens the draw.
    /// </summary>
    [Fact]
    public void DailyTaskAndProgressBoxAreClaimed()
    {
        TestGame.Play("daily001", (w, me) =>
        {
            // Gives enough diamonds for the stamina purchase that the next click starts and the
            // confirm completes.
            lock (w) me.SysJewel = 300;
            Commands.Run("click " + Main + "/TopRight/ResourcesBar/topRitht/grid/Ap/value");
            TestGame.Confirm(Main);
            Assert.Contains("info label=\"购买体力1次\"", Commands.Run("show " + Base + "UI_Daily_Popup"));
            Commands.Run("click " + Base + "UI_Daily_Popup/info");
            Assert.Equal(GScene.DailyTask, Current);
            Assert.Contains("progress label=\"1/1\"", Commands.Run("show " + Tasks + "item0"));
            Assert.Contains("Label label=\"1000\"", Commands.Run("show " + Tasks + "item0/loots"));

            // Gold before both claims, so the rewards can be checked as one sum below.
            int gold = Gold(w, me);
            Commands.Run("click " + Tasks + "item0/btn");
            Commands.Run("wait 2");
            // The bottom bar reads 20 after the claim; the first progress box is then opened and
            // its reward popup closed.
            Assert.Contains("value label=\"20\"", Commands.Run("show " + Daily + "Daily/bottom"));
            Commands.Run("click " + Daily + "Daily/bottom/ProgressBar/box/0");
            Commands.Run("wait 2");
            Assert.Contains("Label label=\"5000\"", Commands.Run("show " + Daily + "PopupWindow_Reward/box/grid"));
            Commands.Run("click " + Daily + "PopupWindow_Reward/box/btn");
            Assert.Contains("box_2", Commands.Run("show " + Daily + "Daily/bottom/ProgressBar/box/0"));
            lock (w)
            {
                // Sorting by id keeps the check independent of list order: only the highest-id
                // task has status 1, and of the boxes only the first.
                Assert.Equal(new[] { 0, 0, 0, 1 }, me.DayTasks.OrderBy(t => t.taskid).Select(t => t.status));
                Assert.Equal(new[] { 1, 0, 0 }, me.DayProgress.OrderBy(b => b.progressid).Select(b => b.status));
                // 1000 comes from the task's loot and 5000 from the box, the two labels checked
                // above.
                Assert.Equal(gold + 1000 + 5000, me.Gold);
                Assert.Equal(250 + 10 + 10, me.SysJewel);
            }

            Commands.Run("click " + Tasks + "item2/btn");
            Assert.Equal(GScene.CardDraw, Current);
        }, newAccount: true);
    }

    /// <summary>A task done since login shows as done once the daily screen has fetched the day's tasks.</summary>
    [Fact]
    public void DailyScreenShowsTheFetchedTasks()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            // This is changed in the world after login, so the client can only show it by fetching
            // the day's tasks when the screen opens.
            lock (w) me.DayTasks.Find(t => t.taskid == 2).count = 1;
            // The main panel's gotoBlacksmith call is how these tests open the daily screen; the
            // wait lets the fetch come back.
            Commands.Run("call " + Main + " gotoBlacksmith");
            Commands.Run("wait 1");
            Assert.Contains("progress label=\"1/1\"", Commands.Run("show " + Tasks));
        });
    }

    /// <summary>The achievement tab: the level achievement's first stage is claimed and the row moves to its second stage.</summary>
    [Fact]
    public void AchievementStageIsClaimed()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + Main + " gotoBlacksmith");
            Commands.Run("wait 1");
            Commands.Run("click " + Daily + "tabs/2");
            // 12/10: the player is past the first stage's target, so the stage can be claimed.
            Assert.Contains("info_3 label=\"进度：12/10\"", Commands.Run("show " + Cells + "item0"));
            int gold = Gold(w, me);
            Commands.Run("click " + Cells + "item0/btn_receive");
            Commands.Run("wait 2");
            string row = Commands.Run("show " + Cells + "item0");
            Assert.Contains("title label=\"成长之路II\"", row);
            Assert.Contains("btn_goto", row);
            lock (w)
            {
                Assert.Equal(1, me.Achievements.Find(a => a.type == 1).progress);
                Assert.Equal(gold + 1000, me.Gold);
            }
        });
    }

    /// <summary>The challenge tab: a done challenge is claimed; one is swapped free, then one for 20 diamonds.</summary>
    [Fact]
    public void ChallengesAreClaimedAndRefreshed()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + Main + " gotoBlacksmith");
            Commands.Run("wait 1");
            Commands.Run("click " + Daily + "tabs/3");
            Commands.Run("click " + Cells + "item0/btn_receive");
            Commands.Run("wait 2");
            Assert.Contains("completed", Commands.Run("show " + Cells + "item0"));

            // No price is checked for this refresh; the next one, below, asks for 20 diamonds
            // before its confirm.
            Commands.Run("click " + Cells + "item1/btn_refresh");
            TestGame.Confirm(Daily);
            Assert.Contains("title label=\"冒险家\"", Commands.Run("show " + Cells + "item1"));
            Commands.Run("click " + Cells + "item2/btn_refresh");
            Assert.Contains("是否花费20钻石刷新挑战", Commands.Run("show " + Daily));
            TestGame.Confirm(Daily);
            Assert.Contains("title label=\"登塔者\"", Commands.Run("show " + Cells + "item2"));
            lock (w)
            {
                // After one claim and two refreshes, id 1 is kept with award 1, and ids 11 and 14
                // have been swapped in.
                Assert.Equal(new[] { 1, 11, 14 }, me.Challenges.Select(c => c.id));
                Assert.Equal(1, me.Challenges[0].award);
                Assert.Equal(280, me.SysJewel);
            }
        });
    }

    /// <summary>A paid refresh without the diamonds is refused by the world; the challenge stays.</summary>
    [Fact]
    public void PaidRefreshWithoutDiamondsIsRefused()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            // With one refresh already used, the next refresh is a paid one, and 10 diamonds is
            // below the 20 it asks.
            lock (w) { me.ChallengeRefreshTms = 1; me.SysJewel = 10; }
            Commands.Run("call " + Main + " gotoBlacksmith");
            Commands.Run("wait 1");
            Commands.Run("click " + Daily + "tabs/3");
            Commands.Run("click " + Cells + "item1/btn_refresh");
            TestGame.Confirm(Daily);
            Assert.Contains("title label=\"竞技新星\"", Commands.Run("show " + Cells + "item1"));
            lock (w) { Assert.Equal(2, me.Challenges[1].id); Assert.Equal(10, me.SysJewel); }
        });
    }

    /// <summary>Month sign-in: last month's days are gone when the screen opens; today's first day is signed, and the next day waits for tomorrow; a second sign today is refused by the world's check.</summary>
    [Fact]
    public void MonthDaySignedOnceADay()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + Main + " gotoMonthLogin");
            Commands.Run("wait 1");
            Assert.Contains("dailingqu", Commands.Run("show " + Days + "item (0)"));
            int gold = Gold(w, me);
            Commands.Run("click " + Days + "item (0)");
            Assert.Contains("yilingqu", Commands.Run("show " + Days + "item (0)"));
            Assert.DoesNotContain("dailingqu", Commands.Run("show " + Days + "item (1)"));
            List<string> signed;
            lock (w)
            {
                // The seed puts status 30's time 40 days back; its day count of 5 and box flag of
                // 1 are dropped, and today's sign leaves one day and the flag at 0.
                Assert.Equal(new[] { "1", "0" }, me.ActiveStatus["30"].Skip(1));
                Assert.Equal(gold + 5000, me.Gold);
                // A copy, so a later change to the live list would show up as a difference.
                signed = me.ActiveStatus["30"].ToList();
            }

            // The UI no longer offers the next day, so GetAward is called directly to let the
            // request reach the world, which refuses it.
            EngineHost.FindPath(Sign.TrimEnd('/')).GetComponent<MonthLoginPanel>().GetAward(1, 2);
            EngineHost.RunFor(1);
            Assert.Contains("Already signed in today", Commands.Run("show " + Base));
            lock (w) { Assert.Equal(signed, me.ActiveStatus["30"]); Assert.Equal(gold + 5000, me.Gold); }
        }, seed: p => p.ActiveStatus["30"] = new List<string> { (GameServer.World.Now - 18000 - 40 * 86400).ToString(), "5", "1" });
    }

    /// <summary>Month sign-in's first box, after seven days signed (the last today), is opened; the next box waits for day 14.</summary>
    [Fact]
    public void MonthBoxIsOpened()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + Main + " gotoMonthLogin");
            Commands.Run("wait 1");
            int jewels;
            lock (w) jewels = me.SysJewel;
            // Seven signed days reach the first box; the second box needs 14, so its click changes
            // nothing.
            Commands.Run("click " + Sign + "bottom/box (0)");
            Commands.Run("wait 2");
            Assert.Contains("Popup_result", Commands.Run("show " + Sign));
            Commands.Run("click " + Sign + "bottom/box (1)");
            Commands.Run("wait 2");
            lock (w)
            {
                // The day count stays 7, and the box flag goes from the seeded 0 to 1.
                Assert.Equal(new[] { "7", "1" }, me.ActiveStatus["30"].Skip(1));
                Assert.Equal(jewels, me.SysJewel);
            }
        }, seed: p => p.ActiveStatus["30"] = new List<string> { (GameServer.World.Now - 18000).ToString(), "7", "0" });
    }
}
