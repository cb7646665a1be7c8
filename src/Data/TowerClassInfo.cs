/*
 * Keeps point and box counts for each tower class level, decoded from protobuf into a static
 * int-keyed map on the first create call. Later calls only perform the lookup and give null for
 * keys not in the table.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class TowerClassInfo
    {
		[ProtoMember(1, IsRequired = false)]
		public int class_lv;
		[ProtoMember(2, IsRequired = false)]
		public int point_num;
		[ProtoMember(3, IsRequired = false)]
		public int box_num;
		public static Dictionary<int, TowerClassInfo> items;
		/// <summary>
		/// Whichever source is read first stays in items for the rest of the run, unless items is
		/// reset to null.
		/// </summary>
		public static TowerClassInfo create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "tower_class_info" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, TowerClassInfo>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "tower_class_info" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, TowerClassInfo>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
