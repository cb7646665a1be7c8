/*
 * Builds a regular shop entry by joining the server's per-player state (key, purchases, unlock,
 * stock) with the static shop table row found by the same key. The constructor must call
 * initItemDetail before anything else, because cost, price, discount and lock text all read that
 * table row. Discounts apply per purchase. Lock text reports the player's unmet requirements.
 */
using Data;
using CommandDataObjects;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemForCommon : ShopItemBase
{
	private Data.ShopItem infoFromPlist;
	private CommandDataObjects.ShopItem infoFromServer;


	public ShopItemForCommon (CommandDataObjects.ShopItem _infoFromServer)
	{
		infoFromServer = _infoFromServer;
		initItemDetail (infoFromServer.item_key);
		itemId = infoFromServer.item_key;
		boughtTms = infoFromServer.buytms;
		unlock = infoFromServer.unlock;
		// A sellout flag of 1 forces the remaining count to 0, whatever leftcount says.
		buyTmsLeft = infoFromServer.sellout != 1 ? infoFromServer.leftcount: 0;
	}


	#region implemented abstract members of ShopItemBase
	public override ResType costType{
		// The cost list's first entry is the resource type; its second entry is the base price.
		get{ return (ResType)Util.ShopItemCostList (infoFromPlist) [0]; }
	}

	public override int price {
		// Uses the multiplier for the current purchase count, or the last one once past the list.
		// E.g. originPrice 100, pay_off_list [0.5, 0.8], boughtTms 1 gives 80.
		get{ return discount ? Mathf.FloorToInt (originPrice * Util.IndexOrLast (infoFromPlist.pay_off_list, boughtTms)) : originPrice;}
	}

	public override bool discount {
		// Discounted only for the first pay_off purchases.
		get{ return boughtTms < infoFromPlist.pay_off; }
	}

	public override string discountTip {
		get{
			var text = string.Empty;
			// Shows the multiplier times ten: the first entry before any purchase, otherwise the
			// entry for the current count.
			text = boughtTms <= 0 ? StrUtil.GetText ("str_10393", 10 * infoFromPlist.pay_off_list [0]) : StrUtil.GetText ("str_10394", Util.IndexOrLast (infoFromPlist.pay_off_list, boughtTms) * 10);
			return text;
		}
	}

	public override string lockTip {
		get {
			var text = string.Empty;
			// Checks run in the order level, VIP, guild, PVP. Each failure overwrites the text, so
			// the last unmet one is shown.
			if (infoFromPlist.require_lv > PlayerData.Instance.level) {
				text = StrUtil.GetText ("str_10001", infoFromPlist.require_lv + "");
			}
			if (infoFromPlist.require_vip > PlayerData.Instance.vip) {
				text = StrUtil.GetText ("str_10269", StrUtil.GetText (Vip.create (infoFromPlist.require_vip).name));
			}
			if (infoFromPlist.require_guild > PlayerData.Instance.guildLv) {
				text = StrUtil.GetText ("str_10268", infoFromPlist.require_guild + "");
			}

			// Flattens the two values (tier, step) into one rank, three per tier, e.g. [2, 1]
			// gives 4.
			var pvpLv = (infoFromPlist.require_pvp [0] - 1) * 3 + infoFromPlist.require_pvp [1];
			if (pvpLv > PVPManager.Instance.level) {
				text = StrUtil.GetText ("str_10269", StrUtil.GetText (Data.PVP.create (pvpLv).name));
			}

			return text;
		}
	}
	#endregion

	#region 界面显示详情
	void initItemDetail (string itemId)
	{
		this.infoFromPlist = Data.ShopItem.create (int.Parse (itemId));
		detail = new ShopItemDetail ();
		// With no table row, the detail keeps its defaults and name and desc stay unset.
		if (infoFromPlist == null) {
			return;
		}
		name = infoFromPlist.name;
		desc = infoFromPlist.detail;

		originPrice = Util.ShopItemCostList (infoFromPlist) [1];


		var gains = infoFromPlist.gain;

		// Only the first key found, in the order item, other_item, material, card_list, equipment,
		// is used. Each list holds the id and then the quantity.
		if (gains.Count > 0) {
			if (gains.ContainsKey ("item")) {
				var giftList = gains ["item"];

				detail.id = giftList [0];
				detail.num = giftList [1];
				detail.type = ItemType.Item;

			} else if (gains.ContainsKey ("other_item")) {
				var giftList = gains ["other_item"];
				detail.id = giftList [0];
				detail.num = giftList [1];
				detail.type = ItemType.Other;

			} else if (gains.ContainsKey ("material")) {
				var giftList = gains ["material"];
				detail.id = giftList [0];
				detail.num = giftList [1];
				detail.type = ItemType.Material;

			} else if (gains.ContainsKey ("card_list")) {
				var giftList = gains ["card_list"];
				detail.id = giftList [0];
				detail.num = giftList [1];
				detail.type = ItemType.Card;

			} else if (gains.ContainsKey ("equipment")) {
				var giftList = gains ["equipment"];
				detail.id = giftList [0];
				detail.num = giftList [1];
				detail.type = ItemType.Equip;
			}
		}

	}
	#endregion
}
