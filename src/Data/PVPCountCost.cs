/*
 * Holds one cost row. The first create call loads the table into a static map keyed by int,
 * reading the persistent data copy before the bundled resource.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class PVPCountCost
	{
		[ProtoMember(1)]
		public int PVPCount;
		[ProtoMember(2)]
		public int cost;
		[ProtoMember(3)]
		public int requireVIP;
		public static Dictionary<int, PVPCountCost> items;
		public static PVPCountCost create(int id)
		{
			if (Data.PVPCountCost.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/PVPCountCost.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.PVPCountCost.items = Serializer.Deserialize<Dictionary<int, PVPCountCost>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/PVPCountCost.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.PVPCountCost.items = Serializer.Deserialize<Dictionary<int, PVPCountCost>>(source2);
				}
			}
			// The lookup key is whatever int the encoded map stores, which need not equal
			// PVPCount; a missing key returns null.
			if (!Data.PVPCountCost.items.ContainsKey(id))
			{
				return null;
			}
			return Data.PVPCountCost.items[id];
		}
	}
}
