/*
 * Holds one equipment attribute row as a protobuf contract, with each stat kept as a list of
 * floats. The whole table is lazily loaded into a static map keyed by id.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class EqpAttribute
{
 [ProtoMember(1)]
 public int eqp_type;
 [ProtoMember(2)]
 public string eqp_name;
 /// <summary>
 /// These list fields start null on an instance made with new, and nothing here guarantees their
 /// lengths match.
 /// </summary>
 [ProtoMember(3)]
 public List<float> hp;
 [ProtoMember(4)]
 public List<float> atk;
 [ProtoMember(5)]
 public List<float> def1;
 [ProtoMember(6)]
 public List<float> def2;

 public static Dictionary<int,EqpAttribute> items;
 public static EqpAttribute create(int id)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/eqp_attribute.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,EqpAttribute>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/eqp_attribute.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,EqpAttribute>>(mls);
       }
    }
// The returned row is the shared cached object, so changes made to it are seen by every later
// lookup.
return !items.ContainsKey(id) ? null : items[id];
 }

}}
