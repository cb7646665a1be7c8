// Stands in for the game server's world boss (demon challenge) commands: one boss an hour for the whole world, its damage ranking, by the tuitu tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>The world boss: its stage (map 1, type 20, stage 1), health, the hour it started, each player's damage and best fight, the fights under way, and whether its rank rewards went out.</summary>
    public sealed class DemonState
    {
        public sealed class HeroOne { public int card_key, star, lv, ce; }
        public sealed class Record { public long Dps, MaxDps; public List<HeroOne> MaxFormation = new List<HeroOne>(); }
        public int MapId = 1, TypeId = 20, StageId = 1, StartTime = (int)World.Now - 600;
        public bool Settled;
        public long Blood = 100000, LeftBlood = 100000;
        public readonly Dictionary<int, Record> Records = new Dictionary<int, Record>();
        public readonly Dictionary<int, string> Fighting = new Dictionary<int, string>();
    }

    public static partial class Commands
    {
        public static class Demon
        {
            public const int NotOpen = 21901, Killed = 21902, NoFight = 21903;

            static object One(DemonState d) => new { mapid = d.MapId, typeid = d.TypeId, stageid = d.StageId, blood = d.Blood.ToString(),
                left_blood = d.LeftBlood.ToString(), start_time = d.StartTime };

            /// <summary>The players with damage, most first.</summary>
            static List<Player> Ranked(World w) => w.Players.Where(p => w.Demon.Records.ContainsKey(p.Id)).OrderByDescending(p => w.Demon.Records[p.Id].Dps).ToList();

            static object Base(World w, Player p)
            {
                var rec = w.Demon.Records.TryGetValue(p.Id, out var x) ? x : new DemonState.Record();
                return new { iconid = p.Icon, playername = p.Name, lv = p.Level, max_dps = rec.MaxDps.ToString(), max_formation = rec.MaxFormation,
                    dps = rec.Dps.ToString(), rank = Ranked(w).IndexOf(p) + 1 };
            }

            /// <summary>Once the boss is killed or its hour is over, each ranked player's world_boss_rank_reward row (max ≤ rank ≤ min) comes by mail.</summary>
            static void Settle(World w)
            {
                var d = w.Demon;
                if (d.Settled || d.LeftBlood > 0 && World.Now <= d.StartTime + 3600) return;
                d.Settled = true;
                var ranked = Ranked(w);
                for (int rank = 1; rank <= ranked.Count; rank++)
                {
                    var row = Heroes.Rows("world_boss_rank_reward").FirstOrDefault(o => (int)o["max"] <= rank && rank <= (int)o["min"]);
                    if (row == null) continue;
                    var mail = w.SendMail(ranked[rank - 1], null, "魔神排名奖励", "伤害排名第" + rank + "名", new MailMoney { gold = (int)row["gold"], jewel = (int)row["diamond"], coin = (int)row["guild_coin"] });
                    mail.goods.itemlist.AddRange(((JObject)row["reward"]).Properties().Select(o => new ItemOne { item_key = o.Name, item_type = (int)o.Value[0], item_num = (int)o.Value[1] }));
                }
            }

            public static object Open(World w, Request r)
            {
                Settle(w);
                var top = Ranked(w).FirstOrDefault();
                return new { champion = top == null ? null : Base(w, top), demon = One(w.Demon) };
            }

            public static object Rank(World w, Request r) => new
            {
                record = Base(w, r.Player),
                rank_list = Ranked(w).Select((p, i) => new { playerid = p.Id, playername = p.Name, lv = p.Level, dps = w.Demon.Records[p.Id].Dps.ToString(), rank = i + 1 }).ToList(),
            };

            public static object RankBase(World w, Request r) => new { base_info = Base(w, w.Players.Find(p => p.Id == r.Int("baseid")) ?? throw new ServerError(BadRequest, "No such player")) };

            /// <summary>Starts a fight while the boss lives within its hour, with a team of the player's heroes, which is kept for the result.</summary>
            public static object Battle(World w, Request r)
            {
                var p = r.Player; var d = w.Demon;
                var ids = r["heroids"].Split('_', StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length == 0 || !ids.All(id => p.Heroes.Exists(h => h.heroid.ToString() == id))) throw new ServerError(BadRequest, "str_10183");
                if (d.LeftBlood <= 0) throw new ServerError(Killed, "str_10626");
                if (World.Now < d.StartTime || World.Now > d.StartTime + 3600) throw new ServerError(NotOpen, "str_10625");
                d.Fighting[p.Id] = r["heroids"];
                return new { demon = One(d) };
            }

            /// <summary>
            /// Ends the fight: each hero of the team scores its damage (the score list's dmg), raised by its bonus from the stage's bp_bonus
            /// (base + its per-star factor a star, in percent); the total is taken from the boss's health and added to the player's damage. The damage dealt
            /// is paid in gold, raised by 200% for the kill (as the result shows), and a kill sends the rank rewards.
            /// </summary>
            public static object Result(World w, Request r)
            {
                var p = r.Player; var d = w.Demon;
                if (!d.Fighting.Remove(p.Id, out var team)) throw new ServerError(NoFight, "No fight under way");
                var bonus = (JObject)Heroes.Row("tuitu_stageinfo", d.MapId + "_" + d.TypeId + "_" + d.StageId)?["bp_bonus"] ?? new JObject();
                var heroes = team.Split('_').Select(id => p.Heroes.Find(h => h.heroid.ToString() == id)).Where(h => h != null).ToList();
                var scores = JArray.Parse(r["score"] == "" ? "[]" : r["score"]).Select(s => (key: (int?)s["card_key"] ?? 0, dmg: (int?)s["dmg"] ?? 0))
                    .Where(s => heroes.Exists(h => h.card_key == s.key.ToString())).ToList();
                var accumulate = scores.Select(s =>
                {
                    var b = bonus[s.key.ToString()] as JArray;
                    int star = heroes.First(h => h.card_key == s.key.ToString()).star;
                    return new { card_key = s.key, base_score = s.dmg, accumulate = b == null ? 0 : (int)Math.Round(((double)b[1] + (double)b[2] * star) * 100) };
                }).ToList();
                int score = accumulate.Sum(a => Math.Max(a.base_score > 0 ? 1 : 0, (int)(a.base_score * (100 + a.accumulate) / 100f)));
                long dealt = Math.Min(score, d.LeftBlood);
                d.LeftBlood -= dealt;
                if (!d.Records.TryGetValue(p.Id, out var rec)) d.Records[p.Id] = rec = new DemonState.Record();
                rec.Dps += dealt;
                if (dealt > rec.MaxDps)
                {
                    rec.MaxDps = dealt;
                    rec.MaxFormation = heroes.Select(h => new DemonState.HeroOne { card_key = int.Parse(h.card_key), star = h.star, lv = h.lv, ce = h.ce }).ToList();
                }
                int gold = (int)dealt * (d.LeftBlood == 0 ? 3 : 1);
                p.Gold += gold;
                Settle(w);
                return new { reward = gold > 0 ? 2 : 0, accumulate, kill = d.LeftBlood == 0 ? 1 : 0, score, gold, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
            }
        }
    }
}
