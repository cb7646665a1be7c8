// Stands in for the game server's gem commands: the expedition teams, their timed tasks and awards, stages unlocked, heroes resting, gems set and fused, by the gem tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A player's gem expeditions: teams (0 locked, 1 idle, 2 out on a task), tasks under way, stages open ("chapter_stage"), and heroes resting until a time.</summary>
    public sealed class GemState
    {
        public sealed class Team { public int teamid, status, taskid; }
        public sealed class Bond { public int heroid, result; }
        public sealed class Task { public int TaskId, TeamId; public string Stage; public bool Boss; public long End; public List<Bond> Bonds = new List<Bond>(); }
        public sealed class Stage { public string chapter_stage; public int lv = 1, pass_tms, enable_boss, boss_taskid; }
        public List<Team> Teams;
        public readonly List<Task> Tasks = new List<Task>();
        public readonly List<Stage> Stages = new List<Stage>();
        public readonly Dictionary<int, long> Working = new Dictionary<int, long>(), Resting = new Dictionary<int, long>();
        public int NextTask = 1;
    }

    public static partial class Commands
    {
        internal static class TowerGem
        {
            public const int GemLocked = 20801, GemBusy = 20802, GemNotDone = 20803, GemNoGem = 20804, GemNoLevel = 20805;
            /// <summary>Seconds a hero rests after coming back from a task.</summary>
            public const int RestSeconds = 1800;
            const int GemType = 6, ItemKind = 2;

            static JObject Const(string key) => Heroes.Row("gem_const", key);
            static JObject StageRow(string chapterStage, int lv, bool boss) => Heroes.Row("gem_stage", chapterStage + "_" + lv + "_" + (boss ? 2 : 1)) ?? throw new ServerError(BadRequest, "No such stage");
            static int Left(long end) => (int)Math.Max(0, end - World.Now);

            static void TakeGold(Player p, int n) { if (p.Gold < n) throw new ServerError(Heroes.NoGold, "str_10013"); p.Gold -= n; }

            /// <summary>The first visit opens the teams that cost nothing and the first stage of the first chapter.</summary>
            static GemState State(Player p)
            {
                var g = p.Gem;
                if (g.Teams != null) return g;
                int max = (int)(Const("max_team_num")?["value"] ?? 1);
                g.Teams = Enumerable.Range(1, max).Select(i => new GemState.Team
                {
                    teamid = i, status = Const("team_" + i) is JObject c && (int)c["unlock1_gold"] + (int)c["unlock2_jewel"] > 0 ? 0 : 1,
                }).ToList();
                string first = (string)Heroes.Row("gem_chapter", 1)?["contain_stage"]?.First;
                if (first != null) g.Stages.Add(new GemState.Stage { chapter_stage = first });
                return g;
            }

            /// <summary>The lists every gem reply carries, with the time left on tasks and rests as of now.</summary>
            static JObject Reply(Player p)
            {
                var g = State(p);
                foreach (var t in g.Teams) t.status = t.status == 0 ? 0 : t.taskid != 0 ? 2 : 1;
                var bonds = g.Working.Keys.Select(h => new { heroid = h, status = 1, resume_cd = 0 })
                    .Concat(g.Resting.Where(o => Left(o.Value) > 0).Select(o => new { heroid = o.Key, status = 2, resume_cd = Left(o.Value) }));
                return JObject.FromObject(new
                {
                    teams = g.Teams, stages = g.Stages, actives = new object[0], use_bond_list = bonds.ToList(),
                    tasks = g.Tasks.Select(t => new { taskid = t.TaskId, chapter_stage = t.Stage, status = Left(t.End) > 0 ? 1 : 2, left_cd = Left(t.End), bond_list = t.Bonds }).ToList(),
                });
            }

            public static object GemOpen(World w, Request r) => Reply(r.Player);

            /// <summary>A locked team opens for its gold (type 1) or its diamonds (type 2), from the level the const table names.</summary>
            public static object UnlockTeam(World w, Request r)
            {
                var p = r.Player;
                var team = State(p).Teams.Find(t => t.teamid == r.Int("teamid")) ?? throw new ServerError(BadRequest, "No such team");
                var c = Const("team_" + team.teamid);
                if (team.status != 0) throw new ServerError(BadRequest, "Team already open");
                if (c != null && p.Level < (int)c["unlock1_lv"]) throw new ServerError(GemNoLevel, "Level too low");
                if (r.Int("type") == 1) TakeGold(p, (int)(c?["unlock1_gold"] ?? 0)); else TakeJewel(p, (int)(c?["unlock2_jewel"] ?? 0));
                team.status = 1;
                return new { teams = State(p).Teams };
            }

            /// <summary>A stage opens for the keys its unlock1_cost names ([type, key, count]) or for its diamonds.</summary>
            public static object UnlockStage(World w, Request r)
            {
                var p = r.Player;
                var g = State(p);
                string cs = r["chapter_stage"];
                var row = StageRow(cs, 1, false);
                if (g.Stages.Exists(s => s.chapter_stage == cs)) throw new ServerError(BadRequest, "Stage already open");
                if (r.Int("type") == 1)
                {
                    var cost = (JArray)row["unlock1_cost"];
                    string key = (string)cost[1]; int n = (int)cost[2];
                    if (Heroes.Count(p, key, ItemKind) < n) throw new ServerError(Heroes.NoItem, "Not enough keys");
                    Heroes.Give(p, key, ItemKind, -n);
                    p.Items.RemoveAll(i => i.item_num <= 0);
                }
                else TakeJewel(p, (int)row["unlock2_jewel"]);
                g.Stages.Add(new GemState.Stage { chapter_stage = cs });
                return new { stages = g.Stages, equips = new object[0], items = new object[0], cards = new object[0] };
            }

            /// <summary>An idle team takes free heroes to an open stage (its boss once the stage's clears reach lv_up_require) for the stage's time; each hero wins when its power reaches the stage's per-hero power.</summary>
            public static object Fighting(World w, Request r)
            {
                var p = r.Player;
                var g = State(p);
                var team = g.Teams.Find(t => t.teamid == r.Int("teamid")) ?? throw new ServerError(BadRequest, "No such team");
                if (team.status == 0 || team.taskid != 0) throw new ServerError(GemBusy, "Team not free");
                string cs = r["chapter_stage"];
                var stage = g.Stages.Find(s => s.chapter_stage == cs) ?? throw new ServerError(GemLocked, "Stage locked");
                bool boss = r.Int("is_boss") == 1;
                if (boss && stage.pass_tms < (int)StageRow(cs, stage.lv, false)["lv_up_require"]) throw new ServerError(GemLocked, "Boss locked");
                var row = StageRow(cs, stage.lv, boss);
                var heroes = r["bond_list"].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => p.Heroes.Find(h => h.heroid.ToString() == s) ?? throw new ServerError(BadRequest, "No such hero")).ToList();
                if (heroes.Count == 0) throw new ServerError(BadRequest, "No heroes");
                if (heroes.Exists(h => g.Working.ContainsKey(h.heroid) || (g.Resting.TryGetValue(h.heroid, out var end) && Left(end) > 0))) throw new ServerError(GemBusy, "Hero busy");
                var task = new GemState.Task { TaskId = g.NextTask++, TeamId = team.teamid, Stage = cs, Boss = boss, End = World.Now + (int)row["time"] };
                foreach (var h in heroes)
                {
                    task.Bonds.Add(new GemState.Bond { heroid = h.heroid, result = h.ce >= (int)row["power_require"][1] ? 1 : 0 });
                    g.Working[h.heroid] = task.End;
                }
                g.Tasks.Add(task);
                team.taskid = task.TaskId;
                return Reply(p);
            }

            /// <summary>Diamonds end a team's task (kind 1, by team id) or a hero's rest (kind 2, by hero id) now: accelerate_task or accelerate_rest a started hour.</summary>
            public static object Speedup(World w, Request r)
            {
                var p = r.Player;
                var g = State(p);
                int id = r.Int("id");
                if (r.Int("kind") == 1)
                {
                    var task = g.Tasks.Find(t => t.TeamId == id && Left(t.End) > 0) ?? throw new ServerError(BadRequest, "No task under way");
                    TakeJewel(p, (int)Const("accelerate_task")["value"] * (int)Math.Ceiling(Left(task.End) / 3600.0));
                    task.End = World.Now;
                    task.Bonds.ForEach(b => g.Working[b.heroid] = task.End);
                }
                else
                {
                    if (!g.Resting.TryGetValue(id, out var end) || Left(end) == 0) throw new ServerError(BadRequest, "Hero not resting");
                    TakeJewel(p, (int)Const("accelerate_rest")["value"] * (int)Math.Ceiling(Left(end) / 3600.0));
                    g.Resting.Remove(id);
                }
                return Reply(p);
            }

            /// <summary>A finished task's winners each get the stage's shown items; the stage counts a clear (a boss win raises its level up to max_lv); the team is free and its heroes rest.</summary>
            public static object Award(World w, Request r)
            {
                var p = r.Player;
                var g = State(p);
                var team = g.Teams.Find(t => t.teamid == r.Int("teamid")) ?? throw new ServerError(BadRequest, "No such team");
                var task = g.Tasks.Find(t => t.TaskId == team.taskid) ?? throw new ServerError(GemNotDone, "No task");
                if (Left(task.End) > 0) throw new ServerError(GemNotDone, "Task not done");
                var stage = g.Stages.Find(s => s.chapter_stage == task.Stage);
                var row = StageRow(task.Stage, stage.lv, task.Boss);
                var awards = new List<object>();
                foreach (var b in task.Bonds)
                {
                    var items = b.result != 1 ? new List<ItemOne>() : ((JObject)row["item_display"]).Properties()
                        .Select(o => (JArray)o.Value).Select(a => { Heroes.Give(p, (string)a[0], (int)a[1], 1); return new ItemOne { item_key = (string)a[0], item_type = (int)a[1], item_num = 1 }; }).ToList();
                    awards.Add(new { heroid = b.heroid, result = b.result, items, equips = new object[0], cards = new object[0] });
                    g.Working.Remove(b.heroid);
                    g.Resting[b.heroid] = World.Now + RestSeconds;
                }
                if (task.Bonds.Exists(b => b.result == 1))
                {
                    if (!task.Boss) stage.pass_tms++;
                    else if (stage.lv < (int)row["max_lv"]) { stage.lv++; stage.pass_tms = 0; }
                }
                g.Tasks.Remove(task);
                team.taskid = 0;
                var reply = Reply(p);
                reply["bond_award_list"] = JArray.FromObject(awards);
                return reply;
            }

            /// <summary>A gem from the bag goes into a hero's slot (the one there goes back to the bag); gem id 0 takes the slot's gem off.</summary>
            public static object GemSet(World w, Request r)
            {
                var p = r.Player;
                var h = p.Heroes.Find(o => o.heroid == r.Int("heroid")) ?? throw new ServerError(BadRequest, "No such hero");
                int slot = r.Int("set_type"), gem = r.Int("gemid");
                if (gem != 0 && Heroes.Count(p, gem.ToString(), GemType) < 1) throw new ServerError(GemNoGem, "No such gem");
                var old = h.gems.Find(o => o.set_type == slot);
                if (old != null) { Heroes.Give(p, old.gemid.ToString(), GemType, 1); h.gems.Remove(old); }
                if (gem != 0)
                {
                    Heroes.Give(p, gem.ToString(), GemType, -1);
                    h.gems.Add(new GemOne { set_type = slot, gemid = gem });
                }
                p.Items.RemoveAll(i => i.item_num <= 0);
                return new { hero = h };
            }

            /// <summary>Three gems and the gem's gold_cost make one of its next_id.</summary>
            public static object Composition(World w, Request r)
            {
                var p = r.Player;
                var row = Heroes.Row("gem", r["gemid"]) ?? throw new ServerError(BadRequest, "No such gem");
                int next = (int)row["next_id"];
                if (next == 0) throw new ServerError(BadRequest, "Gem at its top level");
                if (Heroes.Count(p, r["gemid"], GemType) < 3) throw new ServerError(GemNoGem, "str_10731");
                TakeGold(p, (int)row["gold_cost"]);
                Heroes.Give(p, r["gemid"], GemType, -3);
                p.Items.RemoveAll(i => i.item_num <= 0);
                var made = Heroes.Give(p, next.ToString(), GemType, 1);
                return new { item = new ItemOne { item_key = made.item_key, item_type = GemType, item_num = 1 } };
            }
        }
    }
}
