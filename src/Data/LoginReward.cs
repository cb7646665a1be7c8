/*
 * Represents one login reward entry; create lazily loads every entry from a protobuf-net table
 * into the shared items map and returns the one under the given key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class LoginReward{
		[ProtoMember(1)]
		public int days;
		[ProtoMember(2)]
		public List<string> reward;
		[ProtoMember(3)]
		public int gold;
		[ProtoMember(4)]
		public int diamond;
		[ProtoMember(5)]
		public string content;
		public static Dictionary<int, LoginReward> items;
		
		public static LoginReward create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/login_reward.bin.bytes";
				// A file in persistent storage takes precedence whenever it exists; the bundled
				// asset is read only when it does not.
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, LoginReward>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/login_reward.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, LoginReward>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
