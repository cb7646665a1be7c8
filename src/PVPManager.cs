/*
 * Holds the client-side PVP state in one lazily created instance: counters, score, rank, team,
 * history, rankings and the last battle rewards. Its properties derive values from the PVP level
 * tables, including the current and next level rows, a random battle map, match eligibility and
 * the purchase cost. setRewardItem rebuilds the reward list from currency differences in player
 * data and from a battle response, and getRewardItem returns that list.
 */
using CommandDataObjects;
using System;
using System.Collections.Generic;

//pvp管理
public class PVPManager
{
    private static PVPManager instance;
    /// <summary>
    /// 战斗结果舞台
    /// </summary>
    public bool isResult;
    /// <summary>
    /// 是否胜利
    /// </summary>
    public bool isWin;
    /// <summary>
    /// 积分是否变化
    /// </summary>
    public bool isScoreUp = true;
    /// <summary>
    /// 评分之前的分数
    /// </summary>
    public int preSocre;
    /// <summary>
    /// 战报
    /// </summary>
    public string report = string.Empty;
    /// <summary>
    /// 玩家自己的排名
    /// </summary>
    public int playerRank;
    /// <summary>
    /// 积分
    /// </summary>
    public int score;
    /// <summary>
    /// 免费挑战次数
    /// </summary>
    public int freeCount;
    /// <summary>
    /// 购买挑战次数
    /// </summary>
    public int buyCount;
    /// <summary>
    /// 自己队伍数据
    /// </summary>
    private Team _pvpTeam = new Team(99, new List<int>() { }, true);
    /// <summary>
    /// pvp 等级
    /// </summary>
    public int level = 1;
    /// <summary>
    /// 可进阶战场数
    /// </summary>
    public int canLevelUpTimes;
    /// <summary>
    /// 购买次数
    /// </summary>
    public int buytmsday;
    /// <summary>
    /// 赛季结束
    /// </summary>
    public int seasonEndTm;
    /// <summary>
    /// 当前战报
    /// </summary>
    public List<HistoryOne> history = new List<HistoryOne>();
    /// <summary>
    /// 竞技之巅
    /// </summary>
    public List<RankOne> ranking = new List<RankOne>();
    /// <summary>
    /// 匹配进行中
    /// </summary>
    public bool Matching;
    /// <summary>
    /// 匹配成功
    /// </summary>
    public bool Matched;
    /// <summary>
    /// 可进阶
    /// </summary>
    public bool canLevelUp;
    /// <summary>
    /// 可进阶战场
    /// </summary>
    public List<string> levelUpBattles;
    /// <summary>
    /// 战场奖励道具
    /// </summary>
    private List<List<int>> awards = new List<List<int>>();

    /// <summary>
    /// Created on first access, with no locking.
    /// </summary>
    public static PVPManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PVPManager();
            }
            return instance;
        }
    }
    /// <summary>
    /// 自己队伍数据
    /// </summary>
    public Team pvpTeam
    {
        get
        {
            return _pvpTeam;
        }
        set
        {
            _pvpTeam = value;
        }
    }

    //自动排序
    private void abilitySortInTeam(List<HeroCard> cards)
    {
        // Insertion sort that moves a card ahead only while the card before it has the same
        // classId and a lower ability. Example: with A (class 1, 50), B (class 1, 80) and C (class
        // 2, 90), B moves in front of A, and C stays last because A's class differs.
        for (int i = 1; i < cards.Count; i++)
        {
            HeroCard card = cards[i];
            int j;
            for (j = i - 1; j >= 0 && (card.classId == cards[j].classId && card.ability > cards[j].ability); j--)
            {
                cards[j + 1] = cards[j];
            }
            cards[j + 1] = card;
        }
    }

    /// <summary>
    /// 根据战场列表随机生成战场地图
    /// </summary>
    public Data.MapConfig rollMap
    {
        get
        {
            // The index comes from Random.Next, whose upper bound is exclusive, so the index stays
            // within mapIds. Map 1 is returned when the chosen id has no config.
            List<int> mapIds = levelInf.map;

            Random r = new Random();

            int i = r.Next(0, mapIds.Count);

            int map_id = mapIds[i];

            Data.MapConfig mapConf = Data.MapConfig.create(map_id);

            return mapConf != null ? mapConf : Data.MapConfig.create(1);
        }
    }
    /// <summary>
    /// pvp等级配置
    /// </summary>
    public Data.PVP levelInf
    {
        get
        {
            return Data.PVP.create(level);
        }
    }
    /// <summary>
    /// 下一级数据
    /// </summary>
    public Data.PVP levelInfNext
    {
        get
        {
            // Capped at the number of level rows. With 5 rows, level 3 gives 4, while levels 4 and
            // 5 both give 5.
            int nextLevel = level + 1 < Data.PVP.items.Count ? level + 1 : Data.PVP.items.Count;

            return Data.PVP.create(nextLevel);
        }
    }
    /// <summary>
    /// 挑战次数
    /// </summary>
    public int matchTimes
    {
        get
        {
            return freeCount + buyCount;
        }

    }

    /// <summary>
    /// 可以挑战
    /// </summary>
    public bool canMatch
    {
        get
        {
            // Requires at least one free or bought attempt and a non-empty team.
            return matchTimes > 0 && pvpTeam.Count > 0;
        }
    }
    /// <summary>
    /// 满分
    /// </summary>
    public bool isMaxScore
    {
        get
        {
            return score >= levelInf.requiredScore;
        }
    }
    /// <summary>
    /// 满级
    /// </summary>
    public bool isMaxLevel
    {
        get
        {
            // Levels start at 1, so the level equal to the row count is the top one.
            return level >= Data.PVP.items.Count;
        }
    }
    /// <summary>
    /// vip购买
    /// </summary>
    public int buyTmsCost
    {
        get
        {
            // With no "pvp" cost config, the cost stays 0. Otherwise the table entry for today's
            // purchase count is scaled by the activity factor and truncated. For example, 50 times
            // 0.8 gives 40.
            int cost = 0;
            Data.VipCostInfo costConf = Data.VipCostInfo.create("pvp");
            if (costConf != null)
            {
                cost = Util.IndexOrLast(costConf.cost, buytmsday);
            }
            cost = (int)(cost * GameActivityFactory.Instance.Avt_PVPtms_Buy);
            return cost;
        }
    }

    /// <summary>
    /// 显示战报时间
    /// </summary>
    /// <param name="past"></param>
    /// <returns></returns>
    public string getTime(string past)
    {
        DateTime p = DateTime.Parse(past);
        DateTime n = DateTime.Now;
        // Entries from an earlier calendar day show month and day; entries from today show hours
        // and minutes.
        if (p.Date != n.Date)
        {
            return p.ToString("MM/dd");
        }
        return p.ToString("HH:mm");
    }
    //保存战场奖励
    public void setRewardItem(PvpFightingresultResponce obj)
    {
        // Each call replaces the list, so rewards from an earlier battle are never mixed in.
        awards = new List<List<int>>();

        // Gains are the current values minus the pre values saved in player data. Only positive
        // differences become entries of the form {201, item id, amount}.
        int badge = PlayerData.Instance.badge - PlayerData.Instance.preBadge;
        int gold = PlayerData.Instance.gold - PlayerData.Instance.preGold;
        int diamond = PlayerData.Instance.diamond - PlayerData.Instance.preDiamond;

        if (badge > 0)
            awards.Add(new List<int> { 201, (int)GameItem.ID.pvp, badge });
        if (gold > 0)
            awards.Add(new List<int> { 201, (int)GameItem.ID.gold, gold });
        if (diamond > 0)
            awards.Add(new List<int> { 201, (int)GameItem.ID.diamond, diamond });

        foreach (ItemOne obj1 in obj.items)
        {
            // Server items are appended after the currency entries as {type, parsed key, count}.
            awards.Add(new List<int> { obj1.item_type, int.Parse(obj1.item_key), obj1.item_num });
        }
    }
    //获取战场奖励
    public List<List<int>> getRewardItem()
    {
        // Returns the stored list itself, so changes made by a caller affect what later callers
        // see.
        return awards;
    }
}
