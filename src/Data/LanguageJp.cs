/*
 * Fills a static string-keyed map from the language_jp protobuf table on the first create call and
 * answers later lookups from it. The persistent data file takes precedence over Resources.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class LanguageJp
	{
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public string value;
		public static Dictionary<string,LanguageJp> items;
		public static LanguageJp create( string id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/language_jp.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<string,LanguageJp>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/language_jp.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<string, LanguageJp>>(m);
				}
			}
			// A key that is not present gives null; a null key throws ArgumentNullException from
			// ContainsKey.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
