/*
 * Holds one rnd_name record, an int id and a list of strings. The first call to create fills a
 * shared static map of all such records from protobuf data. It reads a file in the persistent data
 * folder when one exists and the bundled resource otherwise.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class RndName
    {
		[ProtoMember(1, IsRequired = false)]
		public int id;
		[ProtoMember(2, IsRequired = false)]
		public List<string> name;
		public static Dictionary<int, RndName> items;
		public static RndName create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "rnd_name" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, RndName>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "rnd_name" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, RndName>>(stream);
				}
			}

			// An id with no record gives null instead of throwing, so callers must check the
			// result.
			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
