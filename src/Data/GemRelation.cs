/*
 * Provides gem relation rows keyed by string, decoding the protobuf table once into items on the
 * first create call and answering later lookups from memory.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class GemRelation
	{
		/// <summary>
		/// attacker and defender are ints stored inside the record. create matches only the string
		/// dictionary key and never searches by these fields.
		/// </summary>
		[ProtoMember(1)]
		public int attacker;
		[ProtoMember(2)]
		public int defender;
		[ProtoMember(3)]
		public int value_const;
		[ProtoMember(4)]
		public int value_adjust;

		public static Dictionary<string, GemRelation> items = null;

		public static GemRelation create(string id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/gem_relation.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<string, GemRelation>>(file);
					}
				}
				else
				{
					var bytes = (ResLoader.Load("new_data/gem_relation.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<string, GemRelation>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
