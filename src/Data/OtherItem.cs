/*
 * Defines a miscellaneous item record and a lazily loaded static map of them; the first create
 * call decodes a protobuf-net table, from the persistent data path when available, otherwise from
 * Resources.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class OtherItem{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public string desc;
		[ProtoMember(4)]
		public int sold;
		[ProtoMember(5)]
		public int color_id;
		[ProtoMember(6)]
		public List<int> view;
		public static Dictionary<int, OtherItem> items;
		
		public static OtherItem create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/other_item.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, OtherItem>>(file);
					}
				}else{
					// The cast yields a TextAsset whose bytes are the raw protobuf data, wrapped
					// in a MemoryStream for the serializer.
					byte[] data = (Resources.Load("new_data/other_item.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, OtherItem>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
