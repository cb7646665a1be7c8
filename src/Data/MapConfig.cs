/*
 * Holds one map configuration. The first time create runs, it loads the map table into a static
 * map keyed by int, from the persistent data file if present and otherwise from the bundled
 * resource.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class MapConfig
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public float size;
		[ProtoMember(4)]
		public List<string> ringout;
		public static Dictionary<int, MapConfig> items;
		public static MapConfig create(int id)
		{
			if (Data.MapConfig.items == null)
			{
				string text = string.Empty;
				// This file name is mixed case, unlike most tables, so on case-sensitive file
				// systems the persistent copy must match it exactly.
				text = Application.persistentDataPath + "/new_data/MapConfig.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.MapConfig.items = Serializer.Deserialize<Dictionary<int, MapConfig>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/MapConfig.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.MapConfig.items = Serializer.Deserialize<Dictionary<int, MapConfig>>(source2);
				}
			}
			if (!Data.MapConfig.items.ContainsKey(id))
			{
				return null;
			}
			return Data.MapConfig.items[id];
		}
	}
}
