/*
 * Describes one map row and keeps all rows in a static dictionary keyed by string id, which
 * protobuf-net fills on the first create call. Each row holds three reward boxes. Each box is made
 * of ap, diamond and gold amounts plus card, item and equipment dictionaries from int to int.
 * Loading prefers a file under the persistent data path and falls back to the bundled resource.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using Newtonsoft.Json;

namespace Data
{
    [ProtoContract]
    public class TuituMapinfo
    {
		/// <summary>
		/// Null until the first create call; create loads only while it is null, so later calls
		/// reuse the first table.
		/// </summary>
		public static Dictionary<string, TuituMapinfo> items;
		/// <summary>
		/// The ProtoMember numbers are the tags stored in the binary file, so renumbering a field
		/// makes existing files fill the wrong member.
		/// </summary>
		[ProtoMember(1)]
		public int map_id;
		[ProtoMember(2)]
		public int type_id;
		[ProtoMember(3)]
		public string map_name;
		[ProtoMember(4)]
		public int stage_num;
		[ProtoMember(5)]
		public string map_pic;
		[ProtoMember(6)]
		public int unlock_lv;
		[ProtoMember(7)]
		public int ap_box1;
		[ProtoMember(8)]
		public int diamond_box1;
		[ProtoMember(9)]
		public int gold_box1;
		[ProtoMember(10)]
		public Dictionary<int, int> card_box1 = new Dictionary<int, int>();
		[ProtoMember(11)]
		public Dictionary<int, int> item_box1 = new Dictionary<int, int>();
		[ProtoMember(12)]
		public Dictionary<int, int> eqp_box1 = new Dictionary<int, int>();
		[ProtoMember(13)]
		public int ap_box2;
		[ProtoMember(14)]
		public int diamond_box2;
		[ProtoMember(15)]
		public int gold_box2;
		[ProtoMember(16)]
		public Dictionary<int, int> card_box2 = new Dictionary<int, int>();
		[ProtoMember(17)]
		public Dictionary<int, int> item_box2 = new Dictionary<int, int>();
		[ProtoMember(18)]
		public Dictionary<int, int> eqp_box2 = new Dictionary<int, int>();
		[ProtoMember(19)]
		public int ap_box3;
		[ProtoMember(20)]
		public int diamond_box3;
		[ProtoMember(21)]
		public int gold_box3;
		[ProtoMember(22)]
		public Dictionary<int, int> card_box3 = new Dictionary<int, int>();
		[ProtoMember(23)]
		public Dictionary<int, int> item_box3 = new Dictionary<int, int>();
		[ProtoMember(24)]
		public Dictionary<int, int> eqp_box3 = new Dictionary<int, int>();
		[ProtoMember(25)]
		public string map_desc;
		public static TuituMapinfo create(string id = "")
		    {
		        if (items == null)
		        {
		            string dataFilePath = string.Empty;
		                string xlsFileName = string.Empty;
		                xlsFileName = Application.persistentDataPath + "/new_data/tuitu_mapinfo.bin.bytes";
		                // A file present at the persistent path takes precedence over the bundled
		                // resource of the same table.
		                if (File.Exists(xlsFileName)) {
		                    using (var file = File.OpenRead(xlsFileName))
		                    {   
		                        items = Serializer.Deserialize<Dictionary<string, TuituMapinfo>>(file);
		                    }
		                } else {
		                    TextAsset ta = ResLoader.Load("new_data/tuitu_mapinfo.bin") as TextAsset;
		                    byte[] bytes = ta.bytes;
		                    Stream stream = new MemoryStream(bytes);
		                    items = Serializer.Deserialize<Dictionary<string, TuituMapinfo>>(stream);
		                }
		        }
		        // Unknown ids give null, so callers must check before reading fields.
		        return (!items.ContainsKey(id)) ? null : items[id];
		    }
	}
}
