/*
 * Holds one draw row as a protobuf contract. The whole table is loaded on the first create call
 * into a static map keyed by id, using the persistent data copy if present or else the Resources
 * asset. There is no string indexer, so fields are read directly.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class Draw
{
 [ProtoMember(1)]
 public int id;
 [ProtoMember(2)]
 public string type;
 [ProtoMember(3)]
 public string name;
 [ProtoMember(4)]
 public List<string> pic;
 [ProtoMember(5)]
 public int freeCD;
 [ProtoMember(6)]
 public List<int> singleCost;
 [ProtoMember(7)]
 public List<string> singleTag;
 [ProtoMember(8)]
 public List<int> tenCost;
 [ProtoMember(9)]
 public List<string> tenTag;
 [ProtoMember(10)]
 public List<int> prop;
 [ProtoMember(11)]
 public Dictionary<int,List<int>> display = new Dictionary<int,List<int>>();
 [ProtoMember(12)]
 public int shop_id;
 [ProtoMember(13)]
 public int ticket_usage;
 [ProtoMember(14)]
 public List<int> item_list;
 /// <summary>
 /// The three maps here start empty on an instance made with new, while the list fields such as pic
 /// and prop start null.
 /// </summary>
 [ProtoMember(15)]
 public Dictionary<int,List<string>> card_chance = new Dictionary<int,List<string>>();
 [ProtoMember(16)]
 public Dictionary<int,string> total_chance = new Dictionary<int,string>();
 [ProtoMember(17)]
 public Dictionary<int,string> tip = new Dictionary<int,string>();
 [ProtoMember(18)]
 public List<int> show_chance;

 /// <summary>
 /// This map is shared by every caller and is filled once.
 /// </summary>
 public static Dictionary<int,Draw> items;
 public static Draw create(int id)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/draw.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,Draw>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/draw.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,Draw>>(mls);
       }
    }
// This returns null for an unknown id, and the same Draw object for repeated calls with the same
// id.
return !items.ContainsKey(id) ? null : items[id];
 }

}}
