/*
 * Holds the display text and icon name for one buff and caches the full table in a static map. The
 * map is loaded on the first create call from the persistent data file or the bundled resource,
 * and an unknown id returns null.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class BuffTips
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string icon;
		[ProtoMember(3)]
		public string name;
		[ProtoMember(4)]
		public string desc;
		/// <summary>
		/// Shared by all callers; create does not reload it once it is set.
		/// </summary>
		public static Dictionary<int, BuffTips> items;
		public static BuffTips create(int id)
		{
			if (Data.BuffTips.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/buff_tips.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.BuffTips.items = Serializer.Deserialize<Dictionary<int, BuffTips>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/buff_tips.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.BuffTips.items = Serializer.Deserialize<Dictionary<int, BuffTips>>(source2);
				}
			}
			if (!Data.BuffTips.items.ContainsKey(id))
			{
				return null;
			}
			return Data.BuffTips.items[id];
		}
	}
}
