/*
 * Holds fund purchase entries from a protobuf table, returned by integer key. The first create
 * call loads the whole table into the static items dictionary, preferring a copy under
 * persistentDataPath over the bundled Resources asset. Every later call reads that cache.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
    [ProtoContract]
    public class PurchaseFund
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
        /// Null until the first create call and never refreshed afterwards.
        /// </summary>
        public static Dictionary<int, PurchaseFund> items;

        public static PurchaseFund create(int id)
        {
            if (items == null)
            {
                string text = string.Empty;
                string path = string.Empty;
                path = Application.persistentDataPath + "/new_data/purchase_fund.bin.bytes";
                if (File.Exists(path))
                    using (FileStream source = File.OpenRead(path))
                    {
                        items = Serializer.Deserialize<Dictionary<int, PurchaseFund>>(source);
                    }
                else
                {
                    // The Resources path has no extension; it refers to purchase_fund.bin.bytes. A
                    // missing asset leaves textAsset null, and reading bytes then throws.
                    var textAsset = Resources.Load("new_data/purchase_fund.bin") as TextAsset;
                    var bytes = textAsset.bytes;
                    Stream source = new MemoryStream(bytes);
                    items = Serializer.Deserialize<Dictionary<int, PurchaseFund>>(source);
                }
            }

            // A key absent from the table returns null.
            if (!items.ContainsKey(id)) return null;

            return items[id];
        }
    }
}
