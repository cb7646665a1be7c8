/*
 * Describes an integer-keyed guide record with a level list and a map of guide texts, loaded
 * lazily by create from a protobuf-net table into the static items map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class LoseGuide{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public List<int> lv;
		/// <summary>
		/// guide starts as an empty map, while lv has no initializer, so only guide is non-null on
		/// a freshly constructed object.
		/// </summary>
		[ProtoMember(3)]
		public Dictionary<int, string> guide = new Dictionary<int, string>();
		public static Dictionary<int, LoseGuide> items;
		
		public static LoseGuide create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/lose_guide.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, LoseGuide>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/lose_guide.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, LoseGuide>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
