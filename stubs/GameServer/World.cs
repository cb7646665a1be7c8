// Stands in for the game server's stored state: accounts, the server list, players, sessions and chat, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    // Classes in lower case mirror the client's wire classes field for field, so they serialize as the client reads them.
    public sealed class Account { public string Name, Pwd, Uid, Phone = "", Token = "", Time = "", Random = "", GuestName = ""; public bool Visitor; }
    public sealed class Session { public string Sid, Uid; public int GsId, PlayerId; }
    public sealed class Gsinfo { public int id, sn, open = 1, status, raidboss_open = 1, raidboss_pvp_open = 1, chat_open = 1; public string name, url, raidboss_url, chat_url; }
    public sealed class Skill { public string skill_key; public int skilltype = 1, skilllv = 1; }
    public sealed class Equip { public string eqp_key; public int eqp_type, eqplv = 1, classlv; }
    public sealed class Rank { public int pos_id, rank_id, active, load; public string item_key = ""; }
    public sealed class GemOne { public int set_type, gemid; }
    public sealed class Hero
    {
        public int heroid; public string card_key, class_key = "";
        public int star = 1, lv = 1, exp, eatexp, locked, ce, rank_lv = 1, skin_id;
        public List<Equip> equips = new List<Equip>(); public List<Skill> skills = new List<Skill>();
        public List<Rank> ranks = new List<Rank>(); public List<GemOne> gems = new List<GemOne>();
    }
    public sealed class ItemOne { public string item_key; public int item_type, item_num; }
    public sealed class SimpleEquip { public string eqp_key; public int eqp_num, eqp_lv; }
    public sealed class SimpleCard { public int heroid; public string card_key; public int card_num; }
    public sealed class OneFormation { public int sn; public string list = ""; }
    public sealed class GuideOne { public string guidetype; public int guideid; }
    public sealed class MailMoney { public int coin, badge, skillpoint, jewel, ap, gold, sula_coin, towerleague_coin; }
    public sealed class MailGoods { public List<SimpleCard> herolist = new List<SimpleCard>(); public List<ItemOne> itemlist = new List<ItemOne>(); public List<SimpleEquip> eqplist = new List<SimpleEquip>(); }
    public sealed class MailOne
    {
        public int mailid, read, taken, sendtime, delcd, from_playerid, from_playericonid;
        public string title = "", content = "", from_playername = "";
        public MailMoney money = new MailMoney(); public MailGoods goods = new MailGoods();
    }
    public sealed class DaytaskTask { public int taskid, count, status; }
    public sealed class DaytaskProgress { public int progressid, status; }
    public sealed class ActiveInfo
    {
        public int id, active_type, active_order, start_time, end_time, is_show = 1; public string active_name = "", content = "", icon = "", banner = "", json_info = "{}";
        public ActiveInfo MemberwiseCopy() => (ActiveInfo)MemberwiseClone();
    }
    public sealed class ActiveConditionText { public int type, module; public string text = ""; }
    public sealed class ChatMsgInfo { public int msg_type, playerid, guild_role, iconid; public string msg, time, player_name; }
    /// <summary>An order the server made; Grant gives its goods once it is paid.</summary>
    public sealed class Order { public string OrderId, Service, Id; public int PlayerId; public bool Paid; public Action<Player> Grant; }
    public sealed class PlayerGiftInfo { public int id, count, time; public string gift_id; }
    public sealed class RecallInfo { public int is_recall_player, recall_end_time, lv, offline_time, free, pay; }

    public sealed class Guild
    {
        public int Id, Lv = 1, President, Exp, ActivePoint, AutoJoin = 1, JoinLv = 1, CreateTm;
        public string Name, Notice = "", Logo = "1";
        public List<int> Members = new List<int>();
        public int MaxMembers => 20 + 5 * (Lv - 1);
        /// <summary>Bought extra seats' level; members' roles (1 officer; the president is 2) and contribution points.</summary>
        public int ExtraLv;
        /// <summary>The guild boss season's score, which the guild boss ranking lists.</summary>
        public int BossScore;
        /// <summary>The guild's raid-boss PVP points, which their ranking lists.</summary>
        public int RaidPvpPoint;
        public readonly Dictionary<int, int> Roles = new Dictionary<int, int>(), Points = new Dictionary<int, int>();
    }

    public sealed class Player
    {
        public const int ApSeconds = 360;
        public int Id, GsId, Level = 1, Exp, Gold, SysJewel, UserJewel, Ap, Vip, CreateTm, LastLevelupTm, GuildId, OverflowExp;
        /// <summary>Raid boss difficulties passed (bit d-1), and the difficulty of a won raid fight whose award is not taken yet (0 none).</summary>
        public int RaidPass, RaidAward;
        /// <summary>Raid PVP fights left, and the reward row (guild_boss_pvp) of a won raid PVP fight whose award is not taken yet (0 none).</summary>
        public int RaidPvpLeft = 3, RaidPvpAward;
        /// <summary>Gold and stamina bought with diamonds (sponsor_jewel), counted per player.</summary>
        public int BuyGoldTms, BuyApTms;
        /// <summary>Friendship points, PVP badges, guild coins, team coins and league coins; the draw, shop and sponsor state.</summary>
        public int FriendValue, Badge, Coin, SulaCoin, TowerCoin;
        public readonly ShopState Shop = new ShopState();
        public readonly ExchangeState Exchange = new ExchangeState();
        public readonly StageState Stage = new StageState();
        public readonly GemState Gem = new GemState();
        public readonly TowerState Tower = new TowerState();
        public readonly PvpState Pvp = new PvpState();
        public readonly GoldAdventureState GoldAdventure = new GoldAdventureState();
        public readonly SulaState Sula = new SulaState();
        public readonly LibraryState Library = new LibraryState();
        public readonly SpringState Spring = new SpringState();
        public long ApTime;
        public string Uid, Name, Icon = "100";
        public List<GuideOne> Guides = new List<GuideOne>();
        public List<Hero> Heroes = new List<Hero>();
        public List<ItemOne> Items = new List<ItemOne>();
        public List<SimpleEquip> Equips = new List<SimpleEquip>();
        public List<SimpleCard> Cards = new List<SimpleCard>();
        public List<MailOne> Mails = new List<MailOne>();
        public List<int> Friends = new List<int>();
        public List<OneFormation> Formations = new List<OneFormation>();
        public List<DaytaskTask> DayTasks = new List<DaytaskTask>();
        public List<DaytaskProgress> DayProgress = new List<DaytaskProgress>();
        /// <summary>Achievements by type, the challenges held and the refreshes done.</summary>
        public List<AchievementOne> Achievements = new List<AchievementOne>();
        public List<ChallengeOne> Challenges = new List<ChallengeOne>();
        public int ChallengeRefreshTms;
        public Dictionary<int, string> ActiveAwards = new Dictionary<int, string>();
        public HashSet<string> NotifyFlags = new HashSet<string>();
        /// <summary>Friends: the hero friends see (0: the first of team 1), the time of the last request, applications received (player id → time), and per friend my last visit time and gain status.</summary>
        public int CaptainHeroId;
        public long LastOpTm;
        public Dictionary<int, int> Applies = new Dictionary<int, int>();
        public Dictionary<int, int[]> Visits = new Dictionary<int, int[]>();
        /// <summary>VIP: total exp, the monthly card held (purchase id, end time), and purchases by id on FeedDay (days since 1970).</summary>
        public int VipExp, FeedDay;
        public string MonthCardId = "";
        public long MonthCardEnd;
        public Dictionary<int, int> Feeds = new Dictionary<int, int>();
        public List<PlayerGiftInfo> Gifts = new List<PlayerGiftInfo>();
        /// <summary>Activity states by active type, as the client's active_list reads them.</summary>
        public Dictionary<string, List<string>> ActiveStatus = new Dictionary<string, List<string>>();
        public RecallInfo Recall = new RecallInfo();
        /// <summary>Progress toward activity conditions, as active_getconditionsum lists it.</summary>
        public List<ActiveConditionSum> ConditionSums = new List<ActiveConditionSum>();
        /// <summary>The daily quiz: the day (days since 1970) of the last answers, their score and seconds taken.</summary>
        public int QuizDay = -1, QuizScore, QuizTime;
        /// <summary>The guild task board and the day it was drawn (days since 1970).</summary>
        public List<GuildTaskOne> GuildTasks = new List<GuildTaskOne>();
        public int GuildTaskDay;

        public int MaxAp => 60 + Level;
        public int MaxExp => 100 * Level;

        /// <summary>Adds player exp, levelling up each time it fills the level.</summary>
        public void GainExp(int exp)
        {
            Exp += exp;
            while (Exp >= MaxExp) { Exp -= MaxExp; Level++; LastLevelupTm = (int)World.Now; }
        }
        public int Ce => FormationHeroes(1).Sum(h => h.ce);

        public List<Hero> FormationHeroes(int sn)
        {
            var f = Formations.Find(o => o.sn == sn);
            if (f == null) return new List<Hero>();
            return f.list.Split('_').Select(s => Heroes.Find(h => h.heroid.ToString() == s)).Where(h => h != null).ToList();
        }

        /// <summary>One stamina point comes back every ApSeconds while below MaxAp.</summary>
        public void RegenAp(long now)
        {
            if (Ap >= MaxAp) { ApTime = now; return; }
            long gained = (now - ApTime) / ApSeconds;
            Ap = (int)Math.Min(MaxAp, Ap + gained);
            ApTime = Ap >= MaxAp ? now : ApTime + gained * ApSeconds;
        }

        /// <summary>Unix time at which the next stamina point comes back, 0 when full.</summary>
        public long ResumeApTm => Ap < MaxAp ? ApTime + ApSeconds : 0;

        public int Guide(string type) { var g = Guides.Find(o => o.guidetype == type); return g != null ? g.guideid : -1; }

        public void SetGuide(string type, int id)
        {
            var g = Guides.Find(o => o.guidetype == type);
            if (g == null) Guides.Add(g = new GuideOne { guidetype = type });
            g.guideid = id;
        }

        /// <summary>Marks every tutorial seen: the main line with the level tutorials after it (3000, the last one's save) and each feature tutorial (1).</summary>
        public void PastTutorials()
        {
            SetGuide("main", 3000);
            foreach (var type in "pvp rankup rankitem equipone shoumo zhenduo phonebind pveequip pverank sula sula2 tower1 tower2 tower3 adv cardpick1 friendsupport".Split(' '))
                SetGuide(type, 1);
        }
    }

    public sealed class World
    {
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<Gsinfo> Servers = new List<Gsinfo>();
        public readonly List<Player> Players = new List<Player>();
        public readonly List<Session> Sessions = new List<Session>();
        public readonly List<Guild> Guilds = new List<Guild>();
        /// <summary>The raid boss rooms open on the raid socket, and the next room id.</summary>
        public readonly List<RaidRoom> RaidRooms = new List<RaidRoom>();
        public int NextRaidRoom = 1;
        public readonly List<ActiveInfo> Actives = new List<ActiveInfo>();
        /// <summary>The custom stages on offer, numbered from 1.</summary>
        public readonly List<CustomPveStage> CustomStages = new List<CustomPveStage>();
        /// <summary>The world boss that all players fight.</summary>
        public readonly DemonState Demon = new DemonState();
        public readonly List<ActiveConditionText> ConditionTexts = new List<ActiveConditionText>();
        public readonly List<ChatMsgInfo> WorldChat = new List<ChatMsgInfo>();
        public readonly Dictionary<int, List<ChatMsgInfo>> GuildChat = new Dictionary<int, List<ChatMsgInfo>>();
        public readonly List<Order> Orders = new List<Order>();
        public readonly List<GuildApply> GuildApplies = new List<GuildApply>();
        /// <summary>The card-draw pools open, and the diamond store's products.</summary>
        public readonly List<Pubpoolinfo> Pools = new List<Pubpoolinfo>();
        public readonly List<ProductItem> Products = new List<ProductItem>();
        public readonly List<GiftInfo> Gifts = new List<GiftInfo>();
        /// <summary>The web notice page shown after login (extendinfo notice_url); the marquee broadcast each player_alive carries, "id|delay|text".</summary>
        public string NoticeUrl = "", Marquee = "";
        /// <summary>Switchinfo.switch_sakura_oldaccount: 1 offers the old account's award in the library.</summary>
        public int SakuraOldAccountSwitch = 1;
        /// <summary>The redeem codes the world knows, and the goods each sends by mail.</summary>
        public readonly Dictionary<string, MailMoney> RedeemCodes = new Dictionary<string, MailMoney> { ["WELCOME100"] = new MailMoney { jewel = 100 } };
        /// <summary>Cards a new player starts with, in formation 1.</summary>
        public readonly List<string> StarterCards = new List<string> { "50401", "50602", "30501", "50102" };
        /// <summary>Runs on each new player, for a test to give it what its job needs.</summary>
        public Action<Player> NewPlayer;
        /// <summary>Main guide step of a new player: 10 starts the tutorial, 500 is past it.</summary>
        public int NewPlayerGuide = 10;
        public string Url { get; }
        int nextUid = 100001, nextPlayerId = 1001, nextHeroId = 1, nextMailId = 1, nextGuildId = 1, nextOrder = 1;

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        /// <summary>The server's time zone, seconds east of UTC, as the client gets it at login.</summary>
        public int TimezoneOffset;

        public static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(s)));

        public static string NewToken() => Guid.NewGuid().ToString("N");

        public World(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            string ws = "ws://127.0.0.1:" + (port + 1) + "/";
            Servers.Add(new Gsinfo { id = 1, sn = 1, name = "S1", url = Url, raidboss_url = ws + "raid", chat_url = ws + "chat" });
            NoticeUrl = Url + "notice";
            Marquee = "1|0|Welcome to S1";

            var tester = CreatePlayer(AddAccount("tester01", Md5("pass1234")), 1, "Tester", "100");
            var rival = CreatePlayer(AddAccount("rival001", Md5("pass1234")), 1, "Rival", "101");
            var ally = CreatePlayer(AddAccount("ally0001", Md5("pass1234")), 1, "Ally", "102");
            // A player just past the tower's level, with no tower yet: its first visit builds one.
            var builder = CreatePlayer(AddAccount("builder01", Md5("pass1234")), 1, "Builder", "100");
            foreach (var (p, lv) in new[] { (tester, 12), (rival, 15), (ally, 20), (builder, 28) })
            {
                p.Level = lv; p.Ap = p.MaxAp; p.Gold = 5000 * lv; p.SysJewel = 300;
                p.Heroes.ForEach(h => { h.lv = lv; h.ce = 100 * lv; });
            }
            Commands.Heroes.GiveKit(tester);
            Commands.Inventory.GiveKit(tester);
            tester.FriendValue = 500;
            Commands.Shop.Seed(this);
            var guild = CreateGuild(ally, "Vanguard");
            guild.Notice = "Welcome";
            JoinGuild(tester, guild);
            // A second guild, whose team the Vanguard's raid PVP fights.
            var raider = CreatePlayer(AddAccount("raider01", Md5("pass1234")), 1, "Raider", "103");
            raider.Level = 15; raider.Ap = raider.MaxAp; raider.Heroes.ForEach(h => { h.lv = 15; h.ce = 1500; });
            CreateGuild(raider, "Raiders");
            tester.Friends.Add(ally.Id); ally.Friends.Add(tester.Id);
            SendMail(tester, ally, "Hello", "A gift for the road.", new MailMoney { gold = 1000 });
            Say(ally, false, 1, "Hello world");
            Commands.Vip.Seed(this);
            // The returning player's heroes at its level (the gem expedition's power) and a SuLa patrol token; a VIP 1 player of
            // level 34 with three-star stages (sweep); both with a saved tower with a box (level 1, which its player can raise, and 4: the tower raid and league).
            var veteran = Players.Find(o => o.Name == "Veteran");
            var keeper = CreatePlayer(AddAccount("keeper01", Md5("pass1234")), 1, "Keeper", "104");
            keeper.Level = 34; keeper.Ap = keeper.MaxAp; keeper.Gold = 5000 * 34; keeper.SysJewel = 300; keeper.Vip = 1;
            foreach (var s in new[] { "1_1_1", "1_1_2" }) keeper.Stage.Records[s] = new StageState.Record { Star = 3 };
            foreach (var (p, lv) in new[] { (veteran, 1), (keeper, 4) })
            {
                p.Heroes.ForEach(h => { h.lv = p.Level; h.ce = 100 * p.Level; });
                p.Tower.Lv = lv; p.Tower.MaterialType = 1; p.Tower.Saved = 1; p.Tower.GainFrom = Now - 3600;
                p.Tower.Points.Add(new TowerState.Point { id = 1, box = 1, heroid_list = p.Heroes[0].heroid.ToString(), card_key_list = p.Heroes[0].card_key, ce = p.Heroes[0].ce });
                p.Tower.Points.AddRange(new[] { 0, 2, 3 }.Select(id => new TowerState.Point { id = id }));
            }
            Commands.Heroes.Give(veteran, Commands.Sula.PatrolItem.ToString(), 2, 1);
            Commands.Events.Seed(this);
            Commands.Daily.Seed(this);
            Commands.Pvp.Seed(this);
            Commands.Spring.Seed(this);
            // The seeded players have played every tutorial their levels opened.
            Players.ForEach(p => p.PastTutorials());
        }

        public Account AddAccount(string name, string pwdHash, bool visitor = false)
        {
            var a = new Account { Name = name, Pwd = pwdHash, Uid = (nextUid++).ToString(), Visitor = visitor };
            Accounts.Add(a);
            return a;
        }

        public Account FindAccount(string name) => Accounts.Find(a => a.Name == name);
        public Account FindUid(string uid) => Accounts.Find(a => a.Uid == uid);
        public Player FindPlayer(int id) => Players.Find(p => p.Id == id);
        public Session FindSession(string sid) => string.IsNullOrEmpty(sid) ? null : Sessions.Find(s => s.Sid == sid);

        /// <summary>Gives the account a fresh login token; system_start checks it.</summary>
        public void IssueToken(Account a)
        {
            a.Time = Now.ToString();
            a.Random = new Random().Next(100000, 999999).ToString();
            a.Token = NewToken();
        }

        public Session StartSession(Account a, int gsid)
        {
            Sessions.RemoveAll(s => s.Uid == a.Uid && s.GsId == gsid);
            var s = new Session { Sid = NewToken(), Uid = a.Uid, GsId = gsid };
            Sessions.Add(s);
            return s;
        }

        public Hero AddHero(Player p, string card)
        {
            var h = new Hero { heroid = nextHeroId++, card_key = card, ce = 100, skills = { new Skill { skill_key = card + "0" } } };
            Commands.Heroes.FillRanks(h);
            p.Heroes.Add(h);
            return h;
        }

        public Player CreatePlayer(Account a, int gsid, string name, string icon)
        {
            long now = Now;
            var p = new Player { Id = nextPlayerId++, Uid = a.Uid, GsId = gsid, Name = name, Icon = icon, CreateTm = (int)now, LastLevelupTm = (int)now, ApTime = now };
            p.Ap = p.MaxAp;
            p.SetGuide("main", NewPlayerGuide);
            foreach (var card in StarterCards)
                p.Heroes.Add(new Hero { heroid = nextHeroId++, card_key = card, ce = 100, skills = { new Skill { skill_key = card + "0" } } });
            p.Heroes.ForEach(Commands.Heroes.FillRanks);
            p.Formations.Add(new OneFormation { sn = 1, list = string.Join("_", p.Heroes.Select(h => h.heroid)) });
            Players.Add(p);
            NewPlayer?.Invoke(p);
            return p;
        }

        public Guild CreateGuild(Player president, string name)
        {
            var g = new Guild { Id = nextGuildId++, Name = name, President = president.Id, CreateTm = (int)Now };
            Guilds.Add(g);
            JoinGuild(president, g);
            return g;
        }

        public void JoinGuild(Player p, Guild g) { g.Members.Add(p.Id); p.GuildId = g.Id; }

        public MailOne SendMail(Player to, Player from, string title, string content, MailMoney money = null)
        {
            var m = new MailOne { mailid = nextMailId++, sendtime = (int)Now, title = title, content = content, money = money ?? new MailMoney() };
            if (from != null) { m.from_playerid = from.Id; m.from_playername = from.Name; int.TryParse(from.Icon, out m.from_playericonid); }
            to.Mails.Add(m);
            return m;
        }

        /// <summary>Keeps a chat line in the world channel, or in the speaker's guild channel.</summary>
        public ChatMsgInfo Say(Player p, bool guild, int msgType, string msg)
        {
            int icon; int.TryParse(p.Icon, out icon);
            var g = Guilds.Find(o => o.Id == p.GuildId);
            var m = new ChatMsgInfo { msg_type = msgType, msg = msg, time = Now.ToString(), playerid = p.Id, player_name = p.Name, iconid = icon, guild_role = g == null ? 0 : Commands.Guilds.Role(g, p.Id) };
            var log = ChatLog(guild ? p.GuildId : 0);
            log.Add(m);
            if (log.Count > 50) log.RemoveAt(0);
            return m;
        }

        /// <summary>The chat history of a guild, or of the world channel for guild id 0.</summary>
        public List<ChatMsgInfo> ChatLog(int guildId)
        {
            if (guildId == 0) return WorldChat;
            if (!GuildChat.TryGetValue(guildId, out var log)) GuildChat[guildId] = log = new List<ChatMsgInfo>();
            return log;
        }

        public Order NewOrder(Player p, string service, string id, Action<Player> grant = null)
        {
            var o = new Order { OrderId = "order" + (nextOrder++), Service = service, Id = id, PlayerId = p.Id, Grant = grant };
            Orders.Add(o);
            return o;
        }

        /// <summary>
        /// Marks an order paid, for a test only: gives the order's goods, and the owner's next
        /// player_alive then carries the order's feed flag once. Nothing in the stand-in calls this.
        /// </summary>
        public bool MarkPaid(string orderId)
        {
            var o = Orders.Find(x => x.OrderId == orderId);
            if (o == null || o.Paid) return false;
            o.Paid = true;
            var p = FindPlayer(o.PlayerId);
            if (p != null) o.Grant?.Invoke(p);
            p?.NotifyFlags.Add(o.Service == "gift_sdkpaygift" ? "feed_gift" : o.Service == "active_sdkpayfund" ? "feed_fund" : "feed");
            return true;
        }
    }
}
