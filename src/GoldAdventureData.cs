/*
 * Holds one gold adventure mode's display texts, stage config and server progress. The constructor
 * and UpdateData load map and stage config from keys built from mapId, typeId and stageId. The
 * server's stage, starting level and floor then set the recommended level and, through it, the
 * gold cost.
 */
using UnityEngine;

public class GoldAdventureData
{

    public string mapName;
    public string mapDesc;

    public string stageName;
    public string stageDesc;

    /// <summary>
    /// For example, init_level 10 and floor 3 give 13.
    /// </summary>
    public int lvRecommend { get { return initLevel + curFloor; } }
    public int goldCost
    {
        get
        {
            // Without stage config, a fixed constant is returned instead.
            if (stageInfo == null) { return 9999999; }

            return Util.IndexOrLast(stageInfo.info.gold, lvRecommend);
        }
    }


    public int mapId;
    public int typeId;
    public int stageId;
    public int initLevel;
    public int curFloor;
    public System.Collections.Generic.List<System.Collections.Generic.List<int>> awardsList;

    public StageInfo stageInfo;
    public GoldAdventureData(bool lowRatio)
    {
        mapId = 1;
        stageId = 1;
        typeId = lowRatio ? 16 : 17;
        Data.TuituMapinfo mapinfo = Data.TuituMapinfo.create(mapId + "_" + typeId);
        Data.TuituStageinfo stageinfo = Data.TuituStageinfo.create(mapId + "_" + typeId + "_" + stageId);
        // Keys are "1_16" and "1_16_1" for the lowRatio entry; if either config is missing, all
        // texts, stageInfo and awardsList stay null.
        if (mapinfo == null || stageinfo == null) { return; }
        stageInfo = new StageInfo(stageinfo);
        mapName = StrUtil.GetText(mapinfo.map_name);
        mapDesc = StrUtil.GetText(mapinfo.map_desc);
        stageName = StrUtil.GetText(stageInfo.info.stage_name);
        stageDesc = StrUtil.GetText(stageInfo.info.stage_desc);
        awardsList = stageInfo.info.awards(false);
    }

    public void UpdateData(CommandDataObjects.GoldendungeonShowResponce serverData)
    {
        stageId = serverData.stageid;
        initLevel = serverData.init_level;
        curFloor = serverData.floor;
        Data.TuituMapinfo mapinfo = Data.TuituMapinfo.create(mapId + "_" + typeId);
        Data.TuituStageinfo stageinfo = Data.TuituStageinfo.create(mapId + "_" + typeId + "_" + stageId);
        // When config is missing, the stage and floor fields are still updated, while the texts
        // and stageInfo keep their previous values.
        if (mapinfo == null || stageinfo == null) { return; }
        stageInfo = new StageInfo(stageinfo);
        mapName = StrUtil.GetText(mapinfo.map_name);
        mapDesc = StrUtil.GetText(mapinfo.map_desc);
        stageName = StrUtil.GetText(stageInfo.info.stage_name);
        stageDesc = StrUtil.GetText(stageInfo.info.stage_desc);
        awardsList = stageInfo.info.awards(false);
    }
}
