/*
 * Wraps one stage record and answers stage questions from it. It builds the record from a
 * map/type/stage key, loads the stage's map prefab, and gives the dialogue ranges to play at stage
 * start, clear and failure. It also exposes the reward display rows. For stage types 1 and 10,
 * start and clear dialogue plays once per player per stage, tracked in PlayerPrefs. Type 7 has no
 * such check, and all other types get no start or clear dialogue.
 */
using Data;
using System.Collections.Generic;
using UnityEngine;

public class StageInfo
{
    public TuituStageinfo info;

    public StageInfo(TuituStageinfo inf)
    {
        info = inf;
    }

    public GameObject Map
    {
        get
        {
            // The prefab path is "battle/map/" plus the record's background name plus "_p". Each
            // read of this property calls the loader again and sets the scale again.
            var map = ResLoader.Load<GameObject>("battle/map/" + info.back_ground + "_p");
            map.transform.localScale = Vector3.one * 1.03f;
            return map;
        }
    }

    public static StageInfo create(int mapid, int stageid, int typeid)
    {
        // The key puts the type before the stage, unlike the parameter order, so create(3, 5, 1)
        // looks up "3_1_5".
        return new StageInfo(TuituStageinfo.create(mapid + "_" + typeid + "_" + stageid));
    }

    #region 动画需求

    /// <summary>
    /// 开始对话
    /// </summary>
    public int[] startAvg
    {
        get
        {
            // Type 7 goes straight to the index check. Types 1 and 10 pass only on their first
            // read per map, stage and uid. Any other type returns null.
            if (info.type_id != 7)
            {
                if (info.type_id == 1 || info.type_id == 10)
                {
                    var key = "start-stage-" + info.map_id + "-" + info.stage_id + "-" + PlayerData.Instance.uid;
                    // GetInt gives 0 for a missing key, so the first read sets the flag and still
                    // returns the range. Every later read, including a second read in the same
                    // session, returns null.
                    if (PlayerPrefs.GetInt(key) == 0)
                    {
                        PlayerPrefs.SetInt(key, 1);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }


            // A leading 0 means no dialogue. A single entry such as [12] becomes {12, 12}. With
            // two or more entries only the first two are used, so [12, 15, 20] gives {12, 15}.
            if (info.index_start[0] != 0)
            {
                if (info.index_start.Count == 1)
                {
                    return new int[] { info.index_start[0], info.index_start[0] };
                }
                else
                {
                    return new int[] { info.index_start[0], info.index_start[1] };
                }
            }



            return null;
        }
    }

    /// <summary>
    /// 结束对话
    /// </summary>
    public int[] endAvg
    {
        get
        {
            // Uses the same gating as startAvg but under a separate "end-stage" key, so start and
            // clear dialogue are tracked independently.
            if (info.type_id != 7)
            {
                if (info.type_id == 1 || info.type_id == 10)
                {
                    var key = "end-stage-" + info.map_id + "-" + info.stage_id + "-" + PlayerData.Instance.uid;
                    if (PlayerPrefs.GetInt(key) == 0)
                    {
                        PlayerPrefs.SetInt(key, 1);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            if (info.index_end[0] != 0)
            {
                if (info.index_end.Count == 1)
                {
                    return new int[] { info.index_end[0], info.index_end[0] };
                }
                else
                {
                    return new int[] { info.index_end[0], info.index_end[1] };
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 失败对话
    /// </summary>
    public int[] endLoseAvg
    {
        get
        {
            // Failure dialogue has no type check and no once-per-player flag, so it is returned on
            // every read.
            if (info.index_fail[0] != 0)
            {
                if (info.index_fail.Count == 1)
                {
                    return new int[] { info.index_fail[0], info.index_fail[0] };
                }
                else
                {
                    return new int[] { info.index_fail[0], info.index_fail[1] };
                }
            }
            return null;
        }
    }

    #endregion

    public List<int[]> displayPaths
    {
        get
        {
            return info.displayItems();
        }
    }

}
