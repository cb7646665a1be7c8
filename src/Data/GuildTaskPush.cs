/*
 * Reads the guild task push table once into a static int-keyed map and returns rows from it. The
 * persistent data copy is preferred over the bundled asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class GuildTaskPush
	{
		[ProtoMember(1)]
		public int ID;
		/// <summary>
		/// min and max are taken as stored; create does no check that min is at most max.
		/// </summary>
		[ProtoMember(2)]
		public int min;
		[ProtoMember(3)]
		public int max;
		[ProtoMember(4)]
		public string guildTask;
		public static Dictionary<int,GuildTaskPush> items;
		public static GuildTaskPush create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/guildTaskPush.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,GuildTaskPush>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/guildTaskPush.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, GuildTaskPush>>(m);
				}
			}
			// A key that is not in the table gives null.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
