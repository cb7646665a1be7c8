using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

[Collection("engine")]
public class LibraryTests
{
    const string Lib = Base + "UI_Library/";
    const string Entry = Lib + "Library/Main/Entry/";
    const string Cards = Lib + "Library/Profiles/";
    const string Avg = Lib + "PrefabAVG_jp/";

    /// <summary>Opens the library from the main city and one of its entries.</summary>
    static void Open(string entry)
    {
        Commands.Run("call " + Main + " OnLibrary");
        Commands.Run("click " + Entry + entry);
    }

    /// <summary>Opens the card library and the swordsman's page (the fourth card: cards sort by colour, then number).</summary>
    static void OpenSwordsman()
    {
        Open("1");
        Commands.Run("click " + Cards + "Cards/Grid/card (3)");
    }

    /// <summary>The card library: owned cards by picture and name, the others hidden; a card's page and its skins.</summary>
    [Fact]
    public void CardLibraryShowsCardsDetailVoiceAndSkins()
    {
        Play("tester01", (w, me) =>
        {
            Open("1");
            string grid = Commands.Run("show " + Cards + "Cards/Grid");
            Assert.Contains("hero texture=50102", grid);
            Assert.Contains("num label=\"???\"", grid);
            Commands.Run("click " + Cards + "Cards/Grid/card (3)");
            string page = Commands.Run("show " + Cards + "Character");
            Assert.Contains("name label=\"  见习剑士\"", page);
            Assert.Contains("CharacterTexture texture=50401_a", page);
            Commands.Run("click " + Cards + "Character/dressBtn");
            string skins = Commands.Run("show " + Cards + "Dressup/Scroll View/WrapContent");
            Assert.Contains("hero texture=5040101", skins);
            Commands.Run("click " + Cards + "Dressup/Scroll View/WrapContent/2");
            Assert.Contains("title label=\"见习剑士·夏日\"", Commands.Run("show " + Cards + "Dressup"));
        });
    }

    /// <summary>A skin needs the hero's stars: below them the library tips and asks nothing, and the hero keeps its skin.</summary>
    [Fact]
    public void SkinAboveTheHerosStarsIsRefused()
    {
        Play("tester01", (w, me) =>
        {
            OpenSwordsman();
            Commands.Run("click " + Cards + "Character/dressBtn");
            Commands.Run("click " + Cards + "Dressup/Scroll View/WrapContent/1");
            Commands.Run("click " + Cards + "Dressup/btn_1");
            Assert.NotNull(EngineHost.FindPath(Lib + "星数不足"));
            lock (w) Assert.Equal(0, me.Heroes.Find(h => h.card_key == "50401").skin_id);
        });
    }

    /// <summary>A card's personal story ("50401_7"): its first stage plays its lines, then legend_stage marks it and legend_award gives its gold.</summary>
    [Fact]
    public void PersonalStoryPlaysAndGivesItsAward()
    {
        Play("tester01", (w, me) =>
        {
            int gold; lock (w) gold = me.Gold;
            OpenSwordsman();
            Commands.Run("click " + Cards + "Character/biography/btn");
            const string Story = Cards + "Character/PopupStory/";
            string stages = Commands.Run("show " + Story + "Scroll View/Table");
            Assert.Contains("Name label=\"见习的一天\"", stages);
            Assert.Contains("TitleLabel label=\"通关第一章主线第1关后解锁\"", stages);
            Commands.Run("click " + Story + "Scroll View/Table/0/tween/btn");
            Assert.Contains("Content label=\"今天也要努力训练。\"", Commands.Run("show " + Avg + "dialogue"));
            Commands.Run("call " + Avg + "bg Next");
            Assert.Contains("Content label=\"我陪你一起。\"", Commands.Run("show " + Avg + "dialogue"));
            Commands.Run("call " + Avg + "bg Next");
            Assert.Contains("label=\"800\"", Commands.Run("show " + Story + "BattleRewardPanel/grid_res"));
            lock (w)
            {
                var s = me.Library.Legends["50401_1"];
                Assert.Equal((1, 1), (s.story, s.award));
                Assert.Equal(gold + 800, me.Gold);
            }
        });
    }

    /// <summary>A personal story stage whose award was taken plays again without a second award.</summary>
    [Fact]
    public void ReplayedPersonalStoryGivesNoSecondAward()
    {
        Play("tester01", (w, me) =>
        {
            int gold; lock (w) gold = me.Gold;
            OpenSwordsman();
            Commands.Run("click " + Cards + "Character/biography/btn");
            Commands.Run("click " + Cards + "Character/PopupStory/Scroll View/Table/0/tween/btn");
            Commands.Run("call " + Avg + "bg Next");
            Commands.Run("call " + Avg + "bg Next");
            Assert.Null(EngineHost.FindPath(Avg));
            Assert.Null(EngineHost.FindPath(Cards + "Character/PopupStory/BattleRewardPanel"));
            lock (w) Assert.Equal(gold, me.Gold);
        }, seed: p => p.Library.Legends["50401_1"] = new GameServer.LibraryState.Stage { stageid = 1, story = 1, award = 1 });
    }

    /// <summary>The story replay: the chapters open to the player, a chapter's passed stages, and a stage's opening lines (Next, the log, Skip).</summary>
    [Fact]
    public void StoryReplayPlaysAPassedStagesLines()
    {
        Play("tester01", (w, me) =>
        {
            Open("2");
            const string Story = Lib + "Library/Story/";
            string maps = Commands.Run("show " + Story + "Maps");
            Assert.Contains("Label_2 label=\"序章\"", maps);
            Assert.Contains("Label_2 label=\"第一章\"", maps);
            Commands.Run("click " + Story + "Maps/WrapContent/1/SlicedSprite (Row Outline)");
            string stages = Commands.Run("show " + Story + "popup_1/Stages");
            Assert.Contains("Label label=\"1-1\"", stages);
            Commands.Run("click " + Story + "popup_1/Stages/WrapContent/0/box");
            Assert.Contains("Content label=\"这里就是第一章。\"", Commands.Run("show " + Avg + "dialogue"));
            Commands.Run("call " + Avg + "bg Next");
            Assert.Contains("Content label=\"前方有强敌。\"", Commands.Run("show " + Avg + "dialogue"));
            Assert.Contains("这里就是第一章。", Commands.Run("show " + Avg + "logPanel/Grid"));
            Commands.Run("call " + Avg + "TopRight/skip Skip");
            Assert.Null(EngineHost.FindPath(Avg));
        }, seed: p => p.Stage.Records["1_1_1"] = new GameServer.StageState.Record { Star = 3 });
    }

    /// <summary>A redeem code the world knows sends its goods by mail.</summary>
    [Fact]
    public void RedeemCodeSendsItsGoodsByMail()
    {
        Play("tester01", (w, me) =>
        {
            Open("5");
            Commands.Run("type " + Lib + "Library/Main/PopupPanel_3/Label_1 WELCOME100");
            Commands.Run("click " + Lib + "Library/Main/PopupPanel_3/btn_1");
            Assert.NotNull(EngineHost.FindPath(Lib + "兑换成功，奖励已发送至邮箱"));
            lock (w) Assert.Equal(100, me.Mails.Single(m => m.content == "WELCOME100").money.jewel);
        });
    }

    /// <summary>An empty redeem code is refused by the server's check: its message shows and no mail comes.</summary>
    [Fact]
    public void EmptyRedeemCodeIsRefused()
    {
        Play("tester01", (w, me) =>
        {
            int mails; lock (w) mails = me.Mails.Count;
            Open("5");
            Commands.Run("click " + Lib + "Library/Main/PopupPanel_3/btn_1");
            Assert.Contains("Invalid redeem code", Commands.Run("show " + Base));
            lock (w) Assert.Equal(mails, me.Mails.Count);
        });
    }

    /// <summary>The help list shows the help texts' titles; a title opens its text.</summary>
    [Fact]
    public void HelpListOpensAText()
    {
        Play("tester01", (w, me) =>
        {
            Open("14");
            const string Rows = Lib + "Library/Main/PopupPanel_help/Stages/WrapContent/";
            Assert.Contains("Label label=\"竞技场\"", Commands.Run("show " + Rows + "1"));
            Commands.Run("click " + Rows + "1/box");
            Assert.Contains("每天可以挑战五次\n赛季结束时按段位发放奖励", Commands.Run("show " + Lib + "help/panel").Replace("\r", ""));
        });
    }

    /// <summary>A personal story's battle stage, once the stage before it and main stage 1-1 are passed: the story battle with the stage's own
    /// team fights the stage's two waves in the battle scene, its win marks the stage and gives its award, and the library opens again at the card.</summary>
    [Fact]
    public void PersonalStoryBattleGivesItsAward()
    {
        Play("tester01", (w, me) =>
        {
            int gold; lock (w) gold = me.Gold;
            OpenSwordsman();
            Commands.Run("click " + Cards + "Character/biography/btn");
            Commands.Run("click " + Cards + "Character/PopupStory/Scroll View/Table/1/tween/btn");
            Commands.Run("wait 5");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Assert.NotNull(EngineHost.FindPath("UI Root/Camera/BattleScene/heroLayer/l_见习剑士"));
            Assert.NotNull(EngineHost.FindPath("UI Root/Camera/BattleScene/heroLayer/r_木盾卫兵"));
            Assert.Contains("Wave label=\"波次 1/2\"", Commands.Run("show UI Root/Camera/TopUI"));
            Commands.Run("wait 40");
            Assert.Contains("0 label=\"1000\"", Commands.Run("show UI Root/BattleRewardPanel/grid_res"));
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 5");
            Assert.Equal("Main", EngineHost.ActiveScene);
            Assert.Contains("name label=\"  见习剑士\"", Commands.Run("show " + Cards + "Character/title"));
            Commands.Run("call " + Lib + " OnBack");
            Assert.NotNull(EngineHost.FindPath(Cards + "Cards/Grid"));
            lock (w)
            {
                var s = me.Library.Legends["50401_2"];
                Assert.Equal((1, 1), (s.battle, s.award));
                Assert.Equal(gold + 1000, me.Gold);
            }
        }, seed: p =>
        {
            p.Stage.Records["1_1_1"] = new GameServer.StageState.Record { Star = 3 };
            p.Library.Legends["50401_1"] = new GameServer.LibraryState.Stage { stageid = 1, story = 1, award = 1 };
        });
    }

    /// <summary>The old account's award, which the world offers: taken once, its diamonds by mail, then its entry goes.</summary>
    [Fact]
    public void OldAccountAwardIsTakenOnce()
    {
        Play("tester01", (w, me) =>
        {
            Open("11");
            Assert.NotNull(EngineHost.FindPath(Lib + "领取成功"));
            Commands.Run("wait 1");
            Assert.DoesNotContain("11", Commands.Run("show " + Entry));
            lock (w) Assert.Equal((true, 100), (me.Library.SakuraAward, me.Mails.Last().money.jewel));
        });
    }
}
