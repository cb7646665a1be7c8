/*
 * Loads the language_cn string table into a static map keyed by string and returns the entry for a
 * key, or null when it is absent. The persistent data copy is preferred over the bundled asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class LanguageCn
	{
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public string value;
		public static Dictionary<string,LanguageCn> items;
		public static LanguageCn create( string id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/language_cn.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<string,LanguageCn>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/language_cn.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<string, LanguageCn>>(m);
				}
			}
			// A null key makes Dictionary.ContainsKey throw ArgumentNullException instead of
			// returning null.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
