/*
 * Models one tower technology entry: branch and tech numbers, content text, integer lists for
 * data, gold cost and material cost, an icon, a name and the tower level that unlocks it. The
 * static items map is keyed by string. create loads it once from protobuf data and returns the
 * entry for the given string, or null.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class TowerTech
    {
		[ProtoMember(1, IsRequired = false)]
		public int branch;
		[ProtoMember(2, IsRequired = false)]
		public int tech;
		[ProtoMember(3, IsRequired = false)]
		public string content;
		[ProtoMember(4, IsRequired = false)]
		public List<int> data;
		[ProtoMember(5, IsRequired = false)]
		public List<int> gold_cost;
		[ProtoMember(6, IsRequired = false)]
		public List<int> material_cost;
		[ProtoMember(7, IsRequired = false)]
		public string icon;
		[ProtoMember(8, IsRequired = false)]
		public string name;
		[ProtoMember(9, IsRequired = false)]
		public int unlock_tower_lv;
		public static Dictionary<string, TowerTech> items;
		/// <summary>
		/// The string key comes from the data file as it is. branch and tech are not combined here
		/// to build it.
		/// </summary>
		public static TowerTech create(string id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "tower_tech" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<string, TowerTech>>(file);
				}
				else {
					byte[] byteArray = (ResLoader.Load("new_data/" + "tower_tech" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<string, TowerTech>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
