// Stands in for the game server's hero commands: level, stars, rank items, skills, equipment, skins and teams, by the tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Commands
    {
        /// <summary>
        /// Handles hero requests against a player's in-memory stock, pricing them from JSON tables
        /// whose "rows" object is read once per table name from a data folder and then kept in a
        /// static cache. That folder is UNITY_DATA_PATH plus Data, or else the nearest Assets/Data
        /// found walking up from the working directory. Most handlers find the hero by the
        /// request's heroid and check limits and stock, throwing ServerError with one of the
        /// class's codes. They then take gold, cards or items, change the hero and answer the hero
        /// or an anonymous object. Most handlers that change a hero call Rate last, so its ce
        /// follows the new level, stars, rank slots and equipment.
        /// </summary>
        public static class Heroes
        {
            public const int NoFood = 20101, NoGold = 20102, NoItem = 20103, AtMax = 20104, NotReady = 20105, TooMany = 20106;
            public const int Material = 1, ItemKind = 2, Skin = 7, MaxFood = 8, MaxEquipLv = 10, SkillBook = 410000;
            static readonly int[] starNeeds = { 1, 1, 1, 1, 2, 2, 2, 3, 3, 3 };
            static readonly int[] maxStars = { 0, 2, 4, 5, 8, 10 };

            // ---- tables: the readable rows the game's own data step ships ----
            static readonly Dictionary<string, JObject> tables = new Dictionary<string, JObject>();

            static string DataDir()
            {
                var env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return Path.Combine(env, "Data");
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Data"))) return Path.Combine(d.FullName, "Assets", "Data");
                return Path.Combine("Assets", "Data");
            }

            static JObject Table(string table)
            {
                if (!tables.TryGetValue(table, out var t))
                    tables[table] = t = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(DataDir(), table + ".json")))["rows"];
                return t;
            }

            public static JObject Row(string table, object key) => Table(table)[key.ToString()] as JObject;

            public static IEnumerable<JObject> Rows(string table) => Table(table).Properties().Select(o => (JObject)o.Value);

            static JObject Card(string key) => Row("card_list", key) ?? throw new ServerError(BadRequest, "No such card");
            static int Color(Hero h) => (int)Card(h.card_key)["color_id"];
            static int ClassType(string cardKey) => (int)Row("Class", Card(cardKey)["class_id"])["class_type"];
            static int At(JToken list, int i) => list is JArray a && i >= 0 && i < a.Count ? (int)a[i] : 0;

            // ---- the player's stock ----
            static Hero Find(Request r) => r.Player.Heroes.Find(h => h.heroid == r.Int("heroid")) ?? throw new ServerError(BadRequest, "No such hero");

            static void TakeGold(Player p, int n)
            {
                if (p.Gold < n) throw new ServerError(NoGold, "str_10013");
                p.Gold -= n;
            }

            public static int Count(Player p, string key, int type) => p.Items.Where(i => i.item_key == key && i.item_type == type).Sum(i => i.item_num);

            static void Take(Player p, string key, int type, int n)
            {
                if (Count(p, key, type) < n) throw new ServerError(NoItem, "Not enough items");
                foreach (var one in p.Items.Where(i => i.item_key == key && i.item_type == type).ToList())
                {
                    int t = Math.Min(n, one.item_num);
                    one.item_num -= t; n -= t;
                    if (one.item_num == 0) p.Items.Remove(one);
                }
            }

            public static ItemOne Give(Player p, string key, int type, int n)
            {
                var one = p.Items.Find(i => i.item_key == key && i.item_type == type);
                if (one == null) p.Items.Add(one = new ItemOne { item_key = key, item_type = type });
                one.item_num += n;
                return one;
            }

            static void TakeCard(Player p, string key, int n)
            {
                var c = p.Cards.Find(o => o.card_key == key);
                if (c == null || c.card_num < n) throw new ServerError(NoFood, "Not enough cards");
                c.card_num -= n;
                if (c.card_num == 0) p.Cards.Remove(c);
            }

            /// <summary>Power: 100 a level, 50 a star, 100 a rank, 10 a loaded rank item, 10 an equipment level or class.</summary>
            public static void Rate(Hero h) =>
                h.ce = 100 * h.lv + 50 * (h.star - 1) + 100 * (h.rank_lv - 1) + 10 * h.ranks.Count(o => o.load == 1) + 10 * h.equips.Sum(e => e.eqplv + e.classlv);

            /// <summary>The six rank slots of the hero's rank: slot p takes the item of its class's rank row, one tier (6 rows) per rank.</summary>
            public static void FillRanks(Hero h)
            {
                var ids = (JArray)Row("Class", Card(h.card_key)["class_id"])["rank_id"];
                h.ranks = Enumerable.Range(1, 6).Select(p => new Rank
                {
                    pos_id = p, rank_id = (int)ids[p - 1], active = 1,
                    item_key = (string)Row("rank", (int)ids[p - 1] + h.rank_lv * 6)?["item"] ?? "",
                }).ToList();
                Rate(h);
            }

            /// <summary>What a seasoned player keeps for the hero screens: spare copies, books, rank and equipment materials, a substitute, a piece of equipment, and a hero below the player's level.</summary>
            public static void GiveKit(Player p)
            {
                p.Cards.AddRange(new[] { new SimpleCard { card_key = "50401", card_num = 3 }, new SimpleCard { card_key = "30501", card_num = 2 }, new SimpleCard { card_key = "50602", card_num = 1 } });
                foreach (var (key, n) in new[] { ("410000", 10), ("1101", 1), ("1102", 1), ("1103", 1), ("1104", 1), ("1105", 1), ("1100", 4), ("1301", 20), ("1302", 3), ("1303", 2) })
                    Give(p, key, Material, n);
                Give(p, "500024", ItemKind, 1);
                p.Equips.Add(new SimpleEquip { eqp_key = "2001", eqp_num = 1, eqp_lv = 0 });
                var h = p.Heroes.Find(o => o.card_key == "50401");
                if (h != null) { h.lv = 8; Rate(h); }
            }

            // ---- level up:            // ---- level up: food cards give their exp (half again within the class), cost their exp_cost in gold ----
            public static object LevelUp(World w, Request r)
            {
                var p = r.Player; var h = Find(r);
                var keys = r["card_keys"].Split(',', StringSplitOptions.RemoveEmptyEntries);
                if (keys.Length == 0) throw new ServerError(NoFood, "str_10027");
                if (keys.Length > MaxFood) throw new ServerError(TooMany, "Too many cards");
                if (h.lv >= p.Level) throw new ServerError(AtMax, "str_10021");
                foreach (var g in keys.GroupBy(k => k))
                    if ((p.Cards.Find(c => c.card_key == g.Key)?.card_num ?? 0) < g.Count()) throw new ServerError(NoFood, "Not enough cards");
                TakeGold(p, keys.Sum(k => (int)Card(k)["exp_cost"]));
                int exp = h.exp, color = Color(h), cls = ClassType(h.card_key);
                foreach (var k in keys)
                {
                    exp += (int)Math.Floor((int)Card(k)["exp"] * (ClassType(k) == cls ? 1.5 : 1));
                    TakeCard(p, k, 1);
                }
                int need = (int)Math.Ceiling(At(Row("base_attribute", h.lv)["exp"], color - 1) * Events.Discount(w, h.card_key, 1));
                while (exp > need && h.lv < p.Level)
                {
                    exp -= need; h.lv++;
                    need = (int)Math.Ceiling(At(Row("base_attribute", h.lv)["exp"], color - 1) * Events.Discount(w, h.card_key, 1));
                }
                h.exp = Math.Min(exp, need);
                Rate(h);
                return h;
            }

            // ---- star up: copies of the card (or substitute items for SR/UR) and gold; a skin waits at some stars ----
            public static object StarUp(World w, Request r)
            {
                var p = r.Player; var h = Find(r);
                int color = Color(h), subs = Math.Max(0, r.Int("replace_item_num"));
                if (h.star >= maxStars[color] || h.star >= starNeeds.Length) throw new ServerError(AtMax, "Max stars");
                int need = starNeeds[h.star];
                string subKey = color == 5 ? "500023" : color == 4 ? "500024" : "";
                if (subs > need || (subs > 0 && subKey == "")) throw new ServerError(BadRequest, "Bad substitutes");
                if ((p.Cards.Find(c => c.card_key == h.card_key)?.card_num ?? 0) < need - subs) throw new ServerError(NoFood, "str_10539");
                if (subs > 0 && Count(p, subKey, ItemKind) < subs) throw new ServerError(NoItem, "Not enough substitutes");
                TakeGold(p, Convert.ToInt32(At(Row("star_bonus", h.star)["cost"], color - 1) * Events.Discount(w, color.ToString(), 1)));
                if (need > subs) TakeCard(p, h.card_key, need - subs);
                if (subs > 0) Take(p, subKey, ItemKind, subs);
                var replace = subKey == "" ? null : new ItemOne { item_key = subKey, item_type = ItemKind, item_num = Count(p, subKey, ItemKind) };
                h.star++;
                foreach (var skin in Rows("skin"))
                    if ((string)skin["card_id"] == h.card_key && (int)skin["star_require"] == h.star) Give(p, (string)skin["skin_id"], Skin, 1);
                Rate(h);
                var j = JObject.FromObject(h);
                j["replace_item"] = replace == null ? null : JObject.FromObject(replace);
                return j;
            }

            // ---- rank: each active empty slot takes one of its item; all six loaded let the hero rank up ----
            public static object PutOnRank(World w, Request r)
            {
                var h = Find(r);
                var slot = h.ranks.Find(o => o.pos_id == r.Int("pos_id")) ?? throw new ServerError(BadRequest, "No such slot");
                if (slot.load == 1 || slot.active == 0) throw new ServerError(BadRequest, "Slot taken");
                Take(r.Player, slot.item_key, Material, 1);
                slot.load = 1;
                Rate(h);
                return new { slot.pos_id, slot.rank_id, slot.active, slot.load, slot.item_key, item_type = Material, item_num = Count(r.Player, slot.item_key, Material), hero = h };
            }

            static object Slot(Player p, Rank s) => new { s.pos_id, s.rank_id, s.active, s.load, s.item_key, item_type = Material, item_num = Count(p, s.item_key, Material) };

            public static object PutOnAllRanks(World w, Request r)
            {
                var p = r.Player; var h = Find(r);
                var put = h.ranks.Where(s => s.load == 0 && s.active == 1 && Count(p, s.item_key, Material) > 0).ToList();
                if (put.Count == 0) throw new ServerError(NoItem, "Not enough items");
                foreach (var s in put) { Take(p, s.item_key, Material, 1); s.load = 1; }
                Rate(h);
                return new { ranks = put.Select(s => Slot(p, s)).ToList(), hero = h };
            }

            public static object RankUp(World w, Request r)
            {
                var h = Find(r);
                if (h.ranks.Count == 0 || h.ranks.Exists(s => s.load == 0)) throw new ServerError(NotReady, "Rank items missing");
                if (Row("rank_name", h.rank_lv + 1) == null) throw new ServerError(AtMax, "Max rank");
                h.rank_lv++;
                FillRanks(h);
                return new { h.rank_lv, ranks = h.ranks.Select(s => Slot(r.Player, s)).ToList(), hero = h };
            }

            /// <summary>Makes one material from its recipe (part1..part4) for its combine_cost in gold; answers the spent parts.</summary>
            public static object Compose(World w, Request r)
            {
                var p = r.Player; var m = Row("material", r["item_key"]) ?? throw new ServerError(BadRequest, "No such item");
                var parts = new[] { "part1", "part2", "part3", "part4" }.SelectMany(k => ((JObject)m[k]).Properties())
                    .Select(o => new ItemOne { item_key = o.Name, item_type = Material, item_num = (int)o.Value }).ToList();
                if (parts.Count == 0) throw new ServerError(BadRequest, "Not composable");
                if (parts.Exists(o => Count(p, o.item_key, Material) < o.item_num)) throw new ServerError(NoItem, "Not enough items");
                TakeGold(p, (int)m["combine_cost"]);
                parts.ForEach(o => Take(p, o.item_key, Material, o.item_num));
                var made = Give(p, r["item_key"], Material, 1);
                return new { made.item_key, made.item_type, made.item_num, items = parts };
            }

            // ---- skills: gold by the card's colour and books, up to five levels a rank ----
            public static object SkillUp(World w, Request r) => SkillUp(w, r, false);
            public static object SkillUpAll(World w, Request r) => SkillUp(w, r, true);

            static object SkillUp(World w, Request r, bool all)
            {
                var p = r.Player; var h = Find(r);
                var s = h.skills.Find(o => o.skill_key == r["skill_key"]) ?? throw new ServerError(BadRequest, "No such skill");
                int color = Color(h), books = 0, steps = 0;
                while (s.skilllv < h.rank_lv * 5 && (steps == 0 || all))
                {
                    var cost = Row("skill_cost", s.skilllv) ?? throw new ServerError(AtMax, "str_10025");
                    int gold = (int)Math.Ceiling(At(cost[s.skilltype == 1 ? "active_skill_cost" : "passive_skill_cost"], color - 1) * Events.Discount(w, h.card_key, 2));
                    int book = (int)Math.Ceiling((int)cost[s.skilltype == 1 ? "active_skill_book" : "passive_skill_book"] * Events.Discount(w, h.card_key, 2));
                    if (p.Gold < gold || Count(p, SkillBook.ToString(), Material) < book)
                    {
                        if (steps == 0) throw new ServerError(p.Gold < gold ? NoGold : NoItem, p.Gold < gold ? "str_10013" : "Not enough skill books");
                        break;
                    }
                    TakeGold(p, gold);
                    if (book > 0) Take(p, SkillBook.ToString(), Material, book);
                    books += book; s.skilllv++; steps++;
                }
                if (steps == 0) throw new ServerError(AtMax, "str_10025");
                Rate(h);
                var spent = books == 0 ? new List<ItemOne>() : new List<ItemOne> { new ItemOne { item_key = SkillBook.ToString(), item_type = Material, item_num = books } };
                return new { s.skill_key, s.skilltype, s.skilllv, items = spent };
            }

            // ---- equipment: a piece from the bag goes on (the old one back), levels with materials and gold, classes up to its next piece ----
            static JObject Eqp(string key) => Row("equipment", key) ?? throw new ServerError(BadRequest, "No such equipment");

            static void Bag(Player p, string key, int lv, int n)
            {
                var e = p.Equips.Find(o => o.eqp_key == key && o.eqp_lv == lv);
                if (e == null && n > 0) p.Equips.Add(e = new SimpleEquip { eqp_key = key, eqp_lv = lv });
                if (e == null || e.eqp_num + n < 0) throw new ServerError(NoItem, "No such equipment in the bag");
                e.eqp_num += n;
                if (e.eqp_num == 0) p.Equips.Remove(e);
            }

            public static object PutOnEquip(World w, Request r)
            {
                var p = r.Player; var h = Find(r);
                int type = (int)Eqp(r["eqp_key"])["eqp_type"];
                Bag(p, r["eqp_key"], r.Int("eqp_lv"), -1);
                var old = h.equips.Find(e => e.eqp_type == type);
                if (old != null) { h.equips.Remove(old); Bag(p, old.eqp_key, old.eqplv, 1); }
                h.equips.Add(new Equip { eqp_key = r["eqp_key"], eqp_type = type, eqplv = r.Int("eqp_lv"), classlv = 1 });
                Rate(h);
                return new { hero = h, items = new List<ItemOne>() };
            }

            static Equip Worn(Hero h, Request r) => h.equips.Find(e => e.eqp_key == r["eqp_key"]) ?? throw new ServerError(BadRequest, "Not worn");

            static int EquipColor(Hero h, Equip e) => e.eqp_type == 6 ? Color(h) : 1;

            static void Spend(Player p, JToken mats)
            {
                var list = ((JObject)mats).Properties().Select(o => (o.Name, (int)o.Value)).ToList();
                if (list.Exists(m => Count(p, m.Name, Material) < m.Item2)) throw new ServerError(NoItem, "Not enough items");
                list.ForEach(m => Take(p, m.Name, Material, m.Item2));
            }

            public static object EquipLevelUp(World w, Request r)
            {
                var p = r.Player; var h = Find(r); var e = Worn(h, r); var d = Eqp(e.eqp_key);
                if (e.eqplv >= MaxEquipLv) throw new ServerError(AtMax, "Max level");
                bool special = e.eqplv == 4 || e.eqplv == 9;
                float off = e.eqp_type == 6 ? Events.Discount(w, h.card_key, 3) : 1f;
                var mats = new JObject(((JObject)d[special ? "strengthen_special" : "strengthen_normal"]).Properties().Select(m => new JProperty(m.Name, (int)Math.Ceiling((int)m.Value * off))));
                if (mats.Properties().Any(m => Count(p, m.Name, Material) < (int)m.Value)) throw new ServerError(NoItem, "Not enough items");
                TakeGold(p, (int)Math.Ceiling(At(d[special ? "strengthen_special_cost" : "strengthen_normal_cost"], EquipColor(h, e) - 1) * off));
                Spend(p, mats);
                e.eqplv++;
                Rate(h);
                return new { equip = e, hero = h };
            }

            public static object EquipClassUp(World w, Request r)
            {
                var p = r.Player; var h = Find(r); var e = Worn(h, r); var d = Eqp(e.eqp_key);
                if (e.eqplv < MaxEquipLv) throw new ServerError(NotReady, "Level the equipment up first");
                if ((int)d["next_id"] == 0 || Row("equipment", d["next_id"]) == null) throw new ServerError(AtMax, "Max class");
                if (((JObject)d["evolution"]).Properties().Any(m => Count(p, m.Name, Material) < (int)m.Value)) throw new ServerError(NoItem, "Not enough items");
                TakeGold(p, At(d["evolution_cost"], EquipColor(h, e) - 1));
                Spend(p, d["evolution"]);
                e.eqp_key = (string)d["next_id"]; e.classlv++; e.eqplv = 0;
                Rate(h);
                return new { equip = e, hero = h };
            }

            public static object UnloadEquip(World w, Request r)
            {
                var p = r.Player; var h = Find(r); var e = Worn(h, r);
                var costs = Eqp(e.eqp_key)["take_off_cost"] as JArray;
                TakeGold(p, costs == null || costs.Count == 0 ? 0 : At(costs, Math.Min(e.eqplv, costs.Count - 1)));
                h.equips.Remove(e);
                Bag(p, e.eqp_key, e.eqplv, 1);
                Rate(h);
                return new { hero = h, equip = new SimpleEquip { eqp_key = e.eqp_key, eqp_num = 1, eqp_lv = e.eqplv } };
            }

            /// <summary>Skin 0 is the card's own look; another skin of the card must be owned.</summary>
            public static object ChangeSkin(World w, Request r)
            {
                var h = Find(r); int id = r.Int("skin_id");
                var skin = id == 0 ? null : Row("skin", id);
                if (id != 0 && (skin == null || (string)skin["card_id"] != h.card_key || Count(r.Player, id.ToString(), Skin) == 0))
                    throw new ServerError(NoItem, "Skin not owned");
                h.skin_id = id;
                return new { hero = h };
            }

            /// <summary>A team of the player's own heroes, 1 to 5, kept under its number.</summary>
            public static object SaveFormation(World w, Request r)
            {
                var p = r.Player;
                var ids = r["heroids"].Split(new[] { '_', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (ids.Count == 0 || ids.Count > 5 || ids.Distinct().Count() != ids.Count || ids.Exists(id => !p.Heroes.Exists(h => h.heroid.ToString() == id)))
                    throw new ServerError(BadRequest, "Bad team");
                int sn = r["sn"] == "" ? 1 : r.Int("sn");
                var f = p.Formations.Find(o => o.sn == sn);
                if (f == null) p.Formations.Add(f = new OneFormation { sn = sn });
                f.list = string.Join("_", ids);
                return new { ce = p.FormationHeroes(sn).Sum(h => h.ce) };
            }
        }
    }
}
