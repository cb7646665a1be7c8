/*
 * Reads the guild boss PvP table once into a static int-keyed map and answers every later create
 * call from that map. The persistent data file is preferred over the bundled asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildBossPvp
	{
		/// <summary>
		/// id is read from the data; nothing here checks it against the map key that create looks
		/// up.
		/// </summary>
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public int score_all;
		[ProtoMember(3)]
		public int score_one;
		[ProtoMember(4)]
		public int score_dead;
		[ProtoMember(5)]
		public int gold;
		[ProtoMember(6)]
		public int contribution;
		[ProtoMember(7)]
		public int skillPoint;
		public static Dictionary<int,GuildBossPvp> items;
		public static GuildBossPvp create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guild_boss_pvp.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildBossPvp>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guild_boss_pvp.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildBossPvp>>(m);
				}
			}
			// An id missing from the map yields null rather than an exception.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
