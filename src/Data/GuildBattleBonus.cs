/*
 * Loads the guild battle bonus table from a protobuf binary on the first lookup and then serves
 * rows by int key from a static cache. A copy in the persistent data folder takes precedence over
 * the asset bundled in Resources.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildBattleBonus
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int grade;
		[ProtoMember(3)]
		public int rankMin;
		[ProtoMember(4)]
		public int rankMax;
		[ProtoMember(5)]
		public int guildExp;
		[ProtoMember(6)]
		public int guildCoin;
		[ProtoMember(7)]
		public int gold;
		public static Dictionary<int,GuildBattleBonus> items;
		public static GuildBattleBonus create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guildBattleBonus.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildBattleBonus>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guildBattleBonus.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildBattleBonus>>(m);
				}
			}
			// Returns null for an absent key: create(7) gives null when the table has no key 7. A
			// found row is the cached shared instance, not a copy.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
