/*
 * Holds one store row made of three int lists. The first create call loads the store table into a
 * static map keyed by int, from the persistent data file or the bundled resource.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class PVPStore
	{
		[ProtoMember(1)]
		public int ID;
		/// <summary>
		/// These lists have no initializer and stay null for a row that carries no entries.
		/// </summary>
		[ProtoMember(2)]
		public List<int> itemID;
		[ProtoMember(3)]
		public List<int> itemCount;
		[ProtoMember(4)]
		public List<int> itemCost;
		public static Dictionary<int, PVPStore> items;
		public static PVPStore create(int id)
		{
			if (Data.PVPStore.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/PVPStore.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.PVPStore.items = Serializer.Deserialize<Dictionary<int, PVPStore>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/PVPStore.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.PVPStore.items = Serializer.Deserialize<Dictionary<int, PVPStore>>(source2);
				}
			}
			if (!Data.PVPStore.items.ContainsKey(id))
			{
				return null;
			}
			return Data.PVPStore.items[id];
		}
	}
}
