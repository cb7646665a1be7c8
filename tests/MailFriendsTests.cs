/*
 * Drives the mailbox and friend screens with text commands as tester01, then checks the server's
 * players inside lock (w). Mails are sent straight through the world and come into the open
 * mailbox after a wait. A friend visit is replayed as a raw server request to see that the server
 * refuses it as well. Two tests pass a seed that edits the world before login: one adds friend
 * applications, the other lowers the player's level.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class MailFriendsTests
{
    const string Mail = TestGame.Base + "UI_MailBox/";
    const string Mails = Mail + "Mail_a/Scroll View/WrapContent/";
    const string Friend = TestGame.Base + "UI_Friend/";
    const string Friends = Friend + "friend/ScrollView/wrap/";

    /// <summary>The mailbox: a mail read and its gold taken, the rest taken at once, a new mail listed on player_alive's notice, one deleted.</summary>
    [Fact]
    public void MailIsTakenReloadedAndDeleted()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            // SendMail returns the new mail, and three potions are added to its goods inside the
            // same lock, before the mailbox opens and lists it.
            lock (w) w.SendMail(me, TestGame.Named(w, "Ally"), "Potions", "For the road.").goods.itemlist.Add(new GameServer.ItemOne { item_key = "500024", item_type = 2, item_num = 3 });
            Commands.Run("call " + TestGame.Main + " OnMail");
            var list = Commands.Run("show " + Mails);
            Assert.Contains("label=\"Potions\"", list);
            // "Hello" comes from the seeded world, not from this test.
            Assert.Contains("label=\"Hello\"", list);

            // Row item1 is the second mail; its detail panel shows the 1000 gold that ReceiveItems
            // then takes, which removes the mail from the list.
            Commands.Run("click " + Mails + "item1");
            Assert.Contains("Label label=\"1000\"", Commands.Run("show " + Mail + "Mail_c"));
            Commands.Run("call " + Mail + " ReceiveItems");
            Assert.DoesNotContain("label=\"Hello\"", Commands.Run("show " + Mails));
            // ReceiveAllItems takes every mail that is left, the Potions mail included, so the box
            // shows its empty-list text.
            Commands.Run("call " + Mail + " ReceiveAllItems");
            Assert.Contains("label=\"暂时没有邮件哦\"", Commands.Run("show " + Mail));
            lock (w)
            {
                // 61000 is an absolute total, so it depends on the seeded gold as well as on the
                // 1000 taken here.
                Assert.Equal(61000, me.Gold);
                // The potion count adds up every stack of key 500024 and type 2, and includes the
                // three attached at the start.
                Assert.Equal(4, me.Items.Where(i => i.item_key == "500024" && i.item_type == 2).Sum(i => i.item_num));
                Assert.Empty(me.Mails);
                // This mail arrives while the mailbox is already open, so the client has to pick
                // it up without opening the box again.
                w.SendMail(me, TestGame.Named(w, "Rival"), "Duel", "Tomorrow at noon?");
            }

            // The wait gives the client time to list Duel; the mailbox is not reopened.
            Commands.Run("wait 16");
            Assert.Contains("label=\"Duel\"", Commands.Run("show " + Mails));
            Commands.Run("click " + Mails + "item0");
            Assert.Contains("letter label=\"Tomorrow at noon?\"", Commands.Run("show " + Mail + "Mail_b"));
            Commands.Run("call " + Mail + " DeleteMail");
            // DeleteMail only asks for confirmation, and the mail is removed only after its ok
            // button.
            Commands.Run("click " + Mail + "确定删除这封邮件吗？/btns/btn_ok");
            Assert.Contains("label=\"暂时没有邮件哦\"", Commands.Run("show " + Mail));
            lock (w) Assert.Empty(me.Mails);

            Commands.Run("call " + Mail + " OnBack");
            // The city's resource bar shows the gold taken in the mailbox once the screen closes.
            Assert.Contains("value label=\"61000\"", Commands.Run("show " + TestGame.Main + "/TopRight/ResourcesBar"));
        });
    }

    /// <summary>The friend list: a visit's stamina, its friendship points gained, a mail sent, the captain hero set, a friend deleted.</summary>
    [Fact]
    public void FriendIsVisitedGainedMailedAndDeleted()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            var ally = TestGame.Named(w, "Ally");
            int ap, value;
            // Stamina and friendship points are read before any click, so the checks below can add
            // the 5 and 10 that one visit gives.
            lock (w) { ap = me.Ap; value = me.FriendValue; }
            Commands.Run("call " + TestGame.Main + " OnFriend");
            Assert.Contains("name label=\"Ally\"", Commands.Run("show " + Friends + "item0"));

            Commands.Run("click " + Friends + "item0/btn_visit");
            // Visiting is followed by btn_get, and only then does the bar show the gains; the
            // row's button is then swapped for the greyed btn_visit_g.
            Commands.Run("click " + Friends + "item0/btn_get");
            var bar = Commands.Run("show " + Friend + "ResourcesBar");
            Assert.Contains("value label=\"" + (ap + 5) + "/" + me.MaxAp + "\"", bar);
            Assert.Contains("value label=\"" + (value + 10) + "\"", bar);
            Assert.Contains("btn_visit_g", Commands.Run("show " + Friends + "item0"));

            Commands.Run("click " + Friends + "item0/btn_mail");
            Commands.Run("type " + Friend + "popup_mail/Scroll View/Input Thanks for the gold");
            Commands.Run("click " + Friend + "popup_mail/btn_2");

            string heroes = Friend + "UI_Formation/Buttom/Container/Scroll View/WrapContent/";
            Commands.Run("click " + Friend + "friend/btn_1");
            // Two heroes are clicked in turn, and the check at the end expects 50602, the second
            // one, to be the captain.
            Commands.Run("click " + heroes + "50401");
            Commands.Run("click " + heroes + "50602");
            Commands.Run("call " + Friend + "UI_Formation HideSelf");
            Assert.Contains("援军设置成功", Commands.Run("show " + Friend));

            Commands.Run("click " + Friends + "item0/btn_option");
            Commands.Run("click " + Friend + "popup_option/box/btn_delfriend");
            // Deleting asks for confirmation; after ok, neither player's friend list holds the
            // other.
            Commands.Run("click " + Friend + "确定删除该好友吗？/btns/btn_ok");
            Assert.DoesNotContain("Ally", Commands.Run("show " + Friends));
            lock (w)
            {
                Assert.Equal(ap + 5, me.Ap);
                Assert.Equal(value + 10, me.FriendValue);
                Assert.Equal("Thanks for the gold", ally.Mails.Last().content);
                Assert.Equal("50602", me.Heroes.Find(h => h.heroid == me.CaptainHeroId).card_key);
                Assert.DoesNotContain(ally.Id, me.Friends);
                Assert.DoesNotContain(me.Id, ally.Friends);
            }
        });
    }

    /// <summary>Applications: one accepted, one denied; an empty search lists everyone with its hint, a search by name, an application sent.</summary>
    [Fact]
    public void ApplicationsAreAcceptedDeniedAndSent()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            var rival = TestGame.Named(w, "Rival");
            Commands.Run("call " + TestGame.Main + " OnFriend");
            Commands.Run("call " + Friend + "tabs/3 OnTabChanged");
            string rows = Friend + "approval/ScrollView/wrap/";
            Assert.Contains("name label=\"Scout\"", Commands.Run("show " + rows + "item0"));
            Assert.Contains("name label=\"Rival\"", Commands.Run("show " + rows + "item1"));
            // After the first row is accepted, Rival moves up to item0, so the next click on
            // item0's btn_2 denies Rival, not Scout.
            Commands.Run("click " + rows + "item0/btn_1");
            Commands.Run("click " + rows + "item0/btn_2");
            Assert.Contains("label=\"暂无好友申请\"", Commands.Run("show " + Friend + "UI_PopupLULU"));
            Commands.Run("call " + Friend + "tabs/1 OnTabChanged");
            Assert.Contains("name label=\"Scout\"", Commands.Run("show " + Friends));

            Commands.Run("call " + Friend + "tabs/2 OnTabChanged");
            string found = Friend + "add/ScrollView/wrap/";
            // The argument is left empty, so the box shows its placeholder with empty input, and
            // the list shows every player, Rival among them.
            Commands.Run("type " + Friend + "add/search ");
            Assert.Contains("search label=\"请输入玩家名称\" input=\"\"", Commands.Run("show " + Friend + "add"));
            Assert.Contains("name label=\"Rival\"", Commands.Run("show " + found));
            Commands.Run("type " + Friend + "add/search riv");
            // Showing item1 returns only its name, so the "riv" search fills just one row.
            Assert.Equal("item1", Commands.Run("show " + found + "item1").Trim());
            Commands.Run("click " + found + "item0/btn_option");
            Assert.Contains("label=\"已经申请\"", Commands.Run("show " + found + "item0"));
            lock (w)
            {
                var scout = TestGame.Named(w, "Scout");
                Assert.Contains(scout.Id, me.Friends);
                Assert.Contains(me.Id, scout.Friends);
                // Both applications are handled, so none is left, while the one sent to Rival now
                // sits in Rival's own Applies.
                Assert.Empty(me.Applies);
                Assert.True(rival.Applies.ContainsKey(me.Id));
            }
        }, w =>
        {
            var me = w.Players.Find(p => p.Name == "Tester");
            // A new Scout account and player are made, and their application is put on Tester
            // together with one from Rival; Scout is listed first, Rival second.
            me.Applies[w.CreatePlayer(w.AddAccount("scout001", GameServer.World.Md5("pass1234")), 1, "Scout", "103").Id] = 2;
            me.Applies[w.Players.Find(p => p.Name == "Rival").Id] = 1;
        });
    }

    /// <summary>A second visit within the day is refused: the greyed button only tells the wait, and no stamina comes.</summary>
    [Fact]
    public void SecondVisitIsRefused()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            int ap;
            lock (w) ap = me.Ap;
            Commands.Run("call " + TestGame.Main + " OnFriend");
            Commands.Run("click " + Friends + "item0/btn_visit");
            Commands.Run("click " + Friends + "item0/btn_get");
            // Clicking the greyed button only gives the minutes-to-wait tip and sends no visit.
            Commands.Run("click " + Friends + "item0/btn_visit_g");
            Assert.Contains("分钟后可再次拜访\"", Commands.Run("show " + Friend));
            lock (w)
            {
                // A raw friend_visit request is built with Tester's session id and Ally's id, so
                // the server's own check is tried without the greyed button.
                var again = GameServer.Commands.Dispatch(w, new GameServer.Request { Service = "friend_visit", Args = { ["sid"] = w.Sessions.Find(s => s.PlayerId == me.Id).Sid, ["playerid"] = TestGame.Named(w, "Ally").Id.ToString() } });
                // The response type is not known here, so its errcode is read by reflection and
                // compared with TooSoon.
                Assert.Equal(GameServer.Commands.MailFriends.TooSoon, (int)again.GetType().GetProperty("errcode").GetValue(again));
                // Stamina went up by 5 only once, from the first visit.
                Assert.Equal(ap + 5, me.Ap);
            }
        });
    }

    /// <summary>Below level 5 the friend screen stays shut with its tip.</summary>
    [Fact]
    public void FriendScreenIsLockedBelowLevelFive()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnFriend");
            var city = Commands.Run("show " + TestGame.Base);
            Assert.Contains("好友5级开放", city);
            // The tip shows, and no UI_Friend object is made under the city.
            Assert.DoesNotContain("UI_Friend", city);
        }, w => w.Players.Find(p => p.Name == "Tester").Level = 4);
    }

    /// <summary>A second application to one player is refused by the row itself, with its tip.</summary>
    [Fact]
    public void SecondApplicationIsRefused()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnFriend");
            Commands.Run("call " + Friend + "tabs/2 OnTabChanged");
            Commands.Run("type " + Friend + "add/search riv");
            Commands.Run("click " + Friend + "add/ScrollView/wrap/item0/btn_option");
            // The second click on the same row brings up its already-applied tip.
            Commands.Run("click " + Friend + "add/ScrollView/wrap/item0/btn_option");
            Assert.Contains("label=\"已经申请过了\"", Commands.Run("show " + Friend));
            // Rival's Applies holds a single entry, from the first click only.
            lock (w) Assert.Single(TestGame.Named(w, "Rival").Applies);
        });
    }
}
