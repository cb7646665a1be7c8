/*
 * Holds a scrolling list of cards the player can pick from, with a limit on how many may be
 * picked. FormationCard wraps each HeroCard with a selected flag and an id. SetCards replaces the
 * whole list, which clears every selection, and rebuilds the wrap content. Tapping an item toggles
 * its flag, moves it up when selected and fires OnChanged, and selectedCards and GetSelectedCards
 * read the chosen cards back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using CommandDataObjects;

public class FormationCard
{
	public HeroCard heroCard;
	bool selected;
	public int id;
	public static int idCount;

	public FormationCard(HeroCard card) 
	{
		heroCard = card;
		// The static counter increases with every instance and is not reset in this code, so ids
		// stay distinct across lists.
		id = idCount++;
	}

    public void Select()
    {
        selected = true;
    }

    public void UnSelect()
    {
        selected = false;
    }

	public bool IsSelected()
	{
		return selected;
	}
}


public class CardExchangFormationPanel : MonoBehaviour
{
    public int maxCardsCount;
    public VoidDelegate OnChanged;
	public List<FormationCard> formationCards = new List<FormationCard>();

    /// <summary>
    /// Builds a new list on each read by filtering formationCards, so its cost grows with the list
    /// size.
    /// </summary>
    public List<HeroCard> selectedCards
    {
        get
        {
			var selectedCards = formationCards.FindAll(fc => fc.IsSelected());
			List<HeroCard> cards = new List<HeroCard>();
			selectedCards.ForEach(fc => cards.Add(fc.heroCard));
            return cards;
        }
    }

	MyWrapContent wrap
	{
		get
		{
			return transform.Find("Buttom/Container/Scroll View/WrapContent").GetComponent<MyWrapContent>();
		}
	}

    void Start()
	{
	}

	void Update()
	{
	}

	void updateCardsList()
	{
		wrap.ResetIndex(formationCards.Count, false);
		// The wrap content calls this for each recycled item; a realIndex outside the list hides
		// that item's children instead of showing stale data.
		wrap.onInitializeItem = (go, index, realIndex) =>
		{
			var indx = realIndex;
			var itemTs = go.transform;

			bool cond = indx >= 0 && indx < formationCards.Count;
			NGUITools.SetActiveChildren(itemTs.gameObject, cond);
			Util.SetActiveSafe(itemTs.Find("num"), false);
			Util.SetActiveSafe(itemTs.Find("name"), false);
			Util.SetActiveSafe(itemTs.Find("battlePoint"), false);

			if (cond)
			{
				var card = formationCards[indx];
				itemTs.name = card.heroCard.typeId + string.Empty;
				Util.DoSkin(itemTs.Find("icon"), card.heroCard.typeId, SkinType.Head);
				Util.Text(itemTs.Find("name"), StrUtil.GetText(card.heroCard.cardName));
				Util.Text(itemTs.Find("lv"), "Lv" + card.heroCard.level);
				Util.SpriteName(itemTs.Find("type"), "F" + card.heroCard.classId);
				Util.SpriteName(itemTs.Find("box"), Util.Color2Circle(card.heroCard.color));
				Util.SpriteName(itemTs.Find("Star"), card.heroCard.star);
				// Selected items sit 80 units higher, so reused items get their offset back from
				// the card's flag.
				itemTs.DOLocalMoveY(card.IsSelected() ? 80 : 0, .2f);
				Util.OnClick(go, g =>
				{
					if (card.IsSelected())
					{
						card.UnSelect();
					}
					else
					{
						// Selection is refused once maxCardsCount cards are selected, but
						// OnChanged still fires below.
						if (selectedCards.Count < maxCardsCount)
						{	
                            card.Select();
                        }
					}

					itemTs.DOLocalMoveY(card.IsSelected() ? 80 : 0, .2f);
					if (OnChanged != null)
					{
						OnChanged();
					}
				}, true);
			}
		};

		wrap.ResetPosition();
	}

	public void SetRightLabel(string desc, string num)
	{
		var ts = transform.Find("Buttom");
		Util.Text(ts.Find("num_lb/desc_lb"), desc);
		Util.Text(ts.Find("num_lb"), num);
	}

	public void SetCards(List<HeroCard> cards)
	{
		formationCards = new List<FormationCard>();
		foreach (var c in cards)
		{
			formationCards.Add(new FormationCard(c));
		}
		
		updateCardsList ();
	}

	/// <summary>
	/// Returns a copy, so callers can change the list without touching the panel.
	/// </summary>
	public List<HeroCard> GetSelectedCards()
	{
		List<HeroCard> ret = new List<HeroCard>();
		foreach (var card in selectedCards)
		{
			ret.Add(card);
		}
		return ret;
	}

	public delegate void VoidDelegate();

}
