/*
 * Holds the server's card-exchange state and builds one CardExchangeInfo for each comma-separated
 * id in exchange_list. It also tracks the VIP level so callers can tell when to reload, and it
 * derives the refresh countdown text and the refresh cost from the response fields.
 */
using CommandDataObjects;
using Data;
using System;
using System.Collections.Generic;
using System.Linq;
public class CardExchangeManager
{
    public ExchangeOpenResponce info;
    public List<CardExchangeInfo> cardExchangeInfs = new List<CardExchangeInfo>();

    /// <summary>
    /// Takes the VIP level when the object is constructed, as the baseline for shouldReload.
    /// </summary>
    private int preVipLv = PlayerData.Instance.vip;

    public CardExchangeManager(ExchangeOpenResponce data)
    {
        this.info = data;
        this.cardExchangeInfs = new List<CardExchangeInfo>();
        var idStrArr = data.exchange_list.Split(',');
        foreach (var idStr in idStrArr)
        {
            cardExchangeInfs.Add(new CardExchangeInfo(idStr));
        }
    }

    public bool shouldReload
    {
        // Reading this property has a side effect: it returns true only once after each VIP
        // change, because it stores the new level before returning.
        get { if (PlayerData.Instance.vip != preVipLv) { preVipLv = PlayerData.Instance.vip; return true; } else return false; }
    }

    public int refreshCD
    {
        get { return info.sys_refresh_cd; }
        set { info.sys_refresh_cd = value >= 0 ? value : 0; }
    }

    public string refreshCDLabel
    {
        get
        {
            // Uses the hour part within one day, so 3725 seconds shows as 01:02:05.
            var t = new TimeSpan(0, 0, 0, refreshCD);
            var dateString = String.Format("{0:D2}:{1:D2}:{2:D2}",t.Hours, t.Minutes, t.Seconds);
            return dateString;
        }
    }

    public bool IsExchanged(int exchangeID)
    {
        var haveIdStrArr = info.have_list.Split(',');
        // Compares ids as strings against the comma-separated have_list.
        return haveIdStrArr.Contains(exchangeID + string.Empty);
    }

    public int GetRefreshCost()
    {
        // A refresh costs nothing while refresh_tms is above zero; otherwise the price comes from
        // the pay_card_ex VIP cost list, looked up by buy_tms.
        if (info.refresh_tms > 0)
        {
            return 0;
        }
        var vipInfo = VipCostInfo.create("pay_card_ex");
        return Util.IndexOrLast(vipInfo.cost, info.buy_tms);
    }
}
