/*
 * Loads the festival box table from protobuf data into a static dictionary on the first lookup,
 * then returns boxes by integer id. Each box pairs scalar fields with an item dictionary whose
 * values are integer lists, and one Serializer.Deserialize call rebuilds all of it.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class Festival2017Box
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public int chance;
		[ProtoMember(3)]
		public int gold;
		[ProtoMember(4)]
		public int jewel;
		[ProtoMember(5)]
		public Dictionary<int, List<int>> item = new Dictionary<int, List<int>>();
		[ProtoMember(6)]
		public int type_id;

		public static Dictionary<int, Festival2017Box> items = null;

		/// <summary>
		/// The id parameter is the dictionary key, which need not equal a record's own id field;
		/// nothing here checks that the two match.
		/// </summary>
		public static Festival2017Box create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/festival2017_box.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, Festival2017Box>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/festival2017_box.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, Festival2017Box>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
