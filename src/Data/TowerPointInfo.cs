/*
 * Describes one tower point: its class level, point number, a list of next points and a team
 * count. Here items is keyed by string, so create takes a string id and loads the table on first
 * use.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class TowerPointInfo
    {
		[ProtoMember(1, IsRequired = false)]
		public int class_lv;
		[ProtoMember(2, IsRequired = false)]
		public int point;
		[ProtoMember(3, IsRequired = false)]
		public List<int> next_point;
		[ProtoMember(4, IsRequired = false)]
		public int team_num;
		public static Dictionary<string, TowerPointInfo> items;
		public static TowerPointInfo create(string id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "tower_point_info" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<string, TowerPointInfo>>(file);
				}
				else {
					byte[] byteArray = (ResLoader.Load("new_data/" + "tower_point_info" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<string, TowerPointInfo>>(stream);
				}
			}

			// A null id makes Dictionary.ContainsKey throw ArgumentNullException. Any other
			// unknown string gives null.
			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
