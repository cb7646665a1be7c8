/*
 * Lazily deserializes the guild battle grade table into a static int-keyed map. The first create
 * call reads the persistent data file when present, and otherwise the bundled Resources asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildBattleGrade
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public string grade;
		[ProtoMember(3)]
		public int totalMember;
		public static Dictionary<int,GuildBattleGrade> items;
		public static GuildBattleGrade create( int id )
		{
			// Loading happens only while items is null, so assigning null to the public field
			// makes the next call read the table again.
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guildBattleGrade.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildBattleGrade>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guildBattleGrade.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildBattleGrade>>(m);
				}
			}
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
