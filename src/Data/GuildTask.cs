/*
 * Lazily deserializes the guild task table into a static int-keyed map. The first create call
 * reads the persistent data file when it exists, else the Resources asset, and each call returns
 * the cached row or null.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildTask
	{
		[ProtoMember(1)]
		public int ID;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public string description;
		/// <summary>
		/// battleStage is keyed by string while the other four maps are keyed by int. All five
		/// start empty, so a row whose data lacks them reads back with empty maps, not null.
		/// </summary>
		[ProtoMember(4)]
		public Dictionary<string, List<int>> battleStage = new Dictionary<string, List<int>>();
		[ProtoMember(5)]
		public Dictionary<int, List<int>> bonus = new Dictionary<int, List<int>>();
		[ProtoMember(6)]
		public Dictionary<int, List<int>> bonus_item = new Dictionary<int, List<int>>();
		/// <summary>
		/// protobuf matches members by tag number, so renaming a member does not affect existing
		/// data files.
		/// </summary>
		[ProtoMember(7)]
		public Dictionary<int, List<int>> bouns_card = new Dictionary<int, List<int>>();
		[ProtoMember(8)]
		public Dictionary<int, List<int>> bonus_eqp = new Dictionary<int, List<int>>();
		public static Dictionary<int,GuildTask> items;
		public static GuildTask create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guildTask.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildTask>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guildTask.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildTask>>(m);
				}
			}
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
