/*
 * Caches the guild battle power-up table on the first create call and returns rows by int key, or
 * null when the key is missing.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildBattlePowerUP
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int cost;
		/// <summary>
		/// hp, atk and def are 32-bit floats in the protobuf data, so they keep only single
		/// precision.
		/// </summary>
		[ProtoMember(3)]
		public float hp;
		[ProtoMember(4)]
		public float atk;
		[ProtoMember(5)]
		public float def;
		[ProtoMember(6)]
		public int contribution;
		public static Dictionary<int,GuildBattlePowerUP> items;
		public static GuildBattlePowerUP create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				// The downloaded copy's name ends in .bin.bytes, while the Resources path leaves
				// off the .bytes extension, as Resources.Load expects.
				path = Application.persistentDataPath+"/new_data/guildBattlePowerUP.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildBattlePowerUP>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guildBattlePowerUP.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildBattlePowerUP>>(m);
				}
			}
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
