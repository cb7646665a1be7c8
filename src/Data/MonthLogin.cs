/*
 * Holds month login reward entries in a static map keyed by string rather than by any of its int
 * fields; create loads the protobuf-net table once, then looks the given string up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Data{
	[ProtoContract]
	public class MonthLogin{
		[ProtoMember(1)]
		public int month;
		[ProtoMember(2)]
		public int type;
		[ProtoMember(3)]
		public int id;
		[ProtoMember(4)]
		public int day;
		[ProtoMember(5)]
		public int type1_range;
		[ProtoMember(6)]
		public int type2_range;
		[ProtoMember(7)]
		public int guild_coin;
		[ProtoMember(8)]
		public int pvp_coin;
		[ProtoMember(9)]
		public int diamond;
		[ProtoMember(10)]
		public int ap;
		[ProtoMember(11)]
		public int gold;
		[ProtoMember(12)]
		public int sula_coin;
		[ProtoMember(13)]
		public List<string> reward;
		public static Dictionary<string, MonthLogin> items;
		
		/// <summary>
		/// A null id makes Dictionary.ContainsKey throw ArgumentNullException; an unknown non-null
		/// id returns null. The key is whatever string the table stores, and this code never builds
		/// it from month, type or id.
		/// </summary>
		public static MonthLogin create(string id){
			if(items == null){
				string data_str = string.Empty;
				string data_path = string.Empty;
				data_path = Application.persistentDataPath + "/new_data/month_login.bin.bytes";
				if(File.Exists(data_path)){
					using(FileStream file = File.OpenRead(data_path)){
						items = Serializer.Deserialize<Dictionary<string, MonthLogin>>(file);
					}
				}else{
					byte[] data = (Resources.Load("new_data/month_login.bin") as TextAsset).bytes;
					Stream stream = new MemoryStream(data);
					items = Serializer.Deserialize<Dictionary<string, MonthLogin>>(stream);
				}
			}
			return items.ContainsKey(id) ? items [id] : null;
		}
	}
}
