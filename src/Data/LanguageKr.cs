/*
 * Reads the language_kr table once into a static map keyed by string and returns the entry for a
 * key, or null. The downloaded file in persistent data is preferred over the bundled asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class LanguageKr
	{
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public string value;
		public static Dictionary<string,LanguageKr> items;
		public static LanguageKr create( string id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/language_kr.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<string,LanguageKr>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/language_kr.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<string, LanguageKr>>(m);
				}
			}
			// A null key is not a miss; ContainsKey throws ArgumentNullException for it.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
