/*
 * Caches the guild level bonus table, read from protobuf on the first create call, and returns the
 * row for an int key. The persistent data file is preferred over the bundled asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildLvlBonus
	{
		[ProtoMember(1)]
		public int lvl;
		[ProtoMember(2)]
		public int guild_member;
		/// <summary>
		/// Tags 3 and 4 are single-precision floats and tags 5 to 7 are ints. Changing the type or
		/// tag of a member breaks reading of existing files.
		/// </summary>
		[ProtoMember(3)]
		public float guildTask;
		[ProtoMember(4)]
		public float guildBattle;
		[ProtoMember(5)]
		public int activity_bonusPoint;
		[ProtoMember(6)]
		public int activity_buildPoint;
		[ProtoMember(7)]
		public int activity_guildCoin;
		public static Dictionary<int,GuildLvlBonus> items;
		public static GuildLvlBonus create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guild_lvl_bonus.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildLvlBonus>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guild_lvl_bonus.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildLvlBonus>>(m);
				}
			}
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
