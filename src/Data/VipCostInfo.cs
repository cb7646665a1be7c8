/*
 * Holds a key, a description and a cost list per row, keyed by string id in a static dictionary.
 * protobuf-net fills it on the first create call from the persistent data file or, failing that,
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
    public class VipCostInfo
    {
		/// <summary>
		/// Null until the first create call; create loads only while it is null.
		/// </summary>
		public static Dictionary<string, VipCostInfo> items;
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public string desc;
		/// <summary>
		/// Has no initializer, so it can be null for a row stored with no costs.
		/// </summary>
		[ProtoMember(3)]
		public List<int> cost;
		public static VipCostInfo create(string id)
		    {
		        if (items == null)
		        {
		            string dataFilePath = string.Empty;
		                string xlsFileName = string.Empty;
		                xlsFileName = Application.persistentDataPath + "/new_data/vip_cost_info.bin.bytes";
		                if (File.Exists(xlsFileName)) {
		                    using (var file = File.OpenRead(xlsFileName))
		                    {   
		                        items = Serializer.Deserialize<Dictionary<string, VipCostInfo>>(file);
		                    }
		                } else {
		                    TextAsset ta = ResLoader.Load("new_data/vip_cost_info.bin") as TextAsset;
		                    byte[] bytes = ta.bytes;
		                    Stream stream = new MemoryStream(bytes);
		                    items = Serializer.Deserialize<Dictionary<string, VipCostInfo>>(stream);
		                }
		        }
		        return (!items.ContainsKey(id)) ? null : items[id];
		    }
	}
}
