/*
 * Holds rows of a table keyed by int id, which protobuf-net loads into a static dictionary on the
 * first create call. The loader prefers a file under the persistent data path and otherwise reads
 * the bundled resource. ExtendGiftInfo.GiftDetail.extText looks rows up by ext_vip and passes name
 * through StrUtil.GetText.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using Newtonsoft.Json;

namespace Data
{
    [ProtoContract]
    public class Vip
    {
		/// <summary>
		/// Null until the first create call; create loads only while it is null, so the first table
		/// is reused.
		/// </summary>
		public static Dictionary<int, Vip> items;
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int exp;
		[ProtoMember(3)]
		public string name;
		[ProtoMember(4)]
		public string text;
		/// <summary>
		/// count starts empty, so a row with no entries reads as an empty dictionary, not null.
		/// </summary>
		[ProtoMember(5)]
		public Dictionary<string, int> count = new Dictionary<string, int>();
		[ProtoMember(6)]
		public int ap_limit;
		[ProtoMember(7)]
		public int sula_present_cd;
		[ProtoMember(8)]
		public int sula_hook_cd;
		[ProtoMember(9)]
		public float map_gold_bonus;
		[ProtoMember(10)]
		public string icon;
		[ProtoMember(11)]
		public int icon_num;
		[ProtoMember(12)]
		public int quick_clear_single;
		[ProtoMember(13)]
		public int quick_clear_all;
		[ProtoMember(14)]
		public int sponsor_max_num;
		[ProtoMember(15)]
		public float gem_success;
		[ProtoMember(16)]
		public float gem_failure;
		public static Vip create(int id)
		    {
		        if (items == null)
		        {
		            string dataFilePath = string.Empty;
		                string xlsFileName = string.Empty;
		                xlsFileName = Application.persistentDataPath + "/new_data/vip.bin.bytes";
		                if (File.Exists(xlsFileName)) {
		                    using (var file = File.OpenRead(xlsFileName))
		                    {   
		                        items = Serializer.Deserialize<Dictionary<int, Vip>>(file);
		                    }
		                } else {
		                    TextAsset ta = ResLoader.Load("new_data/vip.bin") as TextAsset;
		                    byte[] bytes = ta.bytes;
		                    Stream stream = new MemoryStream(bytes);
		                    items = Serializer.Deserialize<Dictionary<int, Vip>>(stream);
		                }
		        }
		        // Missing ids give null rather than throwing.
		        return (!items.ContainsKey(id)) ? null : items[id];
		    }
	}
}
