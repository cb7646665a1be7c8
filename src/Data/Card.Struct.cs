/*
 * Holds one row of the card table as a protobuf contract, and builds the whole table in a static
 * map keyed by id on the first create call. Later calls are answered from that map. Loading
 * prefers a file in the app's persistent data folder and otherwise reads the asset bundled under
 * Resources. The string indexer reads numeric fields by name as floats, so callers can choose a
 * stat with a key string.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace Data{
[ProtoContract]
public partial class Card
{
 /// <summary>
 /// The ProtoMember numbers are the wire tags the .bin data was written with, and renumbering or
 /// reusing one makes existing files decode into the wrong fields.
 /// </summary>
 [ProtoMember(1)]
 public int card_id;
 [ProtoMember(2)]
 public int color_id;
 [ProtoMember(3)]
 public int class_type;
 [ProtoMember(4)]
 public int hero_id;
 [ProtoMember(5)]
 public int class_id;
 [ProtoMember(6)]
 public string card_name;
 [ProtoMember(7)]
 public int sex;
 [ProtoMember(8)]
 public int part;
 [ProtoMember(9)]
 public List<int> bond;
 [ProtoMember(10)]
 public int active_skill_id;
 [ProtoMember(11)]
 public int hp;
 [ProtoMember(12)]
 public int atk;
 [ProtoMember(13)]
 public int def1;
 [ProtoMember(14)]
 public int def2;
 [ProtoMember(15)]
 public int back_power;
 [ProtoMember(16)]
 public int back_ratio;
 [ProtoMember(17)]
 public int critical;
 [ProtoMember(18)]
 public int evade;
 [ProtoMember(19)]
 public int anti_critical;
 [ProtoMember(20)]
 public int anti_evade;
 [ProtoMember(21)]
 public int card_type;
 [ProtoMember(22)]
 public string card_desc;
 [ProtoMember(23)]
 public int pic;
 [ProtoMember(24)]
 public float size;
 [ProtoMember(25)]
 public int index;
 [ProtoMember(26)]
 public string eqp_name;
 [ProtoMember(27)]
 public Dictionary<string,List<float>> bond_attr = new Dictionary<string,List<float>>();
 [ProtoMember(28)]
 public List<string> bond_key;
 [ProtoMember(29)]
 public string eqp_desc;
 [ProtoMember(30)]
 public string painter;
 [ProtoMember(31)]
 public string cn_cv;
 [ProtoMember(32)]
 public string jp_cv;
 [ProtoMember(33)]
 public int show;
 [ProtoMember(34)]
 public string detailed_desc;
 [ProtoMember(35)]
 public int number;
 [ProtoMember(36)]
 public string title;
 [ProtoMember(37)]
 public int exp;
 [ProtoMember(38)]
 public int exp_cost;
 [ProtoMember(39)]
 public string bond_name;
 [ProtoMember(40)]
 public List<int> passive_skill_id;

 /// <summary>
 /// This is null until the first create call, and because it is public, setting it back to null
 /// makes the next create reload the table.
 /// </summary>
 public static Dictionary<int,Card> items;
 public static Card create(int id)
 {
    if(items == null)
    {
       var load_path = UnityEngine.Application.persistentDataPath + "/new_data/card_list.bin.bytes";
       
       // A copy in persistent storage wins over the bundled asset, so a table written there
       // replaces the built-in one without a new build, but only if it exists when the table is
       // first loaded.
       if(System.IO.File.Exists(load_path))
       {
          using (var file = System.IO.File.OpenRead(load_path))
          {
             items = Serializer.Deserialize<Dictionary<int,Card>>(file);
          }
       }
       else
       {
           // Resources.Load takes the path without the .bytes extension, so the name here stops at
           // .bin.
           byte[] aks = (UnityEngine.Resources.Load("new_data/card_list.bin") as UnityEngine.TextAsset).bytes;
           System.IO.Stream mls  = new System.IO.MemoryStream(aks);
           items = Serializer.Deserialize<Dictionary<int,Card>>(mls);
       }
    }
// An unknown id returns null instead of throwing.
return !items.ContainsKey(id) ? null : items[id];
 }

 /// <summary>
 /// The key is matched case-sensitively against the numeric field names, and the field is returned
 /// widened to float. String and list fields, unknown keys and a null key all give 0. Ints above
 /// 2^24 lose precision, so 16777217 reads as 16777216.
 /// </summary>
 public float this[string key]
 {
   get
   {
   switch(key)
     {
       case "card_id":return card_id;
       case "color_id":return color_id;
       case "class_type":return class_type;
       case "hero_id":return hero_id;
       case "class_id":return class_id;
       case "sex":return sex;
       case "part":return part;
       case "active_skill_id":return active_skill_id;
       case "hp":return hp;
       case "atk":return atk;
       case "def1":return def1;
       case "def2":return def2;
       case "back_power":return back_power;
       case "back_ratio":return back_ratio;
       case "critical":return critical;
       case "evade":return evade;
       case "anti_critical":return anti_critical;
       case "anti_evade":return anti_evade;
       case "card_type":return card_type;
       case "pic":return pic;
       case "size":return size;
       case "index":return index;
       case "show":return show;
       case "number":return number;
       case "exp":return exp;
       case "exp_cost":return exp_cost;
     }
      return 0;
   }
 }
}}
