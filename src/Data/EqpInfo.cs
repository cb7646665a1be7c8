/*
 * Looks up equipment info records by integer id from a protobuf-encoded table. The first create
 * call reads the whole table and caches it in items. Later calls touch neither the disk nor
 * resources while items stays non-null.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class EqpInfo
	{
		[ProtoMember(1)]
		public int eqp_id;
		[ProtoMember(2)]
		public int eqp_color;
		[ProtoMember(3)]
		public int eqp_lv;
		[ProtoMember(4)]
		public int class_type;
		[ProtoMember(5)]
		public int eqp_type1;
		[ProtoMember(6)]
		public int eqp_type2;
		[ProtoMember(7)]
		public string type_name;
		[ProtoMember(8)]
		public string eqp_name;
		[ProtoMember(9)]
		public int eqp_desc;
		[ProtoMember(10)]
		public int eqp_pic;
		[ProtoMember(11)]
		public int eqp_exp_supply;

		public static Dictionary<int, EqpInfo> items = null;

		public static EqpInfo create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				// Resources.Load paths leave out the file extension, which is why the fallback
				// path below lacks the .bytes suffix used for the disk file.
				path = Application.persistentDataPath + "/new_data/eqp_info.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, EqpInfo>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/eqp_info.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, EqpInfo>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
