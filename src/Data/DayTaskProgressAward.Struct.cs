/*
 * Holds one row of the daily task progress award table as a protobuf contract, and loads the whole
 * table into a static map on the first create call.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class DayTaskProgressAward
{
 [ProtoMember(1)]
 public int progress;
 [ProtoMember(2)]
 public int gold;
 [ProtoMember(3)]
 public int jewel;
 [ProtoMember(4)]
 public int contribution;
 [ProtoMember(5)]
 public int vip_exp;
 [ProtoMember(6)]
 public int player_exp;

 public static Dictionary<int,DayTaskProgressAward> items;
 public static DayTaskProgressAward create(int id)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/day_task_progress_award.bin.bytes";
       
       // File.Exists is checked once per load, so adding the file after the first call has no
       // effect until the map is reset to null.
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,DayTaskProgressAward>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/day_task_progress_award.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,DayTaskProgressAward>>(mls);
       }
    }
// The key comes from the data file, and nothing here links it to the progress field.
return !items.ContainsKey(id) ? null : items[id];
 }

}}
