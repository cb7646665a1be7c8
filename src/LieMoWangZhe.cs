/*
 * Builds a guild boss rank-reward activity and parses a guild ranking from its JSON. The
 * constructor first creates one condition per GuildBossRankReward row, keyed and gated by its lv.
 * It packs guild_coin, gold and diamond into a comma-separated money string ordered like the
 * factory's resType list. It then reads json_info, shaped as {"name": ..., "list": {guildID:
 * [name, score, ...]}}, into ranks, and looks up the player's guild to set myRank and the 1-based
 * myIndex. The getters return this parsed state.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Data;
using System;

/// <summary>
/// One ranking row; the id, name and score are all kept as strings taken straight from the JSON.
/// </summary>
public class GuildRankInfo
{
    public string guildID = "0";
    public string guildName = string.Empty;
    public string score = "0";
}

class LieMoInfo
{
    public string name = string.Empty;
    public Dictionary<string, List<string>> list;
}
public class LieMoWangZhe : GameActivity
{
    public int myIndex;
    public List<GuildRankInfo> ranks = new List<GuildRankInfo>();
    public GuildRankInfo myRank = new GuildRankInfo();
    public string myName = string.Empty;
    public LieMoWangZhe(CommandDataObjects.ActiveInfo info):base(info) 
    {
        Predicate<ResType> fun = delegate (ResType i)
        {
            return i == ResType.GuildPoint;
        };

        Predicate<ResType> fun1 = delegate (ResType i)
        {
            return i == ResType.Gold;
        };

        Predicate<ResType> fun2 = delegate (ResType i)
        {
            return i == ResType.Diamond;
        };

        foreach (GuildBossRankReward item in GuildBossRankReward.items.Values)
        {
            AvtCondition avt = new AvtCondition();
            avt.gameActivityId = info.id;
            avt.mainKey = item.lv;
            avt.paramKey = 0;
            avt.need = item.lv;
            avt.award = new AvtAward();

            // Each FindIndex must locate its type; if one returned -1, indexing count would throw.
            int[] count = new int[GameActivityFactory.Instance.resType.Count];
            if (item.guild_coin > 0)
            {
                count[GameActivityFactory.Instance.resType.FindIndex(fun)] = item.guild_coin;
            }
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

        try
        {
            JObject jo = (JObject)JsonConvert.DeserializeObject(json_info);
            // A JSON false here comes out as "False", which GetGuildName later swaps for localized
            // text.
            myName = jo["name"].ToString();
            JToken s = jo["list"];
            Dictionary<string, List<string>> dic = s.ToObject<Dictionary<string, List<string>>>();
            ranks = new List<GuildRankInfo>();
            foreach (KeyValuePair<string,List<string>> kv in dic)
            {
                GuildRankInfo grf = new GuildRankInfo();
                grf.guildID = kv.Key;
                // Each list value needs at least two entries. A shorter one throws into the catch
                // below, which leaves ranks with only the rows added so far and leaves myRank and
                // myIndex unchanged.
                grf.guildName = kv.Value[0];
                grf.score = kv.Value[1];
                ranks.Add(grf);
            }
            // guildID is compared as text, so the player's id is converted with + string.Empty.
            // When nothing matches, the null result is replaced by an empty row.
            myRank = ranks.Find(r => r.guildID == PlayerData.Instance.guildID + string.Empty);
            if (myRank == null)
            {
                myRank = new GuildRankInfo();
            }
            // FindIndex returns -1 when the guild is absent, so myIndex is 0 for an unranked guild
            // and 1 for the first row.
            myIndex = ranks.FindIndex(r => r.guildID == PlayerData.Instance.guildID + string.Empty) + 1;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    /// <summary>
    /// 需求次数
    /// </summary>
    /// <returns></returns>
    public int GetLeftCount()
    {
        // Defaults to 10 when there is no status. A non-numeric statusList[0] makes TryParse set
        // count to 0.
        int count = 10;
        if (statusList.Count > 0)
        {
            int.TryParse(statusList[0], out count);
        }
        return count;
    }

    public GuildRankInfo GetMyRank()
    {
        return myRank;
    }

    public List<GuildRankInfo> GetRanks()
    {
        return ranks;
    }

    public string GetGuildName()
    {
        // The replacement is stored back in myName, so later calls return the localized text
        // directly.
        myName = myName == "False" ? StrUtil.GetText("str_10282") : myName;
        return myName;
    }
}
