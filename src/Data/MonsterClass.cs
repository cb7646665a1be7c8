/*
 * Describes a monster class with combat stats, distances, timings and display settings, and keeps
 * all classes in a static map keyed by integer; create decodes the protobuf-net table on its first
 * call, taking the persistent data copy when it exists and the bundled Resources asset otherwise,
 * and every later call is a plain lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class MonsterClass{
		[ProtoMember(1)]
		public int class_id;
		[ProtoMember(2)]
		public int class_type;
		[ProtoMember(3)]
		public string class_name;
		[ProtoMember(4)]
		public int dmg_type;
		/// <summary>
		/// hp, atk and the def values are floats while critical, block and evade are ints, so
		/// changing a field's type here would stop it matching the wire type stored in the table.
		/// </summary>
		[ProtoMember(5)]
		public float hp;
		[ProtoMember(6)]
		public float atk;
		[ProtoMember(7)]
		public float def1;
		[ProtoMember(8)]
		public float def2;
		[ProtoMember(9)]
		public int critical;
		[ProtoMember(10)]
		public int block;
		[ProtoMember(11)]
		public int evade;
		[ProtoMember(12)]
		public int hp_steal;
		[ProtoMember(13)]
		public int missle_area;
		[ProtoMember(14)]
		public float shoot_time;
		[ProtoMember(15)]
		public int animation_distance;
		[ProtoMember(16)]
		public int attack_distance;
		[ProtoMember(17)]
		public float back_power;
		[ProtoMember(18)]
		public float back_ratio;
		[ProtoMember(19)]
		public int speed;
		[ProtoMember(20)]
		public int back_speed;
		[ProtoMember(21)]
		public float back_stop_time;
		[ProtoMember(22)]
		public int arrow_id;
		[ProtoMember(23)]
		public float qlhf;
		[ProtoMember(24)]
		public int qljs;
		[ProtoMember(25)]
		public int buff;
		/// <summary>
		/// pic is keyed by string and starts as an empty map; key_frame below has no initializer.
		/// </summary>
		[ProtoMember(26)]
		public Dictionary<string, int> pic = new Dictionary<string, int>();
		[ProtoMember(27)]
		public float size;
		[ProtoMember(28)]
		public int anti_critical;
		[ProtoMember(29)]
		public int anti_block;
		[ProtoMember(30)]
		public int anti_evade;
		[ProtoMember(31)]
		public List<int> key_frame;
		public static Dictionary<int, MonsterClass> items;
		
		public static MonsterClass create(int id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/monster_class.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<int, MonsterClass>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/monster_class.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<int, MonsterClass>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
