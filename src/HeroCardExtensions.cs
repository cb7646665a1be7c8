/*
 * Extension helpers for marking cards as new, counting owned food copies, and listing skill ids.
 * New-card markers are int keys in PlayerData.Instance.newcards. The HeroCard overloads parse
 * hero.card_key with int.Parse, so a key that is not a number throws. Adding skips keys already in
 * the list, and clearing removes every copy of a key. Counts come from matching entries in
 * PlayerData.Instance.foodCards.
 */
using UnityEngine;
using CommandDataObjects;
using System.Collections.Generic;
using System.Linq;

public static class HeroCardExtensions
{
	public static void AddNew(this HeroCard c)
	{
		int cardKey = int.Parse(c.hero.card_key);
		// The Exists check keeps at most one entry per key.
		if (!PlayerData.Instance.newcards.Exists (one => one == cardKey)) 
		{
			PlayerData.Instance.newcards.Add (cardKey);
		}
	}

	public static void ClearNew(this HeroCard c)
	{
		int cardKey = int.Parse(c.hero.card_key);
		PlayerData.Instance.newcards.RemoveAll ( one => one == cardKey);
	}

	public static bool IsNew(this HeroCard c)
	{
		int cardKey = int.Parse(c.hero.card_key);
		// With an empty list the card is not new, and no search runs.
		if (PlayerData.Instance.newcards.Count == 0)
			return false;

		return PlayerData.Instance.newcards.FindAll (one => one == cardKey).Count > 0;
	}

	public static void AddNew(int id)
	{
		if (!PlayerData.Instance.newcards.Exists (one => one == id)) 
		{
			PlayerData.Instance.newcards.Add (id);
		}
	}

	public static void ClearNew(this int id)
	{
		PlayerData.Instance.newcards.RemoveAll ( one => one == id);
	}

	public static bool IsNew(this int id)
	{
		if (PlayerData.Instance.newcards.Count == 0)
			return false;
		
		return PlayerData.Instance.newcards.FindAll (one => one == id).Count > 0;
	}

    public static int Num(this HeroCard c)
    {
        // The lookup uses typeId. With no food entry the count is 1, meaning the card itself.
        var food = PlayerData.Instance.foodCards.Find(one => one.card_key == c.typeId.ToString());
        if (food == null)
            return 1;

        return food.card_num;
    }

    public static int FoodNum(this HeroCard c)
    {
        var food = PlayerData.Instance.foodCards.Find(one => one.card_key == c.baseCard.card_id.ToString());
        if (food == null)
            return 0;

        // When heroid is above 0 one copy is in use as a hero and is left out. For example,
        // card_num 3 with heroid 12 gives 2.
        return food.heroid <= 0 ? food.card_num : food.card_num - 1;
    }

    public static int Num(this SimpleCard c, bool onlyFood = true) 
    {
        var food = PlayerData.Instance.foodCards.Find(one => one.card_key == c.card_key);
        if (food == null)
            return 0;

        // With onlyFood false, the copy in use as a hero is counted too.
        return food.heroid <= 0 ? food.card_num : 
            onlyFood ? food.card_num - 1 : food.card_num;
    }

    public static List<int> GetSkills(this HeroCard c)
    {
        List<int> list = new List<int>();
        if (c == null)
            return list;
        if (c.baseCard == null)
            return list;

        list.Add(c.baseCard.active_skill_id);
        // A passive id is kept only if its decimal text starts with typeId's digits. For example,
        // with typeId 12, id 1201 is kept and 1301 is dropped.
        list.AddRange(c.baseCard.passive_skill_id.FindAll(o => o.ToString().StartsWith(c.typeId.ToString())));
        Debug.Log("skill count : " + list.Count);

        // The ascending sort means the active skill is not always first.
        list = list.OrderBy(one => one).ToList();

        return list;
    }
}
