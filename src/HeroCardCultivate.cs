/*
 * Extension methods on HeroCard that work out cultivation values: how much experience a card gives
 * when fed, how much gold it costs, star and level caps, rank and skill checks, and previews of
 * stats after a star-up or experience gain. The two preview methods, addStar and addExp, change
 * card.star or card.level for a moment. They read the attributes through the card indexer, then
 * put the old value back, so callers get projected numbers and the card is left as it was. Level
 * caps come from PlayerData.Instance.level, and the per-level experience and star costs come from
 * DataLoader tables.
 */
using UnityEngine;
using CommandDataObjects;
using System.Collections.Generic;
using Data;

public static class HeroCardCultivate {
    /// <summary>
    /// A card fed to a hero of the same classId gives 1.5 times its base exp, floored. For example,
    /// base 15 gives 22 to the same class and 15 to another class.
    /// </summary>
    public static int expProvide(this HeroCard card, HeroCard whoeat)
    {
        float val = card.baseCard.exp;
        val *= card.classId != whoeat.classId ? 1f : 1.5f;
        return (int)System.Math.Floor(val);
    }

    /// <summary>
    /// The gold cost is the fed card's baseCard.exp_cost, whatever the receiving card is.
    /// </summary>
    public static int getGoldCost(this HeroCard card, HeroCard whoeat)
    {
        int val = card.baseCard.exp_cost;
        return val;
    }

    public static bool isRankSlotLocked(this HeroCard card, int index)
    {
        // A rank slot whose load is 0 counts as locked; confirmEquipRankItem sets it to 1. The
        // index must be inside hero.ranks.
        return card.hero.ranks[index].load == 0;
    }

    public static Dictionary<string, int> addStar(this HeroCard card, int starAdded = 1)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();

        int star = card.star;
        // At the star cap the star is not raised, so the result shows the current stats.
        int new_star = !card.isMaxStarCount() ? star + starAdded : star;   
        
        card.star = new_star;
        result.Add("star", card.star);
        result.Add("hp", (int)card[HeroAttribute.TotalHp, true]);
        result.Add("atk", (int)card[HeroAttribute.Attack, true]);
        result.Add("def1", (int)card[HeroAttribute.PhysicalDefence, true]);
        result.Add("def2", (int)card[HeroAttribute.SpellDefence, true]);
        result.Add("evade", (int)card[HeroAttribute.Evade, true]);
        result.Add("anti_evade", (int)card[HeroAttribute.AntiEvade, true]);
        result.Add("critical", (int)card[HeroAttribute.Crit, true]);
        result.Add("anti_critical", (int)card[HeroAttribute.AntiCrit, true]);

        // Putting the original star back keeps the preview from lasting on the card.
        card.star = star;

        return result;
    }

    public static bool canEqp(this HeroCard card)
    {
        if (card.hero == null)
            return false;

        // A hero holds at most six equips; a card with no hero can never equip.
        return card.hero.equips.Count < 6;
    }

    public static bool canRankeqp(this HeroCard card)
    {
        var req_rank_lv = card.rank * 5;
        if (card.hero == null)
            return false;

        // The result is true when at least one rank slot still has load 0.
        List<CommandDataObjects.Rank> list = card.hero.ranks.FindAll(o =>
        {
            return o.load == 0;
        });

        return list.Count > 0;
    }

    public static bool canSkillup(this HeroCard card)
    {
        var limit = card.rank * 5;
        if (card.hero == null)
            return false;
        
        // Skills can go up to just below rank * 5. For example, at rank 3 any skill under level 15
        // can still be raised.
        List<CommandDataObjects.Skill> list = card.hero.skills.FindAll(o => o.skilllv < limit);

        return list.Count > 0;
    }

    public static bool canLevelup(this HeroCard card)
    {
        return card.level < PlayerData.Instance.level;//不能高于玩家等级
    }

    public static bool canStarUp(this HeroCard card) 
    {
        // The star-up needs enough copies of this card_key, as counted by PlayerData, and the card
        // must be under its star cap.
        int needNum = Util.GetCardStarUpNeed(card.star, card.color);
        return PlayerData.Instance.GetCardNum(card.hero.card_key, true) >= needNum && !card.isMaxStarCount();
    }

    public static int getMaxStarCount(this HeroCard card) 
    {
        // The table is indexed by card.color, which must be 0 to 5. For example, color 3 caps at 5
        // stars, and color 0 is always at its cap.
        int[] naxStarCount = new int[]{ 0, 2, 4, 5, 8, 10 };
        return naxStarCount[card.color];
    }

    public static bool isMaxStarCount(this HeroCard card)
    {
        int star = card.star;
        int maxCount = card.getMaxStarCount();
        return star >= maxCount;
    }

    public static int getStarupCoinCost(this HeroCard card)
    {
        return DataLoader.Instance.getStarCost(card.star, card.color);
    }

    public static int exp2Maxlevel(this HeroCard card) 
	{
        int exp = 0;
        int currentLevel = card.level;
        int currentExp = DataLoader.Instance.getCardExp(currentLevel, card.color, card.typeId);
        int playerLevel = PlayerData.Instance.level;
        for (int c = currentLevel; c <= playerLevel; c++)
        {
            // The total is what the current level still needs (its requirement minus card.exp)
            // plus the full requirement of every later level up to and including the player level.
            // For example, at level 3 with player level 5, a need of 100 and exp 40, it is 60 +
            // need(4) + need(5).
            exp += c != card.level ? DataLoader.Instance.getCardExp(c, card.color, card.typeId) : currentExp - card.exp;
        }
        
		return exp;
	}

    public static Dictionary<string, int> addExp(this HeroCard card, int nExp)
    {
        int currentExp = card.exp;
        int newExp = card.exp;
        int currentLevel = card.level;
        int newLevel = card.level;
        int maxExp = DataLoader.Instance.getCardExp(currentLevel, card.color, card.typeId);
        int maxLevel = PlayerData.Instance.level;
        // A negative requirement skips the leveling step, so the level stays and the exp keeps its
        // current value.
        if (maxExp >= 0)
        {
            newExp += nExp;

            //calc new 
            while (newExp > maxExp)
            {
                currentLevel += 1;
                // Past the player level the level is held back, and the exp is clamped to that
                // level's requirement before the subtraction, which ends the loop.
                if (currentLevel > maxLevel)
                {
                    currentLevel -= 1;
                    int theMaxExp = DataLoader.Instance.getCardExp(currentLevel, card.color, card.typeId);
                    newExp = newExp <= theMaxExp ? newExp : theMaxExp;
                }
                
                newExp -= maxExp;
                maxExp = DataLoader.Instance.getCardExp(currentLevel, card.color, card.typeId);
            }

            // The projected level has to be set before reloadData so that the indexer reads below
            // return the stats at that level.
            card.level = currentLevel;
        }
        card.reloadData();

		Dictionary<string, int> result = new Dictionary<string, int>();
		result.Add("level", currentLevel);
		result.Add("exp", newExp);
		result.Add("hp", (int)card[HeroAttribute.TotalHp, true]);
		result.Add("atk", (int)card[HeroAttribute.Attack, true]);
		result.Add("def1", (int)card[HeroAttribute.PhysicalDefence, true]);
		result.Add("def2", (int)card[HeroAttribute.SpellDefence, true]);
        // max is the requirement at the projected level, because card.level still holds it here.
        result.Add("max", card.getCurrentMaxExp());

        // The card goes back to its starting level and is reloaded, so the gain exists only in the
        // returned dictionary.
        card.level = newLevel;
        card.reloadData();

        return result;
    }

    public static bool confirmAddExp(this HeroCard card)
    {
        return true;
    }

    public static List<CommandDataObjects.Rank> getRankItemsInfo(this HeroCard card)
    {
        return card.hero.ranks;
    }

    public static void confirmEquipRankItem(this HeroCard card, int slotIndex)
    {
        // After this call isRankSlotLocked returns false for the slot.
        card.hero.ranks[slotIndex].load = 1;
    }

    public static int getCurrentMaxExp(this HeroCard card)
    {
        return DataLoader.Instance.getCardExp(card.level,card.color, card.typeId);
    }

    public static int getMaxLevel(this HeroCard card)
    {
        return PlayerData.Instance.level;
    }

    public static string getRankName(this HeroCard card) 
    {
        var rank = RankName.create(card.hero.rank_lv);
        // When RankName.create returns null the name is an empty string.
        return rank != null ? StrUtil.GetText(rank.name) : string.Empty;
    }

    public static string getRankNameNext(this HeroCard card)
    {
        // The next rank's name uses rank_lv + 1, and it is empty when no rank exists at that
        // level.
        var rank = RankName.create(card.hero.rank_lv + 1);
        return rank != null ? StrUtil.GetText(rank.name) : string.Empty;
    }

    public static int GetLimit(this HeroCard card, int index)
    {
        int result = 0;
        // The entry used is the one whose player_lv range holds card.level; if several ranges
        // match, the last one iterated wins. index 0 to 3 picks attribute1 to attribute4, which is
        // then indexed by star. Any other index, a star past the list, or no matching range gives
        // 0.
        foreach (int idx in MaxAttr.items.Keys)
        {
            var value = MaxAttr.items[idx];
            if (value.player_lv[0] <= card.level && card.level <= value.player_lv[1])
            {
                int star = card.star; // 0, 2, 4, 5, 8, 10
                switch (index)
                {
                    case 0:
                        if (star < value.attribute1.Count)
                            result = value.attribute1[star];
                        break;
                    case 1:
                        if (star < value.attribute2.Count)
                            result = value.attribute2[star];
                        break;
                    case 2:
                        if (star < value.attribute3.Count)
                            result = value.attribute3[star];
                        break;
                    case 3:
                        if (star < value.attribute4.Count)
                            result = value.attribute4[star];
                        break;
                }
            }
        }
        return result;
    }
}
