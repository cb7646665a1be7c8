/*
 * Wraps one piece of equipment as the pair of a static table row (detail) and the player's upgrade
 * record (evolveInfo), and derives from them the stats, upgrade and removal costs, refund
 * materials, name and icon shown in the UI. Every constructor ends by assigning evolveInfo, whose
 * setter reloads detail from the record's eqp_key, so both describe the same item. Items of
 * eqp_type 6 are weapons: their quality, name and icon come from the hero card in cardKey, and
 * their upgrade costs are scaled by GameActivityFactory. level and stage read and write straight
 * through to evolveInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Equip {
    /// <summary>
    /// Backing field for evolveInfo; level and stage read and write its eqplv and classlv.
    /// </summary>
    CommandDataObjects.Equip _evolveInfo;
    public Data.Equipment detail;
    // 该武器属于哪个英雄, 没有的话为0
    public int cardKey;
    /// <summary>
    /// Builds a new, unowned item at level 0 and stage 1 from a table key; cardKey stays 0.
    /// </summary>
    public Equip(int key) {
        detail = Data.Equipment.create(key);
        CommandDataObjects.Equip evo = new CommandDataObjects.Equip();
        evo.eqp_key = detail.eqp_id.ToString();
        evo.eqp_type = detail.eqp_type;
        evo.classlv = 1; // 几阶
        evo.eqplv = 0; //等级
        this.evolveInfo = evo;
    }

    /// <summary>
    /// Wraps an existing record for an item on the hero card cardkey; eqp_key must parse as an int
    /// or int.Parse throws.
    /// </summary>
    public Equip(CommandDataObjects.Equip one, int cardkey) {
        cardKey = cardkey;
        this.evolveInfo = one;
        this.detail = Data.Equipment.create(int.Parse(one.eqp_key));
    }

    /// <summary>
    /// Builds a record from an inventory entry, keeping its level but starting the stage at 1.
    /// </summary>
    public Equip(InventoryItem one) {
        detail = Data.Equipment.create(int.Parse(one.key));
        CommandDataObjects.Equip evo = new CommandDataObjects.Equip();
        evo.eqp_key = one.key;
        evo.eqp_type = detail.eqp_type;
        evo.classlv = 1; // 几阶
        evo.eqplv = one.lv; //等级
        this.evolveInfo = evo;
    }

    public CommandDataObjects.Equip evolveInfo {
        set {
            // Storing the record first lets the next line reload detail, so the table row always
            // matches the assigned record.
            _evolveInfo = value;
            this.detail = Data.Equipment.create(int.Parse(_evolveInfo.eqp_key));
        }
        get {
            return _evolveInfo;
        }
    }

    public int num {
        get {
            // Inventory entries are matched by the table id as a string; the count is 0 when the
            // player owns none.
            InventoryItem eqip = PlayerData.Instance.loots.Find(o => o.key == detail.eqp_id.ToString());
            return eqip != null ? eqip.num : 0;
        }
    }

    /// <summary>
    /// 如果武器属于英雄，返回对应的英雄ID
    /// </summary>
    public int heroID {
        get {
             // Finds the player's card whose card_id equals cardKey; the result is 0 when no card
             // matches.
             HeroCard heroCard = PlayerData.Instance.originCards.Find(c=> c.baseCard.card_id== cardKey);
             int heroId = 0;
             if (heroCard != null) {
                heroId = heroCard.hero.heroid;
             }
             return heroId;
        }
    }

    /// <summary>
    /// 当前装备可返还的所有材料
    /// </summary>
    /// <returns>The mats back.</returns>
    public List<CommandDataObjects.PveGetItem> getMatsBack() {
        // Counts the upgrade steps below the current level that used special materials, matching
        // the special steps at levels 4 and 9 in getStrengthenMatInfoByLv: level 12 gives 12 / 5 =
        // 2 special steps and 10 normal ones.
        int backGoldLevel = level / 5;
        int backCommonLevel = level - backGoldLevel;

        // 强化所用到的所有材料
        List<CommandDataObjects.PveGetItem> allMat = new List<CommandDataObjects.PveGetItem>();
        List<CommandDataObjects.PveGetItem> allMatOri = new List<CommandDataObjects.PveGetItem>();

        // 添加强化材料
        foreach (KeyValuePair<int, int> entry in detail.strengthen_normal) {
            CommandDataObjects.PveGetItem eqpmat = new CommandDataObjects.PveGetItem();
            eqpmat.item_key = entry.Key.ToString();
            eqpmat.item_num = entry.Value * backCommonLevel;
            allMatOri.Add(eqpmat);
        }

        foreach (KeyValuePair<int, int> entry in detail.strengthen_special) {
            CommandDataObjects.PveGetItem eqpmat = new CommandDataObjects.PveGetItem();
            eqpmat.item_key = entry.Key.ToString();
            eqpmat.item_num = entry.Value * backGoldLevel;
            allMatOri.Add(eqpmat);
        }
            

        // 统计总数
        foreach (CommandDataObjects.PveGetItem m in allMatOri) {
            if (m.item_num > 0) {
                CommandDataObjects.PveGetItem ori = allMat.Find(resM => resM.item_key == m.item_key);
                if (ori != null)
                    ori.item_num += m.item_num;
                else
                    allMat.Add(m);
            }
        }

        // Only half of the upgrade materials come back, truncated toward zero: 30 becomes 15 and
        // 15 becomes 7.
        allMat.ForEach((m) => m.item_num = (int)(m.item_num * 0.5));

        // 添加本身l物品
        foreach (KeyValuePair<int, int> m in detail.resolve) {
            CommandDataObjects.PveGetItem ori = allMat.Find(m2 => m2.item_key == m.Key.ToString());
            if (ori != null) {
                ori.item_num += m.Value;
            } else {
                CommandDataObjects.PveGetItem create = new CommandDataObjects.PveGetItem();
                create.item_key = m.Key.ToString();
                create.item_num = m.Value;
                allMat.Add(create);
            }
        }
        // Anything that ended at zero or below is dropped, so an empty list means nothing is
        // returned.
        allMat.RemoveAll((m) => m.item_num <= 0);
        return allMat;
    }

    //当等级为equipLevel时候的属性值
    public Dictionary<HeroAttribute, int> getAttributeByLv(int equipLevel = -1, int color = 1) {
        // -1 means use the current level.
        equipLevel = equipLevel > -1 ? equipLevel : level;
        // The quality row is chosen here from the item itself: weapons use the color of the bound
        // hero card, or 1 when no card is bound, and all other items use 1.
        if (detail.eqp_type == 6) {
            // 如果是武器，颜色为武器的颜色
            if (cardKey == 0) {
                // 如果当前没有英雄，则算白色品质
                color = 1;
            } else {
                // 英雄的颜色品质 
                color = DataLoader.Instance.getCard(cardKey).color;
            }
        } else {
            // 装备固定白色品质
            color = 1;
        }

        Dictionary<HeroAttribute, int> entry = new Dictionary<HeroAttribute, int>();
        HeroAttribute attr = HeroAttribute.Attack;
        foreach (KeyValuePair<string, List<int>> one in detail.attribute) {
            attr = attr.get(one.Key);
            // Each quality owns 11 consecutive entries for levels 0 to 10, so quality 3 at level 4
            // reads index 26; attributes whose list is too short are left out instead of failing.
            int index = (color - 1) * 11 + equipLevel;
            if (index < one.Value.Count) {
                entry.Add(attr, one.Value[index]);
            }
        }
        return entry;
    }

    //同一个装备(武器) 一级跟另外一个等级的属性差值
    public Dictionary<HeroAttribute, int> getAttributeDeltByLv(int equipLevel1 = -1, int equipLevel2 = -1) {
        // The defaults compare the current level with the next, giving the gain of one upgrade as
        // level2 minus level1; only attributes present at both levels appear.
        equipLevel1 = equipLevel1 > -1 ? equipLevel1 : level;
        equipLevel2 = equipLevel2 > -1 ? equipLevel2 : (level + 1);
        Dictionary<HeroAttribute, int> entry = new Dictionary<HeroAttribute, int>();
        Dictionary<HeroAttribute, int> p = this.getAttributeByLv(equipLevel1);
        Dictionary<HeroAttribute, int> p2 = this.getAttributeByLv(equipLevel2);
        foreach (KeyValuePair<HeroAttribute, int> one in p2) {
            if (p.ContainsKey(one.Key)) {
                entry.Add(one.Key, one.Value - p[one.Key]);
            }
        }
        return entry;
    }

    //同一个等级, 装备武器1 减去 武器2  的差值
    public Dictionary<HeroAttribute, int> getAttributeDeltFromEquip(Equip anotherEquip = null) {
        // Each item is read at its own current level and quality; attributes that only the other
        // item has appear negated, so the result is the change from swapping the other item for
        // this one. Without another item, this item's own attribute table is returned as is.
        Dictionary<HeroAttribute, int> entry = new Dictionary<HeroAttribute, int>();
        Dictionary<HeroAttribute, int> p = this.getAttributeByLv();
        if (anotherEquip != null) {
            Dictionary<HeroAttribute, int> p2 = anotherEquip.getAttributeByLv();
            foreach (KeyValuePair<HeroAttribute, int> one in p) {
                entry.Add(one.Key, one.Value);
            }
            foreach (KeyValuePair<HeroAttribute, int> one in p2) {
                if (entry.ContainsKey(one.Key)) {
                    entry[one.Key] = entry[one.Key] - p2[one.Key];
                } else {
                    entry.Add(one.Key, -one.Value);
                }
            }
        } else {
            entry = p;
        }
        return entry;
    }

    /// <summary>
    /// 当前等级强化所需材料
    /// </summary>
    /// <returns>The strengthen mat info by lv.</returns>
    /// <param name="equipLevel">Equip level.</param>
    public Dictionary<int, int> getStrengthenMatInfoByLv(int equipLevel = -1) {
        equipLevel = equipLevel > -1 ? equipLevel : level;
        Dictionary<int, int> it = new Dictionary<int, int>();
        // Levels 4 and 9 are the special steps; the table dictionary is copied so the scaling
        // below never changes detail.
        if (equipLevel == 4 || equipLevel == 9) {
            // 特殊材料
            it = detail.strengthen_special.ToDictionary(entry => entry.Key, entry => entry.Value);
        } else {
            it = detail.strengthen_normal.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
        if (detail.eqp_type == 6) {
            List<int> keys = it.Keys.ToList();
            foreach (int k in keys) {
                // Weapon amounts are multiplied by the activity factor for this card and rounded
                // up, e.g. 3 × 1.5 = 4.5 becomes 5.
                it[k] = (int)Math.Ceiling(it[k] * GameActivityFactory.Instance.Avt_MatCount_WeaponLvUpCost(this.cardKey));
            }
        }
        return it;
    }

    //强化所需金钱
    //cardColor : 卡片的颜色，强化材料数量有区别
    public int getStrengthenCostByLv(int cardColor = 1, int equipLevel = -1) {
        equipLevel = equipLevel > -1 ? equipLevel : level;
        int cost = 0;
        // Cost lists hold one entry per card color at index color − 1; a color past the end of the
        // list gives 0.
        if (equipLevel == 4 || equipLevel == 9) {
            if (detail.strengthen_special_cost.Count >= cardColor) {
                cost = detail.strengthen_special_cost[cardColor - 1];
            }
        } else {
            if (detail.strengthen_normal_cost.Count >= cardColor) {
                cost = detail.strengthen_normal_cost[cardColor - 1];
            }
        }
        // Only weapons get the activity gold factor, rounded up.
        return detail.eqp_type != 6 ?  cost : (int)Math.Ceiling(cost * GameActivityFactory.Instance.Avt_Gold_WeaponLvUpCost(this.cardKey));
    }

    //卡片进阶标准
    public int getEvolutionCost(int cardColor) {
        // 0 when the list has no entry for this color, otherwise the entry at color − 1.
        if (detail.evolution_cost.Count < cardColor) {
            return 0;
        }
        return detail.evolution_cost[cardColor - 1];
    }

    public float getAttribute(HeroAttribute attr, int color) {
        float value = 0;
        // Returns 0 when the attribute is absent at the current level.
        Dictionary<HeroAttribute, int> p = this.getAttributeByLv(color: color);
        if (p.ContainsKey(attr)) {
            value = p[attr];
        }
        return value;
    }

    public string name {
        get {
            string name = string.Empty;
            // Weapons take their name from the bound card; when no card is found the name stays
            // empty.
            if (detail.eqp_type == 6) {
                Data.Card card = Data.Card.create(this.cardKey);
                if (card != null) name = card.eqp_name;
            } else {
                name = detail.eqp_name;
            }
            return name;
        }
    }

    public string icon {
        get {
            string icon = string.Empty;
            // Weapons build the icon path from the card key, other items from their table id.
            if (detail.eqp_type == 6) {
                // 武器
                icon = "award/" + this.cardKey;
            } else {
                // 其他装备
                icon = "award/" + this.detail.eqp_id;
            }
            return icon;
        }
    }

    /// <summary>
    /// 装备可强化的最大等级
    /// </summary>
    public int maxStage {
        get {
            // Twice the item color, except color 6, which gets 11: color 3 allows stage 6.
            return this.detail.eqp_color != 6 ? this.detail.eqp_color * 2 : 11;
        }
    }

    public int level {
        get {
            return this.evolveInfo.eqplv;
        }
        set {
            this.evolveInfo.eqplv = value;
        }
    }

    /// <summary>
    /// 几阶了
    /// </summary>
    /// <value>The stage.</value>
    public int stage {
        get {
            return this.evolveInfo.classlv;
        }
        set {
            // Values above maxStage are clamped to it.
            this.evolveInfo.classlv = value < this.maxStage ? value : this.maxStage;
        }
    }

    public bool canLevelUp {
        get {
            // Items of color 3 or above, and all weapons, can be upgraded.
            return this.detail.eqp_color > 2 || this.detail.eqp_type == 6;
        }
    }

    public bool canEvolution {
        get {
            // Only weapons at level 10 or above can evolve, the same threshold isMaxLevel uses.
            return this.level >= 10 && this.detail.eqp_type == 6;
        }
    }

    public bool isMaxLevel {
        get {
            return this.level >= 10;
        }
    }

    /// <summary>
    /// 拆卸装备需要卡币数
    /// </summary>
    public int unloadCost { 
        get {
            // The removal cost is looked up in take_off_cost with the current level as index
            // through Util.IndexOrLast.
            return Util.IndexOrLast(this.detail.take_off_cost, this.level);
        }
    }

    public object Clone() {
        // Shallow copy: the clone shares evolveInfo and detail with this item, so setting level or
        // stage on one changes both.
        return this.MemberwiseClone();
    }
}
