/*
 * Keeps the list of cards that the card panel shows, plus a cursor into that list, and shares both
 * through a singleton. SetCard fills the list from an item's choose_card ids, and InitCards fills
 * it from hero cards. Next and Prev move the cursor without any bounds check, and Current wraps
 * the cursor each time it is read.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;

public class CustomCardMgr : HelixSingleton<CustomCardMgr> {
	public List<Data.Card> cards;
	public List<HeroCard> detailCards;
	public int index;
	public int item_key;
	public enum UseType {
		All = 1,
		NoList = 2,
		FriendList = 3,
	}
	public UseType useType = UseType.All;

	/// <summary>
	/// Wraps the cursor when it is read. With 3 cards, index 3 becomes 0 and index -1 becomes 2, so
	/// Next and Prev can step past either end.
	/// </summary>
	public Data.Card Current {
		get {
			if (index >= cards.Count) {
				index = 0;
			}
			if (index < 0) {
				index = cards.Count - 1;
			}
			return cards [index];
		}
	}

	public void Select(int cardid) {
		if (cards == null) {
			return;
		}
		var one = cards.FindIndex(card => card.card_id == cardid);
		if (one >= 0 && one < cards.Count) {
			index = one;
		}
	}

	public void Next() {
		index++;
	}

	public void Prev() {
		index--;
	}

	public void SetCard(int itemid) {
		useType = UseType.All;
		cards = new List<Data.Card>();
		item_key = itemid;
		var one = Data.Item.create(itemid);
		if (one == null) {
			return;
		}
		// Skips ids that are zero or below and ids already added, so ids {5, 0, 5, 7} give the
		// cards 5 and 7.
		one.choose_card.ForEach(one1 => {
			if (one1 > 0 && !cards.Exists(o => o.card_id == one1)) {
				cards.Add(Data.Card.create(one1));
			}
		});
		index = 0;
	}

	public void InitCards(List<HeroCard> heroCards, int firstSelectId) {
		cards = new List<Data.Card>();
		foreach (var hero in heroCards) {
			cards.Add(hero.baseCard);
		}
		this.detailCards = heroCards;
		// When no hero matches, FindIndex gives -1, which Current then reads as the last card.
		index = heroCards.FindIndex(hc => hc.typeId == firstSelectId);
		if (useType == UseType.FriendList) {
			index = heroCards.FindIndex(hc => hc.hero.heroid == firstSelectId);
		}
	}

	public bool Empty() {
		return cards == null || (cards != null && cards.Count == 0);
	}
}
