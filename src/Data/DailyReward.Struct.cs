/*
 * Holds one daily reward row as a protobuf contract and lazily loads the whole table into a static
 * map keyed by id.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class DailyReward
{
 [ProtoMember(1)]
 public int days;
 [ProtoMember(2)]
 public int gold;
 [ProtoMember(3)]
 public int diamond;
 [ProtoMember(4)]
 public List<string> reward;

 public static Dictionary<int,DailyReward> items;
 public static DailyReward create(int id)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/daily_reward.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,DailyReward>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/daily_reward.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,DailyReward>>(mls);
       }
    }
// The lookup uses the map key from the data file, and the code does not tie that key to the days
// field.
return !items.ContainsKey(id) ? null : items[id];
 }

}}
