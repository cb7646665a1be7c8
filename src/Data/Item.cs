/*
 * Deserializes the item table on the first create call into a static int-keyed cache, reading the
 * persistent data file when present and the Resources asset otherwise. Later calls return the
 * cached row or null.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class Item
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public string desc;
		/// <summary>
		/// card, eqp and item start as empty maps, so rows without them read back empty. random1,
		/// random2 and choose_card have no initializer and stay null when a row has no entries.
		/// </summary>
		[ProtoMember(4)]
		public Dictionary<int, int> card = new Dictionary<int, int>();
		[ProtoMember(5)]
		public Dictionary<int, int> eqp = new Dictionary<int, int>();
		[ProtoMember(6)]
		public Dictionary<int, int> item = new Dictionary<int, int>();
		[ProtoMember(7)]
		public List<int> random1;
		[ProtoMember(8)]
		public List<int> random2;
		[ProtoMember(9)]
		public int random3;
		[ProtoMember(10)]
		public int gold;
		[ProtoMember(11)]
		public int diamond;
		[ProtoMember(12)]
		public int ap;
		[ProtoMember(13)]
		public int sold;
		[ProtoMember(14)]
		public int color_id;
		[ProtoMember(15)]
		public int use;
		[ProtoMember(16)]
		public List<int> choose_card;
		/// <summary>
		/// Holds every row of the table and is separate from the per-row item field above.
		/// </summary>
		public static Dictionary<int,Item> items;
		public static Item create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/item.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,Item>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/item.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, Item>>(m);
				}
			}
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
