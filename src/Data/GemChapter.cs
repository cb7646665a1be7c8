/*
 * Supplies gem chapter records by integer key from a protobuf table loaded lazily into the static
 * items dictionary. The first create call chooses between the persistent data file and the
 * ResLoader fallback. Later calls only perform the dictionary lookup while items stays non-null.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class GemChapter
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public int unlock_lv;
		[ProtoMember(4)]
		public List<string> contain_stage;
		[ProtoMember(5)]
		public int box_exist;
		[ProtoMember(6)]
		public List<int> box_cost;
		/// <summary>
		/// box_drop maps int to int and drop_detail maps int to an int list. Both start as empty
		/// dictionaries, so a chapter without drop data still has dictionaries that can be
		/// enumerated.
		/// </summary>
		[ProtoMember(7)]
		public Dictionary<int, int> box_drop = new Dictionary<int, int>();
		[ProtoMember(8)]
		public Dictionary<int, List<int>> drop_detail = new Dictionary<int, List<int>>();

		public static Dictionary<int, GemChapter> items = null;

		public static GemChapter create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/gem_chapter.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, GemChapter>>(file);
					}
				}
				else
				{
					var bytes = (ResLoader.Load("new_data/gem_chapter.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, GemChapter>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
