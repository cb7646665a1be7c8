/*
 * Holds one PVP level row and caches the PVP table in a static map keyed by int. The map is filled
 * on the first create call from the persistent data file or the bundled resource, and ids not in
 * the table return null.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class PVP
	{
		/// <summary>
		/// The key create looks up comes from the encoded map itself, not from this field, so the
		/// two are not checked against each other.
		/// </summary>
		[ProtoMember(1)]
		public int ID;
		[ProtoMember(2)]
		public int group;
		[ProtoMember(3)]
		public int level;
		[ProtoMember(4)]
		public string name;
		[ProtoMember(5)]
		public int requiredScore;
		[ProtoMember(6)]
		public int win;
		[ProtoMember(7)]
		public int lose;
		[ProtoMember(8)]
		public int pvpBasePoint;
		[ProtoMember(9)]
		public List<int> bonus;
		[ProtoMember(10)]
		public List<int> map;
		[ProtoMember(11)]
		public int count_down;
		public static Dictionary<int, PVP> items;
		public static PVP create(int id)
		{
			if (Data.PVP.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/PVP.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.PVP.items = Serializer.Deserialize<Dictionary<int, PVP>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/PVP.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.PVP.items = Serializer.Deserialize<Dictionary<int, PVP>>(source2);
				}
			}
			if (!Data.PVP.items.ContainsKey(id))
			{
				return null;
			}
			return Data.PVP.items[id];
		}
	}
}
