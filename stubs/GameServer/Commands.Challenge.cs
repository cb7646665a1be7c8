// Stands in for the game server's gold adventure commands: a mode's floor and team, its entry cost and the gold won, by the tuitu tables under Assets/Data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A player's gold adventure: floors won and last team by mode (16 low ratio, 17 normal), the level the modes started at, and the fight under way.</summary>
    public sealed class GoldAdventureState
    {
        public sealed class Fight { public int Type, Cost, Seed; }
        public readonly Dictionary<int, int> Floors = new Dictionary<int, int>();
        public readonly Dictionary<int, string> Teams = new Dictionary<int, string>();
        public int InitLevel;
        public Fight Fighting;
    }

    public static partial class Commands
    {
        public static class Challenge
        {
            public const int NoCoin = 21801, NoGold = 21802, NoTeam = 21803, NoFight = 21804;
            /// <summary>The lucky coin (an "other" item) that a normal run costs.</summary>
            public const string LuckyCoin = "600026";
            /// <summary>The win's gold as a multiple of the cost, lowest and highest, by mode.</summary>
            static readonly Dictionary<int, (double min, double max)> Rates = new Dictionary<int, (double, double)> { [16] = (1.0, 1.5), [17] = (1.5, 3.0) };

            static int Mode(Request r) => Rates.ContainsKey(r.Int("typeid")) ? r.Int("typeid") : throw new ServerError(BadRequest, "No such mode");

            static GoldAdventureState Gold(Player p)
            {
                if (p.GoldAdventure.InitLevel == 0) p.GoldAdventure.InitLevel = p.Level;
                return p.GoldAdventure;
            }

            static int Floor(Player p, int type) => Gold(p).Floors.TryGetValue(type, out int f) ? f : 0;

            /// <summary>The entry cost: the stage's gold list at the recommended level (start level + floor), its last entry past the end.</summary>
            static int Cost(Player p, int type)
            {
                var gold = (JArray)(Heroes.Row("tuitu_stageinfo", "1_" + type + "_1") ?? throw new ServerError(BadRequest, "No such stage"))["gold"];
                int lv = Gold(p).InitLevel + Floor(p, type);
                return gold.Count == 0 ? 0 : (int)gold[Math.Min(lv, gold.Count - 1)];
            }

            public static object GoldShow(World w, Request r)
            {
                var p = r.Player; int type = Mode(r);
                return new
                {
                    stageid = 1, min_rate = Rates[type].min.ToString("0.0"), max_rate = Rates[type].max.ToString("0.0"), floor = Floor(p, type), init_level = Gold(p).InitLevel,
                    last_formation = Gold(p).Teams.TryGetValue(type, out var t) ? t : p.Formations.Find(f => f.sn == 1)?.list ?? "",
                };
            }

            /// <summary>Starts a run: a team, the gold cost and (normal mode) a lucky coin are needed and taken; the team is kept.</summary>
            public static object GoldBattle(World w, Request r)
            {
                var p = r.Player; int type = Mode(r);
                var ids = r["heroids"].Split('_', StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length == 0 || !ids.All(id => p.Heroes.Exists(h => h.heroid.ToString() == id))) throw new ServerError(NoTeam, "str_10183");
                int cost = Cost(p, type);
                var coin = p.Items.Find(i => i.item_key == LuckyCoin && i.item_type == 3);
                if (type == 17 && (coin == null || coin.item_num < 1)) throw new ServerError(NoCoin, "Not enough lucky coins");
                if (p.Gold < cost) throw new ServerError(NoGold, "Not enough gold");
                if (type == 17 && --coin.item_num == 0) p.Items.Remove(coin);
                p.Gold -= cost;
                Gold(p).Teams[type] = r["heroids"];
                int seed = p.Stage.Dice.Next(1, int.MaxValue);
                p.GoldAdventure.Fighting = new GoldAdventureState.Fight { Type = type, Cost = cost, Seed = seed };
                return new { random_number = seed };
            }

            /// <summary>Ends the run: a win gives the cost times a rate within the mode's range (picked by the seed) and climbs a floor.</summary>
            public static object GoldResult(World w, Request r)
            {
                var p = r.Player; var fight = p.GoldAdventure.Fighting ?? throw new ServerError(NoFight, "No fight under way");
                p.GoldAdventure.Fighting = null;
                if (r.Int("result") != 1) return new { gold = 0, itemlist = new object[0] };
                var (min, max) = Rates[fight.Type];
                int gold = (int)(fight.Cost * (min + (max - min) * ((uint)fight.Seed % 1001) / 1000.0));
                p.Gold += gold;
                p.GoldAdventure.Floors[fight.Type] = Floor(p, fight.Type) + 1;
                return new { gold, itemlist = new object[0] };
            }
        }
    }
}
