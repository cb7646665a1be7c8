/*
 * Defines a hero library record and a lazily built id-to-record map; create decodes the full
 * protobuf-net table once, from persistent storage when that file exists and from Resources
 * otherwise, then serves lookups from memory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class LibraryHero{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public int parts;
		public static Dictionary<int, LibraryHero> items;
		
		public static LibraryHero create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/library_hero.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, LibraryHero>>(file);
					}
				}else{
					// Resources.Load drops the final extension, so this name matches the
					// .bin.bytes file checked above.
					byte[] data = (Resources.Load("new_data/library_hero.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, LibraryHero>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
