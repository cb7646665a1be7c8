/*
 * Describes one enemy row of a table and keeps every row in a static dictionary keyed by string
 * id. The first create call loads the table with protobuf-net, preferring a file under the
 * persistent data path and falling back to the bundled resource. Later calls only look up the
 * cache.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using Newtonsoft.Json;

namespace Data
{
    [ProtoContract]
    public class TuituEnemyinfo
    {
		/// <summary>
		/// Null until the first create call; create loads only while this is null, so later calls
		/// reuse the first table.
		/// </summary>
		public static Dictionary<string, TuituEnemyinfo> items;
		[ProtoMember(1)]
		public int map_id;
		[ProtoMember(2)]
		public int type_id;
		[ProtoMember(3)]
		public int stage_id;
		[ProtoMember(4)]
		public int round;
		[ProtoMember(5)]
		public Dictionary<int, List<int>> enemy = new Dictionary<int, List<int>>();
		[ProtoMember(6)]
		public Dictionary<string, float> percent = new Dictionary<string, float>();
		public static TuituEnemyinfo create(string id)
		    {
		        if (items == null)
		        {
		            string dataFilePath = string.Empty;
		                string xlsFileName = string.Empty;
		                xlsFileName = Application.persistentDataPath + "/new_data/tuitu_enemyinfo.bin.bytes";
		                if (File.Exists(xlsFileName)) {
		                    using (var file = File.OpenRead(xlsFileName))
		                    {   
		                        items = Serializer.Deserialize<Dictionary<string, TuituEnemyinfo>>(file);
		                    }
		                } else {
		                    TextAsset ta = ResLoader.Load("new_data/tuitu_enemyinfo.bin") as TextAsset;
		                    byte[] bytes = ta.bytes;
		                    Stream stream = new MemoryStream(bytes);
		                    items = Serializer.Deserialize<Dictionary<string, TuituEnemyinfo>>(stream);
		                }
		        }
		        // An unknown id gives null instead of an exception.
		        return (!items.ContainsKey(id)) ? null : items[id];
		    }
	}
}
