/*
 * Extension methods for achievement and challenge records. One unpacks an achievement's six flat
 * stage fields into a lookup by stage number. Two send a record to a game scene chosen by its type
 * or id. One turns the next stage number into a Roman-numeral tier label. numFormat builds on
 * StageTransform, taking progress from the record's data and stage values from its detail. Both
 * routing methods return early when data is null and use a fallback scene for any value they don't
 * list.
 */
using UnityEngine;
using Data;
using System.Collections.Generic;
using System;

public static class DataAchievementEx
{
	/// <summary>
	/// Holds one stage's gold, jewel, item map and requirement, all set through the constructor.
	/// </summary>
	public class StageDetail
	{
		public int gold;
		public int jewel;
		public Dictionary<int,List<int>> item;
		public int require;
		public StageDetail(int g,int j,Dictionary<int,List<int>> i,int r)
		{
			gold = g;
			jewel = j;
			item = i;
			require = r;
		}
	}
	/// <summary>
	/// Builds a new dictionary keyed 1 to 6, each entry taken from the matching stageN fields, so
	/// callers can index stages by number; any key outside 1..6 is absent.
	/// </summary>
	public static Dictionary<int,StageDetail> StageTransform(this Data.Achievement inf)
	{
		var dic = new Dictionary<int,StageDetail>();
		if(!dic.ContainsKey(1))
		dic.Add(1,new StageDetail(inf.stage1_gold,inf.stage1_jewel,inf.stage1_item,inf.stage1_require));
		if(!dic.ContainsKey(2))
		dic.Add(2,new StageDetail(inf.stage2_gold,inf.stage2_jewel,inf.stage2_item,inf.stage2_require));
		if(!dic.ContainsKey(3))
		dic.Add(3,new StageDetail(inf.stage3_gold,inf.stage3_jewel,inf.stage3_item,inf.stage3_require));
		if(!dic.ContainsKey(4))
		dic.Add(4,new StageDetail(inf.stage4_gold,inf.stage4_jewel,inf.stage4_item,inf.stage4_require));
		if(!dic.ContainsKey(5))
		dic.Add(5,new StageDetail(inf.stage5_gold,inf.stage5_jewel,inf.stage5_item,inf.stage5_require));
		if(!dic.ContainsKey(6))
		dic.Add(6,new StageDetail(inf.stage6_gold,inf.stage6_jewel,inf.stage6_item,inf.stage6_require));

		if(inf.id == 21)
		UnityEngine.Debug.Log(inf.stage6_require+"----");
		return dic;
	}

	/// <summary>
	/// Switches on data.type, and each group pushes one scene. For the map groups, MapPanel.entry
	/// is set before Push and the MapPanel found afterwards is switched to tab 1, 2 or 3. If no
	/// active MapPanel is found, the tab is left as it was.
	/// </summary>
	public static void Go(this AchieListener.AchieOne one

	                      )
	{
		if(one.data == null)return;
		switch (one.data.type)
		{
			case 3:
			case 15:
			case 36:
			case 44:
			{
				//							公会界面
				HelixSingleton<SceneMgr>.Instance.Push(GScene.Guild);
			}
				break;
			case 35:
			{
				//装备界面
				HelixSingleton<SceneMgr>.Instance.Push(GScene.Inventory);
				var panel = UnityEngine.Object.FindObjectOfType<InventoryPanel>();
				if(panel != null)
				{
					panel.GoTag(ItemType.Equip);
				}
			}
				break;
			case 9:
			case 10:
			case 22:
			case 23:
			case 24:
			case 25:
			case 26:
			{
				//			召唤界面
				HelixSingleton<SceneMgr>.Instance.Push(GScene.CardDraw);
			}
				break;
			case 17:
			case 32:
			case 33:
			case 34:
			case 37:
			case 38:
			case 39:
			case 43:
			{
				//pvp
				HelixSingleton<SceneMgr>.Instance.Push(GScene.PVP);
			}
				break;
			case 13:
			{
				//							冒险
				HelixSingleton<SceneMgr>.Instance.Push(GScene.Adventure);
			}
				break;
			case 14:
			{
				//							苏拉
				HelixSingleton<SceneMgr>.Instance.Push(GScene.SuLa);
			}
				break;
			case 18:
			{
				//							赞助
				HelixSingleton<SceneMgr>.Instance.Push(GScene.Sponsor);
			}
				break;
			case 19:
			case 20:
			case 21:
			{
				//							塔
				HelixSingleton<SceneMgr>.Instance.Push(GScene.Tower);
			}
				break;
			case 1:
			case 11:
			case 12:
			case 16:
			case 45:
			{
				//							主线
				MapPanel.entry = MapPanel.Entry.Normal;
				HelixSingleton<SceneMgr>.Instance.Push(GScene.Map);
				var panel = UnityEngine.Object.FindObjectOfType<MapPanel>();
				if(panel != null)
				{
					panel.SetToggle(1);
				}
			}
				break;
			case 47:
			{
				//							困难
				if(PlayerData.Instance.level >= 27)
				{
					MapPanel.entry = MapPanel.Entry.Normal;
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Map);
					var panel = UnityEngine.Object.FindObjectOfType<MapPanel>();
					if(panel != null)
					{
						panel.SetToggle(2);
					}
				}else
				{
					Util.Tip(StrUtil.GetText("关卡未解锁"));
				}
			}
				break;
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 46:
			{
				//深渊
				if(PlayerData.Instance.level >= 15)
				{
					MapPanel.entry = MapPanel.Entry.Normal;
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Map);
					var panel = UnityEngine.Object.FindObjectOfType<MapPanel>();
					if(panel != null)
					{
						panel.SetToggle(3);
					}
				}else
				{
					Util.Tip(StrUtil.GetText("关卡未解锁"));
				}
			}
				break;
			// Any type not listed, for example 2, opens the card list.
			default:
			{
				HelixSingleton<SceneMgr>.Instance.Push(GScene.CardList);
			}
				break;
		}
	}

	/// <summary>
	/// Routes the same way but keys on data.id instead of type, with the same level gates of 27 for
	/// tab 2 and 15 for tab 3; unlisted ids go back to the main scene.
	/// </summary>
	public static void Go(this AchieListener.ChallenOne one)
	{
		if(one.data == null)return;
		switch (one.data.id)
		{
			//						普通关主线
			case 1:
	case 3:
	case 8:
	case 16:
	case 18:
	case 23:
	case 31:
	case 33:
	case 38:
		{
			MapPanel.entry = MapPanel.Entry.Normal;
			HelixSingleton<SceneMgr>.Instance.Push(GScene.Map);
			var panel = UnityEngine.Object.FindObjectOfType<MapPanel>();
			if(panel != null)
			{
				panel.SetToggle(1);
			}
		}
			break;
			//							困难
		case 9:
	case 24:
	case 39:
		{
			if(PlayerData.Instance.level >= 27)
			{
				MapPanel.entry = MapPanel.Entry.Normal;
				HelixSingleton<SceneMgr>.Instance.Push(GScene.Map);
				var panel = UnityEngine.Object.FindObjectOfType<MapPanel>();
				if(panel != null)
				{
					panel.SetToggle(2);
				}
			}else
			{
				Util.Tip(StrUtil.GetText("关卡未解锁"));
			}
		}break;
			//	深渊
		case 10:
		case 25:
		case 40:
		{
			if(PlayerData.Instance.level >= 15)
			{
				MapPanel.entry = MapPanel.Entry.Normal;
				HelixSingleton<SceneMgr>.Instance.Push(GScene.Map);
				var panel = UnityEngine.Object.FindObjectOfType<MapPanel>();
				if(panel != null)
				{
					panel.SetToggle(3);
				}
			}else
			{
				Util.Tip(StrUtil.GetText("关卡未解锁"));
			}
		}break;
			//                                             竞技场
		case 2:
		case 6:
		case 7:
		case 17:
		case 21:
		case 22:
		case 32:
		case 36:
		case 37:
	{
		HelixSingleton<SceneMgr>.Instance.Push(GScene.PVP);
	}
		break;
			// 军团
		case 4:
		case 5:
		case 19:
		case 20:
		case 34:
		case 35:
	{
		HelixSingleton<SceneMgr>.Instance.Push(GScene.Guild);
	}
		break;
			// 冒险	
		case 11:
		case 12:
		case 13:
		case 26:
		case 27:
		case 28:
		case 41:
		case 42:
		case 43:
	{
		HelixSingleton<SceneMgr>.Instance.Push(GScene.Adventure);
	}
		break;
			//塔
		case 14:
		case 29:
		case 44:
	{
		HelixSingleton<SceneMgr>.Instance.Push(GScene.Tower);
	}
		break;
		case 15:
		case 30:
		case 45:
	{
		HelixSingleton<SceneMgr>.Instance.Push(GScene.SuLa);
	}
		break;

		default:
	{
		HelixSingleton<SceneMgr>.Instance.Push(GScene.Main);
	}
		break;
		}
	}
	
	/// <summary>
	/// Returns the Roman numeral of the stage after the current progress. It returns empty when
	/// that stage is outside 1..6, when require_max equals stage 1's requirement, or when the next
	/// requirement is 0. Example: progress 2 gives stage 3, which yields "III" when its requirement
	/// is nonzero; progress 6 gives stage 7, which is absent, so the result is empty. a.data must
	/// be non-null, since unlike Go there is no null check.
	/// </summary>
	public static string numFormat(this AchieListener.AchieOne a)
	{
		
		string lv = string.Empty;
		int _lv = a.data.progress +1;
		Dictionary<int,StageDetail> stages = StageTransform(a.detail);
		StageDetail next = stages.ContainsKey(_lv) ? stages[_lv] : null;
		if(next == null)return string.Empty;
		if(a.detail.require_max == stages[1].require)
		{
			return string.Empty;
		}
		if(next.require !=0)
		{
			switch (_lv)
			{
				case 1:
					lv = "I";
					break;
				case 2:
					lv = "II";
					break;
				case 3:
					lv = "III";
					break;
				case 4:
					lv = "IV";
					break;
				case 5:
					lv = "V";
					break;
				case 6:
					lv = "VI";
					break;
			}
		}
		return lv;
	}
}
