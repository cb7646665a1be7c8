/*
 * Turns the server's activity records into GameActivity objects and answers lookups about them.
 * Every built activity goes into allActivities. The shown list gameActivities is rebuilt from it
 * whenever an activity is added or replaced, or useType changes. activeStatus (from active_list or
 * SetAvt) and textlist are state that screens set and read alongside. The rewards region turns
 * reward data of three shapes into the id strings of AvtAward. The multipliers region reads a
 * running activity's json_info rate or a cultivate discount, and returns a factor that is 1 when
 * no activity applies.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommandDataObjects;

/// <summary>
/// Builds the activities sent by the server and answers the questions other screens ask about
/// them. active_list is a JSON object from active type to its status strings, for example
/// {"5":["1"],"30":["4","12","3"]}. gameActivities holds the activities the events screen lists
/// for the current useType, in active order; lookups search every activity built.
/// </summary>
public class GameActivityFactory
{
    /// <summary>
    /// Only the split between Recall and the rest matters to the filters here: Normal and Holiday
    /// select the same activities.
    /// </summary>
    public enum UseType
    {
        Normal,
        Holiday,
        Recall,
    }

    /// <summary>
    /// Created lazily on first read of Instance; ClearActivities empties the lists rather than
    /// replacing the object.
    /// </summary>
    static GameActivityFactory instance;
    public static GameActivityFactory Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameActivityFactory();
            }
            return instance;
        }
    }

    /// <summary>
    /// Every activity built, whatever its use or visibility; each lookup method searches this list,
    /// not gameActivities.
    /// </summary>
    List<GameActivity> allActivities = new List<GameActivity>();
    /// <summary>
    /// The reference is readonly and RefreshList refills it in place, so a screen holding this list
    /// sees each refresh.
    /// </summary>
    public readonly List<GameActivity> gameActivities = new List<GameActivity>();
    /// <summary>
    /// Keys are the active type as a decimal string; active_list replaces the whole dictionary,
    /// SetAvt one entry.
    /// </summary>
    public Dictionary<string, List<string>> activeStatus = new Dictionary<string, List<string>>();

    // Slots of AvtAward.money, in ResType order.
    public readonly List<ResType> resType = new List<ResType>()
    {
        ResType.Gold, ResType.Diamond, ResType.GuildPoint, ResType.PvpPoint, ResType.Ap, ResType.SuLaPoint, ResType.Exp
    };

    public int stars;
    public bool buyVip;
    public bool pauseRefresh;

    UseType _useType = UseType.Normal;
    /// <summary>
    /// Setting the value always rebuilds gameActivities, even when the value does not change.
    /// </summary>
    public UseType useType
    {
        get { return _useType; }
        set
        {
            _useType = value;
            RefreshList();
        }
    }

    List<ActiveConditionSum> _conditionSum = new List<ActiveConditionSum>();
    public List<ActiveConditionSum> conditionSum
    {
        get { return _conditionSum; }
        // A null is stored as an empty list, so later reads never see null.
        set { _conditionSum = value ?? new List<ActiveConditionSum>(); }
    }

    List<ActiveConditionText> _textlist = new List<ActiveConditionText>();
    public List<ActiveConditionText> textlist
    {
        get { return _textlist; }
        // Null becomes an empty list, so the Find in GetTaskContent and GetTaskModuleId never runs
        // on null.
        set { _textlist = value ?? new List<ActiveConditionText>(); }
    }

    public string active_list
    {
        set
        {
            // Null, empty, or the JSON literal null all end as an empty dictionary. Malformed JSON
            // throws from DeserializeObject before the assignment, so activeStatus keeps its old
            // value.
            activeStatus = string.IsNullOrEmpty(value) ? null : JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(value);
            if (activeStatus == null)
            {
                activeStatus = new Dictionary<string, List<string>>();
            }
        }
    }

    public void ClearActivities()
    {
        allActivities.Clear();
        gameActivities.Clear();
        // The selection is dropped too, so nothing keeps pointing at an activity that is no longer
        // listed.
        GameActivity.current = null;
    }

    /// <summary>
    /// With replace, an activity of the same id already built is replaced in place. Returns null
    /// for types that have no activity class (30, the month sign-in, only carries status).
    /// </summary>
    public GameActivity NewGameActivity(ActiveInfo info, bool replace = false)
    {
        GameActivity ga = null;
        // A constructor that throws is logged and treated like an unknown type, so one bad record
        // does not stop the loop in ResetSomeActivities.
        try
        {
            ga = Create(info);
        }
        catch (Exception e)
        {
            Debug.Log("activity " + info.id + " type " + info.active_type + ": " + e);
        }
        if (ga == null)
        {
            return null;
        }

        // Without replace, an existing id is appended again. The list then holds two entries with
        // that id, and the id lookups return the earlier one.
        int index = replace ? allActivities.FindIndex(a => a.id == ga.id) : -1;
        if (index >= 0)
        {
            // Compared against the old object before it is overwritten; if it was the selected
            // one, the new object gets Select() in its place.
            if (GameActivity.current == allActivities[index])
            {
                ga.Select();
            }
            allActivities[index] = ga;
        }
        else
        {
            allActivities.Add(ga);
        }
        // Each single add rebuilds the shown list, so a batch of n records rebuilds it n times.
        RefreshList();
        return ga;
    }

    public void ResetSomeActivities(List<ActiveInfo> actives)
    {
        if (actives == null)
        {
            return;
        }
        foreach (var info in actives)
        {
            // Each record replaces the activity of its id when one exists, otherwise it is
            // appended.
            NewGameActivity(info, true);
        }
    }

    GameActivity Create(ActiveInfo info)
    {
        // The int is cast straight to the enum; a value with no case below falls through to null.
        // NOTICE and TIME share NoticeActivity.
        switch ((ACTIVITY_TYPE)info.active_type)
        {
            case ACTIVITY_TYPE.NOTICE:
            case ACTIVITY_TYPE.TIME: return new NoticeActivity(info);
            case ACTIVITY_TYPE.DaysTasks: return new DaysTasks(info);
            case ACTIVITY_TYPE.PROGRESS: return new ProgressActivity(info);
            case ACTIVITY_TYPE.TILI_QINGXIAO: return new TiLiQingXiao(info);
            case ACTIVITY_TYPE.XUNLUO_ZHENGDUN: return new XunLuoZhengDun(info);
            case ACTIVITY_TYPE.DOUJICHANG_WANGZHE: return new DouJiChangWangZhe(info);
            case ACTIVITY_TYPE.SANYAO_XINGCHENGSHANGTUAN: return new ShanYaoXingChenShangTuan(info);
            case ACTIVITY_TYPE.MANPOSHENG_JIANGLING: return new ManPoShenJiangLin(info);
            case ACTIVITY_TYPE.TIAOZHAO_SHICHANG: return new TiaoZaoShiChang(info);
            case ACTIVITY_TYPE.LIEMO_LIESHOU: return new LieMoLieShou(info);
            case ACTIVITY_TYPE.LIEMO_WANGZHE: return new LieMoWangZhe(info);
            case ACTIVITY_TYPE.NEWBIE_LOGIN: return new NewbieLogin(info);
            case ACTIVITY_TYPE.NEWBIE_LEVELUP: return new NewbieLevelUp(info);
            case ACTIVITY_TYPE.NEWBIE_STARS: return new NewbieStars(info);
            case ACTIVITY_TYPE.NEWBIE_FUND: return new NewbieFund(info);
            case ACTIVITY_TYPE.NEWBIE_FEED: return new NewbieFeed(info);
            case ACTIVITY_TYPE.NEWBIE_SIGN: return new NewbieSign(info);
            case ACTIVITY_TYPE.NEWBIE_AP: return new NewbieAp(info);
            case ACTIVITY_TYPE.Demon_Challenge: return new DemonChallenge(info);
            case ACTIVITY_TYPE.Max_Level: return new MaxLevel(info);
            case ACTIVITY_TYPE.Gift: return new Gift(info);
            case ACTIVITY_TYPE.SAKURA_PVE: return new SakuraPVE(info);
            case ACTIVITY_TYPE.Recall: return new Recall(info);
            case ACTIVITY_TYPE.Fund: return new Fund(info);
            case ACTIVITY_TYPE.Spring_Battle: return new SpringBattle(info);
            case ACTIVITY_TYPE.Spring_RedPacket: return new SpringRedPacket(info);
            case ACTIVITY_TYPE.QuestionAnswer: return new QuestionAnswer(info);
            case ACTIVITY_TYPE.Cultivate_Discount: return new CultivateDiscount(info);
            case ACTIVITY_TYPE.TowerMatches: return new TowerMatches(info);
            case ACTIVITY_TYPE.Sula_TrippyForrest: return new SulaTrippyForrest(info);
            case ACTIVITY_TYPE.Sula_Welfare_AP: return new SulaWelfareAp(info);
            case ACTIVITY_TYPE.Sula_Welfare_Challenge_Gold: return new SulaWelfareChallengeGold(info);
            case ACTIVITY_TYPE.Sula_Welfare_Challenge_SulaCoin: return new SulaWelfareChallengeSulaCoin(info);
            case ACTIVITY_TYPE.Sula_Welfare_Quarter_Gold: return new SulaWelfareQuarterGold(info);
            case ACTIVITY_TYPE.Sula_Welfare_Quarter_SulaCoin: return new SulaWelfareQuarterSulaCoin(info);
            case ACTIVITY_TYPE.TILI_QINGXIAO_JP: return new TiLiQingXiaoJP(info);
            case ACTIVITY_TYPE.DOUJICHANG_WANGZHE_JP: return new DouJiChangWangZheJP(info);
            case ACTIVITY_TYPE.Demon_Fight_JP: return new Demon_Fight_JP(info);
            case ACTIVITY_TYPE.Diamond_Shop: return new DiamondShop(info);
            case ACTIVITY_TYPE.Adventure_Gold: return new GoldAdventureAvt(info);
            case ACTIVITY_TYPE.Custom_Sign: return new CustomSign(info);
            case ACTIVITY_TYPE.Custom_PVE: return new CustomPveActivity(info);
        }
        return null;
    }

    static bool IsRecall(UseType type)
    {
        return type == UseType.Recall;
    }

    // Refills gameActivities in place: the shown activities of the current use, by active order.
    void RefreshList()
    {
        // Both sides are reduced to recall or not, then hidden activities are dropped. OrderBy is
        // stable, so equal orders keep build order. Example: with useType Holiday, a shown Normal
        // activity is listed and a Recall one is not.
        var shown = allActivities.Where(a => IsRecall(a.useType) == IsRecall(_useType) && a.IsShow()).OrderBy(a => a.order).ToList();
        gameActivities.Clear();
        gameActivities.AddRange(shown);
    }

    public GameActivity GetGameActivity(int gameActivityId)
    {
        // First match in build order, or null.
        return allActivities.Find(a => a.id == gameActivityId);
    }

    /// <summary>
    /// id -1 matches any activity of the type.
    /// </summary>
    public GameActivity GetGameActivity(ACTIVITY_TYPE type, int id = -1)
    {
        return allActivities.Find(a => a.type == type && (id == -1 || a.id == id));
    }

    public GameActivity GetActiveGameActivity(ACTIVITY_TYPE type, int id)
    {
        // Like the lookup above, but only an activity whose InActiveTm() holds counts; id has no
        // default here.
        return allActivities.Find(a => a.type == type && (id == -1 || a.id == id) && a.InActiveTm());
    }

    public void SetAvt(ACTIVITY_TYPE type, string status)
    {
        // The type's whole status list becomes this one status; type 30 is stored under the key
        // "30".
        activeStatus[((int)type).ToString()] = new List<string>() { status };
    }

    /// <summary>
    /// CANGET when some shown activity of that use has a reward to claim.
    /// </summary>
    public ACTIVITY_TASK_STATUS ActivitiesGetStatus(UseType type)
    {
        foreach (var a in allActivities)
        {
            // Stops at the first claimable activity; activities of the other use are never
            // checked.
            if (IsRecall(a.useType) == IsRecall(type) && a.IsShow() && a.ActivityGetStatus() == ACTIVITY_TASK_STATUS.CANGET)
            {
                return ACTIVITY_TASK_STATUS.CANGET;
            }
        }
        return ACTIVITY_TASK_STATUS.CANTGET;
    }

    public string GetTimeContent(GameActivity ga)
    {
        return GetTimeContent(ga.startTime, ga.endTime);
    }

    /// <summary>
    /// The end is shown as endTime - 1, the last second inside the window.
    /// </summary>
    public string GetTimeContent(int startTime, int endTime)
    {
        string start = TimeManager.Timestamp2DateTime(startTime).ToString("yyyy/MM/dd H:mm");
        // Both ends use "yyyy/MM/dd H:mm", so the hour has no leading zero.
        string end = TimeManager.Timestamp2DateTime(endTime - 1).ToString("yyyy/MM/dd H:mm");
        return start + " ~ " + end;
    }

    /// <summary>
    /// The condition text of that type, with {0} the need and {1} the param.
    /// </summary>
    public string GetTaskContent(int type, int need, string param)
    {
        // The first text of that type is used; an unknown type gives an empty string, not an
        // exception.
        var text = textlist.Find(t => t.type == type);
        return text == null ? string.Empty : StrUtil.GetText(text.text, need, param);
    }

    public int GetTaskModuleId(int type)
    {
        var text = textlist.Find(t => t.type == type);
        // 0 when no text of that type is loaded.
        return text == null ? 0 : text.module;
    }

    #region rewards
    static void AddHero(AvtAward award, int id, int num)
    {
        // Appends "id:num;", e.g. hero 101 twice gives "101:2;". A null list string concatenates
        // as empty in C#.
        award.herolist += id + ":" + num + ";";
    }

    static void AddEqp(AvtAward award, int id, int num)
    {
        award.eqplist += id + ":" + num + ";";
    }

    // AvtAward.getItemlist turns "id:kind:num" into the row {kind, id, num}.
    static void AddItem(AvtAward award, int kind, int id, int num)
    {
        // Kind 4 goes to the hero list and kind 5 to the equipment list without the kind; any
        // other kind is kept with it, e.g. kind 2, id 3001, 5 of them gives "3001:2:5;".
        if (kind == 4)
        {
            AddHero(award, id, num);
        }
        else if (kind == 5)
        {
            AddEqp(award, id, num);
        }
        else
        {
            award.itemlist += id + ":" + kind + ":" + num + ";";
        }
    }

    /// <summary>
    /// reward is a flat list of (kind name, id, count) triples, as the tables hold it:
    /// "material" 1, "item" 2, "card_list" 4, "equipment" 5.
    /// </summary>
    public void parseToAvtAward(List<string> reward, ref AvtAward award)
    {
        // The ref lets a null award be created for the caller, even when the reward list is null.
        if (award == null)
        {
            award = new AvtAward();
        }
        if (reward == null)
        {
            return;
        }
        // i marks the last element of each triple, so a trailing incomplete triple is ignored.
        // Example: ["item","3001","5","card_list","101","1"] adds "3001:2:5;" and "101:1;". A
        // non-numeric id or count throws from int.Parse, uncaught here.
        for (int i = 2; i < reward.Count; i += 3)
        {
            int kind;
            switch (reward[i - 2])
            {
                case "material": kind = 1; break;
                case "item": kind = 2; break;
                case "card_list": kind = 4; break;
                case "equipment": kind = 5; break;
                // An unknown kind name skips its whole triple; continue here moves on to the next
                // triple.
                default: continue;
            }
            AddItem(award, kind, int.Parse(reward[i - 1]), int.Parse(reward[i]));
        }
    }

    /// <summary>
    /// item maps an id to {kind, count}.
    /// </summary>
    public void parseToAvtAward(Dictionary<int, List<int>> item, ref AvtAward award)
    {
        if (award == null)
        {
            award = new AvtAward();
        }
        if (item == null)
        {
            return;
        }
        foreach (var one in item)
        {
            // Entries with fewer than two values are skipped; values past the second are ignored.
            if (one.Value.Count >= 2)
            {
                AddItem(award, one.Value[0], one.Key, one.Value[1]);
            }
        }
    }

    /// <summary>
    /// hero_list and eqp_list map an id to a count, item_list an id to {kind, count}.
    /// </summary>
    public void parseToAvtAward(Dictionary<int, int> hero_list, Dictionary<int, List<int>> item_list, Dictionary<int, int> eqp_list, ref AvtAward award)
    {
        // Run first because it also creates a null award, which the hero and equipment loops below
        // need.
        parseToAvtAward(item_list, ref award);
        if (hero_list != null)
        {
            foreach (var one in hero_list)
            {
                AddHero(award, one.Key, one.Value);
            }
        }
        if (eqp_list != null)
        {
            foreach (var one in eqp_list)
            {
                AddEqp(award, one.Key, one.Value);
            }
        }
    }
    #endregion

    #region multipliers
    /// <summary>
    /// The first running, unclaimed activity of the given types sets the rate: its json_info
    /// "rate" is a percent of the normal value ({"rate":50} halves a price, {"rate":200} doubles a
    /// gain). Without one the rate is 1.
    /// </summary>
    float Rate(params ACTIVITY_TYPE[] types)
    {
        // Types are tried in the order given; a later type is consulted only when an earlier one
        // has no running, unclaimed activity with a readable rate.
        foreach (var type in types)
        {
            // With id -1 this is the first running activity of that type; a second running one of
            // the same type is never read.
            GameActivity ga = GetActiveGameActivity(type, -1);
            if (ga == null || ga.AlreadyGet() || string.IsNullOrEmpty(ga.json_info))
            {
                continue;
            }
            try
            {
                // A missing "rate" key moves on to the next type. Bad JSON or a rate that is not
                // numeric throws, is logged below, and also moves on.
                JToken rate = JObject.Parse(ga.json_info)["rate"];
                if (rate != null)
                {
                    return (float)rate / 100f;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
        return 1f;
    }

    /// <summary>
    /// Each multiplier passes its regular and JP types together, so whichever is running applies.
    /// </summary>
    public float Avt_AP_Buy { get { return Rate(ACTIVITY_TYPE.TILI_QINGXIAO, ACTIVITY_TYPE.TILI_QINGXIAO_JP); } }
    public float Avt_PVPtms_Buy { get { return Rate(ACTIVITY_TYPE.DOUJICHANG_WANGZHE, ACTIVITY_TYPE.DOUJICHANG_WANGZHE_JP); } }
    public float Avt_Gold_SponsorGet { get { return Rate(ACTIVITY_TYPE.XUNLUO_ZHENGDUN); } }
    public float Avt_Gold_ItemSoldGet { get { return Rate(ACTIVITY_TYPE.TIAOZHAO_SHICHANG); } }

    public float Avt_AP_SulaChallengeCost() { return Rate(ACTIVITY_TYPE.Sula_Welfare_AP); }
    public float Avt_Gold_SulaQuarterBaseGet() { return Rate(ACTIVITY_TYPE.Sula_Welfare_Quarter_Gold); }
    public float Avt_SulaCoin_SulaQuarterBaseGet() { return Rate(ACTIVITY_TYPE.Sula_Welfare_Quarter_SulaCoin); }

    /// <summary>
    /// The running cultivate discount for that card key, or null.
    /// </summary>
    CultivateDiscount.DiscountInf Discount(int key)
    {
        // The as cast gives null if an activity of that type is not a CultivateDiscount; then no
        // discount applies.
        var ga = GetActiveGameActivity(ACTIVITY_TYPE.Cultivate_Discount, -1) as CultivateDiscount;
        CultivateDiscount.DiscountInf inf = null;
        if (ga != null && ga.discountInfs != null)
        {
            // A missing key leaves inf null.
            ga.discountInfs.TryGetValue(key, out inf);
        }
        return inf;
    }

    // A reduction is the percent taken off: 15 leaves 0.85 of the cost.
    static float Reduced(int reduction)
    {
        // 0 keeps the full cost (1.0) and 100 makes it free (0.0).
        return (100 - reduction) / 100f;
    }

    /// <summary>
    /// The six cost methods share Discount and differ only in the field applied: hero for card
    /// level and star, skill for both skill costs, equip for both weapon costs. Each returns 1 when
    /// no discount exists for its key.
    /// </summary>
    public float Avt_Exp_CardLvUpCost(int typeId)
    {
        var inf = Discount(typeId);
        return inf == null ? 1f : Reduced(inf.hero);
    }

    public float Avt_Gold_StarUpCost(int cardColor)
    {
        var inf = Discount(cardColor);
        return inf == null ? 1f : Reduced(inf.hero);
    }

    public float Avt_Gold_SkillLvUpCost(int typeId)
    {
        var inf = Discount(typeId);
        return inf == null ? 1f : Reduced(inf.skill);
    }

    public float Avt_Book_SkillLvUpCost(int typeId)
    {
        var inf = Discount(typeId);
        return inf == null ? 1f : Reduced(inf.skill);
    }

    public float Avt_Gold_WeaponLvUpCost(int cardKey)
    {
        var inf = Discount(cardKey);
        return inf == null ? 1f : Reduced(inf.equip);
    }

    public float Avt_MatCount_WeaponLvUpCost(int cardKey)
    {
        var inf = Discount(cardKey);
        return inf == null ? 1f : Reduced(inf.equip);
    }
    #endregion
}
