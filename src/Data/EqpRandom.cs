/*
 * Reads the equipment random-range table once, on the first create call, and keeps it in items for
 * later lookups. The persistent data copy is used if it exists, otherwise the bundled resource. An
 * id absent from the table yields null rather than an exception.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class EqpRandom
	{
		[ProtoMember(1)]
		public int ID;
		[ProtoMember(2)]
		public int color_id;
		[ProtoMember(3)]
		public int type;
		[ProtoMember(4)]
		public string name;
		[ProtoMember(5)]
		public int random_min;
		[ProtoMember(6)]
		public int random_max;
		[ProtoMember(7)]
		public float level_attribute_num;

		public static Dictionary<int, EqpRandom> items = null;

		public static EqpRandom create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/eqp_random.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, EqpRandom>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/eqp_random.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, EqpRandom>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
