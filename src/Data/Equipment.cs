/*
 * Holds equipment definitions decoded with protobuf-net and looks them up by integer id through
 * create. create fills the shared static items dictionary on first use and reuses it afterwards.
 * Records carry nested dictionaries and lists, so a single deserialize call rebuilds every
 * equipment entry together with all of its nested data.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class Equipment
	{
		[ProtoMember(1)]
		public int eqp_id;
		[ProtoMember(2)]
		public int eqp_type;
		[ProtoMember(3)]
		public int class_id;
		[ProtoMember(4)]
		public int class_lv;
		[ProtoMember(5)]
		public int eqp_color;
		[ProtoMember(6)]
		public string eqp_name;
		/// <summary>
		/// Dictionary members start as empty instances, so code can enumerate them even when a
		/// record supplies no entries. The List members below have no initializer and may be null
		/// in that case.
		/// </summary>
		[ProtoMember(7)]
		public Dictionary<string, List<int>> attribute = new Dictionary<string, List<int>>();
		[ProtoMember(8)]
		public Dictionary<int, int> strengthen_normal = new Dictionary<int, int>();
		[ProtoMember(9)]
		public Dictionary<int, int> strengthen_special = new Dictionary<int, int>();
		[ProtoMember(10)]
		public Dictionary<int, int> evolution = new Dictionary<int, int>();
		[ProtoMember(11)]
		public List<int> strengthen_normal_cost;
		[ProtoMember(12)]
		public List<int> strengthen_special_cost;
		[ProtoMember(13)]
		public List<int> evolution_cost;
		[ProtoMember(14)]
		public Dictionary<int, int> resolve = new Dictionary<int, int>();
		[ProtoMember(15)]
		public int sold;
		[ProtoMember(16)]
		public int next_id;
		[ProtoMember(17)]
		public string eqp_desc;
		[ProtoMember(18)]
		public int eqp_lv;
		[ProtoMember(19)]
		public List<int> take_off_cost;

		public static Dictionary<int, Equipment> items = null;

		public static Equipment create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/equipment.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, Equipment>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/equipment.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, Equipment>>(stream);
				}
			}
			// Checking ContainsKey before the indexer turns a missing id into a null return. The
			// indexer alone would throw KeyNotFoundException.
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
