/*
 * Carries one sponsor definition: a name, a required level, integer lists such as cd, exp,
 * apply_limit, required_exp and buy_value, string-keyed maps of float lists for bonuses and level
 * values, image paths, description strings, an int-keyed argument map and a cost key. The static
 * create method loads all sponsors into items on first use. It then returns the sponsor for the
 * given id, or null.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class Sponsor
    {
		/// <summary>
		/// Each tag number binds a field to its slot in the binary data. With IsRequired false, a
		/// value missing from the data leaves the field at its default: 0, null for lists, or the
		/// initialized empty map.
		/// </summary>
		[ProtoMember(1, IsRequired = false)]
		public int id;
		[ProtoMember(2, IsRequired = false)]
		public string name;
		[ProtoMember(3, IsRequired = false)]
		public int required_lv;
		[ProtoMember(4, IsRequired = false)]
		public List<int> cd;
		[ProtoMember(5, IsRequired = false)]
		public List<int> exp;
		[ProtoMember(6, IsRequired = false)]
		public List<int> apply_limit;
		[ProtoMember(7, IsRequired = false)]
		public List<int> required_exp;
		[ProtoMember(8, IsRequired = false)]
		public int sponsor_item;
		[ProtoMember(9, IsRequired = false)]
		public List<int> base_free_value;
		/// <summary>
		/// sponsor_lv_free_bonus, cd_choice_free_bonus, sponsor_lv_value and other_influence all
		/// have this shape. None of them is null on a newly built object.
		/// </summary>
		[ProtoMember(10, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> sponsor_lv_free_bonus = new System.Collections.Generic.Dictionary<string, List<float>>();
		[ProtoMember(11, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> cd_choice_free_bonus = new System.Collections.Generic.Dictionary<string, List<float>>();
		[ProtoMember(12, IsRequired = false)]
		public int buy_by_diamond;
		[ProtoMember(13, IsRequired = false)]
		public List<int> buy_value;
		[ProtoMember(14, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> sponsor_lv_value = new System.Collections.Generic.Dictionary<string, List<float>>();
		[ProtoMember(15, IsRequired = false)]
		public string icon_path;
		[ProtoMember(16, IsRequired = false)]
		public string name_path;
		[ProtoMember(17, IsRequired = false)]
		public string bg_path;
		[ProtoMember(18, IsRequired = false)]
		public string desc;
		[ProtoMember(19, IsRequired = false)]
		public string lv_cur_desc;
		[ProtoMember(20, IsRequired = false)]
		public string lv_up_desc;
		/// <summary>
		/// Unlike the float maps above, lv_desc_arg_list is keyed by int and holds integer lists.
		/// It is also allocated up front, so decoded entries are added into an empty map.
		/// </summary>
		[ProtoMember(21, IsRequired = false)]
		public System.Collections.Generic.Dictionary<int, List<int>> lv_desc_arg_list = new System.Collections.Generic.Dictionary<int, List<int>>();
		[ProtoMember(22, IsRequired = false)]
		public string cost_key;
		[ProtoMember(23, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> other_influence = new System.Collections.Generic.Dictionary<string, List<float>>();
		public static Dictionary<int, Sponsor> items;
		public static Sponsor create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "sponsor" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Sponsor>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "sponsor" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Sponsor>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
