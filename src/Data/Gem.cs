/*
 * Decodes the gem table from protobuf and returns gems by integer id through create, caching the
 * entire dictionary in items after the first call. The fallback branch fetches the packaged data
 * through ResLoader.Load rather than Resources.Load. It casts that result to TextAsset to get the
 * bytes.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class Gem
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public int gem_type;
		[ProtoMember(3)]
		public int color_id;
		[ProtoMember(4)]
		public int gem_lv;
		[ProtoMember(5)]
		public string gem_name;
		[ProtoMember(6)]
		public string gem_desc;
		/// <summary>
		/// next_id is stored as read; nothing here checks that it is another key in items.
		/// </summary>
		[ProtoMember(7)]
		public int next_id;
		[ProtoMember(8)]
		public int gem_cost;
		[ProtoMember(9)]
		public int gold_cost;
		[ProtoMember(10)]
		public int gem_attack;
		[ProtoMember(11)]
		public int gem_defence;
		[ProtoMember(12)]
		public List<int> gem_skill_id;

		public static Dictionary<int, Gem> items = null;

		public static Gem create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/gem.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, Gem>>(file);
					}
				}
				else
				{
					var bytes = (ResLoader.Load("new_data/gem.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, Gem>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
