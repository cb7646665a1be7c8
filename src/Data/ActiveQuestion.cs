/*
 * Holds one question record. The first call to create loads every record into a static map keyed
 * by int id, reading the persistent data copy if it exists and the bundled resource otherwise.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class ActiveQuestion
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string text;
		[ProtoMember(3)]
		public Dictionary<int, string> ans_text = new Dictionary<int, string>();
		/// <summary>
		/// Unlike ans_text, this list has no initializer, so it stays null for a record that
		/// carries no entries.
		/// </summary>
		[ProtoMember(4)]
		public List<int> ans_correct;
		[ProtoMember(5)]
		public int time;
		public static Dictionary<int, ActiveQuestion> items;
		public static ActiveQuestion create(int id)
		{
			if (Data.ActiveQuestion.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/active_question.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.ActiveQuestion.items = Serializer.Deserialize<Dictionary<int, ActiveQuestion>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/active_question.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.ActiveQuestion.items = Serializer.Deserialize<Dictionary<int, ActiveQuestion>>(source2);
				}
			}
			if (!Data.ActiveQuestion.items.ContainsKey(id))
			{
				return null;
			}
			return Data.ActiveQuestion.items[id];
		}
	}
}
