// Stands in for the game server's raid commands: whether a won raid fight's award waits, taking it by the raid stage's row, and taking a won raid PVP fight's award.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Commands
    {
        public static class Raid
        {
            public const int NoAward = 20401;

            /// <summary>is_done 0 while a won fight's award waits.</summary>
            public static object Info(World w, Request r) => new { is_done = r.Player.RaidAward == 0 ? 1 : 0 };

            /// <summary>The bracket of a level-keyed table {"n": [minLv, maxLv, amount]} that holds lv.</summary>
            static int Bracket(JToken table, int lv) =>
                table?.Children<JProperty>().Select(o => (JArray)o.Value).Where(a => (int)a[0] <= lv && lv <= (int)a[1]).Select(a => (int)a[2]).FirstOrDefault() ?? 0;

            /// <summary>The waiting award of the raid stage won: its gold, exp, guild coins; the guild its exp and active points.</summary>
            public static object GetAward(World w, Request r)
            {
                var p = r.Player;
                if (p.RaidAward == 0) throw new ServerError(NoAward, "No award to take");
                var row = Heroes.Row("tuitu_stageinfo", "1_5_" + p.RaidAward);
                p.RaidAward = 0;
                int gold = (int)row["gold"][0], exp = (int)row["player_exp"], coin = Bracket(row["guildCoin"], p.Level);
                p.Gold += gold;
                p.Exp += exp;
                p.Coin += coin;
                var g = w.Guilds.Find(o => o.Id == p.GuildId);
                if (g != null) { g.Exp += Bracket(row["guildExp"], p.Level); g.ActivePoint += (int)row["contribution"]; }
                return new { gold, exp, guildCoin = coin, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
            }

            /// <summary>The waiting award of a won raid PVP fight, by the beaten team's guild_boss_pvp row: its gold and skill points; the guild its active points.</summary>
            public static object PvpGetAward(World w, Request r)
            {
                var p = r.Player;
                if (p.RaidPvpAward == 0) throw new ServerError(NoAward, "No award to take");
                var row = Heroes.Row("guild_boss_pvp", p.RaidPvpAward);
                p.RaidPvpAward = 0;
                int gold = (int)row["gold"], contribution = (int)row["contribution"], skillpoint = (int)row["skillPoint"];
                p.Gold += gold;
                Heroes.Give(p, Heroes.SkillBook.ToString(), Heroes.Material, skillpoint);
                var g = w.Guilds.Find(o => o.Id == p.GuildId);
                if (g != null) g.ActivePoint += contribution;
                return new { gold, contribution, skillpoint, pvppoint = (int)row["score_all"], itemlist = new object[0] };
            }
        }
    }
}
