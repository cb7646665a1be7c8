// Stands in for the game server's tower and gem commands: the tower, its store, defence and raids; the gem expedition teams, their timed tasks and awards, stages unlocked, heroes resting, gems set and fused, by the tower and gem tables under Assets/Data.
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

    /// <summary>A player's tower: level (0 before it is built), the material it makes, its defence points as saved, when its store started filling, raids left, its box and kings, tech levels, and the raids against it.</summary>
    public sealed class TowerState
    {
        public sealed class Point { public int id, ce, box; public string heroid_list = "", card_key_list = ""; }
        public sealed class Defend { public int win, lose, time, material_key; public string keyid = "0", playername = ""; }
        public sealed class King { public int heroid, ce, change_cd; public string card_key; }
        public int Lv, MaterialType, Saved, FightingTms = 5;
        public long GainFrom, BoxReady, MaterialChangeEnd;
        public King AttackKing, DefendKing;
        public List<Point> Points = new List<Point>();
        public readonly List<Defend> Defends = new List<Defend>();
        /// <summary>Tech levels by "branch_tech".</summary>
        public readonly Dictionary<string, int> Tech = new Dictionary<string, int>();
        public object TechData => Tech.GroupBy(o => int.Parse(o.Key.Split('_')[0])).Select(b => new { branchid = b.Key, techinfo = b.Select(o => new { techid = int.Parse(o.Key.Split('_')[1]), lv = o.Value }).ToList() }).ToList();
    }

    public static partial class Commands
    {
        public static class TowerGem
        {
            public const int GemLocked = 20801, GemBusy = 20802, GemNotDone = 20803, GemNoGem = 20804, GemNoLevel = 20805;
            /// <summary>Seconds a hero rests after coming back from a task.</summary>
            public const int RestSeconds = 1800;
            const int GemType = 6;

            static JObject Const(string key) => Heroes.Row("gem_const", key);
            static JObject StageRow(string chapterStage, int lv, bool boss) => Heroes.Row("gem_stage", chapterStage + "_" + lv + "_" + (boss ? 2 : 1)) ?? throw new ServerError(BadRequest, "No such stage");
            static int Left(long end) => (int)Math.Max(0, end - World.Now);

            static void TakeGold(Player p, int n) { if (p.Gold < n) throw new ServerError(Heroes.NoGold, "str_10013"); p.Gold -= n; }

            /// <summary>Takes n of an item from the bag's stacks of it, refused when it holds fewer.</summary>
            static void TakeItem(Player p, string key, int type, int n, int code, string msg)
            {
                if (Heroes.Count(p, key, type) < n) throw new ServerError(code, msg);
                foreach (var one in p.Items.Where(i => i.item_key == key && i.item_type == type))
                {
                    int take = Math.Min(n, one.item_num);
                    one.item_num -= take; n -= take;
                }
                p.Items.RemoveAll(i => i.item_num <= 0);
            }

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

            // ---- the tower ----
            public const int NoTower = 20811, TowerBuilt = 20812, NoRaids = 20813;

            static JObject TowerRow(int lv) => Heroes.Row("tower", lv);
            static int TowerMaterial(TowerState t) => (int)(TowerRow(t.Lv)?["material" + t.MaterialType] ?? 0);

            /// <summary>What a tech's level adds (its data at that level), 0 below level 1.</summary>
            static int TechValue(TowerState t, string key) => t.Tech.TryGetValue(key, out int lv) && lv > 0 && Heroes.Row("tower_tech", key)?["data"] is JArray d && lv <= d.Count ? (int)d[lv - 1] : 0;

            /// <summary>Material in the tower's store once a defence is saved: output an hour (tech 3_4 adds) since it started filling, up to its maximum (tech 3_1 adds).</summary>
            public static int Stored(TowerState t)
            {
                var row = TowerRow(t.Lv);
                if (row == null || t.Saved == 0) return 0;
                return (int)Math.Min((int)row["maximum"] + TechValue(t, "3_1"), (World.Now - t.GainFrom) * ((int)row["output"] + TechValue(t, "3_4")) / 3600);
            }

            static TowerState Built(Player p) => p.Tower.Lv > 0 ? p.Tower : throw new ServerError(NoTower, "No tower yet");

            static JObject TowerReply(Player p)
            {
                var t = p.Tower;
                return JObject.FromObject(new
                {
                    tower_lv = t.Lv, material_type = t.MaterialType, saved = t.Saved, towerleague_coin = p.TowerCoin, point_list = t.Points,
                    defend_list = t.Defends, fighting_tms = t.FightingTms, status = 0, gain_tm = (int)t.GainFrom, material_num = Stored(t),
                    tech_data = t.TechData, have_box = HasBox(t) && Left(t.BoxReady) == 0 ? 1 : 0, boxid = 1, box_cd = HasBox(t) ? Left(t.BoxReady) : 0,
                    material_change_cd = Left(t.MaterialChangeEnd), attack_king = t.AttackKing, defend_king = t.DefendKing,
                });
            }

            public static object TowerOpen(World w, Request r) => TowerReply(r.Player);

            /// <summary>The tower is built once, making the material type chosen (1 to 3).</summary>
            public static object TowerCreate(World w, Request r)
            {
                var t = r.Player.Tower;
                if (t.Lv > 0) throw new ServerError(TowerBuilt, "Tower already built");
                int type = r.Int("material_type");
                if (type < 1 || type > 3) throw new ServerError(BadRequest, "No such material");
                t.Lv = 1; t.MaterialType = type; t.GainFrom = World.Now;
                return TowerReply(r.Player);
            }

            /// <summary>The defence as laid out (a JSON list of points); the first save starts the store filling.</summary>
            public static object TowerSave(World w, Request r)
            {
                var t = Built(r.Player);
                var points = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TowerState.Point>>(r["point_list"]) ?? throw new ServerError(BadRequest, "No points");
                foreach (var pt in points)
                {
                    var heroes = pt.heroid_list.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => r.Player.Heroes.Find(h => h.heroid.ToString() == id) ?? throw new ServerError(BadRequest, "No such hero")).ToList();
                    pt.card_key_list = string.Join(",", heroes.Select(h => h.card_key));
                    pt.ce = heroes.Sum(h => h.ce);
                }
                if (t.Saved == 0) t.GainFrom = World.Now;
                t.Points = points; t.Saved = 1;
                return new { saved = 1 };
            }

            /// <summary>The store goes into the bag and starts filling again.</summary>
            public static object TowerGain(World w, Request r)
            {
                var t = Built(r.Player);
                int n = Stored(t), key = TowerMaterial(t);
                if (n > 0) { Heroes.Give(r.Player, key.ToString(), Heroes.Material, n); t.GainFrom = World.Now; }
                return new { gain_tm = (int)t.GainFrom, material_key = key, material_num = n };
            }

            public const int BoxHours = 8, ChangeHours = 24;
            static bool HasBox(TowerState t) => t.Tech.TryGetValue("4_5", out int lv) && lv == 1;

            /// <summary>With tech 4_5 a box is ready every BoxHours: it gives its tower_tech_box row's gold, diamonds and items ([type, key, count]).</summary>
            public static object TowerOpenBox(World w, Request r)
            {
                var p = r.Player;
                var t = Built(p);
                if (!HasBox(t) || Left(t.BoxReady) > 0) throw new ServerError(GemNotDone, "No box ready");
                var row = Heroes.Row("tower_tech_box", 1);
                p.Gold += (int)row["gold"]; p.SysJewel += (int)row["jewel"];
                var items = ((JObject)row["item"]).Properties().Select(o => (JArray)o.Value).Select(a =>
                {
                    Heroes.Give(p, (string)a[1], (int)a[0], (int)a[2]);
                    return new { item_key = (string)a[1], item_type = (int)a[0], item_num = (int)a[2] };
                }).ToList();
                t.BoxReady = World.Now + BoxHours * 3600;
                return new { have_box = 0, boxid = 1, box_cd = Left(t.BoxReady), gold = (int)row["gold"], jewel = (int)row["jewel"], herolist = new object[0], itemlist = items, eqplist = new object[0] };
            }

            /// <summary>With tech 5 of branch 1 (attack) or 2 (defence), a hero becomes that king.</summary>
            public static object TowerSetKing(World w, Request r)
            {
                var p = r.Player;
                var t = Built(p);
                int type = r.Int("type");
                if (type < 1 || type > 2 || !t.Tech.TryGetValue(type + "_5", out int lv) || lv < 1) throw new ServerError(GemLocked, "King locked");
                var h = p.Heroes.Find(o => o.heroid == r.Int("heroid")) ?? throw new ServerError(BadRequest, "No such hero");
                var king = new TowerState.King { heroid = h.heroid, card_key = h.card_key, ce = h.ce };
                if (type == 1) t.AttackKing = king; else t.DefendKing = king;
                return new { attack_king = t.AttackKing, defend_king = t.DefendKing };
            }

            /// <summary>From tower level 4, once a day: the store goes into the bag and the tower makes another material.</summary>
            public static object TowerResChange(World w, Request r)
            {
                var p = r.Player;
                var t = Built(p);
                int type = r.Int("material_type");
                if (t.Lv < 4) throw new ServerError(GemNoLevel, "Tower level too low");
                if (type < 1 || type > 3 || type == t.MaterialType) throw new ServerError(BadRequest, "No such material");
                if (Left(t.MaterialChangeEnd) > 0) throw new ServerError(GemBusy, "Changed too recently");
                int n = Stored(t), key = TowerMaterial(t);
                if (n > 0) Heroes.Give(p, key.ToString(), Heroes.Material, n);
                t.MaterialType = type; t.GainFrom = World.Now; t.MaterialChangeEnd = World.Now + ChangeHours * 3600;
                return new { gain_tm = (int)t.GainFrom, material_key = key, material_num = n, material_change_cd = Left(t.MaterialChangeEnd) };
            }

            /// <summary>The league ranking: towers by level, then by stored material; the player's own place as its record.</summary>
            public static object TowerRank(World w, Request r)
            {
                var list = w.Players.Where(o => o.Tower.Lv > 0).OrderByDescending(o => o.Tower.Lv).ThenByDescending(o => Stored(o.Tower)).ThenBy(o => o.Id)
                    .Select((o, i) => new { playerid = o.Id, playername = o.Name, score = o.Tower.Lv.ToString(), rank = i + 1 }).ToList();
                return new { record = (object)list.Find(o => o.playerid == r.Player.Id) ?? new { playerid = r.Player.Id, playername = r.Player.Name, score = "0", rank = 0 }, rank_list = list };
            }

            /// <summary>Up to three other players' saved towers to raid, for a player with raids left.</summary>
            public static object TowerSearch(World w, Request r)
            {
                var t = Built(r.Player);
                if (t.FightingTms <= 0) throw new ServerError(NoRaids, "str_10483");
                return new
                {
                    search_list = w.Players.Where(o => o != r.Player && o.Tower.Lv > 0 && o.Tower.Saved == 1).Take(3).Select(o => new
                    {
                        playerid = o.Id, keyid = "0", playername = o.Name, tower_lv = o.Tower.Lv, material_type = o.Tower.MaterialType,
                        material_num = Stored(o.Tower), tech_data = o.Tower.TechData,
                    }).ToList(),
                };
            }

            static Player Target(World w, Request r) => w.FindPlayer(r.Int("playerid")) is Player o && o != r.Player && o.Tower.Lv > 0 ? o : throw new ServerError(NoTower, "No such tower");

            /// <summary>A raid starts on the target's defence as saved; it costs one of the day's raids when its result comes.</summary>
            public static object TowerFighting(World w, Request r)
            {
                if (Built(r.Player).FightingTms <= 0) throw new ServerError(NoRaids, "str_10483");
                var o = Target(w, r);
                return new { point_list = o.Tower.Points, tech_data = o.Tower.TechData };
            }

            /// <summary>
            /// The raid's result as the client decided it by its power formula. A win takes half the target's store
            /// and 100 gold a tower level for each box on the points passed (point_list); the target's record keeps the raid.
            /// </summary>
            public static object TowerFightingResult(World w, Request r)
            {
                var p = r.Player;
                var t = Built(p);
                if (t.FightingTms <= 0) throw new ServerError(NoRaids, "str_10483");
                var o = Target(w, r);
                t.FightingTms--;
                int boxes = 0, gold = 0, taken = 0;
                if (r.Int("result") == 1)
                {
                    var passed = (Newtonsoft.Json.JsonConvert.DeserializeObject<List<TowerState.Point>>(r["point_list"] == "" ? "[]" : r["point_list"]) ?? new List<TowerState.Point>()).Select(x => x.id).ToHashSet();
                    boxes = o.Tower.Points.Count(x => x.box == 1 && passed.Contains(x.id));
                    gold = 100 * o.Tower.Lv * boxes;
                    p.Gold += gold;
                    int stored = Stored(o.Tower);
                    taken = stored / 2;
                    if (taken > 0)
                    {
                        Heroes.Give(p, TowerMaterial(o.Tower).ToString(), Heroes.Material, taken);
                        o.Tower.GainFrom = World.Now - (long)(stored - taken) * 3600 / ((int)TowerRow(o.Tower.Lv)["output"] + TechValue(o.Tower, "3_4"));
                    }
                }
                Daily.Count(p, Daily.TowerGo);
                o.Tower.Defends.Add(new TowerState.Defend { win = r.Int("result") == 1 ? 0 : 1, lose = taken, time = (int)World.Now, material_key = TowerMaterial(o.Tower), playername = p.Name });
                return new { boxnum = boxes, gold, jewel = 0, tower_lv = o.Tower.Lv, material_type = o.Tower.MaterialType, material_num = taken };
            }

            /// <summary>A tech goes up a level (to 5; tech 5 of a branch is one level) from the tower level its row names, for its gold_cost and material_cost (of the tower's material) at that level.</summary>
            public static object TowerTechLevelup(World w, Request r)
            {
                var p = r.Player;
                var t = Built(p);
                string key = r.Int("branchid") + "_" + r.Int("techid");
                var row = Heroes.Row("tower_tech", key) ?? throw new ServerError(BadRequest, "No such tech");
                t.Tech.TryGetValue(key, out int lv);
                if (lv >= (r.Int("techid") == 5 ? 1 : 5)) throw new ServerError(BadRequest, "Tech at its top level");
                if (t.Lv < (int)row["unlock_tower_lv"]) throw new ServerError(GemNoLevel, "Tower level too low");
                int mat = TowerMaterial(t), matCost = (int)row["material_cost"][lv];
                if (Heroes.Count(p, mat.ToString(), Heroes.Material) < matCost) throw new ServerError(Heroes.NoItem, "Not enough material");
                TakeGold(p, (int)row["gold_cost"][lv]);
                TakeItem(p, mat.ToString(), Heroes.Material, matCost, Heroes.NoItem, "Not enough material");
                t.Tech[key] = lv + 1;
                return TowerReply(p);
            }

            /// <summary>From the player level its row names, for its gold (or diamond) cost: the store goes into the bag and the next level starts.</summary>
            public static object TowerLevelup(World w, Request r)
            {
                var p = r.Player;
                var t = Built(p);
                var row = TowerRow(t.Lv);
                if (TowerRow(t.Lv + 1) == null) throw new ServerError(BadRequest, "Tower at its top level");
                if (p.Level < (int)row["player_lv"]) throw new ServerError(GemNoLevel, "Level too low");
                var cost = (JObject)row["cost"];
                if (cost["gold"] != null) TakeGold(p, (int)cost["gold"]); else TakeJewel(p, (int)(cost["diamond"] ?? 0));
                int n = Stored(t), key = TowerMaterial(t);
                if (n > 0) Heroes.Give(p, key.ToString(), Heroes.Material, n);
                t.Lv++; t.GainFrom = World.Now;
                var reply = TowerReply(p);
                reply["material_key"] = key;
                return reply;
            }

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
                    TakeItem(p, (string)cost[1], (int)cost[0], (int)cost[2], Heroes.NoItem, "Not enough keys");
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
                if (gem != 0) TakeItem(p, gem.ToString(), GemType, 1, GemNoGem, "No such gem");
                var old = h.gems.Find(o => o.set_type == slot);
                if (old != null) { Heroes.Give(p, old.gemid.ToString(), GemType, 1); h.gems.Remove(old); }
                if (gem != 0) h.gems.Add(new GemOne { set_type = slot, gemid = gem });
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
                TakeItem(p, r["gemid"], GemType, 3, GemNoGem, "str_10731");
                var made = Heroes.Give(p, next.ToString(), GemType, 1);
                return new { item = new ItemOne { item_key = made.item_key, item_type = GemType, item_num = 1 } };
            }
        }
    }
}
