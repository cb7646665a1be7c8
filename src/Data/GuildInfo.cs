/*
 * Loads the guild info table from protobuf on the first lookup into a static int-keyed map,
 * preferring the persistent data copy. It returns the cached row or null.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildInfo
	{
		[ProtoMember(1)]
		public int guild_lv;
		[ProtoMember(2)]
		public int guild_exp;
		[ProtoMember(3)]
		public int hero_max_lv;
		[ProtoMember(4)]
		public int hero_max_exp;
		public static Dictionary<int,GuildInfo> items;
		public static GuildInfo create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guild_info.bin.bytes";
				// The source is chosen once; a file that appears at this path after loading is
				// ignored until items is set back to null.
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildInfo>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guild_info.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildInfo>>(m);
				}
			}
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
