/*
 * Maps string keys to float values read from a protobuf-net table; create loads the table into
 * items on its first call and then answers from memory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class Power{
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public float value;
		public static Dictionary<string, Power> items;
		
		/// <summary>
		/// Passing null throws from ContainsKey; an unknown key returns null rather than a default
		/// value.
		/// </summary>
		public static Power create(string id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/power.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<string, Power>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/power.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<string, Power>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
