/*
 * Maps integer keys to gem extra-bonus rows read from a protobuf table, decoding the whole table
 * into the static items dictionary on the first create call.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class GemExtraBonus
	{
		[ProtoMember(1)]
		public int total_level;
		[ProtoMember(2)]
		public int gem_attack;
		[ProtoMember(3)]
		public int gem_defence;

		public static Dictionary<int, GemExtraBonus> items = null;

		/// <summary>
		/// Returns the shared cached instance rather than a copy. A caller that changes its fields
		/// changes them for every later lookup of that id.
		/// </summary>
		public static GemExtraBonus create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/gem_extra_bonus.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, GemExtraBonus>>(file);
					}
				}
				else
				{
					var bytes = (ResLoader.Load("new_data/gem_extra_bonus.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, GemExtraBonus>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
