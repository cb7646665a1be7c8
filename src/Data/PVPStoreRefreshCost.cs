/*
 * Holds a count and cost pair and caches the refresh cost table in a static map keyed by int.
 * create loads that map once, from the persistent data file or else the bundled resource.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class PVPStoreRefreshCost
	{
		[ProtoMember(1)]
		public int count;
		[ProtoMember(2)]
		public int cost;
		public static Dictionary<int, PVPStoreRefreshCost> items;
		public static PVPStoreRefreshCost create(int id)
		{
			if (Data.PVPStoreRefreshCost.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/PVPStoreRefreshCost.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.PVPStoreRefreshCost.items = Serializer.Deserialize<Dictionary<int, PVPStoreRefreshCost>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/PVPStoreRefreshCost.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.PVPStoreRefreshCost.items = Serializer.Deserialize<Dictionary<int, PVPStoreRefreshCost>>(source2);
				}
			}
			// Any id missing from the table, including zero or negative values when they are not
			// listed, returns null.
			if (!Data.PVPStoreRefreshCost.items.ContainsKey(id))
			{
				return null;
			}
			return Data.PVPStoreRefreshCost.items[id];
		}
	}
}
