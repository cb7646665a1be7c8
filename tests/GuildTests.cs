using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class GuildTests
{
    const string Guild = TestGame.Base + "UI_Guild";
    const string Panel = Guild + "/GuildPanel/";
    const string List = Guild + "/ApplicationPanel/";
    const string Chat = "UI Root/Camera/MainLeftChat";

    /// <summary>Logs in with a seeded account (password pass1234) against a fresh stand-in, opens the guild screen from the main city, then runs the job.</summary>
    internal static void Play(string account, Action<GameServer.World, GameServer.Player> job, Action<GameServer.World> before = null, bool open = true) =>
        TestGame.Play(account, (w, me) =>
        {
            if (open)
            {
                Commands.Run("call " + TestGame.Main + " OnGuild");
                Commands.Run("wait 2");
            }
            job(w, me);
        }, before);

    /// <summary>Clicks OK on the newest dialog open on the guild screen.</summary>
    static void Confirm()
    {
        TestGame.Confirm(Guild);
        Commands.Run("wait 3");
    }

    /// <summary>The row of a list under path whose text holds label.</summary>
    static string Row(string path, string label) =>
        path + EngineHost.FindPath(path).transform.Cast<Transform>().First(t => t.gameObject.activeSelf && Commands.Run("show " + path + t.name).Contains(label)).name;

    /// <summary>With no guild: the list shows the guild, the search finds it by part of its name, and its join button joins it (it takes anyone).</summary>
    [Fact]
    public void PlayerWithoutGuildSearchesAndJoins()
    {
        Play("rival001", (w, me) =>
        {
            Assert.Contains("Label_2 label=\"Vanguard\"", Commands.Run("show " + List + "Scroll View"));
            Commands.Run("type " + List + "search nonesuch");
            Assert.DoesNotContain("Vanguard", Commands.Run("show " + List + "Scroll View"));
            Commands.Run("type " + List + "search vang");
            string row = Row(List + "Scroll View/wrap/", "Vanguard");
            Commands.Run("click " + row + "/btn1");
            Commands.Run("wait 3");
            Assert.Contains("name label=\"Vanguard\"", Commands.Run("show " + Panel + "Tag_1"));
            Assert.Contains("info_1 label=\"3/20\"", Commands.Run("show " + Panel + "Tag_1"));
            lock (w) { Assert.Equal(1, me.GuildId); Assert.Contains(me.Id, w.Guilds[0].Members); }
        });
    }

    /// <summary>A guild that reviews applications: apply, see the cancel button, cancel; the world keeps and drops the application.</summary>
    [Fact]
    public void ApplicationIsSentAndCancelled()
    {
        Play("rival001", (w, me) =>
        {
            string row = Row(List + "Scroll View/wrap/", "Vanguard");
            Assert.Contains("Label label=\"申请\"", Commands.Run("show " + row));
            Commands.Run("click " + row + "/btn1");
            Assert.Contains("content label=\"申请已发送\"", Commands.Run("show " + Guild));
            Assert.Contains("btn2", Commands.Run("show " + row));
            lock (w) Assert.Single(w.GuildApplies, a => a.PlayerId == me.Id && a.GuildId == 1);
            Commands.Run("click " + row + "/btn2");
            Confirm();
            Assert.Contains("btn1", Commands.Run("show " + row));
            lock (w) { Assert.Empty(w.GuildApplies); Assert.Equal(0, me.GuildId); }
        }, w => w.Guilds[0].AutoJoin = 0);
    }

    /// <summary>Creating a guild asks to confirm its 100 diamonds, then opens the new guild with the player as president.</summary>
    [Fact]
    public void GuildIsCreatedForDiamonds()
    {
        Play("rival001", (w, me) =>
        {
            Commands.Run("click " + List + "Bottom/btn_2");
            Commands.Run("type " + List + "PopopPanel_1/name Falcons");
            Commands.Run("click " + List + "PopopPanel_1/btn_1");
            Confirm();
            var tag = Commands.Run("show " + Panel + "Tag_1");
            Assert.Contains("name label=\"Falcons\"", tag);
            Assert.Contains("name label=\"Rival\"", tag);
            lock (w)
            {
                var g = w.Guilds.Single(o => o.Name == "Falcons");
                Assert.Equal(me.Id, g.President);
                Assert.Equal(g.Id, me.GuildId);
                Assert.Equal(200, me.SysJewel);
            }
        });
    }

    /// <summary>The client's own check: under 100 diamonds the create dialog only tips, and nothing reaches the world.</summary>
    [Fact]
    public void GuildCreationWithoutDiamondsIsRefused()
    {
        Play("rival001", (w, me) =>
        {
            Commands.Run("click " + List + "Bottom/btn_2");
            Commands.Run("type " + List + "PopopPanel_1/name Falcons");
            Commands.Run("click " + List + "PopopPanel_1/btn_1");
            Assert.Contains("content label=\"钻石不足\"", Commands.Run("show " + Guild));
            lock (w) { Assert.DoesNotContain(w.Guilds, g => g.Name == "Falcons"); Assert.Equal(99, me.SysJewel); }
        }, w => TestGame.Named(w, "Rival").SysJewel = 99);
    }

    /// <summary>The president's page: the guild's info; a new notice and join settings are kept; more seats are bought for diamonds.</summary>
    [Fact]
    public void PresidentEditsNoticeSettingsAndSeats()
    {
        Play("ally0001", (w, me) =>
        {
            string tag = Commands.Run("show " + Panel + "Tag_1");
            Assert.Contains("notice label=\"Welcome\"", tag);
            Assert.Contains("info_1 label=\"2/20\"", tag);

            Commands.Run("click " + Panel + "Tag_1/btn_2");
            Commands.Run("type " + Panel + "PopopPanel/Input Raid at nine");
            Commands.Run("click " + Panel + "PopopPanel/btn_2");
            Assert.Contains("notice label=\"Raid at nine\"", Commands.Run("show " + Panel + "Tag_1"));

            Commands.Run("click " + Panel + "Tag_1/btn_1");
            Commands.Run("type " + Panel + "PopopPanel_2/Item_3/input 30");
            Commands.Run("click " + Panel + "PopopPanel_2/btn_1");
            Assert.Contains("content label=\"设置已保存\"", Commands.Run("show " + Guild));

            Commands.Run("click " + Panel + "Tag_1/Grid/info_1/btn");
            Confirm();
            Assert.Contains("info_1 label=\"2/25\"", Commands.Run("show " + Panel + "Tag_1"));
            lock (w)
            {
                var g = w.Guilds[0];
                Assert.Equal("Raid at nine", g.Notice);
                Assert.Equal(30, g.JoinLv);
                Assert.Equal(1, g.ExtraLv);
                Assert.Equal(200, me.SysJewel);
            }
        });
    }

    /// <summary>The members tab: the president names Tester officer, mails him, then dismisses him.</summary>
    [Fact]
    public void PresidentManagesAMember()
    {
        Play("ally0001", (w, me) =>
        {
            var tester = TestGame.Named(w, "Tester");
            Commands.Run("click " + Panel + "tab/2");
            Commands.Run("call " + Panel + "tab/2 OnTabChanged");
            string row = Row(Panel + "Tag_2/Scroll View/wrap/", "Tester");
            Assert.Contains("Label_4 label=\"成员\"", Commands.Run("show " + row));

            Commands.Run("click " + row);
            Commands.Run("click " + Panel + "PopopPanel_4/btns/btn2");
            Confirm();
            Assert.Contains("Label_4 label=\"副会长\"", Commands.Run("show " + row));
            lock (w) Assert.Equal(1, GameServer.Commands.Guilds.Role(w.Guilds[0], tester.Id));

            Commands.Run("click " + row + "/Bar/btn_mail");
            Commands.Run("type " + Panel + "PopopPanel_5/Scroll View/Input See you at the raid");
            Commands.Run("click " + Panel + "PopopPanel_5/btn_2");
            lock (w) Assert.Contains(tester.Mails, m => m.content == "See you at the raid" && m.from_playerid == me.Id);

            Commands.Run("click " + row);
            Commands.Run("click " + Panel + "PopopPanel_4/btns/btn3");
            Confirm();
            Assert.DoesNotContain("Tester", Commands.Run("show " + Panel + "Tag_2"));
            lock (w) { Assert.Equal(0, tester.GuildId); Assert.Equal(new[] { me.Id }, w.Guilds[0].Members); }
        });
    }

    /// <summary>The task board: a half-star more for diamonds, a task finished with diamonds, its award taken into the guild coins and the guild.</summary>
    [Fact]
    public void GuildTaskIsRaisedFinishedAndRewarded()
    {
        Play("ally0001", (w, me) =>
        {
            const string Quest = Guild + "/GuildQuest/";
            Commands.Run("click " + Panel + "Bottom/Grid/btn_1");
            Assert.Contains("Label_2 label=\"通关任意关卡3次    【0/3】\"", Commands.Run("show " + Quest + "Right"));
            Commands.Run("click " + Quest + "Bottom/btn_2");
            Assert.Contains("Label label=\"+20\"", Commands.Run("show " + Quest + "Right/1"));
            Commands.Run("click " + Quest + "Bottom/btn_3/1");
            Assert.Contains("btn_4", Commands.Run("show " + Quest + "Bottom"));
            Commands.Run("click " + Quest + "Bottom/btn_4");
            Assert.Contains("icon_1", Commands.Run("show " + Quest + "Left/Scroll View/Grid/0"));
            lock (w)
            {
                Assert.Equal(3, me.GuildTasks[0].status);
                Assert.Equal(40, me.Coin);
                Assert.Equal(20, w.Guilds[0].Exp);
                Assert.Equal(20, w.Guilds[0].ActivePoint);
                Assert.Equal(300 - 20 - 50, me.SysJewel);
            }
        });
    }

    /// <summary>A member duel: the fight button on a member's row loads both teams and starts a PVP battle against that member.</summary>
    [Fact]
    public void MemberDuelStartsAPvpBattle()
    {
        Play("ally0001", (w, me) =>
        {
            Commands.Run("click " + Panel + "tab/2");
            Commands.Run("call " + Panel + "tab/2 OnTabChanged");
            Commands.Run("click " + Row(Panel + "Tag_2/Scroll View/wrap/", "Tester") + "/Bar/btn_pk");
            Commands.Run("wait 3");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Assert.Equal("Tester", PVPPanel.PVP_ENEMY_NAME);
        });
    }

    /// <summary>The applications tab: the president accepts a pending application and the applicant becomes a member.</summary>
    [Fact]
    public void PresidentAcceptsAnApplication()
    {
        Play("ally0001", (w, me) =>
        {
            var rival = TestGame.Named(w, "Rival");
            Commands.Run("click " + Panel + "tab/3");
            Commands.Run("call " + Panel + "tab/3 OnTabChanged");
            Assert.Contains("Label_2 label=\"Rival\"", Commands.Run("show " + Panel + "Tag_3/Scroll View/Grid/0"));
            Commands.Run("click " + Panel + "Tag_3/Scroll View/Grid/0/btn2");
            Assert.Contains("label=\"暂无申请\"", Commands.Run("show " + Guild + "/UI_PopupLULU"));
            lock (w) { Assert.Equal(1, rival.GuildId); Assert.Empty(w.GuildApplies); }
        }, w => w.GuildApplies.Add(new GameServer.GuildApply { Id = 1, GuildId = 1, PlayerId = TestGame.Named(w, "Rival").Id }));
    }

    /// <summary>A member leaves after confirming and sees the guild list again; the president alone dissolves the guild.</summary>
    [Fact]
    public void MemberQuitsAndLastPresidentDissolves()
    {
        Play("tester01", (w, me) =>
        {
            Commands.Run("call " + Guild + " OnLeaveGuild");
            Confirm();
            Assert.Contains("Label_2 label=\"Vanguard\"", Commands.Run("show " + List + "Scroll View"));
            lock (w) { Assert.Equal(0, me.GuildId); Assert.Equal(new[] { TestGame.Named(w, "Ally").Id }, w.Guilds[0].Members); }
        }, w => TestGame.Named(w, "Tester").Level = 14);
        Play("ally0001", (w, me) =>
        {
            Commands.Run("call " + Guild + " OnLeaveGuild");
            Confirm();
            Assert.True(EngineHost.FindPath(List).activeSelf);
            lock (w) { Assert.DoesNotContain(w.Guilds, g => g.Name == "Vanguard"); Assert.Equal(0, me.GuildId); }
        }, w => { var t = TestGame.Named(w, "Tester"); w.Guilds[0].Members.Remove(t.Id); t.GuildId = 0; });
    }

    /// <summary>The president cannot leave a guild that has other members: only the tip shows.</summary>
    [Fact]
    public void PresidentWithMembersCannotLeave()
    {
        Play("ally0001", (w, me) =>
        {
            Commands.Run("call " + Guild + " OnLeaveGuild");
            Assert.Contains("content label=\"会长需先转让会长才能退出\"", Commands.Run("show " + Guild));
            lock (w) { Assert.Equal(2, w.Guilds[0].Members.Count); Assert.Equal(1, me.GuildId); }
        });
    }

    /// <summary>The guild shop (shop 103) sells for guild coins; the guild screen's coin count follows.</summary>
    [Fact]
    public void GuildShopSellsForGuildCoins()
    {
        Play("ally0001", (w, me) =>
        {
            Commands.Run("call " + Guild + " OnShop");
            Assert.Contains("Label label=\"军团商店\"", Commands.Run("show " + Guild + "/UI_Shop/rightbox/bg"));
            Commands.Run("click " + Guild + "/UI_Shop/leftbox/btn");
            Assert.Contains("value label=\"50\"", Commands.Run("show " + Guild + "/ResourcesBar/topRitht/grid/GuildPoint"));
            lock (w) { Assert.Equal(50, me.Coin); Assert.Contains(me.Items, i => i.item_key == "1102" && i.item_num >= 8); }
        }, w => TestGame.Named(w, "Ally").Coin = 150);
    }

    /// <summary>The chat side in the main city: the world history, a world message and a guild message sent and pushed back into their lists.</summary>
    [Fact]
    public void ChatSendsToWorldAndGuild()
    {
        Play("tester01", (w, me) =>
        {
            Assert.Contains("talkLabel label=\"Hello world\"", Commands.Run("show " + Chat + "/Panel"));
            Commands.Run("type " + Chat + "/talkBtn_2/labelBtn Hi all");
            Commands.Run("call " + Chat + " sendMsg");
            Assert.Contains("talkLabel label=\"Hi all\"", Commands.Run("show " + Chat + "/Panel"));

            Commands.Run("call " + Chat + "/Scroll View/guild OnTabChange");
            Assert.DoesNotContain("Hi all", Commands.Run("show " + Chat + "/Panel"));
            Commands.Run("type " + Chat + "/talkBtn_2/labelBtn Raid tonight");
            Commands.Run("call " + Chat + " sendMsg");
            Assert.Contains("talkLabel label=\"Raid tonight\"", Commands.Run("show " + Chat + "/Panel"));
            lock (w)
            {
                Assert.Equal("Hi all", w.WorldChat.Last().msg);
                Assert.Equal(me.Id, w.ChatLog(1).Single().playerid);
            }
        }, open: false);
    }

    /// <summary>The chat's own checks: a message over the server's length limit is refused with its alert and stays typed; an empty one is not sent.</summary>
    [Fact]
    public void OverlongOrEmptyChatMessageIsNotSent()
    {
        Play("tester01", (w, me) =>
        {
            string text = new string('x', 51);
            Commands.Run("type " + Chat + "/talkBtn_2/labelBtn " + text);
            Commands.Run("call " + Chat + " sendMsg");
            Assert.Contains("发言内容过长", Commands.Run("show " + TestGame.Main));
            Assert.Contains("input=\"" + text + "\"", Commands.Run("show " + Chat + "/talkBtn_2"));
            Commands.Run("type " + Chat + "/talkBtn_2/labelBtn ");
            Commands.Run("call " + Chat + " sendMsg");
            Commands.Run("wait 2");
            lock (w) Assert.Single(w.WorldChat);
        }, open: false);
    }
}
