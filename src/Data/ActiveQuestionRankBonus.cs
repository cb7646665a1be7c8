/*
 * Holds one reward row, and the first call to create loads the whole table into a static map keyed
 * by int. The loader checks the persistent data path first and falls back to the bundled resource.
 * Every lookup after that is answered from memory, and ids absent from the table return null.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class ActiveQuestionRankBonus
	{
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int min;
		[ProtoMember(3)]
		public int max;
		[ProtoMember(4)]
		public int guild_coin;
		[ProtoMember(5)]
		public int pvp_coin;
		[ProtoMember(6)]
		public int jewel;
		[ProtoMember(7)]
		public int ap;
		[ProtoMember(8)]
		public int gold;
		[ProtoMember(9)]
		public int sula_coin;
		/// <summary>
		/// The three collection fields start empty, so a row without entries reads as an empty
		/// collection, not null.
		/// </summary>
		[ProtoMember(10)]
		public Dictionary<int, int> hero_list = new Dictionary<int, int>();
		[ProtoMember(11)]
		public Dictionary<int, List<int>> item_list = new Dictionary<int, List<int>>();
		[ProtoMember(12)]
		public Dictionary<int, int> eqp_list = new Dictionary<int, int>();
		public static Dictionary<int, ActiveQuestionRankBonus> items;
		public static ActiveQuestionRankBonus create(int id)
		{
			if (Data.ActiveQuestionRankBonus.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/active_question_rank_bonus.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.ActiveQuestionRankBonus.items = Serializer.Deserialize<Dictionary<int, ActiveQuestionRankBonus>>(source);
					}
				}
				else
				{
					// Resources.Load takes the path without the final .bytes extension, which is
					// why this name differs from the file checked above.
					byte[] bytes = (Resources.Load("new_data/active_question_rank_bonus.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.ActiveQuestionRankBonus.items = Serializer.Deserialize<Dictionary<int, ActiveQuestionRankBonus>>(source2);
				}
			}
			if (!Data.ActiveQuestionRankBonus.items.ContainsKey(id))
			{
				return null;
			}
			return Data.ActiveQuestionRankBonus.items[id];
		}
	}
}
