// Stands in for the game server's Sakura challenge: the two challenge stages (type 11) of each Sakura map (type 10), by the tuitu tables under Assets/Data.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Commands
    {
        public static class Sakura
        {
            public const int MapType = 10, ChallengeType = 11, Locked = 20401, Done = 20402;
            /// <summary>The Sakura coin (an other item) a won challenge gives, and how many.</summary>
            public const string Coin = "600022";
            public const int CoinReward = 50;

            /// <summary>
            /// Challenge stage n (1 or 2) of a map: locked (0) until its key stage, the first or last
            /// elite stage (stage_type 2) of the Sakura map, has stars; open (1); won (2).
            /// </summary>
            public static int Status(Player p, int map, int n)
            {
                if (p.Stage.Records.TryGetValue(map + "_" + ChallengeType + "_" + n, out var won) && won.Star > 0) return 2;
                var keys = Heroes.Rows("tuitu_stageinfo").Where(s => (int)s["map_id"] == map && (int)s["type_id"] == MapType && (int)s["stage_type"] == 2)
                    .Select(s => (int)s["stage_id"]).OrderBy(s => s).ToList();
                if (keys.Count == 0 || Heroes.Row("tuitu_stageinfo", map + "_" + ChallengeType + "_" + n) == null) return 0;
                int key = n == 1 ? keys.First() : keys.Last();
                return p.Stage.Records.TryGetValue(map + "_" + MapType + "_" + key, out var r) && r.Star > 0 ? 1 : 0;
            }

            /// <summary>pve_showmap's challenge list for a Sakura map.</summary>
            public static object[] Challenges(Player p, int map) =>
                new[] { 1, 2 }.Select(n => (object)new { stageid = n, status = Status(p, map, n) }).ToArray();

            /// <summary>The heroes that won a challenge, who sit out the rest (extendinfo sakura_challenge_heroids).</summary>
            public static string HeroIds(Player p) => string.Join("_", p.Stage.SakuraHeroes);

            static int Open(Request r)
            {
                int status = Status(r.Player, r.Int("mapid"), r.Int("stageid"));
                if (status == 0) throw new ServerError(Locked, "Challenge locked");
                if (status == 2) throw new ServerError(Done, "str_10619");
                return status;
            }

            public static object ShowStage(World w, Request r) => new { status = Open(r) };

            /// <summary>
            /// A challenge's result: a win (only of an open challenge) marks it won with its stars, keeps the
            /// team's heroes out of the next one, and gives the stage's gold and exp and the Sakura coins.
            /// </summary>
            public static object FightingResult(World w, Request r)
            {
                var p = r.Player;
                Open(r);
                var row = Heroes.Row("tuitu_stageinfo", r.Int("mapid") + "_" + ChallengeType + "_" + r.Int("stageid"));
                var none = new object[0];
                if (r.Int("result") != 1) return new { status = 1, star = 0, gold = 0, exp = 0, itemlist = none, herolist = none, eqplist = none };
                int star = Math.Clamp(r.Int("star"), 1, 3);
                p.Stage.Records[r.Int("mapid") + "_" + ChallengeType + "_" + r.Int("stageid")] = new StageState.Record { Star = star, Used = 1 };
                foreach (var id in r["formation"].Split('_').Select(s => int.TryParse(s, out var n) ? n : 0))
                    if (p.Heroes.Exists(h => h.heroid == id) && !p.Stage.SakuraHeroes.Contains(id)) p.Stage.SakuraHeroes.Add(id);
                int gold = (int)((JArray)row["gold"])[0], exp = (int)row["player_exp"];
                p.Gold += gold; p.GainExp(exp);
                Heroes.Give(p, Coin, 3, CoinReward);
                return new
                {
                    status = 2, star, gold, exp, herolist = none, eqplist = none,
                    itemlist = new[] { new { item_key = Coin, item_type = 3, item_num = CoinReward } },
                };
            }
        }
    }
}
