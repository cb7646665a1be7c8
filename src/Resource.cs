/*
 * BattleResource caches loaded assets by path until Unload clears them. BattleConfig holds one
 * battle's hero list, enemy waves and stage settings, built empty, from given monsters, or from
 * StageInfo data. A currentWave cursor walks the waves through wave, nextWave and finished.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BattleResource
{
    static Dictionary<string, Object> resourceCache = new Dictionary<string, Object>();
    public static Object Load(string path)
    {
        return Load<Object>(path);
    }
    /// <summary>
    /// The cache is keyed by path only, so a later call for the same path with a different T gets
    /// null from the as cast. Whatever ResLoader returns is stored, so each path is loaded once
    /// until Unload.
    /// </summary>
    public static T Load<T>(string path) where T : Object
    {
        if (!resourceCache.ContainsKey(path))
        {
            resourceCache[path] = ResLoader.Load<T>(path);
        }
        return resourceCache.ContainsKey(path) ? resourceCache[path] as T : null;
    }

    public static void Unload()
    {
        resourceCache.Clear();
    }
}

public class BattleConfig
{
    public List<List<HeroCard>> waves { get; private set; }

    public string id { get; internal set; }

    public string[] trap = new string [] {string.Empty, "1", string.Empty, "1"};
    public int currentWave { get; private set; }

    public int totalWaves { get { return waves.Count; } }

    /// <summary>
    /// True while on the last wave. With no waves the bound is -1, so a fresh config counts as
    /// finished.
    /// </summary>
    public bool finished { get { return currentWave >= waves.Count - 1; } }

    /// <summary>
    /// Advances the cursor before reading. With 3 waves, successive calls return waves[1],
    /// waves[2], then null, and the cursor stops at Count.
    /// </summary>
    public List<HeroCard> nextWave
    {
        get
        {
            if (currentWave >= waves.Count) return null;

            currentWave++;
            return this.wave;
        }
    }

    public List<HeroCard> wave
    {
        get { if (currentWave >= waves.Count) return null; ; return waves[currentWave]; }
    }

    public List<HeroCard> heroes;

    public float size { get; private set; }

    public BattleType type { get; set; }
    
    public void SetSize(float value)
    {
        this.size = value;
    }

    public int exp { get; private set; }

    public int time { get; set; }
    public int seed { get; set; }
    public int gold { get; private set; }

    public List<int> rewards { get; private set; }

    public HeroCard leftHelper;
    public HeroCard rightHelper;
    public int[] passAVG;
    public int[] loseAVG;
    public List<KeyValuePair<int, int>> realRewards;

    public string mapName;
    public float mapScale;
    public BattlePVETypeEx typeEx;

    public BattleConfig()
    {
        waves = new List<List<HeroCard>>();
        size = 11.25f;
        currentWave = 0;
        mapName = "Map01_p";
        mapScale = 1f;
        typeEx = BattlePVETypeEx.Nomral;
    }

    /// <summary>
    /// Uses the given monsters as the only wave, unless there are none. size stays 0, and trap
    /// keeps its default.
    /// </summary>
    public BattleConfig(StageInfo inf, List<HeroCard> cards, List<HeroCard> monsters)
    {
        waves = new List<List<HeroCard>>();
        heroes = cards;
        currentWave = 0;
        typeEx = BattlePVETypeEx.Nomral;

        this.time = inf.info.count_down;
        this.id = inf.info.map_id + "_" + inf.info.stage_id.ToString();

        if(monsters != null && monsters.Count > 0)
        {
            this.waves.Add(monsters);
        }
    }
    /// <summary>
    /// Enemy waves are probed with keys ending _1, _2, … until create returns null. A key that
    /// yields no monsters adds no wave, but probing still goes on past it.
    /// </summary>
    public BattleConfig(StageInfo inf, List<HeroCard> cards = null)
    {
        waves = new List<List<HeroCard>>();
        heroes = cards;
        currentWave = 0;

        this.time = inf.info.count_down;
        int idx = 1;
        while (true)
        {
            string idstr = inf.info.map_id + "_" + inf.info.type_id + "_" + inf.info.stage_id + "_" + idx;

            var enemy = Data.TuituEnemyinfo.create(idstr);

            if (enemy == null)
            {
                break;
            }

            List<HeroCard> list = Util.GetMonsters(enemy);

            if (list.Count > 0)
            {
                this.waves.Add(list);
            }

            ++idx;
        }

        // 浮空物规则
        this.trap = inf.info.ringout.ToArray();
        // 背景大小
        this.size = inf.info.size;
        // 经验
        this.exp = inf.info.player_exp;
        // 战斗通关奖励
        this.gold = inf.info.gold[0];
        // 失败AVG
        this.loseAVG = inf.endLoseAvg;
        // 战斗ID
        this.id = inf.info.map_id + "_" + inf.info.stage_id;
        // 战斗类型
        switch (inf.info.type_id)
        {
            // Stage types 9 to 11 are Sakura battles and 12 is Spring. Every other type is Normal.
            case 9:
            case 10:
            case 11:
                this.typeEx = BattlePVETypeEx.Sakura;
                break;
            case 12:
                this.typeEx = BattlePVETypeEx.Spring;
                break;
            default:
                this.typeEx = BattlePVETypeEx.Nomral;
                break;
        }
    }

    /// <summary>
    /// Returns this so calls can be chained.
    /// </summary>
    public BattleConfig add(List<HeroCard> wav)
    {
        waves.Add(wav);
        return this;
    }
}
