//Don't Edit this code
using LitJson;

namespace DataCSharp
{
	/// <summary>
	/// One JSON table is held in the static txt field and keyed by arrow_id. Records 1 to 16 are
	/// followed by three six-digit ids, 504020, 402050 and 502010, in that text order, so ids are
	/// neither contiguous nor sorted.
	/// </summary>
	class arrow
	{
		public arrow()
		{
		}
		/// <summary>
		/// Records 1 to 16 form four groups of four. Within each group, names repeat by position
		/// and dmg_type runs 1, 1, 2, 2. Atk grows per group; the first slot goes 0.225, 0.7, 1,
		/// 1.27. Every record has speed "0.2" and penetrable "0", and dmg_type is only 1 or 2.
		/// Back_power is 0 except for 402050 (75) and 502010 (30), and target_num is 1 except for
		/// 504020 (2). All numbers are strings with a dot decimal, so they need parsing before use.
		/// </summary>
		public static string txt = "{\"1\":{\"arrow_id\":\"1\",\"arrow_name\":\"弓箭\",\"dmg_type\":\"1\",\"atk\":\"0.225\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"2\":{\"arrow_id\":\"2\",\"arrow_name\":\"弩手\",\"dmg_type\":\"1\",\"atk\":\"0.275\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"3\":{\"arrow_id\":\"3\",\"arrow_name\":\"火法\",\"dmg_type\":\"2\",\"atk\":\"0.275\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"4\":{\"arrow_id\":\"4\",\"arrow_name\":\"冰法\",\"dmg_type\":\"2\",\"atk\":\"0.225\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"5\":{\"arrow_id\":\"5\",\"arrow_name\":\"弓箭\",\"dmg_type\":\"1\",\"atk\":\"0.7\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"6\":{\"arrow_id\":\"6\",\"arrow_name\":\"弩手\",\"dmg_type\":\"1\",\"atk\":\"0.8\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"7\":{\"arrow_id\":\"7\",\"arrow_name\":\"火法\",\"dmg_type\":\"2\",\"atk\":\"0.8\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"8\":{\"arrow_id\":\"8\",\"arrow_name\":\"冰法\",\"dmg_type\":\"2\",\"atk\":\"0.7\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"9\":{\"arrow_id\":\"9\",\"arrow_name\":\"弓箭\",\"dmg_type\":\"1\",\"atk\":\"1\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"10\":{\"arrow_id\":\"10\",\"arrow_name\":\"弩手\",\"dmg_type\":\"1\",\"atk\":\"1.1\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"11\":{\"arrow_id\":\"11\",\"arrow_name\":\"火法\",\"dmg_type\":\"2\",\"atk\":\"1.1\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"12\":{\"arrow_id\":\"12\",\"arrow_name\":\"冰法\",\"dmg_type\":\"2\",\"atk\":\"1\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"13\":{\"arrow_id\":\"13\",\"arrow_name\":\"弓箭\",\"dmg_type\":\"1\",\"atk\":\"1.27\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"14\":{\"arrow_id\":\"14\",\"arrow_name\":\"弩手\",\"dmg_type\":\"1\",\"atk\":\"1.37\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"15\":{\"arrow_id\":\"15\",\"arrow_name\":\"火法\",\"dmg_type\":\"2\",\"atk\":\"1.37\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"16\":{\"arrow_id\":\"16\",\"arrow_name\":\"冰法\",\"dmg_type\":\"2\",\"atk\":\"1.27\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"504020\":{\"arrow_id\":\"504020\",\"arrow_name\":\"泽维尔技能\",\"dmg_type\":\"2\",\"atk\":\"0.225\",\"back_power\":\"0\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"2\"},\"402050\":{\"arrow_id\":\"402050\",\"arrow_name\":\"奇瑞克技能\",\"dmg_type\":\"1\",\"atk\":\"0.225\",\"back_power\":\"75\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"},\"502010\":{\"arrow_id\":\"502010\",\"arrow_name\":\"玛菲利亚技能\",\"dmg_type\":\"1\",\"atk\":\"0.275\",\"back_power\":\"30\",\"speed\":\"0.2\",\"penetrable\":\"0\",\"target_num\":\"1\"}}"; 
	}
}
