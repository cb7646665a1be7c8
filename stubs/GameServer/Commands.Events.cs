// Stands in for the game server's activity commands: the condition progress, one type's refresh and the days-task claims.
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
            public const int DaysTasks = 2;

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
                foreach (var p in w.Players)
                {
                    p.ConditionSums.Add(new ActiveConditionSum { id = 104, day_index = 1, index = 1, type = 1, sum = 3 });
                    p.ConditionSums.Add(new ActiveConditionSum { id = 104, day_index = 1, index = 2, type = 2, sum = 2 });
                }
            }

            public static object ConditionSum(World w, Request r) => new { sumlist = r.Player.ConditionSums };

            public static object GetSome(World w, Request r) => new
            {
                actives = w.Actives.Where(a => a.active_type == r.Int("type")).ToList(),
                active_list = JsonConvert.SerializeObject(r.Player.ActiveStatus),
            };

            /// <summary>
            /// A days-task condition (index the day, param the condition): once its progress
            /// reaches its need, gives its award's money once and marks it in the player's json_award.
            /// </summary>
            public static object GetAward(World w, Request r)
            {
                var p = r.Player;
                var a = w.Actives.Find(o => o.id == r.Int("id") && o.active_type == r.Int("type"));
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
                var m = ((string)cond["award"]?["money"] ?? "").Split(',').Select(v => int.TryParse(v, out int n) ? n : 0).Concat(new int[7]).ToArray();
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
