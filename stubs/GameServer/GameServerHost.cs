// Stands in for the game server process: HTTP commands on 127.0.0.1:PORT, the WebSocket endpoints on PORT+1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GameServer
{
    public sealed class GameServerHost
    {
        static readonly JsonSerializerSettings ascii = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii };
        readonly HttpListener http = new HttpListener(), sockets = new HttpListener();
        readonly List<SocketEndpoint> endpoints = new List<SocketEndpoint>();
        Timer pinger;

        public int Port { get; }
        public World World { get; }

        GameServerHost(int port)
        {
            Port = port;
            World = new World(port);
            sockets.Prefixes.Add("http://127.0.0.1:" + (port + 1) + "/");
        }

        /// <summary>Starts the stand-in on port (and port+1); port 0 picks a free pair.</summary>
        public static GameServerHost Start(int port)
        {
            var host = new GameServerHost(port == 0 ? FreePortPair() : port);
            host.http.Prefixes.Add(host.World.Url);
            host.http.Start();
            host.sockets.Start();
            new Thread(host.Listen) { IsBackground = true }.Start();
            new Thread(host.ListenSockets) { IsBackground = true }.Start();
            // The server pings every socket; the client answers with its own ping.
            host.pinger = new Timer(_ => host.Ping(), null, 20000, 20000);
            return host;
        }

        public void Stop()
        {
            pinger?.Dispose();
            http.Close();
            sockets.Close();
            foreach (var ep in Endpoints()) ep.Close();
        }

        SocketEndpoint[] Endpoints() { lock (endpoints) return endpoints.ToArray(); }

        void Ping()
        {
            foreach (var ep in Endpoints()) ep.Send("{\"type\":\"ping\",\"result\":{}}");
        }

        /// <summary>Takes the WebSocket connections at /raid and /chat, each read on its own until it closes.</summary>
        void ListenSockets()
        {
            while (sockets.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = sockets.GetContext(); } catch (Exception) { return; }
                string path = ctx.Request.Url.AbsolutePath;
                if (!ctx.Request.IsWebSocketRequest || (path != "/raid" && path != "/chat"))
                {
                    ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                    continue;
                }
                Task.Run(async () =>
                {
                    var ws = (await ctx.AcceptWebSocketAsync(null, Timeout.InfiniteTimeSpan)).WebSocket;
                    var ep = new SocketEndpoint(World, path == "/chat", ws, endpoints);
                    lock (endpoints) endpoints.Add(ep);
                    await ep.Run();
                    lock (endpoints) endpoints.Remove(ep);
                    ws.Dispose();
                });
            }
        }

        void Listen()
        {
            while (http.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = http.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                var r = new Request();
                string raw = ctx.Request.RawUrl ?? "";
                int q = raw.IndexOf('?');
                if (q >= 0) ParseForm(raw.Substring(q + 1), r.Args);
                if (ctx.Request.HttpMethod == "POST")
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        ParseForm(reader.ReadToEnd(), r.Args);
                r.Service = r["service"];
                object reply;
                lock (World) reply = Commands.Dispatch(World, r);
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply, ascii));
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                // A request still in flight when Stop closes the listener has no response left to answer.
                try { ctx.Response.StatusCode = 500; } catch (ObjectDisposedException) { }
            }
            finally { try { ctx.Response.Close(); } catch (ObjectDisposedException) { } }
        }

        /// <summary>"k=v&amp;k=v" with escaped values; the first value of a key wins.</summary>
        static void ParseForm(string form, Dictionary<string, string> into)
        {
            foreach (var pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string v = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                into.TryAdd(k, v);
            }
        }

        static int FreePortPair()
        {
            while (true)
            {
                var a = new TcpListener(IPAddress.Loopback, 0);
                a.Start();
                int port = ((IPEndPoint)a.LocalEndpoint).Port;
                try
                {
                    var b = new TcpListener(IPAddress.Loopback, port + 1);
                    b.Start();
                    b.Stop();
                    return port;
                }
                catch (SocketException) { }
                finally { a.Stop(); }
            }
        }
    }
}
