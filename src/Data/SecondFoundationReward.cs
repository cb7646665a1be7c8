/*
 * Describes one row of the second_foundation_reward table: a day count, a content string, several
 * integer currency amounts and a list of reward strings. create loads every row once into the
 * static items map, keyed by int, and then answers lookups from that map.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class SecondFoundationReward
    {
		[ProtoMember(1, IsRequired = false)]
		public int days;
		[ProtoMember(2, IsRequired = false)]
		public string content;
		[ProtoMember(3, IsRequired = false)]
		public int guild_coin;
		[ProtoMember(4, IsRequired = false)]
		public int pvp_coin;
		[ProtoMember(5, IsRequired = false)]
		public int diamond;
		[ProtoMember(6, IsRequired = false)]
		public int ap;
		[ProtoMember(7, IsRequired = false)]
		public int gold;
		[ProtoMember(8, IsRequired = false)]
		public int sula_coin;
		[ProtoMember(9, IsRequired = false)]
		public List<string> reward;
		public static Dictionary<int, SecondFoundationReward> items;
		/// <summary>
		/// The table is read only while items is null, so later calls reuse the same map. Setting
		/// items back to null makes the next call read the data again.
		/// </summary>
		public static SecondFoundationReward create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "second_foundation_reward" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, SecondFoundationReward>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "second_foundation_reward" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, SecondFoundationReward>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
