/*
 * Models one shop entry read from protobuf data: level, VIP, PvP and guild requirements, refresh
 * times and counts, refresh costs and an item_list map of integer keys to integer lists. The
 * static create method builds the whole int-keyed Shop map on first use and returns the entry for
 * the requested id, or null.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class Shop
    {
		/// <summary>
		/// Tag numbers, not declaration order, tie each field to its value in the binary data.
		/// Renumbering a member makes existing files decode into the wrong fields.
		/// </summary>
		[ProtoMember(1, IsRequired = false)]
		public int id;
		[ProtoMember(2, IsRequired = false)]
		public string name;
		[ProtoMember(3, IsRequired = false)]
		public int resource;
		[ProtoMember(4, IsRequired = false)]
		public int auto_refresh;
		[ProtoMember(5, IsRequired = false)]
		public List<int> refresh_time;
		[ProtoMember(6, IsRequired = false)]
		public int require_lv;
		[ProtoMember(7, IsRequired = false)]
		public int require_vip;
		[ProtoMember(8, IsRequired = false)]
		public List<int> require_pvp;
		[ProtoMember(9, IsRequired = false)]
		public int require_guild;
		[ProtoMember(10, IsRequired = false)]
		public List<int> refresh_count;
		/// <summary>
		/// Because of the initializer, a shop whose data has no refresh cost types still has an
		/// empty map here rather than null.
		/// </summary>
		[ProtoMember(11, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, int> refresh_cost_type = new System.Collections.Generic.Dictionary<string, int>();
		[ProtoMember(12, IsRequired = false)]
		public List<int> refresh_cost;
		[ProtoMember(13, IsRequired = false)]
		public System.Collections.Generic.Dictionary<int, List<int>> item_list = new System.Collections.Generic.Dictionary<int, List<int>>();
		public static Dictionary<int, Shop> items;
		public static Shop create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				// When this file exists it is read instead of the bundled copy, and the bundled
				// copy is never consulted.
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "shop" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Shop>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "shop" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Shop>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
