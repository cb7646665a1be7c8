/*
 * Holds gem stage definitions keyed by string and loads them lazily from protobuf data into the
 * shared items dictionary. The first create call reads the persistent data copy if present,
 * otherwise the ResLoader resource. Later calls only look up the key.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class GemStage
	{
		[ProtoMember(1)]
		public int chapter;
		[ProtoMember(2)]
		public int stage;
		[ProtoMember(3)]
		public int lv;
		[ProtoMember(4)]
		public int type;
		[ProtoMember(5)]
		public int is_event;
		/// <summary>
		/// The List fields, such as unlock1_cost, power_require and crys_lv_require, have no
		/// initializer and may be null after decoding. item_display differs because it starts as an
		/// empty dictionary.
		/// </summary>
		[ProtoMember(6)]
		public List<int> unlock1_cost;
		[ProtoMember(7)]
		public int unlock2_jewel;
		[ProtoMember(8)]
		public int max_lv;
		[ProtoMember(9)]
		public string name;
		[ProtoMember(10)]
		public string desc;
		[ProtoMember(11)]
		public string pic;
		[ProtoMember(12)]
		public int star;
		[ProtoMember(13)]
		public int time;
		[ProtoMember(14)]
		public int lv_up_require;
		[ProtoMember(15)]
		public List<int> power_require;
		[ProtoMember(16)]
		public List<int> crys_lv_require;
		[ProtoMember(17)]
		public Dictionary<int, List<int>> item_display = new Dictionary<int, List<int>>();
		[ProtoMember(18)]
		public int recommend_power;

		public static Dictionary<string, GemStage> items = null;

		public static GemStage create(string id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/gem_stage.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<string, GemStage>>(file);
					}
				}
				else
				{
					var bytes = (ResLoader.Load("new_data/gem_stage.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<string, GemStage>>(stream);
				}
			}
			// String keys compare case-sensitively, and an unmatched key returns null.
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
