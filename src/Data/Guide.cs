/*
 * Looks up guide steps by string id from a protobuf table that create loads into the static items
 * cache on first use. The copy in the persistent data folder is preferred over the packaged
 * resource.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class Guide
	{
		/// <summary>
		/// The record's own id is a string field kept apart from the dictionary key that create
		/// matches against; nothing here compares the two.
		/// </summary>
		[ProtoMember(1)]
		public string id;
		[ProtoMember(2)]
		public int start_info;
		[ProtoMember(3)]
		public int end_info;
		[ProtoMember(4)]
		public string background;
		[ProtoMember(5)]
		public string text;
		[ProtoMember(6)]
		public int arrow_x;
		[ProtoMember(7)]
		public int arrow_y;
		[ProtoMember(8)]
		public int arrow_angle;

		public static Dictionary<string, Guide> items = null;

		public static Guide create(string id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/guide.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<string, Guide>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/guide.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<string, Guide>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
