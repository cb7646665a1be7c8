// Stands in for the game server's raid socket: a guild's raid boss and raid PVP rooms, their seats, the PVP map of enemy teams, and the fight that relays turns.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A raid room of one guild: the boss map and difficulty, its seats (the first the leader), and its fight once started.
    /// A PVP room instead holds the enemy guilds' teams on its map (guild id → guild) and the team each seat has chosen.</summary>
    public sealed class RaidRoom
    {
        public sealed class Seat { public int Id; public string Name; public bool Bot, Ready, Loaded, Ended; public List<int> Heroes = new List<int>(); }
        public int Id, GuildId, Difficulty, Seed;
        public string MapKey, Key;
        public bool Pvp;
        public List<Guild> Teams;
        public readonly Dictionary<int, int> Choose = new Dictionary<int, int>();
        public readonly List<Seat> Seats = new List<Seat>();
        /// <summary>Turns the humans have sent, by process turn: who sent and their commands, until all have.</summary>
        public readonly Dictionary<int, (HashSet<int> from, List<object> cs)> Turns = new Dictionary<int, (HashSet<int>, List<object>)>();
        public IEnumerable<Seat> Humans => Seats.Where(s => !s.Bot);
    }

    sealed partial class SocketEndpoint
    {
        /// <summary>The raid boss map every guild fights, and the fight's network step in turns.</summary>
        const string RaidMap = "1_5";
        const int Interval = 5;

        RaidRoom Room => world.RaidRooms.Find(r => r.Seats.Exists(s => !s.Bot && s.Id == player.Id));

        IEnumerable<SocketEndpoint> Peers(RaidRoom room) =>
            Sessions.Where(ep => !ep.chat && ep.player != null && room.Humans.Any(s => s.Id == ep.player.Id));

        object Cells(bool pvp) => world.RaidRooms.Where(r => r.GuildId == player.GuildId && r.Key == null && r.Pvp == pvp)
            .Select(r => new { id = r.Id, leader_name = r.Seats[0].Name, count = r.Seats.Count.ToString(), difficulty = r.Difficulty }).ToList();

        object HeroInfo(Player owner, int cardKey)
        {
            var h = owner?.Heroes.Find(o => o.card_key == cardKey.ToString());
            return new { id = h?.heroid ?? 0, card_key = cardKey, lv = h?.lv ?? 1, star = h?.star ?? 1, skin_id = h?.skin_id ?? 0 };
        }

        void PushRoom(RaidRoom room)
        {
            var players = room.Seats.Select((s, i) => new { id = s.Id, name = s.Name, is_leader = i == 0 ? 1 : 0, is_bot = s.Bot ? 1 : 0, is_ready = s.Ready ? 1 : 0,
                heros = s.Heroes.Select(k => HeroInfo(world.FindPlayer(s.Bot ? room.Seats[0].Id : s.Id), k)).ToList() }).ToList();
            foreach (var ep in Peers(room)) ep.Reply(room.Pvp ? "pvp_roomInfo" : "roomInfo", new { players });
        }

        /// <summary>Leaves the player's room: the next human leads, an empty room closes.</summary>
        void Leave()
        {
            var room = Room;
            if (room == null) return;
            room.Seats.RemoveAll(s => s.Id == player.Id && !s.Bot);
            if (!room.Humans.Any()) world.RaidRooms.Remove(room);
            else
            {
                var lead = room.Seats.First(s => !s.Bot);
                room.Seats.Remove(lead);
                room.Seats.Insert(0, lead);
                PushRoom(room);
            }
        }

        /// <summary>The team of an enemy guild on the PVP map: each member's first main hero followed by two empty bond slots, as base64 of gzip JSON.</summary>
        object Team(Guild g)
        {
            var members = g.Members.Select(world.FindPlayer).Where(p => p != null && p.FormationHeroes(1).Count > 0).Take(4).ToList();
            var cards = members.SelectMany(p => new[] { p.FormationHeroes(1)[0], new Hero { card_key = "0" }, new Hero { card_key = "0" } }).ToList();
            var ms = new MemoryStream();
            using (var gz = new GZipStream(ms, CompressionLevel.Optimal, true))
                gz.Write(Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(cards, ascii)));
            return new { id = g.Id, players = string.Join(",", members.Select(p => p.Name)), num = members.Count, guildid = g.Id, guildname = g.Name,
                card_data = Convert.ToBase64String(ms.ToArray()), fight_tm = "0" };
        }

        /// <summary>The guild_boss_pvp row of an enemy guild's team, as the map shows it: one per 500 of its main heroes' power, past the table the row of its count less one.</summary>
        static int RewardRow(Guild g, World w)
        {
            int ce = g.Members.Select(w.FindPlayer).Where(p => p != null && p.FormationHeroes(1).Count > 0).Take(4).Sum(p => p.FormationHeroes(1)[0].ce);
            int rows = Commands.Heroes.Rows("guild_boss_pvp").Count();
            return ce / 500 + 1 <= rows ? ce / 500 + 1 : rows - 1;
        }

        /// <summary>Answers one raid boss or raid PVP ("pvp_" named) message; false when the type is not one of them.</summary>
        bool Raid(string type, JObject j)
        {
            var room = Room;
            bool pvp = type.StartsWith("pvp_");
            string t = pvp ? type.Substring(4) : type, pre = pvp ? "pvp_" : "";
            bool mine = room != null && room.Pvp == pvp, leads = mine && room.Seats[0].Id == player.Id;
            switch (t)
            {
                case "enterRaidbossSystem": Reply(type, new { }); break;
                case "enterRaidbossPvpSystem":
                    var guild = world.Guilds.Find(g => g.Id == player.GuildId);
                    int score = guild?.RaidPvpPoint ?? 0;
                    Reply(type, new { raidboss_pvp_award_week = 1, score, count = player.RaidPvpLeft, rank = score == 0 ? 0 : 1 + world.Guilds.Count(g => g.RaidPvpPoint > score) });
                    break;
                case "guildRewardInfo": Reply(type, new { map_key = RaidMap, is_pass = player.RaidPass, rooms = Cells(false) }); break;
                case "getRooms": Reply(pre + "roomsInfo", new { rooms = Cells(pvp) }); break;
                case "createRoom":
                    Leave();
                    room = new RaidRoom { Id = world.NextRaidRoom++, GuildId = player.GuildId, Pvp = pvp, MapKey = (string)j["map_key"] ?? RaidMap, Difficulty = Math.Clamp((int?)j["difficulty"] ?? 1, 1, 3) };
                    room.Seats.Add(new RaidRoom.Seat { Id = player.Id, Name = player.Name });
                    world.RaidRooms.Add(room);
                    PushRoom(room);
                    break;
                case "enterRoom":
                    var to = world.RaidRooms.Find(r => r.Id == ((int?)j["id"] ?? 0) && r.GuildId == player.GuildId && r.Key == null && r.Pvp == pvp);
                    if (to == null || to.Seats.Count >= 4) { Reply("error", new { msg = "The room is full or gone", code = 3 }); break; }
                    Leave();
                    to.Seats.Add(new RaidRoom.Seat { Id = player.Id, Name = player.Name });
                    PushRoom(to);
                    break;
                case "leaveRoom": Leave(); Reply(type, new { }); break;
                case "changeFormation" when mine:
                    var me = room.Seats.Find(s => s.Id == player.Id && !s.Bot);
                    int count = (int?)j["count"] ?? 0;
                    me.Heroes = Enumerable.Range(1, Math.Min(count, 3)).Select(i => (int?)j["hero" + i] ?? 0).Where(k => player.Heroes.Exists(h => h.card_key == k.ToString())).ToList();
                    PushRoom(room);
                    break;
                case "getReady" when mine:
                    room.Seats.Find(s => s.Id == player.Id && !s.Bot).Ready = (int?)j["ready"] == 1;
                    PushRoom(room);
                    break;
                case "addBot" when leads && !pvp:
                    room.Seats.RemoveAll(s => s.Bot);
                    // The bot fights with the leader's own heroes.
                    if ((int?)j["is_add"] == 1 && room.Seats.Count < 4)
                        room.Seats.Add(new RaidRoom.Seat { Id = -room.Id, Name = "Bot", Bot = true, Ready = true, Heroes = room.Seats[0].Heroes.ToList() });
                    PushRoom(room);
                    break;
                case "enterMap" when leads && room.Key == null:
                    // The leader takes a ready room onto the map of the other guilds' teams.
                    if (room.Seats.Skip(1).Any(s => !s.Ready) || room.Seats.Any(s => s.Heroes.Count == 0)) { Reply("error", new { msg = "Not everyone is ready", code = 3 }); break; }
                    room.Teams = world.Guilds.Where(g => g.Id != room.GuildId && g.Members.Count > 0).ToList();
                    room.Choose.Clear();
                    foreach (var ep in Peers(room)) ep.Reply(type, new { teams = room.Teams.Select(Team).ToList() });
                    break;
                case "mapOp" when mine && room.Teams != null && room.Teams.Exists(g => g.Id == ((int?)j["teamid"] ?? 0)):
                    room.Choose[player.Id] = (int)j["teamid"];
                    string choose = string.Join(";", room.Choose.Select(o => o.Key + "," + o.Value));
                    foreach (var ep in Peers(room)) ep.Reply(type, new { choose });
                    break;
                case "exitMap" when leads && room.Key == null:
                    room.Teams = null;
                    room.Choose.Clear();
                    foreach (var ep in Peers(room)) ep.Reply("pvp_mapExit", new { });
                    break;
                case "startFight" when leads:
                    bool set = pvp ? room.Choose.ContainsKey(player.Id) : room.Seats.Count >= 2;
                    if (!set || room.Seats.Skip(1).Any(s => !s.Ready) || room.Seats.Any(s => s.Heroes.Count == 0))
                    {
                        Reply("error", new { msg = "Not everyone is ready", code = 3 });
                        break;
                    }
                    // A PVP fight takes one of each player's fights.
                    var players = room.Humans.Select(s => world.FindPlayer(s.Id)).ToList();
                    if (pvp && players.Any(p => p.RaidPvpLeft <= 0)) { Reply("error", new { msg = "No raid PVP fights left today", code = 3 }); break; }
                    if (pvp) players.ForEach(p => p.RaidPvpLeft--);
                    room.Key = Guid.NewGuid().ToString("N");
                    room.Seed = new Random().Next(1, 1 << 20);
                    foreach (var ep in Peers(room)) ep.Reply(pre + "create", new { room_key = room.Key, room_id = room.Id });
                    break;
                case "enterFight" when mine && room.Key != null && (string)j["room_key"] == room.Key:
                    Reply(pre + "enter", new { room_key = room.Key, add_time = 0 });
                    break;
                case "loadFightPlayer" when mine && room.Key != null:
                    room.Seats.Find(s => s.Id == player.Id && !s.Bot).Loaded = true;
                    if (room.Humans.All(s => s.Loaded))
                    {
                        var fighters = room.Seats.Select(s => new { id = s.Id, bot = s.Bot ? 1 : 0,
                            heros = world.FindPlayer(s.Bot ? room.Seats[0].Id : s.Id).Heroes.Where(h => s.Heroes.Contains(int.Parse(h.card_key))).ToList() }).ToList();
                        foreach (var ep in Peers(room)) ep.Reply(pre + "start", new { seed = room.Seed, interval = Interval, players = fighters });
                    }
                    break;
                case "pc" when mine && room.Key != null:
                    // A process turn goes out to all once every human has sent it, with their commands (an empty one only keeps time).
                    int pt = (int?)j["pt"] ?? 0;
                    if (!room.Turns.TryGetValue(pt, out var turn)) room.Turns[pt] = turn = (new HashSet<int>(), new List<object>());
                    turn.from.Add(player.Id);
                    if (((int?)j["a"] ?? 0) != 0) turn.cs.Add(new { w = 0, a = (int)j["a"], h = (int?)j["h"] ?? 0 });
                    if (room.Humans.All(s => turn.from.Contains(s.Id)))
                    {
                        room.Turns.Remove(pt);
                        foreach (var ep in Peers(room)) ep.Reply(pre + "ci", new { pt, v = Interval, cs = turn.cs });
                    }
                    break;
                case "end" when mine && room.Key != null:
                    // A raid boss win passes the difficulty and leaves its award to take (raidboss_getaward); a PVP win scores for the
                    // guild and leaves the beaten team's award (raidbosspvp_getaward).
                    if ((string)j["result"] == "1" && !pvp)
                    {
                        player.RaidPass |= 1 << (room.Difficulty - 1);
                        player.RaidAward = room.Difficulty;
                    }
                    else if ((string)j["result"] == "1" && room.Choose.TryGetValue(room.Seats[0].Id, out int beaten))
                    {
                        player.RaidPvpAward = RewardRow(room.Teams.Find(g => g.Id == beaten), world);
                        var mg = world.Guilds.Find(o => o.Id == player.GuildId);
                        if (mg != null) mg.RaidPvpPoint += (int)Commands.Heroes.Row("guild_boss_pvp", player.RaidPvpAward)["score_all"];
                    }
                    if ((string)j["result"] == "1") Commands.Daily.Count(player, Commands.Daily.BossWin);
                    room.Seats.Find(s => s.Id == player.Id && !s.Bot).Ended = true;
                    Reply(type, new { check = 1, msg = "" });
                    if (room.Humans.All(s => s.Ended)) world.RaidRooms.Remove(room);
                    break;
                case "pc": case "end":
                    // The fight's room is gone (left or ended): the turn or result is refused.
                    Reply("error", new { msg = "The fight is over", code = 3 });
                    break;
                case "addPing": case "inPing": break;
                default: return new[] { "changeFormation", "getReady", "addBot", "enterMap", "mapOp", "exitMap", "startFight", "enterFight", "loadFightPlayer" }.Contains(t);
            }
            return true;
        }
    }
}
