/*
 * Builds a diamond-priced shop entry from one server product record. The constructor fills the
 * item detail, name and description first, then copies id, purchase count and order from the
 * record. Price, discount text and remaining count are computed on each read. The discount depends
 * on the current Diamond_Shop activity's discount window.
 */
using System;
using CommandDataObjects;
using Data;
using UnityEngine;

/// <summary>
/// 表示需要通过活动拉取的数据生成的商城对象，目前只有元宝商店 ，数据主要来源于Product server
/// </summary>
public class ShopItemForActivity:ShopItemBase
{
	/// <summary>
	/// Server record every property reads; set once in the constructor.
	/// </summary>
	private ProductItem infoFromServer;
	public ShopItemForActivity(ProductItem _infoFromServer)
	{
		this.infoFromServer = _infoFromServer;
		initItemDetail ();
		itemId = infoFromServer.id.ToString();
		boughtTms = infoFromServer.buy;
		unlock = 1;
		order = infoFromServer.item_order;

	}

	#region implemented abstract members of ShopItemBase

	/// <summary>
	/// Always priced in diamonds, whatever the product.
	/// </summary>
	public override ResType costType {
		get { return ResType.Diamond; }
	}

	public override int price {
		get {
			// Discounted price rounds up, e.g. item_price 99 with item_discount 80 gives 79.2,
			// shown as 80.
			return discount ? Mathf.CeilToInt (infoFromServer.item_price * infoFromServer.item_discount / 100f) : infoFromServer.item_price;
		}
	}

	public override string discountTip {
		// The tip shows the amount taken off, e.g. item_discount 80 gives 20.
		get { return discount? StrUtil.GetText ("{0}%off",100-infoFromServer.item_discount): string.Empty; }
	}

	public override string lockTip {
		get { return string.Empty; }
	}

	public override string leftCountTip {
		get {
			return StrUtil.GetText ("str_10763", buyTmsLeft);
		}
	}

	public override bool discount {
		get {
			
			var isInTime = false;
			// With no Diamond_Shop activity, isInTime stays false and no discount applies.
			GameActivity gameActivity = GameActivityFactory.Instance.GetGameActivity (ACTIVITY_TYPE.Diamond_Shop, -1);
			if (gameActivity != null) {
				DiamondShop diamondShop = (DiamondShop) gameActivity;
				isInTime = TimeManager.IsInTime (diamondShop.discountStartTm.ToDateTime (), diamondShop.discountEndTm.ToDateTime ());
			}
			// An item_discount of 100 or more means full price, so no discount is shown.
			return isInTime && infoFromServer.item_discount<100;

		}
	}

	public override int buyTmsLeft {
		get {
			// Returns 0 whenever the player may not buy this detail id and type. Otherwise returns
			// the server count minus purchases.
			return PlayerData.Instance.CanBuy (detail.id.ToString (), (int)detail.type) ? infoFromServer.item_count - boughtTms : 0;
		}
	}

	#endregion



	void initItemDetail ()
	{
		originPrice = infoFromServer.item_price;
		detail = new ShopItemDetail ();
		// item_id is colon-separated; the first part is the content id for every item_type.
		detail.id = int.Parse (infoFromServer.item_id.Split (':') [0]);
		detail.num = 1;


		// Any unlisted item_type leaves name, desc and detail.type unchanged.
		switch (infoFromServer.item_type) {
		case "eqplist":
			var eqp = Data.Equipment.create (detail.id);
			if (eqp != null) {
				name = eqp.eqp_name;
				desc = eqp.eqp_desc;
			}
			detail.type = ItemType.Equip;
			break;
		case "herolist":
			var card = Data.Card.create (detail.id);
			if (card != null) {
				name = card.card_name;
				desc = card.card_desc;
			}
			detail.type = ItemType.Card;
			break;

	
		case "itemlist":
			// For itemlist, the second colon-separated part holds the numeric ItemType.
			detail.type = (ItemType)int.Parse (infoFromServer.item_id.Split (':') [1]);
			switch (detail.type) {
			

			case ItemType.Item:
				var item = Data.Item.create (detail.id);
				if (item != null) {
					name = item.name;
					desc = item.desc;
				}			
				break;
			case ItemType.Other:
				var other = Data.OtherItem.create (detail.id);
				if (other != null) {
					name = other.name;
					desc = other.desc;
				}
				break;
			case ItemType.Skin:
				var skin = Data.Skin.create (detail.id);
				if (skin != null) {
					name = skin.skin_name;
					desc = skin.skin_desc;
				}
				// Returns from the method rather than breaking, which skips the outer break.
				return;
			case ItemType.Gem:
				var gem = Data.Gem.create (detail.id);
				if (gem != null) {
					name = gem.gem_name;
					desc = gem.gem_desc;
				}
				break;

			default:
				name = string.Empty;
				desc = string.Empty;
				break;
			}
			break;

		}
	
	}

}
