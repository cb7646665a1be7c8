/*
 * Holds a fixed rank table as a JSON string in the static field txt, with no parsing in the class.
 * Code that reads it must deserialize the string itself, and it can reach the field without
 * creating an instance.
 */
namespace DataCSharp
{
	internal class rank_name
	{
		public rank_name()
		{
		}
		/// <summary>
		/// There are sixteen entries keyed "1" to "16", and each key equals its lvl. Every number
		/// is a quoted string, so readers must convert it. rank_lv is 1 for entry 1, then 10 for
		/// entry 2, rising by 10 per entry to 150 at entry 16. rank_item_lv is "1" in every entry.
		/// </summary>
		public static string txt = "{\"1\":{\"lvl\":\"1\",\"name\":\"rank_name_name_1\",\"rank_lv\":\"1\",\"rank_item_lv\":\"1\"},\"2\":{\"lvl\":\"2\",\"name\":\"rank_name_name_2\",\"rank_lv\":\"10\",\"rank_item_lv\":\"1\"},\"3\":{\"lvl\":\"3\",\"name\":\"rank_name_name_3\",\"rank_lv\":\"20\",\"rank_item_lv\":\"1\"},\"4\":{\"lvl\":\"4\",\"name\":\"rank_name_name_4\",\"rank_lv\":\"30\",\"rank_item_lv\":\"1\"},\"5\":{\"lvl\":\"5\",\"name\":\"rank_name_name_5\",\"rank_lv\":\"40\",\"rank_item_lv\":\"1\"},\"6\":{\"lvl\":\"6\",\"name\":\"rank_name_name_6\",\"rank_lv\":\"50\",\"rank_item_lv\":\"1\"},\"7\":{\"lvl\":\"7\",\"name\":\"rank_name_name_7\",\"rank_lv\":\"60\",\"rank_item_lv\":\"1\"},\"8\":{\"lvl\":\"8\",\"name\":\"rank_name_name_8\",\"rank_lv\":\"70\",\"rank_item_lv\":\"1\"},\"9\":{\"lvl\":\"9\",\"name\":\"rank_name_name_9\",\"rank_lv\":\"80\",\"rank_item_lv\":\"1\"},\"10\":{\"lvl\":\"10\",\"name\":\"rank_name_name_10\",\"rank_lv\":\"90\",\"rank_item_lv\":\"1\"},\"11\":{\"lvl\":\"11\",\"name\":\"rank_name_name_11\",\"rank_lv\":\"100\",\"rank_item_lv\":\"1\"},\"12\":{\"lvl\":\"12\",\"name\":\"rank_name_name_12\",\"rank_lv\":\"110\",\"rank_item_lv\":\"1\"},\"13\":{\"lvl\":\"13\",\"name\":\"rank_name_name_13\",\"rank_lv\":\"120\",\"rank_item_lv\":\"1\"},\"14\":{\"lvl\":\"14\",\"name\":\"rank_name_name_14\",\"rank_lv\":\"130\",\"rank_item_lv\":\"1\"},\"15\":{\"lvl\":\"15\",\"name\":\"rank_name_name_15\",\"rank_lv\":\"140\",\"rank_item_lv\":\"1\"},\"16\":{\"lvl\":\"16\",\"name\":\"rank_name_name_16\",\"rank_lv\":\"150\",\"rank_item_lv\":\"1\"}}";
	}
}
