/*
 * Holds rank name rows from a protobuf table, returned by integer key. The first create call
 * caches the whole table in the static items dictionary, preferring the persistentDataPath copy
 * over the bundled Resources asset, and later calls read only the cache.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
    [ProtoContract]
    public class RankName
    {
        [ProtoMember(1)]
        public int lvl;

        [ProtoMember(2)]
        public string name;

        [ProtoMember(3)]
        public int rank_lv;

        [ProtoMember(4)]
        public int rank_item_lv;

        /// <summary>
        /// Null until the first create call and kept for the rest of the run.
        /// </summary>
        public static Dictionary<int, RankName> items;

        /// <summary>
        /// The argument is matched against the dictionary keys stored in the file; the lvl field is
        /// never checked against it.
        /// </summary>
        public static RankName create(int id)
        {
            if (items == null)
            {
                string text = string.Empty;
                string path = string.Empty;
                // A file at this path overrides the bundled copy.
                path = Application.persistentDataPath + "/new_data/rank_name.bin.bytes";
                if (File.Exists(path))
                    using (FileStream source = File.OpenRead(path))
                    {
                        items = Serializer.Deserialize<Dictionary<int, RankName>>(source);
                    }
                else
                {
                    // The extension is left out of the Resources path. A missing asset leaves
                    // textAsset null, and reading bytes then throws.
                    var textAsset = Resources.Load("new_data/rank_name.bin") as TextAsset;
                    var bytes = textAsset.bytes;
                    Stream source = new MemoryStream(bytes);
                    items = Serializer.Deserialize<Dictionary<int, RankName>>(source);
                }
            }

            // A key absent from the table returns null.
            if (!items.ContainsKey(id)) return null;

            return items[id];
        }
    }
}
