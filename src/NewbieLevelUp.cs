/*
 * Defines a level-up reward activity that starts at account creation and has no end. Each
 * LevelReward row becomes a condition keyed and gated by its level, with gold and diamond packed
 * into a money string ordered like the factory's resType list. Progress is the player's current
 * level, and statusList records claimed levels as strings.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;
using System;

public class NewbieLevelUp : GameActivity
{
    public NewbieLevelUp(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        startTime = PlayerData.Instance.createTime;
        endTime = int.MaxValue;
        Predicate<ResType> fun1 = delegate (ResType i)
        {
            return i == ResType.Gold;
        };

        Predicate<ResType> fun2 = delegate (ResType i)
        {
            return i == ResType.Diamond;
        };

        foreach (LevelReward item in LevelReward.items.Values)
        {
            AvtCondition avt = new AvtCondition();
            avt.gameActivityId = info.id;
            avt.mainKey = item.level;
            avt.paramKey = 0;
            avt.need = item.level;
            avt.award = new AvtAward();

            // Each FindIndex must locate its type, or the -1 index would throw. Example: with Gold
            // first of three types and a row giving 200 gold, money becomes "200,0,0".
            int[] count = new int[GameActivityFactory.Instance.resType.Count];
            if (item.gold > 0)
            {
                count[GameActivityFactory.Instance.resType.FindIndex(fun1)] = item.gold;
            }
            if (item.diamond > 0)
            {
                count[GameActivityFactory.Instance.resType.FindIndex(fun2)] = item.diamond;
            }
            avt.award.money = count[0] + string.Empty;
            for (int i = 1; i < count.Length; i++)
            {
                avt.award.money += "," + count[i];
            }

            GameActivityFactory.Instance.parseToAvtAward(item.reward, ref avt.award);
            tasks.Add(avt);
        }
    }

    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;
        if (statusList.Contains(mainKey + string.Empty))
        {
            b = true;
        }
        return b;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        bool b = false;
        // Example: key 10 with the player at level 12 gives true. Whether it was already claimed
        // is checked separately by AlreadyGet.
        b = GetTaskProgress(mainKey) >= mainKey;
        return b;
    }

    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        return PlayerData.Instance.level;
    }

    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        // Literal fallback used when no LevelReward row matches mainKey.
        string b = "等级要求";
        LevelReward lr = LevelReward.create(mainKey);
        if (lr != null)
        {
            b = StrUtil.GetText(lr.content);
        }
        return b;
    }
}
