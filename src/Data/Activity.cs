/*
 * Holds one activity record. The first call to create loads the full table into the static items
 * map, from the persistent data copy if it exists or the bundled resource if not. It then returns
 * the entry for an id, or null.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Data
{
	[ProtoContract]
	public class Activity
	{
		[ProtoMember(1)]
		public int id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public string ui;
		[ProtoMember(4)]
		public string banner;
		[ProtoMember(5)]
		public string content;
		public static Dictionary<int, Activity> items;
		public static Activity create(int id)
		{
			// Loading runs only while items is null, so a file written to the persistent path
			// after the first lookup goes unread.
			if (Data.Activity.items == null)
			{
				string text = string.Empty;
				text = Application.persistentDataPath + "/new_data/activity.bin.bytes";
				if (File.Exists(text))
				{
					using (FileStream source = File.OpenRead(text))
					{
						Data.Activity.items = Serializer.Deserialize<Dictionary<int, Activity>>(source);
					}
				}
				else
				{
					byte[] bytes = (Resources.Load("new_data/activity.bin") as TextAsset).bytes;
					Stream source2 = new MemoryStream(bytes);
					Data.Activity.items = Serializer.Deserialize<Dictionary<int, Activity>>(source2);
				}
			}
			if (!Data.Activity.items.ContainsKey(id))
			{
				return null;
			}
			return Data.Activity.items[id];
		}
	}
}
