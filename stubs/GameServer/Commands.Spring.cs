// Stands in for the game server's spring outing and custom stage commands: each mode's stages won, the fight under way and its reward,
// the spring maps by the tuitu tables (types 12 and 13) under Assets/Data, the custom stages by the world's list.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A player's spring outing and custom stages: how many of each were won in order, and the fight under way (type 12, 13, or 0 for a custom stage).</summary>
    public sealed class SpringState
    {
        public sealed class Fight { public int Type, Stage, Seed; }
        public int Cleared, CustomCleared;
        public Fight Fighting;
    }

    /// <summary>A custom stage as the server keeps it: its texts, level, hero limit, cost ("item_key:item_type:item_num"), reward, enemies and background.</summary>
    public sealed class CustomPveStage
    {
        public string Title = "", Info = "", Consume = "";
        public int Level, Limit, Background, Gold, Jewel;
        public List<CustompveMonster> Monsters = new List<CustompveMonster>();
    }
    public sealed class CustompveMonster { public int id, level = 1, star = 1, skill_level = 1; public string percent = ""; }

    public static partial class Commands
    {
        public static class Spring
        {
            public const int Once = 12, Repeat = 13, Custom = 0, NoTeam = 22101, NoStage = 22102, NoCoin = 22103, NoFight = 22104;
            /// <summary>The spring coin (an "other" item) that a repeat round costs.</summary>
            public const string Coin = Events.SpringCoin;

            /// <summary>The custom stages on offer: the first costs a spring coin; the second two, and takes female heroes only (limit 2).</summary>
            public static void Seed(World w)
            {
                w.CustomStages.Add(new CustomPveStage { Title = "林间试炼", Info = "击败林中守卫", Level = 8, Consume = Coin + ":3:1", Background = 1, Gold = 800,
                    Monsters = { new CustompveMonster { id = 30501, percent = "hp:0.4;atk:0.4" }, new CustompveMonster { id = 50602, percent = "hp:0.4;atk:0.4" } } });
                w.CustomStages.Add(new CustomPveStage { Title = "花海决斗", Info = "只限女性英雄", Level = 12, Limit = 2, Consume = Coin + ":3:2", Background = 0, Gold = 1200, Jewel = 10,
                    Monsters = { new CustompveMonster { id = 50401, level = 5, percent = "hp:1;atk:1" } } });
            }

            static void Team(Player p, Request r)
            {
                var ids = r["heroids"].Split('_', StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length == 0 || !ids.All(id => p.Heroes.Exists(h => h.heroid.ToString() == id))) throw new ServerError(NoTeam, "str_10183");
            }

            static JObject Row(int type, int stage) => Heroes.Row("tuitu_stageinfo", "1_" + type + "_" + stage) ?? throw new ServerError(NoStage, "No such stage");

            /// <summary>Takes a cost "item_key:item_type:item_num" from the bag, refused when short.</summary>
            static void Pay(Player p, string cost)
            {
                var c = cost.Split(':');
                var item = p.Items.Find(i => i.item_key == c[0] && i.item_type == int.Parse(c[1]));
                int n = int.Parse(c[2]);
                if (item == null || item.item_num < n) throw new ServerError(NoCoin, "Not enough spring coins");
                if ((item.item_num -= n) == 0) p.Items.Remove(item);
            }

            static SpringState.Fight EndFight(Player p, Func<int, bool> type)
            {
                var fight = p.Spring.Fighting;
                if (fight == null || !type(fight.Type)) throw new ServerError(NoFight, "No fight under way");
                p.Spring.Fighting = null;
                return fight;
            }

            public static object Show(World w, Request r) => new { stageid = r.Player.Spring.Cleared };

            /// <summary>
            /// Starts a spring fight: once (type 12) on the next stage not won, free; again (type 13) for one spring coin,
            /// on a stage of the repeat map picked by the seed.
            /// </summary>
            public static object Battle(World w, Request r)
            {
                var p = r.Player; int type = r.Int("typeid");
                Team(p, r);
                if (type != Once && type != Repeat) throw new ServerError(NoStage, "No such stage");
                int count = Heroes.Rows("tuitu_stageinfo").Count(s => (int)s["map_id"] == 1 && (int)s["type_id"] == Repeat);
                if (type == Once) Row(Once, p.Spring.Cleared + 1);
                else if (count == 0) throw new ServerError(NoStage, "No such stage");
                else Pay(p, Coin + ":3:1");
                int seed = p.Stage.Dice.Next(1, int.MaxValue), stage = type == Once ? p.Spring.Cleared + 1 : 1 + seed % count;
                p.Spring.Fighting = new SpringState.Fight { Type = type, Stage = stage, Seed = seed };
                return new { stageid = stage, random_number = seed };
            }

            /// <summary>Ends a spring fight: a win gives the stage's exp and gold (picked by the seed), its item list the repeat round's coin taken (as the client adds it); a first-time stage counts as won.</summary>
            public static object Result(World w, Request r)
            {
                var p = r.Player; var fight = EndFight(p, t => t != Custom);
                if (r.Int("result") != 1) return new { star = 0, gold = 0, exp = 0, itemlist = new object[0], herolist = new object[0], eqplist = new object[0] };
                var row = Row(fight.Type, fight.Stage);
                var g = (JArray)row["gold"];
                int lo = g.Count > 0 ? (int)g[0] : 0, hi = g.Count > 1 ? (int)g[1] : lo;
                int gold = lo + (int)((uint)fight.Seed % (uint)(hi - lo + 1)), exp = (int)row["player_exp"];
                p.Gold += gold;
                p.GainExp(exp);
                if (fight.Type == Once && fight.Stage == p.Spring.Cleared + 1) p.Spring.Cleared++;
                var coin = new ItemOne { item_key = Coin, item_type = 3, item_num = -1 };
                return new { star = r.Int("star"), gold, exp, itemlist = fight.Type == Repeat ? new[] { coin } : new ItemOne[0], herolist = new object[0], eqplist = new object[0] };
            }

            public static object CustomOpen(World w, Request r) => new { count = r.Player.Spring.CustomCleared };

            /// <summary>A custom stage (numbered from 1) that is won or next to fight.</summary>
            static CustomPveStage CustomStage(World w, Request r)
            {
                int n = r.Int("stage");
                if (n < 1 || n > w.CustomStages.Count || n > r.Player.Spring.CustomCleared + 1) throw new ServerError(NoStage, "No such stage");
                return w.CustomStages[n - 1];
            }

            public static object CustomShow(World w, Request r)
            {
                var s = CustomStage(w, r);
                return new
                {
                    title = s.Title, info = s.Info, level = s.Level, limit = s.Limit, consume = s.Consume,
                    reward = new
                    {
                        money = new { coin = "0", badge = "0", skillpoint = "0", jewel = s.Jewel.ToString(), ap = "0", gold = s.Gold.ToString(), sula_coin = "0", towerleague_coin = "0" },
                        eqplist = new object[0], herolist = new object[0], itemlist = new object[0],
                    },
                };
            }

            /// <summary>Starts a custom fight: a team and the stage's cost are needed, and the cost is taken.</summary>
            public static object CustomBattle(World w, Request r)
            {
                var p = r.Player; var s = CustomStage(w, r);
                Team(p, r);
                Pay(p, s.Consume);
                int seed = p.Stage.Dice.Next(1, int.MaxValue);
                p.Spring.Fighting = new SpringState.Fight { Type = Custom, Stage = r.Int("stage"), Seed = seed };
                return new { background = s.Background, monsters = s.Monsters, random_number = seed };
            }

            /// <summary>Ends a custom fight: a win gives the stage's gold and diamonds, and the next stage opens.</summary>
            public static object CustomResult(World w, Request r)
            {
                var p = r.Player; var fight = EndFight(p, t => t == Custom);
                var s = w.CustomStages[fight.Stage - 1];
                bool win = r.Int("result") == 1;
                int gold = win ? s.Gold : 0, jewel = win ? s.Jewel : 0;
                p.Gold += gold; p.SysJewel += jewel;
                if (win && fight.Stage == p.Spring.CustomCleared + 1) p.Spring.CustomCleared++;
                return new
                {
                    money = new { coin = 0, badge = 0, skillpoint = 0, jewel, ap = 0, gold, sula_coin = 0, towerleague_coin = 0 },
                    itemlist = new object[0], herolist = new object[0], eqplist = new object[0],
                };
            }
        }
    }
}
