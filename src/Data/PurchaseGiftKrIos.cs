/*
 * Holds gift purchase entries from a protobuf table, returned by integer key. The first create
 * call caches the whole table in the static items dictionary, reading persistentDataPath first and
 * the bundled Resources asset otherwise.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
	[ProtoContract]
	public class PurchaseGiftKrIos
	{
		/// <summary>
		/// Null until first use and never reloaded afterwards.
		/// </summary>
		public static Dictionary<int, PurchaseGiftKrIos> items;

		[ProtoMember(1)]
		public int id;

		[ProtoMember(2)]
		public string cost;

		[ProtoMember(3)]
		public string ios_id;

		[ProtoMember(4)]
		public string name;

		[ProtoMember(5)]
		public string pic;

		public static PurchaseGiftKrIos create(int id)
		{
			if (PurchaseGiftKrIos.items == null)
			{
				string str = string.Empty;
				string str2 = string.Empty;
				// A file at this path takes priority over the bundled copy.
				str2 = Application.persistentDataPath + "/new_data/purchase_gift_kr_ios.bin.bytes";
				if (File.Exists(str2))
				{
					using (FileStream fileStream = File.OpenRead(str2))
					{
						PurchaseGiftKrIos.items = Serializer.Deserialize<Dictionary<int, PurchaseGiftKrIos>>(fileStream);
					}
				}
				else
				{
					// The path omits the extension. If the asset is missing, textAsset is null and
					// the next line throws.
					TextAsset textAsset = Resources.Load("new_data/purchase_gift_kr_ios.bin") as TextAsset;
					byte[] bytes = textAsset.bytes;
					Stream stream = new MemoryStream(bytes);
					PurchaseGiftKrIos.items = Serializer.Deserialize<Dictionary<int, PurchaseGiftKrIos>>(stream);
				}
			}
			// An id missing from the table returns null.
			return (!PurchaseGiftKrIos.items.ContainsKey(id)) ? null : PurchaseGiftKrIos.items[id];
		}
	}
}
