/*
 * Holds one daily task row as a protobuf contract. The whole table is lazily loaded into a static
 * map keyed by id on the first create call.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class DayTask
{
 [ProtoMember(1)]
 public int id;
 [ProtoMember(2)]
 public int unlock_lv;
 [ProtoMember(3)]
 public string content;
 [ProtoMember(4)]
 public int condition;
 [ProtoMember(5)]
 public int need;
 [ProtoMember(6)]
 public int gold;
 [ProtoMember(7)]
 public int jewel;
 /// <summary>
 /// An instance made with new starts with this map empty, while the string content field starts
 /// null.
 /// </summary>
 [ProtoMember(8)]
 public Dictionary<int,List<int>> item = new Dictionary<int,List<int>>();
 [ProtoMember(9)]
 public int progress;

 public static Dictionary<int,DayTask> items;
 /// <summary>
 /// With no argument this looks up key 0, so create() can also be used just to force the table to
 /// load.
 /// </summary>
 public static DayTask create(int id = 0)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/day_task.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,DayTask>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/day_task.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,DayTask>>(mls);
       }
    }
return !items.ContainsKey(id) ? null : items[id];
 }

}}
