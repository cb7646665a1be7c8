// Stands in for the game server's SuLa commands: each stage's state, the team, the fight under way and its reward, by the tuitu tables (type 6) under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A player's SuLa: each stage's status by "map_stage" (0 locked, 1 to fight, 2 to station), the team, resets left and the fight under way.</summary>
    public sealed class SulaState
    {
        public sealed class Fight { public int Map, Stage, Seed; }
        public readonly Dictionary<string, int> Status = new Dictionary<string, int>();
        public string Team = "";
        public int ResetLeft = 3;
        public Fight Fighting;
    }

    public static partial class Commands
    {
        public static class Sula
        {
            public const int Type = 6, NotOpen = 21901, NoTeam = 21902, NoAp = 21903, NoFight = 21904;

            /// <summary>The SuLa stages of the table in map and stage order, the first one open to fight on first use.</summary>
            static IEnumerable<JObject> Stages() => Heroes.Rows("tuitu_stageinfo").Where(s => (int)s["type_id"] == Type)
                .OrderBy(s => (int)s["map_id"]).ThenBy(s => (int)s["stage_id"]);

            static SulaState State(Player p)
            {
                if (p.Sula.Status.Count == 0)
                    foreach (var s in Stages()) p.Sula.Status[s["map_id"] + "_" + s["stage_id"]] = p.Sula.Status.Count == 0 ? 1 : 0;
                return p.Sula;
            }

            public static object Open(World w, Request r)
            {
                var p = r.Player; var st = State(p);
                var maps = Stages().Select(s => new { mapid = (int)s["map_id"], stageid = (int)s["stage_id"], status = st.Status[s["map_id"] + "_" + s["stage_id"]], heroid = 0, livecd = 0, reset_before_status = 0 });
                return new { maps, reset_max_tms = 3, reset_tms = st.ResetLeft, reset_cd = 0, sula_coin = p.SulaCoin, formation_ids = st.Team };
            }

            /// <summary>Keeps the team: heroes the player owns, by id joined with '_'.</summary>
            public static object Formation(World w, Request r)
            {
                var p = r.Player; var ids = r["formation_ids"].Split('_', StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length == 0 || !ids.All(id => p.Heroes.Exists(h => h.heroid.ToString() == id))) throw new ServerError(NoTeam, "str_10183");
                State(p).Team = string.Join("_", ids);
                return new { formation_ids = p.Sula.Team };
            }

            static JObject Row(Request r) => Heroes.Row("tuitu_stageinfo", r.Int("mapid") + "_" + Type + "_" + r.Int("stageid")) ?? throw new ServerError(BadRequest, "No such stage");

            /// <summary>Starts a fight on a stage open to fight, with a team and the stage's stamina at hand.</summary>
            public static object Fighting(World w, Request r)
            {
                var p = r.Player; var row = Row(r); var st = State(p);
                if (st.Status[r.Int("mapid") + "_" + r.Int("stageid")] != 1) throw new ServerError(NotOpen, "Stage not open");
                if (st.Team == "") throw new ServerError(NoTeam, "str_10183");
                if (p.Ap < (int)row["ap"]) throw new ServerError(NoAp, "str_10186");
                int seed = p.Stage.Dice.Next(1, int.MaxValue);
                st.Fighting = new SulaState.Fight { Map = r.Int("mapid"), Stage = r.Int("stageid"), Seed = seed };
                return new { random_number = seed };
            }

            /// <summary>Ends the fight: a win takes the stamina, gives gold (picked by the seed), exp and the stage's coins, opens the stage for stationing and the next for fighting.</summary>
            public static object FightingResult(World w, Request r)
            {
                var p = r.Player; var row = Row(r); var st = State(p); var fight = st.Fighting;
                if (fight == null || fight.Map != r.Int("mapid") || fight.Stage != r.Int("stageid")) throw new ServerError(NoFight, "No fight under way");
                st.Fighting = null;
                string key = fight.Map + "_" + fight.Stage;
                if (r.Int("result") != 1) return new { status = st.Status[key], sula_coin = p.SulaCoin, gold = 0, exp = 0, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
                p.Ap -= (int)row["ap"];
                var g = (JArray)row["gold"];
                int lo = g.Count > 0 ? (int)g[0] : 0, hi = g.Count > 1 ? (int)g[1] : lo;
                int gold = lo + (int)((uint)fight.Seed % (uint)(hi - lo + 1)), exp = (int)row["player_exp"];
                p.Gold += gold; p.Exp += exp; p.SulaCoin += (int)row["sula_coin"];
                while (p.Exp >= p.MaxExp) { p.Exp -= p.MaxExp; p.Level++; p.LastLevelupTm = (int)World.Now; }
                st.Status[key] = 2;
                var next = st.Status.Keys.SkipWhile(k => k != key).Skip(1).FirstOrDefault();
                if (next != null && st.Status[next] == 0) st.Status[next] = 1;
                return new { status = 2, sula_coin = p.SulaCoin, gold, exp, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
            }
        }
    }
}
