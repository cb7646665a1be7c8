/*
 * Holds story library records keyed by integer; the first create call reads the whole protobuf-net
 * table into the static items map, choosing the persistent data file over the Resources asset, and
 * later calls skip loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class LibraryStory{
		/// <summary>
		/// The ProtoMember numbers are the wire tags used to decode the table, so they must not
		/// change.
		/// </summary>
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public List<string> parts;
		public static Dictionary<int, LibraryStory> items;
		
		public static LibraryStory create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/library_story.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, LibraryStory>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/library_story.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, LibraryStory>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
