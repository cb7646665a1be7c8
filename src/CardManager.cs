/*
 * A lazily created singleton that holds the card screen's shared state. This state is the selected
 * index into PackageScroll.pool, or into originCards when the pool is empty, and a food list built
 * from PlayerData.usableCards with a ticked flag per copy. Navigation methods move selectIndex and
 * raise Card_CardChange. Tick methods toggle foods, up to eight, keep tickedCount in step, and sum
 * exp and gold through HeroCardCultivate. Setting Foods to null makes the next read rebuild it
 * with nothing ticked, which is how clearTicked, goNextPage and confirmLevelup reset selection.
 * FoodOne is the record for one copy of a card.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;

public class CardManager 
{
	private static CardManager instance;
	
	public bool isEquiping;

	private CardManager() {
	}
	
	public static CardManager Instance {
		get {
			if(instance == null) {
				instance = new CardManager();
			}
			return instance;
		}
	}
	
	private int _eqpSlotID;
	public int eqpSlotID {
		get { return _eqpSlotID; }
		set { _eqpSlotID = value; }
	}
	
	private int _selectIndex;
	/// <summary>
	/// Negative values become 0; Go with an unknown key gets -1 from FindIndex and so selects the
	/// first card.
	/// </summary>
	public int selectIndex {
		get { 
			return _selectIndex; 
		}
		set { _selectIndex = value >= 0 ? value : 0; }
	}
	
	private int _pageIndex;
	public int pageIndex {
		get { return _pageIndex; }
		private set { _pageIndex = value; }
	}

	private int _foodTag;
	public int foodTag {
		get { return _foodTag; }
		set { _foodTag = value; }
	}
	
	/// <summary>
	/// Reads from the pool when it has entries, otherwise from originCards; selectIndex is not
	/// checked against either list's length.
	/// </summary>
	public HeroCard currentCard {
		get {
			if(PackageScroll.pool != null && PackageScroll.pool.Count > 0) {
				return PackageScroll.pool[selectIndex];
			}
			return PlayerData.Instance.originCards[selectIndex];
		}
	}

	public void Go(int key) {
		selectIndex = PackageScroll.pool.FindIndex(one => one.typeId == key);
	}

	/// <summary>
	/// With bInit the current card is re-announced without moving. Otherwise it moves forward only
	/// while it is before the last index of whichever list currentCard reads.
	/// </summary>
	public void goNextCard(bool bInit = false) {
		if(bInit) {
			EventMgr.Ins.DoEvent(EvtType.Card_CardChange, Instance.currentCard);
			return;
		}
		int lastIndex = (PackageScroll.pool != null && PackageScroll.pool.Count > 0 ? PackageScroll.pool.Count : PlayerData.Instance.originCards.Count) - 1;
		if(selectIndex < lastIndex) {
			selectIndex += 1;
			EventMgr.Ins.DoEvent(EvtType.Card_CardChange, Instance.currentCard);
		}
	}

	public void goPrevCard() {
		if(selectIndex != 0) {
			selectIndex -= 1;
			EventMgr.Ins.DoEvent(EvtType.Card_CardChange, Instance.currentCard);
		}
	}

	/// <summary>
	/// Drops the food list when nothing is ticked so it is rebuilt, then raises a material page
	/// change for page 0.
	/// </summary>
	public void goNextPage(bool bInit = false) {
		if(Instance.getTickedCount() == 0)
			Instance.Foods = null;
		EventMgr.Ins.DoEvent(EvtType.Card_MaterialPageChange, PlayerData.Instance.usableCards, 0);
	}

	/// <summary>
	/// With foodTag set, it matches a food by class type and its position within that class;
	/// otherwise it matches by baseIndex. Returns the food's cardIndex, or -1 when nothing matches.
	/// </summary>
	public int TransformIndex(int index) {
		List<FoodOne> foods = Instance.Foods;
		FoodOne food = foods.Find(one => foodTag != 0 ? foodTag == one.classType && one.classIndex == index : one.baseIndex == index);
		return food == null ? -1 : food.cardIndex;
	}

	/// <summary>
	/// Every pool entry is checked, so the last entry with a matching typeId wins.
	/// </summary>
	public void goToCard(HeroCard card) {
		int found = 0;
		PackageScroll.pool.ForEach(delegate(HeroCard c) {
			if(c.typeId == card.typeId) {
				selectIndex = found;
			}
			found++;
		});
		goNextCard(true);
	}

	/// <summary>
	/// index is used both as a list position and as a baseIndex; the two agree because the Foods
	/// getter gives each entry its list position as baseIndex. A new tick is refused once eight are
	/// ticked.
	/// </summary>
	public void goCardTicked(int index) {
		if(Instance.Foods.Count == 0)
			return;
		if(Instance.Foods[index].ticked == 0 && tickedCount == 8) return;
		FoodOne one = Instance.Foods.Find(o => o.baseIndex == index);
		if(one == null) return;

		SimpleCard card = PlayerData.Instance.GetFoodCard(one.cardKey.ToString());
		HeroCard tc = DataLoader.Instance.getCard(int.Parse(card.card_key));
		// The exp cap blocks a new tick only when canTickedCard is false. So when nothing is
		// ticked and the card is below the player's level, the first food is accepted even if it
		// overshoots the cap.
		if(!canTickedCard() && (getTotalExp() + HeroCardCultivate.expProvide(tc, currentCard)) > HeroCardCultivate.exp2Maxlevel(currentCard) && Instance.Foods[index].ticked != 1) {
			Util.Tip(StrUtil.GetText("str_10021"));
			return;
		}
		// The count is updated before the flag flips because both read the old ticked value.
		Instance.tickedCount = Instance.Foods[index].ticked != 1 ? Instance.tickedCount + 1 : Instance.tickedCount - 1;
		Instance.Foods[index].ticked = Instance.Foods[index].ticked == 1 ? 0 : 1;
		EventMgr.Ins.DoEvent(EvtType.Card_CardChange, Instance.currentCard);
	}

	public bool isCardTicked(int index) {
		return Instance.Foods[index].ticked == 1;
	}

	/// <summary>
	/// Resets all ticks, then picks greedily in list order. Example with a cap of 1000 and foods
	/// giving 400, 400, 400 and 100: it ticks the first two (800), skips the third (1200), ticks
	/// the fourth (900), and stops at eight picks.
	/// </summary>
	public void goSelectPageAll() {
		clearTicked();
		int exp = 0;
		if(Instance.Foods == null) {
			return;
		}
		foreach (FoodOne one in Instance.Foods) {
			SimpleCard card = PlayerData.Instance.usableCards.Find(c => c.card_key == one.cardKey.ToString());
			if (card != null)
			{
				HeroCard tc = DataLoader.Instance.getCard(int.Parse(card.card_key));
				bool tc1 = (exp + HeroCardCultivate.expProvide(tc, currentCard)) <= HeroCardCultivate.exp2Maxlevel(currentCard);
				if (tc1 && tickedCount < 8)
				{
					exp += HeroCardCultivate.expProvide(tc, currentCard);
					one.ticked = 1;
					tickedCount++;
				}
				if (tickedCount == 8) {
					break;
				}
			}
			continue;
		}
		// If nothing fit, it tries the first food through goCardTicked, whose canTickedCard
		// exception can still allow it.
		if (Instance.getTickedCount() == 0)
			Instance.goCardTicked(0);
		EventMgr.Ins.DoEvent(EvtType.Card_MaterialPageChange, PlayerData.Instance.usableCards, pageIndex);
		EventMgr.Ins.DoEvent(EvtType.Card_CardChange, Instance.currentCard);
	}

	private bool canTickedCard() {
		int tc = getTickedCount();
		return tc == 0 && currentCard.level < PlayerData.Instance.level && Instance.Foods.Count > 0;
	}

	/// <summary>
	/// Recomputed from the 0/1 flags, unlike the tickedCount field.
	/// </summary>
	public int getTickedCount() {
		int count = 0;
		Instance.Foods.ForEach(delegate(FoodOne one) {
			count += one.ticked;
		});
		return count;
	}

	public List<FoodOne> getTickedCard() {
		List<FoodOne> list = Instance.Foods.FindAll(one => one.ticked == 1);
		return list;
	}

	/// <summary>
	/// A ticked food whose key is no longer in usableCards adds no exp.
	/// </summary>
	public int getTotalExp() {
		int exp = 0;
		List<FoodOne> list = getTickedCard();
		list.ForEach(delegate(FoodOne one) {
			SimpleCard card = PlayerData.Instance.usableCards.Find(c => c.card_key == one.cardKey.ToString());
			if (card != null)
			{
				HeroCard data = DataLoader.Instance.getCard(int.Parse(card.card_key));
				if (data != null)
					exp += HeroCardCultivate.expProvide(data, currentCard);
			}
		});
		return exp;
	}

	public int getTotalCost() {
		int count = 0;
		List<FoodOne> list = getTickedCard();
		list.ForEach(delegate(FoodOne one) {
			HeroCard data = DataLoader.Instance.getCard(one.cardKey);
			if (data != null)
					count += HeroCardCultivate.getGoldCost(data, currentCard);
			
		});
		return count;
	}

	public void clearTicked() {
		Instance.Foods = null;
		tickedCount = 0;
	}

	/// <summary>
	/// Runs only when confirmAddExp succeeds. It removes one copy per ticked food and clears the
	/// food list before raising Card_CardChange, so listeners see no ticks. It then reselects the
	/// current hero's position in the pool by heroid.
	/// </summary>
	public void confirmLevelup() {
		bool bOK = HeroCardCultivate.confirmAddExp(currentCard);
		if(bOK) {
			List<FoodOne> res = getTickedCard();
			res.ForEach(delegate(FoodOne one) {
				PlayerData.Instance.RemoveFoodCard(one.cardKey.ToString(), 1);
			});
			Instance.Foods = null;
			tickedCount = 0;
			int i = 0;
			PackageScroll.pool.ForEach(delegate(HeroCard one) {
				if(one.hero.heroid == currentCard.hero.heroid) {
					selectIndex = i;
					EventMgr.Ins.DoEvent(EvtType.Card_CardChange, currentCard);
					return;
				}
				i++;
			});
		}
	}

	public bool isHeadCard() {
		return selectIndex == 0;
	}

	public bool isTailCard() {
		return selectIndex == (PackageScroll.pool.Count - 1);
	}
	
	/// <summary>
	/// Kept in step by goCardTicked, goSelectPageAll and the reset paths; getTickedCount recounts
	/// from the flags instead.
	/// </summary>
	public int tickedCount;

	private List<FoodOne> _foods;
	/// <summary>
	/// Builds one FoodOne per copy (Num) of each usable card. Example: A in class 2 with 2 copies,
	/// B in class 5 with 1, C in class 2 with 1 gives baseIndex 0 to 3, nomalIndex 0,1,0,0,
	/// cardIndex 0,0,1,2 and classIndex 0,1,0,2.
	/// </summary>
	public List<FoodOne> Foods {
		get {
			if(_foods == null) {
				_foods = new List<FoodOne>();
				Dictionary<int, int> classdict = new Dictionary<int, int>();
				int count = 0;
				int start = 0;
				PlayerData.Instance.usableCards.ForEach(one => {
					int classindex = 0;
					int class_type = Util.class_type(one);
					if(classdict.ContainsKey(class_type)) {
						classindex = classdict[class_type];
					}
					else {
						classdict.Add(class_type, classindex);
					}
					for(int i = 0; i < one.Num(); ++i) {
						_foods.Add(FoodOne.create(start, i, count, int.Parse(one.card_key), classindex, class_type));
						classindex++;
						start++;
					}
					classdict[class_type] = classindex;
					count ++;
				});
			}
			return _foods;
		}
		set {
			_foods = value;
		}
	}

	/// <summary>
	/// Each Find method jumps to the first pool card that passes its HeroCardCultivate check;
	/// nothing changes when no card passes.
	/// </summary>
	public void FindStarup() {
		HeroCard card = PackageScroll.pool.Find(o => HeroCardCultivate.canStarUp(o));
		if(card != null) {
			Go(card.baseCard.card_id);
		}
	}

	public void FindLevelup() {
		HeroCard card = PackageScroll.pool.Find(o => HeroCardCultivate.canLevelup(o));
		if(card != null) {
			Go(card.baseCard.card_id);
		}
	}

	public void FindSkillup() {
		HeroCard card = PackageScroll.pool.Find(o => HeroCardCultivate.canSkillup(o));
		if(card != null) {
			Go(card.baseCard.card_id);
		}
	}

	public void FindRankeqp() {
		HeroCard card = PackageScroll.pool.Find(o => HeroCardCultivate.canRankeqp(o));
		if(card != null) {
			Go(card.baseCard.card_id);
		}
	}

	public void FindEqp() {
		HeroCard card = PackageScroll.pool.Find(o => HeroCardCultivate.canEqp(o));
		if(card != null) {
			Go(card.baseCard.card_id);
		}
	}
}

/// <summary>
/// One copy of a material card. ticked is 0 or 1 and starts at 0, so getTickedCount can sum it
/// directly.
/// </summary>
public class FoodOne
{
	public int baseIndex;
	public int nomalIndex;
	public int cardIndex;
	public int cardKey;
	public int classIndex;
	public int classType;
	public int ticked;
	public static FoodOne create(int bindex, int nindex, int cindex, int cardKey, int classIndex, int classType) {
		FoodOne one = new FoodOne();
		one.baseIndex = bindex;
		one.nomalIndex = nindex;
		one.cardIndex = cindex;
		one.cardKey = cardKey;
		one.classIndex = classIndex;
		one.classType = classType;
		return one;
	}
}
