/*
 * Holds one reward row. The first create call loads the table into a static map keyed by string,
 * from the persistent data file or the bundled resource, and the string key is used as given with
 * no parsing.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class PVPRankBonus
	{
		[ProtoMember(1)]
		public int group;
		[ProtoMember(2)]
		public int level;
		[ProtoMember(3)]
		public int rank;
		[ProtoMember(4)]
		public int badge;
		[ProtoMember(5)]
		public int skillPoint;
		[ProtoMember(6)]
		public int gold;
		[ProtoMember(7)]
		public int diamond;
		public static Dictionary<string, PVPRankBonus> items;
		public static PVPRankBonus create(string id)
		{
			if (Data.PVPRankBonus.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/PVPRankBonus.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.PVPRankBonus.items = Serializer.Deserialize<Dictionary<string, PVPRankBonus>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/PVPRankBonus.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.PVPRankBonus.items = Serializer.Deserialize<Dictionary<string, PVPRankBonus>>(source2);
				}
			}
			// Because the map is keyed by string, a null id makes ContainsKey throw
			// ArgumentNullException instead of returning null.
			if (!Data.PVPRankBonus.items.ContainsKey(id))
			{
				return null;
			}
			return Data.PVPRankBonus.items[id];
		}
	}
}
