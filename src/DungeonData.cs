/*
 * Holds one dungeon stage's raw JSON and, once reloadData runs, its integer fields and monster
 * cards parsed from that JSON. Clone reparses before copying, and id joins four of the parsed
 * fields. baseData and monsters stay null until reloadData or Clone has run.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class DungeonData : System.ICloneable {
    public JSONNode raw;

    public DungeonData()
    {
    }

    public DungeonData(JSONNode inf)
    {
        if (inf == null)
            return;
        raw = inf;
    }

    private Dictionary<string, int> _baseData;

    public Dictionary<string, int> baseData
    {
        get { return _baseData; }
        private set { this._baseData = value; }
    }

    private List<HeroCard> _monsters;

    public List<HeroCard> monsters
    {
        get { return _monsters; }
        private set { this._monsters = value; }
    }

    /// <summary>
    /// reloadData gives this object a new dictionary and list first. MemberwiseClone is shallow, so
    /// the copy shares them and raw with the original.
    /// </summary>
    public object Clone()
    {
        reloadData();
        return this.MemberwiseClone();
    }

    public string id
    {
        get
        {
            // With map 3, type 1, stage 5 and round 2, this gives "3_1_5_2"; it needs reloadData
            // to have run first.
            return baseData["map_id"] + "_" + baseData["type_id"] + "_" + baseData["stage_id"] + "_" + baseData["round"];
        }
    }
    
    public void reloadData()
    {
        JSONNode baseData = this.raw;

        this.baseData = new Dictionary<string, int>();
        this.monsters = new List<HeroCard>();

        string[] baseKeys = new string[] { "map_id", "foreground", "background", "stage_id", "type_id", "round", "cliff" };
        string[] monKeys = new string[] { "monster1", "monster2", "monster3", "monster4", "monster5" };

        foreach (string key in baseKeys)
        {
            // Each listed key is read with AsInt and stored under the same name.
            this.baseData.Add(key, baseData[key].AsInt);
        }

        foreach (string key in monKeys)
        {
            // Monster keys missing from the JSON are skipped.
            if (null == baseData[key])
                continue;

            string monStr = baseData[key];
            if (monStr == null)
                break;
            // Only the part before the first ';' is used, split on ',' into id, level and star:
            // "1001,20,3" gives card 1001 at level 20 with 3 stars. int.Parse throws on
            // non-numeric parts.
            string[] monStrs = monStr.Split(';');
            string[] monInfo = monStrs[0].Split(',');
            int monId = int.Parse(monInfo[0]);
            HeroCard monster = DataLoader.Instance.getCard(monId);
            // Ids that DataLoader cannot resolve are logged and skipped, so monsters can hold
            // fewer than five cards.
            if (monster == null)
            {
                Debug.Log(string.Format("card[{0} not found (card_list.plist, check here plz!])", monInfo[0]));
                continue;
            }
            monster.level = int.Parse(monInfo[1]);
            monster.star = int.Parse(monInfo[2]);
            this.monsters.Add(monster);

        }
    }
}
