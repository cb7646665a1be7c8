// Stands in for the game server's daily commands: daily tasks and their progress boxes, achievements, challenges and the month sign-in, by the tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class AchievementOne { public int type, count, progress; }
    public sealed class ChallengeOne { public int id, count, award; }

    public static partial class Commands
    {
        internal static class Daily
        {
            public const int NotYet = 20901, Taken = 20902, SignedToday = 20903;
            /// <summary>The daily task conditions (day_task "condition", as the client's DAILY_PROGRESS_TYPE names them); the level achievement; a paid challenge refresh's diamonds; the game's day starts 5 hours after midnight.</summary>
            public const int StageWin = 1, PvpDo = 2, DrawDo = 3, ApBuy = 4, EquipWin = 5, BossWin = 6, EquipResolve = 7, ItemSold = 8, AdventureWin = 9, SulaRest = 10, RankWin = 11, TowerGo = 12;
            public const int LevelType = 1, RefreshCost = 20, DayShift = 18000;
            /// <summary>The condition of a stage win by its map type (main, elite, equipment, adventure).</summary>
            public static readonly int[] StageWins = { 0, StageWin, RankWin, EquipWin, AdventureWin };
            /// <summary>The achievement types and the challenges (by their rows' texts) that a condition's plays count toward.</summary>
            static readonly Dictionary<int, int> AchievementOf = new Dictionary<int, int> { [DrawDo] = 9 },
                ChallengeOf = new Dictionary<int, int> { [StageWin] = 1, [PvpDo] = 2, [BossWin] = 4, [AdventureWin] = 11, [TowerGo] = 14 };
            const int Held = 3;
            const string MonthSignType = "30";

            /// <summary>The seeded players have done the first task (3 main stages), a challenge (5 main stages) and drawn 3 cards.</summary>
            public static void Seed(World w)
            {
                foreach (var p in w.Players)
                {
                    Task(p, 1).count = 3;
                    Challenges(p)[0].count = (int)Heroes.Row("challenge", Challenges(p)[0].id)["require"];
                    Achievements(p).Find(a => a.type == 9).count = 3;
                }
            }

            // ---- the player's lists, filled from the tables on first use ----
            static List<DaytaskTask> Tasks(Player p)
            {
                foreach (var row in Heroes.Rows("day_task").Where(o => !p.DayTasks.Exists(t => t.taskid == (int)o["id"])))
                    p.DayTasks.Add(new DaytaskTask { taskid = (int)row["id"] });
                return p.DayTasks;
            }

            static DaytaskTask Task(Player p, int id) => Tasks(p).Find(t => t.taskid == id);

            static List<DaytaskProgress> Boxes(Player p)
            {
                foreach (var row in Heroes.Rows("day_task_progress_award").Where(o => !p.DayProgress.Exists(b => b.progressid == (int)o["progress"])))
                    p.DayProgress.Add(new DaytaskProgress { progressid = (int)row["progress"] });
                return p.DayProgress;
            }

            static List<AchievementOne> Achievements(Player p)
            {
                foreach (var row in Heroes.Rows("achievement").Where(o => !p.Achievements.Exists(a => a.type == (int)o["type"])))
                    p.Achievements.Add(new AchievementOne { type = (int)row["type"] });
                p.Achievements.Where(a => a.type == LevelType).ToList().ForEach(a => a.count = p.Level);
                return p.Achievements;
            }

            static List<ChallengeOne> Challenges(Player p)
            {
                if (p.Challenges.Count == 0)
                    p.Challenges.AddRange(Heroes.Rows("challenge").Take(Held).Select(o => new ChallengeOne { id = (int)o["id"] }));
                return p.Challenges;
            }

            /// <summary>Counts a play toward the daily tasks of its condition, and the achievement and challenges it counts toward.</summary>
            public static void Count(Player p, int condition, int n = 1)
            {
                foreach (var t in Tasks(p).Where(t => (int?)Heroes.Row("day_task", t.taskid)?["condition"] == condition)) t.count += n;
                foreach (var a in Achievements(p).Where(a => AchievementOf.TryGetValue(condition, out int type) && a.type == type)) a.count += n;
                foreach (var c in Challenges(p).Where(c => ChallengeOf.TryGetValue(condition, out int id) && c.id == id)) c.count += n;
            }

            /// <summary>Gives a row's gold, diamonds and items ({key: [kind, n]}), listing the items as the reply does.</summary>
            static List<ItemOne> Give(Player p, JObject row, string gold = "gold", string jewel = "jewel", string item = "item")
            {
                p.Gold += (int?)row[gold] ?? 0;
                p.SysJewel += (int?)row[jewel] ?? 0;
                var items = new List<ItemOne>();
                foreach (var o in (row[item] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                {
                    Heroes.Give(p, o.Name, (int)o.Value[0], (int)o.Value[1]);
                    items.Add(new ItemOne { item_key = o.Name, item_type = (int)o.Value[0], item_num = (int)o.Value[1] });
                }
                return items;
            }

            // ---- daily tasks ----
            public static object Info(World w, Request r) => new { task_list = Tasks(r.Player), progress_list = Boxes(r.Player) };

            /// <summary>
            /// A task (type "task", param its id) once its count reaches its need, or a progress box (type
            /// "progress", param its threshold) once the claimed tasks' points reach it; each once.
            /// </summary>
            public static object GetAward(World w, Request r)
            {
                var p = r.Player;
                JObject row;
                int contribution = 0, vipExp = 0;
                if (r["type"] == "task")
                {
                    var t = Task(p, r.Int("param"));
                    row = Heroes.Row("day_task", r.Int("param"));
                    if (t == null || row == null) throw new ServerError(BadRequest, "No such task");
                    if (t.status == 1) throw new ServerError(Taken, "str_10153");
                    if (t.count < (int)row["need"] || p.Level < (int)row["unlock_lv"]) throw new ServerError(NotYet, "Not reached yet");
                    t.status = 1;
                }
                else
                {
                    var b = Boxes(p).Find(o => o.progressid == r.Int("param"));
                    row = Heroes.Row("day_task_progress_award", r.Int("param"));
                    if (b == null || row == null) throw new ServerError(BadRequest, "No such box");
                    if (b.status == 1) throw new ServerError(Taken, "str_10153");
                    int points = p.DayTasks.Where(t => t.status == 1).Sum(t => (int?)Heroes.Row("day_task", t.taskid)?["progress"] ?? 0);
                    if (points < b.progressid) throw new ServerError(NotYet, "Not reached yet");
                    b.status = 1;
                    contribution = (int)row["contribution"];
                    vipExp = (int)row["vip_exp"];
                    p.Coin += contribution;
                    p.VipExp += vipExp;
                    p.Exp += (int)row["player_exp"];
                }
                var items = Give(p, row);
                return new
                {
                    task_list = p.DayTasks, progress_list = p.DayProgress, vip = p.Vip, viptotalexp = p.VipExp, jewel = (int?)row["jewel"] ?? 0,
                    gold = (int?)row["gold"] ?? 0, contribution, vip_exp = vipExp, itemlist = items, herolist = new object[0], eqplist = new object[0],
                };
            }

            // ---- achievements ----
            public static object Achievements(World w, Request r) => new { list = Achievements(r.Player) };

            /// <summary>The next stage (progress) of an achievement type, once its count reaches the stage's require.</summary>
            public static object AchievementAward(World w, Request r)
            {
                var a = Achievements(r.Player).Find(o => o.type == r.Int("type"));
                var row = Heroes.Row("achievement", r.Int("type"));
                int stage = r.Int("progress");
                if (a == null || row == null || stage < 1 || stage > 6 || (int)row["stage" + stage + "_require"] == 0) throw new ServerError(BadRequest, "No such stage");
                if (stage <= a.progress) throw new ServerError(Taken, "str_10153");
                if (stage > a.progress + 1 || a.count < (int)row["stage" + stage + "_require"]) throw new ServerError(NotYet, "Not reached yet");
                a.progress = stage;
                var items = Give(r.Player, row, "stage" + stage + "_gold", "stage" + stage + "_jewel", "stage" + stage + "_item");
                return new
                {
                    progress = a.progress, coin = 0, badge = 0, skillpoint = 0, jewel = (int)row["stage" + stage + "_jewel"], ap = 0,
                    gold = (int)row["stage" + stage + "_gold"], sula_coin = 0, itemlist = items, herolist = new object[0], eqplist = new object[0],
                };
            }

            // ---- challenges ----
            public static object ChallengeAll(World w, Request r) => new { info = Challenges(r.Player), free = r.Player.ChallengeRefreshTms };

            static ChallengeOne Challenge(Request r) =>
                r.Int("index") >= 1 && r.Int("index") <= Challenges(r.Player).Count ? r.Player.Challenges[r.Int("index") - 1] : throw new ServerError(BadRequest, "No such challenge");

            public static object ChallengeAward(World w, Request r)
            {
                var c = Challenge(r);
                var row = Heroes.Row("challenge", c.id);
                if (c.award == 1) throw new ServerError(Taken, "str_10153");
                if (c.count < (int)row["require"]) throw new ServerError(NotYet, "Not reached yet");
                c.award = 1;
                var items = Give(r.Player, row);
                return new
                {
                    coin = 0, badge = 0, skillpoint = 0, jewel = (int)row["jewel"], ap = 0, gold = (int)row["gold"], sula_coin = 0,
                    itemlist = items, herolist = new object[0], eqplist = new object[0],
                };
            }

            /// <summary>Swaps a challenge for the next one in the table that the player doesn't hold: the first refresh free, then RefreshCost diamonds each.</summary>
            public static object ChallengeRefresh(World w, Request r)
            {
                var p = r.Player;
                var c = Challenge(r);
                if (p.ChallengeRefreshTms > 0) TakeJewel(p, RefreshCost);
                var ids = Heroes.Rows("challenge").Select(o => (int)o["id"]).ToList();
                int next = ids.Skip(ids.IndexOf(c.id) + 1).Concat(ids).First(id => !p.Challenges.Exists(o => o.id == id));
                p.Challenges[p.Challenges.IndexOf(c)] = new ChallengeOne { id = next };
                p.ChallengeRefreshTms++;
                return new { info = p.Challenges, free = p.ChallengeRefreshTms };
            }

            // ---- month sign-in: active_list "30" holds [the last sign's game-day time, days signed, boxes taken] ----
            /// <summary>The month sign-in's state, its days and boxes started afresh when a new month begins (kept so, for the screen to read).</summary>
            public static List<long> MonthState(Player p)
            {
                var today = DateTimeOffset.FromUnixTimeSeconds(World.Now - DayShift).UtcDateTime;
                if (!p.ActiveStatus.TryGetValue(MonthSignType, out var s)) return new List<long> { 0, 0, 0 };
                var state = s.Select(v => long.TryParse(v, out long n) ? n : 0).ToList();
                var last = DateTimeOffset.FromUnixTimeSeconds(state[0]).UtcDateTime;
                if (last.Year == today.Year && last.Month == today.Month) return state;
                p.ActiveStatus[MonthSignType] = new List<string> { state[0].ToString(), "0", "0" };
                return new List<long> { state[0], 0, 0 };
            }

            public static object MonthSign(World w, Request r)
            {
                var p = r.Player;
                long now = World.Now - DayShift;
                var today = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime;
                var state = MonthState(p);
                var last = DateTimeOffset.FromUnixTimeSeconds(state[0]).UtcDateTime;
                var row = Heroes.Row("month_login", today.Month + "_" + r.Int("type") + "_" + r.Int("index"));
                if (row == null) throw new ServerError(BadRequest, "No such day");
                if (r.Int("type") == 1)
                {
                    if (last.Date == today.Date) throw new ServerError(SignedToday, "Already signed in today");
                    if (r.Int("index") != state[1] + 1) throw new ServerError(NotYet, "Not this day");
                    state = new List<long> { now, state[1] + 1, state[2] };
                }
                else
                {
                    if (r.Int("index") <= state[2]) throw new ServerError(Taken, "str_10153");
                    if (r.Int("index") != state[2] + 1 || state[1] < (int)row["day"]) throw new ServerError(NotYet, "Not reached yet");
                    state[2]++;
                }
                p.ActiveStatus[MonthSignType] = state.Select(v => v.ToString()).ToList();
                int coin = (int)row["guild_coin"], badge = (int)row["pvp_coin"], sula = (int)row["sula_coin"], ap = (int)row["ap"];
                p.Coin += coin; p.Badge += badge; p.SulaCoin += sula; p.Ap += ap;
                var list = (JArray)row["reward"];
                var items = new List<ItemOne>();
                for (int i = 2; i < list.Count; i += 3)
                {
                    int kind = (string)list[i - 2] == "material" ? Heroes.Material : (string)list[i - 2] == "item" ? Heroes.ItemKind : 0;
                    if (kind == 0) continue;
                    Heroes.Give(p, (string)list[i - 1], kind, (int)list[i]);
                    items.Add(new ItemOne { item_key = (string)list[i - 1], item_type = kind, item_num = (int)list[i] });
                }
                p.Gold += (int)row["gold"];
                p.SysJewel += (int)row["diamond"];
                return new
                {
                    active_list = Newtonsoft.Json.JsonConvert.SerializeObject(p.ActiveStatus), coin, badge, skillpoint = 0, jewel = (int)row["diamond"], ap,
                    gold = (int)row["gold"], sula_coin = sula, itemlist = items, herolist = new object[0], eqplist = new object[0],
                };
            }
        }
    }
}
