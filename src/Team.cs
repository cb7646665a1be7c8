/*
 * Holds a hero lineup drawn from PlayerData.Instance.originCards, built from an underscore-joined
 * id string, from a list of hero ids, or empty. Add enforces the size cap from width, re-sorts
 * members with Util.SortTeamXY and raises Team_Add. Remove raises Team_Remove only when the card
 * was present. width resolves in this order: specifiedWidth, the PVP flag, an explicitly set
 * value, then a default based on player level.
 */
using System.Collections.Generic;
using CommandDataObjects;
using UnityEngine;

public class Team
{
    public int specifiedWidth = -1;

    private int power;

    private int _width;

    public string ownerName;

    public int ownerId;

    private bool isPVPTeam;

    
    /// <summary>
    /// Splits on '_' and skips parts that fail to parse or match no card, so "3_x_7" tries 3 and 7.
    /// Members are added directly, bypassing the cap, the sort and the event, and isPVPTeam stays
    /// false.
    /// </summary>
    public Team(string idstrs)
    {
        string[] strIds = idstrs.Split('_');
        int id = 0;
        _members = new List<HeroCard>();
        for (int i = 0; i < strIds.Length; i++)
        {
            if (int.TryParse(strIds[i], out id))
            {
                HeroCard card = PlayerData.Instance.originCards.Find((HeroCard c) => { return c.hero.heroid == id; });
                if (card != null)
                    _members.Add(card);
            }
        }
    }

    public Team(bool isPVPTeam = false)
    {
        _members = new List<HeroCard>();
        this.isPVPTeam = isPVPTeam;
    }

    /// <summary>
    /// Goes through Add, so ids beyond width are dropped and each accepted member raises Team_Add.
    /// </summary>
    public Team(int index, List<int> formation, bool isPVPTeam = false)
    {
        this.isPVPTeam = isPVPTeam;

        _members = new List<HeroCard>();
        if (formation.Count == 0)
        {
            return;
        }

        formation.ForEach(delegate (int heroid)
      {
          var found = PlayerData.Instance.originCards.Find( (HeroCard card) => { return card.hero.heroid == heroid; } );
          if (found != null)
            this.Add(found);
      });
    }

    public int width
    {
        get
        {
            if (specifiedWidth != -1)
                return specifiedWidth;
            if (isPVPTeam)
            {
                return 4;
            }
            else
            {
                // A non-zero _width means the setter was used.
                if (_width != 0)
                {
                    return _width;
                }
                else
                {
                    int level = PlayerData.Instance.level;
                    // This local hides the field, so the level-based default is recomputed on each
                    // read and never stored: below level 8 it is 3, otherwise 4.
                    int _width = 3;
                    if (level < 8)
                    {
                        _width = 3;
                    }
                    else if (level >= 8 && level < 18)
                    {
                        _width = 4;
                    }
                    else
                    {
                        _width = 4;
                    }
                    return _width;
                }
            }
        }
        set
        {
            this._width = value;
        }
    }

    /// <summary>
    /// Sums ability as floats and truncates the total toward zero.
    /// </summary>
    public int battlePoint
    {
        get
        {
            float pow = 0;
            foreach (HeroCard c in members)
            {
                pow += c.ability;
            }
            return (int)pow;
        }
    }

    /// <summary>
    /// Skips cards with no hero record.
    /// </summary>
    public int battleCe
    {
        get
        {
            float pow = 0;
            foreach (HeroCard c in members)
            {
                if (c.hero != null)
                {
                    pow += c.hero.ce;
                }
            }
            return (int)pow;
        }
    }

    public List<int> GetIDs()
    {
        List<int> result = new List<int>();
        if (members == null)
        {
            return result;
        }
        members.ForEach(delegate (HeroCard m)
      {
          result.Add(m.hero.heroid);
      });
        return result;
    }

    /// <summary>
    /// Each id is prefixed with a comma, then Substring(1) drops the first one: ids 5 and 9 give
    /// ",5,9" and then "5,9". An empty team gives an empty string.
    /// </summary>
    public string GetIDStrSplitByComma()
    {
        string idstr = string.Empty;
        if (_members != null && members.Count > 0)
        {
            foreach (HeroCard c in members)
            {
                idstr += "," + c.hero.heroid;
            }
            idstr = idstr.Substring(1);
        }
        return idstr;
    }

    /// <summary>
    /// Same as the comma version but joined with '_', the format the string constructor reads back.
    /// </summary>
    public string GetIDStr()
    {
        string idstr = string.Empty;
        if (_members != null && members.Count > 0)
        {
            foreach (HeroCard c in members)
            {
                idstr += "_" + c.hero.heroid;
            }
            idstr = idstr.Substring(1);
        }
        return idstr;
    }

    /// <summary>
    /// Matches by heroid rather than by card reference.
    /// </summary>
    public bool containsMember(HeroCard card)
    {
        return members.Find((HeroCard c) => { return c.hero.heroid == card.hero.heroid; }) != null;
    }

    /// <summary>
    /// Out-of-range indices return null instead of throwing.
    /// </summary>
    public HeroCard this[int index]
    {
        get
        {
            if (index >= Count || index < 0)
                return null;
            return members[index];
        }
    }

    public int Count
    {
        get
        {
            return members.Count;
        }
    }

    public bool canAddMember
    {
        get
        {
            return members.Count < width;
        }
    }

    public bool Add(HeroCard c)
    {
        if (canAddMember)
        {
            members.Add(c);
            members.Sort(delegate (HeroCard x, HeroCard y)
            {
                return Util.SortTeamXY(x, y);
            });
            EventMgr.Ins.DoEvent(EvtType.Team_Add, c);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Uses List.Contains with HeroCard's own equality, unlike containsMember, which compares
    /// heroid.
    /// </summary>
    public void Remove(HeroCard c)
    {
        if (members.Contains(c))
        {
            members.Remove(c);
            EventMgr.Ins.DoEvent(EvtType.Team_Remove, c);
        }
    }

    private List<HeroCard> _members = null;


    public List<HeroCard> members
    {
        get
        {
            return _members;
        }
        private set
        {
            this._members = value;
        }
    }

}
