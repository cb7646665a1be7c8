/*
 * End-to-end tests of the main city screen for a newly created account. They drive the running
 * client with Commands.Run text commands (show, call, click, type, wait) and check two things: the
 * text dump of the UI hierarchy, and the server-side World and Player objects. Each test runs its
 * job through Play, which can seed the world before login through the before callback. Server
 * state is always read or changed inside lock (w), because the world is shared with the server
 * handling the client's requests.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection never run in parallel, which matters because they share
/// engine singletons, the active scene and PlayerPrefs.
/// </summary>
[Collection("engine")]
public class MainCityTests
{
    /// <summary>
    /// Path prefixes end in "/" so that a child name can be appended directly, as in Top +
    /// "HeadFrame".
    /// </summary>
    const string Top = TestGame.Main + "/TopLeft/TopLeft/";
    const string Bar = TestGame.Main + "/TopRight/ResourcesBar/topRitht/grid/";
    /// <summary>
    /// The options panel only exists after a click on the head frame, so every path under it needs
    /// that click first.
    /// </summary>
    const string Options = TestGame.Main + "/MainOption_a(Clone)/";

    /// <summary>From the start to the main city as a new player past the tutorial, then the job.</summary>
    static void Play(Action<GameServer.World, GameServer.Player> job, Action<GameServer.World> before = null) =>
        TestGame.Play("citizen01", job, before, newAccount: true);

    /// <summary>Clicks OK on the confirmation dialog open under the main panel.</summary>
    internal static void Confirm() => TestGame.Confirm(TestGame.Main);

    /// <summary>
    /// Re-read from the SceneMgr singleton on each access, so it reflects the scene after the
    /// latest command.
    /// </summary>
    static GScene Current => HelixSingleton<SceneMgr>.Instance.current;

    /// <summary>Name, level, power, exp bar and greyed entries; a banner from a file URL; a building moves the camera and opens its scene.</summary>
    [Fact]
    public void MainPanelShowsPlayerBannerAndBuildings()
    {
        // A unique temp name keeps runs from colliding; the 4x3 size is what the banner check
        // later matches as "texture=4x3".
        string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(png, new Texture2D(4, 3).EncodeToPNG());
        // The finally block removes the PNG even when an assertion inside Play throws.
        try
        {
            // The before callback at the end adds an activity that started 60 seconds ago and ends
            // a day later, so it is current at login; its icon points at the temp PNG.
            Play((w, me) =>
            {
                string top = Commands.Run("show " + Top);
                Assert.Contains("name label=\"" + me.Name + "\"", top);
                Assert.Contains("Label label=\"1\"", top);
                Assert.Contains("battlePoint label=\"" + me.Ce + "\"", top);
                // A new account has no experience yet, so the bar's fill is 0.
                Assert.Contains("bar sprite= fill=0", top);
                // A grey colour (0.5, 0.5, 0.5) on the guild entry is how a locked entry is shown
                // to a new player.
                Assert.Contains("Label label=\"\" color=RGBA(0.500, 0.500, 0.500, 1.000)", Commands.Run("show " + TestGame.Main + "/EntryGuild"));
                Assert.NotNull(EngineHost.FindPath("UI Root/Camera/MainLeftChat"));
                Assert.Contains(EngineHost.FindPath("MainCity").transform.Cast<Transform>(), t => t.name.StartsWith("City"));

                bool shown = false;
                // The banner texture loads asynchronously, so this polls up to ten times with
                // "wait 3" between tries instead of asserting once.
                for (int i = 0; i < 10 && !shown; i++)
                {
                    Commands.Run("wait 3");
                    shown = Commands.Run("show " + TestGame.Main + "/BannerNode").Contains("banner texture=4x3");
                }
                Assert.True(shown);

                Commands.Run("call " + TestGame.Main + " gotoMarket");
                Commands.Run("wait 2");
                Assert.Equal(GScene.Shop, Current);
                // Switching to the shop scene destroys the main panel rather than hiding it, so
                // the lookup returns null.
                Assert.Null(EngineHost.FindPath(TestGame.Main));
                Assert.True(EngineHost.FindPath(TestGame.Base + "UI_Shop").activeSelf);
            }, w => w.Actives.Add(new GameServer.ActiveInfo { id = 7001, active_type = 1, start_time = (int)GameServer.World.Now - 60, end_time = (int)GameServer.World.Now + 86400, icon = "file://" + png }));
        }
        finally { File.Delete(png); }
    }

    /// <summary>Push hides the main panel and keeps history, Pop returns, the guild's level lock shows its tip, back cleans to Main, logout returns to Login.</summary>
    [Fact]
    public void PanelsSwitchAndLogoutReturnsToLogin()
    {
        Play((w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnMail");
            Assert.Equal(GScene.MailBox, Current);
            Assert.Null(EngineHost.FindPath(TestGame.Main));
            // OnBack keeps the mail box object but deactivates it, so it is not null here. Compare
            // the Android back path below, which destroys it.
            Commands.Run("call " + TestGame.Base + "UI_MailBox OnBack");
            Assert.Equal(GScene.Main, Current);
            Assert.False(EngineHost.FindPath(TestGame.Base + "UI_MailBox").activeSelf);

            Commands.Run("call " + TestGame.Main + " OnGuild");
            // The guild opens at level 14, so a new player stays in Main and gets the tip instead
            // of a scene change.
            Assert.Equal(GScene.Main, Current);
            Assert.Contains("content label=\"公会14级开放\"", Commands.Run("show " + TestGame.Main));

            Commands.Run("call " + TestGame.Main + " OnMail");
            // The platform back key, routed through sdk_listener, cleans the stack back to Main
            // and destroys the mail box.
            Commands.Run("call sdk_listener onAndoridBack");
            Assert.Equal(GScene.Main, Current);
            Assert.Null(EngineHost.FindPath(TestGame.Base + "UI_MailBox"));

            Commands.Run("click " + Top + "HeadFrame");
            Commands.Run("click " + Options + "center/btn_2");
            Commands.Run("wait 2");
            Assert.Equal("Login", EngineHost.ActiveScene);
            // Logout resets the client's player data, so the name becomes empty.
            Assert.Equal("", PlayerData.Instance.name);
        });
    }

    /// <summary>player_alive brings stamina, the mail, guild and activity flags and the stand-in's marquee to the main city.</summary>
    [Fact]
    public void HeartbeatBringsStaminaMailAndMarquee()
    {
        Play((w, me) =>
        {
            // The first marquee text comes from the server at login.
            Assert.Contains("_label label=\"Welcome to S1\"", Commands.Run("show " + TestGame.Main + "/ScrollNotice"));
            // All these changes happen under the world's lock so the server thread never sees them
            // half done.
            lock (w)
            {
                w.SendMail(me, null, "Hi", "Hello");
                w.Marquee = "2|0|Second notice";
                me.Ap = 30;
                w.JoinGuild(me, w.Guilds[0]);
                w.Actives.Add(new GameServer.ActiveInfo { id = 7002, active_type = 1, start_time = (int)GameServer.World.Now - 60, end_time = (int)GameServer.World.Now + 86400 });
                me.NotifyFlags.Add("active");
            }
            // The wait must be long enough for at least one player_alive heartbeat to carry these
            // changes to the client.
            Commands.Run("wait 16");
            Assert.Contains("_label label=\"Second notice\"", Commands.Run("show " + TestGame.Main + "/ScrollNotice"));
            Assert.Contains("tip", Commands.Run("show " + TestGame.Main + "/EntryMail"));
            Assert.Contains("value label=\"30/61\"", Commands.Run("show " + Bar + "Ap"));
            Assert.NotNull(GameActivityFactory.Instance.GetGameActivity(7002));
            // The heartbeat only raises the mail tip; the mail itself stays unread (read is 0).
            lock (w) { Assert.Equal(me.GuildId, PlayerData.Instance.guildID); Assert.Equal(0, me.Mails.Single().read); }
        });
    }

    /// <summary>The web notice opens after login on the stand-in's notice URL, closes, and opens again from Main.</summary>
    [Fact]
    public void WebNoticeShowsTheNoticeUrl()
    {
        Play((w, me) =>
        {
            string notice = TestGame.Base + "UI_Notice_WebView(Clone)";
            Assert.Contains("UniWebView url=" + w.NoticeUrl, Commands.Run("show " + notice));
            // Clicking the dark background closes the notice and destroys its object.
            Commands.Run("click " + notice + "/Black");
            Assert.Null(EngineHost.FindPath(notice));
            Commands.Run("call " + TestGame.Main + " OnNotice");
            Assert.Contains("UniWebView url=" + w.NoticeUrl, Commands.Run("show " + notice));
        });
    }

    /// <summary>The random name button fills the name; rename for diamonds and a new head icon show on the panel and in the world; the voice language and the sound switched off are kept in PlayerPrefs.</summary>
    [Fact]
    public void ProfileRenameIconAndSettings()
    {
        Play((w, me) =>
        {
            // 300 diamonds cover the rename cost checked below.
            lock (w) me.SysJewel = 300;
            Commands.Run("click " + Top + "HeadFrame");
            Commands.Run("click " + Options + "center/btn_3");
            Commands.Run("click " + TestGame.Main + "/MainOption_e(Clone)/randomBtn");
            // The random name button must fill in at least three word characters.
            Assert.Matches("inputlabel label=\"\\w{3,}\"", Commands.Run("show " + TestGame.Main + "/MainOption_e(Clone)/inputlabel"));
            Commands.Run("type " + TestGame.Main + "/MainOption_e(Clone)/inputlabel Hero Seven");
            Commands.Run("click " + TestGame.Main + "/MainOption_e(Clone)/btn_1");
            Confirm();
            Assert.Contains("name label=\"Hero Seven\"", Commands.Run("show " + Top + "nameBox"));
            Assert.Contains("info_1 label=\"Hero Seven\"", Commands.Run("show " + Options));
            // 300 diamonds before and 150 after, so the rename cost 150.
            lock (w) { Assert.Equal("Hero Seven", me.Name); Assert.Equal(150, me.SysJewel); }

            Commands.Run("click " + Options + "center/btn_4");
            // Selects the item at index 2 in row 0 of the head icon grid; the assertion below
            // expects it to match me.Heroes[2].
            Commands.Run("click " + TestGame.Main + "/MainOption_d(Clone)/Scroll View/Grid/0/2");
            Commands.Run("click " + TestGame.Main + "/MainOption_d(Clone)/btn_1");
            string icon = me.Heroes[2].card_key;
            Assert.Contains("face texture=" + icon, Commands.Run("show " + Top + "HeadFrame"));
            lock (w) Assert.Equal(icon, me.Icon);

            Commands.Run("click " + Options + "center/btn_1");
            // Before the change, the first voice language toggle is off.
            Assert.Contains("1 toggle=off", Commands.Run("show " + TestGame.Main + "/MainOption_b(Clone)/Panel/DragObject/2"));
            Commands.Run("click " + TestGame.Main + "/MainOption_b(Clone)/Panel/DragObject/2/1");
            // Switches off the two sound toggles; the saved values are checked below.
            foreach (var sound in new[] { "toggleBtn_1", "toggleBtn_3" }) Commands.Run("click " + TestGame.Main + "/MainOption_b(Clone)/Panel/DragObject/1/" + sound);
            Commands.Run("click " + TestGame.Main + "/MainOption_b(Clone)/btn_1");
            Assert.Equal("cn", PlayerPrefs.GetString("option_voice_language"));
            // PlayerPrefs holds the switches as the strings "False", not as booleans.
            Assert.Equal(("False", "False"), (PlayerPrefs.GetString("option_main_audio"), PlayerPrefs.GetString("option_bgm_audio")));
            // Reopening the settings proves the saved language is read back into the toggles.
            Commands.Run("click " + Top + "HeadFrame");
            Commands.Run("click " + Options + "center/btn_1");
            Assert.Contains("1 toggle=on", Commands.Run("show " + TestGame.Main + "/MainOption_b(Clone)/Panel/DragObject/2"));
        });
    }

    /// <summary>Gold and stamina bought with diamonds from the resource bar: the world takes the price, the bar shows the new values.</summary>
    [Fact]
    public void ResourceBarBuysGoldAndStamina()
    {
        Play((w, me) =>
        {
            // Traced diamonds: 300, then 10 for gold gives 290, then 50 and 100 for two stamina
            // buys gives 140.
            lock (w) me.SysJewel = 300;
            Commands.Run("click " + Bar + "Gold/value");
            Confirm();
            string bar = Commands.Run("show " + Bar);
            // One gold purchase gives 5000 gold.
            Assert.Contains("value label=\"5000\"", bar);
            Assert.Contains("value label=\"290\"", bar);

            Commands.Run("click " + Bar + "Ap/value");
            Confirm();
            // A purchased amount may push stamina above its maximum of 61.
            Assert.Contains("value label=\"121/61\"", Commands.Run("show " + Bar + "Ap"));
            Commands.Run("click " + Bar + "Ap/value");
            // The confirmation for the second stamina buy states its higher price of 100.
            Assert.Contains("第2次购买花费100钻石", Commands.Run("show " + TestGame.Main));
            Confirm();
            Assert.Contains("value label=\"140\"", Commands.Run("show " + Bar + "Diamond"));
            lock (w) { Assert.Equal(140, me.SysJewel); Assert.Equal(5000, me.Gold); Assert.Equal(2, me.BuyApTms); }
        });
    }

    /// <summary>A rename without the diamonds is refused by the world; an empty name is not sent.</summary>
    [Fact]
    public void RenameWithoutDiamondsOrNameIsRefused()
    {
        Play((w, me) =>
        {
            // The name is captured before any UI action so both the panel and the world can be
            // compared against it.
            string before = me.Name;
            Commands.Run("click " + Top + "HeadFrame");
            Commands.Run("click " + Options + "center/btn_3");
            Commands.Run("click " + TestGame.Main + "/MainOption_e(Clone)/btn_1");
            // With an empty input nothing is sent and no cost confirmation appears.
            Assert.DoesNotContain("改名需要花费", Commands.Run("show " + TestGame.Main));
            Commands.Run("type " + TestGame.Main + "/MainOption_e(Clone)/inputlabel Hero Seven");
            Commands.Run("click " + TestGame.Main + "/MainOption_e(Clone)/btn_1");
            Confirm();
            // The client shows the cost dialog, but the server refuses the rename for lack of
            // diamonds.
            Assert.Contains("content label=\"Not enough diamonds\"", Commands.Run("show " + TestGame.Main));
            Assert.Contains("name label=\"" + before + "\"", Commands.Run("show " + Top + "nameBox"));
            lock (w) Assert.Equal(before, me.Name);
        });
    }

    /// <summary>Past the VIP level's purchases of the day, the bar refuses with its tip and the world takes nothing more.</summary>
    [Fact]
    public void GoldPurchasesStopAtTheDailyCount()
    {
        Play((w, me) =>
        {
            lock (w) me.SysJewel = 300;
            // The three allowed purchases cost 10, 20 and 40 diamonds, each giving 5000 gold.
            for (int i = 0; i < 3; i++)
            {
                Commands.Run("click " + Bar + "Gold/value");
                Confirm();
            }
            // The fourth click is refused before any confirmation, so Confirm is not called.
            Commands.Run("click " + Bar + "Gold/value");
            Assert.Contains("content label=\"今日购买次数已用完\"", Commands.Run("show " + TestGame.Main));
            // Three purchases: 300 - 70 = 230 diamonds remain and the player holds 3 × 5000 =
            // 15000 gold.
            lock (w) { Assert.Equal(3, me.BuyGoldTms); Assert.Equal(300 - 10 - 20 - 40, me.SysJewel); Assert.Equal(15000, me.Gold); }
        });
    }
}
