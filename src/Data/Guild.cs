/*
 * Provides guild level rows by integer key, reading the full protobuf table into the static items
 * dictionary on the first create call and answering later calls from it. Each row combines scalar
 * fields with two int-to-int dictionaries and three int lists, all restored by one deserialize
 * call.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class Guild
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int requiredExp;
		[ProtoMember(3)]
		public int memberNum;
		[ProtoMember(4)]
		public int taskRndNum;
		[ProtoMember(5)]
		public Dictionary<int, int> taskDraw = new Dictionary<int, int>();
		[ProtoMember(6)]
		public int guildBuffRndNum;
		[ProtoMember(7)]
		public Dictionary<int, int> guildBuffDraw = new Dictionary<int, int>();
		/// <summary>
		/// These three lists have no initializer and may be null. Nothing here makes them equal in
		/// length, so code that indexes them side by side has to check both.
		/// </summary>
		[ProtoMember(8)]
		public List<int> requiredActivePoint;
		[ProtoMember(9)]
		public List<int> activeBounsGuildExp;
		[ProtoMember(10)]
		public List<int> activeBounsGuildCoin;

		public static Dictionary<int, Guild> items = null;

		public static Guild create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/guild.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, Guild>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/guild.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, Guild>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
