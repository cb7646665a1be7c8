/*
 * Tests for the hero card screens, driven end to end through the engine host. Each test logs in as
 * tester01 with Play, drives the client with Commands.Run ("call" invokes a method on a UI object,
 * "click" presses a path, "type" fills an input, "show" returns the rendered text under a path),
 * and asserts on that text. It then takes the lock on the world and checks that the server state
 * agrees with what the screen showed. Most tests go through OpenSwordsman and Swordsman, so they
 * all depend on the same seeded hero and its card sort order.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// xUnit runs tests in the same collection one at a time, so these tests never overlap with
/// GuildTests on the shared engine.
/// </summary>
[Collection("engine")]
public class HeroesTests
{

    readonly ITestOutputHelper output;
    public HeroesTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>From the start to the main city as the seasoned tester account (level 12, spare cards, materials, one piece of equipment), then the job.</summary>
    static void Play(Action<GameServer.World, GameServer.Player> job) => TestGame.Play("tester01", job);

    /// <summary>
    /// Prefix for a card cell in the list: a child index such as "2" is appended to pick a card by
    /// its position.
    /// </summary>
    const string Grid = TestGame.Base + "UI_CardPackage/CardPackageList/Scroll View/Grid/0/";
    /// <summary>
    /// Prefix for the card detail screen; its panels are addressed by appending their subpaths.
    /// </summary>
    const string Detail = TestGame.Base + "UI_CardDetail/";

    /// <summary>Opens the card list and the detail of its third card (the level 8 swordsman: cards sort by colour, then power).</summary>
    static void OpenSwordsman()
    {
        Commands.Run("call " + TestGame.Main + " OnCard");
        // Child "2" is the third cell because indices start at 0; the assertion below fails if the
        // sort order changes.
        Commands.Run("click " + Grid + "2");
        Assert.Contains("name label=\"见习剑士\"", Commands.Run("show " + Detail + "InfoPanel/title"));
    }

    /// <summary>
    /// Runs under the world lock; callers that already hold it re-enter it, which Monitor allows.
    /// List.Find returns null if the hero is missing, so a later property read throws and fails the
    /// test.
    /// </summary>
    static GameServer.Hero Swordsman(GameServer.World w, GameServer.Player me) { lock (w) return me.Heroes.Find(h => h.card_key == "50401"); }

    [Fact]
    public void CardListFiltersSortsAndOpensDetail()
    {
        Play((w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnCard");
            string list = Commands.Run("show " + Grid);
            Assert.Contains("icon texture=50102", list);
            Assert.Contains("lv label=\"Lv.8\"", list);
            // Opens the filter popup, picks a job toggle and two sort toggles, then applies them;
            // the list must then show the descending-level sort label and drop the 50102 card.
            Commands.Run("click " + TestGame.Base + "UI_CardPackage/CardPackageList/screenBtn");
            Commands.Run("click " + TestGame.Base + "UI_CardPackage/CardPackageList/PopupPanel/Job/Toggle_3");
            Commands.Run("click " + TestGame.Base + "UI_CardPackage/CardPackageList/PopupPanel/Left/Toggle_1");
            Commands.Run("click " + TestGame.Base + "UI_CardPackage/CardPackageList/PopupPanel/Left/Toggle_2");
            Commands.Run("click " + TestGame.Base + "UI_CardPackage/CardPackageList/PopupPanel/done_btn");
            list = Commands.Run("show " + TestGame.Base + "UI_CardPackage/CardPackageList");
            Assert.Contains("label=\"以等级降序排序\"", list);
            Assert.DoesNotContain("texture=50102", list);
            // Back from the list shows the account level 12, not the level of any card.
            Commands.Run("click " + TestGame.Base + "UI_CardPackage/CardPackageList/bottomRightPanel/backBtn");
            Assert.Contains("lv label=\"12\"", Commands.Run("show " + TestGame.Base + "UI_CardPackage/info"));
            Commands.Run("click " + TestGame.Base + "UI_CardPackage/Right/CardListBtn");
            // After reopening, the first cell must open a detail at level 8, the swordsman's
            // level.
            Commands.Run("click " + Grid + "0");
            Assert.Contains("strLevel label=\"8\"", Commands.Run("show " + Detail + "InfoPanel"));
        });
    }

    [Fact]
    public void DetailStepsToNextCardAndShowsBonds()
    {
        Play((w, me) =>
        {
            OpenSwordsman();
            string info = Commands.Run("show " + Detail + "InfoPanel");
            Assert.Contains("battlePoint label=\"800\"", info);
            Assert.Contains("Green value=0.31", info);
            // Next and then previous must land on the same card, which checks that stepping is
            // symmetric.
            Commands.Run("call " + Detail + "CardBasePanel OnCardNext");
            Assert.DoesNotContain("见习剑士", Commands.Run("show " + Detail + "InfoPanel/title"));
            Commands.Run("call " + Detail + "CardBasePanel OnCardPrev");
            Assert.Contains("name label=\"见习剑士\"", Commands.Run("show " + Detail + "InfoPanel/title"));
            Commands.Run("call " + Detail + " OnBonds");
            string bonds = Commands.Run("show " + Detail + "BondsPanel/Grid/cell_0");
            Assert.Contains("name label=\"森林弓手\"", bonds);
            Assert.Contains("Rate label=\"36%\"", bonds);
        });
    }

    [Fact]
    public void LevelUpEatsAutoPickedCards()
    {
        Play((w, me) =>
        {
            OpenSwordsman();
            Commands.Run("call " + Detail + " OnLevel");
            // Button_1 auto-picks feed cards and fills in the gold price; Button_2 submits and a
            // confirm dialog follows.
            Commands.Run("click " + Detail + "LevelUpPanel/BottomRight/Button_1");
            Assert.Contains("Pirce label=\"600\"", Commands.Run("show " + Detail + "LevelUpPanel"));
            Commands.Run("click " + Detail + "LevelUpPanel/BottomRight/Button_2");
            TestGame.Confirm(Detail);
            string panel = Commands.Run("show " + Detail + "LevelUpPanel");
            // With 600 gold spent, the test expects 60000 - 600 = 59400 left, all spare cards
            // gone, and the hero one level up with 110 of 720 exp.
            Assert.Contains("lvCur label=\"9\"", panel);
            Assert.Contains("EXPnumber label=\"110/720\"", panel);
            lock (w)
            {
                Assert.Equal(9, Swordsman(w, me).lv);
                Assert.Empty(me.Cards);
                Assert.Equal(60000 - 600, me.Gold);
            }
        });
    }

    [Fact]
    public void LevelUpRefusedWithoutGoldKeepsCards()
    {
        Play((w, me) =>
        {
            OpenSwordsman();
            Commands.Run("call " + Detail + " OnLevel");
            // Submit is pressed once before the auto-pick, then again after gold is cut to 100, so
            // the 600 price can no longer be paid.
            Commands.Run("click " + Detail + "LevelUpPanel/BottomRight/Button_2");
            Commands.Run("click " + Detail + "LevelUpPanel/BottomRight/Button_1");
            // Gold is changed straight on the world under its lock, after the client has shown the
            // price.
            lock (w) me.Gold = 100;
            Commands.Run("click " + Detail + "LevelUpPanel/BottomRight/Button_2");
            TestGame.Confirm(Detail);
            Assert.Contains("lvCur label=\"8\"", Commands.Run("show " + Detail + "LevelUpPanel"));
            // A bare "show" searches the whole scene, because the tip may not sit under the detail
            // screen.
            Assert.Contains("金币不足", Commands.Run("show"));
            lock (w)
            {
                Assert.Equal(8, Swordsman(w, me).lv);
                // All 6 card copies must survive the refused level-up.
                Assert.Equal(6, me.Cards.Sum(c => c.card_num));
            }
        });
    }

    [Fact]
    public void StarUpTakesACopyAndGivesTheSkin()
    {
        Play((w, me) =>
        {
            OpenSwordsman();
            Commands.Run("call " + Detail + " OnStar");
            // The star-up cost is read from the source panel before the button is pressed.
            Assert.Contains("Num label=\"1000\"", Commands.Run("show " + Detail + "EvolutionPanel/SourceInfo"));
            Commands.Run("click " + Detail + "EvolutionPanel/BottomRight/Button");
            // Star count is taken by counting "star_small" matches in the rendered star row, so 2
            // means exactly two star sprites.
            Assert.Equal(2, Regex.Matches(Commands.Run("show " + Detail + "CardBasePanel/Star"), "star_small").Count);
            Assert.Contains("hero texture=5040101", Commands.Run("show " + TestGame.Base + "util_card_show"));
            lock (w)
            {
                Assert.Equal(2, Swordsman(w, me).star);
                // Star-up consumes a copy: 2 copies must remain afterwards, and one skin 5040101
                // must be added.
                Assert.Equal(2, me.Cards.Find(c => c.card_key == "50401").card_num);
                Assert.Equal(1, GameServer.Commands.Heroes.Count(me, "5040101", GameServer.Commands.Heroes.Skin));
            }
        });
    }

    [Fact]
    public void RankItemsComposedPutOnAndRankedUp()
    {
        Play((w, me) =>
        {
            OpenSwordsman();
            Commands.Run("call " + Detail + " OnRank");
            // The first rank-up needs no items and takes rank_lv to 1; the items below are for the
            // next rank.
            Commands.Run("call " + Detail + "RankUpPanel OnRankup");
            lock (w) Assert.Equal(1, Swordsman(w, me).rank_lv);
            Commands.Run("call " + Detail + "RankUpPanel OnEquipAll");
            // Slot 5 is still empty after equip-all, so clicking it opens the compose popup, which
            // shows 4 owned of the 2 needed.
            Commands.Run("call " + Detail + "RankUpPanel/slots/5 OnSlotClick");
            Assert.Contains("num label=\"4/2\"", Commands.Run("show " + Detail + "PopupRank/Right/tag_4/mats"));
            Commands.Run("click " + Detail + "PopupRank/Right/tag_4/btn_1");
            Commands.Run("click " + Detail + "PopupRank/Left/btn");
            // After the second rank-up every slot's load is back to 0, and material 1100 drops
            // from 4 to 4 - 2 = 2 through the compose.
            Commands.Run("call " + Detail + "RankUpPanel OnRankup");
            string panel = Commands.Run("show " + Detail + "RankUpPanel");
            Assert.Contains("Title label=\"军衔：绿\"", panel);
            Assert.Contains("texture=1206", panel);
            lock (w)
            {
                var h = Swordsman(w, me);
                Assert.Equal(2, h.rank_lv);
                Assert.All(h.ranks, r => Assert.Equal(0, r.load));
                Assert.Equal(2, GameServer.Commands.Heroes.Count(me, "1100", GameServer.Commands.Heroes.Material));
            }
        });
    }

    [Fact]
    public void SkillUpThenUpAllToTheRankCap()
    {
        Play((w, me) =>
        {
            OpenSwordsman();
            Commands.Run("call " + Detail + " OnSkill");
            // A single skill-up takes the first skill from 1 to 2 of 5; Button_1 then raises it to
            // the cap of 5 in one go.
            Commands.Run("click " + Detail + "SkillPanel/skillList/btn");
            Assert.Contains("lv label=\"Lv.2/5\"", Commands.Run("show " + Detail + "SkillPanel/skillList/skillicon"));
            Commands.Run("click " + Detail + "SkillPanel/BottomRight/Button_1");
            Assert.Contains("lv label=\"Lv.5/5\"", Commands.Run("show " + Detail + "SkillPanel/skillList/skillicon"));
            // Another click past the cap with no books left must show the shortage tip, and skill
            // book 410000 must be at 0.
            Commands.Run("click " + Detail + "SkillPanel/skillList/btn");
            Assert.Contains("您的技能书不足", Commands.Run("show"));
            lock (w)
            {
                Assert.Equal(5, Swordsman(w, me).skills[0].skilllv);
                Assert.Equal(0, GameServer.Commands.Heroes.Count(me, "410000", GameServer.Commands.Heroes.Material));
            }
        });
    }

    [Fact]
    public void EquipmentPutOnLevelledAndTakenOff()
    {
        Play((w, me) =>
        {
            OpenSwordsman();
            Commands.Run("click " + Detail + "InfoPanel/equip/eqp1");
            Assert.Contains("icon texture=2002", Commands.Run("show " + Detail + "ChooseEquipment/Choose/library/equips"));
            Commands.Run("click " + Detail + "ChooseEquipment/Choose/library/equips/Scroll View/WrapContent/0/Button");
            Assert.Contains("icon texture=2001", Commands.Run("show " + Detail + "InfoPanel/equip/eqp1"));
            Commands.Run("click " + Detail + "InfoPanel/equip/eqp1");
            // Two level-ups take the equipment to Lv.2; the world's copy on the hero must agree
            // before it is unloaded.
            Commands.Run("call " + Detail + "EquipLevelUP OnLevelUp");
            Commands.Run("call " + Detail + "EquipLevelUP OnLevelUp");
            Assert.Contains("Label_2 label=\"Lv.2\"", Commands.Run("show " + Detail + "EquipLevelUP/Left"));
            lock (w) Assert.Equal(2, Swordsman(w, me).equips.Single().eqplv);
            Commands.Run("call " + Detail + "EquipLevelUP OnUnload");
            // The unload dialog is found by its own message text, used as its object name, and its
            // OK button is pressed.
            Commands.Run("click " + Detail + "卸下装备需要100金币，确定吗？/btns/btn_ok");
            lock (w)
            {
                Assert.Empty(Swordsman(w, me).equips);
                Assert.Equal(2, me.Equips.Find(e => e.eqp_key == "2001").eqp_lv);
                // Gold must be down by 200 for the two level-ups plus 100 for the unload, and the
                // equipment must keep level 2 after going back to the bag.
                Assert.Equal(60000 - 200 - 100, me.Gold);
                Assert.Equal(16, GameServer.Commands.Heroes.Count(me, "1301", GameServer.Commands.Heroes.Material));
            }
        });
    }

    [Fact]
    public void TeamPickerSavesTheChangedTeam()
    {
        Play((w, me) =>
        {
            const string Stage = TestGame.Base + "UI_Map/UI_MapStage/";
            Commands.Run("call " + TestGame.Main + " gotoQuest");
            Commands.Run("wait 2");
            Commands.Run("click " + TestGame.Base + "UI_Map/Panel/map/1-1/1/node");
            Commands.Run("call " + Stage + " OnChangeTeam");
            // The stage's team starts full at 4 of 4.
            Assert.Contains("Label_1 label=\"4/4\"", Commands.Run("show " + Stage + "UI_Formation/Buttom"));
            // The first press on tab 2 shows the mage list, which must hold card 50602; the second
            // press is made before 50602 is clicked off the team.
            Commands.Run("click " + Stage + "UI_Formation/Right/Taps/2");
            string mages = Commands.Run("show " + Stage + "UI_Formation/Buttom/Container/Scroll View/WrapContent");
            Assert.Contains("texture=50602", mages);
            Assert.DoesNotContain("type sprite=F1", mages);
            Commands.Run("click " + Stage + "UI_Formation/Right/Taps/2");
            Commands.Run("click " + Stage + "UI_Formation/Buttom/Container/Scroll View/WrapContent/50602");
            // Removing the hero drops the count to 3 of 4.
            Assert.Contains("Label_1 label=\"3/4\"", Commands.Run("show " + Stage + "UI_Formation/Buttom"));
            // Closing the picker is what saves the team; formation 1 in the world must then hold 3
            // heroes without 50602.
            Commands.Run("call " + Stage + "UI_Formation HideSelf");
            Assert.DoesNotContain("texture=50602", Commands.Run("show " + Stage + "yellow_window/Team/box/grid"));
            lock (w)
            {
                var team = me.FormationHeroes(1);
                Assert.Equal(3, team.Count);
                Assert.DoesNotContain(team, h => h.card_key == "50602");
            }
        });
    }

    [Fact]
    public void SkinFromStarUpIsWornFromTheLibrary()
    {
        Play((w, me) =>
        {
            const string Library = TestGame.Base + "UI_Library/Library/Profiles/";
            OpenSwordsman();
            Commands.Run("call " + Detail + " OnStar");
            Commands.Run("click " + Detail + "EvolutionPanel/BottomRight/Button");
            // Backs out of the detail and the card screen to the main city, then opens the
            // library.
            Commands.Run("call " + Detail + "CardBasePanel OnBack");
            Commands.Run("call " + TestGame.Base + "UI_CardPackage OnBack");
            Commands.Run("call " + TestGame.Main + " OnLibrary");
            Commands.Run("click " + TestGame.Base + "UI_Library/Library/Main/Entry/1");
            // Library card (3) must be the swordsman, since the skin chosen under it is checked
            // against the swordsman's skin_id.
            Commands.Run("click " + Library + "Cards/Grid/card (3)");
            Commands.Run("click " + Library + "Character/dressBtn");
            Commands.Run("click " + Library + "Dressup/Scroll View/WrapContent/1");
            Commands.Run("click " + Library + "Dressup/btn_1");
            Assert.Contains("title label=\"见习剑士·礼服\"", Commands.Run("show " + Library + "Dressup"));
            // 5040101 is the skin key that the star-up card show displayed as its texture.
            lock (w) Assert.Equal(5040101, Swordsman(w, me).skin_id);
        });
    }
}
