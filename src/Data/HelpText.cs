/*
 * Lazily loads the help text table into a static int-keyed map, reading the persistent data file
 * when present and otherwise loading the bundled asset through ResLoader.Load rather than
 * Resources.Load.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class HelpText
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string title;
		[ProtoMember(3)]
		public string content;
		public static Dictionary<int,HelpText> items;
		public static HelpText create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/help_text.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,HelpText>>(file);
					}
				}else {
					byte[] bb = (ResLoader.Load("new_data/help_text.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, HelpText>>(m);
				}
			}
			// A missing id yields null, so callers must check before reading title or content.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
