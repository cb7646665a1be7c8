// Stands in for the game server's bag commands: selling and breaking down equipment, selling and using items, custom card packs and the card exchange, by the tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A player's card exchange: the offered entries (card_exchange_item ids) from Start, those taken, refreshes left and bought, on Day.</summary>
    public sealed class ExchangeState { public int Start, RefreshTms, BuyTms; public long Day = -1; public List<int> Have = new List<int>(); }

    public static partial class Commands
    {
        internal static class Inventory
        {
            public const int NotEnough = 20201, NotForSale = 20202, NotUsable = 20203, NotOffered = 20204, NoJewel = 20205;
            const int Material = 1, ItemKind = 2, Other = 3, Offered = 3, FreeRefreshes = 1;
            static readonly string[] tableOf = { "", "material", "item", "other_item" };

            /// <summary>What the bag screens show a seasoned player: gold boxes, a hero contract, a custom card pack, an album, old badges, a gem, a skin and two swords.</summary>
            public static void GiveKit(Player p)
            {
                foreach (var (key, type, n) in new[] { ("500028", ItemKind, 3), ("500101", ItemKind, 1), ("500201", ItemKind, 1), ("600001", Other, 1), ("600002", Other, 5), ("700101", 6, 1), ("800101", 7, 1) })
                    Heroes.Give(p, key, type, n);
                p.Equips.Add(new SimpleEquip { eqp_key = "2002", eqp_num = 2 });
            }

            static JObject Row(string table, object key) => Heroes.Row(table, key) ?? throw new ServerError(BadRequest, "No such item");

            static SimpleEquip TakeEquip(Player p, Request r, int n)
            {
                var e = p.Equips.Find(o => o.eqp_key == r["eqp_key"] && o.eqp_lv == r.Int("eqp_lv"));
                if (n <= 0 || e == null || e.eqp_num < n) throw new ServerError(NotEnough, "Not enough equipment");
                e.eqp_num -= n;
                if (e.eqp_num == 0) p.Equips.Remove(e);
                return e;
            }

            static ItemOne TakeItem(Player p, string key, int n, params int[] types)
            {
                var one = p.Items.Find(i => i.item_key == key && types.Contains(i.item_type));
                if (n <= 0 || one == null || one.item_num < n) throw new ServerError(NotEnough, "Not enough items");
                one.item_num -= n;
                if (one.item_num == 0) p.Items.Remove(one);
                return one;
            }

            /// <summary>A card for the player: a new hero (returned), or one more spare copy of a hero held (added to cards as the new count).</summary>
            static Hero GiveCard(World w, Player p, string key, List<SimpleCard> cards)
            {
                if (!p.Heroes.Exists(h => h.card_key == key)) return w.AddHero(p, key);
                var mine = p.Cards.Find(c => c.card_key == key);
                if (mine == null) p.Cards.Add(mine = new SimpleCard { card_key = key });
                mine.card_num++;
                cards.RemoveAll(c => c.card_key == key);
                cards.Add(mine);
                return null;
            }

            public static object EquipSold(World w, Request r)
            {
                int price = (int)Row("equipment", r["eqp_key"])["sold"];
                if (price == 0) throw new ServerError(NotForSale, "This cannot be sold");
                TakeEquip(r.Player, r, r.Int("num"));
                r.Player.Gold += price * r.Int("num");
                Daily.Count(r.Player, Daily.ItemSold, r.Int("num"));
                return new { gold = price * r.Int("num") };
            }

            /// <summary>Each piece gives back its resolve materials and half the materials of its levels (every fifth level a special one).</summary>
            public static object EquipResolve(World w, Request r)
            {
                var d = Row("equipment", r["eqp_key"]);
                int n = r.Int("num"), lv = r.Int("eqp_lv"), special = lv / 5;
                TakeEquip(r.Player, r, n);
                var back = new Dictionary<string, int>();
                void Add(JToken mats, int times)
                {
                    foreach (var m in ((JObject)mats).Properties()) back[m.Name] = back.GetValueOrDefault(m.Name) + (int)m.Value * times;
                }
                Add(d["strengthen_normal"], lv - special);
                Add(d["strengthen_special"], special);
                foreach (var k in back.Keys.ToList()) back[k] /= 2;
                Add(d["resolve"], 1);
                var items = back.Where(m => m.Value > 0).Select(m => new ItemOne { item_key = m.Key, item_type = Material, item_num = m.Value * n }).ToList();
                items.ForEach(i => Heroes.Give(r.Player, i.item_key, Material, i.item_num));
                Daily.Count(r.Player, Daily.EquipResolve);
                return new { items };
            }

            public static object ItemSold(World w, Request r)
            {
                var p = r.Player; int n = r.Int("sold_num");
                var held = p.Items.Find(i => i.item_key == r["item_key"] && i.item_type >= Material && i.item_type <= Other) ?? throw new ServerError(NotEnough, "Not enough items");
                int price = (int)Row(tableOf[held.item_type], held.item_key)["sold"];
                if (price == 0) throw new ServerError(NotForSale, "This cannot be sold");
                var one = TakeItem(p, held.item_key, n, held.item_type);
                p.Gold += (int)(price * Events.Rate(w, p, Events.ItemSale)) * n;
                Daily.Count(p, Daily.ItemSold, n);
                return new { one.item_key, one.item_type, item_num = p.Items.Contains(one) ? one.item_num : 0 };
            }

            /// <summary>Each use gives the item's gold, diamonds, stamina, cards, equipment and items.</summary>
            public static object ItemUse(World w, Request r)
            {
                var p = r.Player; int n = r.Int("use_num");
                var d = Row("item", r["item_key"]);
                if ((int)d["use"] <= 0) throw new ServerError(NotUsable, "This cannot be used");
                TakeItem(p, r["item_key"], n, ItemKind);
                int gold = (int)d["gold"] * n, jewel = (int)d["diamond"] * n, ap = (int)d["ap"] * n;
                p.Gold += gold; p.SysJewel += jewel; p.Ap += ap;
                var herolist = new List<object>(); var cards = new List<SimpleCard>();
                foreach (var c in ((JObject)d["card"]).Properties())
                    for (int i = 0; i < (int)c.Value * n; i++)
                        herolist.Add(new { heroid = GiveCard(w, p, c.Name, cards)?.heroid ?? 0, card_key = c.Name, card_num = 1 });
                var eqplist = ((JObject)d["eqp"]).Properties().Select(e => new SimpleEquip { eqp_key = e.Name, eqp_num = (int)e.Value * n }).ToList();
                foreach (var e in eqplist)
                {
                    var mine = p.Equips.Find(o => o.eqp_key == e.eqp_key && o.eqp_lv == 0);
                    if (mine == null) p.Equips.Add(mine = new SimpleEquip { eqp_key = e.eqp_key });
                    mine.eqp_num += e.eqp_num;
                }
                var itemlist = new List<ItemOne>();
                foreach (var i in ((JObject)d["item"]).Properties())
                {
                    int type = Heroes.Row("material", i.Name) != null ? Material : ItemKind;
                    Heroes.Give(p, i.Name, type, (int)i.Value * n);
                    itemlist.Add(new ItemOne { item_key = i.Name, item_type = type, item_num = (int)i.Value * n });
                }
                return new { herolist, eqplist, itemlist, gold, jewel, ap, freecount = 0, reset_tms = 0, fighting_tms = 0 };
            }

            public static object HeroOneInfo(World w, Request r)
            {
                var ids = r["heroids"].Split(',', '_').ToList();
                return new { heros = r.Player.Heroes.Where(h => ids.Contains(h.heroid.ToString())).ToList() };
            }

            /// <summary>A custom card pack turns into the card chosen among its choose_card.</summary>
            public static object SelectCard(World w, Request r)
            {
                var p = r.Player;
                if (!((JArray)Row("item", r["item_key"])["choose_card"]).Any(c => (string)c == r["card_key"])) throw new ServerError(BadRequest, "Not in this pack");
                var one = TakeItem(p, r["item_key"], 1, ItemKind);
                var cards = new List<SimpleCard>();
                var hero = GiveCard(w, p, r["card_key"], cards);
                // The client adds these copies to its own counts.
                var added = cards.Select(c => new SimpleCard { card_key = c.card_key, card_num = 1 }).ToList();
                return new { heros = hero == null ? new List<Hero>() : new List<Hero> { hero }, cards = added, item = new ItemOne { item_key = one.item_key, item_type = ItemKind, item_num = p.Items.Contains(one) ? one.item_num : 0 } };
            }

            // ---- card exchange: three entries of card_exchange_item at a time, each taken once; a new day brings the first three and a free refresh back ----
            static List<int> Entries() => Heroes.Rows("card_exchange_item").Select(o => (int)o["id"]).ToList();

            static ExchangeState Exchange(Player p)
            {
                var s = p.Exchange; long day = World.Now / 86400;
                if (s.Day != day) { s.Day = day; s.Start = 0; s.Have.Clear(); s.RefreshTms = FreeRefreshes; s.BuyTms = 0; }
                return s;
            }

            static List<int> OfferedIds(ExchangeState s)
            {
                var all = Entries();
                return Enumerable.Range(s.Start, Math.Min(Offered, all.Count)).Select(i => all[i % all.Count]).ToList();
            }

            static object ExchangeInfo(ExchangeState s) => new
            {
                exchange_list = string.Join(",", OfferedIds(s)), have_list = string.Join(",", s.Have), refresh_tms = s.RefreshTms, buy_tms = s.BuyTms,
                sys_refresh_cd = (int)((s.Day + 1) * 86400 - World.Now),
            };

            public static object ExchangeOpen(World w, Request r) => ExchangeInfo(Exchange(r.Player));

            /// <summary>The next three entries: free while free refreshes are left, else the pay_card_ex price of this purchase (the last price past the list).</summary>
            public static object ExchangeRefresh(World w, Request r)
            {
                var p = r.Player; var s = Exchange(p);
                if (s.RefreshTms > 0) s.RefreshTms--;
                else
                {
                    var costs = (JArray)Row("vip_cost_info", "pay_card_ex")["cost"];
                    int cost = (int)costs[Math.Min(s.BuyTms, costs.Count - 1)];
                    if (p.SysJewel + p.UserJewel < cost) throw new ServerError(NoJewel, "Not enough diamonds");
                    int fromSys = Math.Min(cost, p.SysJewel);
                    p.SysJewel -= fromSys; p.UserJewel -= cost - fromSys;
                    s.BuyTms++;
                }
                s.Start = (s.Start + Offered) % Entries().Count;
                s.Have.Clear();
                return ExchangeInfo(s);
            }

            /// <summary>Spare copies (consume_list, card keys) of the entry's color and count buy its card, once per entry.</summary>
            public static object ExchangeGet(World w, Request r)
            {
                var p = r.Player; var s = Exchange(p); int id = r.Int("exchange_id");
                if (!OfferedIds(s).Contains(id) || s.Have.Contains(id)) throw new ServerError(NotOffered, "This exchange is not offered");
                var d = Row("card_exchange_item", id);
                var used = r["consume_list"].Split(',', StringSplitOptions.RemoveEmptyEntries);
                if (used.Length != (int)d["required_count"]) throw new ServerError(NotEnough, "Wrong number of cards");
                foreach (var g in used.GroupBy(k => k))
                {
                    var c = p.Cards.Find(o => o.card_key == g.Key);
                    if ((int)Row("card_list", g.Key)["color_id"] != (int)d["required_color"] || c == null || c.card_num - (c.heroid > 0 ? 1 : 0) < g.Count())
                        throw new ServerError(NotEnough, "Not enough cards");
                }
                var cards = new List<SimpleCard>();
                foreach (var g in used.GroupBy(k => k))
                {
                    var c = p.Cards.Find(o => o.card_key == g.Key);
                    c.card_num -= g.Count();
                    if (c.card_num == 0) p.Cards.Remove(c);
                    cards.Add(c);
                }
                var hero = GiveCard(w, p, (string)d["exchange_card_id"], cards);
                s.Have.Add(id);
                return new { heros = hero == null ? new List<Hero>() : new List<Hero> { hero }, cards };
            }
        }
    }
}
