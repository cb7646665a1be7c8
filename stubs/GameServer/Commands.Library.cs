// Stands in for the game server's library commands: a card's personal story ("<card>_7" in the tuitu tables under Assets/Data)
// and its awards, redeem codes, and the account tools (mail binding, the beta and old-account awards, binding a guest to a sign-in service).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A player's personal story stages ("card_stage"), the redeem codes used, the bound mail and the account awards taken.</summary>
    public sealed class LibraryState
    {
        public sealed class Stage { public int stageid, story, battle, award; }
        public readonly Dictionary<string, Stage> Legends = new Dictionary<string, Stage>();
        public readonly HashSet<string> Redeemed = new HashSet<string>();
        public string Mail = "";
        public bool BetaAward, SakuraAward;
    }

    public static partial class Commands
    {
        public static class Library
        {
            public const int BadCode = 20801, CodeUsed = 20802, Locked = 20803, NotDone = 20804, Taken = 20805;
            const int LegendType = 7, SakuraJewel = 100;

            static IEnumerable<JObject> Maps() => Heroes.Rows("tuitu_mapinfo").Where(m => (int)m["type_id"] == LegendType);

            /// <summary>Switchinfo.legend_card_list: the cards that have a personal story.</summary>
            public static string LegendCards() => string.Join(",", Maps().Select(m => (int)m["map_id"]));

            static LibraryState.Stage Of(Player p, int card, int stage)
            {
                if (!p.Library.Legends.TryGetValue(card + "_" + stage, out var s)) p.Library.Legends[card + "_" + stage] = s = new LibraryState.Stage { stageid = stage };
                return s;
            }

            static bool Done(Player p, int card, int stage) => p.Library.Legends.TryGetValue(card + "_" + stage, out var s) && (s.story == 1 || s.battle == 1);

            /// <summary>Extendinfo.legend_list: each personal story with all its stages.</summary>
            public static object Legends(Player p) => Maps().Select(m => new
            {
                card_key = ((int)m["map_id"]).ToString(),
                list = Enumerable.Range(1, (int)m["stage_num"]).Select(s => Of(p, (int)m["map_id"], s)).ToList(),
            }).ToList();

            /// <summary>Plays a stage of a card the player owns, once the stage before it and the main stage it names are passed.</summary>
            public static object LegendStage(World w, Request r)
            {
                var p = r.Player; int card = r.Int("card_key"), stage = r.Int("stageid");
                var row = Heroes.Row("tuitu_stageinfo", card + "_" + LegendType + "_" + stage) ?? throw new ServerError(BadRequest, "No such stage");
                var need = ((JArray)row["unlock_stage"]).Select(t => (int)t).ToList();
                if (!p.Heroes.Exists(h => h.card_key == card.ToString()) || stage > 1 && !Done(p, card, stage - 1)
                    || need.Count > 2 && need[0] != 0 && !(p.Stage.Records.TryGetValue(need[0] + "_" + need[1] + "_" + need[2], out var rec) && rec.Star > 0))
                    throw new ServerError(Locked, "Stage locked");
                var s = Of(p, card, stage);
                s.story = Math.Max(s.story, r.Int("story"));
                s.battle = Math.Max(s.battle, r.Int("battle"));
                return new { legend_stage = s };
            }

            /// <summary>A passed stage's gold and exp, once.</summary>
            public static object LegendAward(World w, Request r)
            {
                var p = r.Player; int card = r.Int("card_key"), stage = r.Int("stageid");
                var row = Heroes.Row("tuitu_stageinfo", card + "_" + LegendType + "_" + stage) ?? throw new ServerError(BadRequest, "No such stage");
                if (!Done(p, card, stage)) throw new ServerError(NotDone, "Stage not passed");
                var s = Of(p, card, stage);
                if (s.award == 1) throw new ServerError(Taken, "Award already taken");
                s.award = 1;
                int gold = ((JArray)row["gold"]).Select(t => (int)t).FirstOrDefault(), exp = (int)row["player_exp"];
                p.Gold += gold; p.GainExp(exp);
                return new { legend_stage = s, gold, exp, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
            }

            /// <summary>A code the world knows, once a player: its goods come by mail.</summary>
            public static object Redeem(World w, Request r)
            {
                string code = r["code"].Trim();
                if (!w.RedeemCodes.TryGetValue(code, out var money)) throw new ServerError(BadCode, "Invalid redeem code");
                if (!r.Player.Library.Redeemed.Add(code)) throw new ServerError(CodeUsed, "Code already used");
                w.SendMail(r.Player, null, "兑换码", code, new MailMoney { gold = money.gold, jewel = money.jewel, ap = money.ap });
                return new { };
            }

            public static object BindMail(World w, Request r)
            {
                if (!r["mail"].Contains('@')) throw new ServerError(BadRequest, "Invalid mail address");
                r.Player.Library.Mail = r["mail"];
                return new { };
            }

            /// <summary>The beta test's account, by its password, once a player; no payment of it is on record, so nothing is given.</summary>
            public static object BetaRecharge(World w, Request r)
            {
                var a = w.FindAccount(r["account"]);
                if (a == null || a.Pwd != r["pwd"]) throw new ServerError(BadPassword, "Wrong account or password");
                if (r.Player.Library.BetaAward) throw new ServerError(Taken, "Award already taken");
                r.Player.Library.BetaAward = true;
                return new { };
            }

            /// <summary>The old account's award, once a player: its SakuraJewel diamonds come by mail (the reply holds nothing).</summary>
            public static object SakuraOldAccount(World w, Request r)
            {
                if (r.Player.Library.SakuraAward) throw new ServerError(Taken, "Award already taken");
                r.Player.Library.SakuraAward = true;
                w.SendMail(r.Player, null, "老账号奖励", r["account"], new MailMoney { jewel = SakuraJewel });
                return new { };
            }

            /// <summary>A guest account becomes the sign-in service's account of that channel and uid (the name SdkLogin gives it).</summary>
            public static object SdkBind(World w, Request r)
            {
                var a = w.FindAccount(r["account"]);
                if (a == null || !a.Visitor) throw new ServerError(NoAccount, "No such guest account");
                if (r["uid"] == "") throw new ServerError(BadRequest, "Missing uid");
                string name = "sdk" + r["channelid"] + "_" + r["uid"];
                if (w.FindAccount(name) != null) throw new ServerError(AccountTaken, "Account already exists");
                a.GuestName = a.Name; a.Name = name; a.Visitor = false;
                return new { account = name };
            }
        }
    }
}
