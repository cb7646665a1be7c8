/*
 * Describes a stage keyed "1_typeId_stageId", with an unscaled AP cost.
 */
using CommandDataObjects;
using UnityEngine;

class SulaTrippyForrestStage
{
    public Data.TuituStageinfo detail;

    public System.Collections.Generic.List<System.Collections.Generic.List<int>> awards;
    public SulaTrippyForrestStage(int typeId, int stageId)
    {
        detail = Data.TuituStageinfo.create(string.Format("{0}_{1}_{2}", 1, typeId, stageId));
        awards = Util.GetStageAward(detail);
    }
    public int apChallengeCost
    {
        get { return detail.ap; }
    }

    /// <summary>
    /// Reads and writes current_floor on the active Sula_TrippyForrest activity. Without one, reads
    /// return 1 and writes are dropped.
    /// </summary>
    public static int floor
    {
        get
        {
            var avt = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Sula_TrippyForrest, -1);
            
            var res = 1;
            if (avt != null)
            {
                res = ((SulaTrippyForrest)avt).floorInfo.current_floor;
            }
            return res;
        }
        set
        {
            var avt = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Sula_TrippyForrest, -1);

            if (avt != null)
            {
                ((SulaTrippyForrest)avt).floorInfo.current_floor = value;
            }
        }
    }

    public int recommendLv{
        // Floor 3 gives 28, and with no active activity the result is 26.
        get { return 25 + floor; }
    }
    
}
