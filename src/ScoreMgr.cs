/*
 * Collects per-hero battle statistics for the two sides. ScoreMgr.Init must run first to create
 * the Left and Right lists and clear the cached totals. AddDmg, AddCure, AddLeft and AddBond then
 * find a hero's record by card typeId in the list chosen by hero.isSelf. A missing record is
 * created, and its constructor adds it to that list. Totals weight damage and healing by
 * PVPTimeOut entries when both exist. bondid and teamBase pair bonded heroes, and change swaps a
 * record with its partner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Newtonsoft.Json writes only bondid, dmg, cure, inteam and card_key; every other member is
/// JsonIgnore'd.
/// </summary>
public class BattleScoreOne
{
    [Newtonsoft.Json.JsonIgnore]
    public HeroCard inf;

    [Newtonsoft.Json.JsonIgnore]
    public int dmgScore = 0;

    [Newtonsoft.Json.JsonIgnore]
    public int cureScore = 0;

    /// <summary>
    /// Incremented by AddLeft for each call made while the hero is alive.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int lifeTime = 0;

    public int bondid = 0;

    /// <summary>
    /// Cleared on the bond target by AddBond; change and replace move or invert it between
    /// partners.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public bool teamBase = true;

    public BattleScoreOne()
    {
    }

    /// <summary>
    /// Adds itself to the side's list unless a record with the same typeId is already there. In
    /// that case this new object is stored in neither list. Needs Init to have created the lists.
    /// </summary>
    public BattleScoreOne(HeroController hero)
    {
        inf = hero.card;
        if (hero.isSelf)
        {
            if (!HelixSingleton<ScoreMgr>.Instance.Left.Exists((BattleScoreOne o) => o.inf.typeId == inf.typeId))
            {
                HelixSingleton<ScoreMgr>.Instance.Left.Add(this);
            }
            return;
        }
        if (!HelixSingleton<ScoreMgr>.Instance.Right.Exists((BattleScoreOne o) => o.inf.typeId == inf.typeId))
        {
            HelixSingleton<ScoreMgr>.Instance.Right.Add(this);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool bond
    {
        get
        {
            return bondid > 0;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int total
    {
        get
        {
            // Weights are read on each access. For example, damage 1000 at 0.5 plus cure 200 at 2
            // gives 900, with any fraction truncated. If either entry is missing, the plain sum
            // (1200) is returned.
            var damage = Data.PVPTimeOut.create("damage_score");
            var cure = Data.PVPTimeOut.create("heal_score");
            if (damage == null || cure == null)
                return dmgScore + cureScore;
            return (int)(dmgScore * damage.value + cureScore * cure.value);
        }
    }

    public int dmg
    {
        get
        {
            return this.dmgScore;
        }
    }

    public int cure
    {
        get
        {
            return this.cureScore;
        }
    }

    public int inteam
    {
        get
        {
            return (!this.teamBase) ? 0 : 1;
        }
    }

    public int card_key
    {
        get
        {
            // Gives 0 when no card is attached.
            return (this.inf == null) ? 0 : this.inf.baseCard.card_id;
        }
    }

    /// <summary>
    /// Looks up the partner in the chosen side's list as the record whose typeId equals bondid. If
    /// none is found, nothing changes. Otherwise the partner becomes the base record and this one
    /// moves to its slot. This record must be in that list, since an index of -1 would make the
    /// swap throw.
    /// </summary>
    public void change(bool isLeft)
    {
        List<BattleScoreOne> list = (!isLeft) ? HelixSingleton<ScoreMgr>.Instance.Right : HelixSingleton<ScoreMgr>.Instance.Left;
        BattleScoreOne battleScoreOne = list.Find((BattleScoreOne o) => o.inf.typeId == this.bondid);
        if (battleScoreOne == null)
        {
            return;
        }
        battleScoreOne.teamBase = true;
        this.teamBase = false;
        this.Swap(list, list.IndexOf(this), list.IndexOf(battleScoreOne));
    }

    private void Swap(List<BattleScoreOne> list, int index1, int index2)
    {
        BattleScoreOne value = list[index1];
        list[index1] = list[index2];
        list[index2] = value;
    }

    /// <summary>
    /// Copies every stat from temp but inverts teamBase.
    /// </summary>
    public void replace(BattleScoreOne temp)
    {
        this.teamBase = !temp.teamBase;
        this.inf = temp.inf;
        this.lifeTime = temp.lifeTime;
        this.dmgScore = temp.dmgScore;
        this.cureScore = temp.cureScore;
        this.bondid = temp.bondid;
    }
}

public class ScoreMgr : HelixSingleton<ScoreMgr>
{
    public List<BattleScoreOne> Left;
    public List<BattleScoreOne> Right;

    public string LeftName;

    public string RightName;

    /// <summary>
    /// Cached sum; 0 means it has not been computed yet.
    /// </summary>
    private int _leftTotal;

    private int _rightTotal;

    public ScoreMgr()
    {
    }

    public void Init()
    {
        this.Left = new List<BattleScoreOne>();
        this.Right = new List<BattleScoreOne>();
        this.LeftName = PlayerData.Instance.name;
        this.RightName = PVPPanel.PVP_ENEMY_NAME;
        this._leftTotal = 0;
        this._rightTotal = 0;
    }

    public int LeftTotal
    {
        get
        {
            // The cache is used only once positive, so a zero total is recomputed on each read.
            // Scores added after the first positive read are not reflected until Init clears the
            // cache.
            if (this._leftTotal > 0)
            {
                return this._leftTotal;
            }
            if (this.Left == null)
            {
                return 0;
            }
            int sum = 0;
            this.Left.ForEach(delegate(BattleScoreOne o)
            {
                sum += o.total;
            });
            this._leftTotal = sum;
            return sum;
        }
    }

    public int RightTotal
    {
        get
        {
            if (this._rightTotal > 0)
            {
                return this._rightTotal;
            }
            if (this.Right == null)
            {
                return 0;
            }
            int sum = 0;
            this.Right.ForEach(delegate(BattleScoreOne o)
            {
                sum += o.total;
            });
            this._rightTotal = sum;
            return sum;
        }
    }

    /// <summary>
    /// When no record matches, the new BattleScoreOne adds itself to the list, so later calls find
    /// it.
    /// </summary>
    private BattleScoreOne GetOne(HeroController hero)
    {
        BattleScoreOne battleScoreOne = null;
        if (hero.isSelf)
        {
            battleScoreOne = this.Left.Find((BattleScoreOne o) => o.inf.typeId == hero.card.typeId);
        }
        else
        {
            battleScoreOne = this.Right.Find((BattleScoreOne o) => o.inf.typeId == hero.card.typeId);
        }
        return (battleScoreOne == null) ? new BattleScoreOne(hero) : battleScoreOne;
    }

    public void AddDmg(HeroController hero, float value)
    {
        // The value is truncated, so 12.9 adds 12.
        this.GetOne(hero).dmgScore += (int)value;
    }

    public void AddCure(HeroController hero, float value)
    {
        this.GetOne(hero).cureScore += (int)value;
    }

    public void AddLeft(HeroController hero)
    {
        // Dead heroes add nothing, so lifeTime counts only calls made while alive.
        if (hero.dead)
        {
            return;
        }
        this.GetOne(hero).lifeTime++;
    }

    /// <summary>
    /// Each record stores the other's card_id, and only the bond target leaves the base team. For
    /// example, sender 101 and bond 205 give the bond bondid 101 with teamBase false, and the
    /// sender bondid 205.
    /// </summary>
    public void AddBond(HeroController sender, HeroController bond)
    {
        BattleScoreOne one = this.GetOne(bond);
        one.bondid = sender.card.baseCard.card_id;
        one.teamBase = false;
        this.GetOne(sender).bondid = bond.card.baseCard.card_id;
    }

    /// <summary>
    /// Logs the left side only, with the damage entries first and then the healing values.
    /// </summary>
    public void print()
    {
        var leftdmg = @"dmg----> ";
        var leftcure = @"cure----> ";
        Left.ForEach((one) =>
        {
            leftdmg += one.inf.cardName + @"->" + one.dmgScore + @",lift:" + one.lifeTime + ";";
            leftcure += one.cureScore + @",";
        });
        Debug.Log(leftdmg + ";" + leftcure);
    }
}
