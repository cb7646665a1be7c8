/*
 * Holds per-level attribute values, loaded lazily into a static map keyed by int in the same way
 * as the other tables. It adds a string indexer that reads one numeric attribute by its field
 * name. Names map to case numbers through a table built on first use.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class BaseAttribute
	{
		[ProtoMember(1)]
		public int creature_lv;
		[ProtoMember(2)]
		public float hp;
		[ProtoMember(3)]
		public float dmg;
		[ProtoMember(4)]
		public float atk;
		[ProtoMember(5)]
		public float def1;
		[ProtoMember(6)]
		public float def2;
		[ProtoMember(7)]
		public List<int> exp;
		public static Dictionary<int, BaseAttribute> items;
		/// <summary>
		/// Name-to-case table for the indexer; it is built once and then shared by all instances.
		/// </summary>
		private static Dictionary<string, int> cov;
		public static BaseAttribute create(int id)
		{
			if (Data.BaseAttribute.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/base_attribute.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.BaseAttribute.items = Serializer.Deserialize<Dictionary<int, BaseAttribute>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/base_attribute.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.BaseAttribute.items = Serializer.Deserialize<Dictionary<int, BaseAttribute>>(source2);
				}
			}
			if (!Data.BaseAttribute.items.ContainsKey(id))
			{
				return null;
			}
			return Data.BaseAttribute.items[id];
		}
		public float this[string key]
		{
			get
			{
				string text = key;
				// A null key, a name missing from the table, and exp (a list left out of the
				// table) all fall through to 0f.
				if (text != null)
				{
					if (Data.BaseAttribute.cov == null)
					{
						Dictionary<string, int> dictionary = new Dictionary<string, int>(6);
						dictionary.Add("creature_lv", 0);
						dictionary.Add("hp", 1);
						dictionary.Add("dmg", 2);
						dictionary.Add("atk", 3);
						dictionary.Add("def1", 4);
						dictionary.Add("def2", 5);
						Data.BaseAttribute.cov = dictionary;
					}
					int num;
					if (Data.BaseAttribute.cov.TryGetValue(text, out num))
					{
						switch (num)
						{
						case 0:
							// creature_lv is an int and is widened to float here; for example, the
							// key "def1" maps to 4 and returns def1.
							return this.creature_lv;
						case 1:
							return this.hp;
						case 2:
							return this.dmg;
						case 3:
							return this.atk;
						case 4:
							return this.def1;
						case 5:
							return this.def2;
						}
					}
				}
				return 0f;
			}
		}
	}
}
