// Stands in for the game server's SuLa commands: each stage's state, the team, the stationed heroes, resets, sweeps and the
// trippy forest's floors, by the tuitu tables (type 6; the forest's 14 and 15) under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// A player's SuLa: each stage's status by "map_stage" (0 locked, 1 to fight, 2 to station, 3 stationed, 4 award taken),
    /// its status before the last reset, the hero stationed there and when the station ends; the team, resets left and the fight
    /// under way; the forest's floor, its last team and the heroes fallen there.
    /// </summary>
    public sealed class SulaState
    {
        public sealed class Fight { public int Map, Stage, Seed; }
        public sealed class Post { public int HeroId; public long End; }
        public readonly Dictionary<string, int> Status = new Dictionary<string, int>();
        public readonly Dictionary<string, int> Before = new Dictionary<string, int>();
        public readonly Dictionary<string, Post> Posts = new Dictionary<string, Post>();
        public string Team = "";
        public int ResetLeft = 3;
        public Fight Fighting;
        public int Floor = 1;
        public string ForestTeam = "";
        public readonly List<int> Fallen = new List<int>();
        public Fight ForestFight;
    }

    public static partial class Commands
    {
        public static class Sula
        {
            public const int Type = 6, NotOpen = 21901, NoTeam = 21902, NoAp = 21903, NoFight = 21904, NotReached = 21905, NoReset = 21906,
                NoPatrol = 21907, NothingToSweep = 21908, PatrolItem = 500020, Reached = 5;

            /// <summary>The SuLa stages of the table in map and stage order, the first one open to fight on first use.</summary>
            static IEnumerable<JObject> Stages() => Heroes.Rows("tuitu_stageinfo").Where(s => (int)s["type_id"] == Type)
                .OrderBy(s => (int)s["map_id"]).ThenBy(s => (int)s["stage_id"]);

            static SulaState State(Player p)
            {
                if (p.Sula.Status.Count == 0)
                    foreach (var s in Stages()) p.Sula.Status[s["map_id"] + "_" + s["stage_id"]] = p.Sula.Status.Count == 0 ? 1 : 0;
                return p.Sula;
            }

            static JObject StageRow(string key) { var k = key.Split('_'); return Heroes.Row("tuitu_stageinfo", k[0] + "_" + Type + "_" + k[1]); }

            /// <summary>A stationed stage whose time is up reads as its award reached.</summary>
            static int StatusOf(SulaState st, string key) =>
                st.Status[key] == 3 && st.Posts.TryGetValue(key, out var post) && World.Now >= post.End ? Reached : st.Status[key];

            static object Maps(SulaState st) => st.Status.Keys.Select(k => new
            {
                mapid = int.Parse(k.Split('_')[0]), stageid = int.Parse(k.Split('_')[1]), status = StatusOf(st, k),
                heroid = st.Posts.TryGetValue(k, out var post) ? post.HeroId : 0, livecd = post == null ? 0 : (int)Math.Max(0, post.End - World.Now),
                reset_before_status = st.Before.TryGetValue(k, out var b) ? b : 0,
            }).ToList();

            public static object Open(World w, Request r)
            {
                var p = r.Player; var st = State(p);
                return new { maps = Maps(st), reset_max_tms = 3, reset_tms = st.ResetLeft, reset_cd = 0, sula_coin = p.SulaCoin, formation_ids = st.Team };
            }

            /// <summary>Keeps the team: heroes the player owns, by id joined with '_'.</summary>
            public static object Formation(World w, Request r)
            {
                var p = r.Player; var ids = r["formation_ids"].Split('_', StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length == 0 || !ids.All(id => p.Heroes.Exists(h => h.heroid.ToString() == id))) throw new ServerError(NoTeam, "str_10183");
                State(p).Team = string.Join("_", ids);
                return new { formation_ids = p.Sula.Team };
            }

            static string Key(Request r) => r.Int("mapid") + "_" + r.Int("stageid");

            static JObject Row(Request r) => Heroes.Row("tuitu_stageinfo", r.Int("mapid") + "_" + Type + "_" + r.Int("stageid")) ?? throw new ServerError(BadRequest, "No such stage");

            /// <summary>A SuLa stage's stamina, as its challenge window shows it under a running stamina welfare.</summary>
            static int Ap(World w, Player p, JObject row) => (int)((int)row["ap"] * Events.Rate(w, p, Events.SulaAp));

            /// <summary>
            /// A fight's reward: the stamina taken, gold in the stage's range (picked by the seed), exp and the stage's coins; on a SuLa
            /// stage (w given, not the forest's) the stamina, gold and coins under the running welfare activities.
            /// </summary>
            static (int gold, int exp, int coin) Win(Player p, JObject row, int seed, World w = null)
            {
                p.Ap -= w == null ? (int)row["ap"] : Ap(w, p, row);
                var g = (JArray)row["gold"];
                int lo = g.Count > 0 ? (int)g[0] : 0, hi = g.Count > 1 ? (int)g[1] : lo;
                int gold = lo + (int)((uint)seed % (uint)(hi - lo + 1)), exp = (int)row["player_exp"], coin = (int)row["sula_coin"];
                if (w != null) { gold = (int)(gold * Events.Rate(w, p, Events.SulaFightGold)); coin = (int)(coin * Events.Rate(w, p, Events.SulaFightCoin)); }
                p.Gold += gold; p.GainExp(exp); p.SulaCoin += coin;
                return (gold, exp, coin);
            }

            /// <summary>A stage won: open for stationing, and the next one, if locked, open to fight.</summary>
            static void Clear(SulaState st, string key)
            {
                st.Status[key] = 2;
                st.Before.Remove(key);
                var next = st.Status.Keys.SkipWhile(k => k != key).Skip(1).FirstOrDefault();
                if (next != null && st.Status[next] == 0) st.Status[next] = 1;
            }

            /// <summary>Starts a fight on a stage open to fight, with a team and the stage's stamina at hand.</summary>
            public static object Fighting(World w, Request r)
            {
                var p = r.Player; var row = Row(r); var st = State(p);
                if (st.Status[Key(r)] != 1) throw new ServerError(NotOpen, "Stage not open");
                if (st.Team == "") throw new ServerError(NoTeam, "str_10183");
                if (p.Ap < Ap(w, p, row)) throw new ServerError(NoAp, "str_10185");
                int seed = p.Stage.Dice.Next(1, int.MaxValue);
                st.Fighting = new SulaState.Fight { Map = r.Int("mapid"), Stage = r.Int("stageid"), Seed = seed };
                return new { random_number = seed };
            }

            /// <summary>Ends the fight: a win is rewarded and clears the stage.</summary>
            public static object FightingResult(World w, Request r)
            {
                var p = r.Player; var row = Row(r); var st = State(p); var fight = st.Fighting;
                if (fight == null || fight.Map != r.Int("mapid") || fight.Stage != r.Int("stageid")) throw new ServerError(NoFight, "No fight under way");
                st.Fighting = null;
                string key = Key(r);
                if (r.Int("result") != 1) return new { status = st.Status[key], sula_coin = p.SulaCoin, gold = 0, exp = 0, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
                var (gold, exp, _) = Win(p, row, fight.Seed, w);
                Clear(st, key);
                return new { status = 2, sula_coin = p.SulaCoin, gold, exp, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
            }

            /// <summary>Stations a hero the player owns, not stationed elsewhere, on a stage open for it, for the VIP level's time.</summary>
            public static object Live(World w, Request r)
            {
                var p = r.Player; var st = State(p); string key = Key(r); int hero = r.Int("heroid");
                Row(r);
                if (st.Status[key] != 2) throw new ServerError(NotOpen, "Stage not open for stationing");
                if (!p.Heroes.Exists(h => h.heroid == hero) || st.Posts.Values.Any(o => o.HeroId == hero)) throw new ServerError(BadRequest, "str_10322");
                int cd = (int?)Heroes.Row("vip", p.Vip)?["sula_hook_cd"] ?? 3600;
                st.Posts[key] = new SulaState.Post { HeroId = hero, End = World.Now + cd };
                st.Status[key] = 3;
                Daily.Count(p, Daily.SulaRest);
                return new { status = 3, heroid = hero, livecd = cd };
            }

            /// <summary>
            /// A station's award, as the station window reckons it: the stage's base coins raised by the hero's star bonus, and its base
            /// gold raised by the hero's power against the stage's gold_influence {"power": [k, t, s]} (k·power/t up to t, then k·log10((power-t)/s+1)+k);
            /// the running welfare activities scale the base parts alone.
            /// </summary>
            static (int gold, int coin) Award(World w, Player p, string key)
            {
                var row = StageRow(key); var hero = p.Heroes.Find(h => h.heroid == p.Sula.Posts[key].HeroId);
                float coinBonus = hero == null ? 0 : (float?)Heroes.Row("star_bonus", hero.star)?["sula_coin"] ?? 0, goldBonus = 0;
                if (hero != null && row["gold_influence"]?["power"] is JArray inf && inf.Count > 2)
                {
                    float k = (float)inf[0], t = (float)inf[1], s = (float)inf[2], power = hero.ce;
                    goldBonus = power > t ? k * (float)Math.Log10((power - t) / s + 1) + k : k * power / t;
                }
                int gold = (int)row["gold_on_hook"], coin = (int)row["sula_coin_on_hook"];
                return ((int)(gold * Events.Rate(w, p, Events.SulaGold)) + (int)(gold * goldBonus), (int)(coin * Events.Rate(w, p, Events.SulaCoin)) + (int)(coin * coinBonus));
            }

            static string Reachedkey(Request r)
            {
                var st = State(r.Player); string key = Key(r);
                if (!st.Status.ContainsKey(key) || StatusOf(st, key) != Reached) throw new ServerError(NotReached, "Award not reached yet");
                return key;
            }

            public static object AwardInfo(World w, Request r)
            {
                var (gold, coin) = Award(w, r.Player, Reachedkey(r));
                return new { gold, sula_coin = coin };
            }

            /// <summary>Gives the station's award; the hero leaves and the stage is done until a reset.</summary>
            public static object GetAward(World w, Request r)
            {
                var p = r.Player; string key = Reachedkey(r); var (gold, coin) = Award(w, p, key);
                p.Gold += gold; p.SulaCoin += coin;
                p.Sula.Posts.Remove(key);
                p.Sula.Status[key] = 4;
                return new { status = 4, heroid = 0, livecd = 0, sula_coin = p.SulaCoin };
            }

            /// <summary>Uses a reset: the stages lock again (the first open to fight), each keeping its status before, for sweeping.</summary>
            public static object Reset(World w, Request r)
            {
                var p = r.Player; var st = State(p);
                if (st.ResetLeft <= 0) throw new ServerError(NoReset, "str_10327");
                st.ResetLeft--;
                bool first = true;
                foreach (var k in st.Status.Keys.ToList())
                {
                    st.Before[k] = StatusOf(st, k);
                    st.Status[k] = first ? 1 : 0;
                    first = false;
                }
                st.Posts.Clear();
                return new { maps = Maps(st), reset_max_tms = 3, reset_tms = st.ResetLeft, reset_cd = 0, sula_coin = p.SulaCoin, formation_ids = st.Team };
            }

            /// <summary>With a patrol item, clears every stage cleared before the reset and not yet again, for their stamina and rewards.</summary>
            public static object Sweeping(World w, Request r)
            {
                var p = r.Player; var st = State(p);
                if (Heroes.Count(p, PatrolItem.ToString(), 2) <= 0) throw new ServerError(NoPatrol, "str_10561");
                var keys = st.Status.Keys.Where(k => st.Before.TryGetValue(k, out var b) && b >= 2 && st.Status[k] <= 1).ToList();
                if (keys.Count == 0) throw new ServerError(NothingToSweep, "str_10547");
                if (keys.Sum(k => Ap(w, p, StageRow(k))) > p.Ap) throw new ServerError(NoAp, "str_10185");
                int gold = 0, exp = 0;
                foreach (var k in keys)
                {
                    var won = Win(p, StageRow(k), p.Stage.Dice.Next(1, int.MaxValue), w);
                    gold += won.gold; exp += won.exp;
                    Clear(st, k);
                }
                var item = Heroes.Give(p, PatrolItem.ToString(), 2, -1);
                if (item.item_num == 0) p.Items.Remove(item);
                return new { maps = Maps(st), item, sula_coin = p.SulaCoin, gold, exp, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
            }

            // ---- the trippy forest: one stage a floor, every fifth floor the boss's (type 15) ----
            static JObject ForestRow(int floor) => Heroes.Row("tuitu_stageinfo", "1_" + (floor % 5 == 0 ? 15 : 14) + "_1");

            public static object AfList(World w, Request r)
            {
                var st = r.Player.Sula;
                return new { current_floor = st.Floor, hero_list = string.Join(",", st.Fallen), last_list = st.ForestTeam };
            }

            /// <summary>Starts the floor's fight with heroes the player owns that have not fallen here, and the stage's stamina at hand.</summary>
            public static object AfBattle(World w, Request r)
            {
                var p = r.Player; var st = p.Sula; var row = ForestRow(st.Floor);
                var ids = r["heroids"].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                if (ids.Count == 0 || !ids.All(id => p.Heroes.Exists(h => h.heroid == id) && !st.Fallen.Contains(id))) throw new ServerError(NoTeam, "str_10183");
                if (p.Ap < (int)row["ap"]) throw new ServerError(NoAp, "str_10185");
                st.ForestTeam = string.Join(",", ids);
                st.ForestFight = new SulaState.Fight { Map = (int)row["type_id"], Stage = (int)row["stage_id"], Seed = p.Stage.Dice.Next(1, int.MaxValue) };
                return new { floor = st.Floor, typeid = st.ForestFight.Map, stageid = st.ForestFight.Stage, random_number = st.ForestFight.Seed };
            }

            /// <summary>Ends the floor's fight: a win is rewarded (the coins gained, not the total) and climbs a floor; a loss, the team falls.</summary>
            public static object AfResult(World w, Request r)
            {
                var p = r.Player; var st = p.Sula; var fight = st.ForestFight;
                if (fight == null || fight.Map != r.Int("typeid") || fight.Stage != r.Int("stageid")) throw new ServerError(NoFight, "No fight under way");
                st.ForestFight = null;
                if (r.Int("result") != 1)
                {
                    st.Fallen.AddRange(st.ForestTeam.Split(',').Select(int.Parse).Where(id => !st.Fallen.Contains(id)));
                    return new { sula_coin = 0, gold = 0, exp = 0, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
                }
                var (gold, exp, coin) = Win(p, ForestRow(st.Floor), fight.Seed);
                st.Floor++;
                return new { sula_coin = coin, gold, exp, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
            }
        }
    }
}
