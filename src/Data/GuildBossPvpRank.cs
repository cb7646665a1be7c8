/*
 * Keeps the guild boss PvP rank table in a static int-keyed map, filled from protobuf on the first
 * create call. The persistent data copy is read when it exists, and the Resources asset otherwise.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildBossPvpRank
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public int minRank;
		[ProtoMember(3)]
		public int maxRank;
		[ProtoMember(4)]
		public int gold;
		[ProtoMember(5)]
		public int skillPoint;
		[ProtoMember(6)]
		public int diamond;
		/// <summary>
		/// Initialized so that a row with no reward entries in the data still has an empty map
		/// rather than null.
		/// </summary>
		[ProtoMember(7)]
		public Dictionary<int, List<int>> reward = new Dictionary<int, List<int>>();
		public static Dictionary<int,GuildBossPvpRank> items;
		public static GuildBossPvpRank create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guild_boss_pvp_rank.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildBossPvpRank>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guild_boss_pvp_rank.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildBossPvpRank>>(m);
				}
			}
			// A miss returns null, so callers must check the result before reading minRank or
			// maxRank.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
