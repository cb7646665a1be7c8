/*
 * Holds one reward row made of a rank range and its rewards. The whole table is cached in a static
 * map keyed by int, which create fills on first use from the persistent data file or the bundled
 * resource.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class PVPMonthBonus
	{
		[ProtoMember(1)]
		public int ID;
		/// <summary>
		/// minRank and maxRank are stored as read; create looks rows up only by key and never
		/// searches by rank.
		/// </summary>
		[ProtoMember(2)]
		public int minRank;
		[ProtoMember(3)]
		public int maxRank;
		[ProtoMember(4)]
		public int badge;
		[ProtoMember(5)]
		public int skillPoint;
		[ProtoMember(6)]
		public int gold;
		[ProtoMember(7)]
		public int diamond;
		public static Dictionary<int, PVPMonthBonus> items;
		public static PVPMonthBonus create(int id)
		{
			if (Data.PVPMonthBonus.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/PVPMonthBonus.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.PVPMonthBonus.items = Serializer.Deserialize<Dictionary<int, PVPMonthBonus>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/PVPMonthBonus.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.PVPMonthBonus.items = Serializer.Deserialize<Dictionary<int, PVPMonthBonus>>(source2);
				}
			}
			if (!Data.PVPMonthBonus.items.ContainsKey(id))
			{
				return null;
			}
			return Data.PVPMonthBonus.items[id];
		}
	}
}
