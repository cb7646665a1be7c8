/*
 * Represents one stars_reward row: a star count, gold and diamond amounts, reward strings and a
 * content string. create fills the shared items map from protobuf data only on its first call. It
 * then returns the row stored under the id, or null.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class StarsReward
    {
		[ProtoMember(1, IsRequired = false)]
		public int stars;
		[ProtoMember(2, IsRequired = false)]
		public int gold;
		[ProtoMember(3, IsRequired = false)]
		public int diamond;
		[ProtoMember(4, IsRequired = false)]
		public List<string> reward;
		[ProtoMember(5, IsRequired = false)]
		public string content;
		public static Dictionary<int, StarsReward> items;
		/// <summary>
		/// Both sources are decoded the same way, as Dictionary&lt;int, StarsReward&gt;, so the
		/// persistent file and the bundled asset must share that layout.
		/// </summary>
		public static StarsReward create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "stars_reward" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, StarsReward>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "stars_reward" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, StarsReward>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
