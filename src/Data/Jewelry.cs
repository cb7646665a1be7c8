/*
 * Caches the jewelry table, filled from protobuf on the first create call, and returns the row for
 * an int key. A downloaded copy in persistent data wins over the bundled asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class Jewelry
	{
		[ProtoMember(1)]
		public int item_id;
		[ProtoMember(2)]
		public int item_type;
		[ProtoMember(3)]
		public int jew_lv;
		[ProtoMember(4)]
		public int jew_color;
		/// <summary>
		/// jew_range and jew_effect have no initializer, so they are null when a row carries no
		/// entries.
		/// </summary>
		[ProtoMember(5)]
		public List<int> jew_range;
		[ProtoMember(6)]
		public string jew_name;
		[ProtoMember(7)]
		public int jew_skill;
		[ProtoMember(8)]
		public List<float> jew_effect;
		public static Dictionary<int,Jewelry> items;
		public static Jewelry create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/jewelry.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,Jewelry>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/jewelry.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, Jewelry>>(m);
				}
			}
			// A missing key returns null; a found row is shared by all callers.
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
