/*
 * Holds one class row as a protobuf contract. The full table is lazily loaded into a static map
 * keyed by id, from persistent storage if the file exists or else from Resources. A string indexer
 * exposes the numeric fields by name as floats.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class Class
{
 [ProtoMember(1)]
 public int class_id;
 [ProtoMember(2)]
 public int class_type;
 [ProtoMember(3)]
 public string class_name;
 [ProtoMember(4)]
 public float hp;
 [ProtoMember(5)]
 public int dmg_type;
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
 [ProtoMember(13)]
 public int hp_steal;
 [ProtoMember(14)]
 public float missle_area;
 [ProtoMember(15)]
 public float shoot_time;
 [ProtoMember(16)]
 public int back_power;
 [ProtoMember(17)]
 public int back_ratio;
 [ProtoMember(18)]
 public float speed;
 [ProtoMember(19)]
 public int arrow_id;
 /// <summary>
 /// This list is not reachable through the string indexer, so it must be read directly.
 /// </summary>
 [ProtoMember(20)]
 public List<int> rank_id;

 public static Dictionary<int,Class> items;
 public static Class create(int id)
 {
    if(items == null)
    {
       // The file name uses a capital C here, which matters on case-sensitive file systems where
       // class.bin.bytes would not be found.
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/Class.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,Class>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/Class.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,Class>>(mls);
       }
    }
return !items.ContainsKey(id) ? null : items[id];
 }

 /// <summary>
 /// Float fields such as hp, atk and speed come back unchanged, and int fields are widened, so
 /// dmg_type 2 reads as 2f. class_name, rank_id and any unknown key return 0.
 /// </summary>
 public float this[string key]
 {
   get
   {
   switch(key)
     {
       case "class_id":return class_id;
       case "class_type":return class_type;
       case "hp":return hp;
       case "dmg_type":return dmg_type;
       case "atk":return atk;
       case "def1":return def1;
       case "def2":return def2;
       case "evade":return evade;
       case "anti_evade":return anti_evade;
       case "critical":return critical;
       case "anti_critical":return anti_critical;
       case "hp_steal":return hp_steal;
       case "missle_area":return missle_area;
       case "shoot_time":return shoot_time;
       case "back_power":return back_power;
       case "back_ratio":return back_ratio;
       case "speed":return speed;
       case "arrow_id":return arrow_id;
     }
      return 0;
   }
 }
}}
