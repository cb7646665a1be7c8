// The host's part of the start: the scenes' root objects, the game's components the scenes and prefabs held, the first scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Launch
{
    public const string FirstScene = "Splash";

    /// <summary>The card draw's exchange page, which the draw panel looks up under itself (hidden until the page is shown).</summary>
    const string Exchange = "c/UI_CardDraw:DrawUI/Camera/UI_CardDraw/DrawPanel/ExchangePanel";

    /// <summary>The game's own components on the prefabs (or "PREFAB:CHILD") whose code expects them (Unity keeps them in the prefab asset).</summary>
    static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
    {
        { "c/LoginController330", new[] { typeof(LoginController330), typeof(ServerListPanel), typeof(GameStartController) } },
        { "c/SDKLogin", new[] { typeof(SDKLogin), typeof(ServerListPanel), typeof(GameStartController) } },
        { "c/SDKLoginJp", new[] { typeof(SDKLoginJp), typeof(ServerListPanel), typeof(GameStartController) } },
        { "UI/MainCity/MainUIPanel", new[] { typeof(MainCityPanel), typeof(MainCityUI) } },
        { "UI/MainCity/MainUIPanel:ScrollNotice", new[] { typeof(ScrollNoticeController) } },
        { "UI/MainCity/MainUIPanel:TopRight/ResourcesBar", new[] { typeof(ResourcesController) } },
        // The main panel's tutorial targets: the hero, map and card draw buttons (with their colliders).
        { "UI/MainCity/MainUIPanel:card", new[] { typeof(Guider), typeof(BoxCollider) } },
        { "UI/MainCity/MainUIPanel:Quest", new[] { typeof(Guider), typeof(BoxCollider) } },
        { "UI/MainCity/MainUIPanel:bar", new[] { typeof(Guider), typeof(BoxCollider) } },
        // The tutorial's targets on the card draw: the first pool's single draw, the single result's draw again and back.
        { "c/UI_CardDraw:DrawUI/Camera/UI_CardDraw/DrawPanel/Pubs/pub1_Shop_1/draw/BTNs/Button_1", new[] { typeof(Guider) } },
        { "c/UI_CardDraw:DrawUI/Camera/UI_CardDraw/DrawResult", new[] { typeof(DrawResultPanel) } },
        { "draw/PopopWindow_DrawOne:btn_1", new[] { typeof(Guider) } },
        { "draw/PopopWindow_DrawOne:btn_2", new[] { typeof(Guider) } },
        { "c/UI_Notice_WebView", new[] { typeof(NoticeWeb) } },
        // The hero screens: the card list and its grid (one row of cards; a placeholder's lookup finds the grid
        // layer as its child), the detail frame and the panels it loads.
        { "c/UI_CardPackage", new[] { typeof(PackageScroll) } },
        { "c/UI_CardPackage:CardPackageList/Scroll View/Grid", new[] { typeof(MyWrapContent) } },
        { "c/UI_CardPackage:CardPackageList/Scroll View/Grid/0", new[] { typeof(UIWidget) } },
        { "c/UI_CardDetail", new[] { typeof(CardDetialController) } },
        { "c/UI_CardDetail:CardBasePanel", new[] { typeof(CardBasePanel) } },
        // The tutorial's targets on the hero screens: the level and star tabs, the back buttons, the level-up's first material slot and
        // buttons, the star-up's first copy and button.
        { "c/UI_CardDetail:CardBasePanel/tab/3", new[] { typeof(Guider) } },
        { "c/UI_CardDetail:CardBasePanel/tab/4", new[] { typeof(Guider) } },
        { "c/UI_CardDetail:CardBasePanel/TopLeft/btnBack", new[] { typeof(Guider) } },
        { "c/UI_CardPackage:TopLeft/btnBack_package", new[] { typeof(Guider) } },
        { "UI/CardDetail/LevelUpPanel:cardSlot/0", new[] { typeof(Guider) } },
        { "UI/CardDetail/LevelUpPanel:BottomRight/Button_1", new[] { typeof(Guider) } },
        { "UI/CardDetail/LevelUpPanel:BottomRight/Button_2", new[] { typeof(Guider) } },
        { "UI/CardDetail/EvolutionPanel:SourceInfo/head (0)", new[] { typeof(Guider) } },
        { "UI/CardDetail/EvolutionPanel:BottomRight/Button", new[] { typeof(Guider) } },
        { "UI/CardDetail/InfoPanel", new[] { typeof(CardInfoPanel) } },
        { "UI/CardDetail/LevelUpPanel", new[] { typeof(CardLevelUp) } },
        { "UI/CardDetail/LevelUpPanel:display/hp", new[] { typeof(UIWidget) } },
        { "UI/CardDetail/LevelUpPanel:display/atk", new[] { typeof(UIWidget) } },
        { "UI/CardDetail/LevelUpPanel:display/def1", new[] { typeof(UIWidget) } },
        { "UI/CardDetail/LevelUpPanel:display/def2", new[] { typeof(UIWidget) } },
        { "UI/CardDetail/ChooseCardPanel", new[] { typeof(CardChoosePanel) } },
        { "UI/CardDetail/EvolutionPanel", new[] { typeof(CardEvolutionPanel) } },
        { "UI/CardDetail/RankUpPanel", new[] { typeof(CardRankPanel) } },
        { "UI/CardDetail/PopupRank", new[] { typeof(CardRankItemPanel) } },
        { "UI/CardDetail/SkillPanel", new[] { typeof(CardSkillPanel) } },
        { "UI/CardDetail/BrowsePanel", new[] { typeof(CardBrowsePanel) } },
        { "UI/CardDetail/BondsPanel", new[] { typeof(BondsPanel) } },
        // The equipment chooser's rows.
        { "UI/CardDetail/ChooseEquipment:Choose/library/equips/Scroll View/WrapContent/0", new[] { typeof(UIWidget) } },
        { "UI/CardDetail/ChooseEquipment:Choose/library/equips/Scroll View/WrapContent/1", new[] { typeof(UIWidget) } },
        { "UI/CardDetail/ChooseEquipment:Choose/library/equips/Scroll View/WrapContent/2", new[] { typeof(UIWidget) } },
        { "UI/CardDetail/ChooseEquipment:Choose/library/equips/Scroll View/WrapContent/3", new[] { typeof(UIWidget) } },
        { "UI/CardDetail/ChooseEquipment", new[] { typeof(EquipmentChoosePanel) } },
        { "UI/CardDetail/EquipLevelUP", new[] { typeof(EquipmentLevelUpPanel) } },
        // The library's dress-up view: its four skin cells.
        { "UI/UI_Library", new[] { typeof(LibraryPanel) } },
        { "UI/UI_Library:Library/Profiles/Dressup/Scroll View/WrapContent", new[] { typeof(MyWrapContent) } },
        { "UI/UI_Library:Library/Profiles/Dressup/Scroll View/WrapContent/0", new[] { typeof(UIWidget) } },
        { "UI/UI_Library:Library/Profiles/Dressup/Scroll View/WrapContent/1", new[] { typeof(UIWidget) } },
        { "UI/UI_Library:Library/Profiles/Dressup/Scroll View/WrapContent/2", new[] { typeof(UIWidget) } },
        { "UI/UI_Library:Library/Profiles/Dressup/Scroll View/WrapContent/3", new[] { typeof(UIWidget) } },
        // The library's story replay: its chapter list and a chapter's stage list, two rows each.
        { "UI/UI_Library:Library/Story/Maps/WrapContent", new[] { typeof(MyWrapContent) } },
        { "UI/UI_Library:Library/Story/Maps/WrapContent/0", new[] { typeof(UIWidget) } },
        { "UI/UI_Library:Library/Story/Maps/WrapContent/1", new[] { typeof(UIWidget) } },
        { "UI/UI_Library:Library/Story/popup_1/Stages/WrapContent", new[] { typeof(MyWrapContent) } },
        { "UI/UI_Library:Library/Story/popup_1/Stages/WrapContent/0", new[] { typeof(UIWidget) } },
        { "UI/UI_Library:Library/Story/popup_1/Stages/WrapContent/1", new[] { typeof(UIWidget) } },
        // The library's redeem code field and help list.
        { "UI/UI_Library:Library/Main/PopupPanel_3/Label_1", new[] { typeof(UIInput) } },
        { "UI/UI_Library:Library/Main/PopupPanel_help", new[] { typeof(LibraryHelpPanel) } },
        { "UI/UI_Library:Library/Main/PopupPanel_help/Stages/WrapContent", new[] { typeof(MyWrapContent) } },
        { "c/UI_CardDraw", new[] { typeof(CardDrawPanel) } },
        { "c/UI_CardDraw:DrawUI/Camera/UI_CardDraw/DrawPanel/ResourcesBar", new[] { typeof(ResourcesController) } },
        // The draw screen's animation (a placeholder's lookup finds it as the screen's child), with its animation events.
        { "c/UI_CardDraw:DrawAni", new[] { typeof(DrawAni) } },
        { "c/UI_CardDraw:DrawAni/draw1Ani", new[] { typeof(DrawAniEvent) } },
        { "c/UI_CardDraw:DrawAni/draw10Ani", new[] { typeof(DrawAniEvent) } },
        { "c/UI_Shop", new[] { typeof(ShopPanel) } },
        { "UI/UI_Zanzhu", new[] { typeof(SponsorPanel) } },
        { "c/UI_VIP", new[] { typeof(VIPPanel) } },
        { "c/UI_Gift", new[] { typeof(GiftPanel) } },
        { "UI/UI_Events", new[] { typeof(HldMain) } },
        { "UI/Holiday/HldPatternFund", new[] { typeof(HldPatternFund) } },
        { "UI/Holiday/HldPatternDaysTask", new[] { typeof(HldPatternDaysTask) } },
        { "UI/Holiday/HldPatternText", new[] { typeof(HldPatternText) } },
        { "UI/Holiday/HldPatternAwardBox", new[] { typeof(HldPatternAwardBox) } },
        { "Popup_getAward", new[] { typeof(DrawItemPanel) } },
        { "UI/Holiday/HldPatternQA", new[] { typeof(HldPatternQA) } },
        { "UI/Holiday/HldPatternDemonHunter", new[] { typeof(HldPatternDemonHunter) } },
        { "UI/Holiday/HldPatternTextBtn", new[] { typeof(HldPatternTextBtn) } },
        { "UI/Holiday/HldPatternQA:Popup_ans/ans_grid/0", new[] { typeof(UIToggle) } },
        { "UI/Holiday/HldPatternQA:Popup_ans/ans_grid/1", new[] { typeof(UIToggle) } },
        { "UI/Holiday/HldPatternQA:Popup_ans/ans_grid/2", new[] { typeof(UIToggle) } },
        { "UI/Holiday/HldPatternPlayerReturn", new[] { typeof(HldPatternPlayerReturn) } },
        { "UI/Holiday/HldPatternProgressBar", new[] { typeof(HldPatternProgressBar) } },
        { "UI/Holiday/HldPatternDaySign", new[] { typeof(HldPatternDaySign) } },
        { "UI/Holiday/HldPatternDayAP", new[] { typeof(HldPatternDayAP) } },
        // The daily tasks, achievements and challenges screen with its two lists and their cells' award grids, the task-done notice, the month sign-in.
        { "UI/UI_Daily", new[] { typeof(AchiePanel) } },
        { "UI/UI_Daily:Daily/Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/UI_Daily:Achievement/ScrollView/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/UI_Daily:Achievement/ScrollView/wrap/item0/awards", new[] { typeof(UIGrid) } },
        { "UI/UI_Daily:Achievement/ScrollView/wrap/item1/awards", new[] { typeof(UIGrid) } },
        { "UI/UI_Daily:Achievement/ScrollView/wrap/item2/awards", new[] { typeof(UIGrid) } },
        { "UI/UI_Daily_Popup", new[] { typeof(DailyTip) } },
        { "UI_DailyCheck", new[] { typeof(MonthLoginPanel) } },
        { "UI_DailyCheck:Scroll View/Wrap Content", new[] { typeof(MyWrapContent) } },
        { "UI/UI_Inventory", new[] { typeof(InventoryPanel) } },
        { "UI/UI_Inventory_Card", new[] { typeof(CustomCardPanel) } },
        { Exchange, new[] { typeof(CardExchangePanel) } },
        { "c/UI_MailBox", new[] { typeof(MailBoxPanel) } },
        { "UI_Friend", new[] { typeof(FriendPanel) } },
        // The stage map, its stage window, team picker, ranking and sweep, and the battle's hero, its control button and the pause layer.
        { "c/UI_Map", new[] { typeof(MapPanel) } },
        // The map's tutorial box: the tutorial's dialogs on the map open beside it.
        { "c/UI_Map:AvgBox_map", new[] { typeof(Guider) } },
        { "c/UI_MapStage", new[] { typeof(StagePanel) } },
        { "c/UI_Formation", new[] { typeof(FormationPanel) } },
        // The team picker's backdrop (a tap anywhere closes it: HideSelf), a tutorial target.
        { "c/UI_Formation:black", new[] { typeof(Guider), typeof(BoxCollider) } },
        { "UI/UI_MapRank", new[] { typeof(MapRankPanel) } },
        { "c/UI_SweepResult", new[] { typeof(SweepResultPaenl) } },
        { "BoxOpenAni", new[] { typeof(OpenBoxController) } },
        { "PrefHero", new[] { typeof(HeroController) } },
        // The story player (its layers fill as its fields) and its music.
        { "PrefabAVG_jp", new[] { typeof(AVGManager), typeof(AudioSource) } },
        { "PrefHeroController", new[] { typeof(HeroControlPanel) } },
        // A hero's skill button takes taps through its collider (the tutorial turns the others' off).
        { "PrefHeroController:btn", new[] { typeof(BoxCollider) } },
        { "UI_yindaoLULU:Label", new[] { typeof(UILabel) } },
        // The arena screen, its resource bar and battle history list; the rankings screen and its four lists.
        { "c/UI_PVP", new[] { typeof(PVPPanel), typeof(PVPUI) } },
        { "c/UI_PVP:PVP/ResourcesBar", new[] { typeof(ResourcesController) } },
        { "c/UI_PVP:PVP/RightPage/library/records/Scroll View/WrapContent", new[] { typeof(MyWrapContent) } },
        { "c/UI_RankList", new[] { typeof(RankListPanel) } },
        { "c/UI_RankList:Ranks/Rank_1/library/Items/Scroll View/WrapContent", new[] { typeof(MyWrapContent) } },
        { "c/UI_RankList:Ranks/Rank_2/library/Items/Scroll View/WrapContent", new[] { typeof(MyWrapContent) } },
        { "c/UI_RankList:Ranks/Rank_3/library/Items/Scroll View/WrapContent", new[] { typeof(MyWrapContent) } },
        { "c/UI_RankList:Ranks/Rank_4/library/Items/Scroll View/WrapContent", new[] { typeof(MyWrapContent) } },
        // The guild screen and the chat panel that the main city adds under the UI camera.
        { "c/UI_Guild", new[] { typeof(GuildPanel) } },
        { "c/UI_Guild:ResourcesBar", new[] { typeof(ResourcesController) } },
        { "c/UI_Guild:GuildRaidBoss", new[] { typeof(GuildRaidBossPanel) } },
        { "c/UI_Guild:GuildRaidBoss/Right_a/Scroll View/WrapContent", new[] { typeof(MyWrapContent) } },
        { "c/UI_Guild:GuildRaidPVP", new[] { typeof(GuildRaidPvpPanel) } },
        { "c/UI_Guild:GuildRaidPVP/Right_a/Scroll View/WrapContent", new[] { typeof(MyWrapContent) } },
        { "MainLeftChat", new[] { typeof(GuildChatPanel) } },
        { "MainLeftChat:talkBtn_2/labelBtn", new[] { typeof(UIInput) } },
        // The gem screen: its entry page, and the expedition page it loads with its two lists.
        // The tower screen, its league ranking list and the cells of its first map.
        { "UI/UI_Tower", new[] { typeof(TowerPanel) } },
        { "UI/UI_Tower:TowerSeason/Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/Tower/TowerSeason:Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/Tower/Map_1:0", new[] { typeof(TowerCell) } },
        { "UI/Tower/Map_1:1", new[] { typeof(TowerCell) } },
        { "UI/Tower/Map_1:2", new[] { typeof(TowerCell) } },
        { "UI/Tower/Map_1:3", new[] { typeof(TowerCell) } },
        { "UI/UI_Jiejing", new[] { typeof(GemPanel) } },
        { "UI/Gem/Explore:Task/Scroll View/Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/Gem/Explore:Card/Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/Gem/Fusion:left_1/Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/Gem/Fusion:left_2/Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        // The adventure screen, its list of maps and its resource bar.
        { "UI/UI_Adventure", new[] { typeof(AdventurePanel) } },
        { "UI/UI_Adventure:container/Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/UI_Adventure:ResourcesBar", new[] { typeof(ResourcesController) } },
        // The stage window's four team slots, each with its stars.
        { "UI/UI_Adventure:AdventurePopup/Team/0/Star", new[] { typeof(StarLayer) } },
        { "UI/UI_Adventure:AdventurePopup/Team/1/Star", new[] { typeof(StarLayer) } },
        { "UI/UI_Adventure:AdventurePopup/Team/2/Star", new[] { typeof(StarLayer) } },
        { "UI/UI_Adventure:AdventurePopup/Team/3/Star", new[] { typeof(StarLayer) } },
        { "UI/UI_AdventureGold", new[] { typeof(GoldAdventure) } },
        { "UI/UI_DevilChallenge", new[] { typeof(DevilPanel) } },
        // The world boss's score list and damage ranking.
        { "UI/Devil/PopupClear:Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/Devil/PopupRank:Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        // Its rank reward and bonus lists.
        { "UI/Devil/PopupEvent:Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        { "UI/Devil/PopupAddition:Scroll View/wrap", new[] { typeof(MyWrapContent) } },
        // The SuLa screen.
        { "UI/UI_SuLa", new[] { typeof(SuLaPanel) } },
        // The spring outing and custom stage map, its resource bar, and its stage window.
        { "c/UI_MapSpring", new[] { typeof(SpringMapPanel) } },
        { "c/UI_MapSpring:ResourcesBar", new[] { typeof(ResourcesController) } },
        { "UI/SpringChallengeWindow", new[] { typeof(ChallengeStageSpring) } },
    };

    /// <summary>Children of prefabs that the code walks (LoginController330.HideBut shows one window of WindowPanel) rather than finds by name.</summary>
    static readonly string[] prefabChildren =
    {
        "c/LoginController330:WindowPanel/window_0", "c/LoginController330:WindowPanel/window_2", "c/LoginController330:WindowPanel/window_3",
        "c/LoginController330:WindowPanel/window_4", "c/LoginController330:WindowPanel/window_6", "c/LoginController330:WindowPanel/window_7",
        "c/LoginController330:WindowPanel/window_8", "c/LoginController330:WindowPanel/window_9", "c/LoginController330:WindowPanel/window_10",
        // The shop's item rows (the first is the one it selects).
        "c/UI_Shop:rightbox/library/records/Scroll View/WrapContent/item (0)", "c/UI_Shop:rightbox/library/records/Scroll View/WrapContent/item (1)",
        "c/UI_Shop:rightbox/library/records/Scroll View/WrapContent/item (2)",
        "UI/UI_Inventory:Left/Scroll View/wrap/row_0", "UI/UI_Inventory:Left/Scroll View/wrap/row_1", "UI/UI_Inventory:Left/Scroll View/wrap/row_2",
        Exchange + "/window_2/Formation/Buttom/Container/Scroll View/WrapContent/card_0",
        Exchange + "/window_2/Formation/Buttom/Container/Scroll View/WrapContent/card_1", Exchange + "/window_2/Formation/Buttom/Container/Scroll View/WrapContent/card_2",
        Exchange + "/window_2/Formation/Buttom/Container/Scroll View/WrapContent/card_3",
        // The rows of the mail and friend lists, and the first line of a mail's goods (the template copied for more).
        "c/UI_MailBox:Mail_a/Scroll View/WrapContent/item0", "c/UI_MailBox:Mail_a/Scroll View/WrapContent/item1",
        "c/UI_MailBox:Mail_a/Scroll View/WrapContent/item2", "c/UI_MailBox:Mail_c/Scroll View/Table/lineGrid/line",
        "UI_Friend:friend/ScrollView/wrap/item0", "UI_Friend:friend/ScrollView/wrap/item1", "UI_Friend:friend/ScrollView/wrap/item2",
        "UI_Friend:add/ScrollView/wrap/item0", "UI_Friend:add/ScrollView/wrap/item1", "UI_Friend:add/ScrollView/wrap/item2",
        "UI_Friend:approval/ScrollView/wrap/item0", "UI_Friend:approval/ScrollView/wrap/item1", "UI_Friend:approval/ScrollView/wrap/item2",
        "UI_Friend:tabs/1", "UI_Friend:tabs/2", "UI_Friend:tabs/3",
        // The award slots of a returning-player pack and of a fund's task row.
        "UI/Holiday/HldPatternPlayerReturn:items_grid/0", "UI/Holiday/HldPatternPlayerReturn:items_grid/1", "UI/Holiday/HldPatternPlayerReturn:items_grid/2",
        "UI/Holiday/HldPatternFund:Panel/Table/4_Grid_Task/bar/Grid/0", "UI/Holiday/HldPatternFund:Panel/Table/4_Grid_Task/bar/Grid/1",
        "UI/Holiday/HldPatternDaysTask:Scroll View/content/4_Grid_Task/bar/Grid/0",
        "UI/Holiday/HldPatternQA:rank/ScrollView_rank/WrapContent/item0", "UI/Holiday/HldPatternQA:rank/ScrollView_rank/WrapContent/item1",
        "UI/Holiday/HldPatternDemonHunter:rank/ScrollView_rank/WrapContent/item0", "UI/Holiday/HldPatternDemonHunter:rank/ScrollView_rank/WrapContent/item1",
        "c/UI_Formation:Buttom/Container/Scroll View/WrapContent/item0", "c/UI_Formation:Buttom/Container/Scroll View/WrapContent/item1",
        "c/UI_Formation:Buttom/Container/Scroll View/WrapContent/item2", "c/UI_Formation:Buttom/Container/Scroll View/WrapContent/item3",
        "c/UI_Formation:Buttom/Container/Scroll View/WrapContent/item4", "c/UI_Formation:Buttom/Container/Scroll View/WrapContent/item5",
        // The guild screen's four fixed children (its panel switch leaves the first four alone): the chat side, the resource bar, the back button and the backdrop.
        "c/UI_Guild:Left", "c/UI_Guild:ResourcesBar", "c/UI_Guild:TopLeft", "c/UI_Guild:bg",
        // The raid boss's create-room difficulty buttons (named by the difficulty that changeRoomDiffculty reads); the raid PVP map's slots for the enemy teams.
        "c/UI_Guild:GuildRaidBoss/PopupPanel/Panel/btns/1", "c/UI_Guild:GuildRaidBoss/PopupPanel/Panel/btns/2", "c/UI_Guild:GuildRaidBoss/PopupPanel/Panel/btns/3",
        "c/UI_Guild:GuildRaidPVP/UI_RaidContention/items/0", "c/UI_Guild:GuildRaidPVP/UI_RaidContention/items/1", "c/UI_Guild:GuildRaidPVP/UI_RaidContention/items/2",
        // The daily screen's tabs, task rows, progress boxes and list cells; the month sign-in's first line of days.
        "UI/UI_Daily:tabs/1", "UI/UI_Daily:tabs/2", "UI/UI_Daily:tabs/3", "UI/UI_Daily:Daily/Scroll View/wrap/item0", "UI/UI_Daily:Daily/Scroll View/wrap/item1",
        "UI/UI_Daily:Daily/Scroll View/wrap/item2", "UI/UI_Daily:Daily/Scroll View/wrap/item3", "UI/UI_Daily:Daily/bottom/ProgressBar/box/0", "UI/UI_Daily:Daily/bottom/ProgressBar/box/1",
        "UI/UI_Daily:Daily/bottom/ProgressBar/box/2", "UI_DailyCheck:Scroll View/Wrap Content/line0",
        // The stage ranking's rows.
        "UI/UI_MapRank:scroll/WrapContent/item0", "UI/UI_MapRank:scroll/WrapContent/item1", "UI/UI_MapRank:scroll/WrapContent/item2",
        "UI/UI_MapRank:scroll/WrapContent/item3", "UI/UI_MapRank:scroll/WrapContent/item4",
        // The arena's top five.
        "c/UI_PVP:PVP/LeftPage/rank_other/0", "c/UI_PVP:PVP/LeftPage/rank_other/1", "c/UI_PVP:PVP/LeftPage/rank_other/2",
        "c/UI_PVP:PVP/LeftPage/rank_other/3", "c/UI_PVP:PVP/LeftPage/rank_other/4",
        // The adventure's map rows, and its stage window's four difficulty toggles and eight award slots.
        "UI/UI_Adventure:container/Scroll View/wrap/item0", "UI/UI_Adventure:container/Scroll View/wrap/item1", "UI/UI_Adventure:container/Scroll View/wrap/item2",
        "UI/UI_Adventure:AdventurePopup/Tips/1", "UI/UI_Adventure:AdventurePopup/Tips/2", "UI/UI_Adventure:AdventurePopup/Tips/3", "UI/UI_Adventure:AdventurePopup/Tips/4",
        "UI/UI_Adventure:AdventurePopup/Item/0", "UI/UI_Adventure:AdventurePopup/Item/1", "UI/UI_Adventure:AdventurePopup/Item/2", "UI/UI_Adventure:AdventurePopup/Item/3",
        "UI/UI_Adventure:AdventurePopup/Item/4", "UI/UI_Adventure:AdventurePopup/Item/5", "UI/UI_Adventure:AdventurePopup/Item/6", "UI/UI_Adventure:AdventurePopup/Item/7",
        // The gold adventure's two mode entries, its window's team and award slots.
        "UI/UI_AdventureGold:objs_entry/0", "UI/UI_AdventureGold:objs_entry/1", "UI/UI_AdventureGold:AdventurePopup/grid_formation/0",
        "UI/UI_AdventureGold:AdventurePopup/grid_formation/1", "UI/UI_AdventureGold:AdventurePopup/grid_formation/2", "UI/UI_AdventureGold:AdventurePopup/grid_formation/3",
        "UI/UI_AdventureGold:AdventurePopup/grid_award/0", "UI/UI_AdventureGold:AdventurePopup/grid_award/1",
        // The world boss's team slots.
        "UI/Devil/PopupClear:Scroll View/wrap/item0", "UI/Devil/PopupClear:Scroll View/wrap/item1", "UI/UI_DevilChallenge:Left",
        "UI/Devil/PopupRank:Scroll View/wrap/item0", "UI/Devil/PopupRank:Scroll View/wrap/item1",
        "UI/UI_DevilChallenge:Right/team/0", "UI/UI_DevilChallenge:Right/team/1", "UI/UI_DevilChallenge:Right/team/2", "UI/UI_DevilChallenge:Right/team/3",
        "UI/SpringChallengeWindow:gridTeam/0", "UI/SpringChallengeWindow:gridTeam/1", "UI/SpringChallengeWindow:gridTeam/2", "UI/SpringChallengeWindow:gridTeam/3",
        // The world boss's bonus rows.
        "UI/Devil/PopupAddition:Scroll View/wrap/item0", "UI/Devil/PopupAddition:Scroll View/wrap/item1",
    };

    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        { FirstScene, () => Make("Splash", typeof(SplashScene)) },
        { "Login", () =>
            {
                Make("UI Root/Camera");
                Make("GameInit", typeof(GameInit));
            } },
        { "SceneLoading", () =>
            {
                Make("UI Root/Camera");
                Make("Loading", typeof(LoadingScript));
            } },
        { "Main", () =>
            {
                // SceneMgr's root holds just the panels it pushes, so a panel not pushed yet is found missing.
                EngineHost.MarkPlain(Make("UI Root/Camera/CityMainUIBase", typeof(BundlePreLoad)));
                Make("MainCity", typeof(MainCityController));
            } },
        { "SceneBattle", () =>
            {
                // The UI camera (BattleSceneController finds it by type) and the battle's world camera (Camera.main).
                var ui = Make("UI Root/Camera", typeof(Camera), typeof(UICamera)).transform;
                Make("Main Camera", typeof(Camera)).tag = "MainCamera";
                foreach (var path in new[] { "HeroLayer", "stageEvents" })
                    Make(path);
                // The battle's UI sits under the UI root, where the tutorial looks for its targets (the clock's Guider among them).
                foreach (var path in new[] { "TopUI", "Wave", "Time", "TopRight/Pause", "skillAnimationPanel", "bossGrid" })
                    ui.Find(path);
                ui.Find("Time").gameObject.AddComponent<Guider>();
                // The controller starts disabled in the scene; its Awake (StartAvg) enables it.
                var go = ui.Find("BattleScene").gameObject;
                go.SetActive(false);
                go.AddComponent<BattleSceneController>().enabled = false;
                go.SetActive(true);
            } },
    };

    /// <summary>Resets the engine, writes the data tables for the server on serverPort, registers the scenes and loads the first.</summary>
    public static void Start(int serverPort)
    {
        EngineHost.Reset();
        // A fresh start holds no player yet (the bag's counts add up at load), nor a raid socket, nor a top-up seen, nor a banner shown, nor a hero list.
        PlayerData.Clear();
        PackageScroll.pool.Clear();
        SocketServerConnector.Instance.close();
        GameActivityFactory.Instance.buyVip = false;
        HldMain.BannerIndex = -1;
        DataTables.Write(serverPort);
        foreach (var scene in scenes) EngineHost.RegisterScene(scene.Key, scene.Value);
        // The fields that point at a hero hold one only once the code sets it; a screen adds its shop and team picker where it finds none.
        EngineHost.LeaveUnfilled(typeof(HeroController));
        EngineHost.MarkMissing("UI_Shop", "UI_Formation");
        foreach (var child in prefabChildren)
            ((GameObject)Resources.Load(child.Split(':')[0])).transform.Find(child.Split(':')[1]);
        foreach (var prefab in prefabs)
        {
            // "PREFAB:CHILD" names a child of the prefab.
            string[] parts = prefab.Key.Split(':');
            var asset = (GameObject)Resources.Load(parts[0]);
            foreach (var type in prefab.Value)
                (parts.Length > 1 ? asset.transform.Find(parts[1]).gameObject : asset).AddComponent(type);
        }
        // On the login screen the chosen server's area is the start window and the server list a window of its own, so showing the
        // start window again closes the list.
        var servers = ((GameObject)Resources.Load("c/LoginController330")).GetComponent<ServerListPanel>();
        foreach (var blank in new[] { servers.basePanel, servers.listPanel }) UnityEngine.Object.DestroyImmediate(blank.gameObject);
        servers.basePanel = servers.transform.Find("WindowPanel/window_0");
        servers.listPanel = servers.transform.Find("WindowPanel/window_1");
        // The server list's page tabs and server lines run downwards (on each login screen that GameConfig can name).
        foreach (var login in new[] { "c/LoginController330", "c/SDKLogin", "c/SDKLoginJp" })
            foreach (var list in new[] { "Scroll View_2", "scroll" })
                ((GameObject)Resources.Load(login)).GetComponent<ServerListPanel>().listPanel.Find(list).GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        // The events screen keeps the panes it has loaded under Patterns, and loads one it finds missing.
        EngineHost.MarkPlain(((GameObject)Resources.Load("UI/UI_Events")).transform.Find("Patterns").gameObject);
        // The chapter map holds its page under Panel and its resource bar; it loads its shop and chest popup beside them when it finds them missing.
        var chapterMap = (GameObject)Resources.Load("c/UI_Map");
        chapterMap.transform.Find("Panel");
        chapterMap.GetComponent<ResourcesController>().transform.Find("topRitht/grid");
        EngineHost.MarkPlain(chapterMap);
        // The recharge rows, the gift pack rows, the mails, the friend lists, the shop's rows, the bag's rows, the world boss's lists, the raid rooms,
        // the city chat, the equipment and material pickers, the stage ranking and the library's story chapters and stages and its help list run downwards.
        foreach (var list in new[] { "c/UI_VIP:library/Items/Scroll View", "c/UI_Gift:PurchaseItems", "c/UI_MailBox:Mail_a/Scroll View", "MainLeftChat:Panel/Scroll View",
            "UI/CardDetail/ChooseEquipment:Choose/library/equips/Scroll View", "UI/CardDetail/ChooseCard_library:Scroll View",
            "UI_Friend:friend/ScrollView", "UI_Friend:add/ScrollView", "UI_Friend:approval/ScrollView", "c/UI_Shop:rightbox/library/records/Scroll View",
            "UI/UI_Daily:Daily/Scroll View", "UI/UI_Daily:Achievement/ScrollView", "UI_DailyCheck:Scroll View", "UI/UI_MapRank:scroll", "UI/UI_Inventory:Left/Scroll View",
            "UI/UI_Adventure:container/Scroll View", "UI/Devil/PopupClear:Scroll View", "UI/Devil/PopupRank:Scroll View", "UI/Devil/PopupEvent:Scroll View",
            "UI/Devil/PopupAddition:Scroll View", "UI/Tower/TowerSeason:Scroll View", "c/UI_PVP:PVP/PopupSeason/Scroll View", "UI/Holiday/HldPatternDemonHunter:Popup_GuildAward/Scroll View", "c/UI_Guild:GuildRaidBoss/Right_a/Scroll View", "c/UI_Guild:GuildRaidPVP/Right_a/Scroll View",
            "UI/UI_Library:Library/Story/Maps", "UI/UI_Library:Library/Story/popup_1/Stages", "UI/UI_Library:Library/Main/PopupPanel_help/Stages" })
            ((GameObject)Resources.Load(list.Split(':')[0])).transform.Find(list.Split(':')[1]).GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        // The arena's resource bar lists match attempts, badges, gold and diamonds; its history and the rankings' lists run downwards;
        // the rankings' tabs (named after the page they show, the first on) tell the screen they changed.
        // The arena holds its page under PVP and loads its popups (VS, results, team picker, shop) beside it when it finds them missing;
        // the team, matching and season popups start hidden.
        var arena = (GameObject)Resources.Load("c/UI_PVP");
        EngineHost.MarkPlain(arena);
        EngineHost.MarkPlaceholder(arena.transform.Find("PVP").gameObject);
        foreach (var hidden in new[] { "PVP/Team", "PVP/Matching", "PVP/PopupSeason" }) arena.transform.Find(hidden).gameObject.SetActive(false);
        var arenaBar = arena.GetComponentInChildren<ResourcesController>(true);
        arenaBar.needs = new List<ResType> { ResType.LeftCount, ResType.PvpPoint, ResType.Gold, ResType.Diamond };
        arenaBar.parent = ResourcesController.PanelType.Pvp;
        var ranks = (GameObject)Resources.Load("c/UI_RankList");
        foreach (var list in new[] { "c/UI_PVP:PVP/RightPage/library/records/Scroll View", "c/UI_RankList:Ranks/Rank_1/library/Items/Scroll View",
            "c/UI_RankList:Ranks/Rank_2/library/Items/Scroll View", "c/UI_RankList:Ranks/Rank_3/library/Items/Scroll View", "c/UI_RankList:Ranks/Rank_4/library/Items/Scroll View" })
            ((GameObject)Resources.Load(list.Split(':')[0])).transform.Find(list.Split(':')[1]).GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        foreach (var type in new[] { "1", "2", "3", "4" })
        {
            var tab = ranks.transform.Find("TopLeft/Taps/" + type).gameObject.AddComponent<UIToggle>();
            tab.group = 7;
            tab.value = type == "1";
            tab.onChange.Add(new EventDelegate(ranks.GetComponent<RankListPanel>(), "ChangeTag") { parameters = new[] { new EventDelegate.Parameter(tab.gameObject, null) } });
        }
        // A battle's ring-out edge: a hero knocked past it spins away (the tutorial's first stage waits for an enemy's).
        ((GameObject)Resources.Load("Effect/Environment/Fall")).AddComponent<DeathController>().action = DeathAction.Rotate;
        // The main panel's tutorial box, in a layer that holds only what the code adds: the tutorial's dialogs open beside it.
        var avgBox = ((GameObject)Resources.Load("UI/MainCity/MainUIPanel")).transform.Find("Guide/AvgBox").gameObject;
        avgBox.AddComponent<Guider>();
        EngineHost.MarkPlain(avgBox.transform.parent.gameObject);
        // The settings' four sound switches: "no" seen means on, "off" seen means off; a click fades one out and the other in.
        var sound = ((GameObject)Resources.Load("UI/OptionWindow/MainOption_b")).transform.Find("Panel/DragObject/1");
        for (int i = 1; i <= 4; i++)
        {
            var button = sound.Find("toggleBtn_" + i);
            var sides = new[] { button.Find("no"), button.Find("off") };
            EngineHost.MarkPlain(button.gameObject);
            button.gameObject.AddComponent<UITempSwitch>();
            foreach (var side in sides)
            {
                var fade = side.gameObject.AddComponent<TweenAlpha>();
                side.gameObject.AddComponent<UISprite>().alpha = fade.from = side.name == "no" ? 1 : 0;
                fade.to = 1 - fade.from;
                fade.duration = 0.2f;
                fade.enabled = false;
                var play = button.gameObject.AddComponent<UIPlayTween>();
                play.tweenTarget = side.gameObject;
                play.playDirection = AnimationOrTween.Direction.Toggle;
            }
        }
        // The main city's resource bar lists stamina, gold and diamonds.
        ((GameObject)Resources.Load("UI/MainCity/MainUIPanel")).GetComponentInChildren<ResourcesController>(true).needs = new List<ResType> { ResType.Ap, ResType.Gold, ResType.Diamond };
        // The guild screen holds its fixed children and the panels it loads (its raid panels only once opened).
        var guild = (GameObject)Resources.Load("c/UI_Guild");
        guild.GetComponentInChildren<ResourcesController>(true).needs = new List<ResType> { ResType.GuildPoint, ResType.Gold, ResType.Diamond };
        EngineHost.MarkPlain(guild);
        // Its raid panels start hidden; the guild screen shows one when its socket is signed in.
        foreach (var raid in new[] { "GuildRaidBoss", "GuildRaidPVP" })
        {
            EngineHost.MarkPlaceholder(guild.transform.Find(raid).gameObject);
            guild.transform.Find(raid).gameObject.SetActive(false);
        }
        // The raid room lists' clips show their six rows from the top.
        foreach (var raid in new[] { "GuildRaidBoss", "GuildRaidPVP" })
            guild.transform.Find(raid + "/Right_a/Scroll View").GetComponent<UIPanel>().baseClipRegion = new Vector4(0, -250, 400, 600);
        // Its create-room popup starts hidden.
        guild.transform.Find("GuildRaidBoss/PopupPanel").gameObject.SetActive(false);
        ((GameObject)Resources.Load("c/UI_CardDraw")).transform.Find(Exchange.Split(':')[1]).gameObject.SetActive(false);
        // The first pool's single draw button draws one (Draw1, its flag left at false).
        var drawScreen = (GameObject)Resources.Load("c/UI_CardDraw");
        drawScreen.transform.Find("DrawUI/Camera/UI_CardDraw/DrawPanel/Pubs/pub1_Shop_1/draw/BTNs/Button_1").gameObject.AddComponent<UIButton>().onClick
            .Add(new EventDelegate(drawScreen.GetComponent<CardDrawPanel>(), "Draw1") { parameters = new[] { new EventDelegate.Parameter() } });
        // The draw result holds only the windows it loads (and wires) when a draw shows them.
        EngineHost.MarkPlain(((GameObject)Resources.Load("c/UI_CardDraw")).GetComponentInChildren<DrawResultPanel>(true).gameObject);
        // The library holds its pages under Library and its bar, and adds a story player or the notice beside them where it finds none.
        var library = (GameObject)Resources.Load("UI/UI_Library");
        library.transform.Find("ResourcesBar");
        EngineHost.MarkPlain(library);
        EngineHost.MarkPlaceholder(library.transform.Find("Library").gameObject);
        EngineHost.MarkPlaceholder(library.transform.Find("ResourcesBar").gameObject);
        // Its redeem popup and help list start hidden; the help list's two rows: a title label and a box, which gets the help listener
        // that the list adds where the row has none.
        library.transform.Find("Library/Main/PopupPanel_3").gameObject.SetActive(false);
        var help = library.transform.Find("Library/Main/PopupPanel_help");
        help.gameObject.SetActive(false);
        foreach (var row in new[] { "0", "1" })
        {
            var cell = help.Find("Stages/WrapContent/" + row);
            cell.Find("Label").gameObject.AddComponent<UILabel>();
            var box = cell.Find("box").gameObject;
            EngineHost.MarkPlain(cell.gameObject);
            EngineHost.MarkPlaceholder(box);
        }
        // The bag's tabs are toggles named after the ItemType they show, each telling the panel it changed, the first on.
        var bag = (GameObject)Resources.Load("UI/UI_Inventory");
        foreach (var type in new[] { "1", "2", "3", "5", "6", "7" })
        {
            var tab = bag.transform.Find("Left/tab/" + type).gameObject.AddComponent<UIToggle>();
            tab.group = 1;
            tab.value = type == "1";
            tab.onChange.Add(new EventDelegate(bag.GetComponent<InventoryPanel>(), "OnTabValueChanged") { parameters = new[] { new EventDelegate.Parameter(tab.gameObject, null) } });
        }
        // The card list's filter popup starts hidden; its sort toggles: one sort key (Toggle_1 to 4) and one direction (Toggle_5, 6) on at a time.
        var sorts = ((GameObject)Resources.Load("c/UI_CardPackage")).transform.Find("CardPackageList/PopupPanel/Left");
        for (int i = 1; i <= 6; i++) sorts.Find("Toggle_" + i).gameObject.AddComponent<UIToggle>().group = i <= 4 ? 8 : 9;
        sorts.parent.gameObject.SetActive(false);
        // The hero detail's tabs (named by the view they open, the first on) open their view.
        var cardTabs = ((GameObject)Resources.Load("c/UI_CardDetail")).GetComponentInChildren<CardBasePanel>(true);
        foreach (var type in new[] { "1", "2", "3", "4", "5", "6" })
        {
            var tab = cardTabs.transform.Find("tab/" + type).gameObject.AddComponent<UIToggle>();
            tab.group = 9;
            tab.value = type == "1";
            tab.onChange.Add(new EventDelegate(cardTabs, "OnTabClick") { parameters = new[] { new EventDelegate.Parameter(tab.gameObject, null) } });
        }
        // Its back button's press goes back to the list (as the panel's code also binds it), so the tutorial's tap, added to the press,
        // outlives the panel's rebinding of the button when a star-up's answer changes the card.
        cardTabs.transform.Find("TopLeft/btnBack").gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(cardTabs, "OnBack"));
        // The daily screen's tabs (1 daily tasks, on; 2 achievements; 3 challenges) tell the screen they changed.
        var daily = (GameObject)Resources.Load("UI/UI_Daily");
        foreach (var type in new[] { "1", "2", "3" })
        {
            var tab = daily.transform.Find("tabs/" + type).gameObject.AddComponent<UIToggle>();
            tab.group = 5;
            tab.value = type == "1";
            tab.onChange.Add(new EventDelegate(daily.GetComponent<AchiePanel>(), "onTagValueChange") { parameters = new[] { new EventDelegate.Parameter(tab.gameObject, null) } });
        }
        // Its task rows, its progress boxes' popups and the boxes' reward window (hidden until a box is opened) have three award slots each.
        foreach (var slots in new[] { "Daily/Scroll View/wrap/item0/loots", "Daily/Scroll View/wrap/item1/loots", "Daily/Scroll View/wrap/item2/loots", "Daily/Scroll View/wrap/item3/loots",
            "Daily/bottom/ProgressBar/box/0/popup/grid", "Daily/bottom/ProgressBar/box/1/popup/grid", "Daily/bottom/ProgressBar/box/2/popup/grid", "PopupWindow_Reward/box/grid" })
            for (int i = 0; i < 3; i++) daily.transform.Find(slots + "/" + i);
        daily.transform.Find("PopupWindow_Reward").gameObject.SetActive(false);
        // The team picker's class tabs, named by the class they show, all off (every class shown) until one is clicked.
        var taps = ((GameObject)Resources.Load("c/UI_Formation")).transform.Find("Right/Taps").gameObject.AddComponent<MyToggle>();
        UnityEngine.Object.DestroyImmediate(taps.DefaultTab);
        taps.DefaultTab = null;
        foreach (var type in new[] { "1", "2", "4", "5", "6" })
        {
            taps.tabs.Add(taps.transform.Find(type).gameObject);
            taps.transform.Find(type + "/Checkmark").gameObject.SetActive(false);
        }
        // The tutorial's team steps pick a card from the mages' and the casters' tabs.
        foreach (var type in new[] { "4", "6" }) taps.transform.Find(type).gameObject.AddComponent<Guider>();
        // Its backdrop's button closes it (then the tutorial's tap on it goes on, with the stage window's buttons shown again).
        taps.transform.parent.parent.Find("black").gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(taps.GetComponentInParent<FormationPanel>(), "HideSelf"));
        // The rank panel's six slots, named by their index, as its slot handler reads them.
        foreach (var asset in new[] { Resources.Load("UI/CardDetail/RankUpPanel"), Resources.Load<GameObject>("UI/CardDetail/RankUpPanel") })
        {
            var rank = ((GameObject)asset).GetComponent<CardRankPanel>();
            rank.itemSlots = new List<GameObject>();
            for (int i = 0; i < 6; i++) rank.itemSlots.Add(rank.transform.Find("slots").GetChild(i).gameObject);
        }
        // The level-up material picker holds its filter, count and price, and the place of its list, which it loads where it finds none.
        var picker = (GameObject)Resources.Load("UI/CardDetail/ChooseCardPanel");
        foreach (var part in new[] { "Screen", "PickNumber", "Price" }) picker.transform.Find(part);
        EngineHost.MarkPlain(picker.transform.Find("library").gameObject);
        EngineHost.MarkPlain(picker);
        // The gem bag's and the hero list's tabs: toggles named after the gem type or hero class they show, each telling the gem screen through its sender.
        // The tower screen holds its bars and its material change window (hidden until asked for, offering the two other
        // materials as toggles); it loads its popups, maps, team picker and shop when it finds them missing.
        var tower = (GameObject)Resources.Load("UI/UI_Tower");
        var change = tower.transform.Find("Popup_6");
        foreach (var toggle in new[] { "0", "1" }) change.Find(toggle).gameObject.AddComponent<UIToggle>().group = 4;
        change.gameObject.SetActive(false);
        var towerParts = new[] { "TopRight", "BottomLeft", "BottomRight", "Right", "NotStored", "TopLeft", "notice_2", "ResourcesBar", "Popup_6", "TowerSeason" }
            .Select(part => tower.transform.Find(part).gameObject).ToList();
        EngineHost.MarkPlain(tower);
        EngineHost.MarkPlain(tower.GetComponent<TowerPanel>().mapParent.gameObject);
        towerParts.ForEach(EngineHost.MarkPlaceholder);
        // The first map runs entrance, library, road, exit.
        var map = (GameObject)Resources.Load("UI/Tower/Map_1");
        for (int i = 0; i < 4; i++) map.transform.Find(i.ToString()).GetComponent<TowerCell>()._type = new[] { TowerNodeType.Entry, TowerNodeType.Library, TowerNodeType.Channel, TowerNodeType.Exit }[i];
        // The gem screen loads its expedition and bag pages when it finds them missing.
        var gem = (GameObject)Resources.Load("UI/UI_Jiejing");
        EngineHost.MarkPlain(gem);
        EngineHost.MarkPlaceholder(gem.GetComponent<GemPanel>().All.gameObject);
        // The SuLa screen holds its maps, windows and bars; it loads its team picker and shop when it finds them missing.
        var sula = (GameObject)Resources.Load("UI/UI_SuLa");
        var sulaParts = new[] { "Maps", "Roads", "ChallengeWindow", "QuarterWindow", "AwardWindow", "Popup_result", "PopupWindow_Patrol", "UI_Formation_2",
            "ResourcesBar", "EventBossMap", "num", "num3" }.Select(part => sula.transform.Find(part).gameObject).ToList();
        EngineHost.MarkPlain(sula);
        sulaParts.ForEach(EngineHost.MarkPlaceholder);
        var fusion = (GameObject)Resources.Load("UI/Gem/Fusion");
        // The bag page opens on its fusion side: the hero slot overview and the setting side start hidden.
        foreach (var hidden in new[] { "middle", "right_4" }) fusion.transform.Find(hidden).gameObject.SetActive(false);
        foreach (var (layer, kind) in new[] { ("left_1", GemToggleSender.ToggleType.Gem), ("left_2", GemToggleSender.ToggleType.Card) })
            foreach (var type in new[] { "1", "2", "3" })
            {
                var tab = fusion.transform.Find(layer + "/tab/" + type).gameObject.AddComponent<UIToggle>();
                tab.group = 2 + (int)kind;
                var sender = tab.gameObject.AddComponent<GemToggleSender>();
                sender.type = kind;
                tab.onChange.Add(new EventDelegate(sender, "SendMsg") { parameters = new[] { new EventDelegate.Parameter(tab.gameObject, null) } });
            }
        // The adventure's stage window starts hidden; its resource bar lists the adventure's attempts.
        var adventure = (GameObject)Resources.Load("UI/UI_Adventure");
        adventure.transform.Find("AdventurePopup").gameObject.SetActive(false);
        adventure.GetComponentInChildren<ResourcesController>(true).needs = new List<ResType> { ResType.LeftCount, ResType.Gold, ResType.Diamond };
        adventure.GetComponentInChildren<ResourcesController>(true).parent = ResourcesController.PanelType.Adventure;
        ((GameObject)Resources.Load("UI/UI_AdventureGold")).transform.Find("AdventurePopup").gameObject.SetActive(false);
        // The world boss screen holds its two sides; its popups and team window are loaded when first asked for.
        var devil = (GameObject)Resources.Load("UI/UI_DevilChallenge");
        EngineHost.MarkPlain(devil);
        foreach (var side in new[] { "Left", "Right" }) EngineHost.MarkPlaceholder(devil.transform.Find(side).gameObject);
        // Its rank reward popup: the player's own award slots and four reward rows, four award slots each.
        var devilAwards = (GameObject)Resources.Load("UI/Devil/PopupEvent");
        foreach (var slots in new[] { "Reward/items", "Scroll View/wrap/item0/items", "Scroll View/wrap/item1/items", "Scroll View/wrap/item2/items", "Scroll View/wrap/item3/items" })
            for (int i = 0; i < 4; i++) devilAwards.transform.Find(slots + "/" + i);
        // The arena's season reward popup: the player's own award slots and four reward rows, four award slots each.
        foreach (var slots in new[] { "Reward/items", "Scroll View/WrapContent/0/items", "Scroll View/WrapContent/1/items", "Scroll View/WrapContent/2/items", "Scroll View/WrapContent/3/items" })
            for (int i = 0; i < 4; i++) arena.transform.Find("PVP/PopupSeason/" + slots + "/" + i);
        // The guild boss ranking's reward popup, hidden until asked for: the player's own award slots and four reward rows, four award slots each.
        var guildAwards = ((GameObject)Resources.Load("UI/Holiday/HldPatternDemonHunter")).transform.Find("Popup_GuildAward");
        foreach (var slots in new[] { "Reward/items", "Scroll View/WrapContent/0/items", "Scroll View/WrapContent/1/items", "Scroll View/WrapContent/2/items", "Scroll View/WrapContent/3/items" })
            for (int i = 0; i < 4; i++) guildAwards.Find(slots + "/" + i);
        guildAwards.gameObject.SetActive(false);
        // The tower league's reward popup: the player's own award slots and four reward rows, two award slots each.
        var towerAwards = (GameObject)Resources.Load("UI/Tower/TowerSeason");
        foreach (var slots in new[] { "Reward/items", "Scroll View/wrap/item0/items", "Scroll View/wrap/item1/items", "Scroll View/wrap/item2/items", "Scroll View/wrap/item3/items" })
            for (int i = 0; i < 2; i++) towerAwards.transform.Find(slots + "/" + i);
        // The draw animation's ten card slots.
        var drawAni = ((GameObject)Resources.Load("c/UI_CardDraw")).transform.Find("DrawAni").GetComponent<DrawAni>();
        for (int i = 0; i < 10; i++) drawAni.card10.Add(drawAni.transform.Find("card10/" + i).gameObject);
        // The story player holds the layers it hides while its log shows; its "to be continued" screen is there only once a story adds it.
        var story = (GameObject)Resources.Load(Util.AVGName);
        foreach (var layer in new[] { "bg2", "Bottom", "TopLeft", "TopRight/skip" }) story.transform.Find(layer);
        EngineHost.MarkPlain(story);
        EngineHost.LoadScene(FirstScene);
        EngineHost.RunFor(1f);
    }

    /// <summary>Creates a root (marked as a placeholder, so lookups under it find blank children) and the path below it; adds the components to the last object.</summary>
    static GameObject Make(string path, params Type[] components)
    {
        int slash = path.IndexOf('/');
        var root = new GameObject(slash < 0 ? path : path.Substring(0, slash));
        EngineHost.MarkPlaceholder(root);
        var go = slash < 0 ? root : root.transform.Find(path.Substring(slash + 1)).gameObject;
        foreach (var type in components) go.AddComponent(type);
        return go;
    }
}
