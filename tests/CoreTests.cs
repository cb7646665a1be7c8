/*
 * Runs client server commands against a local HTTP server. Serve answers requests on a free
 * loopback port in order and records each query, and Send runs a command's coroutine and pumps
 * engine frames until its callback fires. The tests chain a start command that sets the session id
 * with a later command that must carry it, then check an error reply and an unreachable server.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CommandDataObjects;
using UnityEngine;
using Xunit;

/// <summary>
/// The shared collection keeps these tests from running alongside others that use the same static
/// engine and command URL.
/// </summary>
[Collection("engine")]
public class CoreTests
{
    /// <summary>
    /// StartCoroutine needs a MonoBehaviour instance, so this empty one hosts each command's
    /// coroutine.
    /// </summary>
    class Host : MonoBehaviour { }

    /// <summary>
    /// Answers each request on a free loopback port with the next of the given replies, and keeps
    /// each request's query.
    /// </summary>
    static HttpListener Serve(List<NameValueCollection> seen, params string[] replies)
    {
        // Port 0 makes the OS pick a free port; the probe is stopped so HttpListener can take that
        // port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + port + "/");
        http.Start();
        ServerCommand.gsListURL = "http://127.0.0.1:" + port + "/";
        Task.Run(() =>
        {
            // Disposing the listener while GetContext waits throws, and the catch ends the task
            // quietly.
            try
            {
                foreach (string reply in replies)
                {
                    var ctx = http.GetContext();
                    lock (seen) seen.Add(ctx.Request.QueryString);
                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }
            catch (System.Exception) { }
        });
        return http;
    }

    static int Send<T>(ServerCommand cmd, out T reply) where T : class
    {
        // int.MinValue marks a callback that has not run yet; Send returns it as is if 300 frames
        // pass without one.
        int code = int.MinValue;
        T got = null;
        var host = new GameObject("host").AddComponent<Host>();
        host.StartCoroutine(cmd.send<T>((c, o) => { code = c; got = o; }));
        for (int i = 0; i < 300 && code == int.MinValue; i++)
            EngineHost.Frame();
        reply = got;
        return code;
    }

    [Fact]
    public void ReplyPinfoReachesPlayerData()
    {
        EngineHost.Reset();
        PlayerData.Clear();
        var seen = new List<NameValueCollection>();
        using (Serve(seen,
            "{\"errcode\":0,\"errmsg\":\"\",\"param\":\"0\",\"gzip\":0,\"encrypt\":0,\"result\":{\"sid\":\"s-1\"}}",
            "{\"errcode\":0,\"errmsg\":\"\",\"param\":\"0\",\"gzip\":0,\"encrypt\":0,\"result\":{\"playerinfo\":" +
            "{\"lv\":12,\"exp\":30,\"gold\":500,\"sysjewel\":30,\"userjewel\":12,\"ap\":40}}}"))
        {
            SystemStartResponce start;
            Assert.Equal(0, Send(ServerCommand.create(Command.SystemStart).addPostValue("uid", "u 1"), out start));
            Assert.Equal("s-1", ServerConnector.Instance.getSID());

            PlayerSetnameResponce named;
            Assert.Equal(0, Send(ServerCommand.create(Command.PlayerSetname).addPostValue("name", "Ann"), out named));
            // The second request names its service, carries the posted name and sends back the sid
            // that the first reply set.
            Assert.Equal("player_setname", seen[1]["service"]);
            Assert.Equal("Ann", seen[1]["name"]);
            Assert.Equal("s-1", seen[1]["sid"]);
            Assert.Equal(12, PlayerData.Instance.level);
            Assert.Equal(500, PlayerData.Instance.gold);
            // diamond is sysjewel plus userjewel, 30 + 12 = 42; energy comes from ap.
            Assert.Equal(42, PlayerData.Instance.diamond);
            Assert.Equal(40, PlayerData.Instance.energy);
        }
    }

    [Fact]
    public void ErrorCodeReachesCallback()
    {
        EngineHost.Reset();
        PlayerData.Clear();
        var texts = StrUtil._base_cache;
        // The error path runs with an empty text cache; finally puts the shared cache back even if
        // an assert fails.
        StrUtil._base_cache = new Dictionary<string, Data.LanguageCn>();
        var seen = new List<NameValueCollection>();
        try
        {
            using (Serve(seen, "{\"errcode\":20003,\"errmsg\":\"not enough gold\",\"param\":\"0\",\"gzip\":0,\"encrypt\":0}"))
            {
                PlayerSetnameResponce named;
                Assert.Equal(20003, Send(ServerCommand.create(Command.PlayerSetname).addPostValue("name", "Ann"), out named));
                Assert.Equal(0, PlayerData.Instance.gold);
            }
        }
        finally { StrUtil._base_cache = texts; }

        // Nothing is expected to listen on port 1, so the send fails: the callback gets a nonzero
        // code and no reply.
        ServerCommand.gsListURL = "http://127.0.0.1:1/";
        PlayerSetnameResponce none;
        Assert.NotEqual(0, Send(ServerCommand.create(Command.PlayerSetname), out none));
        Assert.Null(none);
    }
}
