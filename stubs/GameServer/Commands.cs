// Stands in for the game server's HTTP commands: one handler per service name, answering from the request and the World.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed class ServerError : Exception
    {
        public readonly int Code;
        public ServerError(int code, string msg) : base(msg) { Code = code; }
    }

    public sealed class Request
    {
        public string Service;
        public Dictionary<string, string> Args = new Dictionary<string, string>();
        public Session Session;
        public Player Player;
        public string this[string key] => Args.TryGetValue(key, out var v) ? v : "";
        public int Int(string key) { int.TryParse(this[key], out var v); return v; }
    }

    public static partial class Commands
    {
        public const int NoAccount = 9991001, BadPassword = 9991002, AccountTaken = 9991003, BadToken = 9991005,
            BadRequest = 9991006, VisitorBound = 9991017, NoSession = 10003, NoPlayer = 10006;

        /// <summary>Every service name the client builds (CommandDataObjects.Command).</summary>
        public static readonly HashSet<string> Known = new HashSet<string>((
            "version_check account_reg account_login account_sdkbind account_sdkreg account_sdklogin account_sdksingle " +
            "account_bindphone account_check account_createrole account_visitoraccount account_visitorlogin " +
            "account_visitorbind account_checkaccount account_changepwd account_modifypwd gs_list web_login " +
            "system_checkfile system_start system_crashinfo player_get player_create player_select player_getloginaward " +
            "player_info player_alldata player_seticon player_setname player_skipstory player_alive " +
            "player_betarechargeaccount player_sakuraoldaccount player_bindmail player_markaward hero_all hero_one_info " +
            "hero_levelup hero_starupinfo hero_starup hero_getoffequip hero_unloadequip hero_putonequip hero_changeskin " +
            "rank_open rank_putonitem rank_putonallitem rank_up skill_up skill_upall equip_levelup equip_classup " +
            "equip_sold equip_resolve pick_open pick_card pick_share pick_getbox pve_showmap pve_showstage pve_fighting " +
            "pve_fightingresult pve_sweeping pve_openbox pve_buyap pve_buytms pve_rank pve_challengeshowstage " +
            "pve_challengefightingresult pve_sakurachallengeshowstage pve_sakurachallengefightingresult guild_open " +
            "guild_search guild_create guild_apply guild_join guild_info guild_sendmail guild_applyopen guild_applycheck " +
            "guild_dismiss guild_changerole guild_notice guild_autojoin guild_setting guild_quit guild_applycancel " +
            "guild_dissolve guild_extralevelup guild_opentask guild_taskstarup guild_completetaskusejewel " +
            "guild_gettaskaward guild_memberfight formation_save pvp_open pvp_formationsave pvp_checkhasmatched " +
            "pvp_normalmatch pvp_levelupmatch pvp_fightingresult pvp_buymatchtms pvp_showotherplayer vip_open vip_feed " +
            "vip_googlefeed vip_testfeed vip_alipay vip_weixinpay vip_sdkpay vip_overage20 item_all item_sold item_compositioninfo " +
            "item_composition item_use item_selectcard shop_open shop_refresh shop_buy guide_save mail_open mail_show " +
            "mail_delallread mail_takenall mail_takenone mail_delone mail_send ranking_pvp ranking_ce ranking_guild " +
            "ranking_raidbosspvp raidboss_info raidboss_getaward raidbosspvp_info raidbosspvp_getaward sponsor_open " +
            "sponsor_free sponsor_jewel sponsor_buyenablenum active_getall active_getsome active_playereward " +
            "active_getaward active_getconditionsum active_getconditiontext active_sdkpayfund active_testpayfund " +
            "active_monthsign exchange_open exchange_getexchange exchange_refreshcard exchange_buytms sula_open " +
            "sula_formation sula_fighting sula_fightingresult sula_live sula_unlive sula_awardinfo sula_getaward " +
            "sula_reset sula_sweeping sula_aflist sula_afbattle sula_afresult recall_info recall_getrecallpackage " +
            "tower_create tower_open tower_save tower_gain tower_levelup tower_search tower_fighting tower_fightingresult " +
            "tower_sweeping tower_techlevelup tower_openbox tower_setking tower_reschange tower_rank redeemcode_redeem " +
            "legend_stage legend_award daytask_getinfo daytask_getaward demon_open demon_rank demon_rankbase demon_battle " +
            "demon_result gift_getall gift_sdkpaygift gift_testpaygift overflow_getbox spring_show spring_battle " +
            "spring_result spring_getbox question_rank question_start question_result achievement_getall " +
            "achievement_getaward friend_open friend_refresh friend_search friend_apply friend_accept friend_denied " +
            "friend_visit friend_gain friend_delete friend_sendmail friend_setcaptain friend_usefriendcaptain " +
            "challenge_getall challenge_refresh challenge_getaward gem_composition gem_set gem_openplay gem_unlockteam " +
            "gem_unlockstage gem_fighting gem_award gem_speedup dimaondstore_info dimaondstore_buy goldendungeon_show " +
            "goldendungeon_battle goldendungeon_result custompve_open custompve_show custompve_battle custompve_result").Split(' '));

        /// <summary>Services sent before a game session exists (version and login URLs, and the session's own start).</summary>
        static bool NeedsSession(string s) => !(s.StartsWith("account_") || s == "version_check" || s == "gs_list" || s == "web_login"
            || s == "system_start" || s == "system_checkfile" || s == "system_crashinfo");

        static bool NeedsPlayer(string s) => NeedsSession(s) && s != "player_get" && s != "player_create" && s != "player_select";

        delegate object Handler(World w, Request r);

        static readonly Dictionary<string, Handler> handlers = new Dictionary<string, Handler>
        {
            ["version_check"] = (w, r) => new { newversion = r["version"], force = 0, hasnew = 0, downloadurl = "", loginurl = w.Url, invite_enable = 0, register_mode = 0, notice = "", name = "" },
            ["account_reg"] = AccountReg,
            ["account_login"] = AccountLogin,
            ["account_visitoraccount"] = (w, r) =>
            {
                int n = w.Accounts.Count + 1;
                while (w.FindAccount("guest" + n) != null) n++;
                return new { account = "guest" + n };
            },
            ["account_visitorlogin"] = VisitorLogin,
            ["account_sdklogin"] = SdkLogin,
            ["account_sdkreg"] = SdkLogin,
            ["account_sdksingle"] = SdkLogin,
            ["account_visitorbind"] = VisitorBind,
            ["account_checkaccount"] = (w, r) => { var a = Must(w.FindAccount(r["account"])); return new { phonenumber = a.Phone, uid = a.Uid }; },
            ["account_changepwd"] = (w, r) =>
            {
                var a = Must(w.FindUid(r["uid"]));
                if (r["pwd"] == "" || r["code"] == "") throw new ServerError(BadRequest, "Missing password or code");
                a.Pwd = r["pwd"];
                return new { };
            },
            ["account_modifypwd"] = (w, r) =>
            {
                var a = Must(w.FindUid(r["uid"]));
                if (a.Pwd != r["oldpwd"]) throw new ServerError(BadPassword, "Wrong password");
                if (r["newpwd"] == "") throw new ServerError(BadRequest, "Missing password");
                a.Pwd = r["newpwd"];
                return new { };
            },
            ["account_bindphone"] = (w, r) => { Must(w.FindUid(r["uid"])).Phone = r["phonenumber"]; return new { }; },
            ["gs_list"] = (w, r) => { CheckToken(w, r); return new { gslist = w.Servers, open_visitor = 1, recommend_list = string.Join(",", w.Servers.Select(s => s.id)) }; },
            ["system_start"] = (w, r) =>
            {
                var a = CheckToken(w, r);
                if (!w.Servers.Exists(s => s.id == r.Int("gsid"))) throw new ServerError(BadRequest, "No such server");
                return new { sid = w.StartSession(a, r.Int("gsid")).Sid };
            },
            // The data patch is the one table the launcher's data step writes into the run folder (the server's own address):
            // named by a version (an empty one tells the client to wipe its patch folder), with nothing to download; no asset or bundle URLs.
            ["system_checkfile"] = (w, r) => new
            {
                data = new { version = r["version"] + ".1", verify = "", url = "", urls = new string[0], zips = new object[0], size = 0 },
                assets = new { version = r["version"], verify = "", url = "", urls = new string[0], zips = new object[0], size = 0 },
                ab = new { version = r["version"], verify = "", url = "", urls = new string[0], zips = new object[0], size = 0 },
            },
            ["player_get"] = (w, r) => new
            {
                players = w.Players.Where(p => p.Uid == r.Session.Uid && p.GsId == r.Session.GsId)
                    .Select(p => new { playerid = p.Id, playername = p.Name, iconid = p.Icon, lv = p.Level }).ToList()
            },
            ["player_create"] = (w, r) =>
            {
                if (w.Players.Exists(p => p.Uid == r.Session.Uid && p.GsId == r.Session.GsId)) throw new ServerError(AccountTaken, "This account already has a player");
                if (r["playername"] == "" || w.Players.Exists(p => p.Name == r["playername"])) throw new ServerError(AccountTaken, "Name taken");
                var p = w.CreatePlayer(w.FindUid(r.Session.Uid), r.Session.GsId, r["playername"], r["iconid"] == "" ? "100" : r["iconid"]);
                // A player who starts in the tutorial has the mage its steps train first and alone in the team: they add the cards its draws give.
                // A spare copy of a starter is the material that its level step feeds the mage.
                var mage = p.Heroes.Find(h => h.card_key == "30501");
                if (w.NewPlayerGuide < 500 && p.Heroes.Remove(mage)) { p.Heroes.Insert(0, mage); p.Formations[0].list = mage.heroid.ToString(); p.Cards.Add(new SimpleCard { card_key = "50602", card_num = 1 }); }
                return new { playerid = p.Id };
            },
            ["player_select"] = (w, r) =>
            {
                var p = w.FindPlayer(r.Int("playerid"));
                if (p == null || p.Uid != r.Session.Uid || p.GsId != r.Session.GsId) throw new ServerError(BadRequest, "No such player");
                r.Session.PlayerId = p.Id;
                return new { playerid = p.Id, createtm = p.CreateTm, overflow_exp = p.OverflowExp, time = (int)World.Now, timezone_offset = w.TimezoneOffset.ToString(), sakura_oldaccount_award = p.Library.SakuraAward ? 1 : 0 };
            },
            ["player_info"] = (w, r) => new { playerinfo = Playerinfo(r.Player), extendinfo = Extendinfo(w, r.Player), switchinfo = Switchinfo(w) },
            ["player_alldata"] = (w, r) =>
            {
                var p = r.Player;
                return new
                {
                    playerinfo = Playerinfo(p), extendinfo = Extendinfo(w, p), switchinfo = Switchinfo(w),
                    friendinfo = new { friends = p.Friends.Select(w.FindPlayer).Where(f => f != null).Select(f => MailFriends.Friend(p, f)).ToList(), today_used_heroid = p.Stage.UsedFriendHeroes },
                    heros = p.Heroes, simple_equips = p.Equips, items = p.Items, cards = p.Cards,
                };
            },
            ["player_alive"] = (w, r) =>
            {
                var p = r.Player;
                var notify = new Dictionary<string, object>();
                foreach (var f in p.NotifyFlags) notify[f] = 1;
                p.NotifyFlags.Clear();
                if (p.Mails.Exists(m => m.read == 0)) notify["mail"] = 1;
                notify["myguildid"] = p.GuildId;
                notify["resumeaptm"] = p.ResumeApTm.ToString();
                if (w.Marquee != "") notify["marquee"] = new { bc = w.Marquee };
                return new { ap = p.Ap, resumeaptm = (int)p.ResumeApTm, notify_json = Newtonsoft.Json.JsonConvert.SerializeObject(notify) };
            },
            ["player_setname"] = MainCity.SetName,
            ["player_seticon"] = MainCity.SetIcon,
            ["sponsor_jewel"] = MainCity.SponsorJewel,
            ["equip_sold"] = Inventory.EquipSold, ["equip_resolve"] = Inventory.EquipResolve, ["item_sold"] = Inventory.ItemSold,
            ["item_use"] = Inventory.ItemUse, ["hero_one_info"] = Inventory.HeroOneInfo, ["item_selectcard"] = Inventory.SelectCard,
            ["exchange_open"] = Inventory.ExchangeOpen, ["exchange_refreshcard"] = Inventory.ExchangeRefresh, ["exchange_getexchange"] = Inventory.ExchangeGet,
            ["guide_save"] = (w, r) => { r.Player.SetGuide(r["guidetype"], r.Int("guideid")); return new { }; },
            ["recall_info"] = Vip.RecallState, ["recall_getrecallpackage"] = Vip.RecallPack,
            ["active_getall"] = (w, r) => { Daily.MonthState(r.Player); return new { actives = w.Actives.Select(a => Events.Live(w, a, r.Player)).ToList(), active_list = Newtonsoft.Json.JsonConvert.SerializeObject(r.Player.ActiveStatus) }; },
            ["active_getconditiontext"] = (w, r) => new { textlist = w.ConditionTexts },
            ["active_playereward"] = (w, r) => new
            {
                json_award = r.Player.ActiveAwards.TryGetValue(r.Int("id"), out var s) ? s : "{}",
                active_list = Newtonsoft.Json.JsonConvert.SerializeObject(r.Player.ActiveStatus),
            },
            ["daytask_getinfo"] = Daily.Info, ["daytask_getaward"] = Daily.GetAward, ["achievement_getall"] = Daily.Achievements, ["achievement_getaward"] = Daily.AchievementAward,
            ["challenge_getall"] = Daily.ChallengeAll, ["challenge_getaward"] = Daily.ChallengeAward, ["challenge_refresh"] = Daily.ChallengeRefresh, ["active_monthsign"] = Daily.MonthSign,
            ["mail_open"] = MailFriends.MailOpen, ["mail_show"] = MailFriends.Show, ["mail_takenone"] = MailFriends.TakeOne,
            ["mail_takenall"] = MailFriends.TakeAll, ["mail_delone"] = MailFriends.DelOne, ["friend_open"] = MailFriends.FriendOpen,
            ["friend_refresh"] = MailFriends.Refresh, ["friend_search"] = MailFriends.Search, ["friend_apply"] = MailFriends.Apply,
            ["friend_accept"] = MailFriends.Accept, ["friend_denied"] = MailFriends.Deny, ["friend_visit"] = MailFriends.Visit,
            ["friend_gain"] = MailFriends.Gain, ["friend_delete"] = MailFriends.Delete, ["friend_sendmail"] = MailFriends.SendMail,
            ["friend_setcaptain"] = MailFriends.SetCaptain,
            ["hero_levelup"] = Heroes.LevelUp, ["hero_starup"] = Heroes.StarUp, ["rank_putonitem"] = Heroes.PutOnRank,
            ["rank_putonallitem"] = Heroes.PutOnAllRanks, ["rank_up"] = Heroes.RankUp, ["item_composition"] = Heroes.Compose,
            ["skill_up"] = Heroes.SkillUp, ["skill_upall"] = Heroes.SkillUpAll, ["hero_putonequip"] = Heroes.PutOnEquip,
            ["equip_levelup"] = Heroes.EquipLevelUp, ["equip_classup"] = Heroes.EquipClassUp, ["hero_unloadequip"] = Heroes.UnloadEquip,
            ["hero_changeskin"] = Heroes.ChangeSkin, ["formation_save"] = Heroes.SaveFormation,
            ["pick_open"] = Shop.PickOpen, ["pick_card"] = Shop.PickCard, ["pick_getbox"] = Shop.PickGetbox, ["pick_share"] = Shop.PickShare,
            ["shop_open"] = Shop.ShopOpen, ["shop_refresh"] = Shop.ShopRefresh, ["shop_buy"] = Shop.ShopBuy,
            ["dimaondstore_info"] = Shop.StoreOpen, ["dimaondstore_buy"] = Shop.StoreBuy, ["sponsor_open"] = Shop.SponsorOpen, ["sponsor_free"] = Shop.SponsorFree,
            // Billing is unpaid: an order is only recorded; World.MarkPaid is the only way it is fed.
            ["vip_sdkpay"] = Vip.Pay, ["gift_sdkpaygift"] = Vip.PayGift, ["active_sdkpayfund"] = Vip.PayFund,
            ["pve_showmap"] = Stage.ShowMap, ["pve_showstage"] = Stage.ShowStage, ["pve_buytms"] = Stage.BuyTimes, ["pve_fighting"] = Stage.Fighting,
            ["pve_fightingresult"] = Stage.FightingResult, ["pve_sweeping"] = Stage.Sweeping, ["pve_openbox"] = Stage.OpenBox, ["pve_rank"] = Stage.Rank,
            ["pve_sakurachallengeshowstage"] = Sakura.ShowStage, ["pve_sakurachallengefightingresult"] = Sakura.FightingResult,
            ["friend_usefriendcaptain"] = Stage.UseFriendCaptain,
            ["goldendungeon_show"] = Challenge.GoldShow, ["goldendungeon_battle"] = Challenge.GoldBattle, ["goldendungeon_result"] = Challenge.GoldResult,
            ["demon_open"] = Demon.Open, ["demon_rank"] = Demon.Rank, ["demon_rankbase"] = Demon.RankBase, ["demon_battle"] = Demon.Battle, ["demon_result"] = Demon.Result,
            ["sula_open"] = Sula.Open, ["sula_formation"] = Sula.Formation, ["sula_fighting"] = Sula.Fighting, ["sula_fightingresult"] = Sula.FightingResult,
            ["sula_live"] = Sula.Live, ["sula_awardinfo"] = Sula.AwardInfo, ["sula_getaward"] = Sula.GetAward, ["sula_reset"] = Sula.Reset, ["sula_sweeping"] = Sula.Sweeping,
            ["sula_aflist"] = Sula.AfList, ["sula_afbattle"] = Sula.AfBattle, ["sula_afresult"] = Sula.AfResult,
            ["vip_open"] = Vip.Open, ["gift_getall"] = Vip.Gifts, ["active_getaward"] = Vip.GetAward, ["active_getconditionsum"] = Events.ConditionSum, ["active_getsome"] = Events.GetSome,
            ["overflow_getbox"] = Events.OverflowBox, ["spring_getbox"] = Events.SpringBox,
            ["spring_show"] = Spring.Show, ["spring_battle"] = Spring.Battle, ["spring_result"] = Spring.Result, ["custompve_open"] = Spring.CustomOpen,
            ["custompve_show"] = Spring.CustomShow, ["custompve_battle"] = Spring.CustomBattle, ["custompve_result"] = Spring.CustomResult,
            ["question_start"] = Events.QuizStart, ["question_result"] = Events.QuizResult, ["question_rank"] = Events.QuizRank,
            ["gem_openplay"] = TowerGem.GemOpen, ["gem_unlockteam"] = TowerGem.UnlockTeam, ["gem_unlockstage"] = TowerGem.UnlockStage, ["gem_fighting"] = TowerGem.Fighting,
            ["tower_open"] = TowerGem.TowerOpen, ["tower_create"] = TowerGem.TowerCreate, ["tower_save"] = TowerGem.TowerSave, ["tower_gain"] = TowerGem.TowerGain,
            ["tower_levelup"] = TowerGem.TowerLevelup, ["tower_techlevelup"] = TowerGem.TowerTechLevelup,
            ["tower_openbox"] = TowerGem.TowerOpenBox, ["tower_setking"] = TowerGem.TowerSetKing, ["tower_reschange"] = TowerGem.TowerResChange, ["tower_rank"] = TowerGem.TowerRank,
            ["tower_search"] = TowerGem.TowerSearch, ["tower_fighting"] = TowerGem.TowerFighting, ["tower_fightingresult"] = TowerGem.TowerFightingResult,
            ["gem_speedup"] = TowerGem.Speedup, ["gem_award"] = TowerGem.Award, ["gem_set"] = TowerGem.GemSet, ["gem_composition"] = TowerGem.Composition,
            ["guild_open"] = Guilds.Open, ["guild_search"] = Guilds.Search, ["guild_create"] = Guilds.Create, ["guild_apply"] = Guilds.Apply,
            ["guild_applycancel"] = Guilds.ApplyCancel, ["guild_join"] = Guilds.Join, ["guild_info"] = (w, r) => Guilds.Info(w, Guilds.Mine(w, r), r.Player, true),
            ["guild_applyopen"] = Guilds.ApplyOpen, ["guild_applycheck"] = Guilds.ApplyCheck, ["guild_dismiss"] = Guilds.Dismiss, ["guild_changerole"] = Guilds.ChangeRole,
            ["guild_notice"] = Guilds.Notice, ["guild_setting"] = Guilds.Setting, ["guild_extralevelup"] = Guilds.ExtraLevelUp, ["guild_sendmail"] = Guilds.SendMail,
            ["guild_quit"] = Guilds.Quit, ["guild_dissolve"] = Guilds.Dissolve, ["guild_opentask"] = Guilds.OpenTask, ["guild_taskstarup"] = Guilds.TaskStarUp,
            ["pvp_open"] = Pvp.Open, ["pvp_formationsave"] = Pvp.SaveTeam, ["pvp_normalmatch"] = Pvp.NormalMatch, ["pvp_levelupmatch"] = Pvp.LevelUpMatch,
            ["pvp_fightingresult"] = Pvp.FightingResult, ["pvp_buymatchtms"] = Pvp.BuyTimes, ["pvp_showotherplayer"] = Pvp.ShowOtherPlayer,
            ["ranking_pvp"] = Pvp.RankingPvp, ["ranking_ce"] = Pvp.RankingCe, ["ranking_guild"] = Pvp.RankingGuild, ["ranking_raidbosspvp"] = Pvp.RankingRaidPvp,
            ["raidboss_info"] = Raid.Info, ["raidboss_getaward"] = Raid.GetAward, ["raidbosspvp_getaward"] = Raid.PvpGetAward,
            ["legend_stage"] = Library.LegendStage, ["legend_award"] = Library.LegendAward, ["redeemcode_redeem"] = Library.Redeem,
            ["player_bindmail"] = Library.BindMail, ["player_betarechargeaccount"] = Library.BetaRecharge,
            ["player_sakuraoldaccount"] = Library.SakuraOldAccount, ["account_sdkbind"] = Library.SdkBind,
            ["guild_completetaskusejewel"] = Guilds.CompleteTask, ["guild_gettaskaward"] = Guilds.TaskAward, ["guild_memberfight"] = Guilds.MemberFight,
        };

        /// <summary>
        /// Answers one request in the shape ServerConnector reads. Game commands carry the session
        /// id as "sid"; replies to a selected player carry its Pinfo block as playerinfo.
        /// </summary>
        public static object Dispatch(World w, Request r)
        {
            int code = 0; string msg = ""; object result = new { };
            try
            {
                if (!Known.Contains(r.Service ?? "")) throw new ServerError(BadRequest, "Unknown service");
                if (NeedsSession(r.Service))
                {
                    r.Session = w.FindSession(r["sid"]) ?? throw new ServerError(NoSession, "Session expired, please log in again");
                    r.Player = w.FindPlayer(r.Session.PlayerId);
                    if (NeedsPlayer(r.Service) && r.Player == null) throw new ServerError(NoPlayer, "No player selected");
                }
                r.Player?.RegenAp(World.Now);
                if (r.Player != null) r.Player.LastOpTm = World.Now;
                if (handlers.TryGetValue(r.Service, out var h))
                {
                    result = h(w, r);
                    if (r.Player != null && result.GetType().GetProperty("playerinfo") == null)
                        result = WithPinfo(result, r.Player);
                }
                else Console.WriteLine("unhandled: " + r.Service);
            }
            catch (ServerError e) { code = e.Code; msg = e.Message; result = new { }; }
            return new { errcode = code, errtype = 1, errmsg = msg, param = code == 0 ? "0" : "", gzip = 0, encrypt = 0, result };
        }

        static object WithPinfo(object result, Player p)
        {
            var j = Newtonsoft.Json.Linq.JObject.FromObject(result);
            j["playerinfo"] = Newtonsoft.Json.Linq.JObject.FromObject(Pinfo(p));
            return j;
        }

        static T Must<T>(T found) where T : class => found ?? throw new ServerError(NoAccount, "No such account");

        static Account CheckToken(World w, Request r)
        {
            var a = w.FindUid(r["uid"]);
            if (a == null || a.Token == "" || a.Token != r["access_token"]) throw new ServerError(BadToken, "Login expired, please log in again");
            return a;
        }

        static object LoginReply(World w, Account a)
        {
            w.IssueToken(a);
            return new
            {
                have_reg = w.Players.Exists(p => p.Uid == a.Uid) ? 1 : 0, account = a.Name, uid = a.Uid, phonenumber = a.Phone,
                time = a.Time, random = a.Random, access_token = a.Token, mark_award = 0, bind_account = "",
            };
        }

        static object AccountReg(World w, Request r)
        {
            string name = r["mail"], pwd = r["pwd"];
            if (name == "" || pwd == "") throw new ServerError(BadRequest, "Missing account or password");
            if (w.FindAccount(name) != null) throw new ServerError(AccountTaken, "Account already exists");
            w.AddAccount(name, pwd).Phone = r["phonenumber"];
            return new { };
        }

        static object AccountLogin(World w, Request r)
        {
            var a = w.FindAccount(r["mail"]);
            if (a == null || a.Visitor) throw new ServerError(NoAccount, "No such account");
            if (a.Pwd != r["pwd"]) throw new ServerError(BadPassword, "Wrong password");
            return LoginReply(w, a);
        }

        /// <summary>A guest name logs in as it is, made on first use; a guest bound to a real account is refused.</summary>
        static object VisitorLogin(World w, Request r)
        {
            string name = r["account"];
            if (name == "") throw new ServerError(BadRequest, "Missing account");
            var a = w.FindAccount(name) ?? w.Accounts.Find(o => o.GuestName == name) ?? w.AddAccount(name, "", visitor: true);
            if (!a.Visitor) throw new ServerError(VisitorBound, "This guest account is bound, please log in with it");
            return LoginReply(w, a);
        }

        /// <summary>A sign-in service's user logs in as the account named after its channel and uid, made on first use.</summary>
        static object SdkLogin(World w, Request r)
        {
            if (r["uid"] == "") throw new ServerError(BadRequest, "Missing uid");
            string name = "sdk" + r["channelid"] + "_" + r["uid"];
            return LoginReply(w, w.FindAccount(name) ?? w.AddAccount(name, ""));
        }

        static object VisitorBind(World w, Request r)
        {
            var a = w.FindAccount(r["visitor_account"]);
            if (a == null || !a.Visitor) throw new ServerError(NoAccount, "No such guest account");
            if (r["account"] == "" || r["pwd"] == "") throw new ServerError(BadRequest, "Missing account or password");
            if (w.FindAccount(r["account"]) != null) throw new ServerError(AccountTaken, "Account already exists");
            a.GuestName = a.Name; a.Name = r["account"]; a.Pwd = r["pwd"]; a.Visitor = false;
            return new { };
        }

        static object Pinfo(Player p) => new
        {
            lv = p.Level, last_levelup_tm = p.LastLevelupTm, exp = p.Exp, gold = p.Gold, sysjewel = p.SysJewel, userjewel = p.UserJewel,
            ap = p.Ap, adventure_tms = p.Stage.AdventureLeft, adventure_buy_tms = p.Stage.AdventureBought, resumeaptm = (int)p.ResumeApTm, overflow_exp = p.OverflowExp,
        };

        static object Playerinfo(Player p) => new
        {
            playerid = p.Id, playername = p.Name, iconid = p.Icon, lv = p.Level, vip = p.Vip, heromaxlv = p.Level, exp = p.Exp, maxexp = p.MaxExp,
            gold = p.Gold, sysjewel = p.SysJewel, userjewel = p.UserJewel, ap = p.Ap, ce = p.Ce, createtm = p.CreateTm, last_levelup_tm = p.LastLevelupTm,
        };

        static object Extendinfo(World w, Player p)
        {
            var g = w.Guilds.Find(o => o.Id == p.GuildId);
            return new
            {
                formation = new { sn = 1, heros = p.FormationHeroes(1) },
                formation_list = p.Formations, guideid_list = p.Guides, tuitu = Stage.Tuitu(p), adventure_tms = p.Stage.AdventureLeft, adventure_buy_tms = p.Stage.AdventureBought,
                notice_url = w.NoticeUrl, skip_story = 0, guildid = p.GuildId, guild_lv = g?.Lv ?? 0, guildcoin = p.Coin, buyaptms = 0, pvp_keyid = 0,
                new_mail = p.Mails.Count(m => m.read == 0), pubs = new object[0], buy_gold_tms = p.BuyGoldTms, buy_ap_tms = p.BuyApTms, buy_sp_tms = 0,
                buy_badge_tms = 0, buy_sula_coin_tms = 0, sponsors = MainCity.Sponsors(p), towerid = p.Tower.Lv, tower_gaincd = 0, badge = p.Badge, sula_coin = p.SulaCoin,
                sula_list = new object[0], legend_list = Library.Legends(p), active_list = Newtonsoft.Json.JsonConvert.SerializeObject(p.ActiveStatus),
                share_setting = Shop.ShareSetting(p), sakura_challenge_heroids = Sakura.HeroIds(p), bind_mail = p.Library.Mail == "" ? 0 : 1,
                pick10_tms = 0, pay_tms = 0, sponsor_enable_num = 0,
            };
        }

        static object Switchinfo(World w) => new
        {
            voice = 1, city_fireworks = 0, ios_check = 0, swich_showvip = 1, switch_shownotice = 1, alive_interval = 15, switch_redeemcode = 1,
            switch_showactivebannar = 1, legend_card_list = Library.LegendCards(), open_chapter = 20, switch_kumoraaward = 0, open_bind = 1,
            second_pick10_free_lv = 0, second_pick10_free_guide = 0, switch_exchangecard = 1, switch_sakura = 0, switch_voicechat = 0,
            switch_sakura_oldaccount = w.SakuraOldAccountSwitch, switch_gift_purchase = 1, switch_fund_purchase = 1, switch_month_sign = 1,
            switch_menu_linkage_label = 1, switch_vip = 1, switch_sold_equip = 1, switch_friendvalue_pickcard = 1, switch_ranking_ce = 1,
            switch_show_walkthrough = 1, switch_gem = 1, switch_helpcenter = 1, switch_sendmail = 1, switch_openweb = 0, switch_exchangecode = 1,
        };
    }
}
