// Stands in for the game server's activity commands: the condition progress, one type's refresh and the days-task claims.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class ActiveConditionSum { public int id, day_index, index, type, sum; }

    public static partial class Commands
    {
        internal static class Events
        {
            public const int DaysTasks = 2, ApSale = 5, LevelUp = 14, ApSaleJp = 38, GuildBoss = 12, DemonChallenge = 20, MaxLevel = 21, RedPacket = 27, Quiz = 28, QuizPoints = 10, QuizGold = 100;
            public const string SpringCoin = "600024";
            static readonly Random random = new Random();

            /// <summary>
            /// A days-task activity (day 1 starts 5 hours back, the game's day change) with two
            /// conditions, and their texts; the seeded players have done 3 logins and 2 stages.
            /// </summary>
            public static void Seed(World w)
            {
                int now = (int)World.Now;
                const string day = "{\"condition_count\":2,\"condition1\":{\"type\":1,\"need\":3,\"award\":{\"money\":\"1000,0,0,0,0,0,0\"}},"
                    + "\"condition2\":{\"type\":2,\"need\":5,\"award\":{\"money\":\"0,20,0,0,0,0,0\"}}}";
                w.Actives.Add(new ActiveInfo { id = 104, active_type = DaysTasks, active_order = 4, active_name = "HldPatternDaysTask", content = "str_10562",
                    start_time = now - 18000, end_time = now + 7 * 86400, json_info = "{\"day_count\":1,\"need\":1,\"day1\":" + day + "}" });
                w.ConditionTexts.Add(new ActiveConditionText { type = 1, text = "登录{0}次" });
                w.ConditionTexts.Add(new ActiveConditionText { type = 2, module = 3, text = "通关关卡{0}次" });
                // The level cap's award box for level 20, and the red packets that spring coins open (the ally has 250 exp past the cap and 12 coins).
                w.Actives.Add(new ActiveInfo { id = 106, active_type = MaxLevel, active_order = 6, active_name = "HldPatternAwardBox", content = "Level cap supplies",
                    start_time = now - 86400, end_time = now + 7 * 86400, json_info = "{\"max_level\":20,\"consume\":100}" });
                w.Actives.Add(new ActiveInfo { id = 107, active_type = RedPacket, active_order = 7, active_name = "HldPatternAwardBox", content = "Red packets",
                    start_time = now - 86400, end_time = now + 7 * 86400, json_info = "{\"consume\":5}" });
                var ally = w.Players.Find(o => o.Name == "Ally");
                ally.OverflowExp = 250;
                ally.Items.Add(new ItemOne { item_key = SpringCoin, item_type = 3, item_num = 12 });
                // The guild boss ranking, its list made at each request (Live).
                w.Actives.Add(new ActiveInfo { id = 109, active_type = GuildBoss, active_order = 10, start_time = now - 86400, end_time = now + 7 * 86400 });
                w.Guilds.ForEach(g => g.BossScore = 1200);
                // A button-only entry that leads to the demon challenge.
                w.Actives.Add(new ActiveInfo { id = 110, active_type = DemonChallenge, active_order = 10, active_name = "HldPatternTextBtn", content = "Demon challenge",
                    start_time = now - 86400, end_time = now + 7 * 86400 });
                // The level rewards, and the daily quiz, open all day from midnight.
                w.Actives.Add(new ActiveInfo { id = 112, active_type = LevelUp, active_order = 5, start_time = now - 86400, end_time = now + 7 * 86400 });
                w.Actives.Add(new ActiveInfo { id = 108, active_type = Quiz, active_order = 8, active_name = "HldPatternQA", content = "Daily quiz",
                    start_time = now - 86400, end_time = now + 7 * 86400, json_info = "{\"point\":\"0\",\"duration\":\"86400\"}" });
                foreach (var p in w.Players)
                {
                    p.ConditionSums.Add(new ActiveConditionSum { id = 104, day_index = 1, index = 1, type = 1, sum = 3 });
                    p.ConditionSums.Add(new ActiveConditionSum { id = 104, day_index = 1, index = 2, type = 2, sum = 2 });
                }
            }

            /// <summary>An activity as the player gets it: the guild boss ranking carries the player's guild name ("False" without one) and the guilds by score.</summary>
            public static ActiveInfo Live(World w, ActiveInfo a, Player p)
            {
                if (a.active_type != GuildBoss) return a;
                var live = (ActiveInfo)a.MemberwiseCopy();
                live.json_info = JsonConvert.SerializeObject(new
                {
                    name = w.Guilds.Find(g => g.Id == p.GuildId)?.Name ?? "False",
                    list = w.Guilds.OrderByDescending(g => g.BossScore).ToDictionary(g => g.Id.ToString(), g => new[] { g.Name, g.BossScore.ToString() }),
                });
                return live;
            }

            /// <summary>
            /// A stamina purchase's price under a running stamina sale (json_info "rate", a percent
            /// of the price, as the client reckons it); a sale that makes it free is then used up ("0").
            /// </summary>
            public static int ApBuyCost(Player p, World w, int cost)
            {
                long now = World.Now;
                var sale = w.Actives.Find(a => (a.active_type == ApSale || a.active_type == ApSaleJp) && a.start_time <= now && now <= a.end_time
                    && !(p.ActiveStatus.TryGetValue(a.active_type.ToString(), out var s) && s.Count > 0 && s[0] == "0") && JObject.Parse(a.json_info)["rate"] != null);
                if (sale == null) return cost;
                cost = (int)(cost * ((float)JObject.Parse(sale.json_info)["rate"] / 100f));
                if (cost <= 0) p.ActiveStatus[sale.active_type.ToString()] = new List<string> { "0" };
                return cost;
            }

            public static object ConditionSum(World w, Request r) => new { sumlist = r.Player.ConditionSums };

            public static object GetSome(World w, Request r) => new
            {
                actives = w.Actives.Where(a => a.active_type == r.Int("type")).Select(a => Live(w, a, r.Player)).ToList(),
                active_list = JsonConvert.SerializeObject(r.Player.ActiveStatus),
            };

            /// <summary>The level cap's box: at the activity's level, its consume of exp past the cap opens one box drawn by chance.</summary>
            public static object OverflowBox(World w, Request r) => Box(w, r, MaxLevel, "max_level_box", (p, info) =>
            {
                if (p.Level != (int)info["max_level"] || p.OverflowExp < (int)info["consume"]) throw new ServerError(Vip.NotYet, "Not enough exp");
                p.OverflowExp -= (int)info["consume"];
            });

            /// <summary>A red packet: its consume of spring coins opens one box drawn by chance.</summary>
            public static object SpringBox(World w, Request r) => Box(w, r, RedPacket, "festival2017_box", (p, info) =>
            {
                var coins = p.Items.Find(i => i.item_key == SpringCoin);
                if (coins == null || coins.item_num < (int)info["consume"]) throw new ServerError(Vip.NotYet, "Not enough spring coins");
                coins.item_num -= (int)info["consume"];
            });

            static object Box(World w, Request r, int type, string table, Action<Player, JObject> pay)
            {
                var a = w.Actives.Find(o => o.active_type == type && o.start_time <= World.Now && World.Now <= o.end_time) ?? throw new ServerError(BadRequest, "No such activity");
                var p = r.Player;
                pay(p, JObject.Parse(a.json_info));
                var rows = Heroes.Rows(table).ToList();
                int roll;
                lock (random) roll = random.Next(rows.Sum(o => (int)o["chance"]));
                var row = rows.First(o => (roll -= (int)o["chance"]) < 0);
                int gold = (int)row["gold"], jewel = (int)row["jewel"], sula = (int?)row["sula_coin"] ?? 0, pvp = (int?)row["pvp_coin"] ?? 0;
                p.Gold += gold; p.SysJewel += jewel; p.SulaCoin += sula; p.Badge += pvp;
                return new
                {
                    section = (int)row["id"], coin = 0, badge = pvp, skillpoint = 0, jewel, ap = 0, gold, sula_coin = sula,
                    itemlist = new object[0], herolist = new object[0], eqplist = new object[0],
                };
            }

            static int Today => (int)(World.Now / 86400);

            /// <summary>Today's questions, in table order, once a day.</summary>
            public static object QuizStart(World w, Request r)
            {
                if (r.Player.QuizDay == Today) throw new ServerError(Vip.Taken, "Already answered today");
                return new { question_list = string.Join(",", Heroes.Rows("active_question").Select(q => (int)q["id"]).Take(5)) };
            }

            /// <summary>
            /// The answers, "id:answer:seconds" each: QuizPoints and QuizGold a right one; the score
            /// and time are kept as today's for the ranking.
            /// </summary>
            public static object QuizResult(World w, Request r)
            {
                var p = r.Player;
                if (p.QuizDay == Today) throw new ServerError(Vip.Taken, "Already answered today");
                int correct = 0, total = 0, time = 0;
                foreach (var one in r["result"].Split(',').Select(o => o.Split(':')).Where(o => o.Length == 3))
                {
                    var q = Heroes.Row("active_question", one[0]) ?? throw new ServerError(BadRequest, "No such question");
                    total++;
                    time += int.TryParse(one[2], out int t) ? t : 0;
                    if (q["ans_correct"].Any(a => a.ToString() == one[1])) correct++;
                }
                p.QuizDay = Today; p.QuizScore = correct * QuizPoints; p.QuizTime = time;
                p.Gold += correct * QuizGold;
                return new
                {
                    score = p.QuizScore, correct, total, accumulate_time = time, coin = 0, badge = 0, skillpoint = 0, jewel = 0, ap = 0, gold = correct * QuizGold, sula_coin = 0,
                    itemlist = new object[0], herolist = new object[0], eqplist = new object[0],
                };
            }

            /// <summary>Today's answers by score, then by less time; the player's own place (rank 0 before answering).</summary>
            public static object QuizRank(World w, Request r)
            {
                var ranked = w.Players.Where(o => o.QuizDay == Today).OrderByDescending(o => o.QuizScore).ThenBy(o => o.QuizTime).ToList();
                var p = r.Player;
                int mine = ranked.IndexOf(p);
                return new
                {
                    record = new { playername = p.Name, score = (mine < 0 ? 0 : p.QuizScore).ToString(), rank = mine + 1 },
                    rank_list = ranked.Select((o, i) => new { playername = o.Name, score = o.QuizScore.ToString(), rank = i + 1 }).ToList(),
                };
            }

            /// <summary>
            /// A days-task condition (index the day, param the condition): once its progress
            /// reaches its need, gives its award's money once and marks it in the player's json_award.
            /// A level reward (index the level): once reached, gives its level_reward row once, kept in the type's status.
            /// </summary>
            public static object GetAward(World w, Request r)
            {
                var p = r.Player;
                var a = w.Actives.Find(o => o.id == r.Int("id") && o.active_type == r.Int("type"));
                if (a != null && a.active_type == LevelUp) return LevelReward(p, r.Int("index"));
                if (a == null || a.active_type != DaysTasks) throw new ServerError(BadRequest, "No such award");
                string dayKey = "day" + r.Int("index"), key = "condition" + r.Int("param");
                var cond = JObject.Parse(a.json_info)[dayKey]?[key] ?? throw new ServerError(BadRequest, "No such condition");
                var done = p.ConditionSums.Find(s => s.id == a.id && s.day_index == r.Int("index") && s.index == r.Int("param"));
                if ((done?.sum ?? 0) < (int)cond["need"]) throw new ServerError(Vip.NotYet, "Not reached yet");
                var state = JObject.Parse(p.ActiveAwards.TryGetValue(a.id, out var s) ? s : "{}");
                if ((int?)state[dayKey]?[key] == 1) throw new ServerError(Vip.Taken, "Already taken");
                if (state[dayKey] == null) state[dayKey] = new JObject();
                state[dayKey][key] = 1;
                p.ActiveAwards[a.id] = state.ToString(Formatting.None);
                return Give(p, ((string)cond["award"]?["money"] ?? "").Split(','));
            }

            static object LevelReward(Player p, int level)
            {
                var row = Heroes.Row("level_reward", level);
                if (row == null || p.Level < level) throw new ServerError(Vip.NotYet, "Not reached yet");
                if (!p.ActiveStatus.TryGetValue(LevelUp.ToString(), out var claimed)) p.ActiveStatus[LevelUp.ToString()] = claimed = new List<string>();
                if (claimed.Contains(level.ToString())) throw new ServerError(Vip.Taken, "Already taken");
                claimed.Add(level.ToString());
                return Give(p, new[] { row["gold"].ToString(), row["diamond"].ToString() });
            }

            /// <summary>An award's money, "gold,diamond,guild,pvp,ap,sula,exp" as the client's AvtAward reads it.</summary>
            static object Give(Player p, string[] money)
            {
                var m = money.Select(v => int.TryParse(v, out int n) ? n : 0).Concat(new int[7]).ToArray();
                p.Gold += m[0];
                p.SysJewel += m[1];
                p.Ap += m[4];
                return new
                {
                    active_list = JsonConvert.SerializeObject(p.ActiveStatus), coin = 0, badge = 0, skillpoint = 0, jewel = m[1], ap = m[4], gold = m[0], sula_coin = 0,
                    itemlist = new object[0], herolist = new object[0], eqplist = new object[0],
                };
            }
        }
    }
}
