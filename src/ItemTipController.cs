/*
 * Shows an item info popup when its widget is clicked. OnPress records where the widget sits in
 * the UI root's local space, getOffVector turns that into a popup position pushed toward the
 * screen center, and loadPanel fills the popup from the table matching the item type. Init must be
 * called first with the item key and type, or the handlers return early. A controller keeps at
 * most one popup open, and tapping the popup's black background destroys it and allows the next
 * one.
 */
using UnityEngine;
using System.Collections.Generic;
public class ItemTipController : MonoBehaviour {
    float time;
    ItemInf _data;
    GameObject Panel;
    Vector3 clickPoint;
    bool isRelease = true;
    float delay = 1.00f; //声明常量长按的时长
    /// <summary>
    /// Popup offsets per corner in root-local units; the 1 set is used for equipment and the larger
    /// 2 set for every other type.
    /// </summary>
    Vector3 rt1 = new Vector3(220, 120, 0);
    Vector3 lt1 = new Vector3(-220, 120, 0);
    Vector3 rb1 = new Vector3(220, -120, 0);
    Vector3 lb1 = new Vector3(-220, -120, 0);

    Vector3 rt2 = new Vector3(230, 150, 0);
    Vector3 lt2 = new Vector3(-230, 150, 0);
    Vector3 rb2 = new Vector3(230, -150, 0);
    Vector3 lb2 = new Vector3(-230, -150, 0);



    /// <summary>
    /// The getter logs when no item was set but still returns null, which the handlers check for.
    /// </summary>
    ItemInf data {
        get {
            if (_data == null) {
                Debug.Log("nul?");
            }
            return _data;
        }
        set {
            _data = value;
        }
    }

    public void Init(int key, int type) {
        this.data = new ItemInf(key, type);
    }
    void Start() {

    }

    // Update is called once per frame
    void Update() {
    }

    void OnClick() {
        loadPanel();
    }
    void OnPress(bool isPressed) {
        if (data == null)
            return;
        isRelease = !isPressed;
        time = delay;
        if (isPressed) {
            Vector3 pos = Input.mousePosition;

            GameObject Root = NGUITools.GetRoot(this.gameObject);
            Camera customCamera = Root.GetComponentInChildren<Camera>();
            if (customCamera == null) {
                return;
            }
            // Converts the widget's position into root-local coordinates by placing a temporary
            // child of the root at the same world point, reading its localPosition and then
            // destroying it.
            Vector3 point = customCamera.WorldToScreenPoint(this.gameObject.transform.position);
            Vector3 locatpoint = customCamera.ScreenToWorldPoint(point);
            GameObject Sprite = NGUITools.AddChild(Root);
            Sprite.transform.position = locatpoint;
            clickPoint = Sprite.transform.localPosition;
            Debug.Log(Sprite.transform.localPosition);
            Destroy(Sprite);
        }
    }


    /// <summary>
    /// Picks the offset pointing away from the widget's quadrant so the popup opens toward the
    /// center: a press at (100, 50) on equipment uses lb1 and places the popup at (-120, -70).
    /// </summary>
    Vector3 getOffVector(ItemType type = ItemType.Equip) {
        Vector3 offV = Vector3.zero;
        if (clickPoint.x >= 0 && clickPoint.y >= 0) {
            offV = type == ItemType.Equip ? lb1 : lb2;
        } else if (clickPoint.x >= 0 && clickPoint.y < 0) {
            offV = type == ItemType.Equip ? lt1 : lt2;
        } else if (clickPoint.x < 0 && clickPoint.y >= 0) {
            offV = type == ItemType.Equip ? rb1 : rb2;
        } else if (clickPoint.x < 0 && clickPoint.y < 0) {
            offV = type == ItemType.Equip ? rt1 : rt2;
        }
        return offV.Equals(Vector3.zero)? Vector3.zero: offV + clickPoint;
    }
    void loadPanel() {
        if (data == null)
            return;
        if (data.key <= 0)
            return;
        // An open popup blocks another until its background is tapped.
        if (Panel != null)
            return;

        GameObject pcamera = NGUITools.GetRoot(this.gameObject);
        if (pcamera == null) {
            return;
        }

        // type holds an ItemType value as an int; gold items get no popup.
        ItemType t = (ItemType)data.type;

        if (t == ItemType.Gold) {
            return;
        }
        // Equipment uses a layout with an attribute grid; every other type uses a name and
        // description layout.
        this.Panel = NGUITools.AddChild(pcamera, ResLoader.Load<GameObject>(t == ItemType.Equip ? "UI/PopupWindow/Popup_IconInfo" : "UI/PopupWindow/Popup_IconInfo2"));
        Panel.transform.localPosition = getOffVector((ItemType)data.type);

        // Clearing Panel along with destroying it lets loadPanel open a new popup.
        Util.OnClick(Panel.transform.Find("black"), (go) => {
            Destroy(Panel);
            Panel = null;
        });
        if (t == ItemType.Card) {
            Data.Card card = Data.Card.create(data.key);
            if (card != null) {
                Util.Text(Panel.transform.Find("name"), StrUtil.GetText(card.card_name));
                Util.Text(Panel.transform.Find("content"), StrUtil.GetText(card.card_desc));

            }

        } else if (t == ItemType.Equip) {
            // Equipment shows its base stats, level 0 at white quality, through a temporary Equip.
            Equip card = new Equip(data.key);
            if (card != null) {
                Util.Text(Panel.transform.Find("name"), StrUtil.GetText(card.name));
                UIGrid grid = Panel.transform.Find("grid").GetComponent<UIGrid>();
                // Every slot is hidden first, so slots beyond the item's attribute count stay
                // hidden.
                for (int i = 0; i < grid.transform.childCount; i++) {
                    Util.SetActiveSafe(grid.transform.GetChild(i), false);
                }
                Dictionary<HeroAttribute, int> attrS = card.getAttributeByLv(0, 1);
                // Slots info_1, info_2 and so on follow the dictionary's attribute order; the
                // counter also advances for values of 0 or less, which leave their slot hidden.
                int x = 1;
                foreach (HeroAttribute attr in attrS.Keys) {
                    Transform obj = grid.transform.Find("info_" + x);
                    int value = attrS[attr];

                    if (obj != null && value > 0) {
                        obj.gameObject.SetActive(true);
                        Util.Text(obj, value);
                        Util.Text(obj.Find("Label"), StringEnum.Name(attr, true));
                    }
                    x++;
                }
                grid.enabled = true;
            }
        } else if (t == ItemType.Material) {
            Data.Material mat = Data.Material.create(data.key);
            if (mat != null) {
                Util.Text(Panel.transform.Find("name"), StrUtil.GetText(mat.name));
                Util.Text(Panel.transform.Find("content"), StrUtil.GetText(mat.desc));
            }
        } else if (t == ItemType.Item) {
            Data.Item item = Data.Item.create(data.key);
            if (item != null) {
                Util.Text(Panel.transform.Find("name"), StrUtil.GetText(item.name));
                Util.Text(Panel.transform.Find("content"), StrUtil.GetText(item.desc));
            }
        } else if (t == ItemType.Other) {
            Data.OtherItem item = Data.OtherItem.create(data.key);
            if (item != null) {
                Util.Text(Panel.transform.Find("name"), StrUtil.GetText(item.name));
                Util.Text(Panel.transform.Find("content"), StrUtil.GetText(item.desc));
            }
        } else if (t == ItemType.Gem) {
            Data.Gem g = Data.Gem.create(data.key);
            if (g != null) {
                Util.Text(Panel.transform.Find("name"), StrUtil.GetText(g.gem_name));
                Util.Text(Panel.transform.Find("content"), StrUtil.GetText(g.gem_desc));
            }
        } else if (t == ItemType.Skin) {
            Data.Skin g = Data.Skin.create(data.key);
            if (g != null) {
                Util.Text(Panel.transform.Find("name"), StrUtil.GetText(g.skin_name));
                Util.Text(Panel.transform.Find("content"), StrUtil.GetText(g.skin_desc));
            }
        }
    }


    /// <summary>
    /// Item key and ItemType value passed to Init.
    /// </summary>
    class ItemInf {
        public int key;
        public int type;
        public ItemInf() { }
        public ItemInf(int k, int t) {
            this.key = k;
            this.type = t;
        }

    }
}
