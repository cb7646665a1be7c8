// Stands in for the game server's main city commands: the player's name and head icon, and gold and stamina bought with diamonds.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public static partial class Commands
    {
        public const int NotEnoughJewel = 10010, BuyLimit = 10011, NameTaken = 10012;

        /// <summary>Diamonds a rename costs, as the rename dialog tells; the first, guided naming is free.</summary>
        public const int RenameCost = 150;

        /// <summary>What sponsor_jewel sells, by sponsor key: the diamond price of each purchase of the day, and the amount one gives.</summary>
        sealed class JewelSponsor { public int[] Costs; public int Value; }

        static readonly Dictionary<string, JewelSponsor> jewelSponsors = new Dictionary<string, JewelSponsor>
        {
            ["101"] = new JewelSponsor { Costs = new[] { 10, 20, 40 }, Value = 5000 },
            ["102"] = new JewelSponsor { Costs = new[] { 50, 100, 100 }, Value = 60 },
        };

        static object SetName(World w, Request r)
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

        static object SetIcon(World w, Request r)
        {
            if (r.Int("iconid") <= 0) throw new ServerError(BadRequest, "Missing icon");
            r.Player.Icon = r["iconid"];
            return new { };
        }

        /// <summary>Buys gold (101) or stamina (102): the price of the next purchase of the day in diamonds.</summary>
        static object SponsorJewel(World w, Request r)
        {
            var p = r.Player;
            if (!jewelSponsors.TryGetValue(r["key"], out var s)) throw new ServerError(BadRequest, "No such sponsor");
            bool gold = r["key"] == "101";
            int done = gold ? p.BuyGoldTms : p.BuyApTms;
            if (done >= s.Costs.Length) throw new ServerError(BuyLimit, "No purchases left today");
            TakeJewel(p, s.Costs[done]);
            if (gold) { p.Gold += s.Value; p.BuyGoldTms++; }
            else { p.Ap += s.Value; p.BuyApTms++; }
            return new { buy_gold_tms = p.BuyGoldTms, buy_ap_tms = p.BuyApTms, buy_sp_tms = 0, buy_badge_tms = 0, buy_sula_coin_tms = 0, items = new ItemOne[0], badge = 0, sula_coin = 0 };
        }

        /// <summary>Takes diamonds, the bought ones last.</summary>
        static void TakeJewel(Player p, int cost)
        {
            if (p.SysJewel + p.UserJewel < cost) throw new ServerError(NotEnoughJewel, "Not enough diamonds");
            int fromSys = Math.Min(cost, p.SysJewel);
            p.SysJewel -= fromSys;
            p.UserJewel -= cost - fromSys;
        }

        /// <summary>The sponsors a player holds, as extendinfo lists them.</summary>
        static object Sponsors()
        {
            var list = new List<object>();
            foreach (var key in jewelSponsors.Keys) list.Add(new { key, lv = 0, exp = 0, cd = 0, total_value = 0 });
            return list;
        }
    }
}
