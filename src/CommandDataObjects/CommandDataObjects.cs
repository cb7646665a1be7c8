/*
 * Holds the protocol data for server calls: a version string, a table that turns each Command
 * value into its lowercase wire name, and the protobuf-net contracts that replies are decoded
 * into. A caller picks a Command, gets its wire name through command(), and decodes the reply into
 * the matching Responce class; GameStartController passes such classes as the type argument to
 * ServerCommand's send. The contracts share no state, and their ProtoMember numbers, not their
 * field names, fix the wire layout.
 */
using UnityEngine;
using ProtoBuf;
using System.Collections.Generic;

namespace CommandDataObjects
{
	/// <summary>
	/// The version is a static field with no ProtoMember, so protobuf-net writes nothing for it
	/// when an instance is serialized; it is a process-wide value, and because it is not readonly
	/// one assignment changes it for every reader.
	/// </summary>
	[ProtoContract]
	public class ProtocolVersion
	{
		public static string version = "1.9.4.2";
	}
	/// <summary>
	/// Wire names come from an explicit table, not from the enum names, because the spellings
	/// follow no single rule: HeroOneInfo becomes hero_one_info with an underscore at every word
	/// break, while AccountSdkbind becomes account_sdkbind with only the first break marked.
	/// </summary>
	public static class CommandExtensions
	{
		/// <summary>
		/// The collection initializer calls Add for each pair, so listing the same Command twice
		/// would throw while the static class is initialised, and every later call to command()
		/// would then fail with a TypeInitializationException. A Command value with no entry here
		/// makes command() return null.
		/// </summary>
		private static Dictionary<Command,string> commands = new Dictionary<Command,string>(){
			{Command.VersionCheck,"version_check"},
			{Command.AccountReg,"account_reg"},
			{Command.AccountLogin,"account_login"},
			{Command.AccountSdkbind,"account_sdkbind"},
			{Command.AccountSdkreg,"account_sdkreg"},
			{Command.AccountSdklogin,"account_sdklogin"},
			{Command.AccountSdksingle,"account_sdksingle"},
			{Command.AccountBindphone,"account_bindphone"},
			{Command.AccountCheck,"account_check"},
			{Command.AccountCreaterole,"account_createrole"},
			{Command.AccountVisitoraccount,"account_visitoraccount"},
			{Command.AccountVisitorlogin,"account_visitorlogin"},
			{Command.AccountVisitorbind,"account_visitorbind"},
			{Command.AccountCheckaccount,"account_checkaccount"},
			{Command.AccountChangepwd,"account_changepwd"},
			{Command.AccountModifypwd,"account_modifypwd"},
			{Command.GsList,"gs_list"},
			{Command.WebLogin,"web_login"},
			{Command.SystemCheckfile,"system_checkfile"},
			{Command.SystemStart,"system_start"},
			{Command.SystemCrashinfo,"system_crashinfo"},
			{Command.PlayerGet,"player_get"},
			{Command.PlayerCreate,"player_create"},
			{Command.PlayerSelect,"player_select"},
			{Command.PlayerGetloginaward,"player_getloginaward"},
			{Command.PlayerInfo,"player_info"},
			{Command.PlayerAlldata,"player_alldata"},
			{Command.PlayerSeticon,"player_seticon"},
			{Command.PlayerSetname,"player_setname"},
			{Command.PlayerSkipstory,"player_skipstory"},
			{Command.PlayerAlive,"player_alive"},
			{Command.PlayerBetarechargeaccount,"player_betarechargeaccount"},
			{Command.PlayerSakuraoldaccount,"player_sakuraoldaccount"},
			{Command.PlayerBindmail,"player_bindmail"},
			{Command.PlayerMarkaward,"player_markaward"},
			{Command.HeroAll,"hero_all"},
			{Command.HeroOneInfo,"hero_one_info"},
			{Command.HeroLevelup,"hero_levelup"},
			{Command.HeroStarupinfo,"hero_starupinfo"},
			{Command.HeroStarup,"hero_starup"},
			{Command.HeroGetoffequip,"hero_getoffequip"},
			{Command.HeroUnloadequip,"hero_unloadequip"},
			{Command.HeroPutonequip,"hero_putonequip"},
			{Command.HeroChangeskin,"hero_changeskin"},
			{Command.RankOpen,"rank_open"},
			{Command.RankPutonitem,"rank_putonitem"},
			{Command.RankPutonallitem,"rank_putonallitem"},
			{Command.RankUp,"rank_up"},
			{Command.SkillUp,"skill_up"},
			{Command.SkillUpall,"skill_upall"},
			{Command.EquipLevelup,"equip_levelup"},
			{Command.EquipClassup,"equip_classup"},
			{Command.EquipSold,"equip_sold"},
			{Command.EquipResolve,"equip_resolve"},
			{Command.PickOpen,"pick_open"},
			{Command.PickCard,"pick_card"},
			{Command.PickShare,"pick_share"},
			{Command.PickGetbox,"pick_getbox"},
			{Command.PveShowmap,"pve_showmap"},
			{Command.PveShowstage,"pve_showstage"},
			{Command.PveFighting,"pve_fighting"},
			{Command.PveFightingresult,"pve_fightingresult"},
			{Command.PveSweeping,"pve_sweeping"},
			{Command.PveOpenbox,"pve_openbox"},
			{Command.PveBuyap,"pve_buyap"},
			{Command.PveBuytms,"pve_buytms"},
			{Command.PveRank,"pve_rank"},
			{Command.PveChallengeshowstage,"pve_challengeshowstage"},
			{Command.PveChallengefightingresult,"pve_challengefightingresult"},
			{Command.PveSakurachallengeshowstage,"pve_sakurachallengeshowstage"},
			{Command.PveSakurachallengefightingresult,"pve_sakurachallengefightingresult"},
			{Command.GuildOpen,"guild_open"},
			{Command.GuildSearch,"guild_search"},
			{Command.GuildCreate,"guild_create"},
			{Command.GuildApply,"guild_apply"},
			{Command.GuildJoin,"guild_join"},
			{Command.GuildInfo,"guild_info"},
			{Command.GuildSendmail,"guild_sendmail"},
			{Command.GuildApplyopen,"guild_applyopen"},
			{Command.GuildApplycheck,"guild_applycheck"},
			{Command.GuildDismiss,"guild_dismiss"},
			{Command.GuildChangerole,"guild_changerole"},
			{Command.GuildNotice,"guild_notice"},
			{Command.GuildAutojoin,"guild_autojoin"},
			{Command.GuildSetting,"guild_setting"},
			{Command.GuildQuit,"guild_quit"},
			{Command.GuildApplycancel,"guild_applycancel"},
			{Command.GuildDissolve,"guild_dissolve"},
			{Command.GuildExtralevelup,"guild_extralevelup"},
			{Command.GuildOpentask,"guild_opentask"},
			{Command.GuildTaskstarup,"guild_taskstarup"},
			{Command.GuildCompletetaskusejewel,"guild_completetaskusejewel"},
			{Command.GuildGettaskaward,"guild_gettaskaward"},
			{Command.GuildMemberfight,"guild_memberfight"},
			{Command.FormationSave,"formation_save"},
			{Command.PvpOpen,"pvp_open"},
			{Command.PvpFormationsave,"pvp_formationsave"},
			{Command.PvpCheckhasmatched,"pvp_checkhasmatched"},
			{Command.PvpNormalmatch,"pvp_normalmatch"},
			{Command.PvpLevelupmatch,"pvp_levelupmatch"},
			{Command.PvpFightingresult,"pvp_fightingresult"},
			{Command.PvpBuymatchtms,"pvp_buymatchtms"},
			{Command.PvpShowotherplayer,"pvp_showotherplayer"},
			{Command.VipOpen,"vip_open"},
			{Command.VipFeed,"vip_feed"},
			{Command.VipGooglefeed,"vip_googlefeed"},
			{Command.VipTestfeed,"vip_testfeed"},
			{Command.VipAlipay,"vip_alipay"},
			{Command.VipWeixinpay,"vip_weixinpay"},
			{Command.VipSdkpay,"vip_sdkpay"},
			{Command.VipOverage20,"vip_overage20"},
			{Command.ItemAll,"item_all"},
			{Command.ItemSold,"item_sold"},
			{Command.ItemCompositioninfo,"item_compositioninfo"},
			{Command.ItemComposition,"item_composition"},
			{Command.ItemUse,"item_use"},
			{Command.ItemSelectcard,"item_selectcard"},
			{Command.ShopOpen,"shop_open"},
			{Command.ShopRefresh,"shop_refresh"},
			{Command.ShopBuy,"shop_buy"},
			{Command.GuideSave,"guide_save"},
			{Command.MailOpen,"mail_open"},
			{Command.MailShow,"mail_show"},
			{Command.MailDelallread,"mail_delallread"},
			{Command.MailTakenall,"mail_takenall"},
			{Command.MailTakenone,"mail_takenone"},
			{Command.MailDelone,"mail_delone"},
			{Command.MailSend,"mail_send"},
			{Command.RankingPvp,"ranking_pvp"},
			{Command.RankingCe,"ranking_ce"},
			{Command.RankingGuild,"ranking_guild"},
			{Command.RankingRaidbosspvp,"ranking_raidbosspvp"},
			{Command.RaidbossInfo,"raidboss_info"},
			{Command.RaidbossGetaward,"raidboss_getaward"},
			{Command.RaidbosspvpInfo,"raidbosspvp_info"},
			{Command.RaidbosspvpGetaward,"raidbosspvp_getaward"},
			{Command.SponsorOpen,"sponsor_open"},
			{Command.SponsorFree,"sponsor_free"},
			{Command.SponsorJewel,"sponsor_jewel"},
			{Command.SponsorBuyenablenum,"sponsor_buyenablenum"},
			{Command.ActiveGetall,"active_getall"},
			{Command.ActiveGetsome,"active_getsome"},
			{Command.ActivePlayereward,"active_playereward"},
			{Command.ActiveGetaward,"active_getaward"},
			{Command.ActiveGetconditionsum,"active_getconditionsum"},
			{Command.ActiveGetconditiontext,"active_getconditiontext"},
			{Command.ActiveSdkpayfund,"active_sdkpayfund"},
			{Command.ActiveTestpayfund,"active_testpayfund"},
			{Command.ActiveMonthsign,"active_monthsign"},
			{Command.ExchangeOpen,"exchange_open"},
			{Command.ExchangeGetexchange,"exchange_getexchange"},
			{Command.ExchangeRefreshcard,"exchange_refreshcard"},
			{Command.ExchangeBuytms,"exchange_buytms"},
			{Command.SulaOpen,"sula_open"},
			{Command.SulaFormation,"sula_formation"},
			{Command.SulaFighting,"sula_fighting"},
			{Command.SulaFightingresult,"sula_fightingresult"},
			{Command.SulaLive,"sula_live"},
			{Command.SulaUnlive,"sula_unlive"},
			{Command.SulaAwardinfo,"sula_awardinfo"},
			{Command.SulaGetaward,"sula_getaward"},
			{Command.SulaReset,"sula_reset"},
			{Command.SulaSweeping,"sula_sweeping"},
			{Command.SulaAflist,"sula_aflist"},
			{Command.SulaAfbattle,"sula_afbattle"},
			{Command.SulaAfresult,"sula_afresult"},
			{Command.RecallInfo,"recall_info"},
			{Command.RecallGetrecallpackage,"recall_getrecallpackage"},
			{Command.TowerCreate,"tower_create"},
			{Command.TowerOpen,"tower_open"},
			{Command.TowerSave,"tower_save"},
			{Command.TowerGain,"tower_gain"},
			{Command.TowerLevelup,"tower_levelup"},
			{Command.TowerSearch,"tower_search"},
			{Command.TowerFighting,"tower_fighting"},
			{Command.TowerFightingresult,"tower_fightingresult"},
			{Command.TowerSweeping,"tower_sweeping"},
			{Command.TowerTechlevelup,"tower_techlevelup"},
			{Command.TowerOpenbox,"tower_openbox"},
			{Command.TowerSetking,"tower_setking"},
			{Command.TowerReschange,"tower_reschange"},
			{Command.TowerRank,"tower_rank"},
			{Command.RedeemcodeRedeem,"redeemcode_redeem"},
			{Command.LegendStage,"legend_stage"},
			{Command.LegendAward,"legend_award"},
			{Command.DaytaskGetinfo,"daytask_getinfo"},
			{Command.DaytaskGetaward,"daytask_getaward"},
			{Command.DemonOpen,"demon_open"},
			{Command.DemonRank,"demon_rank"},
			{Command.DemonRankbase,"demon_rankbase"},
			{Command.DemonBattle,"demon_battle"},
			{Command.DemonResult,"demon_result"},
			{Command.GiftGetall,"gift_getall"},
			{Command.GiftSdkpaygift,"gift_sdkpaygift"},
			{Command.GiftTestpaygift,"gift_testpaygift"},
			{Command.OverflowGetbox,"overflow_getbox"},
			{Command.SpringShow,"spring_show"},
			{Command.SpringBattle,"spring_battle"},
			{Command.SpringResult,"spring_result"},
			{Command.SpringGetbox,"spring_getbox"},
			{Command.QuestionRank,"question_rank"},
			{Command.QuestionStart,"question_start"},
			{Command.QuestionResult,"question_result"},
			{Command.AchievementGetall,"achievement_getall"},
			{Command.AchievementGetaward,"achievement_getaward"},
			{Command.FriendOpen,"friend_open"},
			{Command.FriendRefresh,"friend_refresh"},
			{Command.FriendSearch,"friend_search"},
			{Command.FriendApply,"friend_apply"},
			{Command.FriendAccept,"friend_accept"},
			{Command.FriendDenied,"friend_denied"},
			{Command.FriendVisit,"friend_visit"},
			{Command.FriendGain,"friend_gain"},
			{Command.FriendDelete,"friend_delete"},
			{Command.FriendSendmail,"friend_sendmail"},
			{Command.FriendSetcaptain,"friend_setcaptain"},
			{Command.FriendUsefriendcaptain,"friend_usefriendcaptain"},
			{Command.ChallengeGetall,"challenge_getall"},
			{Command.ChallengeRefresh,"challenge_refresh"},
			{Command.ChallengeGetaward,"challenge_getaward"},
			{Command.GemComposition,"gem_composition"},
			{Command.GemSet,"gem_set"},
			{Command.GemOpenplay,"gem_openplay"},
			{Command.GemUnlockteam,"gem_unlockteam"},
			{Command.GemUnlockstage,"gem_unlockstage"},
			{Command.GemFighting,"gem_fighting"},
			{Command.GemAward,"gem_award"},
			{Command.GemSpeedup,"gem_speedup"},
			{Command.DimaondstoreInfo,"dimaondstore_info"},
			{Command.DimaondstoreBuy,"dimaondstore_buy"},
			{Command.GoldendungeonShow,"goldendungeon_show"},
			{Command.GoldendungeonBattle,"goldendungeon_battle"},
			{Command.GoldendungeonResult,"goldendungeon_result"},
			{Command.CustompveOpen,"custompve_open"},
			{Command.CustompveShow,"custompve_show"},
			{Command.CustompveBattle,"custompve_battle"},
			{Command.CustompveResult,"custompve_result"},
		};
		/// <summary>
		/// Extension method, so a caller writes Command.SystemStart.command() and gets
		/// "system_start". It checks the table with ContainsKey and then reads it, and it returns
		/// null instead of throwing for a value that has no entry, so callers see null for unmapped
		/// commands.
		/// </summary>
		public static string command(this Command cmd)
		{
			if(commands.ContainsKey(cmd))
			{
				return commands[cmd];
			}
			return null;
		}
	}

	///////////////////////// responce data
     [ProtoContract]
	public class VersionCheckResponce
	{
		/// <summary>
		/// Reply to version_check. Every contract below is decoded by field number, so renaming a
		/// field keeps old payloads readable but changing a ProtoMember number does not. Here the
		/// numbers run 1 to 9 in declaration order, and a field missing from the payload keeps its
		/// C# default: 0 for the ints, null for the strings.
		/// </summary>
		[ProtoMember(1)]
		public string newversion;
		[ProtoMember(2)]
		public int force;
		[ProtoMember(3)]
		public int hasnew;
		[ProtoMember(4)]
		public string downloadurl;
		[ProtoMember(5)]
		public string loginurl;
		[ProtoMember(6)]
		public int invite_enable;
		[ProtoMember(7)]
		public int register_mode;
		[ProtoMember(8)]
		public string notice;
		[ProtoMember(9)]
		public string name;
	}
     /// <summary>
     /// A contract with no members, like this one, carries no data, because protobuf-net skips
     /// fields it does not know. What matters for such a reply is only the status code that send
     /// passes to its callback next to the object, as the GameStartController handlers show.
     /// </summary>
     [ProtoContract]
	public class AccountRegResponce
     {
     }
     /// <summary>
     /// Has the same eight members under the same tags as AccountSdkloginResponce and
     /// AccountSdksingleResponce, so one payload decodes the same way into any of the three. Here
     /// time and random are strings, while PlayerSelectResponce carries time as an int.
     /// </summary>
     [ProtoContract]
	public class AccountLoginResponce
	{
		[ProtoMember(1)]
		public int have_reg;
		[ProtoMember(2)]
		public string account;
		[ProtoMember(3)]
		public string uid;
		[ProtoMember(4)]
		public string phonenumber;
		[ProtoMember(5)]
		public string time;
		[ProtoMember(6)]
		public string random;
		[ProtoMember(7)]
		public string access_token;
        [ProtoMember(8)]
        public int mark_award;
	}
     [ProtoContract]
	public class AccountSdkbindResponce
	{
		[ProtoMember(1)]
		public string account;
	}
     /// <summary>
     /// Holds account, uid, time, random and access_token like the login replies, but numbers them
     /// 1 to 5 instead of 2, 3, 5, 6 and 7, so the payloads are not interchangeable: a login
     /// payload's uid at tag 3 would land in time here.
     /// </summary>
     [ProtoContract]
	public class AccountSdkregResponce
	{
		[ProtoMember(1)]
		public string account;
		[ProtoMember(2)]
		public string uid;
		[ProtoMember(3)]
		public string time;
		[ProtoMember(4)]
		public string random;
		[ProtoMember(5)]
		public string access_token;
	}
     [ProtoContract]
	public class AccountSdkloginResponce
	{
		[ProtoMember(1)]
		public int have_reg;
		[ProtoMember(2)]
		public string account;
		[ProtoMember(3)]
		public string uid;
		[ProtoMember(4)]
		public string phonenumber;
		[ProtoMember(5)]
		public string time;
		[ProtoMember(6)]
		public string random;
		[ProtoMember(7)]
		public string access_token;
        [ProtoMember(8)]
        public int mark_award;
	}
     [ProtoContract]
	public class AccountSdksingleResponce
	{
		[ProtoMember(1)]
		public int have_reg;
		[ProtoMember(2)]
		public string account;
		[ProtoMember(3)]
		public string uid;
		[ProtoMember(4)]
		public string phonenumber;
		[ProtoMember(5)]
		public string time;
		[ProtoMember(6)]
		public string random;
		[ProtoMember(7)]
		public string access_token;
        [ProtoMember(8)]
        public int mark_award;
	}
     [ProtoContract]
	public class AccountBindphoneResponce
     {
     }
     /// <summary>
     /// AccountCheckResponce and AccountCreateroleResponce each hold one int named legal at tag 1,
     /// so each can decode the other's payload; an omitted legal reads as 0.
     /// </summary>
     [ProtoContract]
	public class AccountCheckResponce
	{
		[ProtoMember(1)]
		public int legal;
	}
     [ProtoContract]
	public class AccountCreateroleResponce
	{
		[ProtoMember(1)]
		public int legal;
	}
     [ProtoContract]
	public class AccountVisitoraccountResponce
	{
		[ProtoMember(1)]
		public string account;
	}
     /// <summary>
     /// Tags 2 to 8 match the other login replies, but tag 1 is the string bind_account where they
     /// have the int have_reg, so the two layouts agree everywhere except that first field.
     /// </summary>
     [ProtoContract]
	public class AccountVisitorloginResponce
	{
		[ProtoMember(1)]
		public string bind_account;
		[ProtoMember(2)]
		public string account;
		[ProtoMember(3)]
		public string uid;
        [ProtoMember(4)]
        public string phonenumber;
        [ProtoMember(5)]
        public string time;
        [ProtoMember(6)]
        public string random;
        [ProtoMember(7)]
        public string access_token;
        [ProtoMember(8)]
        public int mark_award;
    }
     [ProtoContract]
	public class AccountVisitorbindResponce
     {
     }
     /// <summary>
     /// The order and tags differ from the login replies: phonenumber is tag 1 and uid is tag 2
     /// here, against 4 and 3 there.
     /// </summary>
     [ProtoContract]
	public class AccountCheckaccountResponce
	{
		[ProtoMember(1)]
		public string phonenumber;
		[ProtoMember(2)]
		public string uid;
	}
     [ProtoContract]
	public class AccountChangepwdResponce
     {
     }
     [ProtoContract]
	public class AccountModifypwdResponce
     {
     }
     /// <summary>
     /// gslist holds the server entries. GameStartController.OnGameStart takes one Gsinfo and
     /// copies its url, raidboss_url, chat_url, raidboss_open, raidboss_pvp_open and id into static
     /// connector fields. recommend_list is a single string, not a list.
     /// </summary>
     [ProtoContract]
	public class GsListResponce
	{
		[ProtoMember(1)]
		public List<Gsinfo> gslist;
		[ProtoMember(2)]
		public int open_visitor;
		[ProtoMember(3)]
		public string recommend_list;
	}
     [ProtoContract]
	public class WebLoginResponce
	{
		[ProtoMember(1)]
		public List<GamePlayerinfo> players;
	}
     /// <summary>
     /// Three separate Checkfile sub-messages at tags 1 to 3; any of them that is absent from the
     /// payload stays null.
     /// </summary>
     [ProtoContract]
	public class SystemCheckfileResponce
	{
		[ProtoMember(1)]
		public Checkfile data;
		[ProtoMember(2)]
		public Checkfile assets;
		[ProtoMember(3)]
		public Checkfile ab;
	}
     /// <summary>
     /// GameStartController requests system_start with this type but only checks the status code;
     /// it does not read sid.
     /// </summary>
     [ProtoContract]
	public class SystemStartResponce
	{
		[ProtoMember(1)]
		public string sid;
	}
     [ProtoContract]
	public class SystemCrashinfoResponce
     {
     }
     /// <summary>
     /// GameStartController treats a Count of zero as having no character and creates one;
     /// otherwise it selects players[0] and ignores the other entries.
     /// </summary>
     [ProtoContract]
	public class PlayerGetResponce
	{
		[ProtoMember(1)]
		public List<Player> players;
	}
     [ProtoContract]
	public class PlayerCreateResponce
	{
		[ProtoMember(1)]
		public int playerid;
	}
     /// <summary>
     /// Read by GameStartController.SelectPlayer. createtm goes to PlayerData.createTime, time and
     /// timezone_offset go to TimeManager.SetServerTime, overflow_exp goes to overflowExp and
     /// sakura_oldaccount_award goes to sakuraAward. playerid is not read there. timezone_offset
     /// arrives as a string while time is an int.
     /// </summary>
     [ProtoContract]
	public class PlayerSelectResponce
     {
         [ProtoMember(1)]
         public int playerid;
         [ProtoMember(2)]
         public int createtm;
         [ProtoMember(3)]
         public int overflow_exp;
         [ProtoMember(4)]
         public int time;
         [ProtoMember(5)]
         public string timezone_offset;
         [ProtoMember(6)]
         public int sakura_oldaccount_award;
     }
     [ProtoContract]
	public class PlayerGetloginawardResponce
	{
		[ProtoMember(1)]
		public int award;
	}
     /// <summary>
     /// Read in GameStartController.InitData: the whole object goes to PlayerData.SetBaseInfo,
     /// extendinfo.guideid_list initialises GuideChecker, and playerinfo.playerid is passed to
     /// onStart.
     /// </summary>
     [ProtoContract]
	public class PlayerInfoResponce
	{
		[ProtoMember(1)]
		public Playerinfo playerinfo;
		[ProtoMember(2)]
		public Extendinfo extendinfo;
		[ProtoMember(3)]
		public Switchinfo switchinfo;
	}
     /// <summary>
     /// Tags 1 to 3 repeat PlayerInfoResponce exactly, so a player_info payload decodes into this
     /// type with friendinfo and the four lists left null. Tags 4 to 8 add friendinfo, heros,
     /// simple_equips, items and cards.
     /// </summary>
     [ProtoContract]
	public class PlayerAlldataResponce
	{
		[ProtoMember(1)]
		public Playerinfo playerinfo;
		[ProtoMember(2)]
		public Extendinfo extendinfo;
		[ProtoMember(3)]
		public Switchinfo switchinfo;
		[ProtoMember(4)]
		public Friendinfo friendinfo;
		[ProtoMember(5)]
		public List<HeroOneResponce> heros;
		[ProtoMember(6)]
		public List<SimpleEquip> simple_equips;
		[ProtoMember(7)]
		public List<ItemOne> items;
		[ProtoMember(8)]
		public List<SimpleCard> cards;
	}
     [ProtoContract]
	public class PlayerSeticonResponce
     {
     }
	/// <summary>
	/// Declares no members and, unlike the classes around it, has no ProtoContract attribute;
	/// whatever it carries comes from ResponceBase.
	/// </summary>
	public class PlayerSetnameResponce : ResponceBase
     {
     }
     [ProtoContract]
	public class PlayerSkipstoryResponce
	{
		[ProtoMember(1)]
		public int skip_story;
	}
     /// <summary>
     /// ap and resumeaptm are plain ints; notify_json stays a raw string, and this class does not
     /// parse it.
     /// </summary>
     [ProtoContract]
	public class PlayerAliveResponce
	{
		[ProtoMember(1)]
		public int ap;
		[ProtoMember(2)]
        public int resumeaptm;
        [ProtoMember(3)]
        public string notify_json;
	}
     [ProtoContract]
	public class PlayerBetarechargeaccountResponce
     {
     }
     [ProtoContract]
	public class PlayerSakuraoldaccountResponce
     {
     }
     [ProtoContract]
	public class PlayerBindmailResponce
     {
     }
     /// <summary>
     /// Its one field has the same name as tag 8 of the login replies, mark_award, but here it sits
     /// at tag 1.
     /// </summary>
     [ProtoContract]
	public class PlayerMarkawardResponce
	{
		[ProtoMember(1)]
		public int mark_award;
	}
     /// <summary>
     /// HeroAllResponce and HeroOneInfoResponce both wrap a List&lt;HeroOneResponce&gt; at tag 1,
     /// which is the same element type PlayerAlldataResponce carries at tag 5, so all three hero
     /// lists decode with the same element layout.
     /// </summary>
     [ProtoContract]
	public class HeroAllResponce
	{
		[ProtoMember(1)]
		public List<HeroOneResponce> heros;
	}
     [ProtoContract]
	public class HeroOneInfoResponce
	{
		[ProtoMember(1)]
		public List<HeroOneResponce> heros;
	}
}
