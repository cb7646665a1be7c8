/*
 * Holds rank rows of numeric stats from a protobuf table, fetched by integer key. The first create
 * call caches the whole table in the static items dictionary, preferring a copy under
 * persistentDataPath over the bundled Resources asset. A string indexer lets callers read a stat
 * by its field name instead of naming the field in code.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
    [ProtoContract]
    public class Rank
    {
        /// <summary>
        /// The tags 1 to 12 must match the stored table; renumbering one shifts existing values to
        /// a different field or drops them.
        /// </summary>
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public int lvl;

        [ProtoMember(3)]
        public int require_level;

        [ProtoMember(4)]
        public string item;

        [ProtoMember(5)]
        public float hp;

        [ProtoMember(6)]
        public float atk;

        [ProtoMember(7)]
        public float def1;

        [ProtoMember(8)]
        public float def2;

        [ProtoMember(9)]
        public int evade;

        [ProtoMember(10)]
        public int anti_evade;

        [ProtoMember(11)]
        public int critical;

        [ProtoMember(12)]
        public int anti_critical;

        /// <summary>
        /// Null until the first create call and never reloaded afterwards.
        /// </summary>
        public static Dictionary<int, Rank> items;

        /// <summary>
        /// Returns every numeric field as a float, converting the int fields. For example, with
        /// evade set to 15, this["evade"] gives 15f. The string field item and any unknown name,
        /// such as a misspelt key, fall to the default case and return 0, so a typo reads as a zero
        /// stat.
        /// </summary>
        public float this[string key] =>
            key switch
            {
                "id" => id,
                "lvl" => lvl,
                "require_level" => require_level,
                "hp" => hp,
                "atk" => atk,
                "def1" => def1,
                "def2" => def2,
                "evade" => evade,
                "anti_evade" => anti_evade,
                "critical" => critical,
                "anti_critical" => anti_critical,
                _ => 0,
            };

        public static Rank create(int id)
        {
            if (items == null)
            {
                string text = string.Empty;
                string path = string.Empty;
                // A file at this path takes priority over the bundled copy.
                path = Application.persistentDataPath + "/new_data/rank.bin.bytes";
                if (File.Exists(path))
                    using (FileStream source = File.OpenRead(path))
                    {
                        items = Serializer.Deserialize<Dictionary<int, Rank>>(source);
                    }
                else
                {
                    // The Resources path leaves out .bytes. If the asset is missing, textAsset is
                    // null and reading bytes throws.
                    var textAsset = Resources.Load("new_data/rank.bin") as TextAsset;
                    var bytes = textAsset.bytes;
                    Stream source = new MemoryStream(bytes);
                    items = Serializer.Deserialize<Dictionary<int, Rank>>(source);
                }
            }

            // Lookup is by the serialized dictionary key, not the id field. A missing key returns
            // null.
            if (!items.ContainsKey(id)) return null;

            return items[id];
        }
    }
}
