using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

[Collection("engine")]
public class StoryTests
{
    const string Map = Base + "UI_Map/";
    const string Avg = Base + "PrefabAVG_jp(Clone)/";
    /// <summary>The story that a tutorial step opens beside the main panel's box.</summary>
    const string Story = Main + "/Guide/PrefabAVG_jp/";

    /// <summary>A stage's opening story (for a player past every tutorial and hint, as the world's players are): the dialog table's lines
    /// one by one (Next), the log of past lines, Skip ends it; it plays once per player.</summary>
    [Fact]
    public void StageOpeningStoryPlaysLinesAndEnds()
    {
        Play("tester01", (w, me) =>
        {
            Commands.Run("call " + Main + " gotoQuest");
            Commands.Run("wait 2");
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            string first = Commands.Run("show " + Avg + "dialogue");
            Assert.Contains("Name label=\"露露\"", first);
            Assert.Contains("Content label=\"这里就是第一章。\"", first);
            Commands.Run("call " + Avg + "bg Next");
            string second = Commands.Run("show " + Avg + "dialogue");
            Assert.Contains("Name label=\"艾琳\"", second);
            Assert.Contains("Content label=\"前方有强敌。\"", second);
            Assert.Contains("这里就是第一章。\n\n[FFCA03FF]艾琳[-]\n前方有强敌。", Commands.Run("show " + Avg + "logPanel/Grid").Replace("\r", ""));
            Commands.Run("call " + Avg + "TopRight/skip Skip");
            Assert.Null(EngineHost.FindPath(Avg));
            Commands.Run("click " + Map + "UI_MapStage/blackbg");
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            Assert.Null(EngineHost.FindPath(Avg));
        });
    }

    /// <summary>A new player (guide 10) goes from loading into the first battle "0_1_1", whose opening story plays its lines; its end lets the battle run.</summary>
    [Fact]
    public void NewPlayerTutorialStartsFirstBattleAfterItsStory()
    {
        Play("newhero21", (w, me) =>
        {
            const string Story = "UI Root/PrefabAVG_jp(Clone)/";
            Assert.Contains("Content label=\"醒醒，玩家" + me.Uid + "！敌人来了。\"", Commands.Run("show " + Story + "dialogue"));
            for (int i = 0; i < 6; i++) Commands.Run("call " + Story + "bg Next");
            Assert.Contains("Content label=\"上吧！\"", Commands.Run("show " + Story + "dialogue"));
            Assert.False(BattleSceneController.Instance.enabled);
            Commands.Run("call " + Story + "bg Next");
            Assert.Null(EngineHost.FindPath(Story));
            Assert.True(BattleSceneController.Instance.enabled);
            lock (w) Assert.Equal(("0_1_1", 10), (me.Stage.Fighting?.Key, me.Guide("main")));
        }, before: w => w.NewPlayerGuide = 10, newAccount: true, scene: "SceneBattle");
    }

    /// <summary>The tutorial through the first battle: each step's tip points at its target (the skill button, the clock) with the
    /// other buttons blocked, and a tap on the tip moves on; the skill step waits for the energy and its button; the won battle
    /// saves the next checkpoint (15) on the server and locally, and the reward leads on to the main city, where the tutorial's story goes on.</summary>
    [Fact]
    public void TutorialGuidesFirstBattleToItsEnd()
    {
        Play("newhero23", (w, me) =>
        {
            const string Tip = "UI Root/miniAVG_yindao(Clone)";
            const string Buttons = "UI Root/Camera/BattleScene/controlPanel/PrefHeroController(Clone)/";
            Commands.Run("call UI Root/PrefabAVG_jp(Clone)/TopRight/skip Skip");
            Assert.Contains("label=\"这是队员的技能按钮，能量蓄满后就能释放技能。\"", Commands.Run("show " + Tip));
            Assert.Contains("is disabled", Commands.Run("click " + Buttons + "Btn50602"));
            Commands.Run("click " + Tip);
            Assert.Contains("label=\"要在倒计时结束前击败所有敌人。\"", Commands.Run("show " + Tip));
            Commands.Run("click " + Tip);
            for (int i = 0; i < 30 && EngineHost.FindPath(Tip) == null; i++) Commands.Run("wait 1");
            Assert.Contains("label=\"能量满了，点击释放技能！\"", Commands.Run("show " + Tip));
            Assert.Contains("is disabled", Commands.Run("click " + Buttons + "Btn50602"));
            Assert.Equal("", Commands.Run("click " + Buttons + "Btn50102"));
            Assert.Null(EngineHost.FindPath(Tip));
            Commands.Run("wait 40");
            lock (w) Assert.Equal((15, null, true), (me.Guide("main"), me.Stage.Fighting, me.Stage.Records["0_1_1"].Star > 0));
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");
            Assert.Equal(("Main", 15), (EngineHost.ActiveScene, PlayerPrefs.GetInt("guide_key_step")));
            Assert.Contains("Content label=\"我们赢了！这是主城。\"", Commands.Run("show " + Story + "dialogue"));
        }, before: w => w.NewPlayerGuide = 10, newAccount: true, scene: "SceneBattle");
    }

    /// <summary>A player whose saved progress is past the first battle (15), with its gold, resumes from it: the main city, without the
    /// battle again, where the tutorial's story beside the main panel's box plays its ten lines with the other buttons blocked; then the
    /// tutorial leads to the card draw: the main panel's draw button, the first pool's free single draw (its request saves the
    /// next checkpoint, 20, on the server and locally), the animation's skip, the result's draw again (free, as the tutorial
    /// leads to it; it saves 30) and back, each the one target with a finger on it; back in the main city the next story plays.
    /// The draws gave the cards the team steps pick: they join the mage alone in the team for stage 1-1, whose fight the new
    /// swordsman's charge turns, throwing an enemy off the arena (the tutorial holds its fall with a tip); the win saves 70, and the
    /// second round of free draws (the next two cards and a copy of the mage) saves 90, 110 and 120. Then the hero screens (the mage
    /// from the carousel, its level tab and level-up, which feeds it a spare starter copy up to the player's level, 2 since 1-1: 140,
    /// its star tab and star-up, which takes the mage's copy: 150, back twice), stage 1-2's team picker (the first two cards out,
    /// the next two in from their class tabs: 180) and fight (two tips hold it; won: 190), and the squad's naming prompt, whose free
    /// name saves the tutorial's end, 500, before its last story.</summary>
    [Fact]
    public void SavedProgressResumesPastFirstBattle()
    {
        Play("newhero24", (w, me) =>
        {
            const string Draw = Base + "UI_CardDraw";
            const string Pool = Draw + "/DrawUI/Camera/UI_CardDraw/DrawPanel/Pubs/pub1_Shop_1/draw/BTNs/Button_1";
            const string Result = Draw + "/DrawUI/Camera/UI_CardDraw/DrawResult/PopopWindow_DrawOne/";
            Assert.Equal(15, PlayerPrefs.GetInt("guide_key_step"));
            Assert.Null(EngineHost.FindPath("UI Root/PrefabAVG_jp(Clone)"));
            Assert.Contains("Content label=\"我们赢了！这是主城。\"", Commands.Run("show " + Story + "dialogue"));
            for (int i = 0; i < 9; i++) Commands.Run("call " + Story + "bg Next");
            Assert.Contains("Content label=\"点击酒馆，开始招募。\"", Commands.Run("show " + Story + "dialogue"));
            Commands.Run("call " + Story + "bg Next");
            Assert.Null(EngineHost.FindPath(Story));
            Assert.NotNull(EngineHost.FindPath(Main + "/bar/finger"));
            Assert.Contains("is disabled", Commands.Run("click " + Main + "/Quest"));
            Commands.Run("click " + Main + "/bar");
            Commands.Run("call " + Main + "/bar OnCardDraw");
            Assert.NotNull(EngineHost.FindPath(Pool + "/finger"));
            Commands.Run("click " + Pool);
            Commands.Run("wait 3");
            lock (w) Assert.Equal((null, 20, 20), (me.Stage.Fighting, me.Guide("main"), PlayerPrefs.GetInt("guide_key_step")));
            Assert.NotNull(EngineHost.FindPath(Draw + "/DrawAni/skip/finger"));
            Commands.Run("click " + Draw + "/DrawAni/skip");
            Assert.NotNull(EngineHost.FindPath(Result + "btn_1/finger"));
            Commands.Run("click " + Result + "btn_1");
            Commands.Run("wait 3");
            lock (w) Assert.Equal((30, 30, 0), (me.Guide("main"), PlayerPrefs.GetInt("guide_key_step"), Jewels(w, me)));
            Commands.Run("click " + Draw + "/DrawAni/skip");
            Commands.Run("click " + Result + "btn_2");
            Assert.Contains("Content label=\"新伙伴来了！\"", Commands.Run("show " + Story + "dialogue"));

            const string Stage = Map + "UI_MapStage/", Tip = "UI Root/miniAVG_yindao(Clone)";
            Commands.Run("call " + Story + "TopRight/skip Skip");
            Commands.Run("click " + Main + "/Quest");
            Commands.Run("call " + Main + " gotoQuest");
            Commands.Run("wait 2");
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            Commands.Run("call " + Map + "PrefabAVG_jp/TopRight/skip Skip");
            Commands.Run("click " + Stage + "yellow_window/btn_4");
            Commands.Run("call " + Stage + " OnChangeTeam");
            foreach (var card in new[] { "30101", "30201" }) Commands.Run("click " + Stage + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + card);
            Assert.Contains("Label_1 label=\"3/3\"", Commands.Run("show " + Stage + "UI_Formation/Buttom"));
            Commands.Run("click " + Stage + "UI_Formation/black");
            Commands.Run("click " + Stage + "yellow_window/btn_2");
            Commands.Run("call " + Stage + "yellow_window/btn_2 onChallengeStage");
            const string Heroes = "UI Root/Camera/BattleScene/controlPanel/";
            string charge = Heroes + "PrefHeroController(Clone)#" + EngineHost.FindPath(Heroes).transform.Cast<Transform>().ToList().FindIndex(t => t.Cast<Transform>().Any(c => c.name == "Btn30101")) + "/Btn30101";
            for (int i = 0; i < 30 && EngineHost.FindPath(Tip) == null; i++) Commands.Run("click " + charge);
            Assert.Contains("label=\"敌人倒下了，继续战斗吧！\"", Commands.Run("show " + Tip));
            Commands.Run("click " + Tip);
            for (int i = 0; i < 90 && EngineHost.FindPath("UI Root/BattleRewardPanel") == null; i++) Commands.Run("wait 1");
            lock (w) Assert.Equal((70, 70, true), (me.Guide("main"), PlayerPrefs.GetInt("guide_key_step"), me.Stage.Records["1_1_1"].Star > 0));
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");

            Commands.Run("call " + Story + "TopRight/skip Skip");
            Commands.Run("click " + Main + "/bar");
            Commands.Run("call " + Main + "/bar OnCardDraw");
            Commands.Run("click " + Pool);
            foreach (var again in new[] { "btn_1", "btn_1", "btn_2" })
            {
                Commands.Run("wait 3");
                Commands.Run("click " + Draw + "/DrawAni/skip");
                Commands.Run("click " + Result + again);
            }
            lock (w) Assert.Equal((120, 120, 0), (me.Guide("main"), PlayerPrefs.GetInt("guide_key_step"), Jewels(w, me)));
            lock (w) Assert.Subset(me.Heroes.Select(h => h.card_key).ToHashSet(), new HashSet<string> { "30101", "30201", "30401", "30601" });
            Commands.Run("call " + Story + "TopRight/skip Skip");

            const string Cards = Base + "UI_CardPackage/", Detail = Base + "UI_CardDetail/";
            Commands.Run("click " + Main + "/card");
            Commands.Run("call " + Main + " OnCard");
            Commands.Run("click " + Cards + "CardPackageList/bottomRightPanel/backBtn");
            Commands.Run("click " + Cards + "scroll/wrap/30501");
            Commands.Run("call " + Cards + "scroll/wrap/30501 OnCellClick");
            Commands.Run("click " + Detail + "CardBasePanel/tab/3");
            Assert.Contains("label=\"选择一张卡牌作为材料。\"", Commands.Run("show " + Tip));
            Commands.Run("click " + Tip);
            foreach (var button in new[] { "Button_1", "Button_2" }) Commands.Run("click " + Detail + "LevelUpPanel/BottomRight/" + button);
            Assert.Equal(140, PlayerPrefs.GetInt("guide_key_step"));
            var mage = me.Heroes.Find(h => h.card_key == "30501");
            int star = mage.star;
            lock (w) Assert.Equal(2, mage.lv);
            Commands.Run("click " + Detail + "CardBasePanel/tab/4");
            Commands.Run("click " + Tip);
            Commands.Run("click " + Detail + "EvolutionPanel/BottomRight/Button");
            lock (w) Assert.Equal(star + 1, mage.star);
            Commands.Run("click " + Detail + "CardBasePanel/TopLeft/btnBack");
            Commands.Run("click " + Cards + "TopLeft/btnBack_package");
            Commands.Run("call " + Cards + "TopLeft/btnBack_package OnBack");
            Assert.Equal(150, PlayerPrefs.GetInt("guide_key_step"));

            Commands.Run("click " + Main + "/Quest");
            Commands.Run("call " + Main + " gotoQuest");
            Commands.Run("wait 2");
            Commands.Run("click " + Map + "Panel/map/1-1/2/node");
            Commands.Run("call " + Map + "PrefabAVG_jp/TopRight/skip Skip");
            Commands.Run("click " + Stage + "yellow_window/btn_4");
            Commands.Run("call " + Stage + " OnChangeTeam");
            foreach (var pick in new[] { "30101", "30201", "Right/Taps/4", "30401", "Right/Taps/6", "30601" })
                Commands.Run("click " + Stage + "UI_Formation/" + (pick.StartsWith("Right") ? pick : "Buttom/Container/Scroll View/WrapContent/" + pick));
            Commands.Run("click " + Stage + "UI_Formation/black");
            Assert.Equal(180, PlayerPrefs.GetInt("guide_key_step"));
            Commands.Run("click " + Stage + "yellow_window/btn_2");
            Commands.Run("call " + Stage + "yellow_window/btn_2 onChallengeStage");
            Commands.Run("click UI Root/yindao_3/black");
            Commands.Run("click UI Root/yindao_4(Clone)/black");
            for (int i = 0; i < 90 && EngineHost.FindPath("UI Root/BattleRewardPanel") == null; i++) Commands.Run("wait 1");
            lock (w) Assert.Equal((190, 190, true), (me.Guide("main"), PlayerPrefs.GetInt("guide_key_step"), me.Stage.Records["1_1_2"].Star > 0));
            Commands.Run("click UI Root/BattleRewardPanel/black");
            Commands.Run("wait 3");

            Assert.Contains("Content label=\"1-2也拿下了！\"", Commands.Run("show " + Story + "dialogue"));
            Commands.Run("call " + Story + "TopRight/skip Skip");
            Commands.Run("type " + Main + "/MainOption_e(Clone)/inputlabel Lantern Squad");
            Commands.Run("click " + Main + "/MainOption_e(Clone)/btn_1");
            Confirm(Main);
            Assert.Contains("Content label=\"好名字！\"", Commands.Run("show " + Story + "dialogue"));
            lock (w) Assert.Equal(("Lantern Squad", 500, 500, 0), (me.Name, me.Guide("main"), PlayerPrefs.GetInt("guide_key_step"), Jewels(w, me)));
        }, before: w => { w.NewPlayerGuide = 15; w.NewPlayer = p => p.Gold = 100; }, newAccount: true);
    }

    /// <summary>A player whose saved progress is past the first draws (30) resumes at the map: the main panel's map button, then
    /// stage 1-1's node on the chapter map (open to a level-1 player), each the one target; the node opens the stage window and the
    /// tutorial's story beside the map's box, whose end points at the window's team button, which opens the team picker.</summary>
    [Fact]
    public void SavedProgressResumesAtTheMap()
    {
        Play("newhero25", (w, me) =>
        {
            const string Stage = Map + "UI_MapStage/";
            Assert.NotNull(EngineHost.FindPath(Main + "/Quest/finger"));
            Commands.Run("click " + Main + "/Quest");
            Commands.Run("call " + Main + " gotoQuest");
            Commands.Run("wait 2");
            Assert.NotNull(EngineHost.FindPath(Map + "Panel/map/1-1/1/node/finger"));
            Commands.Run("click " + Map + "Panel/map/1-1/1/node");
            Assert.Contains("name label=\"1-1\"", Commands.Run("show " + Stage + "yellow_window"));
            Assert.Contains("Content label=\"这就是冒险地图。\"", Commands.Run("show " + Map + "PrefabAVG_jp/dialogue"));
            Commands.Run("call " + Map + "PrefabAVG_jp/TopRight/skip Skip");
            Assert.Null(EngineHost.FindPath(Map + "PrefabAVG_jp"));
            Assert.NotNull(EngineHost.FindPath(Stage + "yellow_window/btn_4/finger"));
            Commands.Run("click " + Stage + "yellow_window/btn_4");
            Commands.Run("call " + Stage + " OnChangeTeam");
            Assert.Contains("Label_1 label=\"1/3\"", Commands.Run("show " + Stage + "UI_Formation/Buttom"));
            lock (w) Assert.Equal((1, 30, null), (me.Level, me.Guide("main"), me.Stage.Fighting));
        }, before: w => w.NewPlayerGuide = 30, newAccount: true);
    }

    /// <summary>A player past the main tutorial (500) whose level opened the next feature tutorial (the heroes, from level 5): its
    /// story beside the main panel's box, then the hero button is the one target; its click saves the next step (600) on the
    /// server and locally and opens the hero's detail.</summary>
    [Fact]
    public void FeatureTutorialSavesItsStep()
    {
        Play("tester01", (w, me) =>
        {
            Assert.Contains("Content label=\"技能可以升级了。\"", Commands.Run("show " + Story + "dialogue"));
            Commands.Run("call " + Story + "TopRight/skip Skip");
            Assert.NotNull(EngineHost.FindPath(Main + "/card/finger"));
            Assert.Contains("is disabled", Commands.Run("click " + Main + "/Quest"));
            Commands.Run("click " + Main + "/card");
            Assert.Equal(600, PlayerPrefs.GetInt("guide_key_step"));
            Assert.NotNull(EngineHost.FindPath(Base + "UI_CardDetail"));
            lock (w) Assert.Equal(600, me.Guide("main"));
        }, seed: p => p.SetGuide("main", 500));
    }
}
