/*
 * Describes one shop item: what it gains and costs as string-keyed maps of integer lists, picture
 * and text fields, level, VIP, PvP and guild requirements, a limit list, a color and pay-off
 * values. All items are decoded together into the static items map the first time create runs.
 * Each lookup is then a single search by int id that yields null when nothing matches.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class ShopItem
    {
		[ProtoMember(1, IsRequired = false)]
		public int id;
		/// <summary>
		/// Like cost, gain starts as an empty map, so decoded entries are added into it. Lists such
		/// as limit have no initializer and stay null when the data leaves them out.
		/// </summary>
		[ProtoMember(2, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<int>> gain = new System.Collections.Generic.Dictionary<string, List<int>>();
		[ProtoMember(3, IsRequired = false)]
		public string pic;
		[ProtoMember(4, IsRequired = false)]
		public int pic_num;
		[ProtoMember(5, IsRequired = false)]
		public string name;
		[ProtoMember(6, IsRequired = false)]
		public string detail;
		[ProtoMember(7, IsRequired = false)]
		public int require_lv;
		[ProtoMember(8, IsRequired = false)]
		public int require_vip;
		[ProtoMember(9, IsRequired = false)]
		public List<int> require_pvp;
		[ProtoMember(10, IsRequired = false)]
		public int require_guild;
		[ProtoMember(11, IsRequired = false)]
		public System.Collections.Generic.Dictionary<string, List<int>> cost = new System.Collections.Generic.Dictionary<string, List<int>>();
		[ProtoMember(12, IsRequired = false)]
		public List<int> limit;
		[ProtoMember(13, IsRequired = false)]
		public int color;
		[ProtoMember(14, IsRequired = false)]
		public int pay_off;
		[ProtoMember(15, IsRequired = false)]
		public List<float> pay_off_list;
		public static Dictionary<int, ShopItem> items;
		public static ShopItem create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "shop_item" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, ShopItem>>(file);
				}
				else {
					// Resources.Load takes the path without its final extension. The bundled asset
					// stored as shop_item.bin.bytes is therefore requested as shop_item.bin and
					// read as a TextAsset holding raw bytes.
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "shop_item" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, ShopItem>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
