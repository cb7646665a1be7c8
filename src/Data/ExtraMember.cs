/*
 * Returns rows of the extra-member table by integer key, loading the complete protobuf table into
 * the static items dictionary when create is first called. The persistent data file, when present,
 * is read instead of the packaged resource. Its FileStream is disposed as soon as deserialization
 * ends.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.IO;

namespace Data
{
	[ProtoContract]
	public class ExtraMember
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int member;
		/// <summary>
		/// 总共人数
		/// </summary>
		[ProtoMember(3)]
		public int member_total;
		/// <summary>
		/// 消耗
		/// </summary>
		[ProtoMember(4)]
		public List<int> cost;
		/// <summary>
		/// 所需主城等级
		/// </summary>
		[ProtoMember(5)]
		public int requiredGuildLv;

		public static Dictionary<int, ExtraMember> items = null;

		public static ExtraMember create(int id)
		{
			if (null == items)
			{
				string path = string.Empty;
				string content = string.Empty;
				path = Application.persistentDataPath + "/new_data/extraMember.bin.bytes";
				if (File.Exists(path))
				{
					using (FileStream file = File.OpenRead(path))
					{
						items = Serializer.Deserialize<Dictionary<int, ExtraMember>>(file);
					}
				}
				else
				{
					var bytes = (Resources.Load("new_data/extraMember.bin") as TextAsset).bytes;
					var stream = new MemoryStream(bytes);
					items = Serializer.Deserialize<Dictionary<int, ExtraMember>>(stream);
				}
			}
			if (!items.ContainsKey(id))
				return null;
			return items[id];
		}

	}
}
