/*
 * A lazy singleton that reads hero skill configs from "heroes.json" once and answers skill, bullet
 * and per-hero lookups. It also builds HeroCard objects and reads level tables for player exp,
 * action points, card exp and star cost. The table helpers catch any exception, log it and return
 * 0.
 */
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataLoader
{
    private static DataLoader instance;
    /// <summary>
    /// The map is keyed by hero id. The lookups below treat a null map as no data.
    /// </summary>
    private Dictionary<int, HeroConfig> heroConfigs;

    private DataLoader()
    {
    }

    /// <summary>
    /// Only the first call creates the instance and loads the configs. Later calls do nothing.
    /// </summary>
    public static void prepare()
    {
        if (instance == null)
        {
            instance = new DataLoader();
            instance.heroConfigs = instance.readSavedHeroConfigs("heroes.json");
        }
    }

    public static DataLoader Instance
    {
        get
        {
            prepare();
            return instance;
        }
    }

    public List<HeroCard> HeroOneToHeroCard(List<CommandDataObjects.HeroOneResponce> data)
    {
        var res = new List<HeroCard>();
        // Converts the responses one by one and keeps their order.
        data.ForEach(one => { res.Add(getCard(one)); });
        return res;
    }

    public HeroCard HeroOneToHeroCard(CommandDataObjects.HeroOneResponce data)
    {
        var res = getCard(data);
        return res;
    }

    /// <summary>
    /// 根据cardID生成卡牌
    /// </summary>
    /// <param name="id">卡牌ID</param>
    /// <returns>生成的卡牌</returns>
    public HeroCard getCard(int id)
    {
        // An id of 0 yields null instead of a card.
        if (id == 0)
            return null;

        return new HeroCard(id);
    }
    public HeroCard getCard(CommandDataObjects.HeroOneResponce info)
    {
        // The card is built from the server response, and reloadData then fills in its derived
        // fields.
        var card = new HeroCard(info, null);
        card.reloadData();
        return card;
    }

    public int getPlayerExp(int level)
    {
        int exp;
        try
        {
            exp = Data.PlayerExp.create(level).exp;
        }
        catch (Exception e)
        {
            // A level with no table row, or any other failure, is logged and gives 0.
            Debug.Log(e);
            exp = 0;
        }
        return exp;
    }

    public int getPlayerAp(int level)
    {
        int ap;
        try
        {
            // The cap is the level's base ap plus the ap_limit of the player's VIP row.
            ap = Data.PlayerExp.create(level).ap + Data.Vip.create(PlayerData.Instance.vip).ap_limit;
        }
        catch (Exception e)
        {
            Debug.Log(e);
            ap = 0;
        }
        return ap;
    }

    /// <summary>
    /// 获取卡牌经验
    /// </summary>
    /// <param name="level">卡牌等级</param>
    /// <param name="color">卡牌品质</param>
    /// <param name="typeId">卡牌类型</param>
    /// <returns></returns>
    public int getCardExp(int level, int color, int typeId = 0)
    {
        // color is a 1-based index. Values above 6 return -1, while 0 or less fails at the index
        // and returns 0.
        if (color > 6)
        {
            Debug.Log("color index out of");
            return -1;
        }
        int exp;
        try
        {
            Data.BaseAttribute param = Data.BaseAttribute.create(level);
            // The table exp is scaled by the activity multiplier and rounded up, so 101 at 0.5
            // gives 51.
            exp = Mathf.CeilToInt(param.exp[color - 1] * GameActivityFactory.Instance.Avt_Exp_CardLvUpCost(typeId));
        }
        catch (Exception e)
        {
            Debug.Log(e);
            exp = 0;
        }
        return exp;
    }

    /// <summary>
    /// 英雄升星需要花费的金钱
    /// </summary>
    /// <param name="star">卡牌升星到的星级</param>
    /// <param name="cardColor">卡牌品质</param>
    /// <returns></returns>
    public int getStarCost(int star, int cardColor)
    {
        int result;
        try
        {
            Data.StarBonus param = Data.StarBonus.create(star);
            result = param.cost[cardColor - 1];
			// The cost is scaled by the activity multiplier. Convert.ToInt32 rounds to nearest
			// with ties going to even, so 150 at 0.5 gives 75.
			result = Convert.ToInt32(result * GameActivityFactory.Instance.Avt_Gold_StarUpCost(cardColor));
			return result;
        }
        catch (Exception e)
        {
            Debug.Log(e);
            result = 0;            
        }
        return result;
    }
    /// <summary>
    /// 从hero skillConfig表获取技能配置信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public SkillConfig getSkillEffectConfig(int id)
    {
        if (heroConfigs == null) { return null; }

        // Scans every hero's skill list and returns the first match in dictionary enumeration
        // order.
        foreach (KeyValuePair<int, HeroConfig> kv in heroConfigs)
        {
            var cfg = kv.Value.skills.Find(s => s.id == id);
            if (cfg != null)
            {
                return cfg;
            }
        }
        return null;
    }

    public HeroConfig getHeroSkillEffects(int id)
    {
        // An unknown id returns null instead of throwing.
        if (heroConfigs == null || !heroConfigs.ContainsKey(id)) { return null; }

        return heroConfigs[id];
    }

    /// <summary>
    /// 获取子弹技能配置
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Bullet getBulletEffectConfig(int id)
    {
        if (heroConfigs == null)
        {
            return null;
        }

        foreach (KeyValuePair<int, HeroConfig> kv in heroConfigs)
        {
            // Skills without a bullet are skipped, and the bullet itself is returned, not the
            // skill.
            var cfg = kv.Value.skills.Find(s => s.bullet != null && s.bullet.id == id);
            if (cfg != null)
            {
                return cfg.bullet;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null and logs when the resource is missing, otherwise the parsed SimpleJSON tree.
    /// </summary>
    private JSONNode jsonFromFile(string filename)
    {
        JSONNode root = null;
        TextAsset text = ResLoader.Load(filename) as TextAsset;
        if (text == null)
        {
            Debug.Log("failed to load json " + filename);
        }
        else
        {
            root = JSON.Parse(text.text);
        }
        return root;
    }

    public Dictionary<int, HeroConfig> readSavedHeroConfigs(string name)
    {
        // Newtonsoft converts the JSON object keys into the int keys of the map.
        string json = (ResLoader.Load(name) as TextAsset).text;
        var configs = JsonConvert.DeserializeObject<Dictionary<int, HeroConfig>>(json);
        if (configs != null)
        {
            return configs;
        }
        return null;
    }



}
