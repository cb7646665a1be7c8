// Stands in for the game server's WebSocket endpoints: raid boss and raid PVP rooms at /raid, chat at /chat.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    /// <summary>
    /// One connection. The client sends {"type": name, ...fields}; the server answers
    /// {"type": name, "result": {...}}. Nothing but auth and ping is answered before auth.
    /// </summary>
    sealed partial class SocketEndpoint : WebSocketBehavior
    {
        static readonly JsonSerializerSettings ascii = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii };
        readonly World world;
        readonly bool chat;
        Player player;

        public SocketEndpoint(World world, bool chat) { this.world = world; this.chat = chat; }

        public void Reply(string type, object result) => Send(JsonConvert.SerializeObject(new { type, result }, ascii));

        protected override void OnMessage(MessageEventArgs e)
        {
            JObject j;
            try { j = JObject.Parse(e.Data); } catch (JsonException) { return; }
            string type = (string)j["type"] ?? "";
            lock (world)
            {
                if (type == "ping") return;
                if (type == "auth") { Auth(j); return; }
                if (player == null) { Reply("error", new { msg = "Not signed in", code = 2 }); return; }
                if (chat && type == "enterChatSystem")
                    Reply("enterChatSystem", new { guild_msgs = Pack(player.GuildId == 0 ? new List<ChatMsgInfo>() : world.ChatLog(player.GuildId)), world_msgs = Pack(world.WorldChat), word_len = 50, interval = 3 });
                else if (chat && (type == "world_chat" || type == "guild_chat"))
                    Speak(type == "guild_chat", (int?)j["msg_type"] ?? 1, (string)j["msg"] ?? "");
                else if (chat || !Raid(type, j))
                    Console.WriteLine("unhandled: " + (chat ? "chat " : "raid ") + type);
            }
        }

        /// <summary>Auth holds when the sid is a live session of that account, server and selected player.</summary>
        void Auth(JObject j)
        {
            var s = world.FindSession((string)j["sid"]);
            if (s == null || s.Uid != (string)j["uid"] || s.GsId != ((int?)j["gs_id"] ?? 0) || s.PlayerId != ((int?)j["player_id"] ?? 0))
            {
                Reply("error", new { msg = "Session expired, please log in again", code = 1 });
                return;
            }
            player = world.FindPlayer(s.PlayerId);
            Reply("auth", new { });
        }

        void Speak(bool guild, int msgType, string msg)
        {
            if (msg.Length == 0 || (guild && player.GuildId == 0)) return;
            var m = world.Say(player, guild, msgType, msg);
            foreach (var s in Sessions.Sessions)
                if (s is SocketEndpoint ep && ep.player != null && (!guild || ep.player.GuildId == player.GuildId))
                    ep.Reply(guild ? "guild_chatMsg" : "world_chatMsg", m);
        }

        /// <summary>A message list as the client reads it: base64 of gzip of a JSON array of ChatMsgInfo JSON strings, ASCII only.</summary>
        static string Pack(List<ChatMsgInfo> msgs)
        {
            if (msgs.Count == 0) return "";
            var json = JsonConvert.SerializeObject(msgs.ConvertAll(m => JsonConvert.SerializeObject(m, ascii)), ascii);
            var ms = new MemoryStream();
            using (var gz = new GZipStream(ms, CompressionLevel.Optimal, true))
            {
                var bytes = Encoding.ASCII.GetBytes(json);
                gz.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(ms.ToArray());
        }
    }
}
