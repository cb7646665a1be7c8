/*
 * Keeps integer-keyed loading entries, each a key and a text value, in a static map that create
 * builds from a protobuf-net table on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class Loading{
		[ProtoMember(1)]
		public int key;
		[ProtoMember(2)]
		public string value;
		public static Dictionary<int, Loading> items;
		
		public static Loading create(int id){
			// items is public, so setting it back to null makes the next create load the table
			// again.
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/loading.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, Loading>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/loading.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, Loading>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
