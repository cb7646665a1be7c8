/*
 * Models map stages built from server records. SulaMap loads map info keyed "mapId_typeId" and
 * collects stages by stage_id. SuLaStage loads stage info keyed "mapid_typeId_stageid" and copies
 * cooldown, hero, status and awards from the record. Its other properties derive costs, icons and
 * labels from that state.
 */
using System;
using System.Collections.Generic;
using CommandDataObjects;
using Data;
using UnityEngine;

class SulaMap
{
    public Data.TuituMapinfo detail;

    public Dictionary<int, SuLaStage> sulaStages;
    public SulaMap(int mapId, int typeId = 6)
    {
        detail = Data.TuituMapinfo.create(mapId + "_" + typeId);
        sulaStages = new Dictionary<int, SuLaStage>();
    }

    public void AddStage(SuLaStage stage)
    {
        if (stage == null)
            return;
        // Null stages are ignored, and for a repeated stage_id the first stage added is kept.
        if (!sulaStages.ContainsKey(stage.detail.stage_id))
        {
            sulaStages.Add(stage.detail.stage_id, stage);
        }
    }
}
class SuLaStage
{
   
    public enum StageStatus
    {
        Lock = 0,
        Challenge = 1,
        Quarter = 2,
        Quartering = 3,
        GetAwardEnd = 4,
        GetAward = 5
    }

    public Data.TuituStageinfo detail;

    public HeroCard hero;

    private StageStatus _status;
    public StageStatus status
    {
        get
        {
            return _status;
        }
        set
        {
            _status = value;
            fixStatus();
        }
    }

    private StageStatus _preStatus;
    public StageStatus preStatus
    {
        get
        {
            return _preStatus;
        }
        set
        {
            _preStatus = value;
        }
    }

    public System.Collections.Generic.List<System.Collections.Generic.List<int>> awards;

    public SuLaStage(CommandDataObjects.SulaOneMap one, int typeId = 6)
    {
        detail = Data.TuituStageinfo.create(one.mapid + "_" + typeId + "_" + one.stageid);
        // Assigned before status, so fixStatus sees this record's cooldown rather than 0.
        livecd = one.livecd;
        heroid = one.heroid;
        status = (StageStatus)one.status;
        preStatus = (StageStatus)one.reset_before_status;
        // Stays empty when the stage info can't be found, because of the early return below.
        awards = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
        if (detail == null)
        {
            Debug.LogError("cant find TuituStageinfo with " + one.mapid + "," + typeId + "," + one.stageid);
            return;
        }
        awards = Util.GetStageAward(detail);
    }
    public int apChallengeCost
    {
        // Scales the base AP by an activity multiplier and truncates toward zero; AP 10 at 1.25
        // gives 12.
        get { return (int)(detail.ap * GameActivityFactory.Instance.Avt_AP_SulaChallengeCost()); }
    }

    public float goldQuarterGetBase
    {
        // Truncated to a whole number even though the type is float; 7.8 becomes 7.
        get { return (int)(detail.gold_on_hook * GameActivityFactory.Instance.Avt_Gold_SulaQuarterBaseGet()); }
    }
    public float sulaCoinQuarterGetBase
    {
        get { return (int)(detail.sula_coin_on_hook * GameActivityFactory.Instance.Avt_SulaCoin_SulaQuarterBaseGet()); }
    }

    private int _livecd;
    public int livecd
    {
        get { return _livecd; }
        set
        {
            _livecd = value;

        }
    }

    /// <summary>
    /// A quartering stage with no cooldown left becomes GetAward. This runs only when status is
    /// set, so a later livecd change doesn't re-check it.
    /// </summary>
    private void fixStatus()
    {
        if (_status == StageStatus.Quartering && _livecd == 0)
        {
            _status = StageStatus.GetAward;
        }
    }
    private int _heroid;
    public int heroid
    {
        get { return _heroid; }
        set
        {
            _heroid = value;
            // Left null when no owned card has this hero id.
            hero = PlayerData.Instance.originCards.Find(c => c.hero.heroid == _heroid);
        }
    }

    public string icon
    {
        get
        {
            switch (status)
            {
                case StageStatus.Challenge:
                    return "sulaIcon/icon_battle";
                case StageStatus.Quarter:
                    return "sulaIcon/icon_stationed";
                case StageStatus.Quartering:

                    // The hero head depends on the hero's typeId; without a hero the icon is
                    // empty.
                    return hero == null ? String.Empty : "heros/head/" + hero.typeId;
                case StageStatus.GetAward:
                    return "sulaIcon/icon_baoxiang";
                // Lock and GetAwardEnd get no icon.
                default:
                    break;
            }


            return String.Empty;
        }

    }
    public string statusName
    {
        get
        {
            switch (status)
            {
                case StageStatus.Challenge:
                    return StrUtil.GetText("str_10324");
                case StageStatus.Quarter:

                    return StrUtil.GetText("str_30125");
                case StageStatus.Quartering:

                    return StrUtil.GetText("str_10325");
                case StageStatus.GetAward:
                    return StrUtil.GetText("str_30060");
                default:
                    break;
            }
            // Lock and GetAwardEnd get an empty label.
            return string.Empty;
        }
    }
    public string boxSpriteName
    {
        get
        {
            // Stage 1 gets the grey frame, and every other stage gets the red one.
            if (detail.stage_id == 1)
                return "frame_obj_grey";
            else
                return "frame_obj_red";
        }
    }
}
