/*
 * Describes one stage row and keeps all rows in a static dictionary keyed by string id. The first
 * create call fills it with protobuf-net from a file under the persistent data path, or from the
 * bundled resource when that file is absent. Later calls only look up the cache. Rows mix plain
 * values, id lists and keyed dictionaries of lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using Newtonsoft.Json;

namespace Data
{
    [ProtoContract]
    public class TuituStageinfo
    {
		/// <summary>
		/// Null until the first create call; create loads only while it is null, so every later
		/// call reuses the first table.
		/// </summary>
		public static Dictionary<string, TuituStageinfo> items;
		/// <summary>
		/// ProtoMember numbers are the tags in the data file; changing one breaks reading of
		/// existing files.
		/// </summary>
		[ProtoMember(1)]
		public int map_id;
		[ProtoMember(2)]
		public int type_id;
		[ProtoMember(3)]
		public int stage_id;
		[ProtoMember(4)]
		public string stage_name;
		[ProtoMember(5)]
		public int unlock_lv;
		[ProtoMember(6)]
		public int stage_type;
		[ProtoMember(7)]
		public int times;
		[ProtoMember(8)]
		public int ap;
		/// <summary>
		/// List fields have no initializer, so a row stored with no entries for one can leave it
		/// null, while the initialized dictionaries stay empty instead.
		/// </summary>
		[ProtoMember(9)]
		public List<int> card_display;
		[ProtoMember(10)]
		public List<int> item_display;
		[ProtoMember(11)]
		public List<int> eqp_display;
		[ProtoMember(12)]
		public int player_exp;
		[ProtoMember(13)]
		public List<int> gold;
		[ProtoMember(14)]
		public int offset;
		[ProtoMember(15)]
		public List<int> index_start;
		[ProtoMember(16)]
		public List<int> index_end;
		[ProtoMember(17)]
		public List<int> index_fail;
		[ProtoMember(18)]
		public string back_ground;
		[ProtoMember(19)]
		public float size;
		[ProtoMember(20)]
		public string stage_desc;
		[ProtoMember(21)]
		public int count_down;
		[ProtoMember(22)]
		public Dictionary<int, List<int>> guildExp = new Dictionary<int, List<int>>();
		[ProtoMember(23)]
		public Dictionary<int, List<int>> guildCoin = new Dictionary<int, List<int>>();
		[ProtoMember(24)]
		public int contribution;
		[ProtoMember(25)]
		public int sula_coin;
		[ProtoMember(26)]
		public int gold_on_hook;
		[ProtoMember(27)]
		public int sula_coin_on_hook;
		[ProtoMember(28)]
		public Dictionary<string, List<float>> gold_influence = new Dictionary<string, List<float>>();
		[ProtoMember(29)]
		public List<string> ringout;
		[ProtoMember(30)]
		public List<int> other_item_display;
		[ProtoMember(31)]
		public int rec_lv;
		[ProtoMember(32)]
		public int battle;
		[ProtoMember(33)]
		public List<int> unlock_stage;
		[ProtoMember(34)]
		public Dictionary<int, List<int>> team = new Dictionary<int, List<int>>();
		[ProtoMember(35)]
		public int boss_hp;
		[ProtoMember(36)]
		public Dictionary<int, List<float>> bp_bonus = new Dictionary<int, List<float>>();
		public static TuituStageinfo create(string id = "")
		    {
		        if (items == null)
		        {
		            string dataFilePath = string.Empty;
		                string xlsFileName = string.Empty;
		                xlsFileName = Application.persistentDataPath + "/new_data/tuitu_stageinfo.bin.bytes";
		                // The persistent path copy takes precedence over the bundled resource.
		                if (File.Exists(xlsFileName)) {
		                    using (var file = File.OpenRead(xlsFileName))
		                    {   
		                        items = Serializer.Deserialize<Dictionary<string, TuituStageinfo>>(file);
		                    }
		                } else {
		                    TextAsset ta = ResLoader.Load("new_data/tuitu_stageinfo.bin") as TextAsset;
		                    byte[] bytes = ta.bytes;
		                    Stream stream = new MemoryStream(bytes);
		                    items = Serializer.Deserialize<Dictionary<string, TuituStageinfo>>(stream);
		                }
		        }
		        // Unknown ids give null rather than an exception.
		        return (!items.ContainsKey(id)) ? null : items[id];
		    }
	}
}
