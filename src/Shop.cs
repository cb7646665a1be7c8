/*
 * Describes shops for display. ShopBase holds the shared fields and defaults, ShopForCommon fills
 * them from the Data.Shop table for a given id, and ShopForActivity takes its timing and tip from
 * the current Diamond_Shop game activity. Each shop keeps its goods as ShopItemBase entries.
 * nextUpdateTime is the activity shop's next discount boundary, and int.MaxValue otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandDataObjects;

/// <summary>
/// 商店
/// </summary>
public class ShopBase
{
    public enum ShopType
    {
        Common,
        Activity,
    }

    /// <summary>
    /// 商店类型
    /// </summary>
    public ShopType shopType;

    /// <summary>
    /// 商店ID
    /// </summary>
    public int shopId;

    /// <summary>
    /// 商店名
    /// </summary>
    public string name;

    /// <summary>
    /// 商品
    /// </summary>
    public List<ShopItemBase> shopItems = new List<ShopItemBase>();

    /// <summary>
    /// 商店刷新次数
    /// </summary>
    public int refreshCount;

    /// <summary>
    /// int.MaxValue stands for no scheduled change.
    /// </summary>
    public int nextUpdateTime = int.MaxValue;

    public virtual string shopTimeTip
    {
        get
        {
            return string.Empty;
        }
    }

    public virtual ResType costType
    {
        get
        {
            return ResType.Gold;
        }
    }
}

/// <summary>
/// 固定商店
/// </summary>
public class ShopForCommon : ShopBase
{
    private Data.Shop infoFromPlist;

    public ShopForCommon(int id)
    {
        shopType = ShopType.Common;
        infoFromPlist = Data.Shop.create(id);
        shopId = infoFromPlist.id;
        name = infoFromPlist.name;
        // Only the first entry of refresh_count is used.
        refreshCount = infoFromPlist.refresh_count[0];
    }

    public override ResType costType
    {
        get
        {
            // The first value of refresh_cost_type is cast to ResType; an empty table falls back
            // to Gold.
            List<int> types = infoFromPlist.refresh_cost_type.Values.ToList();
            if (types.Count > 0)
            {
                return (ResType)types[0];
            }
            return ResType.Gold;
        }
    }
}

/// <summary>
/// 限时商店
/// </summary>
public class ShopForActivity : ShopBase
{
    DiamondShop diamondShopAvt
    {
        get
        {
            // Fetched anew from GameActivityFactory on every access, and null when no such
            // activity is returned.
            GameActivity avt = GameActivityFactory.Instance.GetGameActivity(ACTIVITY_TYPE.Diamond_Shop);
            if (avt != null)
            {
                return (DiamondShop) avt;
            }
            return null;
        }
    }

    public ShopForActivity()
    {
        shopType = ShopType.Activity;
        // Picks the next discount boundary. With start 200 and end 300, now 100 gives 200, now 250
        // gives 300, and anything after 300 gives MaxValue.
        if (TimeManager.Instance.NowIntServer <= diamondShopAvt.discountStartTm)
        {
            nextUpdateTime = diamondShopAvt.discountStartTm;
        }
        else if (TimeManager.Instance.NowIntServer <= diamondShopAvt.discountEndTm)
        {
            nextUpdateTime = diamondShopAvt.discountEndTm;
        }
        else
        {
            nextUpdateTime = Int32.MaxValue;
        }
    }

    public override ResType costType
    {
        get
        {
            return ResType.Diamond;
        }
    }

    public override string shopTimeTip
    {
        get
        {
			if (diamondShopAvt != null)
			{
				string startTime;
				string endTime;
				DateTime start_dt = TimeManager.Timestamp2DateTime(diamondShopAvt.discountStartTm.ToString());
				startTime = start_dt.ToString("yyyy/MM/dd H:mm");
				// One is subtracted from discountEndTm before formatting, so the shown end is the
				// last moment before discountEndTm.
				endTime = TimeManager.Timestamp2DateTime((diamondShopAvt.discountEndTm - 1).ToString()).ToString("yyyy/MM/dd H:mm");
				string shopTimeTipStr = startTime + "~" + endTime;
				// The range is shown only when the activity sets showDiscountTm and the discount
				// has not ended; otherwise the tip is empty.
				return diamondShopAvt.showDiscountTm && TimeManager.Instance.NowIntServer <= diamondShopAvt.discountEndTm ? StrUtil.GetText("折扣时间") + ": " + shopTimeTipStr : string.Empty;
			}
			else
			{
				return string.Empty;
			}
        }
    }
}
