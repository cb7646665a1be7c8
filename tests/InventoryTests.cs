/*
 * Drives the bag and card-exchange screens with text commands, then checks the server's copy of
 * the player. Each test hands Play a job that gets the world and the player, and it may also pass
 * an action that edits the player first. The job clicks and types through UI paths built from the
 * constants below, then reads server state inside lock (w). Held adds up an item's stacks, so the
 * checks don't depend on how stacks are split.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time, so these tests never share the engine with
/// another test in "engine".
/// </summary>
[Collection("engine")]
public class InventoryTests
{
    const string Bag = TestGame.Base + "UI_Inventory/";
    /// <summary>
    /// Cells in the first row of the bag grid are named by index, so Cells + "1" is the second cell
    /// of that row.
    /// </summary>
    const string Cells = Bag + "Left/Scroll View/wrap/row_0/";
    const string Exchange = TestGame.Base + "UI_CardDraw/DrawUI/Camera/UI_CardDraw/DrawPanel/ExchangePanel/";

    /// <summary>Logs tester01 in (the world's seasoned player, with the bag kit), reaches the main city, then plays the job.</summary>
    static void Play(Action<GameServer.World, GameServer.Player> job, Action<GameServer.Player> before = null) =>
        TestGame.Play("tester01", job, seed: before);

    /// <summary>
    /// Each line goes to Commands.Run in order, and the outputs are joined, so a Contains check can
    /// look at the text of a whole sequence.
    /// </summary>
    static string Run(params string[] lines) => string.Concat(lines.Select(Commands.Run));

    /// <summary>
    /// Adds item_num over every stack with the key, so stacks of 3 and 2 give 5, and no stack gives
    /// 0.
    /// </summary>
    static int Held(GameServer.Player p, string key) => p.Items.Where(i => i.item_key == key).Sum(i => i.item_num);

    /// <summary>
    /// The shop opens first, and its grid entry t4 leads on to the exchange panel that the Exchange
    /// paths point into.
    /// </summary>
    static void OpenExchange() => Run("call " + TestGame.Main + " OnShopMain", "click " + TestGame.Main + "/ShopLibrary/Scroll View/grid/t4");

    /// <summary>The bag: equipment sold and broken down, a gold box and a hero contract used, an album viewed, old badges sold.</summary>
    [Fact]
    public void BagSellsBreaksDownAndUsesItems()
    {
        Play((w, me) =>
        {
            int gold = me.Gold;
            // Quantity 2 is typed into the sell popup, so two pieces of equipment are sold here;
            // this matches the 2 * 50 in the gold check below.
            Run("call " + TestGame.Main + " OnPackage", "click " + Bag + "Left/tab/5", "click " + Cells + "1", "click " + Bag + "Right/tag_1/btn_2",
                "type " + Bag + "Popup_1/Label_3 2", "click " + Bag + "Popup_1/btn_2");
            Assert.Contains("Label_1 label=\"铁剑\"", Run("show " + Bag + "Right"));
            Run("click " + Bag + "Right/tag_1/btn_1", "click " + Bag + "Popup_2/btn_2");
            Assert.Contains("Label label=\"1\"", Run("show " + Bag + "Popup_3/items/0"));
            Assert.Contains("这里还什么都没有哦", Run("show " + Bag + "UI_PopupLULU"));

            Run("click " + Bag + "Left/tab/2", "click " + Cells + "1", "click " + Bag + "Right/tag_1/btn_3");
            Assert.Contains("num label=\"2\"", Run("show " + Cells + "1"));
            // Skip is called on the AVG prefab before util_card_show is read for the new hero.
            Run("click " + Cells + "2", "click " + Bag + "Right/tag_1/btn_3", "call " + TestGame.Base + "PrefabAVG_jp Skip");
            Assert.Contains("hero texture=30201", Run("show " + TestGame.Base + "util_card_show"));
            // The client's PlayerData must also hold the card, not only the server's hero list
            // checked at the end.
            Assert.Contains(PlayerData.Instance.cards, c => c.typeId == 30201);

            Run("click " + Bag + "Left/tab/3", "click " + Cells + "0", "click " + Bag + "Right/tag_1/btn_4");
            Assert.Contains("card texture=card_", Run("show " + Bag + "UI_Inventory_View(Clone)"));
            // The view popup is closed through its black backdrop before cell 1 of the third tab
            // is picked and two of it are sold.
            Run("click " + Bag + "UI_Inventory_View(Clone)/black", "click " + Cells + "1", "click " + Bag + "Right/tag_1/btn_2",
                "type " + Bag + "Popup_1/Label_3 2", "click " + Bag + "Popup_1/btn_2");
            Assert.Contains("num label=\"3\"", Run("show " + Cells + "1"));
            lock (w)
            {
                // The expected gold is the start, plus 2 × 50 for the first sale, plus 1000, plus
                // 2 × 15 for the second sale: a start of 60000 would give 61130.
                Assert.Equal(gold + 2 * 50 + 1000 + 2 * 15, me.Gold);
                Assert.Empty(me.Equips);
                Assert.Equal(21, Held(me, "1301"));
                Assert.Equal(2, Held(me, "500028"));
                Assert.Equal(3, Held(me, "600002"));
                Assert.Contains(me.Heroes, h => h.card_key == "30201");
            }
        });
    }

    /// <summary>A custom card pack lists its three heroes and turns into the one chosen.</summary>
    [Fact]
    public void CustomCardPackBecomesTheChosenHero()
    {
        Play((w, me) =>
        {
            Run("call " + TestGame.Main + " OnPackage", "click " + Bag + "Left/tab/2", "click " + Cells + "3", "click " + Bag + "Right/tag_1/btn_3");
            string list = Run("show " + TestGame.Base + "UI_Inventory_Card/CardPanel");
            Assert.Contains("name label=\"银翼骑士\"", list);
            Assert.Contains("name label=\"天穹圣女\"", list);
            Run("click " + TestGame.Base + "UI_Inventory_Card/CardPanel/0/item_2", "click " + TestGame.Base + "UI_Inventory_Card/btn_2", "call " + TestGame.Base + "PrefabAVG_jp Skip");
            Assert.Contains("hero texture=20501", Run("show " + TestGame.Base + "util_card_show"));
            // The pack's cell becomes inactive, which shows its stack was used up; the server
            // check of 500201 below agrees.
            Assert.Contains("3 is not active", Run("show " + Cells + "3"));
            lock (w)
            {
                Assert.Contains(me.Heroes, h => h.card_key == "20501");
                Assert.Equal(0, Held(me, "500201"));
            }
        });
    }

    /// <summary>The card exchange: two spare gold cards buy the first entry's hero, then a free refresh brings the next entries.</summary>
    [Fact]
    public void CardExchangeTradesSpareCardsForAHero()
    {
        Play((w, me) =>
        {
            OpenExchange();
            Assert.Contains("card texture=20301", Run("show " + Exchange + "window_1/card_1"));
            string picker = Exchange + "window_2/Formation/Buttom/Container/Scroll View/WrapContent/";
            // Card_1's offer is taken by picking 50401 and 50602 in the formation picker, then
            // pressing exchange.
            Run("click " + Exchange + "window_1/card_1", "click " + picker + "50401", "click " + picker + "50602", "click " + Exchange + "window_2/info_2/exchange_btn");
            Assert.Contains("见习剑士(×1)", Run("show " + Exchange + "window_2/exchange_confirm_panel"));
            Run("click " + Exchange + "window_2/exchange_confirm_panel/sure_btn", "call " + TestGame.Base + "PrefabAVG_jp Skip", "click " + Exchange + "window_2/exchange_get_panel/sure_btn");
            Assert.Contains("done", Run("show " + Exchange + "window_1/card_1"));
            lock (w)
            {
                Assert.Contains(me.Heroes, h => h.card_key == "20301");
                // 50401 still has 2 left, so only one copy of it went into the trade, while 50602
                // is gone altogether.
                Assert.Equal(2, me.Cards.Find(c => c.card_key == "50401").card_num);
                Assert.DoesNotContain(me.Cards, c => c.card_key == "50602");
            }

            // The first refresh is marked free; after it is used, the cost label reads 20.
            Assert.Contains("Cost label=\"免费\"", Run("show " + Exchange + "window_1"));
            Run("click " + Exchange + "window_1/btn", "click " + TestGame.Base + "UI_CardDraw/是否免费刷新兑换列表？/btns/btn_ok");
            Assert.Contains("card texture=20101", Run("show " + Exchange + "window_1/card_1"));
            Assert.Contains("Cost label=\"20\"", Run("show " + Exchange + "window_1"));
        });
    }

    /// <summary>With the free refresh used and no diamonds, a paid refresh is refused and the offer stays.</summary>
    [Fact]
    public void PaidRefreshWithoutDiamondsIsRefused()
    {
        Play((w, me) =>
        {
            OpenExchange();
            Run("click " + Exchange + "window_1/btn", "click " + TestGame.Base + "UI_CardDraw/是否花费20钻石刷新兑换列表？/btns/btn_ok");
            Assert.Contains("Not enough diamonds", Run("show " + TestGame.Base));
            Assert.Contains("card texture=20301", Run("show " + Exchange + "window_1/card_1"));
            // BuyTms stays 0, so the refused refresh is not counted.
            lock (w) Assert.Equal(0, me.Exchange.BuyTms);
        }, me =>
        {
            // The player has no diamonds, so the 20-diamond refresh can't be paid for.
            me.SysJewel = 0;
            // The day is kept in whole days: Now divided by 86400, so 172800 gives day 2.
            me.Exchange.Day = GameServer.World.Now / 86400;
        });
    }

    /// <summary>Badges sold elsewhere meanwhile: selling more than the server holds is refused, and nothing changes.</summary>
    [Fact]
    public void SellingMoreThanHeldIsRefused()
    {
        Play((w, me) =>
        {
            int gold = me.Gold;
            Run("call " + TestGame.Main + " OnPackage", "click " + Bag + "Left/tab/3", "click " + Cells + "1");
            // The server count drops to 1 after the bag has drawn the cell, so the client still
            // believes 5 are held and lets 3 be typed.
            lock (w) me.Items.Find(i => i.item_key == "600002").item_num = 1;
            Run("click " + Bag + "Right/tag_1/btn_2", "type " + Bag + "Popup_1/Label_3 3", "click " + Bag + "Popup_1/btn_2");
            Assert.Contains("Not enough items", Run("show " + TestGame.Base));
            // After the refusal the cell still shows the client's old 5, while the server keeps 1.
            Assert.Contains("num label=\"5\"", Run("show " + Cells + "1"));
            lock (w)
            {
                Assert.Equal(1, Held(me, "600002"));
                Assert.Equal(gold, me.Gold);
            }
        });
    }
}
