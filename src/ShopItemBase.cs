/*
 * Describes one shop good for display and purchase. Subclasses fill the fields, and the virtual
 * members default here to a gold cost, zero price, no discount and empty tips. The two
 * ParseItemList overloads keep list order while converting: server ShopItem entries become
 * ShopItemForCommon objects and ProductItem entries become ShopItemForActivity objects.
 */
using System.Collections.Generic;
using CommandDataObjects;

/// <summary>
/// 商店商品
/// </summary>
public class ShopItemBase
{
    public class ShopItemDetail
    {
        public int id;
        public int num;
        public ItemType type;
    }

    public ShopItemDetail detail;

    /// <summary>
    /// 商品ID
    /// </summary>
    public string itemId;

    /// <summary>
    /// Backing value for buyTmsLeft, which subclasses may override.
    /// </summary>
    protected int _buyTmsLeft;
    /// <summary>
    /// 剩余可购买数量
    /// </summary>
    public virtual int buyTmsLeft
    {
        get
        {
            return _buyTmsLeft;
        }
        set
        {
            _buyTmsLeft = value;
        }
    }

    public int soldOut
    {
        get
        {
            // Derived as 1 when no purchases remain, meaning buyTmsLeft is 0 or below, and 0
            // otherwise; the private setter ignores its value.
            return buyTmsLeft > 0 ? 0 : 1;
        }

        private set
        {
        }
    }

    public string name;

    public string desc;

    /// <summary>
    /// 是否解锁
    /// </summary>
    public int unlock;

    /// <summary>
    /// 原价
    /// </summary>
    public int originPrice;

    /// <summary>
    /// 购买消耗货币类型
    /// </summary>
    public virtual ResType costType
    {
        get
        {
            return ResType.Gold;
        }
    }
    public int boughtTms;

    /// <summary>
    /// 购买消耗
    /// </summary>
    public virtual int price
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// 优先级
    /// </summary>
    public int order;

    /// <summary>
    /// 是否打折
    /// </summary>
    public virtual bool discount
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 折扣信息
    /// </summary>
    public virtual string discountTip
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 解锁信息
    /// </summary>
    public virtual string lockTip
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 剩余X件
    /// </summary>
    public virtual string leftCountTip
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 商品解析
    /// </summary>
    /// <param name="shopItems"></param>
    /// <returns></returns>
    public static List<ShopItemBase> ParseItemList(List<ShopItem> shopItems)
    {
        List<ShopItemBase> itemList = new List<ShopItemBase>();
        for (int i = 0; i < shopItems.Count; i++)
        {
            itemList.Add(new ShopItemForCommon(shopItems[i]));
        }
        return itemList;
    }

    public static List<ShopItemBase> ParseItemList(List<ProductItem> shopItems)
    {
        List<ShopItemBase> itemList = new List<ShopItemBase>();
        for (int i = 0; i < shopItems.Count; i++)
        {
            itemList.Add(new ShopItemForActivity(shopItems[i]));
        }
        return itemList;
    }
}
