/*
 * Holds rank item rows from a protobuf table, returned by integer key. The first create call loads
 * the whole table into the static items dictionary, reading persistentDataPath first and the
 * bundled Resources asset otherwise, and every later call uses that cache.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
    [ProtoContract]
    public class RankItem
    {
        /// <summary>
        /// These ProtoMember tags have to match the stored rank_item table. Changing one makes the
        /// existing file's value miss this field.
        /// </summary>
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public string name;

        [ProtoMember(3)]
        public string desc;

        [ProtoMember(4)]
        public List<int> part1;

        [ProtoMember(5)]
        public List<int> part2;

        [ProtoMember(6)]
        public List<int> part3;

        [ProtoMember(7)]
        public List<int> part4;

        [ProtoMember(8)]
        public int gold;

        [ProtoMember(9)]
        public int pic;

        /// <summary>
        /// Null until the first create call and never refreshed afterwards.
        /// </summary>
        public static Dictionary<int, RankItem> items;

        public static RankItem create(int id)
        {
            if (items == null)
            {
                string text = string.Empty;
                string path = string.Empty;
                // When this file exists, it is used in place of the bundled asset.
                path = Application.persistentDataPath + "/new_data/rank_item.bin.bytes";
                if (File.Exists(path))
                    using (FileStream source = File.OpenRead(path))
                    {
                        items = Serializer.Deserialize<Dictionary<int, RankItem>>(source);
                    }
                else
                {
                    // Resources paths drop the extension. If the asset is missing, textAsset is
                    // null and the next line throws.
                    var textAsset = Resources.Load("new_data/rank_item.bin") as TextAsset;
                    var bytes = textAsset.bytes;
                    Stream source = new MemoryStream(bytes);
                    items = Serializer.Deserialize<Dictionary<int, RankItem>>(source);
                }
            }

            // A key absent from the table returns null instead of throwing.
            if (!items.ContainsKey(id)) return null;

            return items[id];
        }
    }
}
