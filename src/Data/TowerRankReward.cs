/*
 * Holds one tower_rank_reward row with lv, max and min values plus tower_coin and diamond amounts.
 * create reads the whole table into the static items map once, using ResLoader.Load for the
 * bundled copy, and returns rows by int id.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class TowerRankReward
    {
		[ProtoMember(1, IsRequired = false)]
		public int lv;
		[ProtoMember(2, IsRequired = false)]
		public int max;
		[ProtoMember(3, IsRequired = false)]
		public int min;
		[ProtoMember(4, IsRequired = false)]
		public int tower_coin;
		[ProtoMember(5, IsRequired = false)]
		public int diamond;
		public static Dictionary<int, TowerRankReward> items;
		public static TowerRankReward create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "tower_rank_reward" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, TowerRankReward>>(file);
				}
				else {
					// The as cast gives null for any asset that is not a TextAsset, so the bundled
					// data must load as a TextAsset for .bytes to be read.
					byte[] byteArray = (ResLoader.Load("new_data/" + "tower_rank_reward" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, TowerRankReward>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
