// Stands in for the game server's activity commands: the condition progress, one type's refresh, the claims of each kind of activity and the discounts they give.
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
            public const int DaysTasks = 2, Progress = 4, ApSale = 5, LevelUp = 14, ApSaleJp = 38, GuildBoss = 12, DemonChallenge = 20, MaxLevel = 21, RedPacket = 27, Quiz = 28, QuizPoints = 10, QuizGold = 100;
            public const int NewbieLogin = 13, NewbieStars = 15, NewbieFeed = 17, NewbieSign = 18, NewbieAp = 19, CustomSign = 43, CultivateDiscount = 29, Sakura = 23, Spring = 26, CustomPve = 44, SulaForest = 32, GoldAdventure = 42, TowerLeague = 31;
            /// <summary>The rate activities: sponsors' gold, the arena's attempts (and its later kind), items sold, a SuLa fight's stamina, gold and coins, a station's gold and coins.</summary>
            public const int SponsorGold = 6, PvpSale = 7, PvpSaleJp = 39, ItemSale = 10, SulaAp = 33, SulaFightGold = 34, SulaFightCoin = 35, SulaGold = 36, SulaCoin = 37;
            /// <summary>A game day starts at 05:00; the daily stamina slots open at 11, 17 and 21 o'clock for two hours, 60 stamina each.</summary>
            const int DayStart = 18000, SlotAp = 60;
            static readonly int[] SlotHours = { 11, 17, 21 };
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
                    start_time = now - 18000, end_time = now + 7 * 86400, json_info = "{\"day_count\":1,\"need\":1,\"day1\":" + day + ",\"award\":{\"money\":\"2000,50\"}}" });
                w.ConditionTexts.Add(new ActiveConditionText { type = 1, text = "登录{0}次" });
                w.ConditionTexts.Add(new ActiveConditionText { type = 2, module = 3, text = "通关关卡{0}次" });
                // The level cap's award box for level 20, and the red packets that spring coins open (the ally has 250 exp past the cap and 12 coins).
                w.Actives.Add(new ActiveInfo { id = 106, active_type = MaxLevel, active_order = 6, active_name = "HldPatternAwardBox", content = "Level cap supplies",
                    start_time = now - 86400, end_time = now + 7 * 86400, json_info = "{\"max_level\":20,\"consume\":100}" });
                w.Actives.Add(new ActiveInfo { id = 107, active_type = RedPacket, active_order = 7, active_name = "HldPatternAwardBox", content = "Red packets",
                    start_time = now - 86400, end_time = now + 7 * 86400, json_info = "{\"consume\":5}" });
                var ally = w.Players.Find(o => o.Name == "Ally");
                ally.OverflowExp = 250;
                // Past the spring outing's two stages (the second takes women only), with coins for its repeat rounds.
                ally.Items.Add(new ItemOne { item_key = SpringCoin, item_type = 3, item_num = 12 });
                ally.Spring.Cleared = 2;
                // The guild boss ranking, its list made at each request (Live).
                w.Actives.Add(new ActiveInfo { id = 109, active_type = GuildBoss, active_order = 10, start_time = now - 86400, end_time = now + 7 * 86400 });
                w.Guilds.ForEach(g => g.BossScore = 1200);
                // A button-only entry that leads to the demon challenge.
                w.Actives.Add(new ActiveInfo { id = 110, active_type = DemonChallenge, active_order = 10, active_name = "HldPatternTextBtn", content = "Demon challenge",
                    start_time = now - 86400, end_time = now + 7 * 86400 });
                // The button-only entries of the Sakura journey, the spring outing, the custom stages and the gold adventure.
                foreach (var (id, type, name) in new[] { (123, Sakura, "Sakura journey"), (124, Spring, "Spring outing"), (125, CustomPve, "Custom stages"), (141, GoldAdventure, "Gold adventure") })
                    w.Actives.Add(new ActiveInfo { id = id, active_type = type, active_order = 20, active_name = "HldPatternTextBtn", content = name,
                        start_time = now - 86400, end_time = now + 7 * 86400 });
                // The tower league's season, whose ranking and shop open on the tower screen from tower level 4.
                w.Actives.Add(new ActiveInfo { id = 131, active_type = TowerLeague, active_order = 21, active_name = "HldPatternText", content = "Tower league: towers of level 4 rank on the tower screen",
                    start_time = now - 86400, end_time = now + 7 * 86400 });
                // SuLa's trippy forest, from its first floor; its entry only tells of it.
                w.Actives.Add(new ActiveInfo { id = 3201, active_type = SulaForest, active_name = "HldPatternText", content = "SuLa's trippy forest, on the SuLa map",
                    start_time = now - 86400, end_time = now + 7 * 86400, json_info = "{\"current_floor\":1}" });
                // The level rewards, and the daily quiz, open all day from midnight.
                w.Actives.Add(new ActiveInfo { id = 112, active_type = LevelUp, active_order = 5, start_time = now - 86400, end_time = now + 7 * 86400 });
                w.Actives.Add(new ActiveInfo { id = 108, active_type = Quiz, active_order = 8, active_name = "HldPatternQA", content = "Daily quiz",
                    start_time = now - 86400, end_time = now + 7 * 86400, json_info = "{\"point\":\"0\",\"duration\":\"86400\"}" });
                // A progress bar: two conditions, each worth 50 percent of the bar, and boxes at 50 and 100 percent.
                const string progress = "{\"condition_count\":2,\"condition1\":{\"type\":2,\"need\":2,\"percent\":50,\"award\":{\"money\":\"2000\"}},"
                    + "\"condition2\":{\"type\":1,\"need\":5,\"percent\":50,\"award\":{\"money\":\"0,30\"}},"
                    + "\"percent_count\":2,\"percent1\":{\"percent\":50,\"award\":{\"money\":\"0,20\"}},\"percent2\":{\"percent\":100,\"award\":{\"money\":\"0,100\"}}}";
                w.Actives.Add(new ActiveInfo { id = 113, active_type = Progress, active_order = 12, active_name = "HldPatternProgressBar", content = "Stage sprint",
                    start_time = now - 86400, end_time = now + 7 * 86400, json_info = progress });
                // The newbie rewards (their panes and rows from the activity tables), and a daily sign-in of three days.
                int order = 13;
                foreach (var (id, type) in new[] { (114, NewbieLogin), (115, NewbieStars), (116, NewbieFeed), (117, NewbieSign), (118, NewbieAp) })
                    w.Actives.Add(new ActiveInfo { id = id, active_type = type, active_order = order++, start_time = now - 86400, end_time = now + 30 * 86400 });
                w.Actives.Add(new ActiveInfo { id = 119, active_type = CustomSign, active_order = order, active_name = "HldPatternDaySign", content = "Daily sign-in",
                    start_time = now - 86400, end_time = now + 30 * 86400,
                    json_info = "{\"day_count\":3,\"reward_list\":{\"day_1\":{\"money\":\"500\"},\"day_2\":{\"money\":\"0,10\"},\"day_3\":{\"money\":\"1500\"}}}" });
                foreach (var p in w.Players)
                {
                    p.ConditionSums.Add(new ActiveConditionSum { id = 104, day_index = 1, index = 1, type = 1, sum = 3 });
                    p.ConditionSums.Add(new ActiveConditionSum { id = 104, day_index = 1, index = 2, type = 2, sum = 2 });
                    p.ConditionSums.Add(new ActiveConditionSum { id = 113, index = 1, type = 2, sum = 2 });
                    p.ConditionSums.Add(new ActiveConditionSum { id = 113, index = 2, type = 1, sum = 3 });
                }
            }

            /// <summary>
            /// An activity as the player gets it: the guild boss ranking carries the player's guild name ("False" without one) and the
            /// guilds by score; the star rewards the player's elite stage stars; the first top-up "1" once the player has topped up, else "0".
            /// The daily stamina's status starts afresh on a new game day.
            /// </summary>
            public static ActiveInfo Live(World w, ActiveInfo a, Player p)
            {
                if (a.active_type == NewbieAp) ApStatus(w, p);
                if (a.active_type != GuildBoss && a.active_type != NewbieStars && a.active_type != NewbieFeed) return a;
                var live = a.MemberwiseCopy();
                if (a.active_type == NewbieStars) live.json_info = "{\"stars\":" + Stars(p) + "}";
                else if (a.active_type == NewbieFeed) live.json_info = p.VipExp > 0 ? "1" : "0";
                else live.json_info = JsonConvert.SerializeObject(new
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

            /// <summary>
            /// The part of a value that the first running activity of the types leaves or gives (json_info "rate", a percent), as the
            /// client reckons it; one whose status reads "0" is used up. 1 without one.
            /// </summary>
            public static float Rate(World w, Player p, params int[] types)
            {
                foreach (int type in types)
                {
                    var a = w.Actives.Find(o => o.active_type == type && o.start_time <= World.Now && World.Now <= o.end_time);
                    var rate = a == null || (p.ActiveStatus.TryGetValue(type.ToString(), out var s) && s.Count > 0 && s[0] == "0") ? null : JObject.Parse(a.json_info)["rate"];
                    if (rate != null) return (float)rate / 100f;
                }
                return 1f;
            }

            /// <summary>
            /// The part of a hero cost (part 1 level and stars, 2 skills, 3 equipment) that a running cultivate discount leaves for
            /// the card: json_info "card,hero,skill,equip" groups split by ';', each a percent taken off, read as the client reads it.
            /// </summary>
            public static float Discount(World w, string card, int part)
            {
                var a = w.Actives.Find(o => o.active_type == CultivateDiscount && o.start_time <= World.Now && World.Now <= o.end_time);
                var one = a?.json_info.Replace("\"", "").Replace("reduction", "").Replace(":", "").Replace("{", "").Replace("}", "")
                    .Split(';').Select(g => g.Split(',')).FirstOrDefault(g => g.Length == 4 && g[0] == card);
                return one == null ? 1f : (100 - int.Parse(one[part])) / 100f;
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
            /// A claim (index and param as the pane sends them), once each and only when reached: a days-task condition (index the day,
            /// param the condition) kept in the player's json_award; a level reward (index the level); a progress bar's condition
            /// (index 1) or box (index 2, reached by the percents of the conditions taken); the sign-ins (index the day); the star
            /// rewards (index the stars); the first top-up (index its row, once the player has topped up); a daily stamina slot.
            /// </summary>
            public static object GetAward(World w, Request r)
            {
                var p = r.Player;
                var a = w.Actives.Find(o => o.id == r.Int("id") && o.active_type == r.Int("type")) ?? throw new ServerError(BadRequest, "No such award");
                int index = r.Int("index");
                switch (a.active_type)
                {
                    case LevelUp: return Reached(p, a, index, p.Level >= index, Heroes.Row("level_reward", index));
                    case NewbieStars: return Reached(p, a, index, Stars(p) >= index, Heroes.Row("stars_reward", index));
                    case NewbieFeed: return Reached(p, a, index, p.VipExp > 0, Heroes.Row("first_charge_reward", index));
                    case NewbieLogin: return Sign(w, p, a, index, 0, 1, Heroes.Row("login_reward", index));
                    case NewbieSign: return Sign(w, p, a, index, 1, 0, Heroes.Row("daily_reward", index));
                    case CustomSign:
                        var day = JObject.Parse(a.json_info)["reward_list"]?["day_" + index] as JObject ?? throw new ServerError(BadRequest, "No such day");
                        return Sign(w, p, a, index, 2, 1, new JObject { ["money"] = day["money"] });
                    case Progress: return ProgressAward(p, a, index, r.Int("param"));
                    case NewbieAp: return ApSlot(w, p, index);
                    case DaysTasks: if (index == 0) return DaysAward(p, a); break;
                    default: throw new ServerError(BadRequest, "No such award");
                }
                string dayKey = "day" + index, key = "condition" + r.Int("param");
                var cond = JObject.Parse(a.json_info)[dayKey]?[key] ?? throw new ServerError(BadRequest, "No such condition");
                var done = p.ConditionSums.Find(s => s.id == a.id && s.day_index == index && s.index == r.Int("param"));
                if ((done?.sum ?? 0) < (int)cond["need"]) throw new ServerError(Vip.NotYet, "Not reached yet");
                var state = JObject.Parse(p.ActiveAwards.TryGetValue(a.id, out var s) ? s : "{}");
                if ((int?)state[dayKey]?[key] == 1) throw new ServerError(Vip.Taken, "Already taken");
                if (state[dayKey] == null) state[dayKey] = new JObject();
                state[dayKey][key] = 1;
                p.ActiveAwards[a.id] = state.ToString(Formatting.None);
                return Give(p, ((string)cond["award"]?["money"] ?? "").Split(','));
            }

            /// <summary>A days-task's grand award (json_info "award") once its days done reach its need: a day is done when its day conditions (type 21) are all taken, as the pane counts them.</summary>
            static object DaysAward(Player p, ActiveInfo a)
            {
                var info = JObject.Parse(a.json_info);
                var state = JObject.Parse(p.ActiveAwards.TryGetValue(a.id, out var s) ? s : "{}");
                if ((string)state["award"] == "1") throw new ServerError(Vip.Taken, "Already taken");
                int done = Enumerable.Range(1, (int?)info["day_count"] ?? 0).Count(d => info["day" + d] is JObject day
                    && day.Properties().Where(c => c.Value is JObject && (int?)c.Value["type"] == 21).All(c => (int?)state["day" + d]?[c.Name] == 1));
                if (done < ((int?)info["need"] ?? 0)) throw new ServerError(Vip.NotYet, "Not reached yet");
                state["award"] = "1";
                p.ActiveAwards[a.id] = state.ToString(Formatting.None);
                return Give(p, ((string)info["award"]?["money"] ?? "").Split(','));
            }

            static List<string> Status(Player p, int type)
            {
                if (!p.ActiveStatus.TryGetValue(type.ToString(), out var s)) p.ActiveStatus[type.ToString()] = s = new List<string>();
                return s;
            }

            /// <summary>The stars of the player's elite stages (stage records "map_2_stage").</summary>
            static int Stars(Player p) => p.Stage.Records.Where(o => o.Key.Split('_')[1] == "2").Sum(o => o.Value.Star);

            /// <summary>A table row's reward (gold, diamond) once reached, its key then kept in the type's status.</summary>
            static object Reached(Player p, ActiveInfo a, int key, bool reached, JObject row)
            {
                if (row == null || !reached) throw new ServerError(Vip.NotYet, "Not reached yet");
                var claimed = Status(p, a.active_type);
                if (claimed.Contains(key.ToString())) throw new ServerError(Vip.Taken, "Already taken");
                claimed.Add(key.ToString());
                return Give(p, new[] { row["gold"].ToString(), row["diamond"].ToString() });
            }

            /// <summary>The game day (from 05:00, in the world's time zone) of a time.</summary>
            static long GameDay(World w, long time) => (time + w.TimezoneOffset - DayStart) / 86400;

            /// <summary>
            /// A sign-in: the day after the last one taken, once a game day; the type's status keeps the day and the time at
            /// its places (dayAt, timeAt), as the client reads them.
            /// </summary>
            static object Sign(World w, Player p, ActiveInfo a, int day, int dayAt, int timeAt, JObject row)
            {
                var s = Status(p, a.active_type);
                int last = s.Count > dayAt ? int.Parse(s[dayAt]) : 0;
                if (row == null || day != last + 1 || (s.Count > timeAt && GameDay(w, long.Parse(s[timeAt])) >= GameDay(w, World.Now)))
                    throw new ServerError(Vip.NotYet, "Not reached yet");
                while (s.Count <= Math.Max(dayAt, timeAt)) s.Add("0");
                s[dayAt] = day.ToString();
                s[timeAt] = World.Now.ToString();
                return Give(p, row["money"] != null ? row["money"].ToString().Split(',') : new[] { row["gold"].ToString(), row["diamond"].ToString() });
            }

            /// <summary>A progress bar's condition (kind 1, its progress reaching its need) or box (kind 2, the percents of the conditions taken reaching its percent).</summary>
            static object ProgressAward(Player p, ActiveInfo a, int kind, int n)
            {
                var info = JObject.Parse(a.json_info);
                var state = JObject.Parse(p.ActiveAwards.TryGetValue(a.id, out var s) ? s : "{}");
                string key = (kind == 1 ? "condition" : "percent") + n;
                var row = info[key] as JObject ?? throw new ServerError(BadRequest, "No such award");
                if ((int?)state[key] == 1) throw new ServerError(Vip.Taken, "Already taken");
                bool reached = kind == 1
                    ? (p.ConditionSums.Find(c => c.id == a.id && c.index == n)?.sum ?? 0) >= (int)row["need"]
                    : info.Properties().Where(o => o.Value is JObject && o.Name.StartsWith("condition") && (int?)state[o.Name] == 1).Sum(o => (int)o.Value["percent"]) >= (int)row["percent"];
                if (!reached) throw new ServerError(Vip.NotYet, "Not reached yet");
                state[key] = 1;
                p.ActiveAwards[a.id] = state.ToString(Formatting.None);
                return Give(p, ((string)row["award"]?["money"] ?? "").Split(','));
            }

            /// <summary>
            /// A daily stamina slot: free in its two hours, made up after them (the day's first make-up 2000 gold, the second
            /// 50 diamonds, then 200), refused before. Status: the game day, each slot's "1" once taken, the make-ups done.
            /// </summary>
            static object ApSlot(World w, Player p, int slot)
            {
                if (slot < 1 || slot > SlotHours.Length) throw new ServerError(BadRequest, "No such slot");
                var s = ApStatus(w, p);
                double hour = (World.Now + w.TimezoneOffset - GameDay(w, World.Now) * 86400) / 3600.0;
                if (s[slot] == "1") throw new ServerError(Vip.Taken, "Already taken");
                int start = SlotHours[slot - 1];
                if (hour <= start) throw new ServerError(Vip.NotYet, "Not reached yet");
                if (hour >= start + 2)
                {
                    int made = int.Parse(s[4]);
                    if (made == 0) { if (p.Gold < 2000) throw new ServerError(Heroes.NoGold, "str_10013"); p.Gold -= 2000; }
                    else TakeJewel(p, made == 1 ? 50 : 200);
                    s[4] = (made + 1).ToString();
                }
                s[slot] = "1";
                return Give(p, new[] { "0", "0", "0", "0", SlotAp.ToString() });
            }

            /// <summary>The daily stamina's status, started afresh on a new game day.</summary>
            static List<string> ApStatus(World w, Player p)
            {
                var s = Status(p, NewbieAp);
                string day = GameDay(w, World.Now).ToString();
                if (s.Count < 5 || s[0] != day) { s.Clear(); s.AddRange(new[] { day, "0", "0", "0", "0" }); }
                return s;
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
