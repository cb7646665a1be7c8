/*
 * Wraps one card-exchange entry and collects the cards the player offers for it. CardExchangeItem
 * supplies the target card, the required color and the required count. usedCards holds the offered
 * copies, canExchange compares their number with the requirement, and GetExchagneConfirmLabel
 * groups them by card type to build the confirmation text.
 */
using CommandDataObjects;
using Data;
using System.Collections.Generic;
public class CardExchangeInfo
{
    private CardExchangeItem exchangeDetail;
    public List<HeroCard> usedCards = new List<HeroCard>();

    public CardExchangeInfo(string idStr)
    {
        var id = 1001;
        int.TryParse(idStr, out id);
        exchangeDetail = CardExchangeItem.create(id);
    }

    /// <summary>
    /// Builds a new HeroCard on every access, so read typeId or cardName from it rather than
    /// keeping it as shared state.
    /// </summary>
    public HeroCard heroCard { get { return new HeroCard(cardID); } }
    public int exchangeID { get { return exchangeDetail != null ? exchangeDetail.id : 0; } }
    public int cardID { get { return exchangeDetail.exchange_card_id; } }
    public int requireColor { get { return exchangeDetail.required_color; } }
    public int requireCount { get { return exchangeDetail.required_count; } }
    public string description { get { return exchangeDetail.description; } }
    public string name { get { return exchangeDetail.name; } }
    public bool canExchange { get { return (usedCards.Count >= requireCount); } }

    public void ClearUsedCards()
    {
        usedCards = new List<HeroCard>();
    }

    /// <summary>
    /// Lists one entry per spendable copy: every owned card of the required color except the target
    /// card's own type adds FoodNum() new HeroCard instances of its type.
    /// </summary>
    public List<HeroCard> GetUsableCards()
    {
        var needColorCards = PlayerData.Instance.cards.FindAll(c => c.color == requireColor);
        List<HeroCard> retList = new List<HeroCard>();
        foreach (var needColorCard in needColorCards)
        {
            if (needColorCard.typeId == this.heroCard.typeId) continue;
            var needCount = needColorCard.FoodNum();
            for (int i = 0; i < needCount; i++)
            {
                retList.Add(new HeroCard(needColorCard.typeId));
            }
        }
        return retList;
    }

    /// <summary>
    /// Groups the offered cards by type, adds one line per type with its count and passes the
    /// lines, the total, the color name and the target name to text str_10537; offering types 5, 5
    /// and 7 gives two lines and a total of 3.
    /// </summary>
    public string GetExchagneConfirmLabel()
    {
        var usedCardsIdNumCollection = getUsedCardsIdNumCollection();
        string exchangedCardsStr = string.Empty;
        int totalNum = 0;
        var colorStr = Util.Color2En(requireColor);
        foreach (var pair in usedCardsIdNumCollection)
        {
            var card = Card.create(pair.Key);
            exchangedCardsStr += "\n" + StrUtil.GetText(card.card_name) + "(×" + pair.Value + ")";
            totalNum += pair.Value;
        }
        var s = StrUtil.GetText("str_10537", new object[] { exchangedCardsStr, totalNum, colorStr, StrUtil.GetText(this.heroCard.cardName) + "(" + colorStr + ")" });
        return s;
    }

    private Dictionary<int, int> getUsedCardsIdNumCollection()
    {
        Dictionary<int, int> retDic = new Dictionary<int, int>();
        foreach (var c in usedCards)
        {
            var id = c.typeId;
            if (retDic.ContainsKey(id))
            {
                retDic[id]++;
            }
            else
            {
                retDic.Add(id, 1);
            }
        }
        return retDic;
    }
}
