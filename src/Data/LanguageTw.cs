/*
 * Lazily deserializes the language_tw table into a static string-keyed cache, choosing the
 * persistent data file when it exists and the Resources asset otherwise. Each call returns the
 * cached entry or null.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class LanguageTw
	{
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public string value;
		public static Dictionary<string,LanguageTw> items;
		public static LanguageTw create( string id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/language_tw.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<string,LanguageTw>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/language_tw.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<string, LanguageTw>>(m);
				}
			}
			// A missing key returns null, while a null key throws ArgumentNullException from
			// ContainsKey.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
