/*
 * Drives the gem screen (expeditions, fusion, slotting) and the tower screen (building, defence,
 * store, techs, raids, league) through scripted clicks, then checks the server's player state
 * under the world lock. Play starts tester01 on a fresh server and lets a test adjust the world
 * and player before the game launches; Built and Rival lay out a finished tower directly in that
 * state. Run chains commands and joins their outputs so one assertion can follow an action. The
 * gold, diamond and item figures asserted assume the player begins with 60000 gold and 300 system
 * diamonds, as the refusal tests confirm by finding those totals unchanged.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the "engine" collection run one after another, since each one starts the single engine
/// host and resets it afterwards.
/// </summary>
[Collection("engine")]
public class TowerGemTests
{
    const string Base = TestGame.Base;
    const string Gem = Base + "UI_Jiejing/";
    const string Explore = Gem + "Explore/";
    const string Tower = Base + "UI_Tower/";

    /// <summary>tester01 (raised to the level both screens open at, with three more red gems) plays the job from the start; before seeds the world and the player first.</summary>
    static void Play(Action<World, Player> job, Action<World, Player> before = null) => TestGame.Play("tester01", job, w =>
    {
        // The player is looked up and changed inside the before hook, which TestGame.Play runs
        // under the world lock before the client logs in, so the client loads these values.
        var me = TestGame.PlayerOf(w, "tester01");
        me.Level = 30;
        GameServer.Commands.Heroes.Give(me, "700101", 6, 3);
        before?.Invoke(w, me);
    });

    /// <summary>
    /// Commands run in order, and their outputs are joined into one string. Assert.Contains on the
    /// result therefore matches text from any of the commands, normally the final "show".
    /// </summary>
    static string Run(params string[] lines) => string.Concat(lines.Select(Commands.Run));

    /// <summary>
    /// Opens the gem screen and then its expedition tab. Several tests begin from here.
    /// </summary>
    static void OpenExplore() => Run("call " + Base + "MainUIPanel OnGem", "click " + Gem + "All/button_1");

    /// <summary>A team unlocked for gold, sent with a hero to the first stage, hurried with diamonds, and back with its gem.</summary>
    [Fact]
    public void ExpeditionUnlocksTeamRunsTaskAndAwards()
    {
        Play((w, me) =>
        {
            OpenExplore();
            // Slot 2 maps to Gem.Teams[1], which is zero-based. It starts locked, so it shows the
            // add button.
            Assert.Contains("slot_add", Run("show " + Explore + "Main/slots/2"));
            Assert.Contains("price_g label=\"1000\"", Run("click " + Explore + "Main/slots/2/slot_add", "show " + Explore + "Popup_lanwei"));
            Assert.Contains("btn_1", Run("click " + Explore + "Popup_lanwei/btn_g", "show " + Explore + "Main/slots/2"));
            // 60000 minus the 1000 price leaves 59000. Status 1 marks the team as unlocked.
            lock (w) { Assert.Equal(59000, me.Gold); Assert.Equal(1, me.Gem.Teams[1].status); }

            Run("click " + Explore + "Main/slots/1/btn_1");
            Assert.Contains("title label=\"矿洞入口\"", Run("show " + Explore + "Task/Scroll View/Scroll View/wrap/5"));
            Run("click " + Explore + "Task/Scroll View/Scroll View/wrap/5", "click " + Explore + "Character/ready/btn_1",
                "click " + Explore + "Card/Scroll View/wrap/0", "click " + Explore + "Card/btn");
            Assert.Contains("battle_2 label=\"1000\"", Run("show " + Explore + "Character/ready"));
            Assert.Contains("time label=\"0:10:00\"", Run("click " + Explore + "Character/ready/btn_2", "show " + Explore + "Main/slots/1/btn_2"));
            // Stage "1_1" is the task picked from wrap entry 5. Exactly one task runs.
            lock (w) Assert.Equal("1_1", me.Gem.Tasks.Single().Stage);

            // The confirm dialog is a child named after its own text, so its path holds the
            // Chinese prompt.
            Run("click " + Explore + "Main/slots/1/btn_2/btn_quick", "click " + Gem + "花费5钻石立即完成探索/btns/btn_ok");
            Assert.Contains("btn_3", Run("show " + Explore + "Main/slots/1"));
            Assert.Contains("icon texture=700101", Run("click " + Explore + "Main/slots/1/btn_3", "show " + Explore + "Resoult/team/hero1"));
            lock (w)
            {
                // Hurrying costs 5 diamonds: 300 − 5 = 295. The gem count becomes 5 because the
                // player had 4 of 700101 (one is left after three are fused in the fusion test)
                // and the expedition awards 1 more.
                Assert.Equal(295, me.SysJewel);
                Assert.Equal(5, me.Items.Where(i => i.item_key == "700101").Sum(i => i.item_num));
                Assert.Equal(1, me.Gem.Stages.Single().pass_tms);
                Assert.Empty(me.Gem.Tasks);
                // Finishing the task deletes it and moves the team into Resting.
                Assert.Single(me.Gem.Resting);
            }
        });
    }

    /// <summary>Three gems fused into the next level for gold, then one set into a hero's first slot.</summary>
    [Fact]
    public void GemsFuseAndGoIntoAHeroSlot()
    {
        Play((w, me) =>
        {
            Run("call " + Base + "MainUIPanel OnGem", "click " + Gem + "All/button_2", "click " + Gem + "Fusion/left_1/tab/1");
            Assert.Contains("price label=\"100\"", Run("show " + Gem + "Fusion/right_1"));
            // The fusion turns three 700101 into a single 700102 for 100 gold, so the list then
            // shows texture 700102.
            Assert.Contains("texture=700102", Run("click " + Gem + "Fusion/right_1/btn_1", "show " + Gem + "Fusion/left_1/Scroll View"));
            lock (w)
            {
                Assert.Equal(59900, me.Gold);
                // 4 − 3 = 1 of 700101 left, next to the single new 700102.
                Assert.Equal(1, me.Items.Where(i => i.item_key == "700101").Sum(i => i.item_num));
                Assert.Equal(1, me.Items.Where(i => i.item_key == "700102").Sum(i => i.item_num));
            }

            // Goes back from fusion to the slotting tab, picks a gem, then chooses the first
            // hero's first slot.
            Run("click " + Gem + "Fusion/TopLeft/btnBack", "click " + Gem + "All/button_3", "click " + Gem + "Fusion/left_2/tab/1",
                "click " + Gem + "Fusion/right_2/btn_1", "click " + Gem + "Fusion/middle/item_1/btn_1");
            Assert.Contains("titleName label=\"见习剑士\"", Run("show " + Gem + "Fusion/right_4"));
            Assert.Contains("name label=\"红晶石", Run("click " + Gem + "Fusion/right_4/btn_1", "show " + Gem + "Fusion/right_4/bar_1"));
            lock (w)
            {
                // set_type 1 is the hero's first slot. The type-6 count falls from 2 gems to 1
                // because the set gem leaves the bag.
                Assert.Contains(me.Heroes.Find(h => h.card_key == "50401").gems, g => g.set_type == 1);
                Assert.Equal(1, me.Items.Where(i => i.item_type == 6).Sum(i => i.item_num));
            }
        });
    }

    /// <summary>Too little gold for a team: the server refuses, takes nothing and the team stays locked.</summary>
    [Fact]
    public void TeamUnlockWithoutGoldIsRefused()
    {
        Play((w, me) =>
        {
            OpenExplore();
            Run("click " + Explore + "Main/slots/2/slot_add", "click " + Explore + "Popup_lanwei/btn_g");
            Assert.Contains("slot_add", Run("show " + Explore + "Main/slots/2"));
            // Gold is 500, below the 1000 price, so the server refuses. Gold stays 500 and
            // Teams[1].status stays 0.
            lock (w) { Assert.Equal(500, me.Gold); Assert.Equal(0, me.Gem.Teams[1].status); }
        }, (_, me) => me.Gold = 500);
    }
    /// <summary>A first visit builds the tower for the material chosen; a hero and the box placed on a point make the defence saved.</summary>
    [Fact]
    public void TowerBuiltAndDefenceSaved()
    {
        Play((w, me) =>
        {
            Run("call " + Base + "MainUIPanel OnTower", "click " + Tower + "Popup_1/item_1");
            // The material chosen is the one item_1 offers. The dialog text names it and the
            // server records it as MaterialType 1.
            Assert.Contains("Label_2 label=\"Lv1\"", Run("click " + Tower + "确定选择力量徽章作为高塔的产出吗？/btns/btn_ok", "show " + Tower + "MainPanel/left/output"));
            lock (w) { Assert.Equal(1, me.Tower.Lv); Assert.Equal(1, me.Tower.MaterialType); }

            // Order matters here: pick point 1 of map 1, field hero 50102 through the formation,
            // then put the box on that same point.
            Run("click " + Tower + "MainPanel/left/btn_1", "click " + Tower + "mapParent/Map_1/1",
                "click " + Tower + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50102", "call " + Tower + "UI_Formation HideSelf",
                "click " + Tower + "mapParent/Map_1/1/box1");
            Assert.Contains("0 sprite=dian_green", Run("show " + Tower + "mapParent/Map_1/1"));
            Assert.Contains("num label=\"1/1\"", Run("show " + Tower + "TopRight/box"));
            // The saved tip is shown under the tower screen, so the check reads the whole screen.
            Assert.Contains("防守阵容已保存", Run("call " + Tower + " SaveConfig", "show " + Tower));
            lock (w)
            {
                var point = me.Tower.Points.Single(o => o.id == 1);
                // heroid_list holds the hero id as a string, and with one hero fielded it has no
                // separator.
                Assert.Equal(me.Heroes.Find(h => h.card_key == "50102").heroid.ToString(), point.heroid_list);
                Assert.Equal(1, point.box);
                Assert.Equal(1, me.Tower.Saved);
            }
        });
    }

    /// <summary>The rival's level 1 tower: a weak hero and a box on point 1, two hours of output stored.</summary>
    static void Rival(World w)
    {
        var rival = w.Players.Find(o => o.Name == "Rival");
        Built(rival, 2);
        // Points[0] is point id 1, because Built adds that point first. Setting its ce to 500
        // makes it the weak defender the raid expects.
        rival.Tower.Points[0].ce = 500;
    }

    static void Built(Player me, int hoursAgo)
    {
        // GainFrom goes back hoursAgo hours, which makes the store hold that much output when the
        // client asks. Saved = 1 marks the defence as already saved.
        me.Tower.Lv = 1; me.Tower.MaterialType = 1; me.Tower.Saved = 1; me.Tower.GainFrom = World.Now - 3600 * hoursAgo;
        // Point 1 carries the player's first hero and the box. Points 0, 2 and 3 are added with no
        // hero, so the raid's road and exit points have nothing to beat.
        me.Tower.Points.Add(new TowerState.Point { id = 1, box = 1, heroid_list = me.Heroes[0].heroid.ToString(), card_key_list = me.Heroes[0].card_key, ce = me.Heroes[0].ce });
        me.Tower.Points.AddRange(new[] { 0, 2, 3 }.Select(id => new TowerState.Point { id = id }));
    }

    /// <summary>
    /// Only item_type 1 stacks of the key are counted, so gems or other kinds sharing a key are
    /// left out.
    /// </summary>
    static int Held(Player p, string key) => p.Items.Where(i => i.item_key == key && i.item_type == 1).Sum(i => i.item_num);

    /// <summary>An hour's output collected from the store, a tech raised with gold and material, and the tower raised a level for gold.</summary>
    [Fact]
    public void TowerStoreCollectedTechAndLevelRaised()
    {
        Play((w, me) =>
        {
            int stones = Held(me, "1301");
            Run("call " + Base + "MainUIPanel OnTower", "click " + Tower + "MainPanel/left/btn_2");
            // One hour at level 1 stores 60 of the store's 100 capacity.
            Assert.Contains("stock label=\"60/100\"", Run("show " + Tower + "OutputPanel/left"));
            Assert.Contains("num label=\"60\"", Run("click " + Tower + "OutputPanel/right_1/btn", "show " + Tower + "Popup_4/item"));
            lock (w) Assert.Equal(stones + 60, Held(me, "1301"));

            Run("click " + Tower + "OutputPanel/left/btns/btn_tech", "click " + Tower + "OutputPanel/right_2/btn");
            Assert.Contains("Lv label=\"Lv1/5\"", Run("show " + Tower + "OutputPanel/right_2/tech_1/1"));
            // The tech costs 1000 gold (60000 → 59000) and 10 material, so the +60 collected
            // becomes +50.
            lock (w) { Assert.Equal(1, me.Tower.Tech["1_1"]); Assert.Equal(59000, me.Gold); Assert.Equal(stones + 50, Held(me, "1301")); }

            // Raising the tower to level 2 costs 2000 gold: 59000 → 57000. The line after checks
            // that the client's own PlayerData agrees.
            Run("click " + Tower + "OutputPanel/left/btns/btn_3", "click " + Tower + "OutputPanel/left/btns/btn_1", "click " + Tower + "花费2000金币将高塔升到2级？/btns/btn_ok");
            Assert.Contains("Lv label=\"Lv2\"", Run("show " + Tower + "OutputPanel/left"));
            lock (w) { Assert.Equal(2, me.Tower.Lv); Assert.Equal(57000, me.Gold); }
            Assert.Equal(57000, PlayerData.Instance.gold);
        }, (_, me) => Built(me, 1));
    }

    /// <summary>A tech asks for more of the tower's material than the bag holds: the server refuses and takes no gold.</summary>
    [Fact]
    public void TowerTechWithoutMaterialIsRefused()
    {
        Play((w, me) =>
        {
            Run("call " + Base + "MainUIPanel OnTower", "click " + Tower + "MainPanel/left/btn_2",
                "click " + Tower + "OutputPanel/left/btns/btn_tech", "click " + Tower + "OutputPanel/right_2/btn");
            Assert.Contains("Lv label=\"Lv0/5\"", Run("show " + Tower + "OutputPanel/right_2/tech_1/1"));
            // Every 1301 stack is removed before launch, so the tech is refused. Tech has no "1_1"
            // key and gold stays 60000.
            lock (w) { Assert.False(me.Tower.Tech.ContainsKey("1_1")); Assert.Equal(60000, me.Gold); }
        }, (_, me) => { Built(me, 0); me.Items.RemoveAll(i => i.item_key == "1301"); });
    }

    /// <summary>A raid: the search finds the rival's tower, a hero beats its defended point (power decided on the client), the road and the exit follow, and the box, gold and half the rival's store come home.</summary>
    [Fact]
    public void TowerRaidWinsRivalsStore()
    {
        Play((w, me) =>
        {
            Player rival;
            // The rival is changed under the lock once the game has started, so only the
            // server-side state the search reads is affected.
            lock (w) { Rival(w); rival = w.Players.Find(o => o.Name == "Rival"); }
            int stones = Held(me, "1301");
            Run("call " + Base + "MainUIPanel OnTower", "click " + Tower + "MainPanel/right/2/btn");
            Assert.Contains("name label=\"Rival\"", Run("show " + Tower + "Popup_5/Item_1"));
            Assert.Contains("light", Run("click " + Tower + "Popup_5/Item_1/btn_1", "show " + Tower + "mapParent/Map_1/1"));
            Assert.Contains("battle label=\"500\"", Run("click " + Tower + "mapParent/Map_1/1", "show " + Tower + "Popup_VS/Red"));
            Run("click " + Tower + "Popup_VS/Bottom/btn_2", "click " + Tower + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50102", "call " + Tower + "UI_Formation HideSelf");
            // The blue side's 1200 is the client's figure for hero 50102, above the defender's
            // 500.
            Assert.Contains("battle label=\"1200\"", Run("show " + Tower + "Popup_VS/Blue"));
            Assert.Contains("num label=\"1/1\"", Run("click " + Tower + "Popup_VS/Bottom/btn_1", "wait 3", "show " + Tower + "Popup_win_1"));
            // Points 2 and 3 have no hero, so clicking them walks the road and the exit. Each win
            // popup is closed first.
            Run("click " + Tower + "Popup_win_1/black", "click " + Tower + "mapParent/Map_1/2", "click " + Tower + "Popup_win_1/black", "click " + Tower + "mapParent/Map_1/3");
            Assert.Contains("num label=\"1/1\"", Run("show " + Tower + "Popup_win_2"));
            lock (w)
            {
                // The raid takes 4 fights, one for each point visited.
                Assert.Equal(4, me.Tower.FightingTms);
                // 100 gold comes home. The rival's two hours would give 120, but the store is
                // capped at 100, so half of it (50) moves to the raider and 50 stays with the
                // rival.
                Assert.Equal(60100, me.Gold);
                Assert.Equal(stones + 50, Held(me, "1301"));
                Assert.Equal(50, GameServer.Commands.TowerGem.Stored(rival.Tower));
                Assert.Equal(me.Name, rival.Tower.Defends.Single().playername);
            }
        }, (_, me) => { Built(me, 0); me.Tower.Lv = 2; });
    }

    /// <summary>With the box and king techs: the ready box opened, a hero made attack king, and the tower turned to another material (its store going to the bag).</summary>
    [Fact]
    public void TowerBoxKingAndMaterialChange()
    {
        Play((w, me) =>
        {
            int stones = Held(me, "1301");
            Run("call " + Base + "MainUIPanel OnTower", "click " + Tower + "MainPanel/left/btn_2");
            // Tech "1_5" is given in the seed, which is what makes the box show as ready to open
            // here.
            Assert.Contains("num label=\"可开启\"", Run("show " + Tower + "OutputPanel/right_1/box"));
            Assert.Contains("num label=\"08:00:00\"", Run("click " + Tower + "OutputPanel/right_1/box", "show " + Tower + "OutputPanel/right_1/box"));
            // Opening the box gives 800 gold, 10 diamonds and 2 of material 1302, so the count
            // goes from 3 to 5. The countdown then restarts at eight hours.
            lock (w) { Assert.Equal(60800, me.Gold); Assert.Equal(310, me.SysJewel); Assert.Equal(3 + 2, Held(me, "1302")); }

            // Tech "4_5" is seeded as well, and that makes the attack king selectable. It is set
            // to the hero 50102 picked in the formation.
            Run("click " + Tower + "OutputPanel/left/btns/btn_tech", "click " + Tower + "OutputPanel/right_2/tech_1/5", "click " + Tower + "OutputPanel/right_2/btn_2",
                "click " + Tower + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50102", "call " + Tower + "UI_Formation HideSelf");
            Assert.Contains("label_2 label=\"1200\"", Run("show " + Tower + "OutputPanel/right_2/ACE"));
            lock (w) Assert.Equal("50102", me.Tower.AttackKing.card_key);

            Run("click " + Tower + "OutputPanel/left/btns/btn_3", "click " + Tower + "OutputPanel/right_1/btn_2_red");
            Assert.Contains("Label label=\"进阶石\"", Run("show " + Tower + "Popup_6/3"));
            Run("click " + Tower + "Popup_6/3", "click " + Tower + "Popup_6/btn", "click " + Tower + "确定将产出从强化石改为进阶石吗？/btns/btn_ok");
            Assert.Contains("ItemIcon texture=1303", Run("show " + Tower + "MainPanel/left/output"));
            // Changing to material 3 empties the old store into the bag. After one hour at level 4
            // that is 240 of 1301.
            lock (w) { Assert.Equal(3, me.Tower.MaterialType); Assert.Equal(stones + 240, Held(me, "1301")); }
        }, (_, me) => { Built(me, 1); me.Tower.Lv = 4; me.Tower.Tech["1_5"] = 1; me.Tower.Tech["4_5"] = 1; });
    }

    /// <summary>From tower level 4 (the seeded keeper01), in the world's league season, the league screen ranks the towers, its reward popup lists the rank rewards, and its shop sells for league coins.</summary>
    [Fact]
    public void TowerLeagueRanksTowersAndShopSells()
    {
        // keeper01 is the world's seeded account with a level-4 tower. seed gives it 500 league
        // coins before launch.
        TestGame.Play("keeper01", (w, me) =>
        {
            Run("call " + Base + "MainUIPanel OnTower", "click " + Tower + "MainPanel/right/1/btn");
            Assert.Contains("Label_1 label=\"1st\"", Run("show " + Tower + "TowerSeason/CurrentRank"));
            Assert.Contains("name label=\"Veteran\"", Run("show " + Tower + "TowerSeason/Scroll View/wrap"));
            Assert.Contains("rankSp sprite=3rd", Run("click " + Tower + "TowerSeason/CurrentRank/i_btn", "show " + Tower + "TowerSeasonAward/Scroll View/wrap"));
            Run("click " + Tower + "TowerSeasonAward/black");
            Assert.Contains("Label label=\"联盟商店\"", Run("click " + Tower + "TowerSeason/btn_1", "show " + Tower + "UI_Shop/rightbox/bg"));
            Assert.Contains("value label=\"400\"", Run("click " + Tower + "UI_Shop/leftbox/btn", "show " + Tower + "ResourcesBar"));
            // The shop item costs 100 coins (500 → 400) and puts a 1106 stack with a positive
            // count in the bag.
            lock (w) { Assert.Equal(400, me.TowerCoin); Assert.Contains(me.Items, i => i.item_num > 0 && i.item_key == "1106"); }
        }, seed: me => me.TowerCoin = 500);
    }
}
