/*
 * Drives the spring or custom map screen: SetMap stores the mode in a static field before the
 * panel is enabled, and each OnEnable builds a fresh data object, asks the server for progress and
 * then draws the stage nodes and roads. Nodes before the current stage are shown but inert, the
 * current one opens its stage, and later ones are hidden. Opening a stage goes through OnStage and
 * openStage, which fill the data object from tables or from a server response before the challenge
 * window is created and given that same data object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CommandDataObjects;

using Data;

using UnityEngine;
using UnityEngine.UI;


public class SpringMapPanel : MonoBehaviour
{
    private SpringMapDataBase mapDataBase;

    /// <summary>
    /// Static so SetMap can choose the mode before the panel is enabled; the value persists across
    /// openings until set again.
    /// </summary>
    private static SpringMapDataBase.MapType mapType;

    /// <summary>
    /// Zero-based index of the stage the player may play next, taken from the spring show stage id
    /// or the custom open count.
    /// </summary>
    private Int32 CurrentStage;

    public Transform title;

    #region 获取地图类型
    public static void SetMap(SpringMapDataBase.MapType _mapType)
    {
        mapType = _mapType;
    }
    #endregion

    #region 绑定按钮
    void Start()
    {
        /// 关闭按钮
        Util.OnClick(this.transform.Find("TopLeft/btnBack"), (GameObject go) => { HelixSingleton<SceneMgr>.Instance.Pop(); });
    }
    #endregion

    void OnEnable()
    {
        open();
    }
    void OnDisable()
    {
        // Hiding the map means that after the next OnEnable it reappears only once the server has
        // answered.
        Util.SetActiveSafe(this.transform.Find("map"), false);
    }

    #region 地图页刷新
    /// <summary>
    /// Resets the map to Once mode, then classifies each node by its zero-based index i against
    /// CurrentStage. With CurrentStage 2, nodes "1" and "2" get status 0 (shown, grayed, a click
    /// only logs), node "3" gets status 1 (colored, opens its stage) and nodes from "4" on get
    /// status 2 and are hidden. Nodes missing from the scene are skipped.
    /// </summary>
    void OnMap()
    {
        Util.SetActiveSafe(this.transform.Find("map"), true);
        Transform mapRoot = this.transform.Find("map/Chapter_Spring");

        mapDataBase.UpdateMapInfo(SpringMapDataBase.AttackType.Once);
        TuituMapinfo mapInfo = mapDataBase.curMapInfo;

        Util.Text(transform.Find("TopLeft/title/help/Label"), mapInfo.map_name);
        transform.Find("TopLeft/title/help").GetComponent<UITable>().Reposition();

        for (int i = 0; i < mapInfo.stage_num; i++)
        {
            Transform node = mapRoot.Find(string.Empty + (i + 1));
            if (node == null)
                continue;

            int nodeID = int.Parse(node.name);
            // Declared inside the loop so each click handler captures its own node's status.
            int status;

            if (i == this.CurrentStage)
                status = 1;
            else if (i < this.CurrentStage)
                status = 0;
            else
                status = 2;

            if (status <= 1)
            {
                foreach (UITexture t in node.GetComponentsInChildren<UITexture>(true))
                {
                    Util.Gray(t.transform, !(status == 1));
                }
                foreach (TweenPosition t in node.GetComponentsInChildren<TweenPosition>())
                {
                    t.enabled = status <= 1;
                }
            }

            Util.SetActiveSafe(node, status <= 1);

            Util.OnClick(node, go =>
            {
                // Resets the mode to Once because a click on the repeat point switches it to
                // Repeat.
                mapDataBase.UpdateMapInfo(SpringMapDataBase.AttackType.Once);
                if (status == 0)
                {
                    Debug.Log("status:0");
                }
                else if (status == 2)
                {
                    Debug.Log("status:2");
                }
                else
                    OnStage(int.Parse(node.name));
            });
        }

        {
            
            for (int i = 0; i < mapInfo.stage_num; i++)
            {
                Transform road = mapRoot.Find("road/" + (i + 1));
                if (road == null)
                    continue;

                foreach (Transform t in road.GetComponentsInChildren<Transform>(true))
                {
                    // Road i+1 is lit when i+1 <= CurrentStage, so with CurrentStage 2 roads 1 and
                    // 2 are green and active while the others are hidden.
                    bool isRoad = (i + 1) <= this.CurrentStage;
                    Util.SpriteName(t, isRoad ? "road_green" : "road_gery");
                    Util.SetActiveSafe(t, isRoad);
                }
            }

            // The repeat point switches to Repeat, which reloads the map row for that mode, and
            // opens its stage 1.
            Util.OnClick(mapRoot.Find("point_eff"), go =>
            {
                mapDataBase.UpdateMapInfo(SpringMapDataBase.AttackType.Repeat);
                OnStage(1);
            });

        }
    }
    #endregion

    #region 地图关卡
    /// <summary>
    /// Sets the stage from the number first, then opens it by the resulting stage_id; for a custom
    /// Repeat that id is 6, so the server is asked for stage 6.
    /// </summary>
    void OnStage(int stageid)
    {
        mapDataBase.UpdateStageInfo(stageid);
        openStage(mapDataBase.curStageInfo.stage_id, stageInfo =>
        {
            GameObject ostage = NGUITools.AddChild(gameObject, ResLoader.Load("UI/SpringChallengeWindow") as GameObject);
            ostage.name = "SpringChallengeWindow";
            ostage.GetComponent<ChallengeStageSpring>().reload(mapDataBase);

        });
    }
    #endregion

    #region 初始化
    void open()
    {
        // The resource bar is optional; without it only the map is loaded.
        ResourcesController rescon = Util.GetComponetSafe<ResourcesController>(transform.Find("ResourcesBar"));

        if (mapType == SpringMapDataBase.MapType.Spring)
        {
            StartCoroutine(openSpring());
            if (rescon != null)
                rescon.ResetResType(new List<ResType>() { 
                                                            ResType.SpringCoin, 
                                                            ResType.Gold, 
                                                            ResType.Diamond 
                                                        }, 
                                    ResourcesController.PanelType.Normal);
        }
        else if (mapType == SpringMapDataBase.MapType.Custom)
        {
            StartCoroutine(openCustom());
            if (rescon != null)
                rescon.ResetResType(new List<ResType>() { 
                                                           ResType.Gold, 
                                                           ResType.Diamond 
                                                       }, 
                                    ResourcesController.PanelType.Normal);
        }
    }

    /// <summary>
    /// Yields once before sending the request; a non-zero code leaves the map hidden.
    /// </summary>
    IEnumerator openSpring()
    {
        this.mapDataBase = new SpringMapData();
        yield return new WaitForSeconds(0);
        yield return StartCoroutine(ServerCommand.create(Command.SpringShow, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<SpringShowResponce>((code, obj) =>
        {
            if (code != 0)
                return;

            this.CurrentStage = obj.stageid;
            OnMap();
        }));
    }

    IEnumerator openCustom()
    {
        this.mapDataBase = new CustomMapData();
        yield return new WaitForSeconds(0);
        yield return StartCoroutine(ServerCommand.create(Command.CustompveOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<CustompveOpenResponce>((code, obj) =>
        {
            if (code != 0)
                return;

            this.CurrentStage = obj.count;
            OnMap();
        }));
    }

    /// <summary>
    /// Custom stages wait for the server and skip successDo on a non-zero code, so no window opens;
    /// spring stages resolve at once from the tables.
    /// </summary>
    void openStage(int stageId, Action<TuituStageinfo> successDo = null)
    {
        if (mapDataBase.mapType == SpringMapDataBase.MapType.Custom)
        {
            StartCoroutine(ServerCommand.create(Command.CustompveShow, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("stage", stageId).send<CustompveShowResponce>((code, obj) =>
            {
                if (code != 0)
                    return;

                this.mapDataBase.UpdateStageInfo(obj);

                if (successDo != null)
                    successDo(mapDataBase.curStageInfo);
            }));
        }
        else if (mapDataBase.mapType == SpringMapDataBase.MapType.Spring)
        {
            mapDataBase.UpdateStageInfo(stageId);

            if (successDo != null)
                successDo(mapDataBase.curStageInfo);

        }
    }
    #endregion
}
