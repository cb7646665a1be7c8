/*
 * Returns guild battle rows by integer key from a protobuf table that create loads once into
 * items, preferring the persistent data copy to the packaged resource.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class GuildBattle
	{
		[ProtoMember(1)]
		public int winCnt;
		/// <summary>
		/// scoreUp is the only non-integer field here and is read exactly as encoded, with no
		/// rounding.
		/// </summary>
		[ProtoMember(2)]
		public float scoreUp;

		public static Dictionary<int, GuildBattle> items = null;

		public static GuildBattle create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/guildBattle.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, GuildBattle>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/guildBattle.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, GuildBattle>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
