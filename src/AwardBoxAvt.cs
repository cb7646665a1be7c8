/*
 * Reads a level cap and an experience cost from an activity's JSON settings, and builds MaxLevel,
 * whose reward boxes are bought with experience earned beyond the cap. The AwardBoxAvt constructor
 * parses json_info into expInfo. MaxLevel then creates one condition per MaxLevelBox entry,
 * packing gold, jewel, sula_coin and pvp_coin into a comma-separated money string ordered like the
 * factory's resType list. No claim is ever reported as taken, so a box stays available while
 * overflow experience covers the cost.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Data;

/// <summary>
/// 有奖励盒子及消耗物品的活动
/// </summary>
public class AwardBoxAvt : GameActivity
{
    public class ExpInfo
    {
        /// <summary>
        /// Player level at which MaxLevel becomes visible; IsShow needs an exact match, not a
        /// minimum.
        /// </summary>
        public int max_level ;
        /// <summary>
        /// Overflow experience required per claim, compared in MaxLevel.CanGet.
        /// </summary>
        public int consume ;
    }

    public ExpInfo expInfo = new ExpInfo();
    public ResType consumeType = ResType.Exp;//默认为了记录，如果强制转换毁了，就没法显示了
    
    public AwardBoxAvt(CommandDataObjects.ActiveInfo info) : base(info)
    {
        try
        {
            // If parsing throws, the exception is only logged and expInfo keeps its initial
            // instance, with both fields 0.
            expInfo = JsonConvert.DeserializeObject<ExpInfo>(info.json_info);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log(ex);
        }
        
    }
}

public class MaxLevel : AwardBoxAvt
{
    public MaxLevel(CommandDataObjects.ActiveInfo info) : base(info)
    {
        consumeType = ResType.Exp;

        MaxLevelBox.create(0);

        Predicate<ResType> fun1 = delegate (ResType i)
        {
            return i == ResType.Gold;
        };

        Predicate<ResType> fun2 = delegate (ResType i)
        {
            return i == ResType.Diamond;
        };

        Predicate<ResType> fun3 = delegate (ResType i)
        {
            return i == ResType.SuLaPoint;
        };

        Predicate<ResType> fun4 = delegate (ResType i)
        {
            return i == ResType.PvpPoint;
        };

        foreach (MaxLevelBox item in MaxLevelBox.items.Values)
        {
            //条件的ID，这里对应该活动领取宝箱类型ID
            AvtCondition avt = new AvtCondition();
            avt.gameActivityId = info.id;
            avt.mainKey = item.id;
            avt.paramKey = item.type_id;

            //奖励
            avt.award = new AvtAward();

            // One slot per resType entry. Each FindIndex below must find its type, since an index
            // of -1 would throw.
            int[] count = new int[GameActivityFactory.Instance.resType.Count];
            //金币
            if (item.gold > 0)
            {

                count[GameActivityFactory.Instance.resType.FindIndex(fun1)] = item.gold;
            }
            //钻石
            if (item.jewel > 0)
            {
                count[GameActivityFactory.Instance.resType.FindIndex(fun2)] = item.jewel;

            }
            //苏拉积分
            if (item.sula_coin > 0)
            {

                count[GameActivityFactory.Instance.resType.FindIndex(fun3)] = item.sula_coin;
            }
            //竞技积分
            if (item.pvp_coin > 0)
            {
                count[GameActivityFactory.Instance.resType.FindIndex(fun4)] = item.pvp_coin;
            }

            // Example: with four resource types, Gold at index 0 and a box giving 100 gold, money
            // becomes "100,0,0,0".
            avt.award.money = count[0] + string.Empty;
            for (int i = 1; i < count.Length; i++)
            {
                avt.award.money += "," + count[i];
            }


            GameActivityFactory.Instance.parseToAvtAward(item.item, ref avt.award);
            tasks.Add(avt);
        }
    }

    public override bool IsShow()
    {
        bool b = PlayerData.Instance.level == expInfo.max_level;
        return b;
    }

    /// <summary>
    /// 完成却不要删除，完成了才有多余经验
    /// </summary>
    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        // Returns false for every key, so whether a box can be claimed again depends only on
        // CanGet.
        bool b = false;
        return b;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        // Example: with consume 500, an overflowExp of 620 gives true and 499 gives false.
        bool b = PlayerData.Instance.overflowExp >= expInfo.consume;
        return b;
    }

    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        // Keys are ignored, so every box shows the same progress.
        return PlayerData.Instance.overflowExp;
    }

    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        // Placeholder text, the same for every box.
        string s = "---";
        return s;
    }
}
