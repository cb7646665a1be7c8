// Stands in for the game server's stage commands: the chapter map and its chests, a stage's attempts, fights and their results, sweeps, the stage ranking and the friend helper, by the tuitu tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A player's stage records ("map_type_stage" → stars, attempts used and bought, best time), opened chests, the fight under way and friend heroes used.</summary>
    public sealed class StageState
    {
        public sealed class Record { public int Star, Used, Bought, BestTime; }
        public sealed class Fight { public string Key; public int Seed; }
        public readonly Dictionary<string, Record> Records = new Dictionary<string, Record>();
        public readonly HashSet<string> Boxes = new HashSet<string>();
        public Fight Fighting;
        public List<int> UsedFriendHeroes = new List<int>();
        /// <summary>Heroes that won a Sakura challenge.</summary>
        public readonly List<int> SakuraHeroes = new List<int>();
        /// <summary>Adventure (type 4) attempts left today, shared by its stages, and those bought today.</summary>
        public int AdventureLeft = 4, AdventureBought;
        /// <summary>Where fight seeds come from (a test seeds it to replay the same battles).</summary>
        public Random Dice = new Random();
    }

    public static partial class Commands
    {
        public static class Stage
        {
            public const int Locked = 20301, NoTimes = 20302, NoAp = 20303, NoFight = 20304, NotSweepable = 20305, NoStars = 20306, NoJewel = 20307;
            /// <summary>Diamonds for a new day's attempts (the price the stage window shows).</summary>
            public const int TimesPrice = 50, SweepLevel = 12;

            static JObject Map(int map, int type) => Heroes.Row("tuitu_mapinfo", map + "_" + type);
            static JObject StageRow(int map, int type, int stage) => Heroes.Row("tuitu_stageinfo", map + "_" + type + "_" + stage) ?? throw new ServerError(BadRequest, "No such stage");

            static StageState.Record Rec(Player p, string key)
            {
                if (!p.Stage.Records.TryGetValue(key, out var rec)) p.Stage.Records[key] = rec = new StageState.Record();
                return rec;
            }

            static int Star(Player p, int map, int type, int stage) => p.Stage.Records.TryGetValue(map + "_" + type + "_" + stage, out var r) ? r.Star : 0;

            /// <summary>The next stage to fight on the map: the first without stars, if the player's level reaches it; 0 when none.</summary>
            static int Current(Player p, int map, int type)
            {
                var m = Map(map, type);
                if (m == null || p.Level < (int)m["unlock_lv"]) return 0;
                for (int s = 1; s <= (int)m["stage_num"]; s++)
                {
                    if (Star(p, map, type, s) > 0) continue;
                    var row = Heroes.Row("tuitu_stageinfo", map + "_" + type + "_" + s);
                    return row != null && p.Level >= (int)row["unlock_lv"] ? s : 0;
                }
                return 0;
            }

            /// <summary>Extendinfo.tuitu, as PlayerData reads it: "map_type_stage" of the next stage to fight on each map type.</summary>
            public static string Tuitu(Player p) => string.Join(",", Heroes.Rows("tuitu_mapinfo").Where(m => (int)m["map_id"] > 0)
                .GroupBy(m => (int)m["type_id"])
                .Select(g => g.Select(m => (int)m["map_id"]).OrderBy(map => map).Select(map => map + "_" + g.Key + "_" + Current(p, map, g.Key))
                    .FirstOrDefault(t => !t.EndsWith("_0")))
                .Where(t => t != null));

            static bool Open(Player p, int map, int type, int stage) => Star(p, map, type, stage) > 0 || Current(p, map, type) == stage;

            /// <summary>Attempts left today: the table's daily times plus those bought, less those used; a stage without a daily limit always has one.</summary>
            static int Left(Player p, JObject row, string key)
            {
                if ((int)row["type_id"] == 4) return p.Stage.AdventureLeft;
                int times = (int)row["times"];
                if (times == 0) return 1;
                p.Stage.Records.TryGetValue(key, out var r);
                return times + (r?.Bought ?? 0) - (r?.Used ?? 0);
            }

            static string Key(Request r) => r.Int("mapid") + "_" + r.Int("type") + "_" + r.Int("stageid");

            /// <summary>The map asked for, or (without mapid) the player's current chapter of that type: the first past the tutorial's chapter 0 with a stage left, else the last one open.</summary>
            public static object ShowMap(World w, Request r)
            {
                var p = r.Player; int type = r.Int("type") == 0 ? 1 : r.Int("type");
                int map = r.Int("mapid");
                if (r["mapid"] == "")
                {
                    var maps = Heroes.Rows("tuitu_mapinfo").Where(m => (int)m["type_id"] == type && (int)m["map_id"] > 0 && p.Level >= (int)m["unlock_lv"]).Select(m => (int)m["map_id"]).OrderBy(m => m).ToList();
                    map = maps.Where(m => Current(p, m, type) > 0).DefaultIfEmpty(maps.LastOrDefault()).First();
                    if (map == 0) map = 1;
                }
                var info = Map(map, type) ?? throw new ServerError(BadRequest, "No such map");
                string prefix = map + "_" + type + "_";
                var stages = p.Stage.Records.Where(o => o.Key.StartsWith(prefix) && o.Value.Star > 0)
                    .Select(o => new { stageid = int.Parse(o.Key.Substring(prefix.Length)), star = o.Value.Star, reset_tms = o.Value.Bought }).OrderBy(o => o.stageid).ToList();
                int starnum = stages.Sum(o => o.star), num = (int)info["stage_num"];
                return new
                {
                    unlock = p.Level >= (int)info["unlock_lv"] ? 1 : 0, mapid = map, starnum, stageid = Current(p, map, type), stagelist = stages,
                    boxlist = Enumerable.Range(1, 3).Select(sn => new { sn, needstarnum = sn * num, get = starnum >= sn * num ? 1 : 0, open = p.Stage.Boxes.Contains(map + "_" + type + "_" + sn) ? 1 : 0 }).ToList(),
                    challenged = 0, sakura_challenge = type == Sakura.MapType ? Sakura.Challenges(p, map) : new object[0],
                };
            }

            public static object ShowStage(World w, Request r)
            {
                var p = r.Player; var row = StageRow(r.Int("mapid"), r.Int("type"), r.Int("stageid"));
                return new { allow_fighting = Open(p, r.Int("mapid"), r.Int("type"), r.Int("stageid")) ? 1 : 0, star = Star(p, r.Int("mapid"), r.Int("type"), r.Int("stageid")), lefttms = Left(p, row, Key(r)) };
            }

            /// <summary>Another day's attempts for diamonds, once none are left.</summary>
            public static object BuyTimes(World w, Request r)
            {
                var p = r.Player; var row = StageRow(r.Int("mapid"), r.Int("type"), r.Int("stageid"));
                if (Left(p, row, Key(r)) > 0) throw new ServerError(BadRequest, "Attempts left");
                if (r.Int("type") == 4) return BuyAdventure(p);
                if (p.SysJewel + p.UserJewel < TimesPrice) throw new ServerError(NoJewel, "str_10078");
                TakeJewel(p, TimesPrice);
                Rec(p, Key(r)).Bought += (int)row["times"];
                return new { lefttms = Left(p, row, Key(r)) };
            }

            /// <summary>One more adventure attempt, up to the VIP level's "map_adventure" purchases a day, priced by their count.</summary>
            static object BuyAdventure(Player p)
            {
                var costs = (JArray)Heroes.Row("vip_cost_info", "map_adventure")["cost"];
                int price = (int)costs[Math.Min(p.Stage.AdventureBought, costs.Count - 1)];
                if (p.Stage.AdventureBought >= ((int?)Heroes.Row("vip", p.Vip)?["count"]?["map_adventure"] ?? 0)) throw new ServerError(BadRequest, "str_10166");
                if (p.SysJewel + p.UserJewel < price) throw new ServerError(NoJewel, "str_10078");
                TakeJewel(p, price);
                p.Stage.AdventureLeft++; p.Stage.AdventureBought++;
                return new { lefttms = p.Stage.AdventureLeft };
            }

            static void Use(Player p, JObject row, StageState.Record rec)
            {
                rec.Used++;
                if ((int)row["type_id"] == 4) p.Stage.AdventureLeft--;
            }

            static void TakeJewel(Player p, int n)
            {
                int sys = Math.Min(p.SysJewel, n);
                p.SysJewel -= sys; p.UserJewel -= n - sys;
            }

            static void CheckFight(Player p, Request r, JObject row, int count)
            {
                if (!Open(p, r.Int("mapid"), r.Int("type"), r.Int("stageid"))) throw new ServerError(Locked, "Stage locked");
                if (Left(p, row, Key(r)) < count) throw new ServerError(NoTimes, "str_10184");
                if (p.Ap < count * (int)row["ap"]) throw new ServerError(NoAp, "str_10185");
            }

            /// <summary>Starts a fight: the stage must be open, with an attempt and the stamina left; the seed both sides run the battle from.</summary>
            public static object Fighting(World w, Request r)
            {
                var p = r.Player; var row = StageRow(r.Int("mapid"), r.Int("type"), r.Int("stageid"));
                CheckFight(p, r, row, 1);
                int seed = p.Stage.Dice.Next(1, int.MaxValue);
                p.Stage.Fighting = new StageState.Fight { Key = Key(r), Seed = seed };
                return new { random_number = seed };
            }

            /// <summary>Gold within the stage's range, picked by the seed; the stage's player exp.</summary>
            static (int gold, int exp) Reward(Player p, JObject row, int seed)
            {
                var g = (JArray)row["gold"];
                int lo = g.Count > 0 ? (int)g[0] : 0, hi = g.Count > 1 ? (int)g[1] : lo;
                int gold = lo + (int)((uint)seed % (uint)(hi - lo + 1)), exp = (int)row["player_exp"];
                p.Gold += gold; p.GainExp(exp);
                return (gold, exp);
            }

            /// <summary>Ends the fight under way: a win takes the stage's stamina and an attempt, keeps the best stars and time, saves the tutorial step it names and gives the reward; a loss only ends it.</summary>
            public static object FightingResult(World w, Request r)
            {
                var p = r.Player; var row = StageRow(r.Int("mapid"), r.Int("type"), r.Int("stageid"));
                var fight = p.Stage.Fighting;
                if (fight == null || fight.Key != Key(r)) throw new ServerError(NoFight, "No fight under way");
                p.Stage.Fighting = null;
                if (r.Int("result") != 1) return new { star = 0, gold = 0, exp = 0, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
                if (r["guidetype"] != "") p.SetGuide(r["guidetype"], r.Int("guideid"));
                int star = Math.Clamp(r.Int("star"), 1, 3);
                p.Ap -= (int)row["ap"];
                var rec = Rec(p, Key(r));
                Use(p, row, rec);
                rec.Star = Math.Max(rec.Star, star);
                if (rec.BestTime == 0 || r.Int("passtime") < rec.BestTime) rec.BestTime = Math.Max(1, r.Int("passtime"));
                var (gold, exp) = Reward(p, row, fight.Seed);
                Daily.Count(p, Daily.StageWins.ElementAtOrDefault(r.Int("type")));
                return new { star, gold, exp, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
            }

            /// <summary>Clears a 3-star stage (not a main stage) without a fight: once ("tms" 1) or as often as attempts and stamina allow.</summary>
            public static object Sweeping(World w, Request r)
            {
                var p = r.Player; var row = StageRow(r.Int("mapid"), r.Int("type"), r.Int("stageid"));
                if ((int)row["stage_type"] == 1 || p.Level < SweepLevel) throw new ServerError(NotSweepable, "Stage cannot be swept");
                if (Star(p, r.Int("mapid"), r.Int("type"), r.Int("stageid")) < 3) throw new ServerError(NoStars, "Three stars needed");
                int ap = Math.Max(1, (int)row["ap"]);
                int count = r["tms"] == "1" ? 1 : Math.Min(Left(p, row, Key(r)), p.Ap / ap);
                CheckFight(p, r, row, Math.Max(1, count));
                var results = new List<object>();
                var rec = Rec(p, Key(r));
                for (int i = 1; i <= count; i++)
                {
                    p.Ap -= ap; Use(p, row, rec);
                    int seed = p.Stage.Dice.Next(1, int.MaxValue);
                    var (gold, exp) = Reward(p, row, seed);
                    results.Add(new { sn = i, gold, exp, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] });
                }
                Daily.Count(p, Daily.StageWins.ElementAtOrDefault(r.Int("type")), count);
                return new { resultlist = results };
            }

            /// <summary>Opens chest sn of a map once its stars reach sn × stage count: its gold, diamonds and stamina.</summary>
            public static object OpenBox(World w, Request r)
            {
                var p = r.Player; int map = r.Int("mapid"), type = r.Int("type"), sn = r.Int("sn");
                var info = Map(map, type) ?? throw new ServerError(BadRequest, "No such map");
                if (sn < 1 || sn > 3) throw new ServerError(BadRequest, "No such chest");
                int stars = p.Stage.Records.Where(o => o.Key.StartsWith(map + "_" + type + "_")).Sum(o => o.Value.Star);
                if (stars < sn * (int)info["stage_num"]) throw new ServerError(NoStars, "Not enough stars");
                if (!p.Stage.Boxes.Add(map + "_" + type + "_" + sn)) throw new ServerError(BadRequest, "Chest already opened");
                int gold = (int)info["gold_box" + sn], jewel = (int)info["diamond_box" + sn], ap = (int)info["ap_box" + sn];
                p.Gold += gold; p.SysJewel += jewel; p.Ap += ap;
                return new { sn, open = 1, ap, gold, jewel, itemlist = new object[0], herolist = new object[0], eqplist = new object[0], total_pve_box_count = p.Stage.Boxes.Count };
            }

            /// <summary>The players who cleared the stage: by their team's power, and by their best time.</summary>
            public static object Rank(World w, Request r)
            {
                int n = r.Int("rank_count") > 0 ? r.Int("rank_count") : 5;
                var done = w.Players.Where(o => o.Stage.Records.TryGetValue(Key(r), out var rec) && rec.Star > 0).ToList();
                object One(Player o) => new
                {
                    playername = o.Name, iconid = o.Icon, lv = o.Level, rank_formation_ce = o.Ce, passtm = o.Stage.Records[Key(r)].BestTime.ToString(), createtm = o.CreateTm,
                    rank_formation = o.FormationHeroes(1).Select(h => new { h.card_key, h.lv, h.star, h.ce }).ToList(),
                };
                return new
                {
                    ce_ranks = done.OrderByDescending(o => o.Ce).Take(n).Select(One).ToList(),
                    tm_ranks = done.OrderBy(o => o.Stage.Records[Key(r)].BestTime).Take(n).Select(One).ToList(),
                };
            }

            /// <summary>Borrows a friend's captain for a fight, once a day each.</summary>
            public static object UseFriendCaptain(World w, Request r)
            {
                var p = r.Player; int id = r.Int("heroid");
                if (!p.Friends.Select(w.FindPlayer).Any(f => f != null && MailFriends.Captain(f)?.heroid == id)) throw new ServerError(BadRequest, "Not a friend's captain");
                if (p.Stage.UsedFriendHeroes.Contains(id)) throw new ServerError(BadRequest, "Used today");
                p.Stage.UsedFriendHeroes.Add(id);
                return new { today_used_heroid = p.Stage.UsedFriendHeroes };
            }
        }
    }
}
