/*
 * Combines a gift's server definition, the player's purchase record, the matching PurchaseGift row
 * and limits parsed from the gift's JSON into one view for display. The constructor gathers them,
 * then calls CheckPlayerGiftInfo. That method zeroes the bought count once its reset time passes
 * and re-evaluates active once the start or end time passes. Times are server seconds, and
 * int.MaxValue means no upcoming change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandDataObjects;
using Data;
using Newtonsoft.Json;
using UnityEngine;

public class ExtendGiftInfo
{
	public string name
	{
		get
		{
			return this.giftBase.gift_name;
		}
	}

	public string iconPath
	{
		get
		{
			return Application.persistentDataPath + "/Image/" + this.giftBase.icon.GetHashCode();
		}
	}

	public string displayPrice
	{
		get
		{
			// Prefers a price string held in GiftPanel.realPrice under the product's ios_id;
			// without one it formats the table cost through the str_10191 text.
			return (!GiftPanel.realPrice.ContainsKey(this.giftData.ios_id)) ? StrUtil.GetText("str_10191", new object[]
			{
				this.giftData.cost
			}) : GiftPanel.realPrice[this.giftData.ios_id];
		}
	}

	public int buyCount
	{
		get
		{
			return this.playerGiftInfo.count;
		}
	}

	public int activeChangeTm
	{
		get
		{
			// Gives the next time active may flip: end_time while active, start_time while
			// waiting, and int.MaxValue once end_time has passed.
			int result = int.MaxValue;
			int nowIntServer = TimeManager.Instance.NowIntServer;
			if (!this.active)
			{
				if (nowIntServer <= this.giftBase.end_time)
				{
					result = this.giftBase.start_time;
				}
				else
				{
					result = int.MaxValue;
				}
			}
			else
			{
				result = this.giftBase.end_time;
			}
			return result;
		}
	}

	public int refreshTm
	{
		get
		{
			if (this.giftDetail == null || this.playerGiftInfo.count == 0)
			{
				return int.MaxValue;
			}
			// A count of zero or less, including the -1 default, means no limit, so nothing
			// resets.
			if (this.giftDetail.count <= 0)
			{
				return int.MaxValue;
			}
			// Counts from the last purchase time: type 1 uses NextHour, 2 uses
			// NextAssignedHour(5), and 3 uses NextMonth plus five hours. Type 0 and unknown types
			// never reset.
			DateTime time = this.playerGiftInfo.time.ToDateTime();
			switch (this.giftDetail.reset_count_type)
			{
			case 0:
				return int.MaxValue;
			case 1:
				return time.NextHour().ToInt();
			case 2:
				return time.NextAssignedHour(5).ToInt();
			case 3:
				return time.NextMonth().AddHours(5.0).ToInt();
			default:
				return int.MaxValue;
			}
		}
	}

	public string refreshTmText
	{
		get
		{
			if (this.giftDetail == null)
			{
				return string.Empty;
			}
			if (this.giftDetail.count <= 0)
			{
				return string.Empty;
			}
			// Remaining purchases: for example, count 5 with 3 bought gives 2, shown against the
			// limit of 5 in the wording for the reset type.
			int num = this.giftDetail.count - this.playerGiftInfo.count;
			if (num > 0)
			{
				switch (this.giftDetail.reset_count_type)
				{
				case 0:
					return StrUtil.GetText("可购买{0}/{1}次", new object[]
					{
						num,
						this.giftDetail.count
					});
				case 1:
					return StrUtil.GetText("每小时限购{0}/{1}次", new object[]
					{
						num,
						this.giftDetail.count
					});
				case 2:
					return StrUtil.GetText("每天限购{0}/{1}次", new object[]
					{
						num,
						this.giftDetail.count
					});
				case 3:
					return StrUtil.GetText("每月限购{0}/{1}次", new object[]
					{
						num,
						this.giftDetail.count
					});
				default:
					return string.Empty;
				}
			}
			else
			{
				if (this.giftDetail.reset_count_type == 0)
				{
					return StrUtil.GetText("购买次数达到上限");
				}
				// Shows the seconds until reset in the largest non-zero unit: 90000 s is 1 day 1
				// hour and shows 1 day. A gap of 30 s, or a negative one, reaches the final
				// one-minute text.
				int num2 = this.refreshTm - TimeManager.Instance.NowIntServer;
				TimeSpan timeSpan = new TimeSpan(0, 0, 0, num2);
				if (timeSpan.Days > 0)
				{
					return StrUtil.GetText("{0}天后重置", new object[]
					{
						timeSpan.Days
					});
				}
				if (timeSpan.Hours > 0)
				{
					return StrUtil.GetText("{0}小时后重置", new object[]
					{
						timeSpan.Hours
					});
				}
				if (timeSpan.Minutes > 0)
				{
					return StrUtil.GetText("{0}分钟后重置", new object[]
					{
						timeSpan.Minutes
					});
				}
				return StrUtil.GetText("1分钟后重置");
			}
		}
	}

	public bool soldout
	{
		get
		{
			// The -1 default count makes this false, so gifts without a limit never sell out.
			return this.giftDetail != null && this.giftDetail.count > 0 && this.playerGiftInfo.count >= this.giftDetail.count;
		}
	}

	public int leftDays
	{
		get
		{
			return this.giftDetail.exist_day - TimeManager.DeltDate(this.giftBase.start_time.ToString(), -18000).Days;
		}
	}

	public ExtendGiftInfo(GiftInfo giftInfo, PlayerGiftInfo playerGiftInfo)
	{
		this.giftBase = giftInfo;
		this.playerGiftInfo = playerGiftInfo;
		// Searches every loaded PurchaseGift row for an ios_id equal to the gift's gift_id; Find
		// leaves giftData null when none match.
		List<PurchaseGift> source = Data.PurchaseGift.items.Values.ToList<PurchaseGift>();
		this.giftData = source.Find((PurchaseGift d) => d.ios_id == giftInfo.gift_id);
		try
		{
			// A parse failure is only logged, leaving giftDetail null, which refreshTm,
			// refreshTmText and soldout treat as no limit.
			this.giftDetail = JsonConvert.DeserializeObject<ExtendGiftInfo.GiftDetail>(giftInfo.json_info);
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
		// A player with no record gets a zero-count one, so later members can read count directly.
		if (this.playerGiftInfo == null)
		{
			this.playerGiftInfo = new PlayerGiftInfo();
			this.playerGiftInfo.id = giftInfo.id;
			this.playerGiftInfo.gift_id = giftInfo.gift_id;
			this.playerGiftInfo.count = 0;
			this.playerGiftInfo.time = 0;
		}
		// active must be set before CheckPlayerGiftInfo, which reads it through activeChangeTm.
		this.active = TimeManager.IsInTime(giftBase.start_time.ToDateTime(), giftBase.end_time.ToDateTime());
		this.CheckPlayerGiftInfo();
	}

	/// <summary>
	/// Returns true when it zeroed the bought count or re-evaluated active, so a caller can tell
	/// the shown state may have changed.
	/// </summary>
	public bool CheckPlayerGiftInfo()
	{
		bool result = false;
		int nowIntServer = TimeManager.Instance.NowIntServer;
		if (this.giftDetail == null || this.playerGiftInfo.count == 0)
		{
			result = false;
		}
		else
		{
			int num = this.refreshTm;
			if (num < nowIntServer)
			{
				this.playerGiftInfo.count = 0;
				result = true;
			}
		}
		if (this.activeChangeTm < nowIntServer)
		{
			this.active = TimeManager.IsInTime(this.giftBase.start_time.ToDateTime(), this.giftBase.end_time.ToDateTime());
			result = true;
		}
		return result;
	}

	public ExtendGiftInfo.GiftDetail giftDetail;

	public GiftInfo giftBase;

	public PlayerGiftInfo playerGiftInfo;

	public PurchaseGift giftData;

	public bool active;

	/// <summary>
	/// Filled from json_info by Newtonsoft, which matches JSON keys to these field names; keys
	/// absent from the JSON keep the -1 defaults.
	/// </summary>
	public class GiftDetail
	{
		public string extText
		{
			get
			{
				// Picks the text by which of ext_lv and ext_vip are positive and returns empty
				// when neither is. ext_vip is used as a Vip table id, and its name is passed
				// through StrUtil.GetText.
				string result = string.Empty;
				if (this.ext_lv > 0 && this.ext_vip > 0)
				{
					result = StrUtil.GetText("Rank等级达到{0}级且爵位达到{1}可额外获得", new object[]
					{
						this.ext_lv,
						StrUtil.GetText(Data.Vip.create(this.ext_vip).name)
					});
				}
				else if (this.ext_lv > 0)
				{
					result = StrUtil.GetText("Rank等级达到{0}级可额外获得", new object[]
					{
						this.ext_lv
					});
				}
				else if (this.ext_vip > 0)
				{
					result = StrUtil.GetText("爵位达到{0}可额外获得", new object[]
					{
						StrUtil.GetText(Data.Vip.create(this.ext_vip).name)
					});
				}
				return result;
			}
		}

		public int reset_count_type;

		public int ext_lv = -1;

		public int ext_vip = -1;

		public int exist_day = -1;

		public int count = -1;

		public AvtAward ext_award = new AvtAward();

		public AvtAward award = new AvtAward();
	}
}
