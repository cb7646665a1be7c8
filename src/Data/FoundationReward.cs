/*
 * Returns foundation reward rows by integer key, loading the full protobuf table into the static
 * items cache on the first create call. Later calls reuse the cache without checking the disk
 * again. A file written after the first load is therefore not picked up while items is non-null.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class FoundationReward
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int gold;
		[ProtoMember(3)]
		public int diamond;
		[ProtoMember(4)]
		public List<string> reward;
		[ProtoMember(5)]
		public string content;

		public static Dictionary<int, FoundationReward> items = null;

		public static FoundationReward create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/foundation_reward.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, FoundationReward>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/foundation_reward.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, FoundationReward>>(stream);
				}
			}
			// An absent key yields null to the caller instead of an exception.
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
