/*
 * Holds one arrow definition and caches the arrow table in a static map keyed by int. The map is
 * filled on the first create call from the persistent data file or, failing that, the bundled
 * resource.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class Arrow
	{
		[ProtoMember(1)]
		public int arrow_id;
		[ProtoMember(2)]
		public string arrow_name;
		[ProtoMember(3)]
		public int dmg_type;
		[ProtoMember(4)]
		public float atk;
		[ProtoMember(5)]
		public int back_power;
		[ProtoMember(6)]
		public float speed;
		[ProtoMember(7)]
		public int penetrable;
		[ProtoMember(8)]
		public int target_num;
		public static Dictionary<int, Arrow> items;
		public static Arrow create(int id)
		{
			if (Data.Arrow.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/arrow.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.Arrow.items = Serializer.Deserialize<Dictionary<int, Arrow>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/arrow.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.Arrow.items = Serializer.Deserialize<Dictionary<int, Arrow>>(source2);
				}
			}
			if (!Data.Arrow.items.ContainsKey(id))
			{
				return null;
			}
			// Returns the shared cached instance, so edits made by one caller show up in every
			// later lookup of the same id.
			return Data.Arrow.items[id];
		}
	}
}
