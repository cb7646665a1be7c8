/*
 * Describes a box entry with a chance, currency amounts and an item map; create reads the whole
 * protobuf-net table into items once, from the persistent data path when the file is present and
 * from Resources otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class MaxLevelBox{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public int chance;
		[ProtoMember(3)]
		public int gold;
		[ProtoMember(4)]
		public int jewel;
		[ProtoMember(5)]
		public Dictionary<int, List<int>> item = new Dictionary<int, List<int>>();
		[ProtoMember(6)]
		public int type_id;
		[ProtoMember(7)]
		public int sula_coin;
		[ProtoMember(8)]
		public int pvp_coin;
		public static Dictionary<int, MaxLevelBox> items;
		
		public static MaxLevelBox create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				// Once items is assigned, a later change to this file is not seen until items is
				// set back to null.
				data_path = Application.persistentDataPath + "/new_data/max_level_box.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, MaxLevelBox>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/max_level_box.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, MaxLevelBox>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
