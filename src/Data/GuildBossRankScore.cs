/*
 * Deserializes the guild boss rank score table on the first create call into a static int-keyed
 * cache. It chooses the persistent data file when that file exists, else the Resources asset, and
 * later calls only read the cache.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildBossRankScore
	{
		[ProtoMember(1)]
		public int diff;
		[ProtoMember(2)]
		public int score;
		public static Dictionary<int,GuildBossRankScore> items;
		public static GuildBossRankScore create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guild_boss_rank_score.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildBossRankScore>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guild_boss_rank_score.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildBossRankScore>>(m);
				}
			}
			// Lookup uses the map key stored in the file; nothing here ties that key to diff.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
