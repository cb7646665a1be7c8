/*
 * Holds a free gift entry with experience, currency amounts and hero, item and equipment maps;
 * create lazily loads all entries from a protobuf-net table, preferring the persistent data copy,
 * and returns null for an absent key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class PlayerReturnGiftFree{
		[ProtoMember(1)]
		public int left_day;
		[ProtoMember(2)]
		public int exp;
		[ProtoMember(3)]
		public int guild_coin;
		[ProtoMember(4)]
		public int pvp_coin;
		[ProtoMember(5)]
		public int jewel;
		[ProtoMember(6)]
		public int ap;
		[ProtoMember(7)]
		public int gold;
		[ProtoMember(8)]
		public int sula_coin;
		[ProtoMember(9)]
		public Dictionary<int, int> hero_list = new Dictionary<int, int>();
		[ProtoMember(10)]
		public Dictionary<int, List<int>> item_list = new Dictionary<int, List<int>>();
		[ProtoMember(11)]
		public Dictionary<int, int> eqp_list = new Dictionary<int, int>();
		public static Dictionary<int, PlayerReturnGiftFree> items;
		
		public static PlayerReturnGiftFree create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				// Both branches decode the same dictionary type, so the persistent file must have
				// the same protobuf layout as the bundled asset.
				data_path = Application.persistentDataPath + "/new_data/player_return_gift_free.bin.bytes";
				if(File.Exists(data_path)){
					// The using block closes the file stream right after decoding.
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, PlayerReturnGiftFree>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/player_return_gift_free.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, PlayerReturnGiftFree>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
