/*
 * Holds one tower level: required player level, output and maximum values, a string-keyed integer
 * cost map, three material counts and a class level. create loads all levels together into the
 * static items map and looks them up by int key.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class Tower
    {
		[ProtoMember(1, IsRequired = false)]
		public int lv;
		[ProtoMember(2, IsRequired = false)]
		public int player_lv;
		[ProtoMember(3, IsRequired = false)]
		public int output;
		[ProtoMember(4, IsRequired = false)]
		public int maximum;
		/// <summary>
		/// cost starts as an empty map, so a level with no cost entries yields an empty map instead
		/// of null.
		/// </summary>
		[ProtoMember(5, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, int> cost = new System.Collections.Generic.Dictionary<string, int>();
		[ProtoMember(6, IsRequired = false)]
		public int material1;
		[ProtoMember(7, IsRequired = false)]
		public int material2;
		[ProtoMember(8, IsRequired = false)]
		public int material3;
		[ProtoMember(9, IsRequired = false)]
		public int class_lv;
		public static Dictionary<int, Tower> items;
		public static Tower create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "tower" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Tower>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "tower" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Tower>>(stream);
				}
			}

			// A key with no row returns null, so callers must check before reading fields.
			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
