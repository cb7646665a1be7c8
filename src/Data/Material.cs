/*
 * Defines a material record with names, four part maps, costs and display values, plus a static
 * id-to-record map; create fills that map from a protobuf-net table on its first call, preferring
 * the persistent data file, and returns null for ids that are not in it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	/// <summary>
	/// UnityEngine, imported above, also has a type named Material, so code outside this namespace
	/// that imports both must write Data.Material.
	/// </summary>
	[ProtoContract]
	public class Material{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public string desc;
		/// <summary>
		/// The part maps and recommend_stage start empty, so a constructed object's maps can be
		/// enumerated without a null check.
		/// </summary>
		[ProtoMember(4)]
		public Dictionary<int, int> part1 = new Dictionary<int, int>();
		[ProtoMember(5)]
		public Dictionary<int, int> part2 = new Dictionary<int, int>();
		[ProtoMember(6)]
		public Dictionary<int, int> part3 = new Dictionary<int, int>();
		[ProtoMember(7)]
		public Dictionary<int, int> part4 = new Dictionary<int, int>();
		[ProtoMember(8)]
		public int combine_cost;
		[ProtoMember(9)]
		public int pic;
		[ProtoMember(10)]
		public Dictionary<int, List<int>> recommend_stage = new Dictionary<int, List<int>>();
		[ProtoMember(11)]
		public int resolve;
		[ProtoMember(12)]
		public int sold;
		[ProtoMember(13)]
		public string recommend_desc;
		[ProtoMember(14)]
		public int material_color;
		[ProtoMember(15)]
		public int eqp_color;
		[ProtoMember(16)]
		public int fragment;
		public static Dictionary<int, Material> items;
		
		public static Material create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/material.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, Material>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/material.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, Material>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
