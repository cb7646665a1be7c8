/*
 * Holds one bond record with six lists of strings. The first create call loads the bond table into
 * a static map keyed by int, reading the persistent data file when present and the bundled
 * resource otherwise.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class Bond
	{
		[ProtoMember(1)]
		public int class_id;
		/// <summary>
		/// These lists have no initializer, so an attribute list with no entries in the data stays
		/// null.
		/// </summary>
		[ProtoMember(2)]
		public List<string> attribute1;
		[ProtoMember(3)]
		public List<string> attribute2;
		[ProtoMember(4)]
		public List<string> attribute3;
		[ProtoMember(5)]
		public List<string> attribute4;
		[ProtoMember(6)]
		public List<string> attribute5;
		[ProtoMember(7)]
		public List<string> attribute6;
		public static Dictionary<int, Bond> items;
		public static Bond create(int id)
		{
			if (Data.Bond.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/bond.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.Bond.items = Serializer.Deserialize<Dictionary<int, Bond>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/bond.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.Bond.items = Serializer.Deserialize<Dictionary<int, Bond>>(source2);
				}
			}
			if (!Data.Bond.items.ContainsKey(id))
			{
				return null;
			}
			return Data.Bond.items[id];
		}
	}
}
