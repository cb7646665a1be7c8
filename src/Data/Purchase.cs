/*
 * Holds purchase entries from a protobuf table and returns them by integer key. The first create
 * call fills the shared static items dictionary from a copy under persistentDataPath if one
 * exists, otherwise from the table bundled in Resources. Later calls only look up that cached
 * dictionary.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace Data
{
    [ProtoContract]
    public class Purchase
    {
        /// <summary>
        /// The ProtoMember numbers are the wire tags of the stored table. Renumbering one means the
        /// existing file's value no longer reaches that field.
        /// </summary>
        [ProtoMember(1)]
        public int ID;

        [ProtoMember(2)]
        public string name;

        [ProtoMember(3)]
        public string pic_main;

        [ProtoMember(4)]
        public List<string> pic_attach;

        [ProtoMember(5)]
        public string cost;

        [ProtoMember(6)]
        public int diamond_gain;

        [ProtoMember(7)]
        public List<int> diamond_present;

        [ProtoMember(8)]
        public int item_type;

        [ProtoMember(9)]
        public List<int> type_data;

        [ProtoMember(10)]
        public string voice;

        [ProtoMember(11)]
        public string ios_id;

        /// <summary>
        /// Stays null until the first create call and is never reloaded after that, so a file
        /// written later is not seen.
        /// </summary>
        public static Dictionary<int, Purchase> items;

        public static Purchase create(int id)
        {
            if (items == null)
            {
                string text = string.Empty;
                string path = string.Empty;
                path = Application.persistentDataPath + "/new_data/purchase.bin.bytes";
                if (File.Exists(path))
                    using (FileStream source = File.OpenRead(path))
                    {
                        items = Serializer.Deserialize<Dictionary<int, Purchase>>(source);
                    }
                else
                {
                    // Resources paths leave out the extension, so this loads the
                    // purchase.bin.bytes asset. If that asset is missing too, textAsset is null
                    // and reading bytes throws.
                    var textAsset = Resources.Load("new_data/purchase.bin") as TextAsset;
                    var bytes = textAsset.bytes;
                    Stream source = new MemoryStream(bytes);
                    items = Serializer.Deserialize<Dictionary<int, Purchase>>(source);
                }
            }

            // Lookup uses the dictionary key stored in the file, not the ID field. An unknown key
            // returns null instead of throwing.
            if (!items.ContainsKey(id)) return null;

            return items[id];
        }
    }
}
