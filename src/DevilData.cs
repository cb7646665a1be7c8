/*
 * Builds per-card bonus entries from a stage's bp_bonus table and exposes each one's percentage
 * factor and text key. Each entry takes its star count from the player's origin cards and its name
 * from card data. DevilData is a singleton whose list is replaced on every ReloadData call.
 * GameInit clears bundles between two fixed-update waits, then makes sure a LoginSelecter
 * component is present.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Data;
using UnityEngine.SceneManagement;
using System.Collections;
using CCBase = global::System.Collections.Generic.IEnumerable<Data.Skill>;
using CBLevelUpBase = global::System.Collections.Generic.IEnumerable<Data.Card>;
using Pair = System.Collections.Generic.KeyValuePair<int, System.Func<Data.Skill, bool>>;
using PlayerSkillTable = global::System.Collections.Generic.Dictionary<int, Data.Skill>;
using StringList = global::System.Collections.Generic.List<string>;
using ContainerFilter = global::System.Func<Data.Skill, bool>;
using PrintOne = global::System.Func<Data.Skill, string>;
using RewardHero = global::System.Collections.Generic.KeyValuePair<Data.Card, int>;
using RewardStar = global::System.Collections.Generic.KeyValuePair<int, int>;
using System.Linq;
using UnityEngine.UI;

#region devil bonus


public class DevilBonusOne
{
    /*适用卡牌*/
    public int card_key;
    public string card_name;
    public int star;

    /*增加比率*/
    public float factor_base;
    public float factor_star;

    /*应用情况*/
    public DEVILBONUS type;

    /*构造函数*/
    public DevilBonusOne(int card, int t, float fbase, float fstar)
    {
        card_key = card;
        // The integer is cast without a range check, so a value outside the enum makes desc return
        // an empty string.
        type = (DEVILBONUS)t;
        factor_base = fbase;
        factor_star = fstar;
        // When the player owns no origin card with this id, star stays 0 and factor reduces to
        // factor_base * 100.
        HeroCard ori = PlayerData.Instance.originCards.Find(one => one.baseCard.card_id == card);
        if( ori != null)
        {
            star = ori.star;
        }

        // card_name stays null if Card.create returns null for this id.
        Data.Card c = Data.Card.create(card);
        if(c != null)
        {
            card_name = c.card_name;
        }
    }

    /*获得本队长增加的比率*/
    public float factor
    {
        // factor_star is applied per star on top of factor_base. Example:
        // base 0.1 and per-star 0.02 at 3 stars gives (0.1 + 0.06) * 100 = 16.
        get { return (factor_base + factor_star * (float)star) * 100.0f; }
    }
    
    /*翻译类型*/
    public string desc
    {
        get
        {
            // Maps each bonus type to a string-table key rather than display text.
            switch (type)
            {
                case DEVILBONUS.Normal:
                    return "str_10612";
                case DEVILBONUS.Single:
                    return "str_10613";
                case DEVILBONUS.Team:
                    return "str_10614";
                case DEVILBONUS.BondBattle:
                    return "str_10615";
                case DEVILBONUS.Class:
                    return "str_10616";
                case DEVILBONUS.BondTeam:
                    return "str_10617";
                default:
                    return string.Empty;
            }
        }
    }
}

public class DevilData : HelixSingleton<DevilData>
{
    /*所有的bonus*/
    public List<DevilBonusOne> all;

    public int result = -1;
    public string report = string.Empty;

    /// <summary>
    /// A null, missing or empty bonus table returns early and leaves an empty list in place.
    /// </summary>
    public void ReloadData(Data.TuituStageinfo inf)
    {
        // The list is replaced before any early return, so an earlier load never survives a reload
        // with a null or empty table.
        all = new List<DevilBonusOne>();
        if (inf == null) return;
        if (inf.bp_bonus == null) return;
        if (inf.bp_bonus.Count == 0) return;

        all = new List<DevilBonusOne>();
        inf.bp_bonus.ToList().ForEach(one =>
        {
            // Only value lists of exactly three numbers are used, in the order type, base factor,
            // per-star factor; any other length is skipped without notice.
            if (one.Value.Count == 3)
            {
                int card_key = one.Key;
                int type = (int)one.Value[0];
                float factor_base = one.Value[1];
                float factor_star = one.Value[2];

                DevilBonusOne dd = new DevilBonusOne(one.Key, (int)one.Value[0], one.Value[1], one.Value[2]);
                all.Add(dd);
            }
        });
    }
    public DevilBonusOne GetBounes(DEVILBONUS type)
    {
        return null;
    }
}
#endregion

public class GameInit : MonoBehaviour 
{
	/// <summary>
	/// Each step yields a fixed update before continuing, and the component is added only when
	/// absent, so re-running never stacks a second LoginSelecter.
	/// </summary>
	IEnumerator Start () 
	{
        yield return new WaitForFixedUpdate();
        VersionInf.inf.CleanBBundle();
        yield return new WaitForFixedUpdate();
        if (GetComponent<LoginSelecter>() == null)
        {
            gameObject.AddComponent<LoginSelecter>();
        }
    }

	void Update () 
	{
	
	}
}
