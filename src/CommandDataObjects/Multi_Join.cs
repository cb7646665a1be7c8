/*
 * Declares protobuf-net message classes for player profile and currencies, heroes with their
 * equipment, skills, ranks and gems, and formations. It also covers stage and box progress, battle
 * and sweep rewards, guilds and members, tasks, history, rankings, matches, switch flags and VIP
 * data. Classes compose by holding other contracts as fields or lists; Formation and MatchInfo
 * embed HeroOneResponce lists, which in turn embed Equip, Skill, Rank and GemOne lists. Several
 * classes repeat one tag layout under different names, so their encoded bytes are interchangeable.
 * With only public fields and no methods, the rules to keep are the tag numbers and field types.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    /// <summary>
    /// Player matches the first four tags and types of Playerinfo. A Playerinfo payload read as
    /// Player therefore keeps playerid, playername, iconid and lv, and skips tags 5 to 15 as
    /// unknown fields.
    /// </summary>
    [ProtoContract]
    public class Player
    {
        [ProtoMember(1)]
        public int playerid;
        [ProtoMember(2)]
        public string playername;
        /// <summary>
        /// iconid is a string here and in Playerinfo, Member, ApplyOne and MatchInfo, while
        /// MailOne.from_playericonid is an int, so copying between them needs a conversion.
        /// </summary>
        [ProtoMember(3)]
        public string iconid;
        [ProtoMember(4)]
        public int lv;
    }
    /// <summary>
    /// Pinfo carries lv, exp, gold, sysjewel, userjewel and ap like Playerinfo, but under different
    /// tags (gold is tag 4 here and tag 9 in Playerinfo). The two layouts cannot decode each
    /// other's bytes.
    /// </summary>
    [ProtoContract]
    public class Pinfo
    {
        [ProtoMember(1)]
        public int lv;
        [ProtoMember(2)]
        public int last_levelup_tm;
        [ProtoMember(3)]
        public int exp;

        [ProtoMember(4)]
        public int gold;
        [ProtoMember(5)]
        public int sysjewel;
        [ProtoMember(6)]
        public int userjewel;

        [ProtoMember(7)]
        public int ap;
        [ProtoMember(8)]
        public int adventure_tms;
        [ProtoMember(9)]
        public int adventure_buy_tms;
        [ProtoMember(10)]
        public int resumeaptm;
        [ProtoMember(11)]
        public int overflow_exp;        
    }
    [ProtoContract]
    public class Playerinfo
    {
        [ProtoMember(1)]
        public int playerid;
        [ProtoMember(2)]
        public string playername;
        [ProtoMember(3)]
        public string iconid;
        [ProtoMember(4)]
        public int lv;
        [ProtoMember(5)]
        public int vip;
        [ProtoMember(6)]
        public int heromaxlv;
        [ProtoMember(7)]
        public int exp;
        [ProtoMember(8)]
        public int maxexp;
        [ProtoMember(9)]
        public int gold;
        [ProtoMember(10)]
        public int sysjewel;
        [ProtoMember(11)]
        public int userjewel;

        [ProtoMember(12)]
        public int ap;
        [ProtoMember(13)]
        public int ce;
        [ProtoMember(14)]
        public int createtm;
        [ProtoMember(15)]
        public int last_levelup_tm;
    }
    /// <summary>
    /// Tags 10, 11, 13 and 14 are repeated fields. An empty or null list writes nothing, so a
    /// receiver gets null rather than an empty list for a hero with no equips, skills, ranks or
    /// gems, and must check before iterating.
    /// </summary>
    [ProtoContract]
    public class HeroOneResponce
    {
        [ProtoMember(1)]
        public int heroid;
        [ProtoMember(2)]
        public string card_key;
        [ProtoMember(3)]
        public string class_key;
        [ProtoMember(4)]
        public int star;
        [ProtoMember(5)]
        public int lv;
        [ProtoMember(6)]
        public int exp;
        [ProtoMember(7)]
        public int eatexp;
        [ProtoMember(8)]
        public int locked;
        [ProtoMember(9)]
        public int ce;
        [ProtoMember(10)]
        public List<Equip> equips;
        [ProtoMember(11)]
        public List<Skill> skills;
        [ProtoMember(12)]
        public int rank_lv;
        [ProtoMember(13)]
        public List<Rank> ranks;
        [ProtoMember(14)]
        public List<GemOne> gems;
        [ProtoMember(15)]
        public int skin_id;
    }

    [ProtoContract]
    public class GemOne
    {
        [ProtoMember(1)]
        public int set_type;
        [ProtoMember(2)]
        public int gemid;
    }
    /// <summary>
    /// Equip and SimpleEquip both start with a string eqp_key at tag 1 but differ after it: tag 2
    /// is eqp_type here and eqp_num there. The two classes must not be swapped.
    /// </summary>
    [ProtoContract]
    public class Equip
    {
        [ProtoMember(1)]
        public string eqp_key;
        [ProtoMember(2)]
        public int eqp_type;
        [ProtoMember(3)]
        public int eqplv;
        [ProtoMember(4)]
        public int classlv;
    }
    /// <summary>
    /// SimpleEquip, PveGetEqp, EquipOne and MailGoodsEqp share one layout (string at tag 1, ints at
    /// tags 2 and 3), so any of them can decode another's bytes. Changing a tag in one breaks that
    /// match.
    /// </summary>
    [ProtoContract]
    public class SimpleEquip
    {
        [ProtoMember(1)]
        public string eqp_key;
        [ProtoMember(2)]
        public int eqp_num;
        [ProtoMember(3)]
        public int eqp_lv;
    }
    /// <summary>
    /// SimpleCard has the same tags and types as PveGetHero and MailGoodsHero, so hero-card entries
    /// decode with any of the three.
    /// </summary>
    [ProtoContract]
    public class SimpleCard
    {
        [ProtoMember(1)]
        public int heroid;
        [ProtoMember(2)]
        public string card_key;
        [ProtoMember(3)]
        public int card_num;
    }
    [ProtoContract]
    public class RandomValue
    {
        [ProtoMember(1)]
        public int critical;
        [ProtoMember(2)]
        public int anticritical;
        [ProtoMember(3)]
        public int evade;
        [ProtoMember(4)]
        public int antievade;
        [ProtoMember(5)]
        public int block;
        [ProtoMember(6)]
        public int antiblock;
    }
    [ProtoContract]
    public class Skill
    {
        [ProtoMember(1)]
        public string skill_key;
        [ProtoMember(2)]
        public int skilltype;
        [ProtoMember(3)]
        public int skilllv;
    }
    /// <summary>
    /// Rank's five tags form a prefix of RankPositioninfo, which adds item_type and item_num at
    /// tags 6 and 7. Decoding a RankPositioninfo as Rank silently drops those two values.
    /// </summary>
    [ProtoContract]
    public class Rank
    {
        [ProtoMember(1)]
        public int pos_id;
        [ProtoMember(2)]
        public int rank_id;
        [ProtoMember(3)]
        public int active;
        [ProtoMember(4)]
        public int load;
        [ProtoMember(5)]
        public string item_key;
    }
    /// <summary>
    /// Because an int left at 0 is not written and an absent int reads as 0, a sender's explicit 0
    /// and an unset count look the same to the receiver. Strings such as tuitu, active_list and
    /// sakura_challenge_heroids travel as opaque text whose inner format this class does not
    /// define.
    /// </summary>
    [ProtoContract]
    public class Extendinfo
    {
        [ProtoMember(1)]
        public Formation formation;
        [ProtoMember(2)]
        public List<OneFormation> formation_list;
        [ProtoMember(3)]
        public List<GuideOne> guideid_list;
        [ProtoMember(4)]
        public string tuitu;
        /// <summary>
        /// adventure_tms and adventure_buy_tms also appear in Pinfo, but at tags 8 and 9. The same
        /// values sit under different tags, so each message must be decoded with its own class.
        /// </summary>
        [ProtoMember(5)]
        public int adventure_tms;
        [ProtoMember(6)]
        public int adventure_buy_tms;
        [ProtoMember(7)]
        public string notice_url;
        [ProtoMember(8)]
        public int skip_story;
        [ProtoMember(9)]
        public int guildid;
        [ProtoMember(10)]
        public int guild_lv;
        [ProtoMember(11)]
        public int guildcoin;
        [ProtoMember(12)]
        public int buyaptms;
        [ProtoMember(13)]
        public int pvp_keyid;
        [ProtoMember(14)]
        public int new_mail;
        [ProtoMember(15)]
        public List<Pubinfo> pubs;
        [ProtoMember(16)]
        public int buy_gold_tms;
        [ProtoMember(17)]
        public int buy_ap_tms;
        [ProtoMember(18)]
        public int buy_sp_tms;
        [ProtoMember(19)]
        public int buy_badge_tms;
        [ProtoMember(20)]
        public int buy_sula_coin_tms;
        [ProtoMember(21)]
        public List<Sponsor> sponsors;
        [ProtoMember(22)]
        public int towerid;
        [ProtoMember(23)]
        public int tower_gaincd;
        [ProtoMember(24)]
        public int badge;
        [ProtoMember(25)]
        public int sula_coin;
        [ProtoMember(26)]
        public List<SulaOneMap> sula_list;        
        [ProtoMember(27)]
        public List<LegendCard> legend_list;

        [ProtoMember(28)]
        public string active_list;
        [ProtoMember(29)]
        public ShareSetting share_setting;
        [ProtoMember(30)]
        public string sakura_challenge_heroids;
        [ProtoMember(31)]
        public int bind_mail;
        [ProtoMember(32)]
        public int pick10_tms;
        [ProtoMember(33)]
        public int pay_tms;
        [ProtoMember(34)]
        public int sponsor_enable_num;
    }

    /// <summary>
    /// get_award reuses MailMoney, so the award is described by the same eight amount fields and
    /// tags as mail money.
    /// </summary>
    [ProtoContract]
    public class ShareSetting
    {
        [ProtoMember(1)]
        public int opened;
        [ProtoMember(2)]
        public int cd;
        [ProtoMember(3)]
        public MailMoney get_award;        
    }

    /// <summary>
    /// OneFormation stores its heroes as a single string, while Formation embeds full
    /// HeroOneResponce records and Formationinfo holds a List&lt;int&gt; of heroids. Each shape
    /// needs its own encoding and decoding.
    /// </summary>
    [ProtoContract]
    public class OneFormation
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public string list;
    }
    [ProtoContract]
    public class GuideOne
    {
        [ProtoMember(1)]
        public string guidetype;
        [ProtoMember(2)]
        public int guideid;
    }
    /// <summary>
    /// Every member except legend_card_list is an int. Since zero is not written, a switch set to 0
    /// by the sender and one never set both read as 0, so 0 is the only safe meaning for off.
    /// </summary>
    [ProtoContract]
    public class Switchinfo
    {
        [ProtoMember(1)]
        public int voice;
        [ProtoMember(2)]
        public int city_fireworks;
        [ProtoMember(3)]
        public int ios_check;
        [ProtoMember(4)]
        public int swich_showvip;
        [ProtoMember(5)]
        public int switch_shownotice; //显示公告
        [ProtoMember(6)]
        public int alive_interval;
        [ProtoMember(7)]
        public int switch_redeemcode;
        [ProtoMember(8)]
        public int switch_showactivebannar;
        [ProtoMember(9)]
        public string legend_card_list;
        [ProtoMember(10)]
        public int open_chapter;
        [ProtoMember(11)]
        public int switch_kumoraaward;
        [ProtoMember(12)]
        public int open_bind;
        [ProtoMember(13)]
        public int second_pick10_free_lv;
        [ProtoMember(14)]
        public int second_pick10_free_guide;
        [ProtoMember(15)]
        public int switch_exchangecard;
        [ProtoMember(16)]
        public int switch_sakura;
        [ProtoMember(17)]
        public int switch_voicechat;
        [ProtoMember(18)]
        public int switch_sakura_oldaccount;
        [ProtoMember(19)]
        public int switch_gift_purchase;
        [ProtoMember(20)]
        public int switch_fund_purchase;
        [ProtoMember(21)]
        public int switch_month_sign;
        [ProtoMember(22)]
        public int switch_menu_linkage_label;
        [ProtoMember(23)]
        public int switch_vip;
        [ProtoMember(24)]
        public int switch_sold_equip;
        [ProtoMember(25)]
        public int switch_friendvalue_pickcard;
        [ProtoMember(26)]
        public int switch_ranking_ce;
        [ProtoMember(27)]
        public int switch_show_walkthrough;
        [ProtoMember(28)]
        public int switch_gem;

        [ProtoMember(29)]
        public int switch_helpcenter;
        [ProtoMember(30)]
        public int switch_sendmail;
        [ProtoMember(31)]
        public int switch_openweb;
        [ProtoMember(32)]
        public int switch_exchangecode;
    }
    /// <summary>
    /// Formation nests full hero records, so its encoded size grows with each hero's equips,
    /// skills, ranks and gems, not just with the hero count.
    /// </summary>
    [ProtoContract]
    public class Formation
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public List<HeroOneResponce> heros;
    }
    [ProtoContract]
    public class RankPositioninfo
    {
        [ProtoMember(1)]
        public int pos_id;
        [ProtoMember(2)]
        public int rank_id;
        [ProtoMember(3)]
        public int active;
        [ProtoMember(4)]
        public int load;
        [ProtoMember(5)]
        public string item_key;
        [ProtoMember(6)]
        public int item_type;
        [ProtoMember(7)]
        public int item_num;
    }    
    [ProtoContract]
    public class NeedOneInfo
    {
        [ProtoMember(1)]
        public string needkey;
        [ProtoMember(2)]
        public int type;
        [ProtoMember(3)]
        public int neednum;
        [ProtoMember(4)]
        public int havenum;
    }
    [ProtoContract]
    public class StageInfo
    {
        [ProtoMember(1)]
        public int stageid;
        [ProtoMember(2)]
        public int star;
        [ProtoMember(3)]
        public int reset_tms;
    }

    /// <summary>
    /// BoxInfo and Activebox share one layout of four ints, with needstarnum and needpoint both at
    /// tag 2, so either class decodes the other's bytes.
    /// </summary>
    [ProtoContract]
    public class BoxInfo
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public int needstarnum;
        [ProtoMember(3)]
        public int get;
        [ProtoMember(4)]
        public int open;
    }
    /// <summary>
    /// PveGetItem, ItemOne and MailGoodsItem share tags and types, so item lists from battle,
    /// inventory and mail decode with any of the three.
    /// </summary>
    [ProtoContract]
    public class PveGetItem
    {
        [ProtoMember(1)]
        public string item_key;
        [ProtoMember(2)]
        public int item_type;
        [ProtoMember(3)]
        public int item_num;
    }

    [ProtoContract]
    public class PveGetHero
    {
        [ProtoMember(1)]
        public int heroid;
        [ProtoMember(2)]
        public string card_key;
        [ProtoMember(3)]
        public int card_num;
    }

    [ProtoContract]
    public class PveGetEqp
    {
        [ProtoMember(1)]
        public string eqp_key;
        [ProtoMember(2)]
        public int eqp_num;
        [ProtoMember(3)]
        public int eqp_lv;
    }
    
    /// <summary>
    /// The tags here apply to this class's own members; star is tag 1 and the three reward lists
    /// occupy tags 4 to 6.
    /// </summary>
    public class PveFightResult : ResponceBase
    {
        [ProtoMember(1)]
        public int star;
        [ProtoMember(2)]
        public int gold;
        [ProtoMember(3)]
        public int exp;
        [ProtoMember(4)]
        public List<PveGetItem> itemlist;
        [ProtoMember(5)]
        public List<PveGetHero>  herolist;
        [ProtoMember(6)]
        public List<PveGetEqp> eqplist;
    }
    /// <summary>
    /// This repeats PveFightResult's members but inserts status at tag 1 and moves every other
    /// member up one tag. For example, star is tag 1 there and tag 2 here, so the two results
    /// cannot decode each other's bytes.
    /// </summary>
    public class PveSakuraFightResult : ResponceBase
    {
        [ProtoMember(1)]
        public int status;
        [ProtoMember(2)]
        public int star;
        [ProtoMember(3)]
        public int gold;
        [ProtoMember(4)]
        public int exp;
        [ProtoMember(5)]
        public List<PveGetItem> itemlist;
        [ProtoMember(6)]
        public List<PveGetHero> herolist;
        [ProtoMember(7)]
        public List<PveGetEqp> eqplist;
    }
    //一次扫荡结果
    [ProtoContract]
    public class SweepingResultOne
    {
        /// <summary>
        /// From tag 2 onward this matches PveFightResult's layout, but tag 1 holds sn instead of
        /// star.
        /// </summary>
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public int gold;
        [ProtoMember(3)]
        public int exp;
        [ProtoMember(4)]
        public List<PveGetItem> itemlist;
        [ProtoMember(5)]
        public List<PveGetHero> herolist;
        [ProtoMember(6)]
        public List<PveGetEqp> eqplist;
    }
    
    /// <summary>
    /// OneGuild and GuildBaseInfo agree on tags 1 to 11 but diverge from tag 12. Activepoint is tag
    /// 12 here and tag 15 there, and tag 13 is the int createtm here but the string notice there,
    /// so the two must not be swapped.
    /// </summary>
    [ProtoContract]
    public class OneGuild
    {
        [ProtoMember(1)]
        public int guildid;
        [ProtoMember(2)]
        public string name;
        [ProtoMember(3)]
        public int lv;
        [ProtoMember(4)]
        public int membernum;
        [ProtoMember(5)]
        public int maxnum;
        [ProtoMember(6)]
        public string logoid;
        [ProtoMember(7)]
        public int autojoin;
        [ProtoMember(8)]
        public int joinlv;
        [ProtoMember(9)]
        public int totalranking;
        [ProtoMember(10)]
        public int battleranking;
        [ProtoMember(11)]
        public string presidentname;
        [ProtoMember(12)]
        public int activepoint;
        [ProtoMember(13)]
        public int createtm;
        [ProtoMember(14)]
        public int frozen;
    }
    
    [ProtoContract]
    public class GuildBaseInfo
    {
        [ProtoMember(1)]
        public int guildid;
        [ProtoMember(2)]
        public string name;
        [ProtoMember(3)]
        public int lv;
        [ProtoMember(4)]
        public int membernum;
        [ProtoMember(5)]
        public int maxnum;
        [ProtoMember(6)]
        public string logoid;
        [ProtoMember(7)]
        public int autojoin;
        [ProtoMember(8)]
        public int joinlv;
        [ProtoMember(9)]
        public int totalranking;
        [ProtoMember(10)]
        public int battleranking;
        [ProtoMember(11)]
        public string presidentname;
        [ProtoMember(12)]
        public int extralv;
        [ProtoMember(13)]
        public string notice;
        [ProtoMember(14)]
        public int exp;
        [ProtoMember(15)]
        public int activepoint;
        [ProtoMember(16)]
        public int activelv;
        [ProtoMember(17)]
        public int myguildrole;
        [ProtoMember(18)]
        public int mycoin;
        [ProtoMember(19)]
        public List<Activebox> activeboxs;

    }
    
    [ProtoContract]
    public class Activebox
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public int needpoint;
        [ProtoMember(3)]
        public int get;
        [ProtoMember(4)]
        public int open;
    }
    
    [ProtoContract]
    public class Member
    {
        [ProtoMember(1)]
        public int memberid;
        [ProtoMember(2)]
        public string playername;
        [ProtoMember(3)]
        public string iconid;
        [ProtoMember(4)]
        public int lv;
        [ProtoMember(5)]
        public int role;
        [ProtoMember(6)]
        public int costpoint;
        [ProtoMember(7)]
        public int lastlogintm;
        [ProtoMember(8)]
        public int lastoptm;
    }
    
    [ProtoContract]
    public class ApplyOne
    {
        [ProtoMember(1)]
        public int applyid;
        [ProtoMember(2)]
        public string playername;
        [ProtoMember(3)]
        public string iconid;
        [ProtoMember(4)]
        public int lv;
        [ProtoMember(5)]
        public int pvpkeyid;
        [ProtoMember(6)]
        public string applyword;
    }
    
    /// <summary>
    /// A TaskOpen with no tasks writes no tasks field, and the receiver gets null rather than an
    /// empty list.
    /// </summary>
    [ProtoContract]
    public class TaskOpen
    {
        [ProtoMember(1)]
        public List<TaskOne> tasks;
        [ProtoMember(2)]
        public int total;
        [ProtoMember(3)]
        public int buytms;
        [ProtoMember(4)]
        public int taken;
        [ProtoMember(5)]
        public int complete;
        [ProtoMember(6)]
        public int refresh;
        [ProtoMember(7)]
        public int refreshcd;
    }
    
    [ProtoContract]
    public class TaskOne
    {
        [ProtoMember(1)]
        public int task_key;
        [ProtoMember(2)]
        public int task_star;
        [ProtoMember(3)]
        public int status;
        [ProtoMember(4)]
        public int finish_count;
        [ProtoMember(5)]
        public int total_count;
    }
    
    /// <summary>
    /// TaskAward holds amounts like MailMoney plus guild values and reward lists, but under its own
    /// tags. For example, badge is tag 6 here and tag 2 in MailMoney, so neither can be decoded as
    /// the other.
    /// </summary>
    [ProtoContract]
    public class TaskAward
    {
        [ProtoMember(1)]
        public int gold;
        [ProtoMember(2)]
        public int jewel;
        [ProtoMember(3)]
        public int playerexp;
        [ProtoMember(4)]
        public int coin;
        [ProtoMember(5)]
        public int costpoint;
        [ProtoMember(6)]
        public int badge;
        [ProtoMember(7)]
        public int skillpoint;
        [ProtoMember(8)]
        public int ap;
        [ProtoMember(9)]
        public int guildexp;
        [ProtoMember(10)]
        public int guildactivepoint;
        [ProtoMember(11)]
        public List<PveGetHero> herolist;
        [ProtoMember(12)]
        public List<PveGetItem> itemlist;
        [ProtoMember(13)]
        public List<PveGetEqp> eqplist;
    }
    
    /// <summary>
    /// An empty heroids list writes nothing and reads back as null.
    /// </summary>
    [ProtoContract]
    public class Formationinfo
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public List<int> heroids;
    }
    
    [ProtoContract]
    public class HistoryOne
    {
        [ProtoMember(1)]
        public int fight_type;
        [ProtoMember(2)]
        public int player_type;
        [ProtoMember(3)]
        public int playerid;
        [ProtoMember(4)]
        public string playername;
        [ProtoMember(5)]
        public int lv;
        [ProtoMember(6)]
        public int win;
        [ProtoMember(7)]
        public int time;
    }
    
    [ProtoContract]
    public class RankOne
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public int playerid;
        [ProtoMember(3)]
        public string playername;
        [ProtoMember(4)]
        public int lv;
        [ProtoMember(5)]
        public int score;
    }
    
    /// <summary>
    /// formation and bond_heros both carry full HeroOneResponce entries, each with its own nested
    /// equip, skill, rank and gem lists.
    /// </summary>
    [ProtoContract]
    public class MatchInfo
    {
        [ProtoMember(1)]
        public int match;
        [ProtoMember(2)]
        public int playerid;
        [ProtoMember(3)]
        public string playername;
        [ProtoMember(4)]
        public string iconid;
        [ProtoMember(5)]
        public int lv;
        [ProtoMember(6)]
        public List<HeroOneResponce> formation;
        [ProtoMember(7)]
        public List<HeroOneResponce> bond_heros;
        [ProtoMember(8)]
        public int freecount;
        [ProtoMember(9)]
        public int buycount;
    }
    
    /// <summary>
    /// monthcard_purchaseid and feed_list are strings whose contents this class does not parse.
    /// </summary>
    [ProtoContract]
    public class VipInfo
    {
        [ProtoMember(1)]
        public int vip;
        [ProtoMember(2)]
        public int viptotalexp;
        [ProtoMember(3)]
        public string monthcard_purchaseid;
        [ProtoMember(4)]
        public int monthcard_leftday;
        [ProtoMember(5)]
        public string feed_list;
    }
    }
