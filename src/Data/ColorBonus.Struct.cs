/*
 * Holds one colour bonus row as a protobuf contract. The table is loaded once into a static map
 * keyed by id, and the indexer reads its six numeric fields by name.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class ColorBonus
{
 [ProtoMember(1)]
 public int color_id;
 [ProtoMember(2)]
 public float hp;
 [ProtoMember(3)]
 public float atk;
 [ProtoMember(4)]
 public float def1;
 [ProtoMember(5)]
 public float def2;
 [ProtoMember(6)]
 public float dmg;

 public static Dictionary<int,ColorBonus> items;
 public static ColorBonus create(int id)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/color_bonus.bin.bytes";
       
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,ColorBonus>>(file);
          }
       }
       else
       {
           byte[] aks = (UnityEngine.Resources.Load("new_data/color_bonus.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,ColorBonus>>(mls);
       }
    }
// A missing id yields null, so callers need a null check before reading fields.
return !items.ContainsKey(id) ? null : items[id];
 }

 /// <summary>
 /// 0 is also a valid stored value, so a 0 result does not distinguish an unknown key from a zero
 /// field. For example, "hp" and "HP" may both give 0 for different reasons.
 /// </summary>
 public float this[string key]
 {
   get
   {
   switch(key)
     {
       case "color_id":return color_id;
       case "hp":return hp;
       case "atk":return atk;
       case "def1":return def1;
       case "def2":return def2;
       case "dmg":return dmg;
     }
      return 0;
   }
 }
}}
