/*
 * Defines one skill record: an id, card and skill names, a cast time, a float cooldown, several
 * string-keyed maps of float lists for figures, percentages and displayed attributes, description
 * strings and an icon. All records are decoded into the static items map on the first create call
 * and are looked up by int key after that.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class Skill
    {
		[ProtoMember(1, IsRequired = false)]
		public int skill_id;
		[ProtoMember(2, IsRequired = false)]
		public string card_name;
		[ProtoMember(3, IsRequired = false)]
		public string skill_name;
		[ProtoMember(4, IsRequired = false)]
		public int cast_time;
		[ProtoMember(5, IsRequired = false)]
		public float cd;
		/// <summary>
		/// figure, percent, figure_self and percent_self share one shape: each key maps to a list
		/// of floats. Each map is empty rather than null when the data holds no entries for it.
		/// </summary>
		[ProtoMember(6, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> figure = new System.Collections.Generic.Dictionary<string, List<float>>();
		[ProtoMember(7, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> percent = new System.Collections.Generic.Dictionary<string, List<float>>();
		[ProtoMember(8, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> figure_self = new System.Collections.Generic.Dictionary<string, List<float>>();
		[ProtoMember(9, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> percent_self = new System.Collections.Generic.Dictionary<string, List<float>>();
		[ProtoMember(10, IsRequired = false)]
		public List<string> skill_desc;
		[ProtoMember(11, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<float>> display_attr = new System.Collections.Generic.Dictionary<string, List<float>>();
		[ProtoMember(12, IsRequired = false)]
		public string icon;
		public static Dictionary<int, Skill> items;
		/// <summary>
		/// Lookup uses the key stored in the data file's map. The skill_id inside the record is
		/// never compared with it here.
		/// </summary>
		public static Skill create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "skill" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Skill>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "skill" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Skill>>(stream);
				}
			}

			// A key absent from the table returns null.
			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
