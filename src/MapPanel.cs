/*
 * Runs the chapter map screen. It picks a chapter and a map type (a tab), then gets the map's
 * PveShowmapResponce from the PlayerData cache or from the server. It builds the chapter prefab
 * under Panel/map and wires up the stage nodes, the two challenge nodes and the star treasure
 * boxes. Setting chapterId or typeId runs a setter that rebuilds `chapter` from the TuituMapinfo
 * table and calls ShowStage, which ends in reloadPanel, so changing either property reloads the
 * whole map. OnEnable starts continueLoad, which restores the selected tab and then either
 * requests the current map or returns to the stage just fought. The static `entry` switches
 * between the normal map and the Sakura challenge map, and this changes the tabs, arrows, shop
 * button, box bar and resource bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommandDataObjects;
using Data;
using Spine.Unity;

//章节地图
public class MapPanel : MonoBehaviour
{
    /// <summary>
    /// Callback type for loadBoxAni, which runs it one frame later.
    /// </summary>
    private delegate void boxAniFinished();

    public enum Entry
    {
        Normal = 0,
        Sakura = 1,
    }
    /// <summary>
    /// Static, so the mode stays set while the panel is disabled and enabled again; OnEnable,
    /// continueLoad, reloadPanel, UpdateTab and PrsssRight all read it, so it has to be set before
    /// the panel is enabled.
    /// </summary>
    public static Entry entry = Entry.Normal;

    //交流赛相关常量 hard code
    const int C_SAKURA_K1_STAGE_ID = 1;
    /// <summary>
    /// Stage ids looked up in responce.sakura_challenge: K1 for the "A" node and K2 for the "B"
    /// node of a Sakura chapter prefab.
    /// </summary>
    const int C_SAKURA_K2_STAGE_ID = 2;
    public bool QuickBattle = false;
    public GameObject miniAlun;

    private ChapterInfo _chapter;
    /// <summary>
    /// Plain accessor; unlike chapterId and typeId, assigning it does not trigger a reload.
    /// </summary>
    public ChapterInfo chapter
    {
        get { return _chapter; }
        set { _chapter = value; }
    }

    private int _chapterId;
    /// <summary>
    /// Each of these looks the child up again on every access; if the path is missing, Find returns
    /// null and reading .gameObject throws.
    /// </summary>
    private GameObject aniBlack { get { return transform.Find("Panel/black").gameObject; } }
    private GameObject right { get { return transform.Find("Panel/arrow/right").gameObject; } }
    private GameObject left { get { return transform.Find("Panel/arrow/left").gameObject; } }

    private Transform _trans;
    private bool firstLoaded = true;
    /// <summary>
    /// continueLoad writes 10 here for the Sakura entry. Writing the field directly skips the
    /// setter's reload, and continueLoad and GoMap rely on that.
    /// </summary>
    private int _typeId = 1;  //地图类型： normal 1  elite 2   boss 3
    public int typeId
    {
        get { return _typeId; }
        // Looks up the key "chapterId_value", e.g. chapter 3 and type 2 give "3_2". If there is no
        // row, the old chapter is kept, but the new type is still stored and ShowStage(true) still
        // runs, so the tab path picks the map id to show.
        set
        {
            Data.TuituMapinfo mapinfo = Data.TuituMapinfo.create(chapterId + "_" + value);
            if (mapinfo == null) { Debug.Log(string.Format("{0}-{1} not found(mapinfo.plist)", chapterId, value)); }
            else { chapter = new ChapterInfo(mapinfo); }
            _typeId = value;
            ShowStage(true);
        }
    }

    public int chapterId
    {
        get { return _chapterId; }
        // Disables both arrow colliders first, so repeated clicks can't start a second load;
        // ShowStage's non-tab path turns them back on. If the table has no row for the new id,
        // _chapterId is left unchanged and the current chapter is reloaded.
        set
        {
            EnableNextBtn(false);
            Data.TuituMapinfo mapinfo = Data.TuituMapinfo.create(value + "_" + typeId);
            if (mapinfo == null) { Debug.Log(string.Format("{0}-{1} not found(mapinfo.plist)", _chapterId, typeId)); }
            else
            {
                _chapterId = value;
                chapter = new ChapterInfo(mapinfo);
            }
            ShowStage();
        }
    }

    private Camera alunCamera;
    /// <summary>
    /// index is 0-based, so index 2 matches the stagelist record with stageid 3. With no record,
    /// the stage can be fought only when it is the response's current stage. With a record, a
    /// type-1 stage with 3 stars is refused, and a 0-star stage is allowed only if it is the
    /// current one.
    /// </summary>
    private bool canStageFighting(int index, PveShowmapResponce responce)
    {
        Data.TuituStageinfo s = chapter[index];
		CommandDataObjects.StageInfo one = responce.stagelist.Find(one2 => one2.stageid == (index + 1));
        if(one == null)
        {

            if (responce.stageid != s.stage_id)
                return false;
        }
        else
        {
            if (one.star == 3 && s.stage_type==1) return false;
            if (one.star == 0 && responce.stageid != one.stageid) return false;
        }

        return true;
    }

    #region load_box_ani
    /// <summary>
    /// WaitForSeconds(0) resumes on a later frame before cbk runs. The box click uses this to
    /// subscribe to the Spine End event after SetAnimation has been called.
    /// </summary>
    private IEnumerator loadBoxAni(boxAniFinished cbk)
    {
        yield return new WaitForSeconds(0f);
        cbk();
    }

    /// <summary>
    /// True while a PveOpenbox request is in flight; the reward panel's background click checks it
    /// so the panel can't be closed mid-request, and the response callback clears it whatever the
    /// result.
    /// </summary>
    bool boxOpenserver = false;
    #endregion

    //点击第index个stage
    public void onStage(int tag, PveShowmapResponce responce, int exChallengeType = -1)
    {
        Data.TuituStageinfo stage = exChallengeType >= 0 ? Data.TuituStageinfo.create(chapter.map.map_id + "_" + exChallengeType + "_" + (tag + 1)) : chapter[tag];             //stage

        if (stage == null) { return; }

        if (exChallengeType < 0)
        {
            // Ignores the click unless the stage already has a record or is the current stage, so
            // locked stages do nothing.
            if (!(responce.stagelist.Find(one => tag + 1 == one.stageid) != null || responce.stageid == tag + 1)) { return; }

            // Opens the stage window only when the server allows fighting. It skips 3-star type-1
            // stages, and it skips when an object named UI_MapStage already exists, so a second
            // click can't open a duplicate.
            System.Action<PveShowstageResponce> openstage = (PveShowstageResponce info) =>
            {
                if (info.allow_fighting == 1)
                {
                    if (stage.stage_type == 1 && info.star == 3) { return; }
                    if (GameObject.Find("UI_MapStage") != null) { return; }
                    GameObject go = NGUITools.AddChild(gameObject, (ResLoader.Load("c/UI_MapStage") as GameObject));
                    go.name = "UI_MapStage";
                    go.GetComponent<StagePanel>().reload(stage, info);
                }
            };

            // Stage details are cached per stage in PlayerData. On a miss, PveShowstage is
            // requested and the result is cached and opened only on code 0; on a failure nothing
            // opens.
            PveShowstageResponce stageDeal = PlayerData.Instance.GetStageOne(stage);
            if (stageDeal == null)
            {
                StartCoroutine(ServerCommand.create(Command.PveShowstage, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<int>("mapid", stage.map_id).addPostValue<int>("type", stage.type_id).addPostValue<int>("stageid", stage.stage_id).send<PveShowstageResponce>((code, info) =>
                {
                    if (code == 0)
                    {
                        PlayerData.Instance.SetStageOne(info, stage);
                        openstage(info);
                    }
                },
                null));
            }
            else
            {
                openstage(stageDeal);
            }
        }
        else
        {
            // Only type 11 is handled; any other non-negative type returns after the stage lookup.
            if (exChallengeType == 11)
            {
                // 交流赛只有k1 k2 hard code
                SakuraChallengeOne one = responce.sakura_challenge.Find(o => o.stageid == (tag + 1));
                // A stage with no status record counts as locked.
                ChallengeStage status = one != null ? (ChallengeStage)one.status : ChallengeStage.Lock;
                if (status == ChallengeStage.Lock)
                {
                    // Collects this map's stages with type_id 10 and stage_type 2. tag 0 names the
                    // first match and tag 1 the last, in the order the items enumerate. With no
                    // match the pair is default, its Value is null, and the catch shows the
                    // fallback tip.
                    var query = Data.TuituStageinfo.items.Where(one1 => { return one1.Value.map_id == chapter.map.map_id && one1.Value.type_id == 10 && one1.Value.stage_type == 2; });
                    var k1 = query.ToList().Find(one1 => { return one1.Value.map_id == chapter.map.map_id && one1.Value.type_id == 10 && one1.Value.stage_type == 2; });
                    var k2 = query.ToList().FindLast(one1 => { return one1.Value.map_id == chapter.map.map_id && one1.Value.type_id == 10 && one1.Value.stage_type == 2; });

                    try
                    {
                        var _k = tag == 0 ? k1 : k2;
                        Util.Tip(StrUtil.GetText("str_10618", StrUtil.GetText(_k.Value.stage_name)));
                    }
                    catch (System.Exception)
                    {
                        Util.Tip(StrUtil.GetText("未解锁"));
                    }
                    return;
                }
                else if (status == ChallengeStage.TimeOver)
                {
                    Util.Tip(StrUtil.GetText("str_10619"));
                    return;
                }
                // Unlocked stages that are not timed out ask the server first and open
                // SakuraChallengeWindow only on code 0.
                StartCoroutine(ServerCommand.create(Command.PveSakurachallengeshowstage, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue<int>("mapid", chapter.map.map_id)
                    .addPostValue<int>("stageid", tag + 1)
                    .send<PveSakurachallengeshowstageResponce>(
                    (code, obj) =>
                    {

                        if (code == 0)
                        {
                            GameObject go = NGUITools.AddChild(gameObject, (ResLoader.Load("UI/SakuraChallengeWindow") as GameObject));
                            go.name = "SakuraChallengeWindow";
                            go.GetComponent<ChallengeStageSakura>().reload(stage, 1);
                        }

                    }
                    ));
            }
        }
    }

    //点击第index个stage
    public void onStage(GameObject obj, PveShowmapResponce responce)
    {
        // Stage nodes are named by their 1-based stage number, so "4" gives index 3; a non-numeric
        // name makes int.Parse throw.
        int index = int.Parse(obj.name) - 1;

        onStage(index, responce);
    }

    //从战斗结束返回到地图
    public void GoMap(int mapid, int typeid)
    {
        // Writes the field so the chapterId setter does not load, then the typeId setter loads
        // once through ShowStage(true).
        _chapterId = mapid;
        typeId = typeid;
    }

    public void onPopupBack(GameObject obj)
    {
        obj.SetActive(false);
    }

    public void onPreviousChapter(GameObject obj)
    {
        // Stops at chapter 1.
        if (chapterId <= 1) { return; }
        chapterId -= 1;
    }

    public void onNextChapterChapter(GameObject obj)
    {
        // No upper bound here; if the next id has no table row, the setter keeps the current id
        // and reloads it.
        chapterId += 1;
    }

    private void removeMap()
    {
        // GameObject.Find searches the whole scene by name and clears whichever active object
        // named "map" it returns first.
        Util.RemoveChildren(GameObject.Find("map").transform);
    }

    /// <summary>
    /// Rebuilds the map view from one map response. When chapter is set, it clears the old nodes,
    /// builds the chapter prefab, wires stage nodes, challenge nodes and boxes, and may resume the
    /// last fought stage. It then always refreshes the tabs and both arrows.
    /// </summary>
    private void reloadPanel(PveShowmapResponce responce)
    {
        Transform m_Map_trans = transform.Find("Panel/map").transform;
        transform.Find("Panel").gameObject.SetActive(true);

        Util.SetActiveSafe(transform.Find("Panel/TopLeft/title/help/btnHelp_Normal"), entry == Entry.Normal);
        Util.SetActiveSafe(transform.Find("Panel/TopLeft/title/help/btnHelp_Sakura"), entry == Entry.Sakura);

        if (chapter != null)
        {
            //miniAlun
            if (miniAlun != null)
            {
                miniAlun.transform.SetParent(transform);
                // Moves miniAlun under the panel before the map children are removed, which keeps
                // it apart from them, and parks it far out of view.
                miniAlun.transform.localPosition = Vector3.one * 9999;
            }
            
            removeMap();

            Debug.Log(string.Format("load:{0}-{1}", chapterId, typeId));
            string resName = string.Format("Chapter/Chapter_{0}_{1}", chapterId, typeId);
            GameObject chapterPrefab = (ResLoader.Load(resName) as GameObject);
            if (chapterPrefab == null)
            {
                print(resName + "not found");
            }
            #region 没有明细返回
            else if (responce.starnum == 0 && responce.stageid == 0 && typeId != 1)
            {
                Util.Tip(string.Format(StrUtil.GetText("str_10150"), typeId == 2 ? StrUtil.GetText("str_10151") : StrUtil.GetText("str_10152")));
            }
            #endregion 
            else
            {
                Util.DoTexture(m_Map_trans, "bg/" + chapter.map.map_pic);
                GameObject chapterObj = NGUITools.AddChild(m_Map_trans.gameObject, chapterPrefab);
                // The name "chapter-type", e.g. "3-2", is parsed by continueLoad to tell whether
                // the entry mode changed since the map was built.
                chapterObj.name = chapterId + "-" + typeId;


                transform.Find("Panel/BottomLeft/bottomleft/Progress Bar").gameObject.SetActive(true);
                Util.Text(transform.Find("Panel/TopLeft/title/help/Label"), chapter.map.map_name);
                transform.Find("Panel/TopLeft/title/help").GetComponent<UITable>().Reposition();

                // Skips wiring when the chapter has no first stage.
                if (chapter[0] != null)
                {
                    foreach (TuituStageinfo s in chapter)
                    {
                        // Stage nodes are matched by child name equal to stage_id; a missing node
                        // is only logged.
                        if (chapterObj.transform.Find(string.Empty + s.stage_id) != null)
                        {
                            chapterObj.transform.Find(s.stage_id + string.Empty).gameObject.AddComponent<StageNodeController>().Reload(s, responce);

                            // When returning from a battle with tempContinueFlag set, this reopens
                            // the stage just fought if it can still be fought and belongs to this
                            // chapter. The flag is cleared first, so this happens only once per
                            // return.
                            StageInfo last = PlayerData.Instance.currentStage;
                            int stageIndex = s.stage_id - 1;//当前关卡索引
                            if (last != null
                                && canStageFighting(stageIndex, responce)
                                && stageIndex == (last.info.stage_id - 1)
                                && last.info.map_id == chapterId
                                && PlayerData.Instance.tempContinueFlag)//如果服务端返回的数据表明继续战斗
                            {
                                PlayerData.Instance.tempContinueFlag = false;
                                // Finds the node by global name, e.g. stageIndex 3 looks for "4".
                                onStage(GameObject.Find(string.Empty + (stageIndex + 1)), responce);
                            }
                        }
                        else
                        {
                            print("stage node missing:" + s.stage_id);
                        }
                    }

                    //挑战赛挂钩子end
                    if (entry == Entry.Sakura)
                    {
                        // Sakura prefabs hold the K1 and K2 nodes as "A" and "B". Status 1 shows
                        // in colour and any other status is grayed. Tweens run while the status is
                        // at most UnlockAll, and clicks go to onStage with type 11 and tag 0 or 1.
                        var k1root = chapterObj.transform.Find("A");
                        var k2root = chapterObj.transform.Find("B");
                        if (k1root != null && k2root != null && responce != null)
                        {
                            // A missing status record counts as 0.
                            int kstate1 = responce.sakura_challenge.Find(o => o.stageid == C_SAKURA_K1_STAGE_ID) != null ? responce.sakura_challenge.Find(o => o.stageid == C_SAKURA_K1_STAGE_ID).status : 0;
                            int kstate2 = responce.sakura_challenge.Find(o => o.stageid == C_SAKURA_K2_STAGE_ID) != null ? responce.sakura_challenge.Find(o => o.stageid == C_SAKURA_K2_STAGE_ID).status : 0;
                            foreach (var o in k1root.GetComponentsInChildren<UITexture>(true)) //灰化
                            {
                                Util.Gray(o.transform, !(kstate1 == 1));
                            }
                            foreach (var o in k2root.GetComponentsInChildren<UITexture>(true))
                            {
                                Util.Gray(o.transform, !(kstate2 == 1));
                            }

                            foreach (var o in k1root.GetComponentsInChildren<TweenPosition>())
                            {
                                o.enabled = (kstate1 <= (int)ChallengeStage.UnlockAll);
                            }
                            foreach (var o in k2root.GetComponentsInChildren<TweenPosition>())
                            {
                                o.enabled = (kstate2 <= (int)ChallengeStage.UnlockAll);
                            }


                            Util.OnClick(k1root, (GameObject go) =>{
                                onStage(0, responce, 11);
                            });
                            Util.OnClick(k2root, (GameObject go) =>{
                                onStage(1, responce, 11);
                            });
                        }
                    }

                }

                // Hides the prefab's "line" child, if one exists.
                DrawLine(chapterObj.transform);

                GameObject normaltab = (transform.Find("Panel/TopLeft/Taps/tab2").gameObject);

                // Adds a Guider to tab2 only once and only while it is visible.
                if (normaltab.gameObject.activeInHierarchy && normaltab.GetComponent<Guider>() == null)
                {
                    normaltab.AddComponent<Guider>();
                }

                // The guide-ended event fires one frame after the map is built.
                StartCoroutine(OnMapLoaded());

                // The shop button appears only in the Sakura entry; its click handler is set again
                // on every reload.
                Util.SetActiveSafe(transform.Find("Panel/btn_shop"), entry == Entry.Sakura);

                Util.OnClick(transform.Find("Panel/btn_shop"), (GameObject go) =>
                {
                    OnSakuraShop();
                });

                SetTreasureBox(transform, responce, m_Map_trans);
            }
        }

        // Runs even when chapter is null or the prefab was missing, so tabs and arrows still
        // refresh.
        UpdateTab();

        // Shows the left arrow only above each type's lowest chapter here: type 2 above 5, type 3
        // above 3, types 1 and 10 above 1. For example, type 2 at chapter 5 hides it.
        if (typeId == 2 && chapterId > 5)
        {
            left.SetActive(true);
        }
        else if (typeId == 3 && chapterId > 3)
        {
            left.SetActive(true);
        }
        else if (typeId == 1 && chapterId > 1)
        {
            left.SetActive(true);
        }
        else if (typeId == 10 && chapterId > 1)
        {
            left.SetActive(true);
        }
        else
        {
            left.SetActive(false);
        }

        //判断右键可用性
        var passStar = responce.stagelist.Find(one => one.stageid == chapter.map.stage_num && one.star > 0);
        if (entry == Entry.Normal)// N图
        {
            right.SetActive(passStar != null);
        }
        else if (entry == Entry.Sakura)// 挑战赛
        {
            right.SetActive(passStar != null && chapterId < 5);
        }
    }

    /// <summary>
    /// No lower bound here, unlike onPreviousChapter; the setter keeps the id when the table has no
    /// row for it.
    /// </summary>
    public void PressLeft()
    {
        chapterId -= 1;
    }

    /// <summary>
    /// Checks in order that the next map exists, that it is within open_chapter, and that the
    /// player level meets unlock_lv, with a tip for each failure. A non-normal tab in the Normal
    /// entry then needs the type-1 map of this chapter passed. Otherwise the current map must be
    /// cleared.
    /// </summary>
    public void PrsssRight()
    {
        Data.TuituMapinfo mapinfo = Data.TuituMapinfo.create((chapterId + 1) + "_" + typeId);

        if (mapinfo == null)
        {
            Util.Tip(StrUtil.GetText("str_10155"));
            return;
        }
        Debug.Log((chapterId + 1) + ":" + typeId);
        if (mapinfo.map_id > PlayerData.Instance.Switch.open_chapter)
        {
            Util.Tip(StrUtil.GetText("str_10155"));
            return;
        }

        if (PlayerData.Instance.level < mapinfo.unlock_lv)
        {
            Util.Tip(string.Format(StrUtil.GetText("str_10156"), mapinfo.map_id, mapinfo.unlock_lv));
            return;
        }

        if (typeId != 1 && entry == Entry.Normal)// N图
        {
            if (PlayerData.Instance.isType1MapPass(chapterId))
            {
                chapterId += 1;
            }
            else
            {
                Util.Tip(StrUtil.GetText("str_10157"));
                return;
            }
        }
        else
        {
            PveShowmapResponce mapResponceDeal;
            System.Action<PveShowmapResponce> donext = (PveShowmapResponce obj) =>
            {
                if (IsMapClear(obj))
                {
                    // The next map is looked up again here because this may run later, in a server
                    // callback.
                    var mapinfo2 = Data.TuituMapinfo.create((chapterId + 1) + "_" + typeId);
                    if (mapinfo2 != null && PlayerData.Instance.level >= mapinfo2.unlock_lv)
                    {
                        chapterId += 1;
                        Debug.Log("...." + mapinfo2.unlock_lv);
                    }
                }
            };

            // The cache and the request use type 1, or 10 for Sakura, not the current typeId.
            int maptype = 1;
            if (entry == Entry.Sakura)// 挑战赛
                maptype = 10;
            mapResponceDeal = PlayerData.Instance.GetMapOne(chapterId, maptype);
            if (mapResponceDeal == null)
            {
                // A failed request does nothing, so the chapter does not advance.
                StartCoroutine(ServerCommand.create(Command.PveShowmap, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<int>("mapid", chapterId).addPostValue<int>("type", maptype).send<PveShowmapResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        Debug.Log("pvemap type1");
                        PlayerData.Instance.SetMapOne(obj, maptype);
                        donext(obj);
                    }
                },
                null));

            }
            else
            {
                donext(mapResponceDeal);
            }
        }
    }

    /// <summary>
    /// tab1 shows only in the Normal entry. tab2 needs level 27 or more and chapter 5 or more, tab3
    /// needs level 15 or more and chapter 3 or more, and in the Sakura entry all three are hidden.
    /// Each visible tab runs its guide step.
    /// </summary>
    public void UpdateTab()
    {
        UIGrid taps = transform.Find("Panel/TopLeft/Taps").GetComponent<UIGrid>();

        bool isnormal = entry == Entry.Normal;

        Util.SetActiveSafe(taps.transform.Find("tab1"), isnormal);
        var tab2 = taps.transform.Find("tab2");
        tab2.gameObject.SetActive((PlayerData.Instance.level < 27 || chapterId < 5) ? false : isnormal);
        var tab3 = taps.transform.Find("tab3");
        tab3.gameObject.SetActive((PlayerData.Instance.level < 15 || chapterId < 3) ? false : isnormal);

        if (tab2.gameObject.activeInHierarchy)
        {
            GuideManager.Instance.RunConditionStep(GuideType.PveRank);
        }
        if (tab3.gameObject.activeInHierarchy)
        {
            GuideManager.Instance.RunConditionStep(GuideType.PveEquip);
        }
        taps.enabled = true;
    }

    /// <summary>
    /// Waits one frame after the map is built, then raises Guide_Ended.
    /// </summary>
    private IEnumerator OnMapLoaded()
    {
        yield return new WaitForSeconds(0f);

        Debug.Log(typeId + "===========");

        EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
    }

    private void Start()
    {
    }

    /// <summary>
    /// Restores state when the panel is enabled. It reads the selected tab, loads heroes if none
    /// are cached, and detects an entry-mode change from the existing map node. It then either
    /// fetches the player's current map or returns to the stage just fought.
    /// </summary>
    private IEnumerator continueLoad()
    {
        int tabid = 1;
        Transform taps = transform.Find("Panel/TopLeft/Taps/");
        foreach (UIToggle toggle in taps.GetComponentsInChildren<UIToggle>(true))
        {
            if (toggle.value)
                tabid = int.Parse(toggle.name.Substring(3, 1));
        }

        // Sets the field directly, so the setter's reload does not run here.
        _typeId = entry == Entry.Normal ? tabid : 10;

        if (PlayerData.Instance.cards.Count == 0)
        {
            // Waits for the hero list before loading the map, and only when no cards are cached.
            yield return StartCoroutine(ServerCommand.create(Command.HeroAll, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<HeroAllResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    PlayerData.Instance.SetHeroAll(obj, true);
                }
            },
            null));
        }

        _trans = transform.Find("Panel");
        //entry 切换的需要重载
        bool entryChanged = false;
        Transform mapNode = _trans.Find("map").childCount > 0 ? _trans.Find("map").GetChild(0) : null;
        if (mapNode != null)
        {
            string[] nodeName = mapNode.name.Split('-');
            if (nodeName.Length == 2)
            {
                int nodeType = 1;
                int.TryParse(nodeName[1], out nodeType);
                // Node type 10 with the Normal entry, or a type of 3 or less with Sakura, marks a
                // change; for example "4-10" under Normal sets entryChanged.
                entryChanged = (entry == Entry.Normal && nodeType > 3) || (entry == Entry.Sakura && nodeType <= 3);
            }
        }
        if ((firstLoaded || entryChanged) && PlayerData.Instance.currentStage == null)//从主页点击冒险模式更新服务端地图数据，通过查找关卡进入地图(该步骤找到关卡即返回)
        {
            // The request sends only the type, so the server picks the map; the response's mapid
            // becomes the chapter. Any exception during the rebuild shows an alert instead.
            yield return StartCoroutine(ServerCommand.create(Command.PveShowmap, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<int>("type", typeId).send<PveShowmapResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    try
                    {
                        transform.Find("Panel").gameObject.SetActive(true);

                        chapter = new ChapterInfo(Data.TuituMapinfo.create(obj.mapid + "_" + typeId));
                        _chapterId = obj.mapid;
                        if (chapter == null)
                        {
                            Debug.Log(string.Format("{0}-{1} not found(mapinfo.plist)", _chapterId, typeId));
                        }
                        PlayerData.Instance.SetMapOne(obj, typeId);
                        reloadPanel(obj);
                    }
                    catch (System.Exception)
                    {
                        Util.Alert(StrUtil.GetText("temp_10002"), false, null, null, string.Empty, false);
                    }
                }
            },
            null));
        }
        else if (PlayerData.Instance.currentStage != null)//从战斗页点击"战斗"返回
        {
            // Returning from a battle selects the tab of the stage's type, and SetToggle loads its
            // map.
            SetToggle(PlayerData.Instance.currentStage.info.type_id);
        }

        // After the first pass, OnValueChange ignores reselecting the tab that is already shown.
        firstLoaded = false;

        yield return new WaitForSeconds(0f);
    }

    private void OnDisable()
    {
        // Each Guider on this object or its parents is destroyed and a new one is added to the
        // same object.
        Guider[] guiders = transform.GetComponentsInParent<Guider>();
        foreach (Guider guider in guiders)
        {
            GameObject gameObject = guider.gameObject;
            Destroy(guider);
            gameObject.AddComponent<Guider>();
        }
        AudioManager.Instance.replaceBgm(string.Empty);
    }

    private void OnEnable()
    {
        GameObject go = GameObject.Find("UI_yindaoLULU");
        if (go != null)
            Destroy(go);
        
        Debug.Log("======" + entry);
        // Clears the box-animation overlay and turns the arrows back on, in case the panel was
        // disabled mid-load or mid-animation.
        aniBlack.SetActive(false);
        EnableNextBtn(true);
        // A stage of type other than 4 marks a first load, so OnValueChange still reloads even
        // when the same tab is reselected. A type-4 stage is dropped, so continueLoad treats the
        // visit as a fresh entry.
        if (PlayerData.Instance.currentStage != null)
        {
            if (PlayerData.Instance.currentStage.info.type_id != 4)
            {
                firstLoaded = true;
            }
            else
            {
                PlayerData.Instance.currentStage = null;
            }
        }

        StartCoroutine(continueLoad());

        // Guide steps are chosen by level: the card-pick step only at the exact switch level, then
        // level bands 20–23, 24–27 and 28 or more.
        GuideManager.Instance.checkCondition();
        int arena = PlayerData.Instance.Switch.second_pick10_free_lv;
        if (PlayerData.Instance.level == arena)
        {
            GuideManager.Instance.RunConditionStep(GuideType.CardPick1);
        }
        if (PlayerData.Instance.level >= 20 && PlayerData.Instance.level < 24)
        {
            GuideManager.Instance.RunConditionStep(GuideType.Adv);
        }
        if (PlayerData.Instance.level >= 24 && PlayerData.Instance.level < 28)
        {
            GuideManager.Instance.RunConditionStep(GuideType.Sula);
        }
        if (PlayerData.Instance.level >= 28)
        {
            GuideManager.Instance.RunConditionStep(GuideType.Tower1);
        }

        //关掉动态判断
        ResourcesController res = transform.GetComponentInChildren<ResourcesController>();
        if (res != null)
        {
            // The resource bar shows the challenge coin in the Sakura entry and gold in the Normal
            // entry, then re-initialises.
            switch (entry)
            {
                case MapPanel.Entry.Sakura:
                    res.needs = new System.Collections.Generic.List<ResType>() { ResType.Ap, ResType.SakuraCoin, ResType.Diamond };
                    break;
                case MapPanel.Entry.Normal:
                    res.needs = new System.Collections.Generic.List<ResType>() { ResType.Ap, ResType.Gold, ResType.Diamond };
                    break;
                default:
                    break;

            }
            res.InitRes();
        }
    }

    /// <summary>
    /// Only the colliders change, so the arrows stay visible but ignore clicks while a load is
    /// pending.
    /// </summary>
    private void EnableNextBtn(bool value)
    {
        right.GetComponent<BoxCollider>().enabled = value;
        left.GetComponent<BoxCollider>().enabled = value;
    }

    public void SetToggle(int index)
    {
        // Types above 3 (such as 10) have no tab, so the map is loaded directly through the typeId
        // setter. This needs a current stage.
        if (index > 3 && PlayerData.Instance.currentStage != null)
        {
            _chapterId = PlayerData.Instance.currentStage.info.map_id;
            typeId = PlayerData.Instance.currentStage.info.type_id;
            return;
        }
        // Uses _trans, which continueLoad sets before it calls this.
        Transform taps = _trans.Find("TopLeft/Taps/");
        if (PlayerData.Instance.currentStage != null)
        {
            _chapterId = PlayerData.Instance.currentStage.info.map_id;
        }
        foreach (UIToggle toggle in taps.GetComponentsInChildren<UIToggle>())
        {
            // Turns on only the toggle whose digit matches index, then loads through
            // OnValueChange.
            toggle.Set(int.Parse(toggle.name.Substring(3, 1)) == index);
        }
        OnValueChange((taps.FindChild("tab" + index)).gameObject);
    }

    /// <summary>
    /// isTab is true when the type changed. That path asks for the player's map of the new type,
    /// then reloads or moves chapterId to fit the response. The other path reloads the current
    /// chapterId and typeId and always re-enables the arrows.
    /// </summary>
    private void ShowStage(bool isTab = false)
    {
        if (isTab)
        {
            System.Action<PveShowmapResponce> donext_tab = (PveShowmapResponce obj) =>
            {
                chapter = new ChapterInfo(Data.TuituMapinfo.create(chapterId + "_" + typeId));

                // If the server's map differs, chapterId is reassigned, which runs its setter and
                // reloads through the non-tab path. Example: chapterId 6 with response map 4 gives
                // 4; chapterId 2 with response map 4 keeps 2 when it has a map entry.
                if (obj.mapid == chapterId)
                {
                    reloadPanel(obj);

                }
                else
                {
                    if (chapterId < obj.mapid && chapter.map != null)
                        chapterId = chapterId;
                    else
                        chapterId = obj.mapid;
                }

            };

            // The cache key uses the player's map id for this type, while the request sends only
            // the type.
            int mapid = PlayerData.Instance.GetMapidWithType(typeId);
            PveShowmapResponce mapResponceDeal = PlayerData.Instance.GetMapOne(mapid, typeId);
            if (mapResponceDeal == null)
            {
                StartCoroutine(ServerCommand.create(Command.PveShowmap, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<int>("type", typeId).send<PveShowmapResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        PlayerData.Instance.SetMapOne(obj, typeId);
                        donext_tab(obj);
                    }
                },
                null));


            }
            else
            {
                donext_tab(mapResponceDeal);
            }
        }
        else
        {
            System.Action<PveShowmapResponce> donext_nottab = (PveShowmapResponce obj) =>
            {
                chapter = new ChapterInfo(Data.TuituMapinfo.create(chapterId + "_" + typeId));
                reloadPanel(obj);
            };

            PveShowmapResponce mapResponceDeal = PlayerData.Instance.GetMapOne(chapterId, typeId);
            if (mapResponceDeal == null)
            {
                // The response is cached after the reload and only on code 0; the arrows are
                // re-enabled on either result.
                StartCoroutine(ServerCommand.create(Command.PveShowmap, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue<int>("mapid", chapterId).addPostValue<int>("type", typeId).send<PveShowmapResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        Debug.Log("pvemap all");
                        donext_nottab(obj);
                        PlayerData.Instance.SetMapOne(obj, typeId);
                    }
                    EnableNextBtn(true);
                },
                null));
            }
            else
            {
                donext_nottab(mapResponceDeal);
                EnableNextBtn(true);
            }
        }
    }

    private void DrawLine(Transform map)
    {
        Util.SetActiveSafe(map.Find("line"), false);
    }

    private void Update()
    {
        // The child camera is looked up until one is found, then its culling mask is forced to the
        // UI layer every frame.
        if (alunCamera == null)
        {
            alunCamera = transform.GetComponentInChildren<Camera>();
        }
        if (alunCamera != null)
        {
            alunCamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
        }
    }

    //按键回调
    public void OnValueChange(GameObject obj)
    {
        // "tab3" gives 3.
        int index = int.Parse(obj.name.Substring(3, 1));
        // Reselecting the shown tab is ignored, except while firstLoaded is true.
        if (index == typeId && !firstLoaded) { return; }

        typeId = index;
    }

    public void OnBack()
    {
        // Clearing currentStage stops the next OnEnable from treating the visit as a return from
        // battle.
        SceneMgr.Instance.Pop();

        PlayerData.Instance.currentStage = null;
    }

    public void OnBoxClick(GameObject go)
    {
        if (chapter == null) { return; }

        // Box objects are named by their 1-based number, so "2" reads the awards at index 1.
        int index = int.Parse(go.name) - 1;
        Transform t = go.transform.Find("grid");
        List<KeyValuePair<string, int[]>> awards = chapter.getAwards(index);
        // Fills at most four slots and hides the rest. In each award array, [0] is the count
        // shown, [1] picks the frame sprite, [2] is compared with ItemType.Card, and [4] above 0
        // shows the fragment mark.
        for (int i = 0; i < 4; i++)
        {
            if (i < awards.Count)
            {
                t.Find("Item_" + (i + 1)).gameObject.SetActive(true);
                t.Find("Item_" + (i + 1) + "/Label").GetComponent<UILabel>().text = string.Empty + awards[i].Value[0];
                Util.DoTexture(t.Find("Item_" + (i + 1) + "/icon"), "award/" + awards[i].Key);
                Util.MaskHeadIcon(t.Find("Item_" + (i + 1) + "/icon"), awards[i].Value[2] == (int)ItemType.Card);
                Util.SetActiveSafe(t.Find("Item_" + (i + 1) + "/fragment"), awards[i].Value[4] > 0);
                t.Find("Item_" + (i + 1)).GetComponent<UISprite>().spriteName = awards[i].Value[2] == (int)ItemType.Card ? Util.Color2Circle(awards[i].Value[1]) : Util.Color2Item(awards[i].Value[1]);
            }
            else
            {
                t.Find("Item_" + (i + 1)).gameObject.SetActive(false);
            }
        }
        t.GetComponent<UIGrid>().enabled = true;
    }

    public void OnTempHelp()
    {
        // Each call adds another help window; clicking its bg destroys that window.
        GameObject go = NGUITools.AddChild(gameObject, ResLoader.Load("UI/UI_Help") as GameObject);

        go.name = "help";

        Util.OnClick(go.transform.Find("bg").gameObject, (GameObject o) =>
        {
            Destroy(go);
        }, true);

    }

    private bool IsMapClear(PveShowmapResponce responce)
    {
        // Cleared means no current stage and at least one star; stageid 0 with 24 stars gives
        // true, and stageid 0 with 0 stars gives false.
        return (responce.stageid == 0 && responce.starnum > 0);
    }

    //UI_PopupWindow_Box 宝箱用的字段
    private Transform rewardLayer { get { Transform t = transform.Find("PopupWindow_Reward"); if (t == null) { GameObject go = NGUITools.AddChild(gameObject, ResLoader.Load("c/map/PopupWindow_Reward") as GameObject); go.name = "PopupWindow_Reward"; t = go.transform; } return t; } }

    /// <summary>
    /// Shown only in the Normal entry and not while a guide runs. The progress bar is starnum /
    /// (stage_num × 3); for example 12 stars on 8 stages gives 0.5. Box i needs sn × stage_num
    /// stars; with sn 2 and 8 stages that is 16, shown as "12/16".
    /// </summary>
    private void SetTreasureBox(Transform parent, PveShowmapResponce responce, Transform m_Map_trans)
    {
        Transform boxParent = parent.Find("Panel/BottomLeft/bottomleft"); //宝箱父物体

        boxParent.gameObject.SetActive(!GuideManager.Instance.guideing && entry == Entry.Normal);

        boxParent.Find("Progress Bar").GetComponent<UISlider>().value = (float)responce.starnum / (chapter.map.stage_num * 3);

        for (int i = 0; i < responce.boxlist.Count; i++)
        {
            CommandDataObjects.BoxInfo boxinfo = responce.boxlist[i];

            string boxName = "Btn_" + (i + 1); //宝箱名字
            GameObject boxBtn = boxParent.Find(boxName).gameObject;

            boxParent.Find("Label_" + (i + 1)).gameObject.SetActive(true);
            int nCount = boxinfo.sn * chapter.map.stage_num;

            // The count is shown until the stars reach the threshold and the box is opened; only
            // then the label switches to the finished text.
            boxParent.Find("Label_" + (i + 1)).GetComponent<UILabel>().text = responce.starnum < nCount || boxinfo.open != 1 ? responce.starnum + "/" + nCount : StrUtil.GetText("str_10153");
            // box_0 shows for not claimable, box_1 for claimable and not opened, box_2 for opened;
            // the tween runs only when get is 0.
            boxParent.Find(boxName + "/box_0").gameObject.SetActive(boxinfo.open == 0 && boxinfo.get == 0);
            boxParent.Find(boxName + "/box_1").gameObject.SetActive(boxinfo.get == 1 && boxinfo.open == 0);
            boxParent.Find(boxName + "/box_2").gameObject.SetActive(boxinfo.open == 1);
            boxParent.Find(boxName + "/box_ani").gameObject.SetActive(false);

            boxBtn.GetComponent<UIPlayTween>().enabled = boxinfo.get == 0;
            // Fills each box's preview grid with its awards in advance.
            OnBoxClick(boxParent.Find(i + 1 +"").gameObject);

            if (boxinfo.get == 1 && boxinfo.open == 0) //可领取
            {
                Util.OnClick(boxBtn, (GameObject go) =>
                {
                    // Ignores the click once the captured box record is marked both collected and
                    // opened.
                    if (boxinfo.get == 1 && boxinfo.open == 1)
                    {
                        return;
                    }
                    // "Btn_2" gives box 2, which selects the animation, the child objects and the
                    // server sn.
                    int boxkey = int.Parse(go.name.Split('_')[1]);
                    Transform boxGray = boxParent.Find("Btn_" + boxkey + "/box_0");
                    Transform boxNoraml = boxParent.Find("Btn_" + boxkey + "/box_1");
                    Transform boxOpen = boxParent.Find("Btn_" + boxkey + "/box_2");
                    SkeletonAnimation ani = boxParent.Find("Btn_" + boxkey + "/box_ani").GetComponent<SkeletonAnimation>();

                    // Fills and shows the reward panel. The background click closes it unless a
                    // request is pending, and the button sends PveOpenbox.
                    System.Action open = delegate()
                    {
                        Transform rewardPanel = rewardLayer;
                        rewardPanel.gameObject.SetActive(true);

                        Transform bg = rewardPanel.Find("box/grid");

                        List<KeyValuePair<string, int[]>> awards = chapter.getAwards(boxkey - 1);

                        for (int j = 0; j < 4; j++)
                        {
                            if (j < awards.Count)
                            {
                                Transform t = bg.Find("item_" + (j + 1));
                                t.gameObject.SetActive(true);
                                t.Find("count").GetComponent<UILabel>().text = string.Empty + awards[j].Value[0];
                                Util.DoTexture(t.Find("icon"), "award/" + awards[j].Key);


                                int[] award = awards[j].Value;

                                ItemType at = (ItemType)award[2];


                                Util.MaskHeadIcon(t.Find("icon"), at == ItemType.Card);
                                t.GetComponent<UISprite>().spriteName = at == ItemType.Card ? Util.Color2Circle(award[1]) : Util.Color2Item(award[1]);

                                t.Find("cbox").GetComponent<UISprite>().spriteName = string.Empty;
                                Util.SetActiveSafe(t.Find("fragment"), award[4] > 0);

                                // A tip controller and a 100-unit collider are added once per item
                                // slot, so tapping an item can show its tip; they are
                                // re-initialised with [3] and [2] on each open.
                                ItemTipController con = t.GetComponent<ItemTipController>();
                                if (con == null)
                                {
                                    con = t.gameObject.AddComponent<ItemTipController>();
                                }

                                if (t.GetComponent<BoxCollider>() == null)
                                {
                                    BoxCollider collider = t.gameObject.AddComponent<BoxCollider>();
                                    collider.size = Vector3.one * 100;
                                }
                                con.Init(award[3], award[2]);


                            }
                            else
                            {
                                bg.Find("item_" + (j + 1)).gameObject.SetActive(false);
                            }
                        }
                        bg.GetComponent<UIGrid>().enabled = true;


                        Util.OnClick(rewardPanel.Find("blackbg").gameObject, (GameObject o) =>
                        {
                            if (boxOpenserver)
                            {
                                return;
                            }
                            rewardPanel.gameObject.SetActive(false);
                            ani.gameObject.SetActive(false);
                            // Closing without opening restores the claimable look and the star
                            // label.
                            boxGray.gameObject.SetActive(false);
                            boxNoraml.gameObject.SetActive(true);
                            boxOpen.gameObject.SetActive(false);

                            var count1 = chapter.map.stage_num * boxinfo.sn;
                            boxParent.Find("Label_" + boxkey).GetComponent<UILabel>().text = responce.starnum < count1 || boxinfo.open != 1 ? responce.starnum + "/" + count1 : StrUtil.GetText("str_10153");

                        }, true);

                        Util.OnClick(rewardPanel.Find("box/btn").gameObject, delegate(GameObject o)
                        {
                            boxOpenserver = true;

                            StartCoroutine(
                                ServerCommand.create(Command.PveOpenbox, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                                .addPostValue<int>("mapid", chapterId)
                                .addPostValue<int>("type", typeId)
                                .addPostValue<int>("sn", boxkey)
                                .send<PveOpenboxResponce>((code, obj) =>
                                {
                                    if (code == 0)
                                    {
                                        // The cached response is marked opened and collected
                                        // only once the server has opened the box, so a failed
                                        // request leaves it to be opened again.
                                        var findBox = responce.boxlist.Find(b => b.sn == boxkey);
                                        if (findBox != null)
                                        {
                                            findBox.open = 1;
                                            findBox.get = 1;
                                        }
                                        // After a successful open, the box gets an empty click
                                        // handler, the loot goes into PlayerData, and the opened
                                        // sprite and finished label are shown.
                                        Util.OnClick(go, (GameObject nil) => { }, true);
                                        PlayerData.Instance.addLoot(obj.herolist);
                                        PlayerData.Instance.addLoot(obj.eqplist);
                                        PlayerData.Instance.addLoot(obj.itemlist);

                                        boxGray.gameObject.SetActive(false);
                                        boxNoraml.gameObject.SetActive(false);
                                        boxOpen.gameObject.SetActive(true);
                                        ani.gameObject.SetActive(false);

                                        Util.SetActiveSafe(rewardPanel, false);

                                        go.GetComponent<UIPlayTween>().enabled = false; //移除动画
                                        Util.SetActiveSafe(boxParent.Find("Label_" + boxkey),false);
                                        Util.SetActiveSafe(boxParent.Find("Label_" + boxkey),true);
                                        boxParent.Find("Label_" + boxkey).GetComponent<UILabel>().text = StrUtil.GetText("str_10153");
                                    }
                                    boxOpenserver = false;

                                }, o.transform));
                        }, true);
                    };

                    ani.gameObject.SetActive(true);
                    if (ani != null)
                    {
                        boxGray.gameObject.SetActive(false);
                        boxNoraml.gameObject.SetActive(false);
                        boxOpen.gameObject.SetActive(false);
                        boxParent.Find("Label_" + boxkey).GetComponent<UILabel>().text = string.Empty;
                        // Hides every box state and the label, blocks the screen with the overlay
                        // and plays the box's Spine animation, "box2" for box 2.
                        aniBlack.SetActive(true);
                        EventAudioListener.Instance.PlayOneShot("map_tbox");
                        ani.state.SetAnimation(0, "box" + boxkey, false);
                        StartCoroutine(loadBoxAni(delegate()
                        {
                            Spine.AnimationState.StartEndDelegate handle = null;
                            
                            // When the Spine animation ends, the overlay is hidden and the reward
                            // panel opens.
                            Spine.AnimationState.StartEndDelegate @delegate = delegate(Spine.AnimationState state, int track)
                            {
                                aniBlack.SetActive(false);
                                open();
                            };
                            handle = @delegate;
                            ani.state.End += handle;
                        })
                        );

                        ani.gameObject.SetActive(true);
                    }
                }, true);
             }
             else
             {
                 // Boxes that are not claimable get an empty click handler.
                 Util.OnClick(boxBtn, (GameObject go) => { }, true);
             }
         }
    }

    /// <summary>
    /// 挑战赛跳转商店处理
    /// </summary>
    private void OnSakuraShop()
    {
        Debug.Log("openshop");
        // The shop is created once as a child named UI_Shop and reactivated on later calls.
        Transform t = transform.Find("UI_Shop");
        if (t == null)
        {
            GameObject go = NGUITools.AddChild(gameObject, (ResLoader.Load("c/UI_Shop") as GameObject));
            go.name = "UI_Shop";
            t = go.transform;
            t.GetComponent<ShopPanel>().SetShop(ShopBase.ShopType.Common, 201, true);
                        // The resource bar is refreshed when the shop closes and after each
                        // purchase.
                        ResourcesController resCtrl = transform.GetComponentInChildren<ResourcesController>();
            t.GetComponent<ShopPanel>().OnClose += () =>
            {
                if (resCtrl != null)
                    resCtrl.DoUpdate();
            };
            t.GetComponent<ShopPanel>().buyFinisedVoid += () =>
            {
                if (resCtrl != null)
                    resCtrl.DoUpdate();
            };
        }
        Util.SetActiveSafe(t, true);
    }

}
