/*
 * Defines one tech box with a chance value, gold and jewel amounts and an item map from int keys
 * to int lists. create loads the whole tower_tech_box table into the shared items map the first
 * time it runs and afterwards only looks up the requested id.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class TowerTechBox
    {
		[ProtoMember(1, IsRequired = false)]
		public int id;
		[ProtoMember(2, IsRequired = false)]
		public int chance;
		[ProtoMember(3, IsRequired = false)]
		public int gold;
		[ProtoMember(4, IsRequired = false)]
		public int jewel;
		/// <summary>
		/// item is created empty here, so decoded entries are added into it, and a box without
		/// items still has a non-null map.
		/// </summary>
		[ProtoMember(5, IsRequired = false)]
		public System.Collections.Generic.Dictionary<int, List<int>> item = new System.Collections.Generic.Dictionary<int, List<int>>();
		public static Dictionary<int, TowerTechBox> items;
		public static TowerTechBox create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "tower_tech_box" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, TowerTechBox>>(file);
				}
				else {
					byte[] byteArray = (ResLoader.Load("new_data/" + "tower_tech_box" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, TowerTechBox>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
