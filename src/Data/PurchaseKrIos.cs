/*
 * Holds purchase entries from a protobuf table, with the same eleven tagged fields as Purchase,
 * returned by integer key. The first create call caches the whole table in the static items
 * dictionary, reading persistentDataPath first and the bundled Resources asset otherwise.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
	[ProtoContract]
	public class PurchaseKrIos
	{
		/// <summary>
		/// Null until first use and never reloaded afterwards.
		/// </summary>
		public static Dictionary<int, PurchaseKrIos> items;

		/// <summary>
		/// Tags 1 to 11 must keep matching the stored table, or existing values land in the wrong
		/// field or are skipped.
		/// </summary>
		[ProtoMember(1)]
		public int ID;

		[ProtoMember(2)]
		public string name;

		[ProtoMember(3)]
		public string pic_main;

		[ProtoMember(4)]
		public List<string> pic_attach;

		[ProtoMember(5)]
		public string cost;

		[ProtoMember(6)]
		public int diamond_gain;

		[ProtoMember(7)]
		public List<int> diamond_present;

		[ProtoMember(8)]
		public int item_type;

		[ProtoMember(9)]
		public List<int> type_data;

		[ProtoMember(10)]
		public string voice;

		[ProtoMember(11)]
		public string ios_id;

		public static PurchaseKrIos create(int id)
		{
			if (PurchaseKrIos.items == null)
			{
				string str = string.Empty;
				string str2 = string.Empty;
				// A file at this path takes priority over the bundled copy.
				str2 = Application.persistentDataPath + "/new_data/purchase_kr_ios.bin.bytes";
				if (File.Exists(str2))
				{
					using (FileStream fileStream = File.OpenRead(str2))
					{
						PurchaseKrIos.items = Serializer.Deserialize<Dictionary<int, PurchaseKrIos>>(fileStream);
					}
				}
				else
				{
					// The path omits the extension. If the asset is missing, textAsset is null and
					// the next line throws.
					TextAsset textAsset = Resources.Load("new_data/purchase_kr_ios.bin") as TextAsset;
					byte[] bytes = textAsset.bytes;
					Stream stream = new MemoryStream(bytes);
					PurchaseKrIos.items = Serializer.Deserialize<Dictionary<int, PurchaseKrIos>>(stream);
				}
			}
			// Looks up by the dictionary key, not by ID. A missing key returns null.
			return (!PurchaseKrIos.items.ContainsKey(id)) ? null : PurchaseKrIos.items[id];
		}
	}
}
