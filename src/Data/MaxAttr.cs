/*
 * Holds per-id lists of player levels and four attribute values, loaded on demand by create from a
 * protobuf-net table into the shared items map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class MaxAttr{
		[ProtoMember(1)]
		public int id;
		/// <summary>
		/// None of the List fields has an initializer, so code reading them should not assume they
		/// are non-null.
		/// </summary>
		[ProtoMember(2)]
		public List<int> player_lv;
		[ProtoMember(3)]
		public List<int> attribute1;
		[ProtoMember(4)]
		public List<int> attribute2;
		[ProtoMember(5)]
		public List<int> attribute3;
		[ProtoMember(6)]
		public List<int> attribute4;
		public static Dictionary<int, MaxAttr> items;
		
		public static MaxAttr create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/max_attr.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, MaxAttr>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/max_attr.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, MaxAttr>>(stream);
				}
			}
			// The lookup checks ContainsKey first, so a missing id gives null rather than an
			// exception.
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
