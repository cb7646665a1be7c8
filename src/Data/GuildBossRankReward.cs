/*
 * Lazily loads the guild boss rank reward table into a static map keyed by int and returns rows
 * from it. A downloaded file in persistent data takes precedence over the bundled asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildBossRankReward
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int max;
		[ProtoMember(3)]
		public int min;
		[ProtoMember(4)]
		public int gold;
		[ProtoMember(5)]
		public int diamond;
		[ProtoMember(6)]
		public int guild_coin;
		/// <summary>
		/// reward has no initializer, so it stays null for a row whose data holds no entries;
		/// callers must check it before iterating.
		/// </summary>
		[ProtoMember(7)]
		public List<string> reward;
		public static Dictionary<int,GuildBossRankReward> items;
		public static GuildBossRankReward create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guild_boss_rank_reward.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildBossRankReward>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guild_boss_rank_reward.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildBossRankReward>>(m);
				}
			}
			// A missing key returns null.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
