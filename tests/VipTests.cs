using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class VipTests
{
    const string Vip = TestGame.Base + "UI_VIP/";
    const string Rows = Vip + "library/Items/Scroll View/WrapContent/";
    const string Gift = TestGame.Base + "UI_Gift/";
    const string Events = TestGame.Base + "UI_Events/";
    const string Fund = Events + "Patterns/HldPatternFund/Panel/Table/";
    const string Pack = Events + "Patterns/HldPatternPlayerReturn/";

    /// <summary>
    /// Starts the game against a fresh stand-in and reaches the main city: as a new account past
    /// the tutorial, or logged in as one of the world's accounts.
    /// </summary>
    internal static void Play(string account, bool register, Action<GameServer.World, GameServer.Player> job) =>
        TestGame.Play(account, job, newAccount: register);

    /// <summary>VIP screen: level, exp to the next level and the recharge rows; buying one orders it, the bridge answers unpaid, nothing is given.</summary>
    [Fact]
    public void RechargeRowOrdersButUnpaidGivesNothing()
    {
        Play("vipfan01", true, (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnRecharge");
            string title = Commands.Run("show " + Vip + "TitileBar");
            Assert.Contains("exp label=\"0/60\"", title);
            Assert.Contains("再获得60经验可升级至VIP1", title);
            Assert.Contains("Label_1 label=\"300钻石\"", Commands.Run("show " + Rows + "1"));
            Assert.Contains("今日特惠", Commands.Run("show " + Rows + "3"));

            Commands.Run("click " + Rows + "1/btn");
            Commands.Run("wait 3");
            lock (w)
            {
                Assert.Equal("vip_sdkpay", w.Orders.Single().Service);
                Assert.False(w.Orders.Single().Paid);
                Assert.Equal(0, me.VipExp);
            }
            Assert.Equal(0, TestGame.Jewels(w, me));
            Assert.Contains("exp label=\"0/60\"", Commands.Run("show " + Vip + "TitileBar"));
        });
    }

    /// <summary>A paid order (the test's own call) is fed through player_alive and vip_open; the monthly card then held can't be bought again.</summary>
    [Fact]
    public void PaidMonthlyCardIsFedAndRefusedAgain()
    {
        Play("vipfan02", true, (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnRecharge");
            Commands.Run("click " + Rows + "2/btn");
            lock (w) Assert.True(w.MarkPaid(w.Orders.Single().OrderId));
            Commands.Run("wait 16");

            Assert.Contains("exp label=\"300/1000\"", Commands.Run("show " + Vip + "TitileBar"));
            Assert.Contains("月卡剩余30天", Commands.Run("show " + Rows + "2"));
            Assert.Equal(300, TestGame.Jewels(w, me));

            Commands.Run("click " + Rows + "2/btn");
            Assert.Contains("月卡剩余天数较多，暂时无法购买", Commands.Run("show " + Vip.TrimEnd('/')));
            lock (w) Assert.Single(w.Orders);
        });
    }

    /// <summary>Gift packs: the list with prices and limits, a pack's rewards, its purchase ordered and left unpaid.</summary>
    [Fact]
    public void GiftPackOrdersButUnpaidGivesNothing()
    {
        Play("giftfan01", true, (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnGift");
            string list = Commands.Run("show " + Gift + "PurchaseItems");
            Assert.Contains("name label=\"新手礼包\"", list);
            Assert.Contains("price label=\"￥30\"", list);
            Assert.Contains("可购买1/1次", list);

            Commands.Run("click " + Gift + "PurchaseItems/WrapContent/0/item_0");
            Assert.Contains("label=\"10000\"", Commands.Run("show " + Gift + "Popup"));
            Commands.Run("click " + Gift + "Popup/btn");
            Commands.Run("wait 3");
            lock (w)
            {
                Assert.Equal("gift_sdkpaygift", w.Orders.Single().Service);
                Assert.Empty(me.Gifts);
                Assert.Equal(0, me.Gold);
            }
            Assert.Equal(0, TestGame.Jewels(w, me));
        });
    }

    /// <summary>Funds: the growth fund's purchase is ordered and left unpaid; the newbie fund is bought for 2000 diamonds and its level reward taken.</summary>
    [Fact]
    public void GrowthFundUnpaidAndDiamondFundBought()
    {
        Play("comeback01", false, (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnHoliday");
            Commands.Run("click " + Events + "Scroll View/Grid/bar");
            Assert.Contains("label=\"￥68\"", Commands.Run("show " + Fund + "3_bar"));
            Commands.Run("click " + Fund + "3_bar/btn");
            lock (w)
            {
                Assert.Equal("active_sdkpayfund", w.Orders.Single().Service);
                Assert.False(me.ActiveStatus.ContainsKey("25"));
            }
            Assert.Equal(2500, TestGame.Jewels(w, me));

            Commands.Run("click " + Events + "Scroll View/Grid/bar(Clone)");
            Commands.Run("click " + Fund + "3_bar/btn");
            Commands.Run("click " + Events + "是否花费2000钻石购买基金？/btns/btn_ok");
            Commands.Run("click " + Fund + "4_Grid_Task/bar/btn");
            Assert.Contains("领取时间: 永久", Commands.Run("show " + Fund + "1_dateLabel"));
            Assert.Equal(1000, TestGame.Jewels(w, me));
            lock (w) Assert.Equal(new[] { "0", "10" }, me.ActiveStatus["16"]);
            Commands.Run("click " + Events + "Black");
            Assert.Contains("value label=\"1000\"", Commands.Run("show " + TestGame.Main + "/TopRight/ResourcesBar"));
        });
    }

    /// <summary>Without 2000 diamonds the newbie fund's buy button only offers the recharge screen; nothing is sent.</summary>
    [Fact]
    public void DiamondFundRefusedWithoutDiamonds()
    {
        Play("fundfan01", true, (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnHoliday");
            Commands.Run("click " + Events + "Scroll View/Grid/bar(Clone)");
            Commands.Run("click " + Fund + "3_bar/btn");
            Assert.Contains("钻石不足，是否前往充值？", Commands.Run("show " + Events.TrimEnd('/')));
            lock (w) Assert.False(me.ActiveStatus.ContainsKey("16"));
        });
    }

    /// <summary>Returning-player packs: the free pack for the days away, then the paid one for its diamonds.</summary>
    [Fact]
    public void ReturningPlayerTakesFreeThenPaidPack()
    {
        Play("comeback01", false, (w, me) =>
        {
            Commands.Run("click " + TestGame.Main + "/Left/Left/btn");
            Assert.Contains("label=\"回归奖励\"", Commands.Run("show " + Events + "box"));
            Commands.Run("click " + Pack + "get/btn_get");
            Assert.Contains("Cost label=\"300\"", Commands.Run("show " + Pack + "pay"));
            Commands.Run("click " + Pack + "pay/btn_pay");
            Commands.Run("click " + Events + "是否消耗300钻石，购买礼包/btns/btn_ok");
            Assert.Contains("got_tx", Commands.Run("show " + Pack + "pay"));
            lock (w)
            {
                Assert.Equal(1, me.Recall.free);
                Assert.Equal(1, me.Recall.pay);
                Assert.Equal(20000 + 5000 + 30000, me.Gold);
            }
            Assert.Equal(2500 + 100 - 300, TestGame.Jewels(w, me));
        });
    }
}
