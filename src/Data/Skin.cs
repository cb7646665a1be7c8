/*
 * Describes a skin record that ties a skin id to a card id, a star requirement, a name, a
 * description and a resource id. create decodes the full skin table into items once, then serves
 * lookups by int id and yields null for unknown ids.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Data
{
    [ProtoContract]
    public class Skin
    {
        [ProtoMember(1, IsRequired = false)]
        public int skin_id;
        [ProtoMember(2, IsRequired = false)]
        public int card_id;
        [ProtoMember(3, IsRequired = false)]
        public int star_require;
        [ProtoMember(4, IsRequired = false)]
        public string skin_name;
        [ProtoMember(5, IsRequired = false)]
        public string skin_desc;
        [ProtoMember(6, IsRequired = false)]
        public int resource_id;
        public static Dictionary<int, Skin> items;
        public static Skin create(int id)
        {
            if (items == null)
            {
                string content = string.Empty;
                string filepath = string.Empty;
                filepath = UnityEngine.Application.persistentDataPath + "/new_data/" + "skin" + ".bin.bytes";
                if (System.IO.File.Exists(filepath))
                {
                    using (var file = System.IO.File.OpenRead(filepath))
                        items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Skin>>(file);
                }
                else
                {
                    // The bundled copy is fetched through ResLoader.Load rather than
                    // Resources.Load, with the same extension-less path, and the result is cast to
                    // TextAsset to reach its bytes.
                    byte[] byteArray = (ResLoader.Load("new_data/" + "skin" + ".bin") as UnityEngine.TextAsset).bytes;
                    System.IO.Stream stream = new System.IO.MemoryStream(byteArray);
                    items = ProtoBuf.Serializer.Deserialize<Dictionary<int, Skin>>(stream);
                }
            }

            return items.ContainsKey(id) ? items[id] : null;
        }
    }
}
