/*
 * Wraps one server pub record together with its static Data.Draw config, and answers the draw UI's
 * questions about it: cost, free status, active window, banners and countdown text. The
 * constructor loads the config by drawid, falling back to 1001. It links the active pool info
 * whose id matches in DrawShopManager.activePubPools. Count writes the chosen draw size onto the
 * shared DrawShopManager singleton, which cost and free then read, so Count should run before
 * those are used. EnoughToDraw builds on GetCost with ticket and balance checks.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class DrawPub
{
	/// <summary>
	/// Static draw config; after construction it is never null, since both constructors fall back
	/// to config 1001.
	/// </summary>
	public Data.Draw detail;
	public CommandDataObjects.Pubinfo pubInfo;
	/// <summary>
	/// Null when no active pool matches, which makes the time properties return 0.
	/// </summary>
	public CommandDataObjects.Pubpoolinfo activePubInfo;
	/// <summary>
	/// Filled only when the draw is paid with FriendshipValue.
	/// </summary>
	public List<AvtCondition> awardsListForFriendDraw = new List<AvtCondition>();

	public DrawPub (CommandDataObjects.Pubinfo info)
	{
		pubInfo = info;
		detail = Data.Draw.create (info.drawid);
		this.activePubInfo = DrawShopManager.Instance.activePubPools.Find (p => p.id == pubInfo.id);
		// This must run before costType is read below, because costType indexes detail.singleCost.
		if (detail == null) {
			detail = Data.Draw.create (1001);
		}
		if (costType == ResType.FriendshipValue) {
			awardsListForFriendDraw = getAwardsListForFriendDraw ();
		}
	}

	public DrawPub ()
	{
		pubInfo = new CommandDataObjects.Pubinfo ();
		// detail is always null at this point, so this constructor always uses config 1001 and
		// leaves activePubInfo null.
		if (detail == null) {
			detail = Data.Draw.create (1001);
		}

		if (costType == ResType.FriendshipValue) {
			awardsListForFriendDraw = getAwardsListForFriendDraw ();
		}
	}

	public int startTime {
		get {
			if (activePubInfo != null) {
				return activePubInfo.starttm;
			}
			return 0;
		}
	}

	public int endTime {
		get {
			if (activePubInfo != null) {
				return activePubInfo.endtm;
			}
			return 0;
		}
	}

	public int cost {
		get{
           
			return GetCost (DrawShopManager.Instance.currentDrawCount);
		}
	}

	public int oneCost {
		// singleCost holds the resource type at index 0 and the amount at index 1.
		get { return detail.singleCost [1]; }
	}

	public int tenCost {
		get {
			
			// This looks up tenCost with ten_count + 1, while tenOffTag uses ten_count itself.
			return Util.IndexOrLast (detail.tenCost, pubInfo.ten_count + 1);
		}
	}

	public int drawID {
		get { return pubInfo.drawid; }
	}

	public bool isActiveShop {
		get { return detail.shop_id > 0; }
	}

	public bool enableFree1 {
		get { return pubInfo.enable_free == 1; }
	}

	public bool free1 {
		// A single draw is free only when the server enables it and no cooldown remains.
		get { return enableFree1 && !(pubInfo.freecd > 0); }
	}

	public bool free10 {
		get{ return pubInfo.pick10_free == 1; }
	}

	public bool free {
		get{ return IsFree (DrawShopManager.Instance.currentDrawCount); }
	}

	public bool canUseTicket {
		get{ return detail.ticket_usage == 1; }
	}

	public bool showEndTm {
		get {
			return activePubInfo != null ? activePubInfo.is_show_end_time == 1 : false;
		}
	}

	public string tenOffTag {
		get { return Util.IndexOrLast (detail.tenTag, pubInfo.ten_count); }
	}

	public string pubUIName {
		get { return "pub" + pubInfo.pubid + "_" + detail.type; }
	}

	public ResType costType {
		get { return (ResType)detail.singleCost [0]; }
	}

	public List<ImageLoaderInfo> banners {
		get { 
			var res = new List<ImageLoaderInfo> ();
			if (activePubInfo != null) {
				var banner = activePubInfo.banner;
				if (!string.IsNullOrEmpty (banner)) {
					// banner is a JSON array of strings; an empty array falls through to the local
					// textures listed in detail.pic.
					var lst = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>> (banner);
					if (lst.Count > 0) {
						foreach (var item in lst) {
							var imageInfo = new ImageLoaderInfo (item, string.Empty);
							res.Add (imageInfo);
						}
						return res;
					}
				}
			}
			foreach (var item in detail.pic) {
				var imageInfo = new ImageLoaderInfo (string.Empty, "banner/texture/" + item);
				res.Add (imageInfo);
			}
			return res;
		} 
	}

	public int activeLeftTime {
		get {
			var leftTime = 0;
			if (isInActiveTime) {
				// For example, endTime 1000 and a server time of 400 give 600 seconds left;
				// outside the window the result stays 0.
				leftTime = endTime - TimeManager.Instance.NowIntServer;
			}

			return leftTime;
		}
	}

	public bool isInActiveTime {
		get {
			// Both times at 0, including when there is no active pool, count as always active.
			if (this.startTime == 0 && this.endTime == 0) {
				return true;
			}
			return TimeManager.IsInTime (TimeManager.Timestamp2DateTime (this.startTime), TimeManager.Timestamp2DateTime (this.endTime));
		}
	}

	public int freeCD {
		get{
			
			return this.pubInfo.freecd;
		}
		set{
			
			// Negative values are clamped to 0.
			this.pubInfo.freecd = (value >= 0 ? value : 0);
		}
	}

	public string freeCDLabel {
		get {
			// TimeSpan.Hours drops whole days, so 3725 seconds shows 01:02:05 and 90000 seconds
			// shows 01:00:00.
			var timespan = new TimeSpan (0, 0, 0, this.freeCD);
			var time = string.Format ("{0:D2}" + ":" + "{1:D2}" + ":" + "{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds);
			var text = this.freeCD > 0 ? StrUtil.GetText ("str_10010", time) : StrUtil.GetText ("str_10009");
			return text;
		}
			
	}

	public string activeCDLabel {
		get {
			var timespan = new TimeSpan (0, 0, 0, this.activeLeftTime);
			var text = string.Empty;
			// Over 24 hours shows days and hours, under 1 hour shows minutes and seconds, and
			// otherwise hours and minutes; 7200 seconds gives 02 and 00.
			if (timespan.TotalHours > 24) {
				text = StrUtil.GetText ("str_10541", string.Format ("{0:D2}", timespan.Days), (string.Format ("{0:D2}", timespan.Hours)));
			} else if (timespan.TotalHours < 1) {
				text = StrUtil.GetText ("str_10542", string.Format ("{0:D2}", timespan.Minutes), (string.Format ("{0:D2}", timespan.Seconds)));
			} else {
				text = StrUtil.GetText ("str_10543", string.Format ("{0:D2}", timespan.Hours), (string.Format ("{0:D2}", timespan.Minutes)));
			}
			// When no time remains, the formatted text is replaced by str_10494.
			text = this.activeLeftTime > 0 ? text : StrUtil.GetText ("str_10494");
			return text;
		}
	}

	public void Count (int count = 1)
	{
		DrawShopManager.Instance.currentDrawCount = count;
	}

	public int GetCost (int count)
	{
		
		// Only counts 1 and 10 are priced, so any other count costs 0 and EnoughToDraw treats it
		// as affordable.
		if (count == 1) {
			if (free1) {
				return 0;
			}

			return oneCost;
		} else if (count == 10) {
			if (free10) {
				return 0;
			}

			return tenCost;
		}

		return 0;
	}

	public bool IsFree (int count)
	{

		if (count == 1) {

			return free1;
		} else if (count == 10) {
			return free10;
		}

		return false;
	}

	public bool EnoughToDraw (int count, out ResType resType, out int cost, bool btnShow = false)
	{
		// Any count other than 1 maps to the ten-draw ticket.
		var targetResType = count != 1 ? ResType.DiamondDrawTenItem : ResType.DiamondDrawOneItem;
		bool enough = false;
		cost = GetCost (count);
		resType = costType;
		if (cost == 0) {
			enough = true;
		} else if (this.canUseTicket && resType == ResType.Diamond && Util.ResCount (targetResType) > 0) {
			resType = targetResType;
			cost = btnShow ? Util.ResCount (targetResType) : 1;
			enough = true;
		} else if (Util.ResCount (costType) >= cost) {
			enough = true;
		} else {
			enough = false;
		}

		return enough;
	}

	private List<AvtCondition> getAwardsListForFriendDraw ()
	{
		List<AvtCondition> res = new List<AvtCondition> ();

		List<int> drawFp_list = detail.item_list;

		foreach (var drawFPid in drawFp_list) {
			var drawFp = Data.DrawFp.create (drawFPid);
			// Ids with no DrawFp config are skipped.
			if (drawFp == null) {
				continue;
			}

			AvtCondition temp = new AvtCondition ();

			temp.mainKey = drawFp.id;
			temp.paramKey = drawFp.type_id;
			temp.award = new AvtAward ();

			// Amounts are placed by each currency's position in GameActivityFactory's resType
			// list.
			int[] money = new int[GameActivityFactory.Instance.resType.Count];
			if (drawFp.gold > 0) {
				money [GameActivityFactory.Instance.resType.FindIndex (i => i == ResType.Gold)] = drawFp.gold;
			}
			if (drawFp.jewel > 0) {
				money [GameActivityFactory.Instance.resType.FindIndex (i => i == ResType.Diamond)] = drawFp.jewel;
			}
			if (drawFp.sula_coin > 0) {
				money [GameActivityFactory.Instance.resType.FindIndex (i => i == ResType.SuLaPoint)] = drawFp.sula_coin;
			}
			if (drawFp.pvp_coin > 0) {
				money [GameActivityFactory.Instance.resType.FindIndex (i => i == ResType.PvpPoint)] = drawFp.pvp_coin;
			}
				
			// These are joined with commas, so gold 100 at index 0 and diamond 5 at index 1 of a
			// three-entry list give "100,5,0".
			temp.award.money = money [0] + string.Empty;
			for (int n = 1; n < money.Length; n++) {
				temp.award.money += "," + money [n];
			}

			// Item rewards are parsed into the same award object by ref.
			GameActivityFactory.Instance.parseToAvtAward (drawFp.item, ref temp.award);
			res.Add (temp);
		}

		return res;
	}
}
