/*
 * Sets up one stage node on a chapter map: it colors the road dots leading to the node,
 * instantiates the node prefab for the stage type, shows stars or a cleared mark from the server's
 * stage list, and wires the click to the map panel. For the newest uncleared stage it also adds a
 * Guider, moves the map's mini character onto the node and, on map 1 stage 1, adds a pointing
 * finger. Setting Type instead clears the children and loads the prefab for that type.
 */
using UnityEngine;
using Data;
using System.Collections.Generic;
using CommandDataObjects;

public class StageNodeController : MonoBehaviour
{
    private TuituStageinfo stage;
    private StageType type;
    /// <summary>
    /// Setting Type, possible only inside the class, rebuilds the children through UpdateType.
    /// </summary>
    public StageType Type
    {
        get
        {
            return this.type;
        }
        private set
        {
            this.type = value;
            UpdateType(this.type);
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private List<UISprite> _points;
    /// <summary>
    /// Collects the UISprite components of the direct children on first read and caches them, so
    /// children added later, such as the node prefab, are not included unless the list is reset
    /// through the setter.
    /// </summary>
    private List<UISprite> points
    {
        get
        {
            if (_points == null)
            {
                _points = new List<UISprite>();
                for (int i = 0; i < this.transform.childCount; ++i)
                {
                    Transform child = this.transform.GetChild(i);
                    UISprite sprite = Util.GetComponetSafe<UISprite>(child);
                    if (sprite != null)
                    {
                        _points.Add(sprite);
                    }
                }
            }
            return _points;
        }
        set
        {
            _points = value;
        }
    }
    /// <summary>
    /// Returns without change when data is null.
    /// </summary>
    public void Reload(Data.TuituStageinfo data, PveShowmapResponce info)
    {
        if (data == null) return;
        this.stage = data;
        GameObject go = null;

        this.points.ForEach((o) =>
            {
                o.depth = 5;
                // Dots turn yellow up to the player's current stage, or for every stage when
                // info.stageid is 0; with stageid 3, stages 1 to 3 are yellow and stages from 4 on
                // are grey.
                o.spriteName = (this.stage.stage_id <= info.stageid || info.stageid == 0) ? "road_yellow" : "road_gery";
            });

        // A stage absent from the server list is treated as unplayed with zero stars.
        CommandDataObjects.StageInfo currStageInfo = info.stagelist.Find((CommandDataObjects.StageInfo one) => { return one.stageid == this.stage.stage_id; });
        if (currStageInfo == null)
        {
            currStageInfo = new CommandDataObjects.StageInfo();
            currStageInfo.star = 0;
            currStageInfo.stageid = stage.stage_id;
        }
        
        // Any exception in the setup, such as a missing child named star, point or new, is logged
        // and ends the rest of the setup for this node.
        try
        {
            go = NGUITools.AddChild(this.gameObject, ResLoader.Load<GameObject>("Chapter/Stage_" + data.stage_type));
            go.name = "node";

            // 对齐
            Transform pos = transform.FindChild("GameObject");
            // The placeholder child named GameObject gives the node its position and is then
            // destroyed, so a later Reload finds no placeholder and leaves the new node where
            // AddChild put it.
            if (pos != null)
            {
                go.transform.localPosition = pos.transform.localPosition;
                Destroy(pos.gameObject);
            }
            // 对齐


            if (stage.stage_type == 2)
            {
                // Star textures are named by number; a star is grayed when its number exceeds the
                // earned stars, so with 2 stars "1" and "2" stay colored and "3" turns gray.
                foreach (UITexture t in go.transform.Find("star").GetComponentsInChildren<UITexture>())
                {
                    t.shader = int.Parse(t.name) > currStageInfo.star ? Shader.Find("Unlit/Transparent Colored Gray") : Shader.Find("Unlit/Transparent Colored");
                }
            }
            else
            {
                // Other stage types gray the point once the stage has any star, marking it as
                // cleared.
                go.transform.Find("point").GetComponent<UITexture>().shader = currStageInfo.star <= 0 ? Shader.Find("Unlit/Transparent Colored") : Shader.Find("Unlit/Transparent Colored Gray");
            }

            if (info != null)
                Util.OnClick(go, (GameObject t)=>{
                    // The click passes this node's GameObject, the parent of the clicked prefab,
                    // to the map panel.
                    MapPanel mapPanel = HelixSingleton<SceneMgr>.Instance.Find(GScene.Map)
                                                   .GetComponent<MapPanel>();                   
                    mapPanel.onStage(t.transform.parent.gameObject, info);
                }, false);

            // 指引相关
            bool newStage = (data.stage_id == info.stageid && currStageInfo.star == 0);
  

            if (newStage)
                go.AddComponent<Guider>();


            go.transform.Find("new").gameObject.SetActive(false);

            // 地图闹铃的指引
            {
                // Any earlier finger under this node is removed first, so repeated reloads leave
                // at most one.
                Transform finger = go.transform.parent.FindChild("1_1_finger");
                if (finger != null)
                {
                    Destroy(finger.gameObject);
                }

                if (newStage)
                {
                    MapPanel mapPanel = GameObject.FindObjectOfType<MapPanel>();
                    if (mapPanel != null && mapPanel.miniAlun != null)
                    {
                        mapPanel.miniAlun.transform.SetParent(go.transform);
                        mapPanel.miniAlun.transform.localPosition = new Vector3(0, 80, 0);
                        mapPanel.miniAlun.GetComponent<UIWidget>().depth = 20;
                    }
                    if (info.mapid == 1 && stage.stage_id == 1)
                    {
                        GameObject fingerGo = NGUITools.AddChild(go.transform.parent.gameObject, ResLoader.Load("guider/GuiderFinger") as GameObject);
                        fingerGo.transform.localPosition = new Vector3(8, 29, 0);
                        UIPanel panel = fingerGo.GetComponent<UIPanel>();
                        if (panel != null)
                        {
                            panel.depth = 1;
                            panel.sortingOrder = 0;
                        }
                        fingerGo.name = "1_1_finger";
                    }
                }
            }

        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }


    }

    void UpdateState(Transform parent, TuituStageinfo data, PveShowmapResponce info)
    {

    }
    public void UpdateType(StageType type)
    {

        // Removes all children and loads the prefab numbered by the type's integer value, naming
        // it node as Reload does.
        Util.RemoveChildren(this.transform);
        if (type == StageType.Elite)
        {
            GameObject go = NGUITools.AddChild(this.gameObject, ResLoader.Load<GameObject>("Chapter/Stage_" + (int)type));
            go.name = "node";

        }
        else
        {
            GameObject go = NGUITools.AddChild(this.gameObject, ResLoader.Load<GameObject>("Chapter/Stage_" + (int)type));
            go.name = "node";
        }

    }

}
