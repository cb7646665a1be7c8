// Stands in for the game server's main city commands: the player's name and head icon, and gold and stamina bought with diamonds, by the tables under Assets/Data.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Commands
    {
        /// <summary>Takes diamonds, the bought ones last; refused when the player has too few.</summary>
        static void TakeJewel(Player p, int cost)
        {
            if (p.SysJewel + p.UserJewel < cost) throw new ServerError(MainCity.NotEnoughJewel, "Not enough diamonds");
            int fromSys = Math.Min(cost, p.SysJewel);
            p.SysJewel -= fromSys;
            p.UserJewel -= cost - fromSys;
        }

        internal static class MainCity
        {
            public const int NotEnoughJewel = 20401, BuyLimit = 20402, NameTaken = 20403;
            /// <summary>Diamonds a rename costs, as the rename dialog tells; the guided first naming is free.</summary>
            public const int RenameCost = 150;
            const int Gold = 1, Ap = 8;

            public static object SetName(World w, Request r)
            {
                var p = r.Player;
                string name = r["playername"].Trim();
                if (name == "") throw new ServerError(BadRequest, "Missing name");
                if (w.Players.Exists(o => o != p && o.Name == name)) throw new ServerError(NameTaken, "Name taken");
                if (r["guidetype"] == "") TakeJewel(p, RenameCost);
                else p.SetGuide(r["guidetype"], r.Int("guideid"));
                p.Name = name;
                return new { };
            }

            public static object SetIcon(World w, Request r)
            {
                if (r.Int("iconid") <= 0) throw new ServerError(BadRequest, "Missing icon");
                r.Player.Icon = r["iconid"];
                return new { };
            }

            static float LevelValue(JToken map, string kind, int lv) => map[kind] is JArray a && a.Count > 0 ? (float)a[Math.Min(lv, a.Count - 1)] : 0;

            /// <summary>
            /// Buys a sponsor's gold or stamina with diamonds: the VIP level's count of purchases (not reset
            /// while the world runs), each at the next price of the cost list, for the amount of the
            /// player's level and the sponsor's level.
            /// </summary>
            public static object SponsorJewel(World w, Request r)
            {
                var p = r.Player;
                var row = Heroes.Row("sponsor", r["key"]);
                int item = row == null ? 0 : (int)row["sponsor_item"];
                if (row == null || (int)row["buy_by_diamond"] != 1 || item != Gold && item != Ap) throw new ServerError(BadRequest, "No such sponsor");
                string costKey = (string)row["cost_key"];
                int done = item == Gold ? p.BuyGoldTms : p.BuyApTms;
                if (done >= ((int?)Heroes.Row("vip", p.Vip)?["count"]?[costKey] ?? 0)) throw new ServerError(BuyLimit, "No purchases left today");
                var costs = (JArray)Heroes.Row("vip_cost_info", costKey)["cost"];
                TakeJewel(p, item == Ap ? Events.ApBuyCost(p, w, (int)costs[Math.Min(done, costs.Count - 1)]) : (int)costs[Math.Min(done, costs.Count - 1)]);
                var values = (JArray)row["buy_value"];
                int lv = p.Shop.Sponsors.TryGetValue(r["key"], out var signed) ? signed.Lv : 0;
                int n = (int)((int)values[Math.Min(p.Level, values.Count) - 1] * (1 + LevelValue(row["sponsor_lv_value"], "percent", lv)) + LevelValue(row["sponsor_lv_value"], "num", lv));
                if (item == Gold) { p.Gold += n; p.BuyGoldTms++; }
                else { p.Ap += n; p.BuyApTms++; Daily.Count(p, Daily.ApBuy); }
                return new { buy_gold_tms = p.BuyGoldTms, buy_ap_tms = p.BuyApTms, buy_sp_tms = 0, buy_badge_tms = 0, buy_sula_coin_tms = 0, items = new ItemOne[0], badge = p.Badge, sula_coin = p.SulaCoin };
            }

            /// <summary>The sponsors a player holds, as extendinfo lists them.</summary>
            public static object Sponsors(Player p) => Heroes.Rows("sponsor").Where(o => (int)o["id"] > 100).Select(o =>
            {
                string key = o["id"].ToString();
                var s = p.Shop.Sponsors.TryGetValue(key, out var found) ? found : new ShopState.Signed();
                return new { key, lv = s.Lv, exp = s.Exp, cd = (int)Math.Max(0, s.End - World.Now), total_value = s.End > World.Now ? s.Total : 0 };
            }).ToList();
        }
    }
}
