/*
 * Checks the card draw, the shop tabs and the sponsor screen from end to end. Each test logs in
 * through Play and may edit the player first. It then drives the client with call, click, show and
 * wait commands, and compares the labels shown with the player's server state under a lock on the
 * world. A confirmation dialog is reached by a path segment equal to its prompt text, and
 * btns/btn_ok under it confirms. Diamond balances are read through TestGame.Jewels, and the
 * expected numbers start from 300 diamonds and 60000 gold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Classes in this xUnit collection never run in parallel with each other.
/// </summary>
[Collection("engine")]
public class ShopTests
{
    const string Draw = TestGame.Base + "UI_CardDraw";
    const string DrawUI = Draw + "/DrawUI/Camera/UI_CardDraw/";
    const string Shop = TestGame.Base + "UI_Shop";
    /// <summary>
    /// Each row is named by its item id, so Rows plus "10201" addresses that item's row.
    /// </summary>
    const string Rows = Shop + "/rightbox/library/records/Scroll View/WrapContent/";
    const string Sponsor = TestGame.Base + "UI_Zanzhu/";

    /// <summary>Logs in as the seeded tester01 (level 12, 300 diamonds, 60000 gold) against a fresh stand-in, then runs the job in the main city.</summary>
    static void Play(Action<GameServer.World, GameServer.Player> job, Action<GameServer.Player> before = null) =>
        TestGame.Play("tester01", job, seed: before);

    /// <summary>A ten draw: confirmed, paid, skipped; the result shows the ten cards the stand-in gave; the share pays its reward once.</summary>
    [Fact]
    public void TenDrawShowsTheCardsDrawnAndSharesOnce()
    {
        Play((w, me) =>
        {
            int heroes, cards;
            // The hero count and total card copies are read before the draw, so new heroes can
            // later be told apart from copies.
            lock (w) { heroes = me.Heroes.Count; cards = me.Cards.Sum(c => c.card_num); }
            Commands.Run("call " + TestGame.Main + " OnCardDraw");
            // Ten draws cost 270, so the 300 diamonds drop to 30.
            Assert.Contains("Label label=\"270\"", Commands.Run("show " + DrawUI + "DrawPanel/Pubs/pub1_Shop_1"));
            Commands.Run("call " + Draw + " Draw10");
            Commands.Run("click " + Draw + "/消耗270钻石进行10次招募？/btns/btn_ok");
            Commands.Run("wait 3");
            // Skipping the animation brings up the filled result popup.
            Commands.Run("click " + Draw + "/DrawAni/skip");
            string result = Commands.Run("show " + DrawUI + "DrawResult/PopopWindow_DrawTen");
            Assert.Equal(30, TestGame.Jewels(w, me));
            Assert.Contains("Cost label=\"30/270\"", result);
            lock (w)
            {
                // Each line holding hero texture= gives a card key after the '='; exactly ten must
                // be shown.
                var shown = result.Split('\n').Where(l => l.Contains("hero texture=")).Select(l => l.Split('=')[1].Trim()).ToList();
                Assert.Equal(10, shown.Count);
                // Shown keys the player already owned are dropped, since those come back as
                // copies; the rest must match the new heroes' keys, both sorted.
                Assert.Equal(me.Heroes.Skip(heroes).Select(h => h.card_key).OrderBy(k => k), shown.Distinct().Where(k => !me.Heroes.Take(heroes).Any(h => h.card_key == k)).OrderBy(k => k));
                // Each card that made no new hero adds one copy: with 3 new heroes, the card total
                // rises by 7.
                Assert.Equal(cards + 10 - (me.Heroes.Count - heroes), me.Cards.Sum(c => c.card_num));
            }
            // Sharing the result raises the balance from 30 to 50, a reward of 20.
            Commands.Run("click " + DrawUI + "DrawResult/PopopWindow_DrawTen/btn_3");
            Assert.Equal(50, TestGame.Jewels(w, me));
            // Cost (1) no longer appears in the popup after the share.
            Assert.DoesNotContain("Cost (1)", Commands.Run("show " + DrawUI + "DrawResult/PopopWindow_DrawTen"));
        });
    }

    /// <summary>A free single draw ends on its animation's event; the pool then counts down to the next free one.</summary>
    [Fact]
    public void FreeSingleDrawEndsOnItsAnimationAndCountsDown()
    {
        Play((w, me) =>
        {
            int heroes;
            var cards = new Dictionary<string, int>();
            // Each card key's count is copied so that the one that changes can be found.
            lock (w) { heroes = me.Heroes.Count; me.Cards.ForEach(c => cards[c.card_key] = c.card_num); }
            Commands.Run("call " + TestGame.Main + " OnCardDraw");
            Commands.Run("call " + Draw + " Draw1");
            Commands.Run("wait 3");
            // Calling the animation's AniOver event ends the single draw without waiting for the
            // animation.
            Commands.Run("call " + Draw + "/DrawAni/draw1Ani AniOver");
            string card;
            // The drawn card is the newest hero if the hero count grew, or else the one card whose
            // count changed; keys absent before count as 0, and Single throws if none or several
            // changed.
            lock (w) card = me.Heroes.Count > heroes ? me.Heroes.Last().card_key : me.Cards.Single(c => c.card_num != cards.GetValueOrDefault(c.card_key)).card_key;
            Assert.Contains("hero texture=" + card, Commands.Run("show " + DrawUI + "DrawResult/PopopWindow_DrawOne"));
            // The free draw leaves all 300 diamonds in place.
            Assert.Equal(300, TestGame.Jewels(w, me));
            Commands.Run("call " + Draw + " HideResultPanel");
            // After the result closes, the pool's time label counts down to the next free draw.
            Assert.Contains("后免费", Commands.Run("show " + DrawUI + "DrawPanel/Pubs/pub1_Shop_1/draw/timeLabel"));
        });
    }

    /// <summary>Without the ten draw's price the game shows its tip and sends nothing.</summary>
    [Fact]
    public void TenDrawWithoutDiamondsShowsTheTip()
    {
        Play((w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnCardDraw");
            Commands.Run("call " + Draw + " Draw10");
            // 100 diamonds is below the 270 price, so the recharge prompt is shown.
            Assert.Contains("钻石不足，是否前往充值？", Commands.Run("show " + Draw));
            // Pool 1's ten-draw count stays 0 on the server.
            lock (w) Assert.Equal(0, me.Shop.Pubs[1].Ten);
        }, me => me.SysJewel = 100);
    }

    /// <summary>The friendship pool: its price in friendship points, one of its rewards shown and given.</summary>
    [Fact]
    public void FriendshipDrawShowsItsReward()
    {
        Play((w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnCardDraw");
            // Two turns right bring the friendship pool to the front.
            Commands.Run("call " + Draw + " TurnRight");
            Commands.Run("call " + Draw + " TurnRight");
            Commands.Run("call " + Draw + " Draw1");
            Commands.Run("click " + Draw + "/消耗200友情值进行1次友情抽取？/btns/btn_ok");
            Commands.Run("wait 8");
            string award = Commands.Run("show " + DrawUI + "Popup_getAward");
            // The cost label reads 300 against a price of 200.
            Assert.Contains("Cost label=\"300/200\"", award);
            lock (w)
            {
                Assert.Equal(300, me.FriendValue);
                // The reward varies: if item 500012 was given, the popup names it; if not, gold
                // went from 60000 to 62000 or diamonds from 300 to 350.
                if (me.Items.Any(i => i.item_key == "500012")) Assert.Contains("name label=\"单抽券\"", award);
                else Assert.True(me.Gold == 62000 || me.SysJewel == 350);
            }
        });
    }

    /// <summary>The market's shop (102): an item bought for gold until sold out, a locked item refused, a paid refresh.</summary>
    [Fact]
    public void MarketShopSellsRefusesAndRefreshes()
    {
        Play((w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " gotoMarket");
            Commands.Run("wait 4");
            Assert.Contains("lockLV label=\"需要等级30\"", Commands.Run("show " + Rows + "10203"));
            int stones;
            // Item 1100 may lie in several stacks, so they are summed here; after the buys, one
            // stack is expected.
            lock (w) stones = me.Items.Where(i => i.item_key == "1100").Sum(i => i.item_num);
            Commands.Run("click " + Rows + "10201");
            Commands.Run("call " + Shop + " BuyShopItem");
            Commands.Run("call " + Shop + " BuyShopItem");
            // Two buys take gold from 60000 to 56000 and together add 10 of item 1100.
            lock (w) Assert.Equal(new[] { 56000, stones + 10 }, new[] { me.Gold, me.Items.Single(i => i.item_key == "1100").item_num });
            Commands.Run("call " + Shop + " BuyShopItem");
            // A third buy finds the item sold out, and its row shows the collected icon.
            Assert.Contains("已售罄", Commands.Run("show " + Shop));
            Assert.Contains("icon texture=icon_lingqu", Commands.Run("show " + Rows + "10201"));
            Commands.Run("click " + Rows + "10203");
            Commands.Run("call " + Shop + " BuyShopItem");
            // The locked row gives the not-unlocked tip instead of a purchase.
            Assert.Contains("尚未解锁", Commands.Run("show " + Shop));
            Commands.Run("call " + Shop + "/rightbox/objs_refresh/btn RefreshShop");
            Commands.Run("click " + Shop + "/确定花费10钻石刷新商品？/btns/btn_ok");
            // The first refresh costs 10 diamonds, 300 down to 290, and the next one is priced at
            // 20.
            Assert.Contains("price label=\"20\"", Commands.Run("show " + Shop + "/rightbox/objs_refresh"));
            Assert.Equal(290, TestGame.Jewels(w, me));
            // The refreshed stock clears the sold-out mark on 10201.
            Assert.DoesNotContain("icon_lingqu", Commands.Run("show " + Rows + "10201"));
        });
    }

    /// <summary>An item the player's coins cannot pay for is refused with the currency's tip, and nothing is sent.</summary>
    [Fact]
    public void GuildShopRefusesWhatItsCoinsCannotPay()
    {
        Play((w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnShopMain");
            // Tab t6 opens the shop whose stock is checked as 103, and its GuildPoint bar shows a
            // balance of 0.
            Commands.Run("click " + TestGame.Main + "/ShopLibrary/Scroll View/grid/t6");
            Commands.Run("wait 2");
            Assert.Contains("value label=\"0\"", Commands.Run("show " + TestGame.Main + "/UI_Shop/TopRight/ResourcesBar/topRitht/grid/GuildPoint"));
            Commands.Run("call " + TestGame.Main + "/UI_Shop BuyShopItem");
            Assert.Contains("军团币不足", Commands.Run("show " + TestGame.Main));
            // Bought stays empty, so no purchase reached the server.
            lock (w) Assert.Empty(me.Shop.Stocks[103].Bought);
        });
    }

    /// <summary>When the restock countdown ends the shop reopens with its items for sale again.</summary>
    [Fact]
    public void ShopRestocksWhenItsCountdownEnds()
    {
        Play((w, me) =>
        {
            // Stock 102 is replaced before the market opens, with 10201 bought twice so it shows
            // as sold out, and a restock due 2 after World.Now.
            lock (w) me.Shop.Stocks[102] = new GameServer.ShopState.Stock { Items = { 10201, 10204, 10203 }, Bought = { [10201] = 2 }, NextRestock = GameServer.World.Now + 2 };
            Commands.Run("call " + TestGame.Main + " gotoMarket");
            Commands.Run("wait 4");
            Assert.Contains("icon texture=icon_lingqu", Commands.Run("show " + Rows + "10201"));
            // Sleeping 2100 ms and then waiting lets the countdown end and the client reload the
            // stock.
            System.Threading.Thread.Sleep(2100);
            Commands.Run("wait 3");
            Assert.DoesNotContain("icon_lingqu", Commands.Run("show " + Rows + "10201"));
            // The restock emptied Bought on the server as well.
            lock (w) Assert.Empty(me.Shop.Stocks[102].Bought);
        });
    }

    /// <summary>The diamond shop (the activity's): the discounted price taken, the item given, one fewer left; its hero sold too.</summary>
    [Fact]
    public void DiamondShopSellsAtItsDiscount()
    {
        Play((w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnShopMain");
            Commands.Run("click " + TestGame.Main + "/ShopLibrary/Scroll View/grid/t8");
            string row = Commands.Run("show " + TestGame.Main + "/UI_Shop/rightbox/library/records/Scroll View/WrapContent/1");
            // Row 1 shows a 20% discount with 3 left.
            Assert.Contains("offPrice label=\"20%off\"", row);
            Assert.Contains("lb_leftNum label=\"剩余3件\"", row);
            Commands.Run("click " + TestGame.Main + "/UI_Shop/leftbox/btn");
            // The discounted item takes 80 of the 300 diamonds, leaving 220.
            Assert.Equal(220, TestGame.Jewels(w, me));
            lock (w) Assert.Equal(1, me.Items.Single(i => i.item_key == "500012").item_num);
            Assert.Contains("lb_leftNum label=\"剩余2件\"", Commands.Run("show " + TestGame.Main + "/UI_Shop/rightbox/library/records/Scroll View/WrapContent/1"));
            Commands.Run("click " + TestGame.Main + "/UI_Shop/rightbox/library/records/Scroll View/WrapContent/2");
            Commands.Run("click " + TestGame.Main + "/UI_Shop/leftbox/btn");
            // The hero in row 2 costs 200, taking the balance from 220 to 20.
            Assert.Equal(20, TestGame.Jewels(w, me));
            lock (w) Assert.Contains(me.Heroes, h => h.card_key == "30401");
        });
    }

    /// <summary>Sponsors: a gold sponsor signed for a day (its gold and exp given), a second sign refused at VIP 0, gold bought with diamonds.</summary>
    [Fact]
    public void SponsorSignsOnceAndSellsGold()
    {
        Play((w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " gotoPub");
            Commands.Run("wait 4");
            Commands.Run("click " + Sponsor + "powers/101");
            Commands.Run("click " + Sponsor + "PopupPanel_1/Item_1/btn");
            Commands.Run("click " + Sponsor + "确定与金币签约？立即获得3000金币/btns/btn_ok");
            Commands.Run("wait 2");
            // Signing gives 10 of 50 exp and 3000 gold, 60000 to 63000.
            Assert.Contains("num label=\"10/50\"", Commands.Run("show " + Sponsor + "PopupPanel_3"));
            Assert.Contains("resource label=\"63000\"", Commands.Run("show " + Sponsor + "powers/101"));
            // One of one signs is used today at VIP 0, so the next sign is refused.
            Assert.Contains("numLabel label=\"1/1\"", Commands.Run("show " + Sponsor + "BottomRight"));
            Commands.Run("click " + Sponsor + "PopupPanel_3/black");
            Commands.Run("click " + Sponsor + "powers/102");
            Commands.Run("click " + Sponsor + "PopupPanel_1/Item_1/btn");
            Assert.Contains("今日签约次数已满", Commands.Run("show " + Sponsor));
            Commands.Run("click " + Sponsor + "powers/101");
            Commands.Run("click " + Sponsor + "PopupPanel_2/Item_1/btn");
            // The first gold purchase today costs 10 diamonds for 5000 gold.
            Commands.Run("click " + Sponsor + "今日可购买金币3次，第1次购买花费10钻石，获得5000金币，确定购买吗？/btns/btn_ok");
            Assert.Contains("num_2 label=\"+5000\"", Commands.Run("show " + Sponsor + "PopupPanel_4"));
            // Gold is 60000 + 3000 + 5000 = 68000, diamonds 300 − 10 = 290, and sponsor 101 keeps
            // the 10 exp from signing.
            lock (w) Assert.Equal(new[] { 68000, 290, 10 }, new[] { me.Gold, me.SysJewel, me.Shop.Sponsors["101"].Exp });
        });
    }
}
