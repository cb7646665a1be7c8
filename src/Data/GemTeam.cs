/*
 * Returns gem team rows by integer key. create deserializes the whole protobuf table into items on
 * the first call and reuses it while items stays non-null. It prefers the persistent data file to
 * the ResLoader fallback.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class GemTeam
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int member;

		public static Dictionary<int, GemTeam> items = null;

		public static GemTeam create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/gem_team.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, GemTeam>>(file);
					}
				}
				else
				{
					var bytes = (ResLoader.Load("new_data/gem_team.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, GemTeam>>(stream);
				}
			}
			// An unknown key returns null instead of throwing.
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
