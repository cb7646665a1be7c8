/*
 * Shows the combined loot from one or more sweep results in a scrolling grid. The first reload
 * walks every result and adds up gold and exp. It merges hero cards, materials, items, other items
 * and equipment into int[] rows and passes each source list to PlayerData.Instance.addLoot. It
 * then hooks a cell-fill callback onto the wrap content, sizes the grid, fills the exp and gold
 * labels, and makes a background tap destroy the panel. The second reload packs loose values into
 * a one-result response, calls the first, then shows the coin label when that amount is positive.
 */
using CommandDataObjects;
using System.Collections.Generic;
using Data;
using UnityEngine;


public class SweepResultPaenl : MonoBehaviour
{

    /// <summary>
    /// Row layout: [0] lookup key and icon name under "award/", [1] count, [2] kind (0 card, 1
    /// material/item/other, 2 equipment), [3] color id, [4] fragment flag, [5] ItemType, [6] parsed
    /// source key. Rows are found and merged by [0] alone, across all kinds.
    /// </summary>
    private List<int[]> reward = null;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }



    public delegate void CloseHandler();
    public event CloseHandler onClose;
    /// <summary>
    /// Raises onClose on any deactivation, including the destroy that a background tap triggers.
    /// </summary>
    void OnDisable()
    {
        if (onClose != null)
        {
            onClose();
        }
    }

    /// <summary>
    /// Looked up by hierarchy path on every access rather than cached.
    /// </summary>
    MyWrapContent wrap
    {
        get
        {
            return transform.Find("library/Items/Scroll View/WrapContent").GetComponent<MyWrapContent>();
        }
    }

    public void reload(PveSweepingResponce obj)
    {
        reward = new List<int[]>();
        Transform trans = transform;
        // The panel is activated before its contents are filled.
        trans.gameObject.SetActive(true);
        int gold = 0, exp = 0;
        reward.Clear();
        // Gold and exp are summed across all results. Item counts merge into existing rows by key,
        // so three sweeps dropping 2 of the same card give one row with count 6.
        obj.resultlist.ForEach((SweepingResultOne one) =>
        {
            gold += one.gold;
            exp += one.exp;

            if (one.herolist != null)
            {
                one.herolist.ForEach((PveGetHero hero) =>
                {
                    // Cards are keyed by the parsed card_key; int.Parse throws if the key is not
                    // numeric.
                    int[] tmp = reward.Find((int[] a) => { return a[0] == int.Parse(hero.card_key); });
                    if (tmp != null)
                    {
                        tmp[1] += hero.card_num;
                    }
                    else
                    {
                        // The Card record supplies only the color; cards never set the fragment
                        // flag.
                        Card dcard = Data.Card.create(int.Parse(hero.card_key));
                        reward.Add(new int[] { int.Parse(hero.card_key), hero.card_num, 0, dcard.color_id, 0, (int)ItemType.Card, int.Parse(hero.card_key) });
                    }
                });
                // The whole list goes to addLoot once per result, independently of how rows were
                // merged.
                PlayerData.Instance.addLoot(one.herolist);
            }

            if (one.itemlist != null)
            {
                one.itemlist.ForEach((PveGetItem item) =>
                {
                    // Only item_type 1, 2 and 3 become rows. Other types, and entries whose record
                    // is missing, are not displayed but are still passed to addLoot below.
                    if (item.item_type == 1)    /*素材*/
                    {
                        Data.Material material = Data.Material.create(int.Parse(item.item_key));
                        if (material != null)
                        {
                            // Material rows are keyed by the material's pic rather than item_key,
                            // so two materials sharing a pic merge into one row. The item_key
                            // stays in slot 6 for the tip.
                            int key = material.pic;
                            int[] tmp = reward.Find((int[] a) => { return a[0] == key; });
                            if (tmp != null)
                            {
                                tmp[1] += item.item_num;
                            }
                            else
                            {
                                reward.Add(new int[] { key, item.item_num, 1, material.material_color, material.fragment, (int)ItemType.Material, int.Parse(item.item_key) });
                            }
                        }
                    }
                    else if (item.item_type == 2)   /*道具*/
                    {
                        Data.Item dropItem = Data.Item.create(int.Parse(item.item_key));
                        if (dropItem != null)
                        {
                            int key = dropItem.id;
                            int[] tmp = reward.Find((int[] a) => { return a[0] == key; });
                            if (tmp != null)
                            {
                                tmp[1] += item.item_num;
                            }
                            else
                            {
                                reward.Add(new int[] { key, item.item_num, 1, dropItem.color_id, 0, (int)ItemType.Item, int.Parse(item.item_key) });
                            }
                        }
                    }
                    else if (item.item_type == 3)   /*其它物品*/
                    {
                        Data.OtherItem dropItem = Data.OtherItem.create(int.Parse(item.item_key));
                        if (dropItem != null)
                        {
                            int key = dropItem.id;
                            int[] tmp = reward.Find((int[] a) => { return a[0] == key; });
                            if (tmp != null)
                            {
                                tmp[1] += item.item_num;
                            }
                            else
                            {
                                reward.Add(new int[] { key, item.item_num, 1, dropItem.color_id, 0, (int)ItemType.Other, int.Parse(item.item_key) });
                            }
                        }
                    }
                });
                PlayerData.Instance.addLoot(one.itemlist);
            }


            if (one.eqplist != null)
            {
                one.eqplist.ForEach((PveGetEqp eqp) =>
                {
                    // Equipment rows are keyed by the parsed eqp_key itself.
                    var equip = Data.Equipment.create(int.Parse(eqp.eqp_key));
                    var tempKey = int.Parse(eqp.eqp_key);
                    int[] tmp = reward.Find((int[] a) => { return a[0] == tempKey; });
                    if (tmp != null)
                    {
                        tmp[1] += eqp.eqp_num;
                    }
                    else
                    {
                        // A new equipment row needs an existing record and a positive count. An
                        // existing row accepts any count.
                        if (equip != null && eqp.eqp_num > 0)
                        {

                            reward.Add(new int[] { tempKey, eqp.eqp_num, 2, equip.eqp_color, 0, (int)ItemType.Equip, int.Parse(eqp.eqp_key) });
                        }
                    }
                });
                PlayerData.Instance.addLoot(one.eqplist);
            }

        });

        // Fills the six cells of one grid row. The row index r arrives as zero or negative, so k =
        // -r*6 + j maps r=0 to rewards 0..5 and r=-1 to rewards 6..11. Indices outside the list
        // give null and hide the cell.
        wrap.onInitializeItem += (GameObject go, int i, int r) =>
        {
            for (int j = 0; j < 6; j++)
            {
                int k = -r * 6 + j;
                int[] tmp = (k >= reward.Count || k < 0) ? null : reward[k];
                Transform t = go.transform.GetChild(j);

                if (t != null && tmp != null)
                {
                    t.gameObject.SetActive(true);
                    ItemType type = (ItemType)tmp[5];

                    // Non-equipment rows always get their icon. Card rows also get the head-icon
                    // mask.
                    if (tmp[2] != 2)            /*其它道具*/
                    {
                        Util.DoTexture(t.Find("icon"), "award/" + tmp[0], false);
                        Util.MaskHeadIcon(t.Find("icon"), type == ItemType.Card);
                    }
                    else if (tmp[2] == 2)            /*装备道具*/
                    {
                        // Equipment icons are set only when the equipment record still resolves.
                        var equip = Data.Equipment.create(tmp[0]);
                        if (equip != null)
                        {
                            Util.DoTexture(t.Find("icon"), "award/" + tmp[0], false);
                        }
                        if (equip != null)
                        {
                            Util.MaskHeadIcon(t.Find("icon"), ItemType.Card == type);
                        }
                    }
                    // Cards get a circle frame and everything else an item frame, both chosen from
                    // the color in slot 3.
                    t.GetComponent<UISprite>().spriteName = type != ItemType.Card ? Util.Color2Item(tmp[3]) : Util.Color2Circle(tmp[3]);
                    // The count text appears only above 1, so single drops show no number.
                    t.Find("count").GetComponent<UILabel>().text = tmp[1] > 1 ? "" + tmp[1] : string.Empty;
                    // Only material rows can set slot 4, from material.fragment.
                    t.Find("fragment").gameObject.SetActive(tmp[4] == 1);
                    ItemTipController ctrl = t.GetComponent<ItemTipController>();
                    if (ctrl != null)
                    {
                        // The tip receives the source key and the ItemType.
                        ctrl.Init(tmp[6], tmp[5]);
                    }
                }
                if (t != null && tmp == null)
                { /*没数据了，需要隐藏*/
                    t.gameObject.SetActive(false);
                }
            }
        };
        // Six cells a row, rounded up, so 7 rewards give 2 rows.
        wrap.ResetIndex(Mathf.CeilToInt(reward.Count / 6f), true);
        wrap.UpdateAllItem();
        // The exp and gold labels are hidden when their totals are zero, but their text is still
        // written.
        Util.SetActiveSafe( trans.Find("exp"), exp != 0);
        Util.SetActiveSafe( trans.Find("gold"), gold != 0);
        trans.Find("exp").GetComponent<UILabel>().text = "" + exp;
        trans.Find("gold").GetComponent<UILabel>().text = "" + gold;

        // A background tap destroys the panel at once, raises Guide_Ended, and refreshes the map
        // tab if a MapPanel exists.
        Util.OnClick(trans.Find("blackbg"), delegate (GameObject go)
        {
            DestroyImmediate(gameObject);
            EventMgr.Ins.DoEvent(EvtType.Guide_Ended, true);

            MapPanel panel = FindObjectOfType<MapPanel>();
            if (panel != null)
            {
                panel.UpdateTab();
            }
        }, true);
    }

    /// <summary>
    /// Null lists become empty lists, so the first reload's null checks pass and addLoot receives
    /// empty lists.
    /// </summary>
    public void reload(int gold, int sulaCoin, int exp, List<PveGetItem> items, List<PveGetHero> heros, List<PveGetEqp> eqps)
    {
        PveSweepingResponce pveSweepingRes = new PveSweepingResponce();
        pveSweepingRes.resultlist = new List<SweepingResultOne>();
        SweepingResultOne sweepOne = new SweepingResultOne();
        sweepOne.exp = exp;
        sweepOne.gold = gold;
        sweepOne.itemlist = items != null ? items : new List<PveGetItem>();
        sweepOne.herolist = heros != null ? heros : new List<PveGetHero>();
        sweepOne.eqplist = eqps != null ? eqps : new List<PveGetEqp>();
        pveSweepingRes.resultlist.Add(sweepOne);
        this.reload(pveSweepingRes);
        Transform trans = transform;
        var sula = trans.Find("sula");
        // When sulaCoin is zero or less, the coin label keeps whatever active state it already
        // had.
        if (sulaCoin > 0)
        {
            Util.SetActiveSafe(sula, true);
            Util.Text(sula, sulaCoin);
        }
    }
}
