// Stands in for the game server's VIP, recharge, gift pack, fund and returning-player commands, by the tables under Assets/Data.
// Billing is unpaid: an order only records what World.MarkPaid (a test's own call) would give.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class GiftInfo { public int id, gift_order, start_time, end_time, exist = 1; public string gift_id, gift_name, icon = "", json_info; }

    public static partial class Commands
    {
        internal static class Vip
        {
            public const int NotYet = 20201, Taken = 20202, SoldOut = 20203;
            public const string NewbieFund = "16", Fund = "25";
            /// <summary>Diamonds the newbie fund costs, as its pane says.</summary>
            public const int NewbieFundCost = 2000;
            const int Day = 86400;

            static JObject Row(string table, object key) => Heroes.Row(table, key);
            static int Today => (int)(World.Now / Day);

            /// <summary>The world's offers and a returning player ("comeback01", level 30, 10 days away, with diamonds for the fund).</summary>
            public static void Seed(World w)
            {
                int now = (int)World.Now;
                // The two funds come first in the events list (bar, then bar(Clone)).
                w.Actives.Add(new ActiveInfo { id = 101, active_type = 16, active_order = -1, start_time = now - Day, end_time = now + 30 * Day });
                w.Actives.Add(new ActiveInfo { id = 102, active_type = 25, active_order = -2, active_name = "HldPatternFund", content = "str_10630", start_time = now - Day, end_time = now + 30 * Day });
                w.Actives.Add(new ActiveInfo { id = 103, active_type = 24, active_order = 3, active_name = "HldPatternPlayerReturn", start_time = now - Day, end_time = now + 30 * Day });
                w.Gifts.Add(new GiftInfo { id = 1, gift_id = "gift_starter", gift_name = "新手礼包", gift_order = 1, start_time = now - Day, end_time = now + 30 * Day,
                    json_info = "{\"reset_count_type\":0,\"count\":1,\"exist_day\":30,\"award\":{\"money\":\"10000,100,0,0,0,0,0\"}}" });
                w.Gifts.Add(new GiftInfo { id = 2, gift_id = "gift_daily", gift_name = "每日礼包", gift_order = 2, start_time = now - Day, end_time = now + 30 * Day,
                    json_info = "{\"reset_count_type\":2,\"count\":1,\"exist_day\":30,\"award\":{\"money\":\"5000,60,0,0,0,0,0\"}}" });
                var p = w.CreatePlayer(w.AddAccount("comeback01", World.Md5("pass1234")), 1, "Veteran", "103");
                p.Level = 30; p.Ap = p.MaxAp; p.Gold = 20000; p.SysJewel = 2500;
                p.SetGuide("main", 500);
                p.Recall = new RecallInfo { is_recall_player = 1, offline_time = 10 * Day, recall_end_time = now + 7 * Day };
            }

            // ---- VIP and recharge ----

            static Dictionary<int, int> FeedsToday(Player p)
            {
                if (p.FeedDay != Today) { p.Feeds.Clear(); p.FeedDay = Today; }
                return p.Feeds;
            }

            static int LeftDays(Player p) => p.MonthCardEnd > World.Now ? (int)((p.MonthCardEnd - World.Now + Day - 1) / Day) : 0;

            public static object Open(World w, Request r)
            {
                var p = r.Player;
                return new
                {
                    vip = p.Vip, viptotalexp = p.VipExp, monthcard_purchaseid = LeftDays(p) > 0 ? p.MonthCardId : "", monthcard_leftday = LeftDays(p),
                    feed_list = string.Join(";", FeedsToday(p).Select(f => f.Key + ":" + f.Value)), over_20age = 0,
                };
            }

            /// <summary>Orders a recharge row; paid, it gives its diamonds and VIP exp, the first-purchase or today's bonus, or a monthly card.</summary>
            public static object Pay(World w, Request r)
            {
                var row = Row("purchase", r.Int("purchaseid")) ?? throw new ServerError(BadRequest, "No such purchase");
                var p = r.Player;
                int type = (int)row["item_type"];
                var data = row["type_data"].ToObject<int[]>();
                if (type == 3 && p.MonthCardId == (string)row["ID"] && LeftDays(p) > data[1]) throw new ServerError(SoldOut, "The monthly card still runs");
                var order = w.NewOrder(p, r.Service, r["purchaseid"], paid =>
                {
                    int id = (int)row["ID"], gain = (int)row["diamond_gain"], bonus = 0;
                    var present = row["diamond_present"].ToObject<int[]>();
                    var feeds = FeedsToday(paid);
                    feeds.TryGetValue(id, out int today);
                    if (present.Length > 1 && present[1] == 1 && w.Orders.Count(o => o.Paid && o.PlayerId == paid.Id && o.Service == "vip_sdkpay" && o.Id == r["purchaseid"]) == 1) bonus = present[0];
                    if (type == 2 && today < data[0]) bonus = gain * (data[1] - 1);
                    if (type == 3)
                    {
                        paid.MonthCardEnd = Math.Max(paid.MonthCardEnd, World.Now) + data[0] * (long)Day;
                        paid.MonthCardId = id.ToString();
                    }
                    feeds[id] = today + 1;
                    paid.UserJewel += gain + bonus;
                    paid.VipExp += gain;
                    for (paid.Vip = 0; Row("vip", paid.Vip + 1) != null && paid.VipExp >= (int)Row("vip", paid.Vip)["exp"]; paid.Vip++) { }
                });
                return new { orderid = order.OrderId };
            }

            // ---- gift packs ----

            static PlayerGiftInfo GiftRecord(Player p, GiftInfo g)
            {
                var rec = p.Gifts.Find(o => o.id == g.id);
                if (rec == null) p.Gifts.Add(rec = new PlayerGiftInfo { id = g.id, gift_id = g.gift_id });
                return rec;
            }

            public static object Gifts(World w, Request r) => new { gifts = w.Gifts, player_gifts = r.Player.Gifts };

            /// <summary>Orders a gift pack within its buy limit; paid, it counts the purchase and gives the pack's money.</summary>
            public static object PayGift(World w, Request r)
            {
                var g = w.Gifts.Find(o => o.id == r.Int("id")) ?? throw new ServerError(BadRequest, "No such gift");
                var detail = JObject.Parse(g.json_info);
                int limit = (int?)detail["count"] ?? -1;
                if (limit > 0 && r.Player.Gifts.Exists(o => o.id == g.id && o.count >= limit)) throw new ServerError(SoldOut, "Sold out");
                var order = w.NewOrder(r.Player, r.Service, r["id"], paid =>
                {
                    var rec = GiftRecord(paid, g);
                    rec.count++;
                    rec.time = (int)World.Now;
                    GiveMoney(paid, (string)detail["award"]?["money"]);
                });
                return new { orderid = order.OrderId };
            }

            /// <summary>An award's money, "gold,diamond,guild,pvp,ap,sula,exp" as the client's AvtAward reads it.</summary>
            static void GiveMoney(Player p, string money)
            {
                var m = (money ?? "").Split(',').Select(s => int.TryParse(s, out int v) ? v : 0).Concat(new int[7]).ToArray();
                p.Gold += m[0];
                p.SysJewel += m[1];
                p.Ap += m[4];
            }

            // ---- funds ----

            static List<string> Status(Player p, string type)
            {
                if (!p.ActiveStatus.TryGetValue(type, out var s)) p.ActiveStatus[type] = s = new List<string>();
                return s;
            }

            /// <summary>Orders the growth fund; paid, the fund counts as bought ("1").</summary>
            public static object PayFund(World w, Request r)
            {
                if (Row("purchase_fund", r.Int("id")) == null) throw new ServerError(BadRequest, "No such fund");
                if (r.Player.ActiveStatus.TryGetValue(Fund, out var s) && s.Contains("1")) throw new ServerError(Taken, "Already bought");
                var order = w.NewOrder(r.Player, r.Service, r["id"], paid =>
                {
                    paid.ActiveStatus[Fund] = new List<string> { "1" };
                });
                return new { orderid = order.OrderId };
            }

            /// <summary>
            /// The newbie fund: index 0 buys it for diamonds ("0" in its state); index LV, once bought
            /// and reached, gives that level's foundation_reward row once.
            /// </summary>
            public static object GetAward(World w, Request r)
            {
                var p = r.Player;
                if (r["type"] != NewbieFund) return Events.GetAward(w, r);
                var s = Status(p, NewbieFund);
                int index = r.Int("index"), gold = 0, jewel = 0;
                if (s.Contains(index.ToString())) throw new ServerError(Taken, "Already taken");
                if (index == 0) TakeJewel(p, NewbieFundCost);
                else
                {
                    var row = Row("foundation_reward", index);
                    if (row == null || !s.Contains("0") || p.Level < index) throw new ServerError(NotYet, "Not reached yet");
                    gold = (int)row["gold"];
                    jewel = (int)row["diamond"];
                    p.Gold += gold;
                    p.SysJewel += jewel;
                }
                s.Add(index.ToString());
                return Reward(p, jewel, gold);
            }

            static object Reward(Player p, int jewel, int gold) => new
            {
                active_list = JsonConvert.SerializeObject(p.ActiveStatus), coin = 0, badge = 0, skillpoint = 0, jewel, ap = 0, gold, sula_coin = 0,
                itemlist = new object[0], herolist = new object[0], eqplist = new object[0],
            };

            // ---- returning-player packs ----

            public static object RecallState(World w, Request r)
            {
                r.Player.Recall.lv = r.Player.Level;
                return r.Player.Recall;
            }

            /// <summary>The pack for the days away (the last row past them): param 0 the free one, then param 1 for its diamond cost.</summary>
            public static object RecallPack(World w, Request r)
            {
                var p = r.Player;
                var info = p.Recall;
                bool pay = r.Int("param") == 1;
                if (info.is_recall_player != 1) throw new ServerError(NotYet, "Not a returning player");
                if (pay ? info.pay == 1 : info.free == 1) throw new ServerError(Taken, "Already taken");
                if (pay && info.free == 0) throw new ServerError(NotYet, "Take the free pack first");
                string table = pay ? "player_return_gift_cost" : "player_return_gift_free";
                int day = info.offline_time / Day;
                var row = Row(table, day);
                for (int d = day; row == null && d > 0; d--) row = Row(table, d);
                if (row == null) throw new ServerError(BadRequest, "No pack");
                if (pay) TakeJewel(p, (int)row["cost"]);
                int gold = (int)row["gold"], jewel = (int)row["jewel"];
                p.Gold += gold;
                p.SysJewel += jewel;
                if (pay) info.pay = 1; else info.free = 1;
                info.lv = p.Level;
                return new
                {
                    recall_info = JsonConvert.SerializeObject(info), coin = 0, badge = 0, skillpoint = 0, jewel, ap = 0, gold, sula_coin = 0,
                    itemlist = new object[0], herolist = new object[0], eqplist = new object[0],
                };
            }
        }
    }
}
