// Stands in for the game server's mail and friend commands: the mailbox and its goods, the friend list, applications, visits and the captain hero friends see.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static partial class Commands
    {
        public static class MailFriends
        {
            public const int NoMail = 20301, NotFriend = 20302, Already = 20303, NoApply = 20304, TooSoon = 20305, NoHero = 20306;
            /// <summary>Days a mail is kept; hours between two visits of one friend; stamina a visit gives; friendship points a gain gives.</summary>
            public const int MailDays = 30, VisitHours = 22, VisitAp = 5, GainValue = 10, Suggestions = 10;

            // ---- mail ----
            static MailOne Mail(Request r) => r.Player.Mails.Find(m => m.mailid == r.Int("mailid")) ?? throw new ServerError(NoMail, "No such mail");

            /// <summary>The mailbox, newest first, each with the seconds it has left; expired mail is dropped.</summary>
            public static object MailOpen(World w, Request r)
            {
                long now = World.Now;
                r.Player.Mails.RemoveAll(m => m.sendtime + MailDays * 86400L <= now);
                r.Player.Mails.ForEach(m => m.delcd = (int)(m.sendtime + MailDays * 86400L - now));
                return new { mails = r.Player.Mails.OrderByDescending(m => m.sendtime).ThenByDescending(m => m.mailid).ToList() };
            }

            public static object Show(World w, Request r) { var m = Mail(r); m.read = 1; return new { m.mailid, m.read }; }

            public static object DelOne(World w, Request r) { var m = Mail(r); r.Player.Mails.Remove(m); return new { m.mailid }; }

            public static object TakeOne(World w, Request r)
            {
                var m = Mail(r);
                if (!HasGoods(m)) throw new ServerError(NoMail, "Nothing to take");
                var (money, goods) = Take(w, r.Player, new List<MailOne> { m });
                return new { money, goods };
            }

            public static object TakeAll(World w, Request r)
            {
                var mails = r.Player.Mails.Where(HasGoods).ToList();
                var (money, goods) = Take(w, r.Player, mails);
                return new { mailids = mails.Select(m => m.mailid).ToList(), money, goods };
            }

            static bool HasGoods(MailOne m) => m.taken == 0 && (m.goods.herolist.Count + m.goods.itemlist.Count + m.goods.eqplist.Count > 0
                || m.money.gold + m.money.jewel + m.money.ap + m.money.coin + m.money.badge + m.money.sula_coin + m.money.towerleague_coin > 0);

            /// <summary>Gives the mails' money and goods and removes the mails; answers the totals (a hero card held already comes as a copy, heroid 0).</summary>
            static (MailMoney, object) Take(World w, Player p, List<MailOne> mails)
            {
                var sum = new MailMoney();
                var heros = new List<SimpleCard>(); var items = new List<ItemOne>(); var eqps = new List<SimpleEquip>();
                foreach (var m in mails)
                {
                    var g = m.money;
                    sum.gold += g.gold; sum.jewel += g.jewel; sum.ap += g.ap; sum.coin += g.coin; sum.badge += g.badge;
                    sum.sula_coin += g.sula_coin; sum.towerleague_coin += g.towerleague_coin;
                    p.Gold += g.gold; p.SysJewel += g.jewel; p.Ap += g.ap; p.Coin += g.coin; p.Badge += g.badge;
                    p.SulaCoin += g.sula_coin; p.TowerCoin += g.towerleague_coin;
                    foreach (var i in m.goods.itemlist)
                    {
                        Heroes.Give(p, i.item_key, i.item_type, i.item_num);
                        items.Add(new ItemOne { item_key = i.item_key, item_type = i.item_type, item_num = i.item_num });
                    }
                    foreach (var e in m.goods.eqplist)
                    {
                        var mine = p.Equips.Find(o => o.eqp_key == e.eqp_key && o.eqp_lv == e.eqp_lv);
                        if (mine == null) p.Equips.Add(mine = new SimpleEquip { eqp_key = e.eqp_key, eqp_lv = e.eqp_lv });
                        mine.eqp_num += e.eqp_num;
                        eqps.Add(new SimpleEquip { eqp_key = e.eqp_key, eqp_lv = e.eqp_lv, eqp_num = e.eqp_num });
                    }
                    foreach (var c in m.goods.herolist)
                        for (int n = 0; n < c.card_num; n++)
                        {
                            if (!p.Heroes.Exists(h => h.card_key == c.card_key)) { heros.Add(new SimpleCard { heroid = w.AddHero(p, c.card_key).heroid, card_key = c.card_key, card_num = 1 }); continue; }
                            var copy = p.Cards.Find(o => o.card_key == c.card_key);
                            if (copy == null) p.Cards.Add(copy = new SimpleCard { card_key = c.card_key });
                            copy.card_num++;
                            heros.Add(new SimpleCard { card_key = c.card_key, card_num = 1 });
                        }
                    p.Mails.Remove(m);
                }
                return (sum, new { herolist = heros, itemlist = items, eqplist = eqps });
            }

            // ---- friends ----
            public static Hero Captain(Player p) => p.Heroes.Find(h => h.heroid == p.CaptainHeroId) ?? p.FormationHeroes(1).FirstOrDefault() ?? p.Heroes.FirstOrDefault();

            static int LastOp(Player p) => (int)System.Math.Max(p.LastOpTm, p.CreateTm);

            static object Someone(Player f) => new { playerid = f.Id, playername = f.Name, iconid = f.Icon, lv = f.Level, captain_heroinfo = Captain(f), lastoptm = LastOp(f) };

            /// <summary>A friend as me sees them: my last visit and what it left to gain (0 nothing, 1 to gain, 2 gained).</summary>
            public static object Friend(Player me, Player f)
            {
                me.Visits.TryGetValue(f.Id, out var v);
                return new
                {
                    playerid = f.Id, playername = f.Name, iconid = f.Icon, lv = f.Level, captain_heroinfo = Captain(f), lastoptm = LastOp(f),
                    visit_tm = v?[0] ?? 0, gain_status = v?[1] ?? 0,
                };
            }

            static Player Other(World w, Request r)
            {
                var f = w.FindPlayer(r.Int("playerid"));
                if (f == null || f == r.Player) throw new ServerError(BadRequest, "No such player");
                return f;
            }

            static Player MyFriend(World w, Request r)
            {
                var f = Other(w, r);
                if (!r.Player.Friends.Contains(f.Id)) throw new ServerError(NotFriend, "Not a friend");
                return f;
            }

            public static object FriendOpen(World w, Request r)
            {
                var p = r.Player;
                return new
                {
                    applys = p.Applies.Select(a => (f: w.FindPlayer(a.Key), tm: a.Value)).Where(a => a.f != null)
                        .Select(a => new { playerid = a.f.Id, playername = a.f.Name, iconid = a.f.Icon, lv = a.f.Level, captain_heroinfo = Captain(a.f), lastoptm = LastOp(a.f), apply_tm = a.tm }).ToList(),
                    friends = p.Friends.Select(w.FindPlayer).Where(f => f != null).Select(f => Friend(p, f)).ToList(),
                    friend_value = p.FriendValue, captain_heroinfo = Captain(p),
                };
            }

            /// <summary>Players of my server who are neither me nor my friends.</summary>
            public static object Refresh(World w, Request r) => new
            {
                players = w.Players.Where(o => o != r.Player && o.GsId == r.Player.GsId && !r.Player.Friends.Contains(o.Id)).Take(Suggestions).Select(Someone).ToList()
            };

            public static object Search(World w, Request r)
            {
                string name = r["playername"].Trim();
                return new { players = w.Players.Where(o => o != r.Player && o.GsId == r.Player.GsId && o.Name.Contains(name, System.StringComparison.OrdinalIgnoreCase)).Select(Someone).ToList() };
            }

            public static object Apply(World w, Request r)
            {
                var f = Other(w, r);
                if (r.Player.Friends.Contains(f.Id) || f.Applies.ContainsKey(r.Player.Id)) throw new ServerError(Already, "str_10653");
                f.Applies[r.Player.Id] = (int)World.Now;
                f.NotifyFlags.Add("friend");
                return new { };
            }

            public static object Accept(World w, Request r)
            {
                var p = r.Player; var f = Other(w, r);
                if (!p.Applies.Remove(f.Id)) throw new ServerError(NoApply, "No such application");
                f.Applies.Remove(p.Id);
                if (!p.Friends.Contains(f.Id)) { p.Friends.Add(f.Id); f.Friends.Add(p.Id); }
                return Friend(p, f);
            }

            public static object Deny(World w, Request r)
            {
                if (!r.Player.Applies.Remove(Other(w, r).Id)) throw new ServerError(NoApply, "No such application");
                return new { };
            }

            public static object Delete(World w, Request r)
            {
                var p = r.Player; var f = MyFriend(w, r);
                p.Friends.Remove(f.Id); f.Friends.Remove(p.Id); p.Visits.Remove(f.Id); f.Visits.Remove(p.Id);
                return new { };
            }

            /// <summary>A visit gives stamina and leaves friendship points to gain; once every VisitHours a friend.</summary>
            public static object Visit(World w, Request r)
            {
                var p = r.Player; var f = MyFriend(w, r);
                if (p.Visits.TryGetValue(f.Id, out var v) && World.Now - v[0] < VisitHours * 3600) throw new ServerError(TooSoon, "Visited already");
                p.Visits[f.Id] = new[] { (int)World.Now, 1 };
                p.Ap += VisitAp;
                return Friend(p, f);
            }

            public static object Gain(World w, Request r)
            {
                var p = r.Player; var f = MyFriend(w, r);
                if (!p.Visits.TryGetValue(f.Id, out var v) || v[1] != 1) throw new ServerError(TooSoon, "Nothing to gain");
                v[1] = 2;
                p.FriendValue += GainValue;
                var j = Newtonsoft.Json.Linq.JObject.FromObject(Friend(p, f));
                j["friend_value"] = p.FriendValue;
                return j;
            }

            public static object SendMail(World w, Request r)
            {
                var f = MyFriend(w, r);
                w.SendMail(f, r.Player, r.Player.Name, r["content"]);
                return new { sent = 1 };
            }

            public static object SetCaptain(World w, Request r)
            {
                var h = r.Player.Heroes.Find(o => o.heroid == r.Int("heroid")) ?? throw new ServerError(NoHero, "No such hero");
                r.Player.CaptainHeroId = h.heroid;
                return new { captain_heroinfo = h };
            }
        }
    }
}
