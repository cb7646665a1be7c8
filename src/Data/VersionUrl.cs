/*
 * Holds name and url pairs keyed by int id. protobuf-net loads them into a static dictionary on
 * the first create call, from a persistent data file or, when that file is missing, from the
 * bundled resource.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using Newtonsoft.Json;

namespace Data
{
    [ProtoContract]
    public class VersionUrl
    {
		/// <summary>
		/// Null until the first create call, which loads only while it is null.
		/// </summary>
		public static Dictionary<int, VersionUrl> items;
		[ProtoMember(1)]
		public string name;
		[ProtoMember(2)]
		public string url;
		public static VersionUrl create(int id)
		    {
		        if (items == null)
		        {
		            string dataFilePath = string.Empty;
		                string xlsFileName = string.Empty;
		                xlsFileName = Application.persistentDataPath + "/new_data/version_url.bin.bytes";
		                if (File.Exists(xlsFileName)) {
		                    using (var file = File.OpenRead(xlsFileName))
		                    {   
		                        items = Serializer.Deserialize<Dictionary<int, VersionUrl>>(file);
		                    }
		                } else {
		                    TextAsset ta = ResLoader.Load("new_data/version_url.bin") as TextAsset;
		                    byte[] bytes = ta.bytes;
		                    Stream stream = new MemoryStream(bytes);
		                    items = Serializer.Deserialize<Dictionary<int, VersionUrl>>(stream);
		                }
		        }
		        // Ids absent from the table give null.
		        return (!items.ContainsKey(id)) ? null : items[id];
		    }
	}
}
