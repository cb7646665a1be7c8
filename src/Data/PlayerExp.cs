/*
 * Stores a level, experience and ap value per entry, in a static integer-keyed map that create
 * fills from a protobuf-net table on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class PlayerExp{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int exp;
		[ProtoMember(3)]
		public int ap;
		public static Dictionary<int, PlayerExp> items;
		
		public static PlayerExp create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/player_exp.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, PlayerExp>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/player_exp.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, PlayerExp>>(stream);
				}
			}
			// Example: create(1) on a fresh start loads the table and returns the entry under key
			// 1, or null if there is none.
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
