/*
 * Resolves tower tech definitions and applies tech levels to tower stats. GetTech caches
 * definitions by a "branch_tech" key, Level finds a tech's current level in a list of branches,
 * and the maximum and output extensions add a per-level bonus from the data of tech "3_1" or "3_4"
 * to the tower's base value.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;

public class TowerTechMgr : HelixSingleton<TowerTechMgr> {

    static Dictionary<string, Data.TowerTech> techs = new Dictionary<string, Data.TowerTech>();

    List<OneBranch> self;
    List<OneBranch> enemy;

    public static Data.TowerTech GetTech(int branchid, int techid) {
        // For example branch 3 and tech 1 give the key "3_1".
        return GetTech(branchid + "_" + techid);
    }

    public static Data.TowerTech GetTech(string key) {
        Data.TowerTech tower = null;
        if (techs.ContainsKey(key))
            tower = techs[key];
        else {
            tower = Data.TowerTech.create(key);
            // A null result is not cached, so the same key goes through create again on the next
            // call.
            if (tower != null && !techs.ContainsKey(key))
                techs.Add(key, tower);
        }
        return tower;
    }
}

public static class TowerTechEx {
    /// <summary>
    /// Returns 0 when the list is null, no branch matches inf.branch, that branch has no tech list,
    /// or no tech matches inf.tech.
    /// </summary>
    public static int Level(this Data.TowerTech inf, List<OneBranch> origin) {
        if (origin == null)
            return 0;

        OneBranch branch = origin.Find((OneBranch o) => { return o.branchid == inf.branch; });

        if (branch == null)
            return 0;

        if(branch.techinfo == null)
            return 0;

        OneTech name = branch.techinfo.Find((OneTech o) => { return o.techid == inf.tech; });

        if (name == null)
            return 0;
        return name.lv;
    }

    public static int maximum(this Data.Tower t, TowerOpenResponce open) {

        if (open == null)
            return t.maximum;

        if(open.tech_data == null)
            return t.maximum;

        return maximum(t, open.tech_data);
    }

    public static int maximum(this Data.Tower t, List<OneBranch> branch) {

        if (branch == null)
            return t.maximum;

        Data.TowerTech tech = Data.TowerTech.create("3_1");

        int value = 0;

        if (tech != null) {
            int lv = tech.Level(branch);
            // Level 1 reads data[0]; level 0 gives index -1 and a level past the data length also
            // gives no bonus, e.g. level 2 with data [5, 10, 15] returns t.maximum + 10.
            int index = lv - 1;
            if(index >= tech.data.Count || index < 0) {
                value = 0;
            } else {
                value = tech.data[index];
            }
        }
        return t.maximum + value;
    }

    public static int output(this Data.Tower t, TowerOpenResponce open) {

        // A null response yields 0, while a response without tech data yields the base output.
        if(open == null)
            return 0;

        if(open.tech_data == null)
            return t.output;

        Data.TowerTech tech = Data.TowerTech.create("3_4");

        int value = 0;
        
        if (tech != null && open != null) {
            int lv = tech.Level(open.tech_data);
            int index = lv - 1;
            if(index >= tech.data.Count || index < 0) {
                value = 0;
            } else {
                value = tech.data[index];
            }
        }

        return t.output + value;
    }
}
