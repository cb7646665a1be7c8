/*
 * Holds one skill_cost row, with active and passive cost lists and book counts, and keeps all rows
 * in a static map that create fills from protobuf data on its first call. Later calls skip loading
 * and only look up the id, returning null when it is absent.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class SkillCost
    {
		[ProtoMember(1, IsRequired = false)]
		public int skill_lv;
		[ProtoMember(2, IsRequired = false)]
		public List<int> active_skill_cost;
		[ProtoMember(3, IsRequired = false)]
		public List<int> passive_skill_cost;
		[ProtoMember(4, IsRequired = false)]
		public int active_skill_book;
		[ProtoMember(5, IsRequired = false)]
		public int passive_skill_book;
		public static Dictionary<int, SkillCost> items;
		public static SkillCost create(int id)
		{
			if(items == null) {
				string content = string.Empty;
				string filepath = string.Empty;
				// A file under persistentDataPath is preferred. The bundled resource is read only
				// when that file does not exist.
				filepath  = UnityEngine.Application.persistentDataPath + "/new_data/" + "skill_cost" + ".bin.bytes";
				if(System.IO.File.Exists(filepath)) {
					using (var file = System.IO.File.OpenRead(filepath))
						items = ProtoBuf.Serializer.Deserialize<Dictionary<int, SkillCost>>(file);
				}
				else {
					byte[] byteArray = (UnityEngine.Resources.Load("new_data/" + "skill_cost" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
					items = ProtoBuf.Serializer.Deserialize<Dictionary<int, SkillCost>>(stream);
				}
			}

			return items.ContainsKey(id) ? items[id] : null;
		}
    }
}
