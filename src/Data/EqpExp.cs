/*
 * Lazily loads the equipment-experience table, a protobuf-encoded dictionary keyed by int, into a
 * static cache the first time create runs, then answers lookups from that cache while items stays
 * non-null. A copy in the persistent data folder is read in preference to the packaged resource.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class EqpExp
	{
		[ProtoMember(1)]
		public int eqp_type;
		/// <summary>
		/// The six color lists have the same shape and differ only in field number, 2 through 7.
		/// Renumbering any of them stops existing binaries from decoding into the right list.
		/// </summary>
		[ProtoMember(2)]
		public List<int> color_1_exp;
		[ProtoMember(3)]
		public List<int> color_2_exp;
		[ProtoMember(4)]
		public List<int> color_3_exp;
		[ProtoMember(5)]
		public List<int> color_4_exp;
		[ProtoMember(6)]
		public List<int> color_5_exp;
		[ProtoMember(7)]
		public List<int> color_6_exp;

		public static Dictionary<int, EqpExp> items = null;

		public static EqpExp create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/eqp_exp.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, EqpExp>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/eqp_exp.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, EqpExp>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
