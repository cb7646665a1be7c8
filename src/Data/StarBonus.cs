/*
 * Stores one star-level row, looked up through the usual lazy create over a static int-keyed map.
 * It also exposes its numeric fields by name through a string indexer, so callers can pick the
 * field to read at run time.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class StarBonus
    {
		[ProtoMember(1, IsRequired = false)]
		public int star_lv;
		[ProtoMember(2, IsRequired = false)]
		public float star_bonus;
		[ProtoMember(3, IsRequired = false)]
		public List<int> cost;
		[ProtoMember(4, IsRequired = false)]
		public int star_attribute;
		[ProtoMember(5, IsRequired = false)]
		public float sula_coin;
		public static Dictionary<int, StarBonus> items;
		public static StarBonus create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "star_bonus" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, StarBonus>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "star_bonus" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, StarBonus>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
		/// <summary>
		/// Only star_lv, star_bonus, star_attribute and sula_coin can be reached, and ints are
		/// widened to float, so a star_lv of 5 reads as 5f. Matching is case-sensitive: any other
		/// key, including cost or "Star_Lv", returns 0.
		/// </summary>
		public float this[string key]
		{
			get
			{
				switch(key) {
					case "star_lv":
						return this.star_lv;
					case "star_bonus":
						return this.star_bonus;
					case "star_attribute":
						return this.star_attribute;
					case "sula_coin":
						return this.sula_coin;
				}

				return 0;
			}
		}
    }
}
