/*
 * Combines a server sponsor record (CommandDataObjects.Sponsor) with its static table row
 * (Data.Sponsor), found by parsing the record's key as an int. Assigning extendData refreshes
 * baseData and isSigned, so it must happen before any derived property is read. Level, experience
 * and cooldown come from the record. Payout, daily sign reward, purchase cost and limits are
 * computed from table lists, indexed by player level or sponsor level. PlayerData.Instance,
 * Data.Vip and the activity multipliers in GameActivityFactory also feed these values. The static
 * signCount and maxSignCount compare signed sponsors across PlayerData.Instance.sponsors against
 * the VIP allowance.
 */
using Data;
using CommandDataObjects;
using UnityEngine;

public class SponsorPower
{
    //协议和基础数据
    public Data.Sponsor baseData;
    private CommandDataObjects.Sponsor _extendData;

    public SponsorPower(CommandDataObjects.Sponsor extentdData)
    {
        // Assigns through the property so baseData and isSigned are set too. A non-numeric key
        // makes int.Parse throw FormatException.
        extendData = extentdData;          
    }

    public CommandDataObjects.Sponsor extendData
    {
        get
        {
            return _extendData;
        }
        set
        {
            _extendData = value;
            baseData    = Data.Sponsor.create(int.Parse(value.key));
            // isSigned is derived only here. Later writes to signCD change cd but leave isSigned
            // as it was.
            isSigned    = extendData.cd > 0;            
        }
    }
    //只有本地数据的其他属性

    public int signIndex;
    public bool isSigned  = false;
    
    public int buyTms     = 0;

    public static int signCount
    {
        get
        {
            // Counts across all of the player's sponsors, not just this one.
            return PlayerData.Instance.sponsors.FindAll(s => s.isSigned).Count;
        }
    }

    public static int maxSignCount
    {
        get
        {
            return Data.Vip.create(PlayerData.Instance.vip).count["sponsor_member"];
        }
    }




    public int id
    {
        get
        {            
            return baseData.id;
        }
    }

    public int lv
    {
        get
        {
            return extendData.lv;
        }
    }

    public int exp
    {
        get
        {
            return extendData.exp;
        }
    }

    public int requireExp
    {
        get
        {
            // A table value of -1 is treated by expRatio and expRatioStr as the maximum level.
            return baseData.required_exp[lv];
        }
    }


    public int sponsorItem
    {
        get
        {
            return baseData.sponsor_item;
        }
    }

    //赞助获得的数值，包括额外加成
    public int sponsorGetCount
    {
        get
        {
            // Passes -1 so the current sponsor level is used. For example, baseValue 100 with a
            // 0.2 percent table gives 120; with a num table value of 30 it gives 130 instead. The
            // gold multiplier is applied after that, and the cast truncates toward zero.
            float count = baseValue * (1 + extraGainPercent(-1)) 
                              + extraGainNum(-1);
            // 元宝赞助
            if (sponsorItem == (int)ResType.Gold)
            {
                count *= GameActivityFactory.Instance.Avt_Gold_SponsorGet;
            }

            return (int)count;
        }
    }

    //赞助获得的基础数值
    public int baseValue
    {
        get 
        {
            int level = PlayerData.Instance.level;

            // The player level is capped at the list length and then turned into an index. For
            // example, level 50 with 40 entries reads index 39.
            level = level <= baseData.buy_value.Count ?
                            level : baseData.buy_value.Count;
            return baseData.buy_value[level - 1];
        }
    }

    public bool isPercent
    {
        get
        {
            var percentData = baseData.sponsor_lv_value;
            // The presence of the percent table alone decides the mode. When it exists, a num
            // table is ignored.
            return percentData.ContainsKey("percent");
        }
                                                                                  
    }

    //赞助等级提供的额外加成（绝对值）
    public float extraGainNum(int sponsorLv = -1)
    {
        sponsorLv = sponsorLv != -1 ? sponsorLv : lv;                 
        float gain = 0.0f;
        if(!isPercent)
        {
            var sponsorLvValue = baseData.sponsor_lv_value["num"];                 
                                   
            // A level past the table reads its last entry. For example, level 7 with 5 entries
            // reads index 4.
            sponsorLv = sponsorLv >= sponsorLvValue.Count ? 
                                   sponsorLvValue.Count - 1 : 
                                   sponsorLv;
            gain = sponsorLvValue[sponsorLv];      
        }
        
        return gain;
    }

    //赞助等级提供的额外加成（百分比）
    public float extraGainPercent(int sponsorLv = -1)
    {
        sponsorLv = sponsorLv != -1 ? sponsorLv : lv;
        float gain = 0.0f;

        if(isPercent)
        {
            var sponsorLvValue = baseData.sponsor_lv_value["percent"];          

            sponsorLv = sponsorLv >= sponsorLvValue.Count ?
                                   sponsorLvValue.Count - 1 :
                                   sponsorLv;
            gain = sponsorLvValue[sponsorLv];    
        }
        
        return gain;
    }

    //赞助计算额总加成
    public float extraGain(int sponsorLv = -1)
    {//Sponsor基础值 * （1 + 加成百分比） + 加成绝对值
        sponsorLv = sponsorLv != -1 ? sponsorLv : lv;
        // Same formula as sponsorGetCount, but for any given level, without the gold activity
        // multiplier and without truncation.
        float count = baseValue * (1 + extraGainPercent(sponsorLv))
                              + extraGainNum(sponsorLv);

        return count;
    }
    //每日领取赞助奖励值
    public float signGet( int index )
    {
        float count = 0.0f;             
        // The base reward is picked by player level minus one.
        int baseFree = Util.IndexOrLast(baseData.base_free_value, PlayerData.Instance.level - 1);


        count = baseFree;

        //选择CD组的额外加成
        float cdBonusNum = 0f;
        float cdBonusPercent = 0f;
        var cdBonus = baseData.cd_choice_free_bonus;
        if(cdBonus.ContainsKey("num"))
        {             
            cdBonusNum = Util.IndexOrLast(cdBonus["num"], index);
            UnityEngine.Debug.Log("cdBonusNum " + cdBonusNum);
        }
        if(cdBonus.ContainsKey("percent"))
        {
            cdBonusPercent = Util.IndexOrLast(cdBonus["percent"], index);
            UnityEngine.Debug.Log("cdBonusPercent " + cdBonusPercent);
        }

        
        //提升赞助等级额外加成
        float lvBonusNum = 0f;
        float lvBonusPercnet = 0;
        var   lvBouns    = baseData.sponsor_lv_free_bonus;
        if(lvBouns.ContainsKey("num"))
        {
            lvBonusNum = Util.IndexOrLast(lvBouns["num"], lv);
            UnityEngine.Debug.Log("lvBonusNum " + lvBonusNum);
        }
        if(lvBouns.ContainsKey("percent"))
        {
            lvBonusPercnet = Util.IndexOrLast(lvBouns["percent"], lv);
            UnityEngine.Debug.Log("lvBonusPercent " + lvBonusPercnet);
        }
        
        //基础值*（1+cd组加成+等级加成+cd组绝对值 + 
        count = baseFree * (1 + lvBonusPercnet + cdBonusPercent) + lvBonusNum + cdBonusNum;


        return count;
    }

    public bool canBuy
    {
        get
        {
            // All three must hold: diamond buying enabled with flag 1, enough diamonds for the
            // current buyCost, and at least one purchase left.
            return (baseData.buy_by_diamond == 1 && Util.ResCount(ResType.Diamond) >= buyCost) && (buyLeftTms > 0);
        }
    }

    public int buyMaxTms
    {
        get
        {
            var vip = Data.Vip.create(PlayerData.Instance.vip);
            if (vip == null) return 0;
            // cost_key names both this VIP count entry and the VipCostInfo price list used by
            // buyCost. A missing VIP row allows zero purchases.
            return vip.count[baseData.cost_key];
        }
        
    }
    public int buyLeftTms
    {
        get
        {
            // Plain subtraction, so buyTms above the maximum gives a negative value. canBuy treats
            // that as no purchase left.
            return buyMaxTms - buyTms;
        }
    }

    public int signCD
    {
        get
        {
            return extendData.cd;
        }

        set
        {
            extendData.cd = value;
        }
    }

    public int buyCost
    {
        get
        {
            
            VipCostInfo costInfo = VipCostInfo.create(baseData.cost_key);
            
            if (costInfo == null) return 0;
            var cost = costInfo.cost;
            // Each purchase moves one step along the price list, holding at the last price. For
            // example, buyTms 5 with 3 prices reads index 2.
            int index = buyTms <= cost.Count - 1 ? buyTms : cost.Count - 1;

            // 体力赞助折扣
            int count = cost[index];
            if (sponsorItem == (int)ResType.Ap)
            {
                // The AP activity multiplier scales the price, and the cast truncates the result.
                count = (int)(count * GameActivityFactory.Instance.Avt_AP_Buy);
            }
            return count;
        }
    }

    public float expRatio
    {
        get
        {
            float ratio = 1;
            if (requireExp != -1)
            {
                // For example, exp 30 of 120 gives 0.25. A requirement of -1 leaves the ratio at
                // 1, a full bar.
                ratio = (float)exp / (float)requireExp;
            }
            return ratio;
        }
    }

    public string expRatioStr
    {
        get
        {
            string ratioStr = "Max";
            if (requireExp != -1)
            {
                ratioStr = exp + "/" + requireExp;
            }
            return ratioStr;
        }
    }


    public string resName
    {
        get
        {
            return Util.ResName((ResType)sponsorItem);            
        }
    }

    public string resNameExtra
    {
        get
        {
            // Maps each listed resource type to a text key. Any other type shows an empty string.
            switch ((ResType)sponsorItem)
            {
                case ResType.Gold:
                    return StrUtil.GetText("str_10053");
                case ResType.Diamond:
                    return StrUtil.GetText("#10054");
                case ResType.GuildPoint:
                    return StrUtil.GetText("#10056");
                case ResType.PvpPoint:
                    return StrUtil.GetText("str_10318");
                case ResType.SkillPoint:
                    return StrUtil.GetText("str_10059");
                case ResType.Ap:
                    return StrUtil.GetText("str_10255");
                case ResType.SuLaPoint:
                    return StrUtil.GetText("str_10256");
                default:
                    return string.Empty;
            }
        }
    }
}
