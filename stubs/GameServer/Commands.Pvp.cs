// Stands in for the game server's arena and ranking commands: the arena's rank, score, history and top five, matches and their results,
// match attempts bought, another player's team and the defence team; the player, power and guild rankings; by the PVP table under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed class HistoryOne { public int fight_type, player_type = 1, playerid, lv, win, time; public string playername; }

    /// <summary>A player's arena state: tier (PVP table id) and score, today's attempts, the defence team, the history, the promotion series and the fight under way.</summary>
    public sealed class PvpState
    {
        public sealed class Fight { public int OpponentId, Type, Seed; }
        public const int FreePerDay = 5;
        public int Level = 1, Score, FreeCount = FreePerDay, BuyCount, BuyTmsDay, Day = -1, Wins, Fights;
        public List<int> Team = new List<int>();
        public List<HistoryOne> History = new List<HistoryOne>();
        /// <summary>The promotion series so far: "1" a win, "0" a loss.</summary>
        public List<string> LevelUpLog = new List<string>();
        public Fight Fighting;
        /// <summary>The battle report of the last result.</summary>
        public string Report = "";
        /// <summary>Where fight seeds come from (a test seeds it to replay the same battles).</summary>
        public Random Dice = new Random();
    }

    public static partial class Commands
    {
        public static class Pvp
        {
            public const int OpenLevel = 10, NoTimes = 20501, NoTeam = 20502, NoOpponent = 20503, NoFight = 20504, NotPromotable = 20505, BuyLimit = 20506;
            /// <summary>Promotion: a series of three, won with two wins.</summary>
            public const int SeriesLength = 3, SeriesWins = 2, WinBadge = 10, LoseBadge = 3;

            public static void Seed(World w)
            {
                foreach (var (name, level, score) in new[] { ("Rival", 1, 60), ("Ally", 2, 40) })
                {
                    var p = w.Players.Find(o => o.Name == name);
                    p.Pvp.Level = level; p.Pvp.Score = score;
                }
            }

            static int Today => (int)(World.Now / 86400);

            /// <summary>The player's arena state, with a new day's free attempts.</summary>
            static PvpState State(Player p)
            {
                var s = p.Pvp;
                if (s.Day != Today) { s.Day = Today; s.FreeCount = PvpState.FreePerDay; s.BuyCount = 0; s.BuyTmsDay = 0; }
                return s;
            }

            static Newtonsoft.Json.Linq.JObject Tier(int level) => Heroes.Row("PVP", level);
            static bool MaxLevel(PvpState s) => Tier(s.Level + 1) == null;
            static bool Promotable(PvpState s) => !MaxLevel(s) && s.Score >= (int)Tier(s.Level)["requiredScore"];

            /// <summary>The defence team: the saved one, else team 1.</summary>
            public static List<Hero> Team(Player p) => p.Pvp.Team.Count > 0
                ? p.Pvp.Team.Select(id => p.Heroes.Find(h => h.heroid == id)).Where(h => h != null).ToList() : p.FormationHeroes(1);

            /// <summary>The arena's players (level 10 and up, on the player's server), by tier, then score.</summary>
            static List<Player> Ranked(World w, Player me) => w.Players.Where(o => o.GsId == me.GsId && o.Level >= OpenLevel)
                .OrderByDescending(o => o.Pvp.Level).ThenByDescending(o => o.Pvp.Score).ThenBy(o => o.Id).ToList();

            public static object Open(World w, Request r)
            {
                var p = r.Player; var s = State(p);
                var ranked = Ranked(w, p);
                var rank = ranked.Select((o, i) => new { sn = i + 1, playerid = o.Id, playername = o.Name, lv = o.Level, score = o.Pvp.Score })
                    .Where(o => o.sn <= 5 || o.playerid == p.Id).ToList();
                var team = Team(p);
                var end = new DateTimeOffset(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1, 0, 0, 0, TimeSpan.Zero).AddMonths(1);
                return new
                {
                    keyid = s.Level.ToString(), score = s.Score, badge = p.Badge, skillpoint = 0, formation = team, ce = team.Sum(h => h.ce),
                    freecount = s.FreeCount, buytmsday = s.BuyTmsDay, buycount = s.BuyCount, levelup = Promotable(s) ? 1 : 0,
                    levelupcount = SeriesLength - s.LevelUpLog.Count, levelupwincount = SeriesWins, leveluplog = s.LevelUpLog,
                    history = Enumerable.Reverse(s.History).ToList(), rank, rank_sn = ranked.IndexOf(p) + 1,
                    pvp_resettm = (int)end.ToUnixTimeSeconds(), total_pvp_count = s.Fights,
                };
            }

            /// <summary>Keeps 3 to 4 of the player's own heroes as the defence team.</summary>
            public static object SaveTeam(World w, Request r)
            {
                var p = r.Player;
                var ids = r["heroids"].Split('_', StringSplitOptions.RemoveEmptyEntries).Select(x => int.TryParse(x, out var id) ? id : 0).ToList();
                if (ids.Count < 3 || ids.Count > 4 || ids.Distinct().Count() != ids.Count || ids.Exists(id => !p.Heroes.Exists(h => h.heroid == id)))
                    throw new ServerError(BadRequest, "Bad team");
                p.Pvp.Team = ids;
                var team = Team(p);
                return new { formation = team, ce = team.Sum(h => h.ce) };
            }

            /// <summary>The opponent nearest in tier (to the target tier), then in score, among the arena's other players.</summary>
            static Player Opponent(World w, Player p, int tier) => Ranked(w, p).Where(o => o != p && Team(o).Count > 0)
                .OrderBy(o => Math.Abs(o.Pvp.Level - tier)).ThenBy(o => Math.Abs(o.Pvp.Score - p.Pvp.Score)).FirstOrDefault()
                ?? throw new ServerError(NoOpponent, "No opponent found");

            static object Match(World w, Player p, int type, int tier)
            {
                var s = State(p);
                if (Team(p).Count == 0) throw new ServerError(NoTeam, "str_10164");
                var o = Opponent(w, p, tier);
                s.Fighting = new PvpState.Fight { OpponentId = o.Id, Type = type, Seed = s.Dice.Next(1, int.MaxValue) };
                var team = Team(o);
                return new
                {
                    match = 1, playerid = o.Id, playername = o.Name, iconid = o.Icon, lv = o.Level, formation = team,
                    bond_heros = o.Heroes.Where(h => !team.Contains(h)).ToList(), freecount = s.FreeCount, buycount = s.BuyCount, random_number = s.Fighting.Seed,
                };
            }

            /// <summary>A score match takes an attempt, the free ones first.</summary>
            public static object NormalMatch(World w, Request r)
            {
                var s = State(r.Player);
                if (s.FreeCount + s.BuyCount < 1) throw new ServerError(NoTimes, "str_10163");
                if (Team(r.Player).Count == 0) throw new ServerError(NoTeam, "str_10164");
                if (s.FreeCount > 0) s.FreeCount--; else s.BuyCount--;
                return Match(w, r.Player, 0, s.Level);
            }

            /// <summary>A promotion match, once the tier's score is reached: against the next tier, without an attempt.</summary>
            public static object LevelUpMatch(World w, Request r)
            {
                var s = State(r.Player);
                if (!Promotable(s)) throw new ServerError(NotPromotable, "str_10453");
                return Match(w, r.Player, 1, s.Level + 1);
            }

            /// <summary>
            /// Ends the fight under way. A score match moves the score by the tier's win or loss points (held at the tier's
            /// required score below the top tier); a promotion match joins the series: two wins go up a tier from score 0,
            /// two losses end it below the required score. Badges for either; both players' histories keep the fight.
            /// </summary>
            public static object FightingResult(World w, Request r)
            {
                var p = r.Player; var s = State(p);
                var f = s.Fighting ?? throw new ServerError(NoFight, "No fight under way");
                s.Fighting = null;
                bool win = r.Int("result") == 1;
                var tier = Tier(s.Level);
                int required = (int)tier["requiredScore"];
                if (f.Type == 0)
                {
                    s.Score = win ? s.Score + (int)tier["win"] : Math.Max(0, s.Score - (int)tier["lose"]);
                    if (!MaxLevel(s)) s.Score = Math.Min(required, s.Score);
                }
                else
                {
                    s.LevelUpLog.Add(win ? "1" : "0");
                    if (s.LevelUpLog.Count(x => x == "1") >= SeriesWins) { s.Level++; s.Score = 0; s.LevelUpLog.Clear(); }
                    else if (s.LevelUpLog.Count(x => x == "0") > SeriesLength - SeriesWins) { s.Score = Math.Max(0, required - (int)tier["lose"]); s.LevelUpLog.Clear(); }
                }
                s.Fights++;
                if (win) s.Wins++;
                s.Report = r["report"];
                p.Badge += win ? WinBadge : LoseBadge;
                Daily.Count(p, Daily.PvpDo);
                var o = w.FindPlayer(f.OpponentId);
                s.History.Add(new HistoryOne { fight_type = f.Type, playerid = o.Id, playername = o.Name, lv = o.Level, win = win ? 1 : 0, time = (int)World.Now });
                o.Pvp.History.Add(new HistoryOne { fight_type = f.Type, playerid = p.Id, playername = p.Name, lv = p.Level, win = win ? 0 : 1, time = (int)World.Now });
                return new
                {
                    keyid = s.Level.ToString(), score = s.Score, badge = p.Badge, skillpoint = 0, levelup = Promotable(s) ? 1 : 0,
                    levelupcount = SeriesLength - s.LevelUpLog.Count, levelupwincount = SeriesWins, leveluplog = s.LevelUpLog, items = new object[0],
                };
            }

            /// <summary>One more attempt for diamonds (the VIP level's "pvp" purchases a day, priced by the vip_cost_info "pvp" row).</summary>
            public static object BuyTimes(World w, Request r)
            {
                var p = r.Player; var s = State(p);
                var vip = Heroes.Row("vip", p.Vip);
                if (s.BuyTmsDay >= ((int?)vip?["count"]?["pvp"] ?? 0)) throw new ServerError(BuyLimit, "str_10166");
                var costs = Heroes.Row("vip_cost_info", "pvp")?["cost"] as Newtonsoft.Json.Linq.JArray;
                int cost = (int)((costs == null || costs.Count == 0 ? 0 : (int)costs[Math.Min(s.BuyTmsDay, costs.Count - 1)]) * Events.Rate(w, p, Events.PvpSale, Events.PvpSaleJp));
                if (p.SysJewel + p.UserJewel < cost) throw new ServerError(MainCity.NotEnoughJewel, "str_10078");
                TakeJewel(p, cost);
                s.BuyTmsDay++; s.BuyCount++;
                return new { buytmsday = s.BuyTmsDay, buycount = s.BuyCount, freecount = s.FreeCount };
            }

            public static object ShowOtherPlayer(World w, Request r)
            {
                var o = w.FindPlayer(r.Int("playerid")) ?? throw new ServerError(BadRequest, "No such player");
                var team = Team(o);
                return new
                {
                    playerid = o.Id, playername = o.Name, iconid = o.Icon, lv = o.Level, ce = team.Sum(h => h.ce),
                    winrate = o.Pvp.Fights == 0 ? 0 : 100 * o.Pvp.Wins / o.Pvp.Fights, wincount = o.Pvp.Wins, formation = team,
                };
            }

            static object Ranking<T>(List<T> ranked, Func<T, int, object> row, T mine) where T : class
            {
                var list = ranked.Take(50).Select((o, i) => row(o, i + 1)).ToList();
                int at = mine == null ? -1 : ranked.IndexOf(mine);
                return new { rankinglist = list, myranking = at < 0 ? null : row(mine, at + 1) };
            }

            public static object RankingPvp(World w, Request r) => Ranking(Ranked(w, r.Player), (o, sn) => new
            {
                sn, playerid = o.Id, playername = o.Name, iconid = o.Icon, lv = o.Level, score = o.Pvp.Score,
            }, r.Player.Level >= OpenLevel ? r.Player : null);

            public static object RankingCe(World w, Request r) => Ranking(w.Players.Where(o => o.GsId == r.Player.GsId)
                .OrderByDescending(o => o.Ce).ThenBy(o => o.Id).ToList(), (o, sn) => new
            {
                sn, playerid = o.Id, playername = o.Name, iconid = o.Icon, lv = o.Level, ce = o.Ce,
            }, r.Player);

            static object GuildRanking(World w, Request r, Func<Guild, int> points) => Ranking(w.Guilds.OrderByDescending(points).ThenBy(g => g.Id).ToList(), (g, sn) => new
            {
                sn, guildid = g.Id, guildname = g.Name, guildlv = g.Lv, member = g.Members.Count, maxmember = g.MaxMembers, activepoint = points(g),
            }, w.Guilds.Find(g => g.Id == r.Player.GuildId));

            public static object RankingGuild(World w, Request r) => GuildRanking(w, r, g => g.ActivePoint);

            /// <summary>Guilds by their raid-boss PVP points (in the rows' activepoint field).</summary>
            public static object RankingRaidPvp(World w, Request r) => GuildRanking(w, r, g => g.RaidPvpPoint);
        }
    }
}
