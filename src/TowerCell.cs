/*
 * Drives one clickable node of a tower map. Each TowerCell holds a TowerCellInf with its guard
 * formation, loot flag and width, and redraws its box, formation dots, name and icon according to
 * the shared TowerPanel.status. Assigning inf turns the info's Nexts names into links to sibling
 * TowerCells. OnNextPosition uses those links during an enemy run to light the reachable nodes and
 * hand their clicks to the panel's OnVs. Clicks on the cell or its box go back to the TowerPanel
 * found in the scene, which does the saving and fighting, and TowerExtensions adds parsing and
 * table lookups used by both classes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CommandDataObjects;
using System.Xml.Serialization;

public class TowerCell : MonoBehaviour
{
    /// <summary>
    /// Label texts indexed by (int)inf.type whenever ReloadCell shows a name, so the list needs one
    /// entry per type value, in the same order as TowerPanel.icons.
    /// </summary>
    List<string> names = new List<string>() { "入口", "图书馆", "通道", "主塔", "出口" };
    [SetProperty("type")]
    [SerializeField]
    public TowerNodeType _type;
    [SerializeField]
    [SetProperty("temp")]
    public int _temp;
    /// <summary>
    /// Neighbour cells reachable from this node, filled from inf.Nexts by the temp setter;
    /// duplicates are skipped and entries are never removed here.
    /// </summary>
    public List<TowerCell> nexts;
    /// <summary>
    /// Set by TowerPanel.tryLookBox once the node has been cleared in an enemy run, and reset by
    /// ReloadData.
    /// </summary>
    public bool pass = false;
    /// <summary>
    /// Pixel width of the formation-dot strip, indexed by inf.Width; a width of 3 gives 100, and
    /// widths of 5 or more fall outside the table and give 0.
    /// </summary>
    static int[] sizes = new[] { 0, 50, 75, 100, 120 };
    public TowerCellInf _inf;
    TowerPanel _controller;
    /// <summary>
    /// Found with FindObjectOfType on first use and cached; while no TowerPanel exists it stays
    /// null and each access searches again.
    /// </summary>
    TowerPanel Controller
    {
        get
        {
            if (_controller == null) _controller = FindObjectOfType<TowerPanel>();
            return _controller;
        }
    }
    /// <summary>
    /// Set by TowerPanel.tryLookBox to reveal this node's loot box during an enemy run; ReloadCell
    /// then shows the box in colour.
    /// </summary>
    public bool vsshow;
    /// <summary>
    /// Picks the icon sprite from TowerPanel.icons by the integer node type; does nothing if the
    /// icon child or its UISprite is missing or the type is past the end of the table.
    /// </summary>
    void updateIcon()
    {
        Transform iconClip = this.transform.Find("icon");
        if (iconClip == null) return;
        UISprite iconsprite = iconClip.GetComponent<UISprite>();
        if (iconsprite == null) return;
        var Type = (int)type;
        if (Type >= TowerPanel.icons.Length) return;
        iconsprite.spriteName = TowerPanel.icons[Type];
    }
    /// <summary>
    /// Setting type also refreshes the icon, so the width switch at the end of ReloadCell changes
    /// the picture as well as the value.
    /// </summary>
    public TowerNodeType type
    {
        get { return _type; }
        set
        {
            _type = value;
            updateIcon();
        }
    }
    /// <summary>
    /// Every assignment, whatever the value, formats each entry of inf.Nexts as a child name under
    /// the same parent and adds that sibling's TowerCell to nexts. Example: Nexts {4, 7} adds the
    /// cells named "4" and "7" if both exist; names without a matching child are skipped.
    /// </summary>
    public int temp
    {
        get { return _temp; }
        set
        {
            if (inf != null)
            if (inf.Nexts != null)
            {
                    Transform panel = this.transform.parent;
                    this.inf.Nexts.ForEach((one) =>
                    {
                        var t = panel.Find(string.Format("{0}", one));
                        if (t != null)
                        {
                            TowerCell cell = t.GetComponent<TowerCell>();
                            if (cell != null)
                            {
                                if (this.nexts == null) this.nexts = new List<TowerCell>();
                                if (!this.nexts.Contains(cell)) this.nexts.Add(cell);
                            }
                        }
                    });
            }

            _temp = value;
        }
    }
    /// <summary>
    /// Replacing inf always runs the temp setter with 0, and that is what rebuilds nexts from the
    /// new info's Nexts.
    /// </summary>
    public TowerCellInf inf { get { return _inf; } set { _inf = value; this.temp = 0; } }
    /// <summary>
    /// Keeps the current inf when no argument is given. Either way, the info's key is overwritten
    /// with the GameObject name and its type with the cell's type, so the scene layout decides
    /// both, not the passed data. pass and vsshow are cleared before redrawing.
    /// </summary>
    public void ReloadData(TowerCellInf _inf = null)
    {
        if (inf == null) inf = new TowerCellInf();
        if (_inf != null) inf = _inf;
            inf.key = this.name;
            inf.type = type;
        pass = false;
        vsshow = false;
        ReloadCell();
    }
    public void ReloadCell()
    {
        if (inf == null) return;
        Transform Box = null;
        Box = this.transform.Find("box1");
        if (Box == null)
        {
            Box = this.transform.Find("box2");
        }
        if (Box == null)
        {
            Box = this.transform.Find("box3");
        }
        if (Box == null)
        {
            Box = this.transform.Find("box4");
        }
        if (Box == null)
        {
            Box = this.transform.Find("box");
        }
        Transform pointClip = this.transform.Find("greenpoint");
        Transform nameClip = this.transform.Find("name");
        Transform arrowClip = this.transform.Find("arrow");

        // Box and dots show only on interior nodes outside enemy view; the name shows on Entry and
        // Exit nodes, or on every node in enemy view.
        bool showbox = (inf.type != TowerNodeType.Entry && inf.type != TowerNodeType.Exit) &&
            (TowerPanel.status != TowerPanel.TowerStatus.Enemy);

        bool showpoint = (inf.type != TowerNodeType.Entry && inf.type != TowerNodeType.Exit) &&
            (TowerPanel.status != TowerPanel.TowerStatus.Enemy);

        bool shouldShowName = (inf.type == TowerNodeType.Entry || inf.type == TowerNodeType.Exit) ||
            (TowerPanel.status == TowerPanel.TowerStatus.Enemy);

        Util.SetActiveSafe(pointClip, showpoint);
        // In enemy view the box stays visible only for nodes revealed through vsshow.
        Util.SetActiveSafe(Box, showbox || (TowerPanel.status == TowerPanel.TowerStatus.Enemy && vsshow));

        Util.SetActiveSafe(nameClip, shouldShowName);

        // Passing true clears the material so the texture shows in colour; false applies the
        // grayscale material. Does nothing if the box has no UITexture.
        Action<bool> updateBox = (val) =>
            {
                var texture = Box.GetComponent<UITexture>();
                if (texture == null) return;
                texture.material = (val == true) ? null : ResLoader.Load("battle/material/Grayscale") as Material;
            };
        // A revealed node in enemy view is drawn in colour regardless of hasloot.
        if (vsshow && (TowerPanel.status == TowerPanel.TowerStatus.Enemy))
        {
            updateBox(true);
        }

        if (shouldShowName)
        {
            Util.Text(nameClip, names[(int)inf.type]);
        }

        // In self view every box is shown and its colour reflects hasloot; in preview only boxes
        // holding loot are visible.
        if (showbox)
        {
            Util.SetActiveSafe(Box, (TowerPanel.status == TowerPanel.TowerStatus.Self) || (inf.hasloot == true));
            updateBox(inf.hasloot);
            var collider = Box.GetComponent<BoxCollider>();
            // A 75 by 45 collider is added if absent so clicks on the box reach the handler.
            if (collider == null) collider = Box.gameObject.AddComponent<BoxCollider>();
            collider.size = new Vector3(75, 45, 0);
            // Only self view edits loot. The panel's OnSetLoot decides whether the toggle is
            // allowed, refusing to add past the box maximum, and only then runs the callback,
            // which recolours the box before flipping hasloot.
            Util.OnClick(Box, (go) =>
            {
                if (TowerPanel.status != TowerPanel.TowerStatus.Self)
                    return;
                var ctr = this.Controller;
                if (ctr == null) return;
                if (inf == null) return;

                ctr.OnSetLoot(!inf.hasloot, () =>
                {
                    updateBox(!inf.hasloot);
                    inf.hasloot = !inf.hasloot;
                });
            });
        }

        if (showpoint)
        {
            // The strip stays visible when the node has at least one guard or when editing in self
            // view; this overrides the earlier activation only when formation is not null.
            if (inf != null)
                if (inf.formation != null)
                    Util.SetActiveSafe(pointClip, ((showpoint && inf.formation.Count > 0) || TowerPanel.status == TowerPanel.TowerStatus.Self));
            // clip
            for (int i = 0; i < 4; i++)
            {
                // Expects four dot children under greenpoint. Dots past inf.Width are hidden and
                // the first formation.Count dots turn green; for example, width 3 with two guards
                // shows green, green, grey and hides the fourth.
                Transform one = pointClip.GetChild(i);
                if (inf != null)
                    Util.SetActiveSafe(one, i < inf.Width);
                else
                    Util.SetActiveSafe(one, true);
                if (i < inf.formation.Count)
                {
                    one.GetComponent<UISprite>().spriteName = "dian_green";
                }
                else
                {
                    one.GetComponent<UISprite>().spriteName = "dian_down";
                }
            }
            // Asks the UIGrid to lay the dots out again after some were hidden.
            var grid = Util.GetComponetSafe<UIGrid>(pointClip);
            if (grid != null)
                grid.repositionNow = true;
            var clipsprite = pointClip.GetComponent<UISprite>();
            if (clipsprite != null)
            {
                if (inf != null)
                    clipsprite.width = sizes.Length <= (inf.Width) ? 0 : sizes[inf.Width];
            }
        }

        // The arrow child is hidden on every redraw; HideAllArrow and DoAngle manage it elsewhere.
        arrowClip.gameObject.SetActive(false);
        // Tapping an interior node in self view opens the formation editor for it; entry and exit
        // nodes cannot hold guards.
        Util.OnClick(this.transform, (go) =>
        {
            if (TowerPanel.status == TowerPanel.TowerStatus.Self)
            {
                if (type == TowerNodeType.Entry) return;
                if (type == TowerNodeType.Exit) return;
                OnFormation();
            }
        });

        // The type is derived from inf.Width after drawing: 2 becomes Channel, 3 Tower and 4
        // Library, and other widths keep the current type. The visibility tests above used
        // inf.type, which ReloadData copied before this switch ran.
        switch (inf.Width)
            {
                case 2: type = TowerNodeType.Channel; break;
                case 3: type = TowerNodeType.Tower; break;
                case 4: type = TowerNodeType.Library; break;
            }
    }
    /// <summary>
    /// Makes this node the current step of an enemy run. Does nothing until nexts has been built.
    /// The node name must parse as an integer to become the panel's currentKey, otherwise 0 is
    /// used, and the panel then centres the view on that key.
    /// </summary>
    public void OnNextPosition()
    {
        if (nexts == null)
        {
            return;
        }
        if (this.Controller == null) return;
        int index = 0;              
        int.TryParse(transform.name, out index);
        this.Controller.currentKey = index;
        this.Controller.CenterPosition();

        this.Controller.ClearBtnListener();

        // In enemy view the current node's label turns dark red and all others white; outside
        // enemy view every label is white.
        Action<UILabel, bool> setnamecolor = (lb, cur) =>
        {
            if (lb == null) return;
            if (this.Controller != null && TowerPanel.status == TowerPanel.TowerStatus.Enemy)
                lb.color = cur ? new Color(180/255f, 28/255f, 28/255f) : Color.white;
            else
                lb.color = Color.white;
            
        };

        // Compares each cell's inf.key with currentKey as text, so keys must be the plain integer
        // node names.
        var towers = GameObject.FindObjectsOfType<TowerCell>();
        if (towers != null)
            foreach (var t in towers)
            {
                var namecomp = Util.GetComponetSafe<UILabel>(t.transform.Find("name"));
                if (namecomp != null)
                    if (this.Controller != null)
                        setnamecolor(namecomp, t.inf.key == this.Controller.currentKey.ToString());
            }

        //在下一个位置添加箭头设置事件，可以选择下一个位置
        this.nexts.ForEach(delegate(TowerCell one) {
            // Puts a light_tower effect under each reachable node and names it "light", so the
            // panel's ClearBtnListener can find and destroy it on the next step.
            var result = NGUITools.AddChild(one.gameObject, ResLoader.Load("UI/light_tower") as GameObject);
            if (result != null)
                result.name = "light";

            Util.OnClick(one.transform, go =>
            {
                if (Controller == null) return;
                // Clicking a lit node starts a fight through OnVs with init true; on a win the
                // panel runs the callback, which records the move as "from-to", e.g. "3-5", in the
                // panel's step list.
                Controller.OnVs(one, () => {
                    if (Controller != null)
                        Controller.Add(this.transform.name, one.transform.name);
                }, true);
            });
        });
    }
    public void GoNext()
    {
    }
    public void OnSetLoot()
    {
    }
    /// <summary>
    /// Opens the panel's formation editor for this node; on save the chosen hero ids replace
    /// inf.formation and ReloadData redraws the cell with the same inf.
    /// </summary>
    public void OnFormation()
    {
        var panel = this.Controller;
        if (panel == null)
        {
            return;
        }
        if (inf == null) return;
        panel.OnFormation(inf, (t) => {
            inf.formation = t;
            ReloadData();
        });
    }
    /// <summary>
    /// Each cell draws once at start with default or existing data; the panel later pushes real
    /// data through ReloadData(inf) in LoadTower.
    /// </summary>
    void Start()
    {
        ReloadData();
    }
    // Update is called once per frame
    void Update()
    {
    }
    static Func<Vector3, Vector3, float> dtc;
    /// <summary>
    /// Rotates sender about z so it points from this cell towards target, using both local
    /// positions. Atan2 gives radians and 57.29578 converts them to degrees; for example, a target
    /// straight above gives 90. Other cells' arrows are hidden first.
    /// </summary>
    void DoAngle(Transform sender, Transform target)
    {
        HideAllArrow();
        if (dtc == null)
            dtc = (v1, v2) => { return (float)Mathf.Atan2(v2.y - v1.y, v2.x - v1.x) * 57.29578f; };
        var calc = dtc;
        sender.eulerAngles = new Vector3(0, 0, calc(this.transform.localPosition, target.localPosition));
    }
    /// <summary>
    /// Hides the arrow child of every TowerCell under the same parent except this cell's own.
    /// </summary>
    void HideAllArrow()
    {
        var towers = this.transform.parent.GetComponentsInChildren<TowerCell>();
        if (towers != null)
            foreach (var one in towers)
            {
                var arrowcomp = one.transform.Find("arrow");
                if (arrowcomp == null) continue;
                if (one.transform == this.transform) continue;
                arrowcomp.gameObject.SetActive(false);
            }
    }
}

public static class TowerExtensions
{
    /// <summary>
    /// Parses heroid_list as comma-separated integers and keeps only positive values; "4,x,0,9"
    /// gives [4,9], and a null or empty list gives an empty list. A new list is built on every
    /// call.
    /// </summary>
    public static List<int> formation(this PointOne p)
    {
        List<int> heros = new List<int>();
        if (string.IsNullOrEmpty(p.heroid_list)) return heros;
        var data = p.heroid_list.Split(',');
        if (data.Length > 0)
        {
            Array.ForEach(data, (one) =>
            {
                int v = 0;
                if (int.TryParse(one, out v))
                {
                    if (v > 0) heros.Add(v);
                }
            });
        }
        return heros;
    }
    /// <summary>
    /// Picks material1, material2 or material3 of the tower row for type 1 to 3; any other type or
    /// a null row gives 0.
    /// </summary>
    public static int Mat(this Data.Tower detail, int type)
    {
        if (detail == null) return 0;
        if (detail != null)
            switch (type)
            {
                case 1: return detail.material1;
                case 2: return detail.material2;
                case 3: return detail.material3;
            }
        return 0;
    }
    /// <summary>
    /// Turns a material key into its colour by parsing the key's text as an id and looking it up in
    /// the Material table. A null key returns 1. When no row is found the parsed id itself is
    /// returned, and text that does not parse becomes 0 because int.TryParse writes 0 on failure.
    /// </summary>
    public static int MatColor(this object matkey)
    {
        int matid = 1;
        if (matkey != null)
        {
            string key = matkey.ToString();
            int.TryParse(key, out matid);
            Data.Material material = Data.Material.create(matid);
            if (material != null)
            {
                matid = material.material_color;
            }
        }
        return matid;
    }
    /// <summary>
    /// Same selection as the Data.Tower overload, using the tower row for t.tower_lv and the
    /// response's material_type.
    /// </summary>
    public static int Mat(this TowerOpenResponce t)
    {
        Data.Tower detail = Data.Tower.create(t.tower_lv);
        int mat = t.material_type;
        if (detail != null)
            switch (mat)
            {
                case 1: return detail.material1;
                case 2: return detail.material2;
                case 3: return detail.material3;
            }
        return 0;
    }
    public static Data.TowerClassInfo Class(this Data.Tower t)
    {
        return Data.TowerClassInfo.create(t.class_lv);
    }
    /// <summary>
    /// Maps the class level of a tower level to an icon sprite name for classes 1 to 3; unknown
    /// levels or other classes give an empty string.
    /// </summary>
    public static string TowerIcon(int lv)
    {
        string towerIcon = string.Empty;
        Data.Tower towerDetail = Data.Tower.create(lv);
        if (towerDetail != null)
        {
            if (towerDetail.class_lv == 1)
            {
                towerIcon = "icon_tower_01";
            }
            if (towerDetail.class_lv == 2)
            {
                towerIcon = "icon_tower_02";
            }
            if (towerDetail.class_lv == 3)
            {
                towerIcon = "icon_tower_03";
            }
        }
        return towerIcon;
    }
}
