/*
 * Turns raw inventory records into display entries by looking each key up in a game data table and
 * copying name, description, icon path, color, sale price and flags. Three factories cover plain
 * other-item keys, equipment records and generic item records, and in the last a numeric item_type
 * selects the table. A missing definition mostly yields an entry with only its key and count, but
 * the equipment factory returns null instead. The sale price is stored raw and scaled by the
 * current gold activity factor each time it is read.
 */
using System.Collections.Generic;
using CommandDataObjects;
using Data;
using UnityEngine;

public class InventoryItem
{
    /// <summary>
    /// Display-gate list read by view; only the other-item case replaces it with table data.
    /// </summary>
    public List<int> views      = new List<int>();

    public string    name;
    public string    icon;
    public string    desc;
    public string    key;
    public int       id;
    public int       lv;
    public int       typeIndex;
    public int       num        = 1;
    private int      _num       = 1;
    public int       color      = 1;
    public int       _sold;
    /// <summary>
    /// The getter multiplies the stored price by the activity factor on every read and casts to
    /// int, so a stored 100 reads as 150 under a 1.5 factor, and any fractional part is dropped.
    /// </summary>
    public int       sold       { get { return (int)(_sold * GameActivityFactory.Instance.Avt_Gold_ItemSoldGet); } set { _sold = value; } }

    public int       ex_type    = 1;

    public List<int> choose_card= new List<int>();

    public bool      canUse;
    public bool      selected;
    public ItemType  type       = ItemType.Other;
    public bool      canSold    = true;
    public bool      fragment;
    
    /// <summary>
    /// True unless the list holds a 0; an empty list counts as viewable, a null list does not.
    /// </summary>
    public bool view
    {
        get
        {
            if (views == null)
                return false;

            return !views.Contains(0);
        }
    }

    /// <summary>
    /// Builds an other-item entry straight from a table key; the icon path uses the key itself, and
    /// if the table has no row the entry keeps only key and type, with no name and a price of 0.
    /// </summary>
    public static InventoryItem create(int key)
    {
        InventoryItem hero = new InventoryItem();
        OtherItem item = OtherItem.create(key);
        hero.key = key.ToString();
        hero.type = ItemType.Other;

        if (item != null)
        {
            hero.name = item.name;
            hero.icon = "award/" + key;
            hero.desc = item.desc;
            hero.sold = item.sold;
        }
        return hero;
    }

    public static InventoryItem create(SimpleEquip one)
    {
        InventoryItem hero = new InventoryItem();
        // int.Parse throws on a key that is not a number, so eqp_key must be numeric before this
        // call.
        Equipment item = Equipment.create(int.Parse(one.eqp_key));
        if (item == null)
        {
            Debug.Log(string.Format("equipment[{0}] not found", one.eqp_key));
            // Unlike the other factories, a missing equipment row returns null, so callers must
            // check the result.
            return null;
        }

        hero.key = one.eqp_key;
        hero.num = one.eqp_num;
        hero.icon = "award/" + one.eqp_key;
        hero.name = item.eqp_name;
        hero.desc = item.eqp_desc;
        hero.color = item.eqp_color;
        // A table price of 0 marks the equipment as unsellable.
        hero.canSold = item.sold == 0 ? false : true;
        hero.sold = item.sold;
        hero.type = ItemType.Equip;
        hero.lv = one.eqp_lv;
        hero.typeIndex = item.eqp_type;
        return hero;
    }

    public static InventoryItem create(ItemOne one)
    {
        InventoryItem hero = new InventoryItem();
        var key = 0;
        // A key that fails to parse leaves key at 0, so the lookups below search for id 0.
        int.TryParse(one.item_key, out key);

        hero.key = one.item_key;
        hero.num = one.item_num;

        // item_type picks the table: 1 material, 2 item, 3 other, 6 gem, 7 skin; any other value
        // leaves only key and count, with type at its default Other.
        switch (one.item_type)
        {
            case 1:
                Data.Material material = Data.Material.create(key);
                if (material != null)
                {
                    hero.fragment = material.fragment == 1;
                    hero.color = material.material_color;
                    hero.name = material.name;
                    hero.icon = "award/" + material.pic;
                    hero.desc = material.desc;
                    hero.type = ItemType.Material;
                    hero.sold = material.sold;
                    hero.canSold = material.sold == 0 ? false : true;
                }
                break;

            case 2:
                Data.Item item = Data.Item.create(key);
                if (item != null)
                {
                    hero.fragment = false;
                    hero.canUse = item.use > 0;
                    // This default is overwritten by color_id below, so the table color is what
                    // the entry shows.
                    hero.color = 1;
                    hero.icon = "award/" + item.id;
                    hero.desc = item.desc;
                    hero.type = ItemType.Item;
                    hero.name = item.name;
                    hero.sold = item.sold;
                    hero.canSold = item.sold == 0 ? false : true;
                    hero.color = item.color_id;
                    hero.choose_card = item.choose_card;
                }
                else
                {
                    Debug.LogError("item " + key + " null");
                }
                break;

            case 3:
                // As in the material and item cases, a missing definition for an other item, gem
                // or skin leaves the entry holding only key and count.
                OtherItem other = OtherItem.create(key);
                if (other == null) break;
                hero.color = 1;
                hero.fragment = false;
                hero.icon = "award/" + other.id;
                hero.desc = other.desc;
                hero.name = other.name;
                hero.type = ItemType.Other;
                hero.sold = other.sold;
                hero.canSold = other.sold == 0 ? false : true;
                hero.color = other.color_id;
                // Only this case sets views, so view can turn false only for other items whose
                // table list contains 0.
                hero.views = other.view;
                break;
            case 6:
                Gem gem = Gem.create(key);
                if (gem == null) break;
                hero.color = gem.color_id;
                hero.fragment = false;
                hero.icon = "award/" + gem.id;
                hero.name = gem.gem_name;
                hero.type = ItemType.Gem;
                // Gems get a price of 0 and cannot be sold.
                hero.sold = 0;
                hero.canSold = false;
                hero.id = gem.id;
                hero.ex_type = gem.gem_type;
                hero.lv = gem.gem_lv;
                break;
            case 7:
                Data.Skin skin = Data.Skin.create(key);
                if (skin == null) break;
                hero.type = ItemType.Skin;
                hero.color = 1;
                hero.fragment = false;
                // Skin icons come from the hero head folder keyed by resource_id rather than from
                // the award folder.
                hero.icon = "heros/head/" + skin.resource_id;
                hero.name = skin.skin_name;
                hero.desc = skin.skin_desc;
                break;
        }

        return hero;
    }
}
