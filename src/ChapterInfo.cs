/*
 * Models one chapter of stages built from a TuituMapinfo, and opens the map scene for a chapter or
 * a single stage. The stage list starts empty and is filled lazily the first time the indexer is
 * read, by creating stages from ids of the form "mapid_typeid_n". Enumeration and getStageById
 * read that same list, so they see no stages until the indexer has run at least once. getAwards
 * turns one of the map's three reward boxes into a flat list of display entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Data;

/// <summary>
/// 章节，一章任务
/// </summary>
public class ChapterInfo : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<TuituStageinfo>
{
    public TuituMapinfo map;
    /// <summary>
    /// Filled only by the indexer; it stays empty until the indexer is read.
    /// </summary>
    List<TuituStageinfo> stages = new List<TuituStageinfo>();
	public ChapterInfo()
	{
	}

    public ChapterInfo(TuituMapinfo info)
    {
        map = info;
    }
	
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
    	return GetEnumerator();
    }
	
	/// <summary>
	/// Accepts typeid 1 to 3 only. The stage id is built by concatenation, so mapid 2, typeid 1 and
	/// stageid 5 give "2_1_5". The current stage and the entry mode are set before the Map scene is
	/// pushed, and the result is false if the stage cannot be created.
	/// </summary>
	public static bool Open(int mapid, int typeid, int stageid)
	{
		if(typeid > 3 || typeid < 1){
			return false;
		}
		TuituStageinfo stage = TuituStageinfo.create(string.Concat(mapid, "_", typeid, "_", stageid));
		if(stage == null){
			return false;
		}
		PlayerData.Instance.currentStage = new StageInfo(stage);
		MapPanel.entry = MapPanel.Entry.Normal;
		
		HelixSingleton<SceneMgr>.Instance.Push (GScene.Map, true, false);
		return true;
	}

    /// <summary>
    /// Validates typeid, pushes the Map scene with flags that differ from the other overload, then
    /// looks for a MapPanel and switches its toggle. If no panel is found at that moment, the
    /// toggle is left unset but the result is still true.
    /// </summary>
    public static bool Open(int typeid)
    {
        if (typeid > 3 || typeid < 1)
        {
            return false;
        }
        MapPanel.entry = MapPanel.Entry.Normal;

        HelixSingleton<SceneMgr>.Instance.Push(GScene.Map, false, true);
        MapPanel map = MonoBehaviour.FindObjectOfType<MapPanel>();
        if (map != null)
        {
            map.SetToggle(typeid);
        }
        return true;
    }

    public IEnumerator<TuituStageinfo> GetEnumerator()
    {
        return stages.GetEnumerator();
    }

	/// <summary>
	/// Linear search by stage_id that returns null when nothing matches, including before the
	/// indexer has filled the list.
	/// </summary>
	public TuituStageinfo getStageById(int id){
		return stages.Find(delegate(TuituStageinfo stage){
				return stage.stage_id == id;
			});
	}
	
    /// <summary>
    /// Example: map_id 2, type_id 1 and stage_num 4 try "2_1_1" to "2_1_4". If "2_1_3" cannot be
    /// created the loop stops there and only two stages are kept. The build is retried on each read
    /// while the list is still empty, and an out-of-range index returns null instead of throwing.
    /// </summary>
    public TuituStageinfo this[int index]
    {
        get
        {
            if (stages.Count == 0)
            {
                for (int i = 0; i < map.stage_num; ++i)
                {
                    //id前端临时生成
                    string id = string.Format("{0}_{1}_{2}", map.map_id, map.type_id, (i + 1));
                    TuituStageinfo stage = TuituStageinfo.create(id);
                    if (stage != null)
                    {
                        stages.Add(stage);
                    }
                    else
                        break;
                }
            }
            if (index < 0 || index >= stages.Count)
                return null;

            return stages[index];
        }
    }

    private void parseBox(params object[] objects)
    {
    }
    
    //返回格式列表：名称，数量，颜色，类型，id
    public List<KeyValuePair<string, int[]>> getAwards(int boxid)
    {
        List<KeyValuePair<string, int[]>> result = new List<KeyValuePair<string, int[]>>();
        // Expects three dictionaries in the order cards, items, equipment, each mapping an id to a
        // count. Ids whose create call returns null are skipped.
        Action<List<Dictionary<int, int>>> add = delegate(List<Dictionary<int, int>> data)
        {
            Dictionary<int, int> cards = data[0];
            Dictionary<int, int> items = data[1];
            Dictionary<int, int> equiments = data[2];
            if (cards.Count > 0)
            {
                foreach (int id in cards.Keys)
                {
                    Card one = Card.create(id);
                    if (one != null)
                    {
                        result.Add(new KeyValuePair<string, int[]>(id.ToString(), new int[] { cards[id], one.color_id, 4, id, 0 }));
                    }
                }
            }
            if (items.Count != 0)
            {
                foreach (int id in items.Keys)
                {
                    Data.Material one = Data.Material.create(id);
                    if (one != null)
                    {
                        result.Add(new KeyValuePair<string, int[]>(one.pic.ToString(), new int[] { items[id], one.material_color, 1, id, one.fragment }));
                    }
                }
            }
            if (equiments.Count != 0)
            {
                foreach (int id in equiments.Keys)
                {
                    Equipment one = Equipment.create(id);
                    if (one != null)
                    {
                        result.Add(new KeyValuePair<string, int[]>(id.ToString(), new int[] { equiments[id], one.eqp_color, 5, id, 0 }));
                    }
                }
            }

        };
        // boxid 0, 1 and 2 select the _box1, _box2 and _box3 fields, and any other value yields an
        // empty list. Currencies are added only when positive, followed by cards, materials and
        // equipment.
        if (boxid == 0)
        {
            if (map.gold_box1 > 0)
                result.Add(new KeyValuePair<string, int[]>("gold", new int[] { map.gold_box1, 1, 1, 0, 0 }));
            if (map.diamond_box1 > 0)
                result.Add(new KeyValuePair<string, int[]>("diamond", new int[] { map.diamond_box1, 1, 1, 0, 0 }));
            if (map.ap_box1 > 0)
                result.Add(new KeyValuePair<string, int[]>("ap", new int[] { map.ap_box1, 1, 1, 0, 0 }));
            add(new List<Dictionary<int, int>> { map.card_box1, map.item_box1, map.eqp_box1 });
        }
        if (boxid == 1)
        {
            if (map.gold_box2 > 0)
                result.Add(new KeyValuePair<string, int[]>("gold", new int[] { map.gold_box2, 1, 1, 0, 0 }));
            if (map.diamond_box2 > 0)
                result.Add(new KeyValuePair<string, int[]>("diamond", new int[] { map.diamond_box2, 1, 1, 0, 0 }));
            if (map.ap_box2 > 0)
                result.Add(new KeyValuePair<string, int[]>("ap", new int[] { map.ap_box2, 1, 1, 0, 0 }));
            add(new List<Dictionary<int, int>> { map.card_box2, map.item_box2, map.eqp_box2 });
        }
        if (boxid == 2)
        {
            if (map.gold_box3 > 0)
                result.Add(new KeyValuePair<string, int[]>("gold", new int[] { map.gold_box3, 1, 1, 0, 0 }));
            if (map.diamond_box3 > 0)
                result.Add(new KeyValuePair<string, int[]>("diamond", new int[] { map.diamond_box3, 1, 1, 0, 0 }));
            if (map.ap_box3 > 0)
                result.Add(new KeyValuePair<string, int[]>("ap", new int[] { map.ap_box3, 1, 1, 0, 0 }));
            add(new List<Dictionary<int, int>> { map.card_box3, map.item_box3, map.eqp_box3 });
        }
        return result;
    }
}
