/*
 * Holds one tower map cell's state: formation, loot flag, key and class level. Width and Nexts are
 * looked up in TowerPointInfo under the id "class_lv_key". They and type are JsonIgnore, so only
 * the plain fields are serialized.
 */
using System.Collections.Generic;
using Data;
using Newtonsoft.Json;

public class TowerCellInf
{
    public List<int> formation;

    public bool hasloot;

    public string key;

    public int class_lv;

    [JsonIgnore]
    public TowerNodeType type;

    public TowerCellInf()
    {
        hasloot = false;
        formation = new List<int>();
    }

    [JsonIgnore]
    public int Width
    {
        get
        {
            int t = 0;
            // class_lv 2 with key "5" looks up "2_5". A missing record gives a width of 0.
            TowerPointInfo tpInfo = TowerPointInfo.create(class_lv + "_" + key);
            if (tpInfo != null)
            {
                t = tpInfo.team_num;
            }
            return t;
        }
    }

    [JsonIgnore]
    public List<int> Nexts
    {
        get
        {
            List<int> ns = new List<int>();
            TowerPointInfo tpInfo = TowerPointInfo.create(class_lv + "_" + key);
            if (tpInfo != null)
            {
                // A next_point list that contains 0 is treated as having no next points, and an
                // empty list is returned.
                if (tpInfo.next_point != null && !tpInfo.next_point.Contains(0))
                {
                    ns = tpInfo.next_point;
                }
            }
            return ns;
        }
    }

}
