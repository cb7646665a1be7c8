// Stands in for the game server's card draw, shop, diamond store and sponsor commands, by the tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Pubpoolinfo { public int id, pubid, drawid, starttm, endtm, is_show_end_time, show_sn; public string banner = ""; }
    public sealed class ProductItem { public int id, item_price, item_count, item_order, item_discount = 100, is_hot, buy; public string item_type, item_id; }
    public sealed class Sponsor { public string key; public int lv, exp, cd, total_value; }

    /// <summary>A player's draw, shop, store and sponsor state.</summary>
    public sealed class ShopState
    {
        public sealed class Pub { public long FreeAt; public int Single, Ten; }
        public sealed class Stock { public List<int> Items = new List<int>(); public Dictionary<int, int> Bought = new Dictionary<int, int>(); public int CostTms; public long NextRestock; }
        public sealed class Signed { public int Lv, Exp, Total; public long End; }
        public readonly Dictionary<int, Pub> Pubs = new Dictionary<int, Pub>();
        public readonly Dictionary<int, Stock> Stocks = new Dictionary<int, Stock>();
        public readonly Dictionary<int, int> Products = new Dictionary<int, int>();
        public readonly Dictionary<string, Signed> Sponsors = new Dictionary<string, Signed>();
        public bool ShareTaken;
    }

    public static partial class Commands
    {
        internal static class Shop
        {
            public const int NotEnough = 20201, Locked = 20202, SoldOut = 20203, NoRefresh = 20204, SignFull = 20205, NotOpen = 20206;
            public const int DiamondShopType = 41, ShareJewel = 20;
            static readonly Random random = new Random();
            /// <summary>The cards the tutorial's team steps pick, in the order its draws give them (then a copy of the first: its level-up's material).</summary>
            static readonly string[] TutorialCards = { "30101", "30201", "30401", "30601" };

            /// <summary>The pools, the diamond store and its activity that a new world opens with.</summary>
            public static void Seed(World w)
            {
                long now = World.Now;
                foreach (var draw in new[] { 1001, 1002, 1003 })
                    w.Pools.Add(new Pubpoolinfo { id = draw, pubid = draw - 1000, drawid = draw, starttm = (int)now - 86400, endtm = int.MaxValue, show_sn = 1004 - draw });
                w.Products.Add(new ProductItem { id = 1, item_type = "itemlist", item_id = "500012:2", item_price = 100, item_count = 3, item_order = 2, item_discount = 80 });
                w.Products.Add(new ProductItem { id = 2, item_type = "herolist", item_id = "30401", item_price = 200, item_count = 1, item_order = 1 });
                string span = "\"start_time\":\"" + (now - 86400) + "\",\"end_time\":\"" + (now + 7 * 86400) + "\"";
                w.Actives.Add(new ActiveInfo { id = 4101, active_type = DiamondShopType, active_name = "HldPatternTextBtn", start_time = (int)now - 86400, end_time = (int)now + 7 * 86400,
                    json_info = "{" + span + ",\"discount_start_time\":\"" + (now - 3600) + "\",\"discount_end_time\":\"" + (now + 86400) + "\",\"is_show_discount_time\":\"1\"}" });
            }

            // ---- balances by the client's resource types ----
            static int Balance(Player p, int res)
            {
                switch (res)
                {
                    case 1: return p.Gold;
                    case 2: return p.SysJewel + p.UserJewel;
                    case 4: return p.Coin;
                    case 6: return p.Badge;
                    case 8: return p.Ap;
                    case 9: return p.SulaCoin;
                    case 11: return p.FriendValue;
                    case 500026: return p.TowerCoin;
                    default: return Heroes.Count(p, res.ToString(), ItemKind(res));
                }
            }

            static void Add(Player p, int res, int n)
            {
                switch (res)
                {
                    case 1: p.Gold += n; break;
                    case 2: if (n < 0) TakeJewel(p, -n); else p.SysJewel += n; break;
                    case 4: p.Coin += n; break;
                    case 6: p.Badge += n; break;
                    case 8: p.Ap += n; break;
                    case 9: p.SulaCoin += n; break;
                    case 11: p.FriendValue += n; break;
                    case 500026: p.TowerCoin += n; break;
                    default: Heroes.Give(p, res.ToString(), ItemKind(res), n); break;
                }
            }

            /// <summary>A currency held as an item: an other item (type 3, like the Sakura coin) or an item (type 2).</summary>
            static int ItemKind(int res) => Heroes.Row("other_item", res) != null ? 3 : 2;

            static void Pay(Player p, int res, int n)
            {
                if (Balance(p, res) < n) throw new ServerError(NotEnough, "Not enough to pay " + n);
                Add(p, res, -n);
            }

            static int At(JToken list, int i)
            {
                var a = list as JArray;
                return a == null || a.Count == 0 ? 0 : (int)a[Math.Max(0, Math.Min(i, a.Count - 1))];
            }

            static T Pick<T>(IList<T> from, Func<T, double> weight)
            {
                double roll = random.NextDouble() * from.Sum(weight);
                foreach (var o in from) if ((roll -= weight(o)) < 0) return o;
                return from[from.Count - 1];
            }

            /// <summary>A card for the player: a new hero, or one more copy of a hero held.</summary>
            static void GiveCard(World w, Player p, string key, List<Hero> heros, List<SimpleCard> cards)
            {
                if (!p.Heroes.Exists(h => h.card_key == key)) { heros.Add(w.AddHero(p, key)); return; }
                var mine = p.Cards.Find(c => c.card_key == key);
                if (mine == null) p.Cards.Add(mine = new SimpleCard { card_key = key });
                mine.card_num++;
                var got = cards.Find(c => c.card_key == key);
                if (got == null) cards.Add(got = new SimpleCard { card_key = key });
                got.card_num++;
            }

            // ---- card draw ----
            static ShopState.Pub PubOf(Player p, int pubid)
            {
                if (!p.Shop.Pubs.TryGetValue(pubid, out var s)) p.Shop.Pubs[pubid] = s = new ShopState.Pub();
                return s;
            }

            static object Pubs(World w, Player p) => w.Pools.Select(pool =>
            {
                var s = PubOf(p, pool.pubid);
                int freeCd = (int)Heroes.Row("draw", pool.drawid)["freeCD"];
                return new
                {
                    // A pool without a free draw has none within its window.
                    pool.id, pool.pubid, pool.drawid, freecd = (int)Math.Max(0, (freeCd > 0 ? s.FreeAt : pool.endtm) - World.Now), enable_free = freeCd > 0 ? 1 : 0,
                    pick10_free = 0, single_count = s.Single, ten_count = s.Ten, pool.show_sn,
                };
            }).ToList();

            static (Pubpoolinfo, JObject) Pool(World w, Request r)
            {
                var pool = w.Pools.Find(o => o.pubid == r.Int("pubid") && o.drawid == r.Int("drawid")) ?? throw new ServerError(BadRequest, "No such pool");
                return (pool, Heroes.Row("draw", pool.drawid));
            }

            public static object PickOpen(World w, Request r) => new { pub_pool = w.Pools, pubs = Pubs(w, r.Player), friend_value = r.Player.FriendValue };

            /// <summary>
            /// One or ten cards from the pool: a free single draw when its cooldown is over, else a
            /// ticket where the pool takes one, else the price; each card's tier is drawn by the tiers'
            /// chances, then the card from the tier's list.
            /// </summary>
            public static object PickCard(World w, Request r)
            {
                var p = r.Player;
                var (pool, draw) = Pool(w, r);
                var s = PubOf(p, pool.pubid);
                bool ten = r["ten"] == "1";
                int res = At(draw["singleCost"], 0), freeCd = (int)draw["freeCD"];
                var items = new List<ItemOne>();
                if (!ten && freeCd > 0 && s.FreeAt <= World.Now) s.FreeAt = World.Now + freeCd;
                else if ((int)draw["ticket_usage"] == 1 && res == 2 && Heroes.Count(p, ten ? "500013" : "500012", 2) > 0)
                    items.Add(Heroes.Give(p, ten ? "500013" : "500012", 2, -1));
                // A draw the tutorial leads to carries its step and costs nothing (the client skips the cost check then).
                else if (r["guidetype"] == "") Pay(p, res, ten ? At(draw["tenCost"], s.Ten + 1) : At(draw["singleCost"], 1));
                if (ten) s.Ten++; else s.Single++;
                Daily.Count(p, Daily.DrawDo);
                var tiers = ((JObject)draw["display"]).Properties().Where(t => ((JArray)t.Value).Count > 0).ToList();
                var heros = new List<Hero>();
                var cards = new List<SimpleCard>();
                for (int i = 0; i < (ten ? 10 : 1); i++)
                {
                    var tier = Pick(tiers, t => double.TryParse((string)draw["total_chance"][t.Name], out var c) ? c : 1);
                    var list = (JArray)tier.Value;
                    // A single draw the tutorial leads to, before its end, gives the next card its steps pick, then a copy of the mage for its star step.
                    string guided = !ten && r["guidetype"] != "" && p.Guide("main") < 500 ? TutorialCards.FirstOrDefault(c => !p.Heroes.Exists(h => h.card_key == c)) ?? "30501" : null;
                    GiveCard(w, p, guided ?? (string)list[random.Next(list.Count)], heros, cards);
                }
                if (r["guidetype"] != "") p.SetGuide(r["guidetype"], r.Int("guideid"));
                p.Items.RemoveAll(o => o.item_num == 0);
                return new { pubs = Pubs(w, p), heros, cards, items, friend_value = p.FriendValue };
            }

            /// <summary>The friendship pool: one of its rewards (draw_fp rows) by their chances, for its price.</summary>
            public static object PickGetbox(World w, Request r)
            {
                var p = r.Player;
                var (pool, draw) = Pool(w, r);
                Pay(p, At(draw["singleCost"], 0), At(draw["singleCost"], 1));
                PubOf(p, pool.pubid).Single++;
                var fp = Pick(((JArray)draw["item_list"]).Select(id => Heroes.Row("draw_fp", id)).Where(o => o != null).ToList(), o => (int)o["chance"]);
                int gold = (int)fp["gold"], jewel = (int)fp["jewel"], sula = (int)fp["sula_coin"], badge = (int)fp["pvp_coin"];
                p.Gold += gold; p.SysJewel += jewel; p.SulaCoin += sula; p.Badge += badge;
                var itemlist = new List<object>();
                foreach (var it in (JObject)fp["item"])
                {
                    Heroes.Give(p, it.Key, At(it.Value, 0), At(it.Value, 1));
                    itemlist.Add(new { item_key = it.Key, item_type = At(it.Value, 0), item_num = At(it.Value, 1) });
                }
                return new
                {
                    section = (int)fp["id"], coin = 0, badge, skillpoint = 0, jewel, ap = 0, gold, sula_coin = sula, itemlist,
                    herolist = new object[0], eqplist = new object[0], pubs = Pubs(w, p), friend_value = p.FriendValue,
                };
            }

            public static object ShareSetting(Player p) => new { opened = 1, cd = 0, get_award = new MailMoney { jewel = p.Shop.ShareTaken ? 0 : ShareJewel } };

            /// <summary>The draw share's reward, once.</summary>
            public static object PickShare(World w, Request r)
            {
                var p = r.Player;
                if (!p.Shop.ShareTaken) { p.Shop.ShareTaken = true; p.SysJewel += ShareJewel; }
                return new { share_setting = ShareSetting(p) };
            }

            // ---- common shops ----
            static JObject ShopRow(Request r) => Heroes.Row("shop", r.Int("shop_key")) ?? throw new ServerError(BadRequest, "No such shop");

            /// <summary>Next restock: the first of the shop's refresh hours (UTC) after now.</summary>
            static long NextRestock(JObject shop)
            {
                long now = World.Now, day = now - now % 86400;
                var hours = ((JArray)shop["refresh_time"]).Select(h => (long)h).ToList();
                if (hours.Count == 0) return long.MaxValue;
                return hours.Select(h => day + h * 3600).Concat(hours.Select(h => day + 86400 + h * 3600)).Where(t => t > now).Min();
            }

            /// <summary>One item per slot of the shop's item_list, picked at random; purchases and paid refreshes start again.</summary>
            static void Restock(ShopState.Stock s, JObject shop)
            {
                s.Items = ((JObject)shop["item_list"]).Properties().OrderBy(o => int.Parse(o.Name))
                    .Select(o => (int)o.Value[random.Next(((JArray)o.Value).Count)]).ToList();
                s.Bought.Clear();
                s.CostTms = 0;
                s.NextRestock = NextRestock(shop);
            }

            static ShopState.Stock StockOf(Player p, JObject shop)
            {
                int id = (int)shop["id"];
                if (!p.Shop.Stocks.TryGetValue(id, out var s)) p.Shop.Stocks[id] = s = new ShopState.Stock();
                if (s.Items.Count == 0 || World.Now >= s.NextRestock) Restock(s, shop);
                return s;
            }

            /// <summary>Level, VIP, guild level and PVP rank (tier and step, three steps a tier) each reach the item's requirement.</summary>
            static bool Unlocked(World w, Player p, JObject item) =>
                p.Level >= (int)item["require_lv"] && p.Vip >= (int)item["require_vip"] && (w.Guilds.Find(g => g.Id == p.GuildId)?.Lv ?? 0) >= (int)item["require_guild"]
                && (At(item["require_pvp"], 0) - 1) * 3 + At(item["require_pvp"], 1) <= p.Pvp.Level;

            static int Left(ShopState.Stock s, int id, JObject item) => At(item["limit"], 0) - (s.Bought.TryGetValue(id, out var n) ? n : 0);

            /// <summary>The price after the first pay_off purchases' discount, as the shop screen shows it.</summary>
            static int Price(JObject item, int bought, out int res)
            {
                var cost = ((JObject)item["cost"]).Properties().Select(o => o.Value).FirstOrDefault();
                res = At(cost, 0) == 12 ? 500026 : At(cost, 0);
                int price = At(cost, 1);
                var offs = item["pay_off_list"] as JArray;
                return bought < (int)item["pay_off"] && offs != null && offs.Count > 0 ? (int)Math.Floor(price * (double)offs[Math.Min(bought, offs.Count - 1)]) : price;
            }

            static object ShopReply(World w, Player p, JObject shop)
            {
                var s = StockOf(p, shop);
                var items = s.Items.Select(id =>
                {
                    var item = Heroes.Row("shop_item", id);
                    int left = Math.Max(0, Left(s, id, item));
                    return new { item_key = id.ToString(), unlock = Unlocked(w, p, item) ? 1 : 0, sellout = left == 0 ? 1 : 0, leftcount = left, buytms = s.Bought.TryGetValue(id, out var n) ? n : 0 };
                }).ToList();
                return new
                {
                    items, lv = p.Level, vip = p.Vip, pvp = p.Pvp.Level, guild = w.Guilds.Find(g => g.Id == p.GuildId)?.Lv ?? 0, badge = p.Badge, coin = p.Coin,
                    sula_coin = p.SulaCoin, towerleague_coin = p.TowerCoin, item_coin_list = new object[0], freetms = 0, costtms = s.CostTms,
                    cost = At(shop["refresh_cost"], s.CostTms), refreshcd = (int)Math.Min(int.MaxValue, s.NextRestock - World.Now),
                };
            }

            public static object ShopOpen(World w, Request r) => ShopReply(w, r.Player, ShopRow(r));

            /// <summary>A paid refresh: the day's refresh count is capped, each costs the next refresh_cost.</summary>
            public static object ShopRefresh(World w, Request r)
            {
                var p = r.Player;
                var shop = ShopRow(r);
                var s = StockOf(p, shop);
                if (s.CostTms >= At(shop["refresh_count"], 0)) throw new ServerError(NoRefresh, "No refreshes left");
                int res = ((JObject)shop["refresh_cost_type"]).Properties().Select(o => (int)o.Value).FirstOrDefault();
                Pay(p, res == 0 ? 1 : res, At(shop["refresh_cost"], s.CostTms));
                int tms = s.CostTms + 1;
                Restock(s, shop);
                s.CostTms = tms;
                return ShopReply(w, p, shop);
            }

            /// <summary>Grants a gain ({"item": [id, n]}, "card_list", "equipment", …) into the reply's lists.</summary>
            static void Grant(World w, Player p, string kind, int id, int n, List<object> heros, List<object> items, List<object> eqps)
            {
                switch (kind)
                {
                    case "card_list":
                    case "herolist":
                        var hs = new List<Hero>();
                        var cs = new List<SimpleCard>();
                        for (int i = 0; i < n; i++) GiveCard(w, p, id.ToString(), hs, cs);
                        heros.AddRange(hs.Select(h => new { h.heroid, h.card_key, card_num = 0 }));
                        heros.AddRange(cs.Select(c => new { heroid = 0, c.card_key, c.card_num }));
                        break;
                    case "equipment":
                    case "eqplist":
                        var e = p.Equips.Find(o => o.eqp_key == id.ToString() && o.eqp_lv == 1);
                        if (e == null) p.Equips.Add(e = new SimpleEquip { eqp_key = id.ToString(), eqp_lv = 1 });
                        e.eqp_num += n;
                        eqps.Add(new { eqp_key = id.ToString(), eqp_num = n, eqp_lv = 1 });
                        break;
                    default:
                        int type = kind == "material" ? 1 : kind == "other_item" ? 3 : 2;
                        Heroes.Give(p, id.ToString(), type, n);
                        items.Add(new { item_key = id.ToString(), item_type = type, item_num = n });
                        break;
                }
            }

            /// <summary>Refused when the item is locked, sold out or not affordable; else paid and granted.</summary>
            public static object ShopBuy(World w, Request r)
            {
                var p = r.Player;
                var s = StockOf(p, ShopRow(r));
                int id = r.Int("item_key");
                var item = s.Items.Contains(id) ? Heroes.Row("shop_item", id) : throw new ServerError(BadRequest, "Not in this shop");
                if (!Unlocked(w, p, item)) throw new ServerError(Locked, "Item locked");
                if (Left(s, id, item) <= 0) throw new ServerError(SoldOut, "Sold out");
                s.Bought.TryGetValue(id, out var bought);
                int price = Price(item, bought, out var res);
                Pay(p, res, price);
                s.Bought[id] = bought + 1;
                var heros = new List<object>(); var items = new List<object>(); var eqps = new List<object>();
                foreach (var g in (JObject)item["gain"]) Grant(w, p, g.Key, At(g.Value, 0), At(g.Value, 1), heros, items, eqps);
                return new { herolist = heros, itemlist = items, eqplist = eqps, badge = p.Badge, coin = p.Coin, sula_coin = p.SulaCoin, towerleague_coin = p.TowerCoin,
                    item_coin_list = p.Items.Where(i => i.item_key == res.ToString()).ToList() };
            }

            // ---- diamond store (the Diamond_Shop activity) ----
            static Dictionary<string, string> StoreInfo(World w)
            {
                var a = w.Actives.Find(o => o.active_type == DiamondShopType) ?? throw new ServerError(NotOpen, "The diamond shop is closed");
                var info = JObject.Parse(a.json_info).ToObject<Dictionary<string, string>>();
                long now = World.Now;
                if (now < long.Parse(info["start_time"]) || now > long.Parse(info["end_time"])) throw new ServerError(NotOpen, "The diamond shop is closed");
                return info;
            }

            public static object StoreOpen(World w, Request r)
            {
                StoreInfo(w);
                return new { product_list = w.Products.Select(o => Product(r.Player, o)).ToList() };
            }

            static ProductItem Product(Player p, ProductItem o) =>
                new ProductItem { id = o.id, item_type = o.item_type, item_id = o.item_id, item_price = o.item_price, item_count = o.item_count, item_order = o.item_order,
                    item_discount = o.item_discount, is_hot = o.is_hot, buy = p.Shop.Products.TryGetValue(o.id, out var n) ? n : 0 };

            /// <summary>Refused when the product's count is bought up or diamonds are short; the discount applies inside its window.</summary>
            public static object StoreBuy(World w, Request r)
            {
                var p = r.Player;
                var info = StoreInfo(w);
                var o = Product(p, w.Products.Find(x => x.id == r.Int("id")) ?? throw new ServerError(BadRequest, "No such product"));
                if (o.buy >= o.item_count) throw new ServerError(SoldOut, "Sold out");
                long now = World.Now;
                bool off = o.item_discount < 100 && now >= long.Parse(info["discount_start_time"]) && now <= long.Parse(info["discount_end_time"]);
                TakeJewel(p, off ? (int)Math.Ceiling(o.item_price * o.item_discount / 100.0) : o.item_price);
                p.Shop.Products[o.id] = o.buy + 1;
                var heros = new List<object>(); var items = new List<object>(); var eqps = new List<object>();
                var parts = o.item_id.Split(':');
                string kind = o.item_type == "itemlist" ? (parts[1] == "1" ? "material" : parts[1] == "3" ? "other_item" : "item") : o.item_type;
                Grant(w, p, kind, int.Parse(parts[0]), 1, heros, items, eqps);
                return new { herolist = heros, itemlist = items, eqplist = eqps };
            }

            // ---- sponsors ----
            static ShopState.Signed SignOf(Player p, string key)
            {
                if (!p.Shop.Sponsors.TryGetValue(key, out var s)) p.Shop.Sponsors[key] = s = new ShopState.Signed();
                return s;
            }

            static Sponsor SponsorOf(Player p, string key)
            {
                var s = SignOf(p, key);
                return new Sponsor { key = key, lv = s.Lv, exp = s.Exp, cd = (int)Math.Max(0, s.End - World.Now), total_value = s.End > World.Now ? s.Total : 0 };
            }

            public static object SponsorOpen(World w, Request r) => new
            {
                buy_gold_tms = r.Player.BuyGoldTms, buy_ap_tms = r.Player.BuyApTms, buy_sp_tms = 0, buy_badge_tms = 0, buy_sula_coin_tms = 0, enable_num = 0,
                sponsors = Heroes.Rows("sponsor").Where(o => (int)o["id"] > 100).Select(o => SponsorOf(r.Player, o["id"].ToString())).ToList(),
            };

            static float Bonus(JToken map, string kind, int i) => map[kind] is JArray a && a.Count > 0 ? (float)a[Math.Min(i, a.Count - 1)] : 0;

            /// <summary>
            /// Signs a sponsor for one of its three terms (type 1-3): refused past the VIP's sign count
            /// or under the term's level; grants the term's value and exp at once, the sponsor stays
            /// signed for the term's hours.
            /// </summary>
            public static object SponsorFree(World w, Request r)
            {
                var p = r.Player;
                var row = Heroes.Row("sponsor", r["key"]) ?? throw new ServerError(BadRequest, "No such sponsor");
                int term = r.Int("type") - 1;
                if (term < 0 || term > 2) throw new ServerError(BadRequest, "No such term");
                var s = SignOf(p, r["key"]);
                long now = World.Now;
                int signed = p.Shop.Sponsors.Values.Count(o => o.End > now);
                if (s.End > now || signed >= (int)Heroes.Row("vip", p.Vip)["count"]["sponsor_member"]) throw new ServerError(SignFull, "str_10253");
                if (p.Level < At(row["apply_limit"], term)) throw new ServerError(Locked, "Level too low");
                float value = At(row["base_free_value"], p.Level - 1) * (1 + Bonus(row["sponsor_lv_free_bonus"], "percent", s.Lv) + Bonus(row["cd_choice_free_bonus"], "percent", term))
                    + Bonus(row["sponsor_lv_free_bonus"], "num", s.Lv) + Bonus(row["cd_choice_free_bonus"], "num", term);
                int res = (int)row["sponsor_item"], n = (int)(res == 1 ? value * Events.Rate(w, p, Events.SponsorGold) : value);
                var items = new List<ItemOne>();
                if (res == 7) items.Add(new ItemOne { item_key = Heroes.SkillBook.ToString(), item_type = 1, item_num = n });
                if (res == 7) Heroes.Give(p, Heroes.SkillBook.ToString(), 1, n); else Add(p, res, n);
                s.End = now + At(row["cd"], term) * 3600L;
                s.Total = n;
                s.Exp += At(row["exp"], term);
                while (At(row["required_exp"], s.Lv) > 0 && s.Exp >= At(row["required_exp"], s.Lv)) s.Exp -= At(row["required_exp"], s.Lv++);
                return new { sponsor = SponsorOf(p, r["key"]), items, badge = p.Badge, sula_coin = p.SulaCoin };
            }
        }
    }
}
