/*
 * Has the same fields as LoginReward but is loaded from its own table file; create decodes that
 * protobuf-net table once into items and then answers lookups from memory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class LoginRewardTw{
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
		public static Dictionary<int, LoginRewardTw> items;
		
		public static LoginRewardTw create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/login_reward_tw.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, LoginRewardTw>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/login_reward_tw.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, LoginRewardTw>>(stream);
				}
			}
			// Example: if the table holds keys 1 to 7, create(8) returns null while create(1)
			// returns the entry stored under key 1.
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
