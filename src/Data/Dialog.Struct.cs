/*
 * Holds one dialog entry as a protobuf contract and lazily loads the full dialog table into a
 * static map keyed by id.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class Dialog
{
 [ProtoMember(1)]
 public int index;
 /// <summary>
 /// This is the only collection field, and an instance made with new starts with it empty rather
 /// than null.
 /// </summary>
 [ProtoMember(2)]
 public Dictionary<int,List<string>> member = new Dictionary<int,List<string>>();
 [ProtoMember(3)]
 public int who;
 [ProtoMember(4)]
 public int emo;
 [ProtoMember(5)]
 public string content;
 [ProtoMember(6)]
 public int bg;
 [ProtoMember(7)]
 public string bgm;
 [ProtoMember(8)]
 public string voice;

 public static Dictionary<int,Dialog> items;
 public static Dialog create(int id)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/dialog.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,Dialog>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/dialog.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,Dialog>>(mls);
       }
    }
// An id not in the table returns null, so a caller walking entries by id can stop when null comes
// back.
return !items.ContainsKey(id) ? null : items[id];
 }

}}
