// Stands in for the raid boss side of the game server's raid socket: a guild's rooms, their seats and the fight that relays turns.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A raid room of one guild: the boss map and difficulty, its seats (the first the leader), and its fight once started.</summary>
    public sealed class RaidRoom
    {
        public sealed class Seat { public int Id; public string Name; public bool Bot, Ready, Loaded, Ended; public List<int> Heroes = new List<int>(); }
        public int Id, GuildId, Difficulty, Seed;
        public string MapKey, Key;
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
            Sessions.Sessions.OfType<SocketEndpoint>().Where(ep => !ep.chat && ep.player != null && room.Humans.Any(s => s.Id == ep.player.Id));

        object Cells() => world.RaidRooms.Where(r => r.GuildId == player.GuildId && r.Key == null)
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
            foreach (var ep in Peers(room)) ep.Reply("roomInfo", new { players });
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

        /// <summary>Answers one raid boss message; false when the type is not one of them.</summary>
        bool Raid(string type, JObject j)
        {
            var room = Room;
            switch (type)
            {
                case "enterRaidbossSystem": Reply(type, new { }); break;
                case "guildRewardInfo": Reply(type, new { map_key = RaidMap, is_pass = player.RaidPass, rooms = Cells() }); break;
                case "getRooms": Reply("roomsInfo", new { rooms = Cells() }); break;
                case "createRoom":
                    Leave();
                    room = new RaidRoom { Id = world.NextRaidRoom++, GuildId = player.GuildId, MapKey = (string)j["map_key"] ?? RaidMap, Difficulty = Math.Clamp((int?)j["difficulty"] ?? 1, 1, 3) };
                    room.Seats.Add(new RaidRoom.Seat { Id = player.Id, Name = player.Name });
                    world.RaidRooms.Add(room);
                    PushRoom(room);
                    break;
                case "enterRoom":
                    var to = world.RaidRooms.Find(r => r.Id == ((int?)j["id"] ?? 0) && r.GuildId == player.GuildId && r.Key == null);
                    if (to == null || to.Seats.Count >= 4) { Reply("error", new { msg = "The room is full or gone", code = 3 }); break; }
                    Leave();
                    to.Seats.Add(new RaidRoom.Seat { Id = player.Id, Name = player.Name });
                    PushRoom(to);
                    break;
                case "leaveRoom": Leave(); Reply(type, new { }); break;
                case "changeFormation" when room != null:
                    var me = room.Seats.Find(s => s.Id == player.Id && !s.Bot);
                    int count = (int?)j["count"] ?? 0;
                    me.Heroes = Enumerable.Range(1, Math.Min(count, 3)).Select(i => (int?)j["hero" + i] ?? 0).Where(k => player.Heroes.Exists(h => h.card_key == k.ToString())).ToList();
                    PushRoom(room);
                    break;
                case "getReady" when room != null:
                    room.Seats.Find(s => s.Id == player.Id && !s.Bot).Ready = (int?)j["ready"] == 1;
                    PushRoom(room);
                    break;
                case "addBot" when room != null && room.Seats[0].Id == player.Id:
                    room.Seats.RemoveAll(s => s.Bot);
                    // The bot fights with the leader's own heroes.
                    if ((int?)j["is_add"] == 1 && room.Seats.Count < 4)
                        room.Seats.Add(new RaidRoom.Seat { Id = -room.Id, Name = "Bot", Bot = true, Ready = true, Heroes = room.Seats[0].Heroes.ToList() });
                    PushRoom(room);
                    break;
                case "startFight" when room != null && room.Seats[0].Id == player.Id:
                    if (room.Seats.Count < 2 || room.Seats.Skip(1).Any(s => !s.Ready) || room.Seats.Any(s => s.Heroes.Count == 0))
                    {
                        Reply("error", new { msg = "Not everyone is ready", code = 3 });
                        break;
                    }
                    room.Key = Guid.NewGuid().ToString("N");
                    room.Seed = new Random().Next(1, 1 << 20);
                    foreach (var ep in Peers(room)) ep.Reply("create", new { room_key = room.Key, room_id = room.Id });
                    break;
                case "enterFight" when room?.Key != null && (string)j["room_key"] == room.Key:
                    Reply("enter", new { room_key = room.Key, add_time = 0 });
                    break;
                case "loadFightPlayer" when room?.Key != null:
                    room.Seats.Find(s => s.Id == player.Id && !s.Bot).Loaded = true;
                    if (room.Humans.All(s => s.Loaded))
                    {
                        var players = room.Seats.Select(s => new { id = s.Id, bot = s.Bot ? 1 : 0,
                            heros = world.FindPlayer(s.Bot ? room.Seats[0].Id : s.Id).Heroes.Where(h => s.Heroes.Contains(int.Parse(h.card_key))).ToList() }).ToList();
                        foreach (var ep in Peers(room)) ep.Reply("start", new { seed = room.Seed, interval = Interval, players });
                    }
                    break;
                case "pc" when room?.Key != null:
                    // A process turn goes out to all once every human has sent it, with their commands (an empty one only keeps time).
                    int pt = (int?)j["pt"] ?? 0;
                    if (!room.Turns.TryGetValue(pt, out var turn)) room.Turns[pt] = turn = (new HashSet<int>(), new List<object>());
                    turn.from.Add(player.Id);
                    if (((int?)j["a"] ?? 0) != 0) turn.cs.Add(new { w = 0, a = (int)j["a"], h = (int?)j["h"] ?? 0 });
                    if (room.Humans.All(s => turn.from.Contains(s.Id)))
                    {
                        room.Turns.Remove(pt);
                        foreach (var ep in Peers(room)) ep.Reply("ci", new { pt, v = Interval, cs = turn.cs });
                    }
                    break;
                case "end" when room?.Key != null:
                    // A win passes the difficulty and leaves its award to take (raidboss_getaward).
                    if ((string)j["result"] == "1")
                    {
                        player.RaidPass |= 1 << (room.Difficulty - 1);
                        player.RaidAward = room.Difficulty;
                    }
                    room.Seats.Find(s => s.Id == player.Id && !s.Bot).Ended = true;
                    Reply("end", new { check = 1, msg = "" });
                    if (room.Humans.All(s => s.Ended)) world.RaidRooms.Remove(room);
                    break;
                case "addPing": case "inPing": break;
                default: return type == "changeFormation" || type == "getReady" || type == "addBot" || type == "startFight" || type == "enterFight" || type == "loadFightPlayer" || type == "pc" || type == "end";
            }
            return true;
        }
    }
}
