/*
 * Describes one level reward entry and keeps all entries in a static map that create fills on its
 * first call, from a protobuf-net file under the persistent data path if present, else from the
 * bundled Resources asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class LevelReward{
		[ProtoMember(1)]
		public int level;
		[ProtoMember(2)]
		public int gold;
		[ProtoMember(3)]
		public int diamond;
		[ProtoMember(4)]
		public List<string> reward;
		[ProtoMember(5)]
		public string content;
		public static Dictionary<int, LevelReward> items;
		
		/// <summary>
		/// Returns null, not an exception, when the key is absent.
		/// </summary>
		public static LevelReward create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/level_reward.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, LevelReward>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/level_reward.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, LevelReward>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
