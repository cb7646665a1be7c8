/*
 * Runs the tower screen. It loads the player's tower from the server, builds the node map for the
 * tower's class level and pushes point data into each TowerCell. The player can then edit guards
 * and loot boxes (Self), view and manage production (Preview) or raid a searched opponent's tower
 * (Enemy). The static status, read by every TowerCell, selects the mode, and OnLoadMap is the
 * central refresh that reloads map, cell data, HUD and button handlers after each mode change or
 * server reply. towerOpen holds the current server data; its setter keeps the player's own points,
 * level and material in separate fields, because entering an enemy tower overwrites towerOpen and
 * the own values must be restored when leaving. During a raid, TowerCell.OnNextPosition and OnVs
 * step through nodes, CalaLeftHp settles each fight from combat values, and battleCache records
 * the heroes used per point for GetFightCode to send with the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helix;
using CommandDataObjects;
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;


public class TowerPanel : MonoBehaviour
{
    /// <summary>
    /// Mode shared by the panel and every TowerCell through the static status field: Self edits the
    /// own tower, Enemy raids an opponent, and Preview is the overview of the own tower.
    /// </summary>
    public enum TowerStatus
    {
        Self,
        Enemy,
        Preview,
    }
    /// <summary>
    /// Static, so it outlives a single panel instance; Start and OnSelfTower reset it to Preview.
    /// </summary>
    public static TowerStatus status = TowerStatus.Preview;


    /// <summary>
    /// myCurrentTeam is the team being edited for one node by OnFormation; myFightTeam is the
    /// attacking team for the current raid fight and is recreated by OnVs.
    /// </summary>
    private Team myCurrentTeam;
    private Team myFightTeam;

    /// <summary>
    /// The opponent chosen in the search dialog; OnEnemyTower and the raid code read its id, name,
    /// level and material type from here.
    /// </summary>
    private SearchOne enemy;
    private List<OneBranch> enemyTech;
    private KingData enemyDefKing;

    /// <summary>
    /// The three material type codes as text; the material-change dialog offers every code except
    /// the current one.
    /// </summary>
    private List<string> resources = new List<string>() { "1" , "2" , "3" };
    private readonly string resPath = "UI/Tower/";
    private ResourcesController resCtrl;

    /// <summary>
    /// Finds the UI_Formation child or instantiates the c/UI_Formation prefab under the panel.
    /// Naming the new object makes later reads find it instead of creating a second copy. After
    /// delete() destroys it, the next read creates a fresh panel whose events have no handlers yet.
    /// </summary>
    FormationPanel formation
    {
        get { 
            Transform ret = transform.Find("UI_Formation");
            if (ret == null)
            {

                GameObject go = NGUITools.AddChild(this.gameObject,ResLoader.Load("c/UI_Formation") as GameObject);
                go.name = "UI_Formation";

                ret = go.transform;
            }
            return ret.GetComponent<FormationPanel>();
        }
    }

    public Transform mapParent;
    /// <summary>
    /// Active TowerCells under mapParent. reloadMap deactivates the other maps, so this is the
    /// current map's nodes. Returns null rather than an empty list when there is no mapParent or no
    /// cell, and a new list is built on every read.
    /// </summary>
    List<TowerCell> towerNodes
    {
        get {
            if (mapParent == null)
                return null;
            var nodes = mapParent.GetComponentsInChildren<TowerCell>();
            if (nodes == null)
                return null;
            if(nodes.Length == 0)
                return null;
            var ret = new List<TowerCell>();
            foreach(var node in nodes)
            {
                if(node != null)
                    ret.Add(node);
            }
            return ret;
        }
    }
    /// <summary>
    /// Snapshot of the current cell data in the server's PointOne shape, rebuilt on each read. box
    /// is 1 for loot, id is parsed from inf.key, card keys are empty, and heroid_list joins the
    /// positive formation ids with commas; for example, formation [3,0,7] gives "3,7". Cells
    /// without an inf are left out. SaveConfig sends this list and EqualPoints compares it with the
    /// last saved points.
    /// </summary>
    List<PointOne> myConfig
    {
        get
        {
            var nodes = towerNodes;
            if (nodes == null)
                return null;
            var data = new List<PointOne>();
            nodes.ForEach(o => { 
                if(o.inf != null){
                    PointOne r = new PointOne();
                    r.box = o.inf.hasloot == true ? 1 : 0;
                    int id = 0;
                    int.TryParse(o.inf.key,out id);
                    r.id = id;
                    r.card_key_list = string.Empty;
                    string heroids = string.Empty;
                    if (o.inf.formation != null)
                    {
                        int count = 1;
                        o.inf.formation.ForEach(t => {
                            if(t > 0)
                                heroids += t + (count != o.inf.formation.Count ? "," : string.Empty);
                            count ++;
                        });

                    }
                    r.heroid_list =  heroids;
                    data.Add(r);
                }
                
            });
            return data;
        }
    }
    public static readonly string[] loadicon = new string[] { "road_gery", "road_green", "road_yellow" ,string.Empty};
    public static readonly string[] arrowicon = new string[] { "arrow_gery01", "arrow_green01", "arrow_yellow01" ,string.Empty};
    /// <summary>
    /// Icon sprite names indexed by the integer node type, read by TowerCell.updateIcon.
    /// </summary>
    public static readonly string[] icons = new string[] { "icon_entrance","icon_library","icon_road","icon_town","icon_exit"};

    #region Popup
    /// <summary>
    /// Each dialog property in this region finds its child by name, or instantiates the prefab of
    /// the same name from UI/Tower/ and renames it. The dialog is therefore created once on first
    /// read and reused afterwards, and merely reading a property creates the dialog.
    /// </summary>
    Transform dlgChoose
    {
        get
        {
            Transform ret = transform.Find("Popup_1");
            if(ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_1") as GameObject);
                go.name = "Popup_1";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgManager
    {
        get
        {
            Transform ret = transform.Find("OutputPanel");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject, ResLoader.Load(resPath + "OutputPanel") as GameObject);
                go.name = "OutputPanel";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgLevelup
    {
        get
        {
            Transform ret = transform.Find("Popup_3");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_3") as GameObject);
                go.name = "Popup_3";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgGetLoot
    {
        get
        {
            Transform ret = transform.Find("Popup_4");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_4") as GameObject);
                go.name = "Popup_4";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgSearch
    {
        get
        {
            Transform ret = transform.Find("Popup_5");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_5") as GameObject);
                go.name = "Popup_5";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgVs
    {
        get
        {
            Transform ret = transform.Find("Popup_VS");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_VS") as GameObject);
                go.name = "Popup_VS";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgWin1
    {
        get
        {
            Transform ret = transform.Find("Popup_win_1");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_win_1") as GameObject);
                go.name = "Popup_win_1";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgWin2
    {
        get
        {
            Transform ret = transform.Find("Popup_win_2");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_win_2") as GameObject);
                go.name = "Popup_win_2";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgLose1
    {
        get
        {
            Transform ret = transform.Find("Popup_lost_1");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_lost_1") as GameObject);
                go.name = "Popup_lost_1";
                ret = go.transform;
            }
            return ret;
        }
    }
    Transform dlgLose2
    {
        get
        {
            Transform ret = transform.Find("Popup_lost_2");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_lost_2") as GameObject);
                go.name = "Popup_lost_2";
                ret = go.transform;
            }
            return ret;
        }
    }
    #endregion

    #region Map
    /// <summary>
    /// Same lazy pattern for the three maps, created under mapParent instead of the panel;
    /// reloadMap uses map N for tower class level N.
    /// </summary>
    Transform map1
    {
        get
        {
            Transform ret = mapParent.Find("Map_1");
            if(ret == null)
            {
                GameObject go = NGUITools.AddChild(mapParent.gameObject , ResLoader.Load(resPath + "Map_1") as GameObject);
                go.name = "Map_1";

                ret = go.transform;
            }
            return ret;
        }
    }
    Transform map2
    {
        get
        {
            Transform ret = mapParent.Find("Map_2");
            if(ret == null)
            {
                GameObject go = NGUITools.AddChild(mapParent.gameObject , ResLoader.Load(resPath + "Map_2") as GameObject);
                go.name = "Map_2";

                ret = go.transform;
            }
            return ret;
        }
    }
    Transform map3
    {
        get
        {
            Transform ret = mapParent.Find("Map_3");
            if(ret == null)
            {
                GameObject go = NGUITools.AddChild(mapParent.gameObject , ResLoader.Load(resPath + "Map_3") as GameObject);
                go.name = "Map_3";

                ret = go.transform;
            }
            return ret;
        }
    }
    #endregion

    /// <summary>
    /// Loaded from the TowerSeason prefab but named TowerSeasonAward, and deactivated right after
    /// creation so it appears only when opened; season below likewise loads TowerRank under the
    /// name TowerSeason.
    /// </summary>
    Transform seasonAward
    {
        get
        {
            Transform ret = transform.Find("TowerSeasonAward");
            if(ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "TowerSeason") as GameObject);
                go.name = "TowerSeasonAward";
                ret = go.transform;
                Util.SetActiveSafe(go.transform , false);
            }
            return ret;
        }
    }
    Transform resChange
    {
        get
        {
            Transform ret = transform.Find("Popup_6");
            if(ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "Popup_6") as GameObject);
                go.name = "Popup_6";

                ret = go.transform;
                Util.SetActiveSafe(go.transform , false);
            }
            return ret;
        }
    }
    Transform season
    {
        get
        {
            Transform ret = transform.Find("TowerSeason");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "TowerRank") as GameObject);
                go.name = "TowerSeason";

                ret = go.transform;
                Util.SetActiveSafe(go.transform , false);
            }
            return ret;
        }
    }
    Transform main
    {
        get
        {
            Transform ret = transform.Find("MainPanel");
            if (ret == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject , ResLoader.Load(resPath + "MainPanel") as GameObject);
                go.name = "MainPanel";

                ret = go.transform;
            }
            return ret;
        }
    } // 尖塔主界面

    /// <summary>
    /// The NotStored marker that UpdateTip shows when self-view edits differ from the last saved
    /// points; null if the child is absent.
    /// </summary>
    Transform tipNode
    {
        get
        {
           return transform.Find("NotStored");
        }
    }

    /// <summary>
    /// Slot decorator handed to the formation panel: it shows the hero's combat value in
    /// battlePoint and hides the star row, and ignores null slots or cards.
    /// </summary>
    Action<Transform,HeroCard> otherTeamCell()
    {
       return delegate (Transform trans, HeroCard card)
        {
            if (trans == null)
                return;
            if (card == null)
                return;
            Util.SetActiveSafe(trans.Find("battlePoint"), true);
            Util.Text(trans.Find("battlePoint"),card.hero.ce);
            Util.SetActiveSafe(trans.Find("Star"), false);

        };
    }
    /// <summary>
    /// Creates the shop panel once, with hooks that refresh the resource bar when it closes and
    /// after a purchase; later calls only activate the existing panel again.
    /// </summary>
    void OnTowerShop()
    {
        UnityEngine.Debug.Log("openshop");
        var shopPanel = transform.Find("UI_Shop");

        if (shopPanel == null)
        {

            var shop = NGUITools.AddChild(this.gameObject , ResLoader.Load("c/UI_Shop") as GameObject);
            shop.name = "UI_Shop";

            shopPanel = shop.transform;
            shopPanel.GetComponent<ShopPanel>().SetShop(ShopBase.ShopType.Common , 202,true);
            var resCtrl = transform.GetComponentInChildren<ResourcesController>();

            shopPanel.GetComponent<ShopPanel>().OnClose += delegate()
            {  
                if(resCtrl != null)
                    resCtrl.DoUpdate();
            };

            shopPanel.GetComponent<ShopPanel>().buyFinisedVoid += delegate()
            {
                if(resCtrl != null)
                    resCtrl.DoUpdate();
            };

        }

       Util.SetActiveSafe(shopPanel, true);
    }

    /// <summary>
    /// Opens the formation editor for one node. The node's own heroes are removed from confHeros,
    /// which is then passed as existHeros, so heroes on other nodes and the kings stay unavailable
    /// while this node's heroes can be kept. On save the callback receives the team ids, the panel
    /// is destroyed a frame later, and the saved ids go back into confHeros. Example: confHeros
    /// {5,8,9} and node [8] leaves {5,9} excluded; saving [8,11] makes confHeros {5,9,8,11}.
    /// </summary>
    public void OnFormation(TowerCellInf inf, Action<List<int>> cbk)
    {
        myCurrentTeam = new Team(0, inf.formation, false);
        myCurrentTeam.width = inf.Width;
        confHeros.RemoveAll(o => { return inf.formation.Contains(o); });
        formation.existHeros = confHeros;
        formation.otherUIConfig = otherTeamCell();
        formation.setTeam(myCurrentTeam, false, null);
        formation.sortType = FormationPanel.SortType.Server;
        formation.addMember += delegate (HeroCard card)
        {
        };
        formation.removeMember += delegate (HeroCard card)
        {
        };
        formation.saveMember += delegate ()
        {
            if(cbk!=null){
                cbk(myCurrentTeam.GetIDs());
            }
            StartCoroutine(delete());

            UpdateTip();
            myCurrentTeam.GetIDs().ForEach(x=>confHeros.Add(x));
            EventMgr.Ins.DoEvent(EvtType.Guide_Ended, true);
        };
        formation.startEnd += delegate(bool bvisable)
        {
        };
        // Activation is deferred through toggleTeam, after the panel has been configured.
        StartCoroutine(toggleTeam(true));
    }

    /// <summary>
    /// Prepares the formation panel to pick the attacking team shown on the VS dialog's blue side.
    /// On first use existHeros is seeded with both kings' hero ids, so kings cannot be picked.
    /// Adding or removing a member redraws up to four slots and the combat value.
    /// </summary>
    public void OnFormationFight(Transform parent, TowerCellInf inf)
    {
        if (parent == null)
            return;
        myFightTeam.width = inf.Width;
        formation.otherUIConfig = otherTeamCell();
        if (formation.existHeros == null)
        {
            formation.existHeros = new List<int>();
            KingData att = GetAttKing();
            KingData def = GetDefKing();
            if(att.heroid > 0 && !formation.existHeros.Contains(att.heroid) )
                 formation.existHeros.Add(att.heroid);
            if (def.heroid > 0 && !formation.existHeros.Contains(def.heroid))
                formation.existHeros.Add(def.heroid);
        }
        Action updateTeam = delegate()
        {
            for (int i = 1; i <= 4; i++)
            {

                Transform loot = parent.FindChild("" + i);
                if (loot != null)
                {
                    if (i <= myFightTeam.members.Count)
                    {
                        loot.gameObject.SetActive(true);
                        var h = myFightTeam.members[i - 1];

                        Util.DoSkin(loot.Find("icon"), h.typeId, SkinType.Head);
                        loot.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(h.color);
                        loot.Find("type").GetComponent<UISprite>().spriteName = "F" + h.classId;
                    }
                    else
                    {
                        loot.gameObject.SetActive(false);
                    }

                }
            }
            // Combat value is the team's battleCe plus the attack king's value when
            // fightCountOnePoint is 0, then scaled by the own tech bonuses in ceCala.
            int ce = ceCala(myFightTeam.battleCe + (GetAttKing() == null || fightCountOnePoint != 0 ? 0 : GetAttKing().ce),true);
            Util.Text(parent.Find("battle"), ce);
        };

        Util.Text(parent.Find("Lv"), myTowerlv);
        Util.Text(parent.Find("name"), PlayerData.Instance.name);
        formation.setTeam(myFightTeam, false, null);
        formation.sortType = FormationPanel.SortType.Server;
        formation.addMember += delegate (HeroCard card)
        {
            updateTeam();
        };
        formation.removeMember += delegate (HeroCard card)
        {
            updateTeam();
        };
        formation.saveMember += delegate ()
        {

        };
        formation.startEnd += delegate (bool bvisable)
        {

        };
        StartCoroutine(toggleTeam(true));
    }

    /// <summary>
    /// Adding a box is allowed only while placed boxes are below the class maximum, and removing is
    /// always allowed; with a maximum of 3 and 3 placed, adding does nothing. The tip and counter
    /// are refreshed either way.
    /// </summary>
    public void OnSetLoot(bool has, Action cbk)
    {
        if (towerOpen == null)
            return;
        int current = GetBoxCount();
        int max = GetBoxMax(towerOpen.tower_lv);
        if (has && current < max)
        {
            cbk();
        }
        if(!has)
        {
            cbk();
        }
        UpdateTip();
        updateBoxCount();
    }

    /// <summary>
    /// Shows placed/maximum boxes. The maximum comes from the class row of the tower level, and in
    /// enemy view the count is the boxes collected in this raid instead of placed boxes.
    /// </summary>
    void updateBoxCount()
    {

        if (towerOpen == null)
            return;
        int max = GetBoxMax(towerOpen.tower_lv);
        int classLv = GetClassLv(towerOpen.tower_lv);
        var cInf = Data.TowerClassInfo.create(classLv);
        if (cInf != null)
        {
            max = cInf.box_num;
        }
        int current = status == TowerStatus.Enemy ? enemyBoxCount : GetBoxCount();
        Util.Text(transform.Find("TopRight/box/num"), current +"/"+ max);
    }


    /// <summary>
    /// Boxes gained during the current raid; OnEnemyTower resets it.
    /// </summary>
    int enemyBoxCount = 0;

    /// <summary>
    /// Yields once before destroying the formation panel, so the destroy happens after the panel's
    /// own save callback has returned; toggleTeam defers activation the same way.
    /// </summary>
    IEnumerator delete()
    {
        yield return new WaitForSeconds(0);
        Destroy(formation.gameObject);
    }

    IEnumerator toggleTeam(bool on)
    {
        yield return new WaitForSeconds(0);
        formation.gameObject.SetActive(on);

    }
    /// <summary>
    /// A towerid of 0 means no tower exists yet, so map 1 is shown as a backdrop and the HUD groups
    /// are hidden until OnChoose creates one. The event registration here is paired with the
    /// removal in OnDestroy.
    /// </summary>
    void Awake()
    {
        int towerid  = PlayerData.Instance.Info.extendinfo.towerid;
        if (towerid == 0)
        {
            Util.SetActiveSafe(map1, true);
        }
        HideBtns(towerid != 0);

        EventMgr.Ins.RegistEvent(EvtType.Item_Use_Tms_Fighting,onFightingTms);
    }

    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Item_Use_Tms_Fighting, onFightingTms);

    }

    /// <summary>
    /// Fight-count event: args[0] as text becomes the new fighting_tms. Text that does not parse
    /// sets it to 0, because int.TryParse writes 0 on failure.
    /// </summary>
    void onFightingTms(params object[] args)
    {
        if (this == null)
            return;

        if (gameObject == null)
            return;

        if (args == null)
            return;

        if (args.Length < 1)
            return;

        if (towerOpen == null)
            return;

        int tms = towerOpen.fighting_tms;
        int.TryParse(args[0].ToString(), out tms);

        towerOpen.fighting_tms = tms;
    }

    /// <summary>
    /// Switches the HUD groups together; they are hidden while no tower exists.
    /// </summary>
    void HideBtns(bool visable)
    {
        Util.SetActiveSafe(transform.Find("TopRight") , visable);
        Util.SetActiveSafe(transform.Find("BottomLeft") , visable);
        Util.SetActiveSafe(transform.Find("BottomRight"),visable);
        Util.SetActiveSafe(transform.Find("Right") , visable);
        Util.SetActiveSafe(transform.Find("NotStored") , visable);
    }
    /// <summary>
    /// Needs player info to be loaded. Always starts in Preview. Without a tower the material
    /// choice dialog opens; otherwise the tower is fetched and OnLoadMap runs from the reply. The
    /// resource bar's fight counter is drawn as fighting_tms out of 5.
    /// </summary>
    void Start()
    {
        if (PlayerData.Instance.Info == null)
            return;
        if (PlayerData.Instance.Info.extendinfo == null)
            return;
        status = TowerStatus.Preview;
        int towerid  = PlayerData.Instance.Info.extendinfo.towerid;
        if (towerid == 0)
        {
            OnChoose();
        }
        else
        {
            StartCoroutine(TowerOpen());
        }

        resCtrl = transform.GetComponentInChildren<ResourcesController>();
        if(resCtrl != null)
        {
            Util.SetActiveSafe(resCtrl.transform.Find("topRitht/grid/LeftCount/bg/icon/+"), false);
            resCtrl.OnCountReload += delegate(GameObject go)
            {
                if (towerOpen == null)
                    return;
                Util.Text(go.transform, towerOpen.fighting_tms + "/5");
            };
        }
    }

    TowerOpenResponce _towerOpen;

    /// <summary>
    /// The setter caches the own points, level and material in myPoints, myTowerlv and
    /// myTowerMatType. OnEnemyTower later writes the enemy's values into towerOpen, and
    /// OnSettingTower, OnSelfTower and OnDisable copy the cached values back, so only the player's
    /// own tower data should be assigned here. A null point_list keeps the previous myPoints.
    /// </summary>
    TowerOpenResponce towerOpen
    {
        get { return _towerOpen; }
        set {
            _towerOpen = value;
            if (value.point_list != null)
                myPoints = value.point_list;
            myTowerlv = value.tower_lv;
            myTowerMatType = value.material_type;
            var resCtrl = transform.GetComponentInChildren<ResourcesController>();
            if (resCtrl != null)
            {
                resCtrl.DoUpdate(null);
            }
        }
    }
    /// <summary>
    /// Hero ids already used on points or as kings; LoadTower rebuilds it, and it is passed to the
    /// formation panel as the heroes to exclude.
    /// </summary>
    private List<int> confHeros = new List<int>();
    private List<PointOne> myPoints;
    private int myTowerlv,myTowerMatType;
    private int seasonRank;
    /// <summary>
    /// Blocks a new search until the countdown invoker of the last search finishes.
    /// </summary>
    private bool searchDone;
    /// <summary>
    /// Seconds until storage is full; copied from tower_gaincd and counted down locally by
    /// towerEffect.
    /// </summary>
    private int GainTime;
    /// <summary>
    /// Accumulates frame time in Update so tick runs once per second.
    /// </summary>
    private float f;
    /// <summary>
    /// True while a fight result request is in flight, so OnResult sends only one at a time.
    /// </summary>
    private bool result;
    /// <summary>
    /// Number of fights on the current point; the kings' combat values count only in the first.
    /// </summary>
    private int fightCountOnePoint;

    /// <summary>
    /// Fills the defence history with the 20 most recent entries, newest first. The wrap passes
    /// non-positive row numbers, so -r is the list index: r 0 is the newest entry, r -3 the fourth,
    /// and rows outside the list are hidden. The lost-material label is filled only for defeats.
    /// </summary>
    private void initWrapConfig(MyWrapContent wrap)
    {
        if (towerOpen == null)
            return;
        List<DefendOne> history = towerOpen.defend_list;
        if (history == null)
            return;
        history = history.OrderByDescending(o => o.time).ToList();
        history = history.Count > 20 ? history.GetRange(0,20) : history;

        wrap.ResetIndex(history.Count,true);
        var tower = Data.Tower.create(towerOpen.tower_lv);
        wrap.onInitializeItem = delegate (GameObject go, int i, int r)
        {

            
            DefendOne one = null;
            if(-r < history.Count && -r >= 0)
            {
                one = history[-r];
            }

            var trans = go.transform;
            var realIndex = -r;
            if (trans == null)
                return;
            Util.SetActiveSafe(trans,one!=null);
            if(one != null)
            {
                Util.Text(trans.Find("name"), one.playername);
                Util.Text(trans.Find("label_2"), one.lose <= 0 ? "" : "-"+one.lose);
                Util.DoTexture(trans.Find("icon_1"), one.win == 1 ? "language/pvp_icon_v".ToLower() : "language/pvp_icon_l".ToLower(), false);

                var mat = Data.Material.create(one.material_key);
                if(mat != null){
                   Util.Text(trans.Find("label_1"),one.win == 1? "" : StrUtil.GetText(mat.name));
                }
                else
                {
                    Util.Text(trans.Find("label_1"), one.win == 1 ? "": MyMatName);
                }
                Util.Text(trans.Find("time"), getTime(TimeManager.Timestamp2DateTime(one.time + "").ToString()));

                var pvp = Data.PVP.create(int.Parse(one.keyid));
                if(pvp != null)
                {
                    Util.SpriteName(trans.Find("icon_2"), Util.PVPGroup2Name(pvp.group));
                    Util.SpriteName(trans.Find("icon_2/num"), Util.Num2Roman(pvp.level));

                }
                Util.SetActiveSafe(trans.Find("icon_2"),pvp != null);
                Util.SetActiveSafe(trans.Find("icon_2/Label"), pvp != null);
            }
        
            

        };
        wrap.UpdateAllItem();
    }

    /// <summary>
    /// Parses the formatted timestamp back and shows MM/dd when its day of month differs from
    /// today's, otherwise HH:mm.
    /// </summary>
    private string getTime(string past)
    {
        DateTime pastTime = System.DateTime.Parse(past);
        DateTime nowtime = DateTime.Now;
        if(pastTime.Day != nowtime.Day)
        {
            return pastTime.ToString("MM/dd");
        }
        return pastTime.ToString("HH:mm");
    }

    /// <summary>
    /// Fetches the own tower. On success the reply goes through the towerOpen setter, the league
    /// coin is updated and OnLoadMap runs; a non-zero code leaves the screen unchanged.
    /// </summary>
    IEnumerator TowerOpen()
    {
        yield return (StartCoroutine(ServerCommand.create(Command.TowerOpen,ServerCommand.URLType.Game,ServerCommand.SendType.Get).send<TowerOpenResponce>(delegate(int code,TowerOpenResponce obj)
        {
            if(code == 0)
            {
                towerOpen = obj;
                PlayerData.Instance.towerCoin = obj.towerleague_coin;
                OnLoadMap();
                
            }
        })));
    }

    /// <summary>
    /// Creates the tower with material type 1 to 3. On success it closes the dialog through finish,
    /// stores the reply, sets towerid to 1 so later visits fetch instead of choosing, and loads the
    /// map.
    /// </summary>
    IEnumerator TowerCreate(int index,Action finish)
    {
        yield return (StartCoroutine(ServerCommand.create(Command.TowerCreate,ServerCommand.URLType.Game,ServerCommand.SendType.Get).addPostValue("material_type",index).send<TowerOpenResponce>(delegate(int code,TowerOpenResponce obj)
        {
            if(code == 0)
            {
                if (finish != null)
                    finish();
                towerOpen = obj;
                PlayerData.Instance.Info.extendinfo.towerid = 1;
                OnLoadMap();

            }
        })));
    }

    /// <summary>
    /// Builds each cell's inf from the server points; a cell matches a point when its name parses
    /// to the point id. With an empty point list every cell gets an empty inf keyed by its name,
    /// and cells without a matching point keep their old inf.
    /// </summary>
    void ReloadData()
    {
        var nodes = towerNodes;
        if (nodes == null)
            return;
        if (towerOpen == null)
            return;
        if (towerOpen.point_list == null)
            return;
        if (towerOpen.point_list.Count > 0)
        {
            towerOpen.point_list.ForEach(delegate(PointOne point)
            {
                var target = towerNodes.Find(delegate(TowerCell node)
                {
                    int i = 0;
                    int.TryParse(node.name, out i);
                    return i == point.id;
                });
                if (target != null)
                {
                    target.inf = new TowerCellInf()
                    {
                        formation = point.formation(),
                        hasloot = point.box == 1,
                        key = point.id.ToString(),
                        type = target.type
                    };
                }
            });
        }
        else
        {
            towerNodes.ForEach(delegate(TowerCell node)
            {
               
                node.inf = new TowerCellInf() { 
                    formation = new List<int>() ,
                    hasloot = false ,
                    key = node.transform.name,
                    type = node.type
                };
            });
        }

    }

    /// <summary>
    /// Activates map N, creating it if needed, and deactivates every other child of mapParent. In
    /// Preview the map's children other than backgrounds are shrunk to 0.1 and moved far out of
    /// view, leaving only the background visible. Other modes set scale 1 (0.7 for backgrounds) and
    /// position (1,1,1).
    /// </summary>
    void reloadMap(int index)
    {

        switch(index)
        {
            case 1:
                Util.SetActiveSafe(map1,true);
                break;
            case 2:
                Util.SetActiveSafe(map2,true);
                break;
            case 3:
                Util.SetActiveSafe(map3,true);
                break;
        }

        for (int i = 0; i < mapParent.childCount; i++)
        {
            
            Transform childOne = mapParent.GetChild(i);
            if (childOne.name == "Map_" + index)
            {
                childOne.gameObject.SetActive(true);
                // reload self design
                for (int v = 0; v < childOne.childCount; v++ )
                {
                    var preN = childOne.GetChild(v);
                    preN.localScale = status == TowerStatus.Preview && !preN.name.Contains("bg") ? Vector3.one * 0.1f : (preN.name.Contains("bg") ? Vector3.one * 0.7f : Vector3.one);
                    preN.localPosition = status == TowerStatus.Preview && !preN.name.Contains("bg") ? Vector3.one * 99999 : Vector3.one;
                }

            }
            else{
                childOne.gameObject.SetActive(false);
            }
            
        }

    }

    /// <summary>
    /// Fills the season ranking screen after a frame. A placeholder record with rank 0 is used
    /// unless the league has started, in which case the server ranking replaces it; a failed
    /// request keeps the placeholder. The info button opens the reward list with the player's own
    /// reward row. The ranking list uses the same negative row index scheme as the defence history.
    /// </summary>
    IEnumerator OnTowerSeason()
    {
        yield return new WaitForSeconds(0);


        var seasonList = season.GetComponentInChildren<MyWrapContent>(true);
        Util.SetActiveSafe(seasonList.transform,false);

        TowerRankResponce rankData = new TowerRankResponce();
        rankData.rank_list = new List<QuestionPlayerInfo>();
        rankData.record = new QuestionPlayerInfo();
        rankData.record.playername = PlayerData.Instance.name;
        rankData.record.rank = 0;
        rankData.record.score = "0";
        // Only a league that has started, status 1 or 2, has a server ranking to fetch.
        bool needServer = matches != null && matchStauts >= 1;
        if (needServer)
        {
            yield return ServerSender.Instance.StartCoroutine((ServerCommand.create(Command.TowerRank,ServerCommand.URLType.Game,ServerCommand.SendType.Get).send<TowerRankResponce>(delegate(int code,TowerRankResponce obj)
            {
                if(code != 0)
                    return;
                rankData = obj;
            })));
        }
        Util.Text(season.Find("CurrentRank/name"), rankData.record.playername);
        Util.Text(season.Find("CurrentRank/Label_1"), rankData.record.rank <= 0 ? StrUtil.GetText("暂无排名") : ToRank(rankData.record.rank));
        Util.OnClick(season.Find("CurrentRank/i_btn"),delegate(GameObject go)
        {
            Util.SetActiveSafe(seasonAward, true);
            if(Data.TowerRankReward.items == null)
                Data.TowerRankReward.create(0);
            // Builds up to two reward entries, for diamonds and for tower coins when each is above
            // 0, and fills one child per entry, hiding children that have none.
            Action<Transform,Data.TowerRankReward> showAward = delegate(Transform t, Data.TowerRankReward award)
            {
                var award_list = new List<List<int>>();
                if(award.diamond > 0)
                    award_list.Add(new List<int>(){201,2,award.diamond});
                if (award.tower_coin > 0)
                    award_list.Add(new List<int>() { 2, 500026, award.tower_coin });
                for (int i = 0; i < t.childCount; i++)
                {
                    var a = t.GetChild(i);
                    var b = i >= award_list.Count ? null : award_list[i];
                    if(b!=null)
                        Util.updateAwardBox(a, b);
                    Util.SetActiveSafe(a, b != null);
                }
            };
            var dataS = Data.TowerRankReward.items.ToList();

            Util.OnClick(seasonAward.Find("black"),delegate(GameObject gooo)
            {
               
                Util.SetActiveSafe(seasonAward, false);
            });

            MyWrapContent list = seasonAward.GetComponentInChildren<MyWrapContent>();
            if (list == null)
                return;
            var myrank = rankData.record.rank;
            var sections = Data.TowerRankReward.items.ToList().FindAll(one => rankData.record.rank >=one.Value.max && myrank <= one.Value.min);
            if (sections.Count > 0)
            {
                showAward(seasonAward.Find("Reward/items"), sections[0].Value);
            }
            Util.Text(seasonAward.Find("Reward/rank"), myrank > 0 ? myrank.ToString() : "---");
            Util.SetActiveSafe(seasonAward.Find("Reward/label_noAward"), sections.Count == 0);
            Util.SetActiveSafe(seasonAward.Find("Reward/items"), sections.Count > 0);


            list.ResetIndex(dataS.Count, true);
            list.onInitializeItem = delegate(GameObject tone,int i,int r)
            {
                
                Data.TowerRankReward award = null;
                if(-r < dataS.Count && -r >= 0)
                {
                    award = dataS[-r].Value;
                }
                
                var one = tone.transform;
                
                if (one == null)
                    return;
                
                Util.SetActiveSafe(one , award != null);
                if (award != null)
                {
                    // A single-rank row, where max equals min, shows a rank sprite; a range shows
                    // max and min stacked around a bar.
                    Util.SetActiveSafe(one.Find("rankSp"), award.max == award.min);
                    Util.SetActiveSafe(one.Find("n"), award.max != award.min);
                    Util.SpriteName(one.Find("rankSp"), ToRank(award.lv));
                    Util.Text(one.Find("n"), string.Format("{0}\n|\n{1}",award.max,award.min));

                    showAward(one.Find("items"), award);
                }
            };
            list.UpdateAllItem();
        }, false);
       
        var seasons = rankData.rank_list;
        Util.SetActiveSafe(seasonList.transform, seasons.Count > 0);
        seasonList.ResetPosition();

        seasonList.ResetIndex(rankData.rank_list.Count,true);
        seasonList.onInitializeItem = delegate (GameObject goo, int i, int r)
        {
            Transform go = goo.transform;
            int rval = -r;

            bool active = !(rval < 0 || rval >= seasons.Count);
            NGUITools.SetActiveChildren(go.gameObject, active);

            if (active)
            {
                var one = seasons[rval];
                Util.Text(go.Find("rank"),ToRank(one.rank));
                Util.Text(go.Find("name"), one.playername);
                Util.Text(go.Find("score"), one.score);
            }
        };
        seasonList.UpdateAllItem();
    }

    /// <summary>
    /// Central refresh for the current status, and the order matters. Steps are cleared in Preview,
    /// currentKey is reset to entry node 0 and old node listeners removed. The map for the class
    /// level is then activated before ReloadData and LoadTower look for its cells, and only then
    /// are box count, king and box timers and HUD updated. Every button handler is also registered
    /// again, so this can run after any server reply.
    /// </summary>
    void OnLoadMap()
    {
        if (towerOpen == null)
            return;
        if (status == TowerStatus.Preview)
        {
            ClearStep();
        }

        currentKey = 0;
        ClearBtnListener();
        int classlv = GetClassLv(towerOpen.tower_lv);
        reloadMap(classlv);
        ReloadData();
        LoadTower();
        updateBoxCount();
        initcd();

        var outputBtn = main.Find("right/2/btn");
        var seasonBtn = main.Find("right/1/btn");
        var gotoCenter = transform.Find("BottomRight/btn_2");
        var selfEntryBtn = transform.Find("TopRight/btn_2");
        var settingBtn = main.Find("left/btn_1");
        var recordBtn = main.Find("left/btn_2");
        Transform TowerInfo = transform.Find("TopLeft");
        var protalBtn = transform.Find("TopRight/btn_Protal");
        var notice2 = transform.Find("notice_2");

        if (notice2 != null)
        {
            Util.Text(notice2.Find("Label_2"), "Lv" + towerOpen.tower_lv);
            Util.SpriteName(notice2.Find("TowerIcon"), TowerExtensions.TowerIcon(towerOpen.tower_lv));
            Util.DoTexture(notice2.Find("ItemIcon"), "award/" + TowerExtensions.Mat(towerOpen), false);
            if (status == TowerStatus.Enemy)
            {
                Util.Text(notice2.Find("Label_3"),enemy != null ? enemy.playername : string.Empty);
            }
            else
            {
                Util.Text(notice2.Find("Label_3"), PlayerData.Instance.name);
            }
        }

        // Visibility per mode: the portal only in enemy view with the portal tech, the main menu
        // only in Preview, the tower info outside Self, the centre button only while raiding and
        // the save entry only in Self.
        Util.SetActiveSafe(protalBtn, status == TowerStatus.Enemy && hasProtal());
        Util.SetActiveSafe(this.main , status == TowerStatus.Preview);
        Util.SetActiveSafe(TowerInfo, status != TowerStatus.Self);
        gotoCenter.gameObject.SetActive(status == TowerStatus.Enemy);
        selfEntryBtn.gameObject.SetActive(status == TowerStatus.Self);
        Util.SetActiveSafe(transform.Find("TopRight") , status != TowerStatus.Preview);
        Util.SetActiveSafe(transform.Find("ResourcesBar") , status != TowerStatus.Enemy);
        Util.SetActiveSafe(transform.Find("Right") , false);

        // tick() with the default argument redraws labels without counting down the material
        // change cooldown.
        tick(); // once
        updateResBar();

        var currentTower = Data.Tower.create(towerOpen.tower_lv);
        if (currentTower != null)
        {
            Util.SpriteName(this.main.Find("left/output/Tower"), TowerExtensions.TowerIcon(currentTower.lv));
            Util.DoTexture(this.main.Find("left/output/ItemIcon"), "award/" + TowerExtensions.Mat(towerOpen), false);
            Util.Text(this.main.Find("left/output/Label_2"), "Lv" + towerOpen.tower_lv);
        }

        UpdateTip();

        Util.Text(transform.Find("TopRight/box/num/Label"),status == TowerStatus.Enemy ? StrUtil.GetText("str_10371") : StrUtil.GetText("str_10330"));

        //跨服次数
        Util.Text(main.Find("right/2/Sprite/num"), towerOpen.fighting_tms + "/5");

        // Search is greyed out at tower level 1 or with no fights left.
        Util.GrayButton(Util.FindSafe(transform,"BottomRight/btn_search"),towerOpen.tower_lv <= 1 || towerOpen.fighting_tms <= 0);

        // Portal: after confirmation sends the raid as a win with portal=1 and the fight record.
        // On failure the key 99 that GetFightCode added is removed from battleCache again.
        Util.OnClick(protalBtn,delegate(GameObject go)
        {
            if (!hasProtal())
                return;
            if(enemy == null)
                return;

            Util.Alert(StrUtil.GetText("str_10570"), true, delegate()
            {
                StartCoroutine(ServerCommand.create(Command.TowerFightingresult,ServerCommand.URLType.Game,ServerCommand.SendType.Get).addPostValue("playerid",enemy.playerid).addPostValue("result",1).addPostValue("point_list",GetFightCode()).addPostValue("portal",1).send<TowerFightingresultResponce>(delegate(int code,TowerFightingresultResponce obj)
                {
                    if(code != 0)
                    {
                        battleCache.Remove(99);
                        return;
                    }
                    DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.TOWER_GO, 1);
                    fightresult(obj);
                }));
            });
        }, false);

        Util.OnClick(settingBtn, delegate(GameObject o)
        {
            OnSettingTower();
        }, false);

        // Defence history popup, refilled on every open.
        Util.OnClick(main.Find("left/btn_history") , delegate(GameObject go)
        {
            Transform pop = main.Find("DefensePopupPanel");
            MyWrapContent wrap = pop.Find("Scroll View/wrap").GetComponetSafe<MyWrapContent>();
            if (wrap != null)
            {
                initWrapConfig(wrap);
            }
            pop.gameObject.SetActive(true);
            Util.OnClick(pop.Find("black"), delegate(GameObject o)
            {
                pop.gameObject.SetActive(false);
            }, false);
        }, false);

        // The season screen requires tower level 4. Its second button checks matchStauts and
        // starts a search only while the league is running (status 1), reopening the season screen
        // if the search is refused or closed.
        Util.OnClick(seasonBtn, delegate(GameObject go)
        {
            if(towerOpen == null)
                return;
            if(towerOpen.tower_lv < 4)
            {
                Util.Alert(StrUtil.GetText("需要尖塔等级Lv4"));
                return;
            }
            Util.SetActiveSafe(this.season , true);
            updateResBar(3);
            Util.SetActiveSafe(this.main , false);
            tick();
            Util.OnClick(season.Find("btn_1"), delegate(GameObject goo) {
                 OnTowerShop();
            }, false);

            Util.OnClick(season.Find("btn_2"), delegate(GameObject goo) {

                
                if (matches == null)
                {
                    Util.Tip(StrUtil.GetText("联赛未开始"));
                    return;
                }
                if (matches != null && matchStauts == 0)
                {
                    Util.Tip(StrUtil.GetText("联赛未开始"));
                    return;
                }
                if (matches != null && matchStauts == 2)
                {
                    Util.Tip(StrUtil.GetText("联赛已结束"));
                    return;
                }

                Util.SetActiveSafe(season , false);
                SearchClick(delegate()
                {
                    Util.SetActiveSafe(season , true);
                });
            }, false);

            StartCoroutine(OnTowerSeason());
        }, false);

        Util.OnClick(outputBtn , delegate(GameObject go)
        {
            SearchClick();
        }, false);
        Util.OnClick(gotoCenter , delegate(GameObject go)
        {
            CenterPosition();
        }, false);
        // Production manager, refused when there is no stored material and no saved layout. onOpen
        // refers to itself so every server reply inside the dialog (box, tech, king, level up) can
        // redraw the whole dialog. techid and branchid remember the selected tech across those
        // redraws and start at 1_1.
        Util.OnClick(recordBtn, delegate(GameObject go)
        {
            if (dlgManager == null)
                return;
            if(towerOpen == null)
                return;
            if (towerOpen.material_num == 0 && towerOpen.saved == 0)
            {
                Util.Tip(StrUtil.GetText("str_10571"));
                return;
            }
            this.main.gameObject.SetActive(false);
            int techid = 1;
            int branchid = 1;
            Action onOpen = null;
            onOpen = delegate () 
            {
                var towerDetail = Data.Tower.create(towerOpen.tower_lv);
                if (towerDetail != null)
                {
                    StopCoroutine("box_timer");
                    StartCoroutine("box_timer");
                    Transform evelup = dlgManager.Find("right_1/btn_2_red");
                    Transform gray = dlgManager.Find("right_1/btn_2_gray");
                    Transform lv = dlgManager.Find("right_1/LV_Label");
                    // The material change button is active only from tower level 4.
                    Util.SetActiveSafe(evelup, towerOpen.tower_lv >= 4);
                    Util.SetActiveSafe(gray, towerOpen.tower_lv < 4);
                    Util.SetActiveSafe(lv, towerOpen.tower_lv < 4);

                    Util.Text(dlgManager.Find("left/name"), PlayerData.Instance.name);
                    Util.Text(dlgManager.Find("left/Lv"), "Lv" + towerOpen.tower_lv);

                    Util.DoTexture(dlgManager.Find("right_1/item/icon"), "award/" + TowerExtensions.Mat(towerOpen), false);
                    Util.SpriteName(dlgManager.Find("right_1/item/box"), Util.Color2Item(TowerExtensions.MatColor(TowerExtensions.Mat(towerOpen))));
                    Util.Text(dlgManager.Find("right_1/item/num"), towerOpen.material_num);

                    // Stock shows stored/maximum and the slider their ratio; 30 of 120 gives 0.25.
                    Util.Text(dlgManager.Find("left/stock"), towerOpen.material_num + "/" + towerDetail.maximum(towerOpen));
                    dlgManager.Find("left/Progress Bar").GetComponent<UISlider>().value = 1f*towerOpen.material_num / towerDetail.maximum(towerOpen);

                    var box_go = dlgManager.Find("right_1/box");
                    // The box exists only with tech 4_5. Its label updates every second: with
                    // have_box 0 it shows box_cd as hh:mm:ss, e.g. 3725 as 01:02:05, while 1 and
                    // other values each show a text. Opening is allowed only when have_box is 1;
                    // the reply's loot is granted and the box state refreshed.
                    var boxOwnerd = hasBox();
                    Util.SetActiveSafe(box_go,boxOwnerd);
                    if (boxOwnerd)
                    {
                        StopCoroutine("box_transform");
                        StartCoroutine(box_transform(delegate(){
                            int clock = towerOpen.box_cd;
                            TimeSpan box_cd = new TimeSpan(0, 0, 0, clock);
                            string cdcd = towerOpen.have_box == 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}", box_cd.Hours, box_cd.Minutes, box_cd.Seconds) : (towerOpen.have_box == 1 ? StrUtil.GetText("str_10572") : StrUtil.GetText("str_10573"));
                            Util.Text(box_go.Find("num"), cdcd);
                        }));
                        
                        Util.SetActiveSafe(box_go.Find("icon_0"), towerOpen.box_cd > 0);
                        Util.SetActiveSafe(box_go.Find("icon_1"), towerOpen.box_cd == 0);
                        Util.SetActiveSafe(box_go.Find("icon_2"), false);
                        Util.OnClick(box_go , delegate(GameObject oo)
                        {
                            if (towerOpen.have_box != 1)
                                return;
                            ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.TowerOpenbox)
                                .send<TowerOpenboxResponce>(delegate(int code,TowerOpenboxResponce obj)
                            {
                                if (code != 0)
                                    return;
                                Util.Award(obj.gold, obj.herolist , obj.eqplist , obj.itemlist);

                                PlayerData.Instance.addLoot(obj.eqplist);
                                PlayerData.Instance.addLoot(obj.itemlist);
                                PlayerData.Instance.addLoot(obj.herolist);

                                towerOpen.have_box = obj.have_box;
                                towerOpen.box_cd = obj.box_cd;
                                towerOpen.boxid = obj.boxid;
                                onOpen();

                            }));
                        } , false);
                        
                    }

                    var towerClass = Data.TowerClassInfo.create(towerDetail.class_lv);
                    if (towerClass != null)
                    {
                        Util.SpriteName(dlgManager.Find("left/TowerIcon"), TowerExtensions.TowerIcon(towerDetail.lv));

                    }

                    // The two bars show the current maximum and output with the next level's
                    // values beside them; the next-level parts and bar_3 are hidden at the highest
                    // level.
                    var bar_0 = dlgManager.Find("left/bar_1");
                    var bar_1 = dlgManager.Find("left/bar_2");
                    Util.Text(bar_0.Find("num_1"), towerDetail.maximum(towerOpen));
                    Util.Text(bar_1.Find("num_1"), towerDetail.output(towerOpen));
                    var towerDetailNext = Data.Tower.create(towerOpen.tower_lv + 1);
                    if (towerDetailNext != null)
                    {
                        Util.Text(bar_0.Find("num_2"), towerDetailNext.maximum(towerOpen));
                        Util.Text(bar_1.Find("num_2"), towerDetailNext.output(towerOpen));
                    }
                    Util.SetActiveSafe(bar_0.Find("bg/Sprite"), towerDetailNext != null);
                    Util.SetActiveSafe(bar_0.Find("num_2"), towerDetailNext != null);

                    Util.SetActiveSafe(bar_1.Find("bg/Sprite"), towerDetailNext != null);
                    Util.SetActiveSafe(bar_1.Find("num_2"), towerDetailNext != null);

                    Util.SetActiveSafe(dlgManager.Find("left/bar_3"), towerDetailNext != null);
                    
                }
                // Charging and charged effects follow whether storage is full; towerEffect is
                // restarted to animate production.
                Transform chargeing = dlgManager.Find("right_1/Tower_eff/Chargeing");
                Transform charged = dlgManager.Find("right_1/Tower_eff/Charged");
                Util.SetActiveSafe(chargeing, towerOpen.material_num < towerDetail.maximum(towerOpen));
                Util.SetActiveSafe(charged, towerOpen.material_num >= towerDetail.maximum(towerOpen));

                StopCoroutine("towerEffect");
                StartCoroutine("towerEffect");


                // 建设
                var cost = GetLevelUpCost();
                // Level-up price from GetLevelUpCost: the key is the currency sprite and the value
                // the price.
                Transform base_exout = dlgManager.Find("left/bar_3/num");
                Transform base_exout_type = dlgManager.Find("left/bar_3/icon");
                Util.Text(base_exout,cost.Value);
                Util.SpriteName(base_exout_type, cost.Key);



                // From tower level 10 the level-up button is hidden and the other two buttons move
                // into its place.
                dlgManager.Find("left/btns/btn_1").SetActiveSafe(myTowerlv < 10);
                dlgManager.Find("left/btns/btn_3").transform.localPosition = myTowerlv >= 10 ? new Vector3(95, 0) : new Vector3(161, 0);
                dlgManager.Find("left/btns/btn_tech").transform.localPosition = myTowerlv >= 10 ? new Vector3(95, 0) : new Vector3(161,0);
                dlgManager.gameObject.SetActive(true);

                updateResBar(2);

                Util.GrayButton(dlgManager.Find("right_1/btn"),towerOpen.material_num <= 0);

                UIGrid grid = dlgManager.Find("left/btns").GetComponetSafe<UIGrid>();
                if (grid != null)
                {
                    grid.repositionNow = true;
                }
                {
                    #region tech panel

                    Transform techParent = dlgManager.Find("right_2");

                    var techBranchs = towerOpen.tech_data;
                    // Shows the detail pane for tech branch_tech, with the level taken from
                    // tech_data. Costs are reduced by the tech 3_3 value as a percentage, so 20
                    // turns a 500 cost into 400, and levels past the cost table show 0. The
                    // level-up button shows for techs 1 to 4 below level 5 and for tech 5 below
                    // level 1, and only when the previous tech of the branch is at level 5 or
                    // there is none.
                    Action<int, int> updateBranchRight = delegate(int branch, int tech)
                    {
                        string key = branch + "_" + tech;
                        var techInf = Data.TowerTech.create(key);
                        var branchRight = Data.TowerTech.create(branch +"_" + (tech-1));
                            
                        if(techInf == null)
                            return;
                        int lv = techInf.Level(techBranchs);
                        Util.OnClick(techParent.Find("btn"), delegate(GameObject o)
                        {
                            // The click itself allows level-up for tech 1 or any level other than
                            // 5. On success the tech data, material and box state come from the
                            // reply and the dialog is redrawn through onOpen.
                            bool could = tech == 1 || lv != 5;

                            if (could)
                            {
                                UnityEngine.Debug.Log("branch level up " + key);
                                ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.TowerTechlevelup).addPostValue("branchid", branch).addPostValue("techid", tech).send<TowerTechlevelupResponce>(delegate(int code, TowerTechlevelupResponce obj)
                                {
                                    if(code != 0)
                                        return;
                                    // The unlock tip shows when a tech 1 to 4 reaches level 5 or
                                    // tech 5 reaches level 1.
                                    if (tech < 5 && lv + 1 == 5 || (tech == 5 && lv + 1 == 1))
                                    {
                                        Util.Tip(StrUtil.GetText("str_10581" , StrUtil.GetText(techInf.name)));
                                    }

                                    towerOpen.tech_data = obj.tech_data;
                                    towerOpen.material_num = obj.material_num;
                                    towerOpen.boxid = obj.boxid;
                                    towerOpen.box_cd = obj.box_cd;
                                    towerOpen.have_box = obj.have_box;
                                    onOpen();


                                }));
                            }
                            else
                            {
                                Util.Tip(StrUtil.GetText("str_10567"));
                            }

                        }, false);
                        UnityEngine.Debug.Log("tech reload " + key);
                        Util.DoTexture(techParent.Find("item/icon") , "skill/"+techInf.icon , false);
                        Util.Text(techParent.Find("item/Lv (1)") , "Lv" + lv);
                        Util.Text(techParent.Find("item/name") , techInf.name);
                        string content = StrUtil.GetText(techInf.content);
                        // A description with a {0} placeholder gets the tech's data value for the
                        // current level, and stays empty at level 0.
                        if (content.Contains("{0}"))
                        {
                            int index = lv - 1;
                            content = string.Format(content,index < techInf.data.Count && index >= 0 ? techInf.data[index] + "" : string.Empty );
                        }
                        Util.Text(techParent.Find("content") , content);
                        Util.Text(techParent.Find("info_1/num") , towerOpen.material_num);
                        Util.DoTexture(techParent.Find("info_1/icon") , "award/"+ TowerExtensions.Mat(towerOpen) ,false);

                        float reductionF = 1.0f - getFactor(3, 3) / 100f;

                        Util.Text(techParent.Find("info_2/num") , lv >= techInf.material_cost.Count ? 0 : (int)(techInf.material_cost[lv] * reductionF));
                        Util.DoTexture(techParent.Find("info_2/icon") , "award/"+ TowerExtensions.Mat(towerOpen) ,false);
                        Util.Text(techParent.Find("info_3/num") , lv >= techInf.gold_cost.Count ? 0 : (int)(techInf.gold_cost[lv] * reductionF));


                        // For tech 5 of branches 1 and 2 at level 1, the cost rows are replaced by
                        // the king display and change button; branch 1 shows the attack king and
                        // branch 2 the defence king.
                        bool kingChange = branch <= 2 && tech == 5 && lv == 1;
                        Util.SetActiveSafe(techParent.Find("info_1"),!kingChange);
                        Util.SetActiveSafe(techParent.Find("info_2"),!kingChange);
                        Util.SetActiveSafe(techParent.Find("info_3"),!kingChange);

                        Util.SetActiveSafe(techParent.Find("ACE") , kingChange);
                        Util.SetActiveSafe(techParent.Find("btn_2"),kingChange);

                        bool lastMax = branchRight != null ? branchRight.Level(towerOpen.tech_data) == 5 : true;
                        
                        Util.SetActiveSafe(techParent.Find("btn"),(tech < 5 && lv < 5 && lastMax != false) || (tech == 5 && lv < 1 ? lastMax : false));

                        if (kingChange)
                        {
                            var curKing = branch == 1 ? GetAttKing() : GetDefKing();
                            HeroCard myHero = PlayerData.Instance.originCards.Find(o => { return o.typeId.ToString() == curKing.card_key; });
                            if (myHero != null)
                            {
                                Util.DoSkin(techParent.Find("ACE/hero/icon"), curKing.card_key, SkinType.Head);
                                Util.SpriteName(techParent.Find("ACE/hero/type"), "F" + myHero.baseCard.class_type);
                                Util.SpriteName(techParent.Find("ACE/hero/box"), Util.Color2Circle(myHero.color));
                                Util.Text(techParent.Find("ACE/hero/lv"), "Lv" + myHero.level);
                                Util.Text(techParent.Find("ACE/label_2"), curKing.ce);
                            }

                            Util.SetActiveSafe(techParent.Find("ACE/hero"),myHero != null);
                            Util.SetActiveSafe(techParent.Find("ACE/label"),myHero != null);
                            Util.SetActiveSafe(techParent.Find("ACE/label_2"),myHero != null);
                        }
                        // Changing a king is refused while its change cooldown is above 0. Opens
                        // the formation panel with a one-slot team holding the current king.
                        // Saving sends the first member's hero id, stores both kings from the
                        // reply and redraws.
                        Util.OnClick(techParent.Find("btn_2"),delegate(GameObject oo){
                            UnityEngine.Debug.Log("king 换王牌！"+branch);
                            List<int> heroid = new List<int>();
                            bool cd = true;
                            KingData attk = GetAttKing();
                            KingData defk = GetDefKing();
                            if(branch == 1)
                            {
                                cd = attk.change_cd <= 0;
                                if(attk.heroid > 0)
                                    heroid.Add(attk.heroid);
                            
                            }
                            else{
                                cd = defk.change_cd <= 0;
                                if(defk.heroid > 0)
                                    heroid.Add(defk.heroid);
                            }

                            if (!cd)
                            {
                                Util.Alert(StrUtil.GetText("str_10568"));
                                return;
                            }

                            Team one = new Team(0,heroid, false);
                            one.width = 1;
                            formation.existHeros = confHeros;
                            formation.setTeam(one, false, null);
                            formation.sortType = FormationPanel.SortType.Server;
                            formation.addMember += delegate (HeroCard card)
                            {
                            };
                            formation.removeMember += delegate (HeroCard card)
                            {
                            };
                            formation.saveMember += delegate ()
                            {
                                UnityEngine.Debug.Log("king saved");
                                if(formation.mainTeam.members.Count <= 0)
                                    return;
                                ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.TowerSetking).addPostValue("type",branch).addPostValue("heroid",formation.mainTeam.members[0].hero.heroid).send<TowerSetkingResponce>(
                                    delegate(int _code,TowerSetkingResponce _obj)
                                {
                                    if(_code != 0)
                                        return;
                                    towerOpen.attack_king = _obj.attack_king;
                                    towerOpen.defend_king = _obj.defend_king;
                                    formation.mainTeam.members.Clear();
                                    onOpen();
                                }));

                                StartCoroutine(delete());
                               
                            };
                            formation.startEnd += delegate(bool bvisable)
                            {
                               
                            };
                            StartCoroutine(toggleTeam(true));
                        }, false);
                        
                    };



                    // Draws the 4 by 5 tech grid from tech_i children with nodes named 1 to 5. A
                    // tech is unlocked when it is first in its branch or the previous one is at
                    // level 5; locked techs show "--" and the grey shader. Level texts count out
                    // of 5, or out of 1 for tech 5. A click reads the tech from the node name and
                    // the branch from the part after "_" in the parent's name.
                    for (int i = 1; i <= 4; i++)
                    {
                        var ver = techParent.Find("tech_" + i);
                        for (int b = 1; b <= 5; b++)
                        {
                            var techInf = TowerTechMgr.GetTech(i + "_" + b);
                            var lastTechInf = TowerTechMgr.GetTech(i + "_" + (b - 1));
                            int curLv = techInf.Level(techBranchs);
                            int curLvLast = lastTechInf == null ? 0 : lastTechInf.Level(techBranchs);
                            bool visable = curLvLast == 5 || b == 1;
                            var techNode = ver.Find("" + b);
                            Util.Text(techNode.Find("Lv"),!visable ? "--" : "Lv"+curLv+"/"+(b==5?1 : 5));
                            var component = techNode.GetComponetSafe<UITexture>();
                            if (component != null && techInf != null)
                            {
                                component.shader =   Shader.Find(!visable ? "Unlit/Transparent Masked Gray" :  "Unlit/Transparent Colored");
                                Util.DoTexture(component.transform, "skill/"+techInf.icon, false);
                                Util.OnClick(component.transform, delegate(GameObject oo)
                                {

                                    int.TryParse(oo.name, out techid);
                                    int.TryParse(ver.name.Split('_')[1], out branchid);
                                    string key = branchid + "_" + techid;

                                    updateBranchRight(branchid, techid);

                                }, false);
                            }
                        }
                    }
                     // Redraws the detail pane for the remembered selection, so the last chosen
                     // tech stays shown after onOpen runs again.
                     updateBranchRight(branchid, techid);

                    #endregion
                }

            };
            onOpen();

            // Material change is blocked while material_change_cd is above 0 or below tower level
            // 4. The toggles are named after the two other material types; with type 2 they become
            // "1" and "3". Confirming takes the last toggle that is on and shows the before and
            // after names. On success it collects the returned material, stores the new type in
            // both towerOpen and myTowerMatType, and reloads the map.
            Util.OnClick(dlgManager.Find("right_1/btn_2_red"), delegate(GameObject g)
            {
                // 资源转换


                int cd = towerOpen.material_change_cd;

                UnityEngine.Debug.Log(string.Format("cd[{0}] - server[{1}]",towerOpen.material_change_cd,TimeManager.Instance.NowIntServer));
                // show cd
                if (cd > 0)
                {
                    Util.Alert(StrUtil.GetText("再次更改材料剩余"),false,null,null,cd+"");
                    return;
                }
                var towerDetail = Data.Tower.create(towerOpen.tower_lv);
                if (towerDetail == null)
                   return;

                if(towerOpen.tower_lv < 4)
                    return;
                
                Util.SetActiveSafe(resChange , true);
                Util.SetActiveSafe(dlgManager,false);

                // 填充资源
                List<string> targets = new List<string>() ;
                resources.ForEach(resone => targets.Add(resone));
                targets.Remove(towerOpen.material_type + "");
                UIToggle[] togs = resChange.GetComponentsInChildren<UIToggle>();
                int count = 0;
                foreach (var one in togs)
                {
                    one.name = count >= targets.Count ? string.Empty : targets[count];
                    var matType = TowerExtensions.Mat(towerDetail, int.Parse(one.name));
                    var mat = Data.Material.create(matType);
                    Util.DoTexture(one.transform.Find("icon"), "award/" + mat.id, false);
                    Util.SpriteName(one.transform.Find("icon/Sprite"), Util.Color2Item( mat.material_color));
                    Util.Text(one.transform.Find("Label"), StrUtil.GetText(mat.name));
                    count++;

                }

                Util.OnClick(resChange.Find("btn"), delegate(GameObject gg)
                {
                    string selectType = string.Empty;
                    foreach (var one in togs)
                    {
                        if(one.value)
                        {
                            selectType = one.name;
                        }
                    }

                    var before = TowerExtensions.Mat(towerDetail,towerOpen.material_type);
                    var after = TowerExtensions.Mat(towerDetail,int.Parse(selectType));

                    var A = Data.Material.create(before);
                    var B = Data.Material.create(after);

                    if (B == null)
                        return;
                    if (A == null)
                        return;
                    string content = StrUtil.GetText("str_10668", StrUtil.GetText(A.name), StrUtil.GetText(B.name));
                    Util.Alert(content, true,delegate()
                    {
                        ServerSender.Instance.StartCoroutine((ServerCommand.create(Command.TowerReschange)
                            .addPostValue("material_type", selectType).send<TowerReschangeResponce>(delegate(int code, TowerReschangeResponce obj)
                            {
                                if (code != 0)
                                    return;
                                GainMat(obj.material_num);
                                towerOpen.gain_tm = obj.gain_tm;
                                towerOpen.material_change_cd = obj.material_change_cd;
                                towerOpen.material_type = int.Parse(selectType);
                                myTowerMatType = int.Parse(selectType);
                                Util.SetActiveSafe(resChange, false);
                                Util.SetActiveSafe(dlgManager, false);
                                Util.SetActiveSafe(main, true);
                                OnLoadMap();
                            })));
                    });

                } , false);
            }, false);

            // Closing the manager writes the locally counted GainTime back to tower_gaincd before
            // reloading the map.
            Util.OnClick(dlgManager.Find("black"), delegate(GameObject g)
            {
                dlgManager.gameObject.SetActive(false);
                Util.SetActiveSafe(main , true);

                PlayerData.Instance.Info.extendinfo.tower_gaincd = GainTime;
                OnLoadMap();
            } , false);
            // Collect: with material stored, TowerGain moves the returned amount into the
            // inventory through GainMat and shows OnGain. The dialog is redrawn if anything was
            // collected.
            Util.OnClick(dlgManager.Find("right_1/btn"), delegate(GameObject g)
            {
                var towerDetail = Data.Tower.create(towerOpen.tower_lv);
                if(towerDetail == null)
                    return;
                if(towerOpen.material_num <= 0)
                    return;
                StartCoroutine(ServerCommand.create(Command.TowerGain).send<TowerGainResponce>(delegate(int code,TowerGainResponce obj)
                {
                    if(code == 0)
                    {
                        towerOpen.gain_tm = obj.gain_tm;
                        GainMat(obj.material_num);
                        OnGain(obj.material_num);
                        var _td = Data.Tower.create(towerOpen.tower_lv);
                        if(_td != null)
                        {
                            Util.Text(dlgManager.Find("right_1/item/num"), towerOpen.material_num);

                            Util.Text(dlgManager.Find("left/stock"), towerOpen.material_num + "/" + towerDetail.maximum(towerOpen));
                            dlgManager.Find("left/Progress Bar").GetComponent<UISlider>().value = 1f*towerOpen.material_num / towerDetail.maximum(towerOpen);

                            if (obj.material_num > 0)
                            {
                                onOpen(); 
                            }
                        }

                        Util.GrayButton(dlgManager.Find("right_1/btn"),towerOpen.material_num <= 0);
                    }
                }));

            } , false);

            // btn_tech and btn_3 switch between the production pane right_1 and the tech pane
            // right_2; each hides itself and shows the other.
            Util.OnClick(dlgManager.Find("left/btns/btn_tech"), delegate(GameObject o)
            {
                Util.SetActiveSafe(dlgManager.Find("right_1"),false);
                Util.SetActiveSafe(dlgManager.Find("right_2"),true);
                o.SetActive(false);

                UIGrid gridd = dlgManager.Find("left/btns").GetComponetSafe<UIGrid>();
                if (gridd != null)
                {
                    gridd.repositionNow = true;
                }
                dlgManager.Find("left/btns/btn_3").SetActiveSafe(true);
            }, false);

            Util.OnClick(dlgManager.Find("left/btns/btn_3"), delegate(GameObject o)
            {
                Util.SetActiveSafe(dlgManager.Find("right_2"),false);
                Util.SetActiveSafe(dlgManager.Find("right_1"),true);
                o.SetActive(false);
                UIGrid gridd = dlgManager.Find("left/btns").GetComponetSafe<UIGrid>();
                if (gridd != null)
                {
                    gridd.repositionNow = true;
                }
                dlgManager.Find("left/btns/btn_tech").SetActiveSafe(true);
            }, false);


            // Level up needs the player level from the tower row, or 99 when the row is unknown.
            // The currency is gold when the cost key contains "coin", else diamonds, and the
            // balance is checked locally before sending. On success the stored material is granted
            // first, then the reply replaces towerOpen with its material_num zeroed, and the
            // production countdown restarts at the full-storage time.
            Util.OnClick(dlgManager.Find("left/btns/btn_1"), delegate(GameObject g)
            {
                if (dlgManager == null)
                    return;
                if(towerOpen == null)
                    return;
                int needLevel = GetLockLv();
                bool canLvup = PlayerData.Instance.level >= needLevel;
                if (!canLvup)
                {
                    Util.Tip(StrUtil.GetText("str_10569",needLevel));
                    return;
                }
                var cost = GetLevelUpCost();
                
                bool iscoin = cost.Key.Contains("coin");
                string item = StrUtil.GetText(iscoin ? "金币" : "钻石");
                int value = cost.Value;
                int nextLv = towerOpen.tower_lv + 1;

                Util.Alert(StrUtil.GetText("str_10378", value, item, nextLv), true, delegate()
                {
                    if (iscoin && PlayerData.Instance.gold < value)
                    {
                        Util.Tip(StrUtil.GetText("str_10013"));
                        return;
                    }
                    if (!iscoin && PlayerData.Instance.diamond < value)
                    {
                        Util.Tip(StrUtil.GetText("str_10016"));
                        return;
                    }

                    StartCoroutine(ServerCommand.create(Command.TowerLevelup)
                        .send<TowerOpenResponce>(delegate(int code, TowerOpenResponce obj)
                        {
                            if (code == 0)
                            {


                                getLoot(towerOpen.material_num);
                                obj.material_num = 0;
                                towerOpen = obj;

                                if (PlayerData.Instance.Info != null)
                                    PlayerData.Instance.Info.extendinfo.tower_gaincd = GetProdTime();

                                onOpen();




                                Util.Tip(StrUtil.GetText("str_10020"));
                                
                            }
                        }));

                });

            }, false);
        }, false);



        // In enemy view the raid starts from node 0 a frame later.
        if (status == TowerStatus.Enemy)
        {
            StartCoroutine(OnFigtht());
        }

        // The guide steps trigger only once a layout has been saved.
        if (towerOpen.tower_lv >= 2 && towerOpen.saved != 0)
        {
            GuideManager.Instance.RunConditionStep(GuideType.Tower2);
        }

        if (towerOpen.tower_lv >= 1 && towerOpen.saved != 0)
        {
            GuideManager.Instance.RunConditionStep(GuideType.Tower3);
        }
    }

    /// <summary>
    /// Opens the opponent search. It needs a tower level above 1, at least one fight left and all
    /// loot boxes placed; each refusal shows a tip and calls back. Only one search runs at a time:
    /// searchDone stays true until the invoker with count 10 ends, which then re-enables the
    /// refresh button.
    /// </summary>
    void SearchClick(Action back = null)
    {
        if (dlgSearch == null)
            return;

        if (towerOpen == null)
            return;
        if (towerOpen.tower_lv <= 1)
        {
            Util.Tip(StrUtil.GetText("str_10370",2));
            if (back != null)
                back();
            return;
        }
        if (towerOpen.fighting_tms <= 0)
        {
            Util.Tip(StrUtil.GetText("str_10483"));
            if (back != null)
                back();
            return;
        }
        if (GetBoxCount() < GetBoxMax(towerOpen.tower_lv))
        {
            Util.Tip(StrUtil.GetText("str_10385"));
            if (back != null)
                back();
            return;
        }
        dlgSearch.SetActiveSafe(true);

        Action nextSearch = delegate ()
        {

            if (searchDone)
                return;
            StartCoroutine(ServerCommand.create(Command.TowerSearch)
                .send<TowerSearchResponce>(delegate(int code, TowerSearchResponce obj)
                {
                    if (code == 0)
                    {
                        searchDone = true;
                        for (int i = 1; i <= 3; i++)
                        {

                            // Up to three results fill Item_1 to Item_3, and a missing result
                            // hides its item.
                            SearchOne one = obj.search_list != null ? (i > obj.search_list.Count ?  null : obj.search_list[i-1]) : null;

                            Transform item = dlgSearch.Find("Item_" + i);
                            
                            if(item != null)
                            {
                                item.gameObject.SetActive(one != null);
                                if (one != null)
                                {
                                    Util.OnClick(item.Find("btn_1"),delegate(GameObject o){
                                        int index = 0;
                                        // The clicked item is found from its parent's name, so
                                        // Item_2 gives index 1. Choosing it stores the opponent
                                        // and starts OnEnemyTower.
                                        string[] split = o.transform.parent.name.Split('_');
                                        if(split.Length > 1 && int.TryParse(split[1],out index)){
                                            index --;
                                        }

                                        var se = index >= obj.search_list.Count ? null : obj.search_list[index];
                                        if(se != null){
                                            enemy = se;
                                            UnityEngine.Debug.Log(index + ":" + se.playername);
                                            OnEnemyTower(se.playerid, se.tower_lv);
                                            dlgSearch.gameObject.SetActive(false);
                                        }
                                    }, false);
                                    Util.Text(item.Find("name"), one.playername);
                                    var towerDe = Data.Tower.create(one.tower_lv);
                                    if (towerDe != null)
                                    {
                                        Util.Text(item.Find("item_1/num"), "");
                                        Util.SpriteName(item.Find("item_1/icon"), TowerExtensions.TowerIcon(one.tower_lv));
                                        Util.Text(item.Find("lv"), "Lv" + one.tower_lv);
                                        Util.DoTexture(item.Find("item_2/icon"), "award/" + TowerExtensions.Mat(towerDe,one.material_type), false);
                                        Util.SpriteName(item.Find("item_2/box"), Util.Color2Item(TowerExtensions.MatColor(TowerExtensions.Mat(towerDe , one.material_type))));
                                        // Shows the opponent's stored material against the maximum
                                        // for their level and tech.
                                        Util.Text(item.Find("num"), one.material_num + "/" + towerDe.maximum(one.tech_data));

                                        var classOne = TowerExtensions.Class(towerDe);
                                        if (classOne != null)
                                        {
                                            Util.Text(item.Find("item_1/boxNum"), classOne.box_num);
                                        }
                                    }

                                    var pvp = Data.PVP.create(int.Parse(one.keyid));
                                    if(pvp != null)
                                    {
                                        Util.SpriteName(item.Find("rank"), Util.PVPGroup2Name(pvp.group));
                                        Util.SpriteName(item.Find("rank/num"), Util.Num2Roman(pvp.level));
                                    }
                                    Util.SetActiveSafe(item.Find("rank"), pvp!=null);
                                    Util.SetActiveSafe(item.Find("rank/num"), pvp!=null);
                                }
                            }
                            
                        }
                        
                        Util.CreateInvoker(10, delegate(int count)
                        {
                            if (!Util.GoExist(this))
                                return;
                            var all = dlgSearch.Find("btn_1");
                            all.gameObject.SetActive(false);
                            Util.Text(dlgSearch.Find("Time"), count > 0 ? StrUtil.GetText("str_10361", count) : "");

                        }, delegate()
                        {
                            if (!Util.GoExist(this))
                                return;
                            var all = dlgSearch.Find("btn_1");
                            all.gameObject.SetActive(true);
                            searchDone = false;
                        });

                    }
                }));

        };
        nextSearch();
        Util.OnClick(dlgSearch.Find("btn_1"), delegate(GameObject g)
        {
            nextSearch();
        } , false);

        Util.OnClick(dlgSearch.Find("black"), delegate(GameObject g)
        {
            dlgSearch.gameObject.SetActive(false);
            if (back != null && !main.gameObject.activeInHierarchy)
            {
                back();
            }
        } , false);

       
    }
    /// <summary>
    /// Production countdown for the manager dialog, looping once per second until stopped. Each
    /// unit takes 3600/output seconds, e.g. 300 for an output of 12. The first cooldown is the time
    /// left on the unit in production: GainTime minus the time of the units after it, so GainTime
    /// 500, maximum 10 and 8 stored give 500 - 300 = 200. When the cooldown runs out the local
    /// stock rises by one, up to the maximum, and GainTime is written back to tower_gaincd while it
    /// is not negative.
    /// </summary>
    private IEnumerator towerEffect()
    {
        var detail = Data.Tower.create(towerOpen.tower_lv);
        if (dlgManager != null)
        {
            if (towerOpen != null)
            {
                Transform chargeing = dlgManager.Find("right_1/Tower_eff/Chargeing");
                Transform charged = dlgManager.Find("right_1/Tower_eff/Charged");

                GainTime = PlayerData.Instance.Info.extendinfo.tower_gaincd;

                int nextCooldown = (3600 / detail.output(towerOpen));

                int cooldown = GainTime - ((detail.maximum( towerOpen) - towerOpen.material_num - 1) * nextCooldown);

                UnityEngine.Debug.Log(cooldown + "?????");
                if (cooldown <= 0 || GainTime == 0)
                {
                    cooldown = nextCooldown;
                }

                UITexture progress = chargeing.Find("Texture/ProgressBar/Texture").GetComponetSafe<UITexture>();

                Action<bool> output = delegate(bool full)
                {
                    Util.SetActiveSafe(chargeing, !full);
                    Util.SetActiveSafe(charged, full);

                    Util.Text(dlgManager.Find("right_1/item/num"), towerOpen.material_num);
                    Util.Text(dlgManager.Find("left/stock"), towerOpen.material_num + "/" + detail.maximum(towerOpen));

                    Util.GrayButton(dlgManager.Find("right_1/btn"), towerOpen.material_num <= 0);
                };
                while (true)
                {
                    if (GainTime <= 0)
                    {
                        output(true);
                    }
                    if (cooldown <= 0)
                    {
                        cooldown = nextCooldown;
                        // because the num server return is mats.it's not true.
                        if (towerOpen.material_num < detail.maximum(towerOpen))
                            towerOpen.material_num++;
                        output(false);
                    }
                    if (progress != null)
                    {
                        progress.fillAmount = (1f * (nextCooldown - cooldown) / nextCooldown);
                    }
                    Util.SetActiveSafe(dlgManager.Find("right_1/Texture_1"), towerOpen.material_num < detail.maximum(towerOpen));
                    Util.SetActiveSafe(dlgManager.Find("right_1/Texture_5"), towerOpen.material_num >= detail.maximum(towerOpen));

                    yield return new WaitForSeconds(1f);
                    cooldown--;
                    GainTime--;
                    if(GainTime >= 0)
                    {
                        PlayerData.Instance.Info.extendinfo.tower_gaincd = GainTime;
                    }

                    UnityEngine.Debug.Log("-------" + cooldown);
                }
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Loot popup after collecting; nothing is shown for 0.
    /// </summary>
    void OnGain(int num)
    {
        if (dlgGetLoot == null)
            return;

        if (num == 0)
            return;

        Util.SetActiveSafe(dlgGetLoot , true);

        Util.OnClick(dlgGetLoot.Find("black"), delegate(GameObject go)
        {
            Util.SetActiveSafe(dlgGetLoot, false);
        } , false);
        Util.DoTexture(dlgGetLoot.Find("item/icon"),"award/" + TowerExtensions.Mat(towerOpen),false);
        Util.Text(dlgGetLoot.Find("item/num"),num.ToString());
        Util.SpriteName(dlgGetLoot.Find("item/box"),Util.Color2Item(TowerExtensions.MatColor(TowerExtensions.Mat(towerOpen))));
    }

    /// <summary>
    /// Material choice for a new tower: items 1 to 3 pick material type 1 to 3, each with its own
    /// confirmation text, before TowerCreate runs.
    /// </summary>
    void OnChoose()
    {
        var dlg = dlgChoose;
        dlg.gameObject.SetActive(true);

        Action<int> chooseMat = delegate(int i)
        {
            string key = "";
            switch (i)
            {
                case 2:
                   key = StrUtil.GetText("str_10341");
                    break;
                case 1:
                    key = StrUtil.GetText("str_10373");
                    break;
                case 3:
                    key = StrUtil.GetText("str_10343");
                    break;
            }

            Util.Alert(StrUtil.GetText("str_10372",key), true, delegate()
            {
                HideBtns(true);

                StartCoroutine(TowerCreate(i, delegate ()
                {
                    dlg.gameObject.SetActive(false);
                }));
            });
        };

        Util.OnClick(dlg.Find("item_1"), delegate(GameObject go)
        {
            chooseMat(1);
        },false);
        Util.OnClick(dlg.Find("item_2"), delegate(GameObject go)
        {
            chooseMat(2);
        }, false);
        Util.OnClick(dlg.Find("item_3"), delegate(GameObject go)
        {
            chooseMat(3);
        }, false);
    }

    /// <summary>
    /// Runs every frame: keeps the resource bar's plus icon hidden, hides HUD buttons while the VS
    /// dialog is open, and shows the notices only when no popup is open. tick(false) runs about
    /// once per second through f.
    /// </summary>
    void Update()
    {
        ResourcesController resCtrl = transform.GetComponentInChildren<ResourcesController>();
        if (resCtrl != null)
        {
            Util.SetActiveSafe(resCtrl.transform.Find("topRitht/grid/LeftCount/bg/icon/+"), false);
        }
        if (dlgVs != null)
        {
            hidebtnWhenVs(!dlgVs.gameObject.activeInHierarchy);
        }
        Util.SetActiveSafe(transform.Find("Notice_1"), !hasPopup() && status != TowerStatus.Preview && !tipNode.gameObject.activeInHierarchy);
        Util.SetActiveSafe(transform.Find("Notice_2"), false);
        Util.SetActiveSafe(transform.Find("notice_2"), !hasPopup() && !(status == TowerStatus.Preview));

        f += Time.deltaTime;
        if (f >= 1f)
        {
            f =0;
            tick(false);
        }
    }

    /// <summary>
    /// Shows only the count of the largest non-zero unit. So 1 day 5 hours shows as 1 day, and 90
    /// seconds shows as 1 minute.
    /// </summary>
    string CDFormat(int count)
    {
        TimeSpan ts = new TimeSpan(0,0,0,count);
        string ret = string.Empty;
        if(ts.Days >= 1)
        {
            ret = StrUtil.GetText("{0}天",ts.Days);
        }
        else if(ts.Hours >= 1)
        {
            ret = StrUtil.GetText("{0}小时", ts.Hours);
        }
        else if(ts.Minutes >= 1) 
        {
            ret = StrUtil.GetText("{0}分钟",ts.Minutes);
        }
        else{
            ret = string.Format("{0}秒",ts.Seconds);
        }
        return ret;
    }


     // 0:準備中  1:リーグ開催中  2:リーグ終了

    int matchStauts
    {
        // Derived from server time and the league activity: 0 without an activity or before
        // startTime, 2 after endTime, and 1 otherwise, with startTime and endTime themselves
        // counting as running.
        get
        {
            if (matches == null)
                return 0;
            int mstart = TimeManager.Instance.NowIntServer - matches.startTime;
            if (mstart < 0)
            {
                return 0;
            }
            int mend = TimeManager.Instance.NowIntServer - matches.endTime;

            if (mend > 0)
            {
                return 2;
            }
            return 1;
        }
    }

    int matchStartcd
    {
        
        // Seconds until the league starts, int.MaxValue without an activity; matchEnecd gives the
        // seconds until it ends, int.MinValue without one.
        get {
            return matches == null ? int.MaxValue : matches.startTime - TimeManager.Instance.NowIntServer;
        }
    }

    int matchEnecd
    {
        get
        {
            return matches == null ? int.MinValue : matches.endTime - TimeManager.Instance.NowIntServer;
        }
    }

    /// <summary>
    /// Redraws the league labels. Update calls it with false once a second, which also counts down
    /// the local material change cooldown; other calls only redraw.
    /// </summary>
    void tick(bool cus = true)
    {
        if (!cus)
        {
             if (towerOpen != null)
            {
                towerOpen.material_change_cd --;
           }    

        }
        if (main.gameObject.activeInHierarchy)
        {
            var desc = main.Find("right/1/bg/Label");
            var lvInfo = main.Find("right/1/bg/level");
            var btn_1 = main.Find("right/1/btn");
            int cd = matchStartcd;
            // The level hint shows below tower level 4; otherwise the description shows while the
            // league start is still ahead.
            Util.SetActiveSafe(lvInfo , towerOpen != null && towerOpen.tower_lv < 4);
            if (!lvInfo.gameObject.activeInHierarchy)
            {
                Util.SetActiveSafe(desc, cd > 0);
            }
            else
            {
                Util.SetActiveSafe(desc, false);

            }

            if (towerOpen != null)
            {
                if (matches == null)
                {
                    Util.Text(desc, towerOpen.tower_lv < 4 ? StrUtil.GetText("需要尖塔等级Lv4") : StrUtil.GetText("未开启"));
                }
                else if(cd > 0)
                {
                    Util.Text(desc , towerOpen.tower_lv < 4 ? StrUtil.GetText("需要尖塔等级Lv4") : StrUtil.GetText("{0}后开启",CDFormat(cd)));
                }
                Util.SetActiveSafe(btn_1,towerOpen.tower_lv >= 4);
            }
           
        }

        if (season.gameObject.activeInHierarchy)
        {
            var desc = season.Find("CurrentRank/Label_2");
            var matchSt = matchStauts;
            if(matchSt == 0)
            {
                Util.Text(desc,StrUtil.GetText("联赛未开始"));
            }
            else if(matchSt == 1)
            {
                Util.Text(desc , StrUtil.GetText("联赛于{0}后结束",CDFormat(matchEnecd)));
            }
            else if(matchSt == 2)
            {
                Util.Text(desc,StrUtil.GetText("联赛已结束"));
            }
        }
    }

    /// <summary>
    /// Looked up from the activity factory on every read; null when no tower league activity
    /// exists.
    /// </summary>
    GameActivity matches
    {
        get {
                return GameActivityFactory.Instance.GetGameActivity(ACTIVITY_TYPE.TowerMatches,-1);
        }
    }

    /// <summary>
    /// True if any of the five dialogs is active; reading the dialog properties creates any that do
    /// not exist yet.
    /// </summary>
    bool hasPopup()
    {
        bool ret =  dlgManager.gameObject.activeInHierarchy ||
                    dlgSearch.gameObject.activeInHierarchy ||
                    dlgGetLoot.gameObject.activeInHierarchy ||
                    dlgChoose.gameObject.activeInHierarchy ||
                    dlgLevelup.gameObject.activeInHierarchy;
        return ret;
    }

    /// <summary>
    /// Each time the panel is enabled again after data has loaded, it returns to the own tower in
    /// Preview.
    /// </summary>
    void OnEnable()
    {
		if (towerOpen == null)
			return;
        OnSelfTower();
    }

    /// <summary>
    /// Destroys any formation panel, restores the own tower data into towerOpen in case a raid was
    /// open, and hides the manager.
    /// </summary>
    void OnDisable()
    {

        if (transform.FindChild("UI_Formation") != null)
        {
            Destroy(formation.gameObject);
        }
        if (towerOpen != null)
        {
            towerOpen.point_list = myPoints;
            towerOpen.tower_lv = myTowerlv;
            towerOpen.material_type = myTowerMatType;
        }
        Util.SetActiveSafe(dlgManager, false);
        RedTipManager.Instance.tower = false;
    }

    /// <summary>
    /// Pushes the layout held in the cells' current infos (myConfig) back into the cells. confHeros
    /// is rebuilt from both kings plus every hero on any point, without duplicates, and existHeros
    /// is cleared so OnFormationFight seeds it again. Cells are matched by the integer of their
    /// inf.key, and cells without a point get an empty info. lv only picks the class level stored
    /// in each info and defaults to the tower level.
    /// </summary>
    public void LoadTower(int lv = 0)
    {
        if (towerOpen == null)
            return;
        lv = lv != 0 ? lv : towerOpen.tower_lv;
        List<PointOne> data = myConfig;
        confHeros = new List<int>();
        formation.existHeros = null;
        if (data != null)
        {
            KingData attking = towerOpen.attack_king;
            KingData defking = towerOpen.defend_king;
            if (attking != null && defking != null)
            {
                if (!confHeros.Exists(o => { return o == attking.heroid; }) && attking.heroid > 0)
                    confHeros.Add(attking.heroid);
                if (!confHeros.Exists(o => { return o == defking.heroid; }) && defking.heroid > 0)
                    confHeros.Add(defking.heroid);
            }
            data.ForEach(one =>
            {
                if (one.formation() != null)
                {
                    one.formation().ForEach(h =>
                    {
                        if(!confHeros.Exists(o => { return o == h; }))
                            confHeros.Add(h);
                    });
                }
                
            });

            var nodes = towerNodes;
            if (nodes != null)
            {
                int class_lv = GetClassLv(lv);
                nodes.ForEach(cell =>
                {
                    int id = 0;
                    int.TryParse(cell.inf != null ? cell.inf.key : "0",out id);
                    var one = data.Find(c => { return c.id == id; });
                    var inf = new TowerCellInf();
                    if (one != null)
                    {
                        inf.formation = one.formation();
                        inf.hasloot = one.box == 1;
                        inf.key = id + "";
                        inf.class_lv = class_lv;
                    }
                    cell.ReloadData(inf);
                });
            }
        }
        
        CenterPosition();
    }

    /// <summary>
    /// Saves the layout. Every box must be placed; myConfig is sent as JSON, and on success it
    /// becomes the new myPoints so UpdateTip's comparison matches again, then the view returns to
    /// Preview.
    /// </summary>
    public void SaveConfig()
    {
        if (towerOpen == null)
            return;
        if (GetBoxCount() < GetBoxMax(towerOpen.tower_lv))
        {
            Util.Tip(StrUtil.GetText("str_10364"));
            return;
        }
        List<PointOne> data = myConfig;

        if (data != null)
        {
            string ret = JsonConvert.SerializeObject(data);
            UnityEngine.Debug.Log(ret);
            if (!string.IsNullOrEmpty(ret))
            {
                StartCoroutine((ServerCommand.create(Command.TowerSave).addPostValue("point_list",ret).send<TowerSaveResponce>(delegate(int code,TowerSaveResponce obj)
                {
                    if (code == 0)
                    {
                        Util.Tip(StrUtil.GetText("str_10376"));
                        myPoints = data;
                        towerOpen.saved = obj.saved;
                        if(towerOpen.saved == 0 && obj.saved == 1 || towerOpen.material_num == 0)
                        {
                            if (PlayerData.Instance.Info != null)
                                PlayerData.Instance.Info.extendinfo.tower_gaincd = GetProdTime();
                        }
                        string[] arr = new string[]{"se/voice/jp/story/arun_029","se/voice/jp/story/ruwaru_006b"};
                            int v = NGUITools.RandomRange(0, 1);
                        EventAudioListener.Instance.PlayOneShotWithPath(arr[v]);
                        OnSelfTower();
                        
                    }
                })));
            }
        }
    }

    /// <summary>
    /// Scales a combat value by tech bonuses given in percent. The own side uses tech 1_1 plus 1_4
    /// per tower level; 1000 with values 10 and 2 at level 5 gives 1000 × 1.20 = 1200. The enemy
    /// side uses the enemy's 2_1 and 2_4 with the enemy's tower level, and returns 0 without an
    /// enemy.
    /// </summary>
    int ceCala(int ce , bool isSelf)
    {
        int ret = 0;
        if(isSelf)
        {
            int a1 = getFactor(1, 1);
            int a2 = getFactor(1, 4);
            ce = (int)(ce * (1f + (a1 + a2 * myTowerlv) / 100f));
        }
        else
        {
            if (enemy == null)
                return ret;
            int a1 = enemyTech != null ? getFactor(2, 1, enemyTech) : 0;
            int a2 = enemyTech != null ? getFactor(2, 4, enemyTech) : 0;
            ce = (int)(ce * (1f + (a1 + a2 * enemy.tower_lv) / 100f));
        }
        ret = ce;
        return ret;
    }

    // cale remain hp
    public void CalaLeftHp(int valA , int valB,Action<bool , int> onFinish)
    {
        // valA is the attacker's value and valB the defender's. If valA is at least valB, the
        // attacker wins with the difference left. Otherwise the defender keeps valB -
        // 2·valA²/(valA+valB), raised by own tech 1_2 and lowered by the enemy's 2_2, and the
        // attacker wins only if that result is negative. Example without tech: 600 against 1000
        // leaves 1000 - 720000/1600 = 550, a loss with 550 remaining.
        int peLiang = getFactor(1, 2);
        int peLiang2 = enemyTech != null ? getFactor(2, 2, enemyTech) : 0;

        float hpA = 0;
        float hpB = 0;

        if (valA >= valB)
        {
            if (onFinish != null)
            {
                onFinish(true, valA - valB);
            }
            return;
        }

        hpA = Convert.ToSingle(valB);
        hpB = Convert.ToSingle(valA);
        float result = hpA - hpB * hpB * 2f / (hpA + hpB) * (1f + peLiang / 100f) / (1f + peLiang2 / 100f);
        if (onFinish != null)
        {
            onFinish(result < 0 , (int)result);
        }
        
    }

    /// <summary>
    /// Counts cells whose info holds loot, which in self view is the number of boxes placed.
    /// </summary>
    public int GetBoxCount()
    {
        int result = 0;
        if(towerNodes != null)
        {
            towerNodes.ForEach(delegate(TowerCell one)
            {
                if (one.inf != null && one.inf.hasloot)
                    result++;
            });
        }
        return result;
    }

    /// <summary>
    /// Waits a frame after OnLoadMap, then starts the raid at the node named "0".
    /// </summary>
    IEnumerator OnFigtht()
    {
        yield return new WaitForSeconds(0);
        if (towerNodes != null)
        {
            var startNode = towerNodes.Find(one => one.name == "0");
            if (startNode != null)
            {
                UnityEngine.Debug.Log("=========>next");
                startNode.OnNextPosition();

            }
        }
    }

    /// <summary>
    /// Sends the raid result, one request at a time. A win includes the fight record from
    /// GetFightCode and a loss an empty record; the flag is cleared whatever the reply code.
    /// </summary>
    public void OnResult(bool win)
    {
        if (result)
            return;

        result = true;
        StartCoroutine(ServerCommand.create(Command.TowerFightingresult).addPostValue("playerid", enemy.playerid).addPostValue("result", win ? 1 : 0).addPostValue("point_list",win ? GetFightCode() : string.Empty).addPostValue("portal",0).send<TowerFightingresultResponce>(delegate(int code,TowerFightingresultResponce obj)
        {
            if(code == 0)
            {
                DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.TOWER_GO, 1);

                if(win)
                    fightresult(obj);
            }
            result = false;
        }));

    }
    public void OnWin()
    {
        OnResult(true);
    }

    /// <summary>
    /// Enters self edit mode after restoring the own tower data.
    /// </summary>
    public void OnSettingTower()
    {
        status = TowerStatus.Self;
        if (towerOpen != null)
        {
            towerOpen.point_list = myPoints;
            towerOpen.tower_lv = myTowerlv;
            towerOpen.material_type = myTowerMatType;
        }
        OnLoadMap();
    }

    /// <summary>
    /// Returns to the own tower's Preview after restoring its data; fromBattle adds a tip.
    /// </summary>
    public void OnSelfTower(bool fromBattle = false)
    {
        status = TowerStatus.Preview;
        if (towerOpen != null)
        {
            towerOpen.point_list = myPoints;
            towerOpen.tower_lv = myTowerlv;
            towerOpen.material_type = myTowerMatType;
        }
        OnLoadMap();
        if (fromBattle)
        {
            Util.Tip(StrUtil.GetText("str_10380"));
        }
    }
    /// <summary>
    /// Starts a raid. On success it switches to Enemy, overwrites towerOpen's points, level and
    /// material with the opponent's, and uses one fight. It stores the enemy tech and defence king
    /// (an empty king if none), resets the raid box count and fight record, and reloads the map.
    /// </summary>
    public void OnEnemyTower(int playerid, int lv)
    {
        StartCoroutine(ServerCommand.create(Command.TowerFighting)
            .addPostValue("playerid", playerid).send<TowerFightingResponce>(
        delegate(int code, TowerFightingResponce obj)
        {
            if (code == 0)
            {
                status = TowerStatus.Enemy;
                towerOpen.point_list = obj.point_list;
                towerOpen.tower_lv = lv;
                towerOpen.fighting_tms --;
                towerOpen.material_type = enemy.material_type;
                enemyTech = obj.tech_data;
                enemyDefKing = obj.defend_king != null ? obj.defend_king : new CommandDataObjects.KingData();
                enemyBoxCount = 0;
                battleCache = new Dictionary<int, string>();
                OnLoadMap();
                var resCtrl = transform.GetComponentInChildren<ResourcesController>();
                if (resCtrl != null)
                {
                    resCtrl.DoUpdate(null);
                }
                if (enemy != null)
                    Util.Tip(StrUtil.GetText("str_10379",enemy.playername));
            }
        }));
    }

    /// <summary>
    /// Runs one fight at a node. Exit ends the raid as a win. An undefended point, one with no card
    /// keys, is passed at once: finish records the step, an empty entry is logged and any box there
    /// is counted. Otherwise the VS dialog is set up. init marks the first visit and resets
    /// fightCountOnePoint, while retries after a loss keep the count.
    /// </summary>
    public void OnVs(TowerCell cell , Action finish , bool init = false)
    {
        if (dlgVs == null)
            return;

        if (cell.inf == null)
            return;

        if (enemy == null)
            return;

        if (cell.type == TowerNodeType.Exit)
        {
            OnWin();
            return;
        }

        // first init
        if (init)
        {
            fightCountOnePoint = 0;
        }

        int key = 0;
        int.TryParse(cell.inf.key , out key);
        var point = towerOpen.point_list.Find(p => { return p.id == key; });
        if (point != null && string.IsNullOrEmpty(point.card_key_list))
        {
            if (finish != null)
                finish();
            FightData(key, string.Empty);
            Transform panel = dlgWin1;
            Util.SetActiveSafe(panel, true);
            tryLookBox(cell);
            Util.Text(panel.Find("box/Label (1)"), StrUtil.GetText("str_10374"));
            Util.Text(panel.Find("box/Label"),StrUtil.GetText(point.box != 0 ? "str_10355" : "str_10375"));
            Util.SetActiveSafe(panel.Find("num"),  point.box == 1);
            if(point.box == 1)
            {
                enemyBoxCount ++;
               
                updateBoxCount();
            }
            Util.Text(panel.Find("num"), enemyBoxCount + "/" + GetClassInf(towerOpen.tower_lv).box_num);
            Util.OnClick(panel.Find("black"),delegate(GameObject go){
                Util.SetActiveSafe(panel,false);
                cell.OnNextPosition();
            } , false);

            return;
        }

        Util.StopParticle(dlgVs.transform);
        var particle = dlgVs.Find("battle");
        if (particle != null)
        {
            particle.gameObject.SetActive(false);
        }
        dlgVs.gameObject.SetActive(true);
        var topL = dlgVs.Find("TopLeft");
        if(topL != null)
        {
            topL.gameObject.SetActive(false);
        }
        
        Transform blueParent = dlgVs.Find("Blue");
        Transform redParent = dlgVs.Find("Red");
        Transform btn = dlgVs.Find("Bottom/btn_1");
        Transform btnFormation = dlgVs.Find("Bottom/btn_2");
        Util.SetActiveSafe(btnFormation , true);

        if (blueParent != null)
        {
            // The blue side shows the attack king's value only before the first fight here; the
            // team itself is chosen afterwards.
            int blueCe = ceCala(GetAttKing() == null || fightCountOnePoint != 0 ? 0 : GetAttKing().ce,true);
             Util.Text(blueParent.Find("battle"), blueCe);

            Util.Text(blueParent.Find("name"), PlayerData.Instance.name);
            Util.Text(blueParent.Find("Lv"), myTowerlv);

            for (int i = 1; i <= 4; i++)
            {

                Transform loot = blueParent.FindChild("" + i);
                if (loot != null)
                {
                    loot.gameObject.SetActive(false);
                }
            }
        }
 
        

        if (redParent != null)
        {
            if (point != null)
            {
                
                // On the first fight the red side shows the point's value plus the defence king's,
                // scaled by the enemy tech. Afterwards point.ce already holds the value left from
                // the last fight and is shown as is.
                Util.Text(redParent.Find("battle"), fightCountOnePoint != 0 ? point.ce : ceCala(point.ce + (enemyDefKing == null || fightCountOnePoint != 0 ? 0:enemyDefKing.ce),false));
                Util.SetActiveSafe(dlgVs.Find("Bottom/Label_2"), point.box == 1);
                Util.Text(redParent.Find("Lv"), "" + enemy.tower_lv);
                Util.Text(redParent.Find("name"), "" + enemy.playername);
            }
            else
            {
                Util.SetActiveSafe(dlgVs.Find("Bottom/Label_2"), false);
            }

            for (int i = 1; i <= 4; i++)
            {

                Transform loot = redParent.FindChild("" + i);
                Util.SetActiveSafe(loot, point != null);
                if (loot != null && point != null)
                {
                    // Enemy guards come from the comma-separated card keys; slots without a valid
                    // card are hidden.
                    var ids = point.card_key_list.Split(',');
                    if (ids.Length > 0 && i - 1 < ids.Length )
                    {
                        int idInt = 0;
                        int.TryParse(ids[i - 1] ,out idInt);
                        var h = DataLoader.Instance.getCard(idInt);
                        if(h != null){
                             Util.DoSkin(loot.Find("icon"),h.typeId,SkinType.Head);
                        Util.SpriteName(loot.Find("type"), "F" + h.classId);
                        Util.SpriteName(loot.Find("box"), Util.Color2Circle(h.color));

                        }
                        else{
                             Util.SetActiveSafe(loot, false);
                        }
                        
                    }
                    else
                    {
                        Util.SetActiveSafe(loot, false);
                    }
                }
            }
            
            
           
        }

         int enemyCe = 0;
         if (btnFormation != null)
         {
             // A fresh empty attack team for each visit; the formation button fills it through
             // OnFormationFight.
             myFightTeam = new Team(0,new List<int>(),false);

             Util.OnClick(btnFormation,delegate(GameObject go)
             {
                 if (cell != null && cell.inf != null && blueParent != null)
                 {
                     OnFormationFight(blueParent, cell.inf);
                 }

             }, false);
         }
        if (btn != null)
        {
            if(point != null)
            {
                enemyCe = point.ce;
               
            }

            // With defenders left and every owned hero already excluded, the raid is lost at once
            // through nobody.
            if(enemyCe > 0 && formation.existHeros != null && formation.existHeros.Count == PlayerData.Instance.originCards.Count)
            {
                nobody();
                return ;
            }

            // Fight, refused with an empty team. On the first fight both kings are added and the
            // enemy value is scaled once; the own value is scaled on every fight. The remaining
            // value reported by CalaLeftHp, floored at 0, replaces point.ce. The team ids are
            // logged against the point, and finish runs only on a win.
            Util.OnClick(btn, delegate(GameObject go)
            {
                int blueCe = 0;
                if (myFightTeam != null)
                {
                    blueCe = myFightTeam.battleCe;
                }
                if (blueCe == 0)
                {
                    Util.Tip(StrUtil.GetText("str_10183"));
                    return;
                }
                if (fightCountOnePoint == 0)
                {
                    blueCe += GetAttKing().ce;
                    enemyCe += enemyDefKing.ce;

                   
                    enemyCe = ceCala(enemyCe , false);
                }

                blueCe = ceCala(blueCe, true);
                CalaLeftHp(blueCe, enemyCe, delegate(bool win, int result)
                {
                   
                    fightCountOnePoint++;
                    UnityEngine.Debug.Log(fightCountOnePoint + "----------fightcount---");
                    Util.SetActiveSafe(btnFormation, false);
                    UnityEngine.Debug.Log("left hp:" + result + " win?" + win);

                    if (win && cell.inf.hasloot)
                    {
                        enemyBoxCount ++;
                    }
                    
                    //change point
                    point.ce = result >= 0 ? result : 0;

                    int count = 1;
                    string herolist = string.Empty;
                    List<int> ids = myFightTeam.GetIDs();
                    ids.ForEach(o =>
                    {
                        herolist += o.ToString() + (count >= ids.Count ? string.Empty : ",");
                        count ++;
                    });
                    
                 
                    if (finish != null)
                    {
                        if(win)
                            finish();
                    }

                    FightData(point.id,herolist);

                    
                    StartCoroutine(animationVs(cell , win , result, finish));


                });

            }, false);
        }
    }


    /// <summary>
    /// Ends the raid when no heroes are left: closing the panel sends a loss and returns to the own
    /// tower.
    /// </summary>
    public void nobody()
    {
        UnityEngine.Debug.Log("人没了");
        Transform pane = dlgLose1;
        Util.OnClick(pane.Find("black"),delegate(GameObject go)
        {
            OnResult(false);
            Util.SetActiveSafe(pane,false);
            OnSelfTower(true);
            Util.SetActiveSafe(dlgVs,false);
        } , false);
        Util.SetActiveSafe(pane,true);

    }

    /// <summary>
    /// Plays the fight effect for 2.5 seconds, then shows the win panel, which moves on to the next
    /// nodes when closed. On a loss it either ends the raid when no heroes remain or offers a retry
    /// of the same node with the remaining value shown.
    /// </summary>
    IEnumerator animationVs(TowerCell cell , bool win , int leftHp, Action finish)
    {
        yield return new WaitForSeconds(0);
        if (cell != null && dlgVs != null)
        {

            var btnFight = dlgVs.Find("Bottom/btn_1");
            if (btnFight != null)
            {
                btnFight.gameObject.SetActive(false);
            }

            var particle = dlgVs.Find("battle");
            if (particle != null)
            {
                particle.gameObject.SetActive(true);
            }

            Util.PlayParticle(dlgVs.transform);


            yield return new WaitForSeconds(2.5f);

            bool endedNode = cell.type == TowerNodeType.Exit;
            if (endedNode && win == true)
            {

            }
            else if (win)
            {

                if (cell.inf != null)
                {
                    UnityEngine.Debug.Log("1");

                    var panel = dlgWin1;
                    Util.SetActiveSafe(panel, true);
                    Util.Text(panel.Find("num"), enemyBoxCount + "/" + GetClassInf(towerOpen.tower_lv).box_num);
                    Util.Text(panel.Find("box/Label (1)"), StrUtil.GetText("str_10354"));
                    Util.Text(panel.Find("box/Label"), StrUtil.GetText(cell.inf.hasloot ? "str_10355" : "str_10375"));
                    Util.SetActiveSafe(panel.Find("num"), cell.inf.hasloot);
                    tryLookBox(cell);
                    Util.OnClick(panel.Find("black"), delegate(GameObject go)
                    {
                        Util.SetActiveSafe(panel, false);
                        cell.OnNextPosition();
                    }, false);
                }

                dlgVs.gameObject.SetActive(false);


            }
            else
            {
                win = false;
            }
            updateBoxCount();

            if (btnFight != null)
            {
                btnFight.gameObject.SetActive(true);
            }

            if (!win)
            {
                // no ce
                if(formation.existHeros != null && formation.existHeros.Count == PlayerData.Instance.originCards.Count)
                {
                    nobody();
                    dlgVs.gameObject.SetActive(false);
                }
                else
                {
                    Transform panel = dlgLose2;
                    Util.SetActiveSafe(panel, true);
                    Util.OnClick(panel.Find("black"), delegate(GameObject go)
                    {
                        Util.SetActiveSafe(panel, false);
                        OnVs(cell, finish);
                    }, false);
                    Util.Text(panel.Find("Label"), StrUtil.GetText("str_10359") + leftHp);
                    
                }
            }
        }
    }

    /// <summary>
    /// True when every owned hero is in the formation panel's excluded list.
    /// </summary>
    public bool IsTeamEmpty
    {
        get
        {
             if (formation.existHeros != null && formation.existHeros.Count == PlayerData.Instance.originCards.Count)
            {
                
                return true;
            }
            return false;
        }
    }

    void hidebtnWhenVs(bool visable)
    {
        Util.SetActiveSafe(transform.Find("Notice_1"),visable);
        Util.SetActiveSafe(transform.Find("Notice_2"),visable);
        Util.SetActiveSafe(transform.Find("BottomRight"),visable);
    }

    /// <summary>
    /// Back button. Without tower data it leaves the scene; in a raid it asks, then sends a loss
    /// and returns home. Otherwise it closes the open sub-screen first (material change goes back
    /// to the manager), and leaves the scene last, asking first if not all boxes are placed.
    /// </summary>
    public void OnBack()
    {
        if (towerOpen == null)
        {
            HelixSingleton<SceneMgr>.Instance.Pop();
             
            return;
        }
        if (status == TowerStatus.Enemy)
        {
            Util.Alert(StrUtil.GetText("str_10369"), true, delegate()
            {
                OnResult(false);
                OnSelfTower(true);
                Util.SetActiveSafe(transform.Find("Popup_win_1"), false);
                Util.SetActiveSafe(transform.Find("Popup_win_2"), false);
                Util.SetActiveSafe(transform.Find("Popup_lost_1"), false);
                Util.SetActiveSafe(transform.Find("Popup_lost_2"), false);
                Util.SetActiveSafe(dlgVs, false);
            });
        }
        else
        {
            if (dlgManager.gameObject.activeInHierarchy)
            {
                Util.SetActiveSafe(dlgManager,false);
                Util.SetActiveSafe(main,true);
                updateResBar();
            }
            else if (season.gameObject.activeInHierarchy)
            {
                Util.SetActiveSafe(season, false);
                Util.SetActiveSafe(main, true);
                updateResBar();
            }
            else if (resChange.gameObject.activeInHierarchy)
            {
                Util.SetActiveSafe(resChange, false);
                Util.SetActiveSafe(dlgManager, true);
                updateResBar(2);
            }
            else
            {
                if (GetBoxCount() < GetBoxMax(towerOpen.tower_lv))
                {
                    Util.Alert(StrUtil.GetText("str_10386"), true, delegate()
                    {
                        HelixSingleton<SceneMgr>.Instance.Pop();
                    });
                }
                else
                {
                    HelixSingleton<SceneMgr>.Instance.Pop();
                }
            }
        }

    }

    /// <summary>
    /// Box maximum for a tower level through its class row; 0 if either row is missing.
    /// </summary>
    public int GetBoxMax(int lv)
    {
        var tower = Data.Tower.create(lv);
        if (tower != null)
        {
            var info = Data.TowerClassInfo.create(tower.class_lv);
            if (info != null)
                return info.box_num;
        }
        return 0;
    }

    /// <summary>
    /// The gold price is reduced by the tech 3_2 value in percent, so 1000 with 10 becomes 900; the
    /// diamond price is not reduced. Gold is checked first, and no cost gives an empty key and 0.
    /// </summary>
    public KeyValuePair<string, int> GetLevelUpCost()
    {
        KeyValuePair<string, int> ret = new KeyValuePair<string, int>(string.Empty, 0);

        if (towerOpen == null)
            return ret;
        var tDetail = Data.Tower.create(towerOpen.tower_lv);
        if (tDetail != null)
        {
            if (tDetail.cost != null)
            {
                if (tDetail.cost.ContainsKey("gold"))
                    return new KeyValuePair<string, int>("icon_coin", (int)(tDetail.cost["gold"] * (1f - getFactor(3, 2) / 100f)));
                if (tDetail.cost.ContainsKey("diamond"))
                    return new KeyValuePair<string, int>("icon_crystal", tDetail.cost["diamond"]);
            }
            
        }

        return ret;
    }

    /// <summary>
    /// Class level of a tower level, 1 when the row is missing; GetClassInf likewise falls back to
    /// class 1's row.
    /// </summary>
    public int GetClassLv(int lv)
    {
        int ret = 1;
        var tDetail = Data.Tower.create(lv);
        if (tDetail != null)
        {
            ret = tDetail.class_lv;
        }
        return ret;
    }

    public Data.TowerClassInfo GetClassInf(int lv)
    {
        int ret = 1;
        var tDetail = Data.Tower.create(lv);
        if (tDetail != null)
        {
            ret = tDetail.class_lv;
        }
        var info = Data.TowerClassInfo.create(ret);
        if (info == null)
        {
            return Data.TowerClassInfo.create(1);
        }
        return info;
    }


    /// <summary>
    /// Logs the heroes used per point id. Repeat fights on one point are appended after ";", so
    /// "12,13" then "14" gives "12,13;14". Key 0 is always present with an empty list.
    /// </summary>
    public void FightData(int key,string heroids)
    {
        if (battleCache == null)
            battleCache = new Dictionary<int, string>();
        if (!battleCache.ContainsKey(0))
        {
            battleCache.Add(0, string.Empty);
        }
        if (battleCache.ContainsKey(key))
        {
            string values =  battleCache[key];
            battleCache[key] = values + ";" + heroids;
        }
        else
        {
            battleCache.Add(key, heroids);
        }
        UnityEngine.Debug.Log("add:"+battleCache[key]);
    }
    /// <summary>
    /// Turns the log into JSON PointOne entries, one per key with only id and heroid_list filled,
    /// after making sure keys 0 and 99 exist.
    /// </summary>
    public string GetFightCode()
    {
        string ret = string.Empty;
        if (!battleCache.ContainsKey(0))
        {
            battleCache.Add(0, string.Empty);
        }
        if (!battleCache.ContainsKey(99))
        {
            battleCache.Add(99, string.Empty);
        }

        List<CommandDataObjects.PointOne> config = new List<CommandDataObjects.PointOne>();
        foreach (var line in battleCache.Keys)
        {
            if(!config.Exists(o=>o.id == line))
            {
                CommandDataObjects.PointOne one = new CommandDataObjects.PointOne();
                one.box = 0;
                one.card_key_list = string.Empty;
                one.ce = 0;
                one.heroid_list = battleCache[line];
                one.id = line;
                config.Add(one);
            }
        }
        ret = JsonConvert.SerializeObject(config);
        UnityEngine.Debug.Log("=====fight points:" + ret);
        return ret;
    }

    /// <summary>
    /// Moves made during a raid as "from-to" strings; Add appends them and ClearStep empties the
    /// list in Preview.
    /// </summary>
    public List<string> steps;
    public List<string> disableSteps;

    /// <summary>
    /// Integer name of the node the raid is at, where 0 is the entry.
    /// </summary>
    public int currentKey = 0;
    public void ClearStep()
    {
        steps = new List<string>();
    }
    /// <summary>
    /// Moves available from the current node as "current-next" strings.
    /// </summary>
    public List<string> nextsteps
    {
        get
        {
            List<string> load = new List<string>();
            var from = towerNodes.Find(o => o.name == currentKey.ToString());
            if (from != null)
            {
                from.nexts.ForEach(one => load.Add(currentKey + "-" + one.transform.name));
            }
            return load;
        }
    }
    /// <summary>
    /// Records the move "f-t" once; duplicates are ignored.
    /// </summary>
    public void Add<T>(T f, T t)
    {
        string load = string.Empty;
        load = f + "-" + t;
        if (steps == null)
            steps = new List<string>();
        if (!steps.Exists(o => o == load))
        {
            steps.Add(load);
        }
    }

    public string _myMatName;
    /// <summary>
    /// Localised name of the current tower's material; keeps the last found name if the lookup
    /// fails.
    /// </summary>
    public string MyMatName
    {
        get
        {

            if (towerOpen == null)
                return string.Empty;
            var t = Data.Material.create(TowerExtensions.Mat(towerOpen));
            if (t != null)
            {
                _myMatName = StrUtil.GetText(t.name);
            }
            return _myMatName;
        }
    }
    /// <summary>
    /// Localised material name of the searched opponent, empty without tower data, opponent or
    /// table rows.
    /// </summary>
    public string EnemyMatName()
    {
        string ret = string.Empty;
        if (towerOpen == null)
            return ret;
        if (enemy == null)
            return ret;
        var tower = Data.Tower.create(enemy.tower_lv);
        if(tower != null)
        {
            var matid = TowerExtensions.Mat(tower,enemy.material_type);
            var mat = Data.Material.create(matid);
            if(mat != null)
            {
                ret = StrUtil.GetText(mat.name);
            }
        }
        return ret;
    }

    /// <summary>
    /// Adds num of the current material to the inventory through Util.Increase.
    /// </summary>
    void getLoot(int num)
    {
        if (towerOpen == null)
            return;
        int e_type = TowerExtensions.Mat(towerOpen);
        var mat = Data.Material.create(e_type);
        if(mat != null)
        {
            Util.Increase(mat,num);
        }
    }

    /// <summary>
    /// Player level needed to level up the tower; 99 when unknown.
    /// </summary>
    int GetLockLv()
    {
        if(towerOpen == null)
            return 99;
        var matDe = Data.Tower.create(towerOpen.tower_lv);
        if (matDe == null)
            return 99;
        return matDe.player_lv;
    }

    public void CenterPosition()
    {
        int key = currentKey;
        if (towerNodes == null)
            return;
        var from = towerNodes.Find(o => o.name == key.ToString());
        if (from != null)
        {
            CenterPosition(from.transform);
        }

    }

    /// <summary>
    /// Springs the visible map so target sits at the centre of a 1285 by 725 view, clamped so the
    /// map still covers the view. The last active child of mapParent is used, and its bg size times
    /// scale sets the limits. Example: a 2000 by 1000 bg at scale 1 gives limits 357.5 and 137.5,
    /// so a target at (500, -100) moves the map to (-357.5, 100).
    /// </summary>
    void CenterPosition(Transform target)
    {
        Vector2 bg = new Vector2(1285, 725);
        Vector2 offset = Vector2.zero;
        if (target == null)
            return;

        Vector2 child = new Vector2(target.localPosition.x, target.localPosition.y);

        Transform who = null;

        if (mapParent == null)
            return;
        for (int i = 0; i < mapParent.childCount; i++)
        {
            var one = mapParent.GetChild(i);
            if (one != null && one.gameObject.activeInHierarchy)
            {
                who = one;
            }

        }

        if (who == null)
            return;
        UIWidget uiInf = who.Find("bg").GetComponetSafe<UIWidget>();
        Vector2 own = uiInf == null ? Vector2.zero : uiInf.localSize;
        if (Equals(own, Vector2.zero))
            return;
        var active = who.Find("bg").localScale;
        float widthDelta = (own.x * active.x - bg.x) / 2f;
        float heightDelta = (own.y * active.y - bg.y) / 2f;

        offset -= child;
        offset.x = Mathf.Abs(offset.x) > widthDelta ? ((offset.x > 0 ? 1 : -1) * widthDelta) : offset.x;
        offset.y = Mathf.Abs(offset.y) > heightDelta ? ((offset.y > 0 ? 1 : -1) * heightDelta) : offset.y;

        var spring = who.GetComponent<SpringPosition>();
        if (spring == null)
        {
            spring = who.gameObject.AddComponent<SpringPosition>();
        }
        spring.target = new Vector3(offset.x, offset.y, 0);
        spring.enabled = true;
    }

    /// <summary>
    /// Raid fight log keyed by point id, written by FightData and read by GetFightCode.
    /// </summary>
    Dictionary<int, string> battleCache;

    /// <summary>
    /// Shows the not-saved marker in self view when the cells differ from the last saved points.
    /// </summary>
    void UpdateTip()
    {
        Util.SetActiveSafe(tipNode, status == TowerStatus.Self && !EqualPoints());
    }
    /// <summary>
    /// Compares the JSON of myPoints and myConfig, so order and every field count.
    /// </summary>
    bool EqualPoints()
    {
        string p1 = JsonConvert.SerializeObject(myPoints);
        string p2 = JsonConvert.SerializeObject(myConfig);
        
        return string.Equals(p1,p2);
    }
    /// <summary>
    /// Removes the lights and gives each node an empty click handler, so earlier raid handlers no
    /// longer fire.
    /// </summary>
    public void ClearBtnListener()
    {
        if (towerNodes == null)
            return;
        towerNodes.ForEach(delegate(TowerCell one)
        {
            var light = Util.FindSafe(one.transform , "light");
            if(light != null)
            {
                Destroy(light.gameObject);
            }
            Util.OnClick(one.transform, delegate(GameObject go)
            {
            }, false);
        });
    }

    /// <summary>
    /// Seconds needed to fill storage: maximum divided by hourly output, so 100 at 20 per hour
    /// gives 18000.
    /// </summary>
    public int GetProdTime()
    {
        if (towerOpen == null)
            return 0;
        var tower = Data.Tower.create(towerOpen.tower_lv);
        float miao = 1.0f * tower.maximum(towerOpen) / tower.output(towerOpen);
        int elase = (int)(miao * 60f * 60f);
        UnityEngine.Debug.Log(elase + "cd(s)");
        return elase;
    }

    /// <summary>
    /// Builds a king record from a hero with no change cooldown; SetDefKing does the same for the
    /// defence king.
    /// </summary>
    public void SetAttKing(HeroCard hero)
    {
        CommandDataObjects.KingData king = new KingData();
        king.card_key = hero.baseCard.card_id.ToString();
        king.ce = hero.hero.ce;
        king.change_cd = 0;
        king.heroid = hero.hero.heroid;

        towerOpen.attack_king = king;
    }
    public void SetDefKing(HeroCard hero)
    {
        CommandDataObjects.KingData king = new KingData();
        king.card_key = hero.baseCard.card_id.ToString();
        king.ce = hero.hero.ce;
        king.change_cd = 0;
        king.heroid = hero.hero.heroid;
        towerOpen.defend_king = king;
    }
    /// <summary>
    /// Never returns null: a new KingData is returned when the tower has no king; GetDefKing works
    /// the same way.
    /// </summary>
    public CommandDataObjects.KingData GetAttKing()
    {
        CommandDataObjects.KingData king = new KingData();
        if (towerOpen.attack_king != null)
            king = towerOpen.attack_king;
        return king;
    }
    public CommandDataObjects.KingData GetDefKing()
    {
        CommandDataObjects.KingData king = new KingData();
        if (towerOpen.defend_king != null)
            king = towerOpen.defend_king;
        return king;
    }
    public void addKing(HeroCard one, bool att)
    {
        if (towerOpen.attack_king == null)
            towerOpen.attack_king = new KingData();
        if (towerOpen.defend_king == null)
            towerOpen.defend_king = new CommandDataObjects.KingData();
    }


    /// <summary>
    /// Win summary: boxes taken against the class maximum, plus rewards for gold, diamonds and the
    /// enemy's material when each is positive. The material is added to the inventory, and closing
    /// returns home.
    /// </summary>
    void fightresult(TowerFightingresultResponce obj)
    {
        if (obj == null)
            return;

        Transform pane = dlgWin2;
        Util.SetActiveSafe(pane, true);

        var box = GetClassInf(towerOpen.tower_lv).box_num;
        Util.Text(pane.Find("num"), obj.boxnum + "/" + box);

        var tower = Data.Tower.create(enemy.tower_lv);
        var mat = TowerExtensions.Mat(tower, enemy.material_type);
        Util.SpriteName(pane.Find("item_1/box"), Util.Color2Item(TowerExtensions.MatColor(mat)));

        List<List<int>> rewards = new List<List<int>>();
        if (obj.gold > 0)
        {
            rewards.Add(new List<int>() { 201 , 1 ,obj.gold});
        }
        if (obj.jewel > 0)
        {
            rewards.Add(new List<int>() { 201 , 2 , obj.jewel});
        }
        if (mat > 0 && obj.material_num > 0)
        {
            rewards.Add(new List<int>() { 1 , mat , obj.material_num});
        }
        Util.AwardGrid(pane.Find("grid"),rewards);
        var mater = Data.Material.create(mat);
        if(mater != null)
        {
            Util.Increase(mater, obj.material_num);
        }
        
        Util.OnClick(pane.Find("black"), delegate(GameObject o)
        {
            Util.SetActiveSafe(pane, false);
            OnSelfTower(true);
        }, false);
    }


    /// <summary>
    /// Restarts the king change and box cooldown timers; needs both kings to be set.
    /// </summary>
    void initcd()
    {
        if (towerOpen == null)
            return;
        if (towerOpen.attack_king == null || towerOpen.defend_king == null)
            return;
        StopCoroutine("atkking_timer");
        StartCoroutine("atkking_timer");

        StopCoroutine("defking_timer");
        StartCoroutine("defking_timer");

        StopCoroutine("box_timer");
        StartCoroutine("box_timer");
    }

    /// <summary>
    /// Calls cbk once a second for as long as it runs; onOpen stops and restarts it.
    /// </summary>
    IEnumerator box_transform(Action cbk)
    {
        if (towerOpen != null)
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                cbk();
            }
        }
        yield return 0;
    }

    /// <summary>
    /// Counts box_cd down by one per second until 0; the two king timers do the same for change_cd.
    /// </summary>
    IEnumerator box_timer()
    {
        if(towerOpen != null)
        {
            while(towerOpen.box_cd > 0)
            {
                yield return new WaitForSeconds(1);
                towerOpen.box_cd--;
            }
        }
        yield return 0;
    }
    IEnumerator atkking_timer()
    {
        if (towerOpen.attack_king != null)
        {
            while (towerOpen.attack_king.change_cd > 0)
            {
                yield return new WaitForSeconds(1);
                towerOpen.attack_king.change_cd--;
            }
        }
        yield return 0;

    }

    IEnumerator defking_timer()
    {
        if (towerOpen.defend_king != null)
        {
            while (towerOpen.defend_king.change_cd > 0)
            {
                yield return new WaitForSeconds(1);
                towerOpen.defend_king.change_cd--;
            }
        }
        yield return 0;

    }

    public void removeKing(HeroCard one, bool att)
    {
        if (towerOpen.attack_king == null)
            towerOpen.attack_king = new KingData();
        if (towerOpen.defend_king == null)
            towerOpen.defend_king = new KingData();
    }

    /// <summary>
    /// Collects matnums of material into the inventory, lowers the stock by that amount but not
    /// below 0, and resets the production countdown to the full-storage time.
    /// </summary>
    void GainMat(int matnums)
    {
        if (towerOpen == null)
            return;
        getLoot(matnums);
        towerOpen.material_num = towerOpen.material_num - matnums;
        towerOpen.material_num = towerOpen.material_num >= 0 ? towerOpen.material_num : 0;
        if (PlayerData.Instance.Info != null)
            PlayerData.Instance.Info.extendinfo.tower_gaincd = GetProdTime();
    }

    // Tech helper facility
    bool hasProtal()
    {
        // The portal is owned when tech 3_5 is at level 1; hasBox checks 4_5 the same way.
        if (towerOpen == null)
            return false;
        var tech = Data.TowerTech.create("3_5");
        if (tech == null)
            return false;
        int lv = tech.Level(towerOpen.tech_data);
        return lv == 1;
    }
    bool hasBox()
    {
        if (towerOpen == null)
            return false;
        var tech = Data.TowerTech.create("4_5");
        if (tech == null)
            return false;
        int lv = tech.Level(towerOpen.tech_data);
        return lv == 1;
    }
    /// <summary>
    /// Value of a tech at its current level, read as data[level-1], so level 3 reads data[2]. Gives
    /// 0 at level 0, past the table or without tower data. Uses the own tech data by default, or
    /// ori for the enemy's.
    /// </summary>
    int getFactor(int branch, int tech, List<CommandDataObjects.OneBranch> ori = null)
    {
        Data.TowerTech tech_detail = Data.TowerTech.create(branch + "_" + tech);
        if (tech_detail == null)
            return 0;
        if (towerOpen == null)
            return 0;
        int tech_lv = tech_detail.Level(ori ==null ? towerOpen.tech_data : ori);
        if (tech_lv == 0)
            return 0;
        int index = tech_lv - 1;
        return index >= tech_detail.data.Count ? 0 : tech_detail.data[index];
    }
    float getBonus(int branch, int tech)
    {
        float ret = 1f;
        return ret;
    }

    /// <summary>
    /// Resource bar layouts: 1 for the main screen, 2 for the manager, 3 for the season screen; any
    /// other value leaves an empty list.
    /// </summary>
    void updateResBar(int custom = 1)
    {
        var resCom = Util.GetComponetSafe<ResourcesController>(transform.Find("ResourcesBar"));
        if (resCom == null)
            return;
        var list = new List<ResType>();
        switch(custom)
        {
            case 1:
                list = new List<ResType>() { ResType.LeftCount, ResType.Gold, ResType.Diamond };
                break;
            case 2:
                list = new List<ResType>() { ResType.Gold, ResType.Diamond };
                break;
            case 3:
                list = new List<ResType>() { ResType.LeftCount, ResType.TowerCoin };
                break;
        }

        resCom.ResetResType(list, ResourcesController.PanelType.Tower);
    }

    /// <summary>
    /// Marks the cell as passed. With tech 4_2 it then rolls from 0 to 100 against the tech's
    /// value, and on success reveals the first node with loot that is not passed, not yet shown and
    /// not entry or exit.
    /// </summary>
    void tryLookBox(TowerCell cell)
    {
        cell.pass = true;
        List<TowerCell> total = towerNodes;
        var tech = TowerTechMgr.GetTech("4_2");
        if (total != null && tech != null)
        {
            int lv = tech.Level(towerOpen.tech_data);
            UnityEngine.Debug.Log("teclv");
            if (lv > 0)
            {
                int factor = getFactor(4, 2);
                int rand = NGUITools.RandomRange(0, 100);
                UnityEngine.Debug.Log(string.Format("roll {0}/{1}",factor,rand));
                if (  rand <= factor)
                {
                    bool once = false;
                    total.ForEach(n => {
                        if (!n.vsshow && !n.pass && n.inf.type != TowerNodeType.Exit && n.inf.type != TowerNodeType.Entry && !once && n.inf.hasloot)
                        {
                            n.vsshow = true; once = true;
                            n.ReloadCell();
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Ordinal text: 1st, 2nd and 3rd, otherwise the number plus "th", e.g. 4th.
    /// </summary>
    string ToRank(int rk)
    {
        if(rk == 1)
        {
            return "1st"; 
        }
        if(rk == 2)
        {
            return "2nd"; 
        }
        if(rk == 3)
        {
            return "3rd"; 
        }
        return rk + "th";
    }
}
