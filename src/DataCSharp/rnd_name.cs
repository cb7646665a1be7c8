/*
 * Stores groups of name entries as a JSON string in the static field txt, and the class has no
 * parsing or selection logic of its own.
 */
namespace DataCSharp
{
	internal class rnd_name
	{
		public rnd_name()
		{
		}
		/// <summary>
		/// There are four groups keyed "1" to "4", each with an id matching its key and a name
		/// array. Group 1 has 26 entries, group 2 has 3, group 3 has 21 and group 4 has 14,
		/// numbered 1 to 64 across the groups in order. Because the lengths differ, any index into
		/// a group must stay below that group's own array length.
		/// </summary>
		public static string txt = "{\"1\":{\"id\":\"1\",\"name\":[\"rnd_name_name_1\",\"rnd_name_name_2\",\"rnd_name_name_3\",\"rnd_name_name_4\",\"rnd_name_name_5\",\"rnd_name_name_6\",\"rnd_name_name_7\",\"rnd_name_name_8\",\"rnd_name_name_9\",\"rnd_name_name_10\",\"rnd_name_name_11\",\"rnd_name_name_12\",\"rnd_name_name_13\",\"rnd_name_name_14\",\"rnd_name_name_15\",\"rnd_name_name_16\",\"rnd_name_name_17\",\"rnd_name_name_18\",\"rnd_name_name_19\",\"rnd_name_name_20\",\"rnd_name_name_21\",\"rnd_name_name_22\",\"rnd_name_name_23\",\"rnd_name_name_24\",\"rnd_name_name_25\",\"rnd_name_name_26\"]},\"2\":{\"id\":\"2\",\"name\":[\"rnd_name_name_27\",\"rnd_name_name_28\",\"rnd_name_name_29\"]},\"3\":{\"id\":\"3\",\"name\":[\"rnd_name_name_30\",\"rnd_name_name_31\",\"rnd_name_name_32\",\"rnd_name_name_33\",\"rnd_name_name_34\",\"rnd_name_name_35\",\"rnd_name_name_36\",\"rnd_name_name_37\",\"rnd_name_name_38\",\"rnd_name_name_39\",\"rnd_name_name_40\",\"rnd_name_name_41\",\"rnd_name_name_42\",\"rnd_name_name_43\",\"rnd_name_name_44\",\"rnd_name_name_45\",\"rnd_name_name_46\",\"rnd_name_name_47\",\"rnd_name_name_48\",\"rnd_name_name_49\",\"rnd_name_name_50\"]},\"4\":{\"id\":\"4\",\"name\":[\"rnd_name_name_51\",\"rnd_name_name_52\",\"rnd_name_name_53\",\"rnd_name_name_54\",\"rnd_name_name_55\",\"rnd_name_name_56\",\"rnd_name_name_57\",\"rnd_name_name_58\",\"rnd_name_name_59\",\"rnd_name_name_60\",\"rnd_name_name_61\",\"rnd_name_name_62\",\"rnd_name_name_63\",\"rnd_name_name_64\"]}}";
	}
}
