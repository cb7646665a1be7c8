//Don't Edit this code
using LitJson;

namespace DataCSharp
{
	/// <summary>
	/// The JSON table is held in the static txt field, so no instance is needed to read it, and the
	/// constructor is empty.
	/// </summary>
	class activity
	{
		public activity()
		{
		}
		/// <summary>
		/// Records are keyed "1" to "21", and each id repeats its key as a string. Empty strings
		/// are real values: records 1 and 4 have no ui, record 1 has no banner, and records 1 to 4
		/// have no content, so readers must handle blanks. Names and content are not unique. Record
		/// 20 matches record 14 in name, ui, banner and content, and record 21 also points at
		/// record 14's content, so look records up by id.
		/// </summary>
		public static string txt = "{\"1\":{\"id\":\"1\",\"name\":\"公告\",\"ui\":\"\",\"banner\":\"\",\"content\":\"\"},\"2\":{\"id\":\"2\",\"name\":\"签到\",\"ui\":\"right_7\",\"banner\":\"banner01\",\"content\":\"\"},\"3\":{\"id\":\"3\",\"name\":\"限时\",\"ui\":\"right_10\",\"banner\":\"banner01\",\"content\":\"\"},\"4\":{\"id\":\"4\",\"name\":\"条件进度\",\"ui\":\"\",\"banner\":\"banner01\",\"content\":\"\"},\"5\":{\"id\":\"5\",\"name\":\"体力倾销\",\"ui\":\"right_5\",\"banner\":\"banner01\",\"content\":\"activity_content_5\"},\"6\":{\"id\":\"6\",\"name\":\"巡逻整顿\",\"ui\":\"right_5\",\"banner\":\"banner02\",\"content\":\"activity_content_6\"},\"7\":{\"id\":\"7\",\"name\":\"斗技场王者\",\"ui\":\"right_5\",\"banner\":\"banner03\",\"content\":\"activity_content_7\"},\"8\":{\"id\":\"8\",\"name\":\"闪耀星辰商团\",\"ui\":\"right_5\",\"banner\":\"banner04\",\"content\":\"activity_content_8\"},\"9\":{\"id\":\"9\",\"name\":\"满破神降临\",\"ui\":\"right_5\",\"banner\":\"banner05\",\"content\":\"activity_content_9\"},\"10\":{\"id\":\"10\",\"name\":\"跳蚤市场\",\"ui\":\"right_5\",\"banner\":\"banner06\",\"content\":\"activity_content_10\"},\"11\":{\"id\":\"11\",\"name\":\"猎魔猎手\",\"ui\":\"right_5\",\"banner\":\"banner07\",\"content\":\"activity_content_11\"},\"12\":{\"id\":\"12\",\"name\":\"猎魔王者\",\"ui\":\"right_9\",\"banner\":\"banner13\",\"content\":\"activity_content_12\"},\"13\":{\"id\":\"13\",\"name\":\"新手活动_累计登陆奖励\",\"ui\":\"right_6\",\"banner\":\"banner11\",\"content\":\"activity_content_13\"},\"14\":{\"id\":\"14\",\"name\":\"新手活动_升级送礼\",\"ui\":\"right_6\",\"banner\":\"banner09\",\"content\":\"activity_content_14\"},\"15\":{\"id\":\"15\",\"name\":\"新手活动_精英关卡突破\",\"ui\":\"right_6\",\"banner\":\"banner10\",\"content\":\"activity_content_15\"},\"16\":{\"id\":\"16\",\"name\":\"新手活动_凌格兰商会基金\",\"ui\":\"right_8\",\"banner\":\"banner12\",\"content\":\"activity_content_16\"},\"17\":{\"id\":\"17\",\"name\":\"新手活动_首充大礼包\",\"ui\":\"right_6\",\"banner\":\"banner08\",\"content\":\"activity_content_17\"},\"18\":{\"id\":\"18\",\"name\":\"新手活动_签到\",\"ui\":\"right_7\",\"banner\":\"banner14\",\"content\":\"activity_content_18\"},\"19\":{\"id\":\"19\",\"name\":\"新手活动_每日体力领取\",\"ui\":\"right_10\",\"banner\":\"banner15\",\"content\":\"activity_content_19\"},\"20\":{\"id\":\"20\",\"name\":\"新手活动_升级送礼\",\"ui\":\"right_6\",\"banner\":\"banner09\",\"content\":\"activity_content_14\"},\"21\":{\"id\":\"21\",\"name\":\"新手活动_试炼之地\",\"ui\":\"right_6\",\"banner\":\"banner16\",\"content\":\"activity_content_14\"}}"; 
	}
}
