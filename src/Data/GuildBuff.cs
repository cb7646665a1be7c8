/*
 * Fills a static int-keyed map with the guild buff table on the first create call and returns a
 * row by key, or null when the key is absent.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildBuff
	{
		[ProtoMember(1)]
		public int ID;
		[ProtoMember(2)]
		public string effect;
		[ProtoMember(3)]
		public int duration;
		public static Dictionary<int,GuildBuff> items;
		public static GuildBuff create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				// A file at this persistent data path overrides the bundled guildBuff.bin asset.
				path = Application.persistentDataPath+"/new_data/guildBuff.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildBuff>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guildBuff.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildBuff>>(m);
				}
			}
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
