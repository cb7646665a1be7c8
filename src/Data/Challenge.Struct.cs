/*
 * Holds one challenge row as a protobuf contract and keeps the whole table in a static map keyed
 * by id, which is filled the first time create runs.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class Challenge
{
 [ProtoMember(1)]
 public int id;
 [ProtoMember(2)]
 public int challenge_type;
 [ProtoMember(3)]
 public int chance;
 [ProtoMember(4)]
 public string name;
 [ProtoMember(5)]
 public string desc;
 [ProtoMember(6)]
 public int require;
 [ProtoMember(7)]
 public int gold;
 [ProtoMember(8)]
 public int jewel;
 /// <summary>
 /// An instance made with new starts with an empty map here rather than null.
 /// </summary>
 [ProtoMember(9)]
 public Dictionary<int,List<int>> item = new Dictionary<int,List<int>>();

 public static Dictionary<int,Challenge> items;
 public static Challenge create(int id)
 {
    // The load runs only while the map is null, so a failed or partial load is not retried by
    // later calls unless the map is reset.
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/challenge.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,Challenge>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/challenge.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,Challenge>>(mls);
       }
    }
return !items.ContainsKey(id) ? null : items[id];
 }

}}
