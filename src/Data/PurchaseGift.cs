/*
 * Holds gift purchase entries from a protobuf table, returned by integer key. The first create
 * call deserializes the whole table into the static items dictionary, using the persistentDataPath
 * copy when present and the bundled Resources asset otherwise. Later calls read only the cache.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
    [ProtoContract]
    public class PurchaseGift
    {
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public string cost;

        [ProtoMember(3)]
        public string ios_id;

        [ProtoMember(4)]
        public string name;

        [ProtoMember(5)]
        public string pic;

        /// <summary>
        /// Null until the first create call and kept for the rest of the run.
        /// </summary>
        public static Dictionary<int, PurchaseGift> items;

        public static PurchaseGift create(int id)
        {
            if (items == null)
            {
                string text = string.Empty;
                string path = string.Empty;
                path = Application.persistentDataPath + "/new_data/purchase_gift.bin.bytes";
                if (File.Exists(path))
                    using (FileStream source = File.OpenRead(path))
                    {
                        items = Serializer.Deserialize<Dictionary<int, PurchaseGift>>(source);
                    }
                else
                {
                    // Resources.Load takes the path without .bytes. If the asset is missing,
                    // textAsset is null and reading bytes throws.
                    var textAsset = Resources.Load("new_data/purchase_gift.bin") as TextAsset;
                    var bytes = textAsset.bytes;
                    Stream source = new MemoryStream(bytes);
                    items = Serializer.Deserialize<Dictionary<int, PurchaseGift>>(source);
                }
            }

            // A key absent from the table returns null.
            if (!items.ContainsKey(id)) return null;

            return items[id];
        }
    }
}
