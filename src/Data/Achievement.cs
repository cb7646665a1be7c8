/*
 * Describes one achievement record and loads the whole achievement table on first use. The first
 * call to create fills the static items map by deserializing a protobuf-encoded dictionary keyed
 * by int. It prefers a file under the persistent data path and otherwise reads the bundled
 * resource. Later calls reuse that map without touching disk. Lookups return the cached instance
 * itself, so a change made by one caller is seen by every later caller.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class Achievement
	{
		/// <summary>
		/// Protobuf field numbers identify each member in the encoded table, so renumbering one
		/// makes existing data decode into the wrong member.
		/// </summary>
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public int type;
		[ProtoMember(3)]
		public string name;
		[ProtoMember(4)]
		public string desc;
		[ProtoMember(5)]
		public int stage1_require;
		[ProtoMember(6)]
		public int stage1_gold;
		[ProtoMember(7)]
		public int stage1_jewel;
		[ProtoMember(8)]
		public Dictionary<int, List<int>> stage1_item = new Dictionary<int, List<int>>();
		[ProtoMember(9)]
		public int stage2_require;
		[ProtoMember(10)]
		public int stage2_gold;
		[ProtoMember(11)]
		public int stage2_jewel;
		[ProtoMember(12)]
		public Dictionary<int, List<int>> stage2_item = new Dictionary<int, List<int>>();
		[ProtoMember(13)]
		public int stage3_require;
		[ProtoMember(14)]
		public int stage3_gold;
		[ProtoMember(15)]
		public int stage3_jewel;
		[ProtoMember(16)]
		public Dictionary<int, List<int>> stage3_item = new Dictionary<int, List<int>>();
		[ProtoMember(17)]
		public int stage4_require;
		[ProtoMember(18)]
		public int stage4_gold;
		[ProtoMember(19)]
		public int stage4_jewel;
		[ProtoMember(20)]
		public Dictionary<int, List<int>> stage4_item = new Dictionary<int, List<int>>();
		[ProtoMember(21)]
		public int stage5_require;
		[ProtoMember(22)]
		public int stage5_gold;
		[ProtoMember(23)]
		public int stage5_jewel;
		[ProtoMember(24)]
		public Dictionary<int, List<int>> stage5_item = new Dictionary<int, List<int>>();
		[ProtoMember(25)]
		public int stage6_require;
		[ProtoMember(26)]
		public int stage6_gold;
		[ProtoMember(27)]
		public int stage6_jewel;
		[ProtoMember(28)]
		public Dictionary<int, List<int>> stage6_item = new Dictionary<int, List<int>>();
		[ProtoMember(29)]
		public int require_max;
		public static Dictionary<int, Achievement> items;
		public static Achievement create(int id)
		{
			if (Data.Achievement.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/achievement.bin.bytes";
				// A copy at the persistent data path takes precedence over the bundled resource,
				// and the using block closes the file once deserialization ends.
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.Achievement.items = Serializer.Deserialize<Dictionary<int, Achievement>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/achievement.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.Achievement.items = Serializer.Deserialize<Dictionary<int, Achievement>>(source2);
				}
			}
			// An id that is not in the table yields null rather than throwing.
			if (!Data.Achievement.items.ContainsKey(id))
			{
				return null;
			}
			return Data.Achievement.items[id];
		}
	}
}
