/*
 * Holds the signed-in player's state as a lazily made singleton that Clear discards. SetBaseInfo
 * fills it from the load reply, and SetPlayerInfo updates it from each reply's Pinfo. Owned heroes
 * (originCards, found by hero id) are kept apart from spare copies (foodCards, found by card_key).
 * The bag loots keys items by key and type, and equipment by key and level. Set methods there
 * overwrite counts, while add methods add to them. Stage progress lives in tuitu, with caches of
 * the server's stage and map replies that FightStage updates locally after a win.
 */
using System;
using System.Collections.Generic;
using CommandDataObjects;
using UnityEngine;

/// <summary>
/// The signed-in player's state: account, counters, heroes, bag and stage progress, filled from the
/// server's replies (PlayerInfo / PlayerAlldata at load, then each reply's Pinfo block).
/// </summary>
public class PlayerData
{
    private static PlayerData instance;

    /// <summary>
    /// Clear sets it to false; nothing in this class sets it to true.
    /// </summary>
    public static bool init;

    public static PlayerData Instance
    {
        get
        {
            if (instance == null)
                instance = new PlayerData();
            return instance;
        }
    }

    /// <summary>
    /// The next read of Instance builds a blank object; references taken earlier still point at the
    /// old one.
    /// </summary>
    public static void Clear()
    {
        instance = null;
        init = false;
    }

    #region account
    public string uid = string.Empty;
    public string time = string.Empty;
    public int mark_award;
    public string phonenumber = string.Empty;
    public int serverid;
    public string servername = string.Empty;
    public string dataVersion = string.Empty;
    public int playerID;
    public string name = string.Empty;
    public string iconid = "0";
    public int createTime;
    public int levelupTime;
    #endregion

    #region level and resources
    public int level = 1;
    public int exp;
    /// <summary>
    /// The server's maxexp, used by maxExp only when the level table gives 0 or less.
    /// </summary>
    private int _maxExp;
    public int overflowExp;
    public int BattlePoint;
    public int vip;
    public bool enableVIP;
    public bool enableRecharge;

    public int gold;
    public int diamond;
    public int energy;
    public int apcd;
    public int apBuyTms;
    public int adventureTms;
    public int adventureBuyTms;
    public int coin;
    public int sulaCoin;
    public int towerCoin;
    public int friendValue;

    private int _badge;
    /// <summary>
    /// Each change keeps the value it replaced in preBadge, so a reply's gain reads badge - preBadge.
    /// </summary>
    public int badge
    {
        get { return _badge; }
        // Example: badge 40 set to 55 leaves preBadge 40, a gain of 15. SetBaseInfo writes _badge
        // directly, so loading records no gain.
        set { preBadge = _badge; _badge = value; }
    }
    public int preBadge;
    /// <summary>
    /// preGold and preDiamond are written only by SetPlayerInfo.
    /// </summary>
    public int preGold;
    public int preDiamond;

    public int maxExp
    {
        get
        {
            // The table value wins; the server value is the fallback.
            int e = DataLoader.Instance.getPlayerExp(level);
            return e > 0 ? e : _maxExp;
        }
    }

    public int maxEnergy
    {
        get { return DataLoader.Instance.getPlayerAp(level); }
    }

    public int skillbookNums
    {
        // The sum of every Material entry with that key.
        get { return getLootNums(ItemType.Material, "410000"); }
    }

    public float getExpPercent()
    {
        int max = maxExp;
        // Example: exp 150 of 100 clamps to 1; a max of 0 gives 0 instead of dividing.
        return max > 0 ? Mathf.Clamp01((float)exp / max) : 0f;
    }

    /// <summary>
    /// Seconds from the server's clock to resumeaptm, the time the next stamina point comes.
    /// </summary>
    public int CalaCD(string resumeaptm)
    {
        int tm;
        // An unparsable time gives 0. A time already past gives a negative count: tm 1000 at
        // server time 940 gives 60.
        if (!int.TryParse(resumeaptm, out tm))
            return 0;
        return tm - TimeManager.Instance.NowIntServer;
    }
    #endregion

    #region server blocks
    public PlayerAlldataResponce Info;
    public Switchinfo Switch = new Switchinfo();
    public RecallInfoResponce recallInfo;
    public List<SponsorPower> sponsors = new List<SponsorPower>();
    public List<LegendCard> legends = new List<LegendCard>();
    public ShareSetting drawShareSetting = new ShareSetting();
    public int guildID;
    public int guildLv;
    public string noticeURL = string.Empty;
    public int sakuraAward;
    public List<int> sakuraExistHeros = new List<int>();
    public int mainPushOpen;
    public int isAutoShowAvt = 1;
    public int isAutoShowNotice = 1;
    public bool isNew;
    public bool tempContinueFlag;

    public Friendinfo friendinfo
    {
        // Null until Info is assigned.
        get { return Info != null ? Info.friendinfo : null; }
    }

    public bool shareHasAward
    {
        // True when any of the checked money fields of get_award is positive.
        get { return shareAward.Value > 0; }
    }

    /// <summary>
    /// The first non-zero money of the share reward, as its resource type and amount.
    /// </summary>
    public KeyValuePair<ResType, int> shareAward
    {
        get
        {
            MailMoney m = drawShareSetting != null ? drawShareSetting.get_award : null;
            if (m != null)
            {
                // Fields are checked in this order and the first positive one wins, so a reward
                // with both jewel and gold reports only the jewel.
                if (m.jewel > 0) return new KeyValuePair<ResType, int>(ResType.Diamond, m.jewel);
                if (m.gold > 0) return new KeyValuePair<ResType, int>(ResType.Gold, m.gold);
                if (m.badge > 0) return new KeyValuePair<ResType, int>(ResType.PvpPoint, m.badge);
                if (m.coin > 0) return new KeyValuePair<ResType, int>(ResType.GuildPoint, m.coin);
                if (m.sula_coin > 0) return new KeyValuePair<ResType, int>(ResType.SuLaPoint, m.sula_coin);
                if (m.skillpoint > 0) return new KeyValuePair<ResType, int>(ResType.SkillPoint, m.skillpoint);
                if (m.ap > 0) return new KeyValuePair<ResType, int>(ResType.Ap, m.ap);
            }
            return new KeyValuePair<ResType, int>(ResType.None, 0);
        }
    }

    public void addSakuraHero(int heroid)
    {
        if (!sakuraExistHeros.Contains(heroid))
            sakuraExistHeros.Add(heroid);
    }

    /// <summary>
    /// Copies the PlayerInfo (or PlayerAlldata) blocks into the fields the screens read.
    /// </summary>
    public void SetBaseInfo(PlayerInfoResponce obj)
    {
        // Each block is applied only when present; fields of an absent block keep their old
        // values.
        Playerinfo p = obj.playerinfo;
        if (p != null)
        {
            playerID = p.playerid;
            name = p.playername;
            iconid = string.IsNullOrEmpty(p.iconid) ? "0" : p.iconid;
            level = p.lv;
            vip = p.vip;
            exp = p.exp;
            _maxExp = p.maxexp;
            gold = p.gold;
            // The two jewel counts add up, e.g. 30 system and 70 user give 100.
            diamond = p.sysjewel + p.userjewel;
            energy = p.ap;
            BattlePoint = p.ce;
            // A create time of 0 keeps the one already held.
            if (p.createtm != 0)
                createTime = p.createtm;
            levelupTime = p.last_levelup_tm;
        }

        Extendinfo e = obj.extendinfo;
        if (e != null)
        {
            // The empty list is put on the reply object itself, so later readers of it get a list.
            if (e.formation_list == null)
                e.formation_list = new List<OneFormation>();
            adventureTms = e.adventure_tms;
            adventureBuyTms = e.adventure_buy_tms;
            noticeURL = e.notice_url ?? string.Empty;
            guildID = e.guildid;
            guildLv = e.guild_lv;
            coin = e.guildcoin;
            apBuyTms = e.buy_ap_tms;
            // Written past the badge setter, so preBadge is left unchanged.
            _badge = e.badge;
            sulaCoin = e.sula_coin;
            legends = e.legend_list ?? new List<LegendCard>();
            drawShareSetting = e.share_setting ?? new ShareSetting();
            // The sponsor list is rebuilt on each call.
            sponsors = new List<SponsorPower>();
            if (e.sponsors != null)
                e.sponsors.ForEach(s => sponsors.Add(new SponsorPower(s)));
            sakuraExistHeros = SplitIds(e.sakura_challenge_heroids);
            SetTuitu(e.tuitu);
        }

        if (obj.switchinfo != null)
            Switch = obj.switchinfo;
        // Recomputed even without a new switchinfo, from the Switch already held.
        enableVIP = Switch.swich_showvip == 1;
        enableRecharge = Switch.ios_check == 0;
    }

    /// <summary>
    /// Applies a reply's Pinfo block; gold and diamond keep their previous values in preGold and
    /// preDiamond.
    /// </summary>
    public void SetPlayerInfo(Pinfo p)
    {
        // Taken before the overwrite below; p must not be null.
        preGold = gold;
        preDiamond = diamond;
        level = p.lv;
        levelupTime = p.last_levelup_tm;
        exp = p.exp;
        gold = p.gold;
        diamond = p.sysjewel + p.userjewel;
        energy = p.ap;
        adventureTms = p.adventure_tms;
        adventureBuyTms = p.adventure_buy_tms;
        overflowExp = p.overflow_exp;
    }

    private static List<int> SplitIds(string ids)
    {
        var list = new List<int>();
        if (string.IsNullOrEmpty(ids))
            return list;
        // Any of the three separators splits the ids. Non-numbers and ids of 0 or less are
        // dropped, e.g. "3,0|x_7" gives [3, 7].
        foreach (string s in ids.Split(',', '_', '|'))
        {
            int id;
            if (int.TryParse(s, out id) && id > 0)
                list.Add(id);
        }
        return list;
    }
    #endregion

    #region heroes
    /// <summary>
    /// Owned heroes, each found by hero.heroid; cards returns this same list.
    /// </summary>
    public List<HeroCard> originCards = new List<HeroCard>();
    public List<SimpleCard> foodCards = new List<SimpleCard>();
    public List<int> newcards = new List<int>();
    public Team currentTeam;
    /// <summary>
    /// Only grows: a selected flag set in an entry survives later reads.
    /// </summary>
    private List<int[]> _icons = new List<int[]>();

    public List<HeroCard> cards
    {
        get { return originCards; }
    }

    /// <summary>
    /// Cards with spare copies to feed, in foodCards order.
    /// </summary>
    public List<SimpleCard> usableCards
    {
        // A new list on each read; changes to it do not reach foodCards.
        get { return foodCards.FindAll(c => c.Num() > 0); }
    }

    /// <summary>
    /// Head icons the player may pick: [icon id, selected flag], one per owned hero type.
    /// </summary>
    public List<int[]> icons
    {
        get
        {
            // Each read appends a [card_id, 0] entry for every owned hero type not yet listed, in
            // the order first met.
            originCards.ForEach(c =>
            {
                if (!_icons.Exists(i => i[0] == c.baseCard.card_id))
                    _icons.Add(new int[] { c.baseCard.card_id, 0 });
            });
            return _icons;
        }
    }

    public void SetHeroAll(HeroAllResponce all, bool merge = false)
    {
        if (all != null)
            SetHeroAll(all.heros, merge);
    }

    /// <summary>
    /// Adds heroes not yet owned. Heroes already owned get the new data: with merge in their
    /// existing HeroCard, otherwise in a new HeroCard at the same place in the list.
    /// </summary>
    public void SetHeroAll(List<HeroOneResponce> heros, bool merge = false)
    {
        if (heros == null)
            return;
        foreach (HeroOneResponce h in heros)
        {
            // Null entries and hero ids of 0 or less are skipped.
            if (h == null || h.heroid <= 0)
                continue;
            // A hero id repeated in the same batch lands on the card the earlier entry added or
            // updated.
            int i = originCards.FindIndex(c => c.hero.heroid == h.heroid);
            if (i < 0)
                originCards.Add(DataLoader.Instance.getCard(h));
            else if (merge)
            {
                // Merging keeps the same HeroCard object, so screens holding it see the new data.
                originCards[i].hero = h;
                originCards[i].reloadData();
            }
            else
                originCards[i] = DataLoader.Instance.getCard(h);
        }
    }

    public void SetHeroOne(HeroOneResponce h)
    {
        SetHeroAll(new List<HeroOneResponce> { h }, true);
    }

    /// <summary>
    /// Recomputes the card and puts it in place of the owned card with the same hero id.
    /// </summary>
    public void reloadCard(HeroCard card)
    {
        if (card == null)
            return;
        // The card is recomputed even when no owned card has its hero id; it is then not added.
        card.reloadData();
        int i = originCards.FindIndex(c => c.hero.heroid == card.hero.heroid);
        if (i >= 0)
            originCards[i] = card;
    }

    public HeroCard GetCardByTypeID(int typeId)
    {
        // The first owned card of that type, or null.
        return originCards.Find(c => c.baseCard.card_id == typeId);
    }

    public HeroCard GetCardByID(int heroid)
    {
        return originCards.Find(c => c.hero.heroid == heroid);
    }

    public int GetCardNum(string card_key, bool onlyFood = false)
    {
        SimpleCard food = GetFoodCard(card_key);
        // 0 when there is no entry for the key.
        return food == null ? 0 : food.Num(onlyFood);
    }

    /// <summary>
    /// Without replace the list becomes cards; with replace each entry of cards takes the place of
    /// the one with its card_key.
    /// </summary>
    public void SetFoodAll(List<SimpleCard> cards, bool replace = false)
    {
        if (cards == null)
            return;
        if (!replace)
        {
            // A copy, so later changes to the caller's list do not reach foodCards.
            foodCards = new List<SimpleCard>(cards);
            return;
        }
        foreach (SimpleCard c in cards)
        {
            // Every entry with the key goes; a count of 0 or less leaves the card out, e.g.
            // card_num 0 removes it.
            foodCards.RemoveAll(f => f.card_key == c.card_key);
            if (c.card_num > 0)
                foodCards.Add(c);
        }
    }

    /// <summary>
    /// Adds copies: card_num is added to the entry of the same card_key.
    /// </summary>
    public void AddFoodAll(List<SimpleCard> cards)
    {
        if (cards == null)
            return;
        foreach (SimpleCard c in cards)
        {
            SimpleCard f = GetFoodCard(c.card_key);
            if (f == null)
                foodCards.Add(new SimpleCard { heroid = c.heroid, card_key = c.card_key, card_num = c.card_num });
            else
            {
                f.card_num += c.card_num;
                // The hero id is taken only when the entry has none yet.
                if (f.heroid <= 0)
                    f.heroid = c.heroid;
            }
        }
    }

    public SimpleCard GetFoodCard(string card_key)
    {
        return foodCards.Find(c => c.card_key == card_key);
    }

    public void RemoveFoodCard(string card_key, int num)
    {
        SimpleCard f = GetFoodCard(card_key);
        if (f == null)
            return;
        // The count may go below zero; the entry is then removed.
        f.card_num -= num;
        if (f.card_num <= 0)
            foodCards.Remove(f);
    }

    public Team GetTeamLocal(string sn)
    {
        // Each call makes a new Team and sets it as currentTeam; no saved value gives an empty
        // string.
        currentTeam = new Team(PlayerPrefs.GetString(TeamKey(sn), string.Empty));
        return currentTeam;
    }

    public void SaveTeamLocal(string sn, string heroids)
    {
        PlayerPrefs.SetString(TeamKey(sn), heroids);
        PlayerPrefs.Save();
    }

    private string TeamKey(string sn)
    {
        // The player id keeps teams of different accounts on one device apart; before load it is
        // 0.
        return "team-" + playerID + "-" + sn;
    }
    #endregion

    #region bag
    public List<InventoryItem> loots = new List<InventoryItem>();

    public int getLootNums(ItemType type, string key)
    {
        int n = 0;
        // Counts of all matching entries add up.
        loots.ForEach(l => { if (l.type == type && l.key == key) n += l.num; });
        return n;
    }

    public List<InventoryItem> getLootsWithType(ItemType type)
    {
        return loots.FindAll(l => l.type == type);
    }

    private InventoryItem FindItem(string key, ItemType type)
    {
        return loots.Find(l => l.type == type && l.key == key);
    }

    private InventoryItem FindEquip(string key, int lv)
    {
        // Equipment of one key at different levels are separate entries.
        return loots.Find(l => l.type == ItemType.Equip && l.key == key && l.lv == lv);
    }

    private static ItemOne ToItem(string key, int type, int num)
    {
        return new ItemOne { item_key = key, item_type = type, item_num = num };
    }

    /// <summary>
    /// A new bag entry for the item, typed by item_type even where its table row is missing.
    /// </summary>
    private InventoryItem NewItem(ItemOne one)
    {
        InventoryItem it = InventoryItem.create(one);
        // Item types from 1 up to Skin override the type that create gave; other values keep it.
        if (one.item_type > 0 && one.item_type <= (int)ItemType.Skin)
            it.type = (ItemType)one.item_type;
        loots.Add(it);
        return it;
    }

    /// <summary>
    /// Sets the item's count to one.item_num; a count of zero or less drops the entry.
    /// </summary>
    public void SetItemOne(ItemOne one)
    {
        if (one == null)
            return;
        InventoryItem it = FindItem(one.item_key, (ItemType)one.item_type);
        if (one.item_num <= 0)
        {
            if (it != null)
                loots.Remove(it);
        }
        else if (it == null)
            NewItem(one);
        else
            it.num = one.item_num;
    }

    public void SetItemNum(List<ItemOne> items)
    {
        if (items != null)
            items.ForEach(SetItemOne);
    }

    /// <summary>
    /// Puts the items into the bag (the whole bag at load, or a reward); counts add up.
    /// </summary>
    public void SetItemAll(List<ItemOne> items)
    {
        // loots is not cleared first, so existing entries keep their counts and gain the new ones.
        addLoot(items);
    }

    public void SetEquipOne(SimpleEquip one)
    {
        if (one == null)
            return;
        InventoryItem it = FindEquip(one.eqp_key, one.eqp_lv);
        if (one.eqp_num <= 0)
        {
            if (it != null)
                loots.Remove(it);
        }
        else if (it != null)
            it.num = one.eqp_num;
        else
        {
            it = InventoryItem.create(one);
            // An equipment create cannot make is left out of the bag.
            if (it != null)
                loots.Add(it);
        }
    }

    /// <summary>
    /// Puts the equipment into the bag, as SetItemAll does items.
    /// </summary>
    public void SetEquipAll(List<SimpleEquip> equips)
    {
        if (equips != null)
            equips.ForEach(e => addEquip(e.eqp_key, e.eqp_num, e.eqp_lv));
    }

    public void addLoot(ItemOne one)
    {
        // A count of 0 is ignored. A negative count lowers an existing entry, which stays even at
        // zero or below.
        if (one == null || one.item_num == 0)
            return;
        InventoryItem it = FindItem(one.item_key, (ItemType)one.item_type);
        if (it == null)
            NewItem(ToItem(one.item_key, one.item_type, one.item_num));
        else
            it.num += one.item_num;
    }

    public void addLoot(PveGetItem one)
    {
        if (one != null)
            addLoot(ToItem(one.item_key, one.item_type, one.item_num));
    }

    public void addLoot(MailGoodsItem one)
    {
        if (one != null)
            addLoot(ToItem(one.item_key, one.item_type, one.item_num));
    }

    private void addEquip(string key, int num, int lv)
    {
        InventoryItem it = FindEquip(key, lv);
        // An existing entry adds num. Otherwise SetEquipOne makes one, which it skips for num 0 or
        // less.
        if (it != null)
            it.num += num;
        else
            SetEquipOne(new SimpleEquip { eqp_key = key, eqp_num = num, eqp_lv = lv });
    }

    /// <summary>
    /// Hero rewards add copies to foodCards; the heroes themselves come through SetHeroAll.
    /// </summary>
    private void addHero(int heroid, string key, int num)
    {
        // Goes through AddFoodAll, so the copies add to any entry with the same card_key.
        AddFoodAll(new List<SimpleCard> { new SimpleCard { heroid = heroid, card_key = key, card_num = num } });
    }

    public void addLoot(List<ItemOne> list)
    {
        if (list != null) list.ForEach(addLoot);
    }

    public void addLoot(List<PveGetItem> list)
    {
        if (list != null) list.ForEach(addLoot);
    }

    public void addLoot(List<MailGoodsItem> list)
    {
        if (list != null) list.ForEach(addLoot);
    }

    public void addLoot(List<PveGetEqp> list)
    {
        if (list != null) list.ForEach(e => addEquip(e.eqp_key, e.eqp_num, e.eqp_lv));
    }

    public void addLoot(List<MailGoodsEqp> list)
    {
        if (list != null) list.ForEach(e => addEquip(e.eqp_key, e.eqp_num, e.eqp_lv));
    }

    public void addLoot(List<PveGetHero> list)
    {
        if (list != null) list.ForEach(h => addHero(h.heroid, h.card_key, h.card_num));
    }

    public void addLoot(List<MailGoodsHero> list)
    {
        if (list != null) list.ForEach(h => addHero(h.heroid, h.card_key, h.card_num));
    }

    /// <summary>
    /// Without num the whole entry goes; with num its count drops by num, and the entry goes at
    /// zero.
    /// </summary>
    public void removeLoot(InventoryItem item, int num = -1)
    {
        if (item == null)
            return;
        // Example: count 5, removeLoot(item, 2) leaves 3; removeLoot(item) removes it. num 0
        // removes only an entry already at 0 or below.
        if (num >= 0)
            item.num -= num;
        if (num < 0 || item.num <= 0)
            loots.Remove(item);
    }

    /// <summary>
    /// Takes the spent amounts of a reply off the bag.
    /// </summary>
    public void removeLoot(List<ItemOne> items)
    {
        if (items != null)
            items.ForEach(i => reduceLoot(i.item_key, (ItemType)i.item_type, i.item_num));
    }

    public void reduceLoot(string key, ItemType type, int num)
    {
        // An item not in the bag gives null, which removeLoot ignores.
        removeLoot(FindItem(key, type), num);
    }

    /// <summary>
    /// A skin is bought once; everything else may be bought again.
    /// </summary>
    public bool CanBuy(string itemId, int type)
    {
        // Non-skins always pass; a skin passes only while none is in the bag.
        return type != (int)ItemType.Skin || getLootNums(ItemType.Skin, itemId) == 0;
    }
    #endregion

    #region stages
    public StageInfo currentStage;

    /// <summary>
    /// Furthest unlocked stage per map type, from Extendinfo.tuitu: comma-separated
    /// "map_type_stage" entries, e.g. "3_1_5,1_2_1".
    /// </summary>
    private Dictionary<int, int[]> tuitu = new Dictionary<int, int[]>();
    /// <summary>
    /// Stage replies keyed "map_type_stage", the same form as StageKey.
    /// </summary>
    private Dictionary<string, PveShowstageResponce> stageCache = new Dictionary<string, PveShowstageResponce>();
    /// <summary>
    /// Map replies keyed "mapid_type"; SetMapOne also records the map in lastMap.
    /// </summary>
    private Dictionary<string, PveShowmapResponce> mapCache = new Dictionary<string, PveShowmapResponce>();
    /// <summary>
    /// The map last stored per type, which GetMapidWithType prefers over tuitu.
    /// </summary>
    private Dictionary<int, int> lastMap = new Dictionary<int, int>();

    private void SetTuitu(string s)
    {
        // Cleared first, so types missing from the new string are forgotten.
        tuitu.Clear();
        if (string.IsNullOrEmpty(s))
            return;
        foreach (string one in s.Split(','))
        {
            string[] p = one.Split('_');
            int map, type, stage;
            // Malformed entries are skipped; a later entry for the same type overwrites an earlier
            // one. "3_1_5,1_2_1" gives type 1 {3, 5} and type 2 {1, 1}.
            if (p.Length == 3 && int.TryParse(p[0], out map) && int.TryParse(p[1], out type) && int.TryParse(p[2], out stage))
                tuitu[type] = new int[] { map, stage };
        }
    }

    /// <summary>
    /// Whether {map, type, stage} is unlocked; stage 0 asks about the map itself.
    /// </summary>
    public bool DidTuituUnload(List<int> stage)
    {
        int[] p;
        // A type with no tuitu entry counts as locked.
        if (stage == null || stage.Count < 3 || !tuitu.TryGetValue(stage[1], out p))
            return false;
        // With type 1 at {3, 5}: {2,1,9} is true (earlier map), {3,1,5} is true, {3,1,6} is false,
        // and {4,1,0} is false.
        return stage[0] < p[0] || (stage[0] == p[0] && stage[2] <= p[1]);
    }

    public bool isType1MapPass(int chapterId)
    {
        // Chapter n counts as passed once type 1 has reached map n + 1; chapter 2 needs map 3 or
        // beyond.
        return DidTuituUnload(new List<int> { chapterId + 1, 1, 0 });
    }

    private static string StageKey(Data.TuituStageinfo info)
    {
        return info.map_id + "_" + info.type_id + "_" + info.stage_id;
    }

    public PveShowstageResponce GetStageOne(Data.TuituStageinfo info)
    {
        PveShowstageResponce r;
        // A null info gives null.
        return info != null && stageCache.TryGetValue(StageKey(info), out r) ? r : null;
    }

    public void SetStageOne(PveShowstageResponce obj, Data.TuituStageinfo info)
    {
        if (obj != null && info != null)
            stageCache[StageKey(info)] = obj;
    }

    public PveShowmapResponce GetMapOne(int mapid, int type)
    {
        PveShowmapResponce r;
        return mapCache.TryGetValue(mapid + "_" + type, out r) ? r : null;
    }

    public void SetMapOne(PveShowmapResponce obj, int type)
    {
        if (obj == null)
            return;
        mapCache[obj.mapid + "_" + type] = obj;
        lastMap[type] = obj.mapid;
    }

    public int GetMapidWithType(int type)
    {
        int id;
        // The map last stored for the type comes first, then the unlocked map from tuitu, else 0.
        if (lastMap.TryGetValue(type, out id))
            return id;
        int[] p;
        return tuitu.TryGetValue(type, out p) ? p[0] : 0;
    }

    private int BestStar(Data.TuituStageinfo info)
    {
        // The cached stage reply comes first, then the star in the cached map's stage list, else
        // 0.
        PveShowstageResponce s = GetStageOne(info);
        if (s != null)
            return s.star;
        PveShowmapResponce m = GetMapOne(info.map_id, info.type_id);
        CommandDataObjects.StageInfo one = m != null && m.stagelist != null ? m.stagelist.Find(o => o.stageid == info.stage_id) : null;
        return one != null ? one.star : 0;
    }

    public int GetStageStarAddedNum(Data.TuituStageinfo info, int star)
    {
        // Example: best 2, star 3 gives 1; star 1 gives 0, never negative.
        return info == null ? 0 : Math.Max(0, star - BestStar(info));
    }

    /// <summary>
    /// A won stage: the stage is asked again when next opened (its attempts left), its best star
    /// and the chests it reaches are kept in the cached map, a Sakura map is asked again (its
    /// challenges), and the stage after it is unlocked.
    /// </summary>
    public void FightStage(int map, int type, int stage, int star)
    {
        // create gives null when the stage has no table row; the cache updates are then skipped.
        Data.TuituStageinfo info = Data.TuituStageinfo.create(map + "_" + type + "_" + stage);
        if (info != null)
        {
            // Computed before the stage is dropped from stageCache, because BestStar reads that
            // cache.
            int added = GetStageStarAddedNum(info, star);
            stageCache.Remove(StageKey(info));
            PveShowmapResponce m = GetMapOne(map, type);
            if (m != null)
            {
                m.starnum += added;
                if (m.stagelist == null)
                    m.stagelist = new List<CommandDataObjects.StageInfo>();
                CommandDataObjects.StageInfo one = m.stagelist.Find(o => o.stageid == stage);
                if (one == null)
                    m.stagelist.Add(one = new CommandDataObjects.StageInfo { stageid = stage });
                one.star = Math.Max(one.star, star);
                if (star > 0 && m.stageid == stage)
                    m.stageid = Data.TuituStageinfo.create(map + "_" + type + "_" + (stage + 1)) != null ? stage + 1 : 0;
                // boxlist must not be null. Example: starnum 9 with boxes needing 6 and 12 gives
                // get 1 and 0.
                m.boxlist.ForEach(b => b.get = m.starnum >= b.needstarnum ? 1 : 0);
            }
        }
        if (type == 10 || type == 11)
            mapCache.Remove(map + "_10");
        // A loss, or a next stage already unlocked, leaves progress as it is.
        if (star <= 0 || DidTuituUnload(new List<int> { map, type, stage + 1 }))
            return;
        bool last = Data.TuituStageinfo.create(map + "_" + type + "_" + (stage + 1)) == null;
        // After the last stage of a map, stage 1 of the next map is unlocked, e.g. map 3 at its
        // last stage gives {4, 1}. Whether that map exists is not checked here.
        tuitu[type] = last ? new int[] { map + 1, 1 } : new int[] { map, stage + 1 };
    }
    #endregion
}
