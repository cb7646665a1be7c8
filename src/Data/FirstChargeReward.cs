/*
 * Looks up first-charge reward rows by integer key from a protobuf table that create reads once
 * and caches in items. The disk copy under the persistent data path is preferred. The packaged
 * resource is read only when that file does not exist.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class FirstChargeReward
	{
		[ProtoMember(1)]
		public int cnt;
		[ProtoMember(2)]
		public int gold;
		[ProtoMember(3)]
		public int diamond;
		/// <summary>
		/// reward is a list of strings that nothing here parses. It stays null when the data holds
		/// no entries for it.
		/// </summary>
		[ProtoMember(4)]
		public List<string> reward;
		[ProtoMember(5)]
		public string content;

		public static Dictionary<int, FirstChargeReward> items = null;

		public static FirstChargeReward create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/first_charge_reward.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, FirstChargeReward>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/first_charge_reward.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, FirstChargeReward>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
