/*
 * Stores team formations in the player's extended info as underscore-joined role id strings keyed
 * by sn, reads them back as id lists, and sets currentTeam when a team is saved or loaded.
 */
using System;
using System.Collections.Generic;
using CommandDataObjects;

public static class PlayerDataExtensions
{
    public static void SaveTeam(this PlayerData inf, int sn, List<int> t)
    {
        if (inf == null) return;
        if (inf.Info == null) return;
        if (t == null) return;

        string s = string.Empty;
        // Joins ids with underscores and trims the trailing one: [3, 7, 12] becomes "3_7_12"; an
        // empty list becomes an empty string.
        t.ForEach(o => s += o + "_");
        if (s.Length > 0)
            s = s.Substring(0, s.Length - 1);

        // Removing any formation with the same sn first keeps one entry per sn.
        inf.Info.extendinfo.formation_list.RemoveAll(one => one.sn == sn);
        var m = new OneFormation();
        m.sn = sn;
        m.list = s;
        inf.Info.extendinfo.formation_list.Add(m);

        var team = new Team(0, t);
        if (team != null)
            inf.currentTeam = team;
    }

    public static  List<int> GetTeamIds(this PlayerData inf, int sn)
    {
        if (inf == null) return null;
        if (inf.Info == null) return null;
        // An unknown sn yields an empty list, not null.
        var result = new List<int>();
        var find = inf.Info.extendinfo.formation_list.Find(one => one.sn == sn);
        if (find != null)
        {
            var temp = find.list.Split('_');
            if (temp != null)
            {
                foreach (var t in temp)
                {
                    int roleid = 0;
                    int.TryParse(t, out roleid);
                    // Parts that are not numbers or not positive are skipped, so "3__7" gives [3,
                    // 7].
                    if (roleid > 0)
                        result.Add(roleid);
                }
            }
        }

        return result;
    }

    public static Team GetTeam(this PlayerData inf, int sn)
    {
        if (inf == null) return null;
        if (inf.Info == null) return null;

        List<int> temp = GetTeamIds(inf, sn);
        if (temp == null)
            GetTeamIds(inf, 1);

        // The loaded team also becomes the player's current team.
        Team t = new Team(0, temp);
        inf.currentTeam = t;

        return t;
    }
}
