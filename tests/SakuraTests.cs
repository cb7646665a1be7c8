/*
 * Drives the client UI with text commands against a live game server to check the Sakura activity:
 * opening its map from the events screen, fighting a map stage, buying from the map's shop with
 * Sakura coins, and the locked, lost and won challenge nodes. Each test edits the logged-in player
 * through Play's seed before the client starts. The job then walks the UI with click, call, show
 * and wait commands. Last, it checks the player's server-side state under a lock on the world,
 * which it shares with the server. Every job calls OpenSakuraMap first, because each path it uses
 * afterwards lies under the map screen.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Classes in the same xUnit collection never run in parallel, so these tests get the engine to
/// themselves.
/// </summary>
[Collection("engine")]
public class SakuraTests
{
    const string Events = TestGame.Base + "UI_Events/";
    const string Map = TestGame.Base + "UI_Map/";
    /// <summary>
    /// Stage nodes are named by number (1, 2) and challenge nodes by letter (A, B), as the tests
    /// click them.
    /// </summary>
    const string Nodes = Map + "Panel/map/1-10/";
    const string Window = Map + "SakuraChallengeWindow/";
    const string Shop = Map + "UI_Shop";
    const string Coins = Map + "topRitht/grid/SakuraCoin";

    /// <summary>The tester (level 12, fights from a fixed seed, seeded as the test asks) logs in while the Sakura activity runs.</summary>
    static void Play(Action<Player> seed, Action<World, Player> job) =>
        TestGame.Play("tester01", job, seed: me => { me.Stage.Dice = new System.Random(7); seed?.Invoke(me); });

    /// <summary>
    /// Replaces any record the stage had; the tests treat a star above zero as cleared, and
    /// challenge A opens once 1_10_1 has one.
    /// </summary>
    static void Stars(Player p, string stage, int star) => p.Stage.Records[stage] = new StageState.Record { Star = star };

    /// <summary>
    /// Adds a new stack of item 600022, the key every test here reads back as the Sakura coin
    /// balance.
    /// </summary>
    static void Coin(Player p, int n) => p.Items.Add(new ItemOne { item_key = "600022", item_type = 3, item_num = n });

    /// <summary>The events screen's Sakura pane and its button, to the Sakura map.</summary>
    static void OpenSakuraMap()
    {
        Commands.Run("call " + TestGame.Main + " OnHoliday");
        // The events grid names its first row bar and later rows bar(Clone)#0, #1 and so on, so
        // activity 123 at index 2 is clicked as bar(Clone)#1.
        int i = Array.IndexOf(GameActivityFactory.Instance.gameActivities.Select(a => a.id).ToArray(), 123);
        Commands.Run("click " + Events + "Scroll View/Grid/" + (i == 0 ? "bar" : "bar(Clone)#" + (i - 1)));
        // Checking the pane's button label before clicking it makes a wrong bar fail here, not on
        // some later path.
        Assert.Contains("Label label=\"挑战\"", Commands.Run("show " + Events + "Patterns/HldPatternTextBtn/btn"));
        Commands.Run("click " + Events + "Patterns/HldPatternTextBtn/btn");
        Commands.Run("wait 2");
    }

    /// <summary>The Sakura pane leads to the chapter map's type 10; its first stage is fought (pve_fighting → battle → pve_fightingresult), and the next one opens.</summary>
    [Fact]
    public void SakuraEntryShowsItsMapAndFightsAStage()
    {
        Play(null, (w, me) =>
        {
            // AP and gold are read before the fight so the checks can compare differences.
            int ap = me.Ap, gold = me.Gold;
            OpenSakuraMap();
            string map = Commands.Run("show " + Map + "Panel");
            Assert.Contains("Label label=\"樱花征途1\"", map);
            Assert.Contains("btn_shop", map);
            Assert.Contains("1-10", map);
            Commands.Run("click " + Nodes + "1/node");
            Assert.Contains("name label=\"樱花1\"", Commands.Run("show " + Map + "UI_MapStage/yellow_window"));
            // The handler is called directly rather than clicked, and the battle scene must be
            // active at once.
            Commands.Run("call " + Map + "UI_MapStage/yellow_window/btn_2 onChallengeStage");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 40");
            string reward = Commands.Run("show UI Root/BattleRewardPanel");
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");
            // The tuple checks the star record and the AP in one assert; the stage costs 6 AP, so
            // 30 before means 24 after.
            lock (w) Assert.Equal((true, ap - 6), (me.Stage.Records["1_10_1"].Star > 0, me.Ap));
            // The reward panel's first entry must equal the gold actually gained, read after the
            // result was applied.
            Assert.Contains("0 label=\"" + (me.Gold - gold) + "\"", reward);
            // Node 2 opens its window only because stage 1 was just cleared.
            Commands.Run("click " + Nodes + "2/node");
            Assert.Contains("name label=\"樱花2\"", Commands.Run("show " + Map + "UI_MapStage/yellow_window"));
        });
    }

    /// <summary>The Sakura map's shop (201): an item bought for Sakura coins, the coins taken and shown.</summary>
    [Fact]
    public void SakuraShopSellsForCoins()
    {
        // With 40 coins and a price of 30, the buy leaves 10 coins, and item 1105 goes from 1 to
        // 9.
        Play(p => Coin(p, 40), (w, me) =>
        {
            OpenSakuraMap();
            Commands.Run("click " + Map + "Panel/btn_shop");
            Commands.Run("wait 5");
            Commands.Run("click " + Shop + "/rightbox/library/records/Scroll View/WrapContent/20101");
            Commands.Run("call " + Shop + " BuyShopItem");
            // The resource bar shows the client's new balance; the locked check confirms the
            // server's.
            Assert.Contains("value label=\"10\"", Commands.Run("show " + Coins));
            lock (w) Assert.Equal((10, 9), (me.Items.Single(i => i.item_key == "600022").item_num, me.Items.Single(i => i.item_key == "1105").item_num));
        });
    }

    /// <summary>Too few Sakura coins for the item: the shop's tip, and nothing is sent.</summary>
    [Fact]
    public void SakuraShopRefusesWithoutCoins()
    {
        // 20 coins is below the price of 30 paid in the shop test above, so the buy must be
        // refused.
        Play(p => Coin(p, 20), (w, me) =>
        {
            OpenSakuraMap();
            Commands.Run("click " + Map + "Panel/btn_shop");
            Commands.Run("wait 5");
            Commands.Run("click " + Shop + "/rightbox/library/records/Scroll View/WrapContent/20101");
            Commands.Run("call " + Shop + " BuyShopItem");
            // Trimming the slash shows the map root itself, where the tip label is placed.
            Assert.Contains("content label=\"樱花币不足\"", Commands.Run("show " + Map.TrimEnd('/')));
            lock (w) Assert.Equal((20, 1), (me.Items.Single(i => i.item_key == "600022").item_num, me.Items.Single(i => i.item_key == "1105").item_num));
        });
    }

    /// <summary>Challenge B before its key stage (the map's last elite stage) is cleared: a tip naming that stage, and no window.</summary>
    [Fact]
    public void LockedChallengeNamesItsKeyStage()
    {
        // Only 1_10_1 is cleared, which opens A but leaves B's key stage uncleared.
        Play(p => Stars(p, "1_10_1", 3), (w, me) =>
        {
            OpenSakuraMap();
            Commands.Run("click " + Nodes + "B");
            Assert.Contains("content label=\"通关樱花2后解锁\"", Commands.Run("show " + Map.TrimEnd('/')));
            // A null path shows the challenge window was never created.
            Assert.Null(EngineHost.FindPath(Window));
        });
    }

    /// <summary>A lost challenge gives nothing and keeps no heroes out; it stays open.</summary>
    [Fact]
    public void LostChallengeStaysOpen()
    {
        // Setting every hero to level 1 makes the seeded battle a loss, while 1_10_1 still unlocks
        // A.
        Play(p => { Stars(p, "1_10_1", 3); p.Heroes.ForEach(h => h.lv = 1); }, (w, me) =>
        {
            int gold = me.Gold;
            OpenSakuraMap();
            Commands.Run("click " + Nodes + "A");
            Commands.Run("click " + Window + "btnFormation");
            Commands.Run("click " + Window + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50401");
            // HideSelf closes the formation view and returns to the window's fight button.
            Commands.Run("call " + Window + "UI_Formation HideSelf");
            Commands.Run("click " + Window + "btnFight");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 60");
            // After a loss the client is back on Main without the reward panel being clicked.
            Assert.Equal("Main", EngineHost.ActiveScene);
            // A loss writes no record for 1_11_1, pays no gold and keeps no hero in SakuraHeroes.
            lock (w) Assert.Equal((false, gold, 0), (me.Stage.Records.ContainsKey("1_11_1"), me.Gold, me.Stage.SakuraHeroes.Count));
            Commands.Run("click " + Nodes + "A");
            // The window opens again, so a loss does not use up the challenge.
            Assert.Contains("name label=\"交流赛A\"", Commands.Run("show " + Window));
        });
    }

    /// <summary>Challenge A (its key stage cleared): pve_sakurachallengeshowstage, a team picked, the battle, pve_sakurachallengefightingresult; then it is done.</summary>
    [Fact]
    public void SakuraChallengeFoughtOnce()
    {
        Play(p => Stars(p, "1_10_1", 3), (w, me) =>
        {
            int gold = me.Gold;
            OpenSakuraMap();
            Commands.Run("click " + Nodes + "A");
            Assert.Contains("name label=\"交流赛A\"", Commands.Run("show " + Window));
            Commands.Run("click " + Window + "btnFormation");
            // Each of the four cards is clicked into the team in turn.
            foreach (var card in new[] { "50602", "30501", "50102", "50401" })
                Commands.Run("click " + Window + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + card);
            Commands.Run("call " + Window + "UI_Formation HideSelf");
            Commands.Run("click " + Window + "btnFight");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 40");
            string reward = Commands.Run("show UI Root/BattleRewardPanel");
            // The challenge win pays 800 gold, shown as the panel's first entry.
            Assert.Contains("0 label=\"800\"", reward);
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");
            Assert.Contains("value label=\"50\"", Commands.Run("show " + Coins));
            Commands.Run("click " + Nodes + "A");
            // A second click on A gives the already-challenged tip instead of the window.
            Assert.Contains("content label=\"本期已挑战\"", Commands.Run("show " + Map.TrimEnd('/')));
            lock (w)
            {
                Assert.Equal((gold + 800, 50), (me.Gold, me.Items.Single(i => i.item_key == "600022").item_num));
                // Both lists are sorted so that order does not matter: SakuraHeroes must hold
                // exactly the player's hero ids.
                Assert.Equal(me.Heroes.Select(h => h.heroid).OrderBy(h => h), me.Stage.SakuraHeroes.OrderBy(h => h));
            }
        });
    }
}
