/*
 * Holds key and float value pairs keyed by string id. protobuf-net loads them into a static
 * dictionary on the first create call from a persistent data file or, if that file is missing,
 * from the bundled resource.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using Newtonsoft.Json;

namespace Data
{
    [ProtoContract]
    public class WorldBossScore
    {
		/// <summary>
		/// Null until the first create call; create loads only while it is null, so later calls
		/// reuse the first table.
		/// </summary>
		public static Dictionary<string, WorldBossScore> items;
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public float value;
		public static WorldBossScore create(string id)
		    {
		        if (items == null)
		        {
		            string dataFilePath = string.Empty;
		                string xlsFileName = string.Empty;
		                xlsFileName = Application.persistentDataPath + "/new_data/world_boss_score.bin.bytes";
		                if (File.Exists(xlsFileName)) {
		                    using (var file = File.OpenRead(xlsFileName))
		                    {   
		                        items = Serializer.Deserialize<Dictionary<string, WorldBossScore>>(file);
		                    }
		                } else {
		                    TextAsset ta = ResLoader.Load("new_data/world_boss_score.bin") as TextAsset;
		                    byte[] bytes = ta.bytes;
		                    Stream stream = new MemoryStream(bytes);
		                    items = Serializer.Deserialize<Dictionary<string, WorldBossScore>>(stream);
		                }
		        }
		        // Missing ids give null.
		        return (!items.ContainsKey(id)) ? null : items[id];
		    }
	}
}
