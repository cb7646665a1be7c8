/*
 * Holds one card exchange entry. The first create call loads every entry into a static map keyed
 * by int, preferring the file under the persistent data path over the bundled resource.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class CardExchangeItem
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public int exchange_card_id;
		[ProtoMember(4)]
		public string description;
		[ProtoMember(5)]
		public int required_color;
		[ProtoMember(6)]
		public int required_count;
		public static Dictionary<int, CardExchangeItem> items;
		public static CardExchangeItem create(int id)
		{
			if (Data.CardExchangeItem.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/card_exchange_item.bin.bytes";
				if (File.Exists(text))
				{
					// The using block closes the file as soon as the table has been deserialized,
					// since the whole table is held in memory afterwards.
					using (FileStream source = File.OpenRead(text))
					{
						Data.CardExchangeItem.items = Serializer.Deserialize<Dictionary<int, CardExchangeItem>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/card_exchange_item.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.CardExchangeItem.items = Serializer.Deserialize<Dictionary<int, CardExchangeItem>>(source2);
				}
			}
			if (!Data.CardExchangeItem.items.ContainsKey(id))
			{
				return null;
			}
			return Data.CardExchangeItem.items[id];
		}
	}
}
