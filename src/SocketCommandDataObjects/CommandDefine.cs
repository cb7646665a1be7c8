/*
 * Maps client and server socket command enums to the command strings used on the wire, through two
 * static dictionaries and a command() extension method for each. The rest of the file declares
 * plain payload classes for rooms, players, heroes, fights and reloads. These classes hold only
 * public fields with no behavior.
 */
using System;
using System.Collections.Generic;

namespace SocketCommandDataObjects
{
    public static class ClientCommandExtension
    {
        /// <summary>
        /// Client command strings. Most match the enum name in lower camel case, but some differ,
        /// such as PlayerCommand giving "pc" and the chat commands using an underscore.
        /// </summary>
        private static Dictionary<ClientCommand, string> commands = new Dictionary<ClientCommand, string>
        {
            { ClientCommand.Auth, "auth" }, { ClientCommand.Ping, "ping" }, 
            { ClientCommand.GuildRewardInfo, "guildRewardInfo" }, 
            { ClientCommand.CreateRoom, "createRoom" }, { ClientCommand.EnterRoom, "enterRoom" }, 
            { ClientCommand.LeaveRoom, "leaveRoom" }, { ClientCommand.ChangeFormation, "changeFormation" }, 
            { ClientCommand.GetReady, "getReady" }, { ClientCommand.AddBot, "addBot" },  { ClientCommand.AddPing, "addPing" }, { ClientCommand.InPing, "inPing" }, 
            { ClientCommand.StartFight, "startFight" }, { ClientCommand.EnterFight, "enterFight" },
            { ClientCommand.LoadFightPlayer, "loadFightPlayer" }, { ClientCommand.PlayerCommand, "pc" },
            { ClientCommand.End, "end" }, 
            { ClientCommand.GetRooms, "getRooms" },
            { ClientCommand.EnterRaidbossSystem, "enterRaidbossSystem" }, 
			{ ClientCommand.EnterChatSystem, "enterChatSystem" }, 
			{ ClientCommand.GuildChat, "guild_chat" }, 
			{ ClientCommand.WorldChat, "world_chat" }, 
            { ClientCommand.GuildOp, "guildOp" }, 
            { ClientCommand.EnterRaidbossPvpSystem, "enterRaidbossPvpSystem" },
            { ClientCommand.Pvp_getRooms, "pvp_getRooms" },
            { ClientCommand.Pvp_createRoom, "pvp_createRoom" }, 
            { ClientCommand.Pvp_enterRoom, "pvp_enterRoom" }, 
            { ClientCommand.Pvp_leaveRoom, "pvp_leaveRoom" },
            { ClientCommand.Pvp_changeFormation, "pvp_changeFormation" }, 
            { ClientCommand.Pvp_getReady, "pvp_getReady" }, 
            { ClientCommand.Pvp_enterMap, "pvp_enterMap" }, 
            { ClientCommand.Pvp_exitMap, "pvp_exitMap" }, 
            { ClientCommand.Pvp_mapOp, "pvp_mapOp" }, 
            { ClientCommand.Pvp_startFight, "pvp_startFight" }, 
            { ClientCommand.Pvp_enterFight, "pvp_enterFight" },
            { ClientCommand.Pvp_loadFightPlayer, "pvp_loadFightPlayer" },  
            { ClientCommand.Pvp_inPing, "pvp_inPing" }, 
            { ClientCommand.Pvp_pc, "pvp_pc" },
            { ClientCommand.Pvp_end, "pvp_end" }, 
        };

        /// <summary>
        /// Returns null for any ClientCommand that has no entry here, so callers get no string
        /// rather than an exception.
        /// </summary>
        public static string command(this ClientCommand cmd)
        {
            if (commands.ContainsKey(cmd))
            {
                return commands[cmd];
            }
            return null;
        }
    }

    public static class ServerCommandExtension
    {
        /// <summary>
        /// Server command strings are kept in a separate table. Strings such as "auth", "ping" and
        /// "end" also appear on the client side without conflict. Some server names differ from
        /// their enum, such as CreateFight giving "create", CommandsInfo giving "ci" and GetRooms
        /// giving "roomsInfo".
        /// </summary>
        private static Dictionary<SocketServerCommand, string> commands = new Dictionary<SocketServerCommand, string>
        {
            { SocketServerCommand.AuthInfo, "auth" }, { SocketServerCommand.Ping, "ping" },
            { SocketServerCommand.GuildRewardInfo, "guildRewardInfo" }, 
            { SocketServerCommand.AllRoomsInfo, "allRoomInfo" }, { SocketServerCommand.RoomInfo, "roomInfo" }, { SocketServerCommand.LeaveRoom, "leaveRoom" }, { SocketServerCommand.AddPing, "addPing" }, { SocketServerCommand.InPing, "inPing" },
            { SocketServerCommand.CreateFight, "create" }, { SocketServerCommand.EnterFight, "enter" }, { SocketServerCommand.StartFight, "start" }, 
            { SocketServerCommand.CommandsInfo, "ci" },
            { SocketServerCommand.ErrorInfo, "error" },
            { SocketServerCommand.End, "end" },
            { SocketServerCommand.GetRooms, "roomsInfo" },
            { SocketServerCommand.Reload, "reload" },
            { SocketServerCommand.EnterRaidbossSystem, "enterRaidbossSystem" }, 
			{ SocketServerCommand.EnterChatSystem, "enterChatSystem" }, 
			{ SocketServerCommand.GuildChatMsg, "guild_chatMsg" }, 
			{ SocketServerCommand.WorldChatMsg, "world_chatMsg" }, 
            { SocketServerCommand.EnterRaidbossPvpSystem, "enterRaidbossPvpSystem" },
            { SocketServerCommand.Pvp_roomsInfo, "pvp_roomsInfo" },
            { SocketServerCommand.Pvp_leaveRoom, "pvp_leaveRoom" }, 
            { SocketServerCommand.Pvp_roomInfo, "pvp_roomInfo" },
            { SocketServerCommand.Pvp_enterMap, "pvp_enterMap" },
            { SocketServerCommand.Pvp_mapExit, "pvp_mapExit" },  
            { SocketServerCommand.Pvp_mapOp, "pvp_mapOp" },
            { SocketServerCommand.Pvp_enter, "pvp_enter" },
            { SocketServerCommand.Pvp_reload, "pvp_reload" }, 
            { SocketServerCommand.Pvp_create, "pvp_create" }, 
            { SocketServerCommand.Pvp_inPing, "pvp_inPing" }, 
            { SocketServerCommand.Pvp_start, "pvp_start" }, 
            { SocketServerCommand.Pvp_ci, "pvp_ci" },
            { SocketServerCommand.Pvp_end, "pvp_end" }, 
        };

        /// <summary>
        /// Returns null for any SocketServerCommand value that has no entry in the table.
        /// </summary>
        public static string command(this SocketServerCommand cmd)
        {
            if (commands.ContainsKey(cmd))
            {
                return commands[cmd];
            }
            return null;
        }
    }

    public class EndInfo
    {
        public int check;
        public string msg;
    }
    

    /// <summary>
    /// Payload classes with no fields, such as this one, carry no data.
    /// </summary>
    public class AuthInfo
    {
    }

    public class PingInfo
    {
    }

    public class RoomCellInfo
    {
        /// <summary>
        /// Field names have no renaming attributes, so any name-based serializer maps them to keys
        /// spelled exactly as written here, including the snake_case ones.
        /// </summary>
        public Int32 id;
        public string leader_name;
        /// <summary>
        /// count is a string, while id and difficulty are integers.
        /// </summary>
        public string count;
        public Int32 difficulty;
    }

    

    public class GuildRewardInfoCmd
    {
        public string map_key;
		public Int32 is_pass;
        public List<RoomCellInfo> rooms;
    }

    public class RoomsInfoCmd
    {
        public List<RoomCellInfo> rooms;
    }

    

    public class HeroInfo
    {
        public Int32 id;
        public Int32 card_key;
        public Int32 lv;
        public Int32 star;
        public Int32 skin_id;
    }

    public class PlayerInfo
    {
        public Int32 id;
        public string name;
        /// <summary>
        /// The is_leader, is_bot and is_ready flags are Int32 values, not bool.
        /// </summary>
        public Int32 is_leader;
        public Int32 is_bot;
        public Int32 is_ready;
        public List<HeroInfo> heros;
    }

    public class RoomInfoCmd
    {
        public List<PlayerInfo> players;
    }

    public class LeaveRoomCmd
    {
        
    }

    public class AddPingCmd
    {

    }

    public class InPingCmd
    {
    }

    

    public class EnterFightCmd
    {
        public string room_key;
        /// <summary>
        /// add_time is a long, and ReloadCmd below uses the same type.
        /// </summary>
        public long add_time;
    }

    public class ReloadCmd
    {
        public long add_time;
    }
}
