/*
 * Holds one row of the draw_fp table as a protobuf contract, and lazily loads the whole table into
 * a static map keyed by id.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class DrawFp
{
 [ProtoMember(1)]
 public int id;
 [ProtoMember(2)]
 public int chance;
 [ProtoMember(3)]
 public int gold;
 [ProtoMember(4)]
 public int jewel;
 /// <summary>
 /// This map starts empty on an instance made with new.
 /// </summary>
 [ProtoMember(5)]
 public Dictionary<int,List<int>> item = new Dictionary<int,List<int>>();
 [ProtoMember(6)]
 public int type_id;
 [ProtoMember(7)]
 public int sula_coin;
 [ProtoMember(8)]
 public int pvp_coin;

 public static Dictionary<int,DrawFp> items;
 public static DrawFp create(int id)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/draw_fp.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,DrawFp>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/draw_fp.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,DrawFp>>(mls);
       }
    }
// The map is filled at most once per reset, so later calls cost only the two dictionary lookups
// here.
return !items.ContainsKey(id) ? null : items[id];
 }

}}
