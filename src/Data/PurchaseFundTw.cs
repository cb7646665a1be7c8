/*
 * Holds fund purchase entries from their own protobuf table, looked up by integer key. The first
 * create call fills the static items cache from persistentDataPath when the file is there,
 * otherwise from the bundled Resources asset. Every later call only reads the cache.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
    [ProtoContract]
    public class PurchaseFundTw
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
        /// Shared by all callers, null until first use, and not reloaded if the file on disk
        /// changes.
        /// </summary>
        public static Dictionary<int, PurchaseFundTw> items;

        public static PurchaseFundTw create(int id)
        {
            if (items == null)
            {
                string text = string.Empty;
                string path = string.Empty;
                path = Application.persistentDataPath + "/new_data/purchase_fund_tw.bin.bytes";
                if (File.Exists(path))
                    using (FileStream source = File.OpenRead(path))
                    {
                        items = Serializer.Deserialize<Dictionary<int, PurchaseFundTw>>(source);
                    }
                else
                {
                    // The extension is left out of the Resources path. If this asset is also
                    // missing, textAsset is null and the next line throws.
                    var textAsset = Resources.Load("new_data/purchase_fund_tw.bin") as TextAsset;
                    var bytes = textAsset.bytes;
                    Stream source = new MemoryStream(bytes);
                    items = Serializer.Deserialize<Dictionary<int, PurchaseFundTw>>(source);
                }
            }

            // Keys come from the serialized dictionary, and a missing key returns null.
            if (!items.ContainsKey(id)) return null;

            return items[id];
        }
    }
}
