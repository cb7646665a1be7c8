// Stands in for the game server's guild commands: the guild list, applications, members and roles, settings, tasks, mail and duels, by the tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class GuildApply { public int Id, GuildId, PlayerId; public string Word = ""; }
    public sealed class GuildTaskOne { public int task_key, task_star = 1, status = 1, finish_count, total_count = 3; }

    public static partial class Commands
    {
        public static class Guilds
        {
            public const int NoGuild = 20601, InGuild = 20602, NoRight = 20603, Full = 20604, LowLevel = 20605, NameTaken = 20606, TooMany = 20607, BadTask = 20608;
            public const int CreateCost = 100, StarUpCost = 20, CompleteCost = 50, MaxStar = 10, MaxApplies = 3;

            /// <summary>2 for the president, 1 for an officer, 0 for a member.</summary>
            public static int Role(Guild g, int playerId) => g.President == playerId ? 2 : g.Roles.TryGetValue(playerId, out var r) ? r : 0;

            public static Guild Mine(World w, Request r) => w.Guilds.Find(g => g.Id == r.Player.GuildId) ?? throw new ServerError(NoGuild, "Not in a guild");

            static Guild Mine(World w, Request r, int minRole)
            {
                var g = Mine(w, r);
                if (Role(g, r.Player.Id) < minRole) throw new ServerError(NoRight, "Not allowed");
                return g;
            }

            static void NotInGuild(Request r) { if (r.Player.GuildId != 0) throw new ServerError(InGuild, "Already in a guild"); }

            static Player Member(World w, Guild g, int id) => g.Members.Contains(id) ? w.FindPlayer(id) : throw new ServerError(BadRequest, "No such member");

            /// <summary>The level's seats and the seats bought: each extraMember row below ExtraLv adds its member count.</summary>
            static int MaxNum(Guild g) => g.MaxMembers + Enumerable.Range(0, g.ExtraLv).Sum(i => (int?)Heroes.Row("extraMember", i)?["member"] ?? 0);

            static object One(World w, Guild g) => new
            {
                guildid = g.Id, name = g.Name, lv = g.Lv, membernum = g.Members.Count, maxnum = MaxNum(g), logoid = g.Logo, autojoin = g.AutoJoin, joinlv = g.JoinLv,
                totalranking = 0, battleranking = 0, presidentname = w.FindPlayer(g.President)?.Name ?? "", activepoint = g.ActivePoint, createtm = g.CreateTm, frozen = 0,
            };

            static int At(JToken list, int i) => list is JArray a && i >= 0 && i < a.Count ? (int)a[i] : 0;

            /// <summary>The guild's page for player p: its base info, the activity boxes of its level (reached ones open), and with members its member list.</summary>
            public static object Info(World w, Guild g, Player p, bool members)
            {
                var row = Heroes.Row("guild", g.Lv);
                var j = JObject.FromObject(One(w, g));
                j.Remove("createtm"); j.Remove("frozen");
                j["extralv"] = g.ExtraLv; j["notice"] = g.Notice; j["exp"] = g.Exp; j["activelv"] = 0; j["myguildrole"] = Role(g, p.Id); j["mycoin"] = p.Coin;
                j["activeboxs"] = JArray.FromObject(Enumerable.Range(0, 5).Select(i =>
                {
                    int need = At(row?["requiredActivePoint"], i);
                    return new { sn = i + 1, needpoint = need, get = g.ActivePoint >= need ? 1 : 0, open = g.ActivePoint >= need ? 1 : 0 };
                }));
                if (!members) return j;
                j["members"] = JArray.FromObject(g.Members.Select(w.FindPlayer).Where(m => m != null).Select(m => new
                {
                    memberid = m.Id, playername = m.Name, iconid = m.Icon, lv = m.Level, role = Role(g, m.Id), costpoint = g.Points.TryGetValue(m.Id, out var c) ? c : 0,
                    lastlogintm = (int)(m.LastOpTm > 0 ? m.LastOpTm : m.CreateTm), lastoptm = (int)m.LastOpTm,
                }));
                j["raidboss_open_time"] = 0; j["raidboss_pvp_open_time"] = 0; j["guild_mail_title_length_limit"] = 20; j["guild_mail_content_length_limit"] = 200;
                return j;
            }

            static string MyApplies(World w, Player p)
            {
                var ids = w.GuildApplies.Where(a => a.PlayerId == p.Id).Select(a => a.GuildId.ToString()).ToList();
                while (ids.Count < MaxApplies) ids.Add("0");
                return string.Join(",", ids);
            }

            public static object Open(World w, Request r)
            {
                var g = w.Guilds.Find(o => o.Id == r.Player.GuildId);
                return new { guilds = w.Guilds.Select(o => One(w, o)).ToList(), myguildid = r.Player.GuildId, myguildrole = g == null ? 0 : Role(g, r.Player.Id), myapply_guildid = MyApplies(w, r.Player) };
            }

            public static object Search(World w, Request r) => new { guilds = w.Guilds.Where(g => g.Name.IndexOf(r["name"], StringComparison.OrdinalIgnoreCase) >= 0).Select(g => One(w, g)).ToList() };

            static void Enter(World w, Player p, Guild g)
            {
                w.JoinGuild(p, g);
                w.GuildApplies.RemoveAll(a => a.PlayerId == p.Id);
            }

            static void Leave(Guild g, Player p)
            {
                g.Members.Remove(p.Id); g.Roles.Remove(p.Id); g.Points.Remove(p.Id);
                p.GuildId = 0;
            }

            public static object Create(World w, Request r)
            {
                var p = r.Player;
                NotInGuild(r);
                string name = r["name"].Trim();
                if (name == "") throw new ServerError(BadRequest, "Missing name");
                if (w.Guilds.Exists(g => g.Name == name)) throw new ServerError(NameTaken, "Guild name taken");
                TakeJewel(p, CreateCost);
                var guild = w.CreateGuild(p, name);
                guild.Logo = r["logoid"] == "" ? "1" : r["logoid"];
                guild.AutoJoin = r.Int("autojoin");
                w.GuildApplies.RemoveAll(a => a.PlayerId == p.Id);
                return new { guildid = guild.Id };
            }

            static Guild Target(World w, Request r) => w.Guilds.Find(g => g.Id == r.Int("guildid")) ?? throw new ServerError(BadRequest, "No such guild");

            static void CanEnter(Guild g, Player p)
            {
                if (p.Level < g.JoinLv) throw new ServerError(LowLevel, "Level too low for this guild");
                if (g.Members.Count >= MaxNum(g)) throw new ServerError(Full, "The guild is full");
            }

            public static object Apply(World w, Request r)
            {
                var p = r.Player;
                NotInGuild(r);
                var g = Target(w, r);
                CanEnter(g, p);
                var a = w.GuildApplies.Find(o => o.PlayerId == p.Id && o.GuildId == g.Id);
                if (a == null)
                {
                    if (w.GuildApplies.Count(o => o.PlayerId == p.Id) >= MaxApplies) throw new ServerError(TooMany, "Too many applications");
                    w.GuildApplies.Add(a = new GuildApply { Id = w.GuildApplies.Select(o => o.Id).DefaultIfEmpty().Max() + 1, GuildId = g.Id, PlayerId = p.Id, Word = r["applyword"] });
                }
                return new { applyid = a.Id };
            }

            public static object ApplyCancel(World w, Request r)
            {
                w.GuildApplies.RemoveAll(a => a.PlayerId == r.Player.Id && a.GuildId == r.Int("guildid"));
                return new { guildid = r.Int("guildid") };
            }

            /// <summary>Joins at once a guild that takes anyone (autojoin 1).</summary>
            public static object Join(World w, Request r)
            {
                NotInGuild(r);
                var g = Target(w, r);
                if (g.AutoJoin != 1) throw new ServerError(NoRight, "This guild takes applications only");
                CanEnter(g, r.Player);
                Enter(w, r.Player, g);
                return new { guildid = g.Id };
            }

            public static object ApplyOpen(World w, Request r)
            {
                var g = Mine(w, r, 1);
                return new
                {
                    applys = w.GuildApplies.Where(a => a.GuildId == g.Id).Select(a => (a, p: w.FindPlayer(a.PlayerId))).Where(o => o.p != null)
                        .Select(o => new { applyid = o.a.Id, playername = o.p.Name, iconid = o.p.Icon, lv = o.p.Level, pvpkeyid = 0, applyword = o.a.Word }).ToList(),
                };
            }

            /// <summary>deal 1 takes the applicant in (if still free and the guild has room), 0 refuses; either way the application is gone.</summary>
            public static object ApplyCheck(World w, Request r)
            {
                var g = Mine(w, r, 1);
                var a = w.GuildApplies.Find(o => o.Id == r.Int("applyid") && o.GuildId == g.Id) ?? throw new ServerError(BadRequest, "No such application");
                w.GuildApplies.Remove(a);
                var p = w.FindPlayer(a.PlayerId);
                if (r.Int("deal") == 1 && p != null)
                {
                    if (p.GuildId != 0) throw new ServerError(InGuild, "Already in a guild");
                    if (g.Members.Count >= MaxNum(g)) throw new ServerError(Full, "The guild is full");
                    Enter(w, p, g);
                }
                return new { applyid = a.Id, deal = r.Int("deal") };
            }

            public static object Dismiss(World w, Request r)
            {
                var g = Mine(w, r, 1);
                var m = Member(w, g, r.Int("memberid"));
                if (Role(g, m.Id) >= Role(g, r.Player.Id)) throw new ServerError(NoRight, "Not allowed");
                Leave(g, m);
                return new { memberid = m.Id };
            }

            /// <summary>The president names officers (1) and members (0), or hands the presidency (2) over and becomes an officer.</summary>
            public static object ChangeRole(World w, Request r)
            {
                var g = Mine(w, r, 2);
                var m = Member(w, g, r.Int("memberid"));
                int role = r.Int("role");
                if (m.Id == r.Player.Id || role < 0 || role > 2) throw new ServerError(BadRequest, "Bad role");
                if (role == 2) { g.President = m.Id; g.Roles.Remove(m.Id); g.Roles[r.Player.Id] = 1; }
                else g.Roles[m.Id] = role;
                return new { memberid = m.Id, role };
            }

            public static object Notice(World w, Request r)
            {
                var g = Mine(w, r, 1);
                if (r["notice"].Length > 96) throw new ServerError(BadRequest, "Notice too long");
                g.Notice = r["notice"];
                return new { notice = g.Notice };
            }

            public static object Setting(World w, Request r)
            {
                var g = Mine(w, r, 2);
                g.AutoJoin = r.Int("autojoin") == 1 ? 1 : 0;
                g.JoinLv = Math.Clamp(r.Int("joinlv"), 1, 99);
                return new { autojoin = g.AutoJoin, joinlv = g.JoinLv };
            }

            /// <summary>Buys the next extraMember row's seats for its diamond cost (cost [type, amount]) once the guild has its level.</summary>
            public static object ExtraLevelUp(World w, Request r)
            {
                var g = Mine(w, r, 2);
                var row = Heroes.Row("extraMember", g.ExtraLv);
                if (row == null || At(row["cost"], 1) <= 0) throw new ServerError(BadRequest, "No more seats to buy");
                if (g.Lv < (int)row["requiredGuildLv"]) throw new ServerError(LowLevel, "Guild level too low");
                TakeJewel(r.Player, At(row["cost"], 1));
                g.ExtraLv++;
                return Info(w, g, r.Player, false);
            }

            /// <summary>A mail to one member, or from the president to every other member (memberid 0).</summary>
            public static object SendMail(World w, Request r)
            {
                var g = Mine(w, r);
                var p = r.Player;
                if (r["content"] == "") throw new ServerError(BadRequest, "Missing content");
                List<Player> to;
                if (r.Int("memberid") == 0)
                {
                    if (Role(g, p.Id) < 2) throw new ServerError(NoRight, "Not allowed");
                    to = g.Members.Where(id => id != p.Id).Select(w.FindPlayer).Where(o => o != null).ToList();
                }
                else to = new List<Player> { Member(w, g, r.Int("memberid")) };
                foreach (var m in to) w.SendMail(m, p, r["title"], r["content"]);
                return new { sent = to.Count };
            }

            public static object Quit(World w, Request r)
            {
                var g = Mine(w, r);
                if (Role(g, r.Player.Id) == 2) throw new ServerError(NoRight, "The president cannot leave");
                Leave(g, r.Player);
                return new { guildid = g.Id, quitcd = 0 };
            }

            public static object Dissolve(World w, Request r)
            {
                var g = Mine(w, r, 2);
                if (g.Members.Count > 1) throw new ServerError(NoRight, "The guild still has members");
                Leave(g, r.Player);
                w.Guilds.Remove(g);
                w.GuildApplies.RemoveAll(a => a.GuildId == g.Id);
                return new { guildid = g.Id };
            }

            /// <summary>The day's board: every guildTask row as a task at one half-star, drawn anew each day.</summary>
            static List<GuildTaskOne> Board(Player p)
            {
                int day = (int)(World.Now / 86400);
                if (p.GuildTaskDay != day)
                {
                    p.GuildTaskDay = day;
                    p.GuildTasks = Heroes.Rows("guildTask").Where(o => (int)o["ID"] > 0).Select(o => new GuildTaskOne { task_key = (int)o["ID"] }).ToList();
                }
                return p.GuildTasks;
            }

            public static object OpenTask(World w, Request r)
            {
                Mine(w, r);
                var tasks = Board(r.Player);
                return new
                {
                    tasks, total = tasks.Count, buytms = 0, taken = tasks.Count(t => t.status == 3), complete = tasks.Count(t => t.status >= 2), refresh = 0,
                    refreshcd = (int)(86400 - World.Now % 86400),
                };
            }

            static GuildTaskOne Task(World w, Request r)
            {
                Mine(w, r);
                return Board(r.Player).Find(t => t.task_key == r.Int("task_key")) ?? throw new ServerError(BadTask, "No such task");
            }

            /// <summary>For diamonds, a half-star more on the unfinished task with the fewest stars.</summary>
            public static object TaskStarUp(World w, Request r)
            {
                Mine(w, r);
                var t = Board(r.Player).Where(o => o.status == 1 && o.task_star < MaxStar).OrderBy(o => o.task_star).FirstOrDefault()
                    ?? throw new ServerError(BadTask, "No task to raise");
                TakeJewel(r.Player, StarUpCost);
                t.task_star++;
                return new { t.task_key, t.task_star, t.status, t.finish_count, t.total_count };
            }

            public static object CompleteTask(World w, Request r)
            {
                var t = Task(w, r);
                if (t.status != 1) throw new ServerError(BadTask, "Task already done");
                TakeJewel(r.Player, CompleteCost);
                t.status = 2; t.finish_count = t.total_count;
                return new { };
            }

            /// <summary>A done task's award, by its stars' bonus row: [guild exp, guild coins, contribution, guild activity].</summary>
            public static object TaskAward(World w, Request r)
            {
                var t = Task(w, r);
                if (t.status != 2) throw new ServerError(BadTask, "Task not done");
                var g = Mine(w, r);
                var p = r.Player;
                var bonus = Heroes.Row("guildTask", t.task_key)["bonus"]?[t.task_star.ToString()];
                int exp = At(bonus, 0), coin = At(bonus, 1), point = At(bonus, 2), active = At(bonus, 3);
                t.status = 3;
                p.Coin += coin;
                g.Points[p.Id] = (g.Points.TryGetValue(p.Id, out var c) ? c : 0) + point;
                g.ActivePoint += active;
                g.Exp += exp;
                for (int need; (need = (int?)Heroes.Row("guild", g.Lv)?["requiredExp"] ?? -1) > 0 && g.Exp >= need && Heroes.Row("guild", g.Lv + 1) != null; g.Lv++) g.Exp -= need;
                return new
                {
                    task_one = t,
                    award = new { gold = 0, jewel = 0, playerexp = 0, coin, costpoint = point, badge = 0, skillpoint = 0, ap = 0, guildexp = exp, guildactivepoint = active, herolist = new object[0], itemlist = new object[0], eqplist = new object[0] },
                };
            }

            /// <summary>A member's first team and heroes, for a duel against them.</summary>
            public static object MemberFight(World w, Request r)
            {
                var g = Mine(w, r);
                var m = Member(w, g, r.Int("memberid"));
                if (m.Id == r.Player.Id) throw new ServerError(BadRequest, "Cannot fight yourself");
                return new { playername = m.Name, iconid = m.Icon, lv = m.Level, formation = m.FormationHeroes(1), bond_heros = m.Heroes };
            }
        }
    }
}
