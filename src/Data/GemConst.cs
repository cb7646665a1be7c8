/*
 * Keeps gem constants in a dictionary keyed by string, loaded from protobuf on the first create
 * call and cached in items. Lookups use the default string comparer, so a key must match exactly,
 * letter case included.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class GemConst
	{
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public int value;
		[ProtoMember(3)]
		public int unlock1_lv;
		[ProtoMember(4)]
		public int unlock1_gold;
		[ProtoMember(5)]
		public int unlock2_jewel;

		public static Dictionary<string, GemConst> items = null;

		public static GemConst create(string id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/gem_const.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<string, GemConst>>(file);
					}
				}
				else
				{
					var bytes = (ResLoader.Load("new_data/gem_const.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<string, GemConst>>(stream);
				}
			}
			// A null id makes ContainsKey throw ArgumentNullException, while an unknown key
			// returns null.
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
