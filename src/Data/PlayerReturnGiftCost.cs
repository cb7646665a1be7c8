/*
 * Describes a gift entry with a cost, currency amounts and hero, item and equipment maps, kept in
 * a static map that create builds from a protobuf-net table on first call, preferring the
 * persistent data file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class PlayerReturnGiftCost{
		/// <summary>
		/// Tag 2 is cost here, which shifts every later tag by one compared with
		/// PlayerReturnGiftFree, so each table must be decoded with its own type.
		/// </summary>
		[ProtoMember(1)]
		public int left_day;
		[ProtoMember(2)]
		public int cost;
		[ProtoMember(3)]
		public int exp;
		[ProtoMember(4)]
		public int guild_coin;
		[ProtoMember(5)]
		public int pvp_coin;
		[ProtoMember(6)]
		public int jewel;
		[ProtoMember(7)]
		public int ap;
		[ProtoMember(8)]
		public int gold;
		[ProtoMember(9)]
		public int sula_coin;
		/// <summary>
		/// The three maps start empty, so a newly constructed entry already has non-null hero_list,
		/// item_list and eqp_list.
		/// </summary>
		[ProtoMember(10)]
		public Dictionary<int, int> hero_list = new Dictionary<int, int>();
		[ProtoMember(11)]
		public Dictionary<int, List<int>> item_list = new Dictionary<int, List<int>>();
		[ProtoMember(12)]
		public Dictionary<int, int> eqp_list = new Dictionary<int, int>();
		public static Dictionary<int, PlayerReturnGiftCost> items;
		
		public static PlayerReturnGiftCost create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/player_return_gift_cost.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, PlayerReturnGiftCost>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/player_return_gift_cost.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, PlayerReturnGiftCost>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
