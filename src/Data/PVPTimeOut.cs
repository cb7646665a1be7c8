/*
 * Holds one named float setting. The first create call loads the settings into a static map keyed
 * by string, reading the persistent data file before the bundled resource.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class PVPTimeOut
	{
		[ProtoMember(1)]
		public string key;
		[ProtoMember(2)]
		public float value;
		public static Dictionary<string, PVPTimeOut> items;
		public static PVPTimeOut create(string id)
		{
			if (Data.PVPTimeOut.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/PVP_time_out.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.PVPTimeOut.items = Serializer.Deserialize<Dictionary<string, PVPTimeOut>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/PVP_time_out.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.PVPTimeOut.items = Serializer.Deserialize<Dictionary<string, PVPTimeOut>>(source2);
				}
			}
			// A null id makes ContainsKey throw ArgumentNullException, while an unknown name
			// returns null.
			if (!Data.PVPTimeOut.items.ContainsKey(id))
			{
				return null;
			}
			return Data.PVPTimeOut.items[id];
		}
	}
}
