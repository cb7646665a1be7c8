// Stands in for the game server's WebSocket endpoints: raid boss and raid PVP rooms at /raid, chat at /chat.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// One connection. The client sends {"type": name, ...fields}; the server answers
    /// {"type": name, "result": {...}}. Nothing but auth and ping is answered before auth.
    /// (On .NET, websocket-sharp's server drops a connection whose first message comes in while it opens, as a client's
    /// sign-in right after connecting may: it hands that message on with Delegate.BeginInvoke. So the endpoints use System.Net.WebSockets.)
    /// </summary>
    sealed partial class SocketEndpoint
    {
        static readonly JsonSerializerSettings ascii = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii };
        readonly World world;
        readonly bool chat;
        readonly WebSocket socket;
        /// <summary>The host's open connections, chat and raid.</summary>
        readonly List<SocketEndpoint> all;
        Player player;

        public SocketEndpoint(World world, bool chat, WebSocket socket, List<SocketEndpoint> all) { this.world = world; this.chat = chat; this.socket = socket; this.all = all; }

        IEnumerable<SocketEndpoint> Sessions { get { lock (all) return all.ToList(); } }

        public void Reply(string type, object result) => Send(JsonConvert.SerializeObject(new { type, result }, ascii));

        /// <summary>Sends one text message; a connection already gone takes nothing.</summary>
        public void Send(string text)
        {
            lock (socket)
                try { socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None).Wait(); }
                catch (Exception) { }
        }

        /// <summary>Reads the client's text messages until it closes, and answers each.</summary>
        public async Task Run()
        {
            var buffer = new byte[8192];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var ms = new MemoryStream();
                    WebSocketReceiveResult r;
                    do
                    {
                        r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        if (r.MessageType == WebSocketMessageType.Close) { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); return; }
                        ms.Write(buffer, 0, r.Count);
                    } while (!r.EndOfMessage);
                    try { OnMessage(Encoding.UTF8.GetString(ms.ToArray())); }
                    catch (Exception e) { Console.WriteLine("socket error: " + e.Message); }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is OperationCanceledException) { }
        }

        /// <summary>Tells the client the server goes away.</summary>
        public void Close()
        {
            lock (socket)
                try { socket.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, "", CancellationToken.None).Wait(1000); }
                catch (Exception) { }
        }

        void OnMessage(string data)
        {
            JObject j;
            try { j = JObject.Parse(data); } catch (JsonException) { return; }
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
            foreach (var ep in Sessions)
                if (ep.chat && ep.player != null && (!guild || ep.player.GuildId == player.GuildId))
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
