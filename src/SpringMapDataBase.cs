/*
 * Holds the per-map state that the spring event and player-made custom stages share: the chosen
 * map and stage rows, the attack mode, the item an attempt costs and the hero ids barred from the
 * team. A caller picks a subclass, calls UpdateMapInfo with an attack mode, then one of the
 * UpdateStageInfo overloads, and only after that reads curStageInfo, enemyLv or GetExcludeCardIds,
 * since those read the stage row. SpringMapData fills everything from local tables, while
 * CustomMapData starts from a fixed table stage and overwrites it with a server response.
 * GetCardIds turns sex, class and color flags into hero ids from the player's cards, and
 * GetMonsters builds enemy cards from a battle response.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using CommandDataObjects;

using Data;

using UnityEngine;
using UnityEngine.UI;

public abstract class SpringMapDataBase
{
    #region 静态
    /// <summary>
    /// Selects which subclass behaviour the panel uses; TuiTu has the same underlying value as
    /// Spring, so comparisons cannot tell the two apart.
    /// </summary>
    public enum MapType
    {
        Spring,         /// 活动
        Custom,         /// 玩家自定义
        TuiTu = Spring  /// the spring maps are built on the Tuitu tables and fight through SpringBattle
    }
    /// <summary>
    /// Once means the numbered stages of a map and Repeat the replayable point; SpringMapData loads
    /// a different map row for each mode, and only Once stages carry card limits there.
    /// </summary>
    public enum AttackType
    {
        Once,           /// 一次
        Repeat          /// 重复
    }
    #endregion

    #region 属性字段
    public SpringMapDataBase.MapType mapType;
    public SpringMapDataBase.AttackType attackType;

    /// <summary>
    /// What one attempt costs: SpringMapData.UpdateMapInfo fixes it to one spring coin,
    /// CustomMapData.UpdateStageInfo parses it from the server string, and in a custom map it stays
    /// null until that response arrives.
    /// </summary>
    public CommandDataObjects.ItemOne consumeItem;
    /// <summary>
    /// Set by UpdateMapInfo; SpringMapData.UpdateStageInfo builds its stage key from it, so
    /// UpdateMapInfo has to run first.
    /// </summary>
    public TuituMapinfo curMapInfo;
    /// <summary>
    /// Null until an UpdateStageInfo overload runs; enemyLv and the Once branch of
    /// SpringMapData.GetExcludeCardIds dereference it.
    /// </summary>
    public TuituStageinfo curStageInfo;
    public List<int> exludeCardIds;

    /// <summary>
    /// Restriction code copied from the custom stage response; CustomMapData.GetExcludeCardIds maps
    /// it to card flags, and any value outside 1 to 23 leaves every flag at None, so no hero is
    /// barred.
    /// </summary>
    public int limitId { get; set; }
    #endregion

    /// <summary>
    /// The base versions do nothing; both subclasses override the int overload, but only
    /// CustomMapData overrides the response overload, so calling that one on SpringMapData has no
    /// effect.
    /// </summary>
    public virtual void UpdateStageInfo(int stageId)
    {

    }
    public virtual void UpdateStageInfo(CustompveShowResponce dateFromServer)
    {

    }

    public abstract void UpdateMapInfo(SpringMapDataBase.AttackType attackType);

    /// <summary>
    /// Returns the hero ids that may not join the team for the current stage; the list holds barred
    /// cards, not allowed ones, which is why the subclasses often pass inverted flags.
    /// </summary>
    public abstract List<int> GetExcludeCardIds();

    public abstract string consumeItemSpName
    {
        get;
    }
    public abstract string consumeItemTexPath
    {
        get;
    }
    public abstract Int32 enemyLv
    {
        get;
    }

    /// <summary>
    /// Collects the hero ids of the player's cards that match any set bit: sex, class and color are
    /// tested independently and their matches are unioned, with Contains keeping each id once.
    /// Order follows the flag checks, then the order of originCards. An inverted flag such as
    /// ~CardTypeColor.SR sets every other color bit, so cards with color 1 to 4 are returned and
    /// color 5 cards are not. Passing None for all three yields an empty list.
    /// </summary>
    public List<Int32> GetCardIds(CardTypeSex sexFlag, CardTypeClass classFlag, CardTypeColor colorFlag)
    {
        List<Int32> limitCards = new List<Int32>();
        // male
        if ((sexFlag & CardTypeSex.Man) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.baseCard.sex == 1 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }
        // female
        if ((sexFlag & CardTypeSex.Female) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.baseCard.sex == 2 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // magic
        if ((classFlag & CardTypeClass.Mage) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                // Class bits are tested against numeric class ids: Mage 6, Warrior 1, Archer 2,
                // Pastor 4, Knight 5; no flag tests class 3, so such cards are never matched by
                // class.
                if (one.classId == 6 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // Warrior
        if ((classFlag & CardTypeClass.Warrior) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.classId == 1 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // Archer
        if ((classFlag & CardTypeClass.Archer) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.classId == 2 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // Pastor
        if ((classFlag & CardTypeClass.Pastor) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.classId == 4 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // Knight
        if ((classFlag & CardTypeClass.Knight) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.classId == 5 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // Star2
        if ((colorFlag & CardTypeColor.C) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                // Star bits map to card color values 1 to 5, from C up to SR.
                if (one.color == 1 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // Star3
        if ((colorFlag & CardTypeColor.UC) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.color == 2 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // Star4
        if ((colorFlag & CardTypeColor.R) > 0)
        {
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.color == 3 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
        }

        // Star5
        if ((colorFlag & CardTypeColor.UR) > 0)
        {
            Debug.Log("UR");
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.color == 4 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
            
        }

        // Star6
        if ((colorFlag & CardTypeColor.SR) > 0)
        {
            Debug.Log("SR");
            PlayerData.Instance.originCards.ForEach((HeroCard one) =>
            {
                if (one.color == 5 && !limitCards.Contains(one.hero.heroid))
                {
                    limitCards.Add(one.hero.heroid);
                }
            });
            
        }


        return limitCards;
    }

    /// <summary>
    /// Builds enemy cards for a custom battle from the server's monster list, skipping ids the card
    /// table does not return, so the result can be shorter than the response. Level, star and skill
    /// level come from the response, and percent holds attribute modifiers as name:value pairs
    /// joined by ';'.
    /// </summary>
    public List<HeroCard> GetMonsters(CustompveBattleResponce dataFromServer)
    {
        List<HeroCard> monsterList = new List<HeroCard>();

        foreach (CustompveMonsterBase one in dataFromServer.monsters)
        {
            HeroCard card = DataLoader.Instance.getCard(one.id);
            if (card != null)
            {
                card.level = one.level;
                card.star = one.star;
                card.skillLevel = one.skill_level;
                Dictionary<string, float> attrMods = new Dictionary<string, float>();
                // For example "atk:1.5;hp:2" gives {atk: 1.5, hp: 2}; segments without a colon,
                // such as a trailing empty one, are ignored, while a repeated name makes
                // Dictionary.Add throw and a non-numeric value makes float.Parse throw.
                string[] attrValues = one.percent.Split(';');
                foreach (string oneValue in attrValues)
                {
                    string[] attrAndValues = oneValue.Split(':');
                    if (attrAndValues.Length > 1)
                    {
                        // Parsing with the invariant culture keeps '.' as the decimal separator
                        // whatever the device locale.
                        attrMods.Add(attrAndValues[0], float.Parse(attrAndValues[1], CultureInfo.InvariantCulture));
                    }
                }
                card.attributeModifier = attrMods;
                monsterList.Add(card);
            }
        }

        return monsterList;
    }

}

/// <summary>
/// Spring event map whose map and stage rows all come from local Tuitu tables.
/// </summary>
public class SpringMapData : SpringMapDataBase
{
    public SpringMapData()
    {
        mapType = MapType.Spring;
    }
    /// <summary>
    /// Charges one spring coin per attempt and loads map row "1_12" for Once or "1_13" for Repeat;
    /// a missing row is logged and null is stored in curMapInfo.
    /// </summary>
    public override void UpdateMapInfo(AttackType _attackType)
    {
        consumeItem = new ItemOne();
        consumeItem.item_key = Util.ResItemID(ResType.SpringCoin).ToString();
        consumeItem.item_type = 3;// item type
        consumeItem.item_num = 1;

        TuituMapinfo mapInfo = null;

        attackType = _attackType;
        if (_attackType == AttackType.Once)
        {
            mapInfo = TuituMapinfo.create("1_12");
        }
        else if (_attackType == AttackType.Repeat)
        {
            mapInfo = TuituMapinfo.create("1_13");
        }
        if (mapInfo == null)
            Debug.LogError("GetMapInfo - error");

        this.curMapInfo = mapInfo;
    }
    /// <summary>
    /// Only Once stages 1 to 5 are limited; Repeat and any other stage id return an empty list.
    /// Stage 1 bars female cards and stage 2 male cards; stage 3 bars mages and pastors, leaving
    /// warriors, archers and knights; stage 4 bars every color but SR and stage 5 every color but
    /// R.
    /// </summary>
    public override List<int> GetExcludeCardIds()
    {
        List<int> limitIds = new List<int>();

        // 有攻击类型的时候，才有限制条件
        if (attackType == AttackType.Once)
        {
            switch (curStageInfo.stage_id)
            {
                case 1:
                    limitIds = GetCardIds(CardTypeSex.Female, CardTypeClass.None, CardTypeColor.None);
                    break;
                case 2:
                    limitIds = GetCardIds(CardTypeSex.Man, CardTypeClass.None, CardTypeColor.None);
                    break;
                case 3:
                    limitIds = GetCardIds(CardTypeSex.None, ~(CardTypeClass.Warrior | CardTypeClass.Archer | CardTypeClass.Knight), CardTypeColor.None);
                    break;
                case 4:
                    limitIds = GetCardIds(CardTypeSex.None, CardTypeClass.None, ~CardTypeColor.SR);
                    break;
                case 5:
                    limitIds = GetCardIds(CardTypeSex.None, CardTypeClass.None, ~CardTypeColor.R);
                    break;
            }
        }
        return limitIds;
    }

    public override string consumeItemSpName
    {
        get
        {
            return Util.ResSpriteName(ResType.SpringCoin);
        }
    }
    public override string consumeItemTexPath
    {
        get
        {
            return string.Empty;
        }
    }

    public override Int32 enemyLv
    {
        get
        {
            // Scales with the player: the recommended level plus the player level, floored at 4.
            // For rec_lv 0 at player level 2 this gives 4; rec_lv 3 at level 10 gives 13.
            return Mathf.Max( curStageInfo.rec_lv + PlayerData.Instance.level,4 );
        }
    }

    public override void UpdateStageInfo(int stageId)
    {
        // The key joins map id, type id and stage number with underscores, so map 1, type 12 and
        // stage 3 give "1_12_3"; the stage therefore depends on the map UpdateMapInfo picked. A
        // missing row is logged and null replaces the previous stage.
        TuituStageinfo stageInfo = TuituStageinfo.create(curMapInfo.map_id + "_" + curMapInfo.type_id + "_" + stageId);
        if (stageInfo == null)
            Debug.LogErrorFormat("GetStageInfo - error : {0}_{1}_{2}", curMapInfo.map_id, curMapInfo.type_id, stageId.ToString());

        this.curStageInfo = stageInfo;
    }
}

/// <summary>
/// Player-made stage whose details come from the server; the local "1_12" rows only serve as
/// templates whose fields get overwritten.
/// </summary>
public class CustomMapData : SpringMapDataBase
{
    public CustomMapData()
    {
        mapType = MapType.Custom;
    }

    /// <summary>
    /// Always loads "1_12" whatever the attack mode and replaces its name and description with
    /// localized custom-stage text; the consume item is not set here but by the stage response.
    /// </summary>
    public override void UpdateMapInfo(AttackType _attackType)
    {
        TuituMapinfo mapInfo = TuituMapinfo.create("1_12");
        if (mapInfo == null)
            Debug.LogError("GetMapInfo - error");

        attackType = _attackType;
        mapInfo.map_name = StrUtil.GetText("自定义关卡名");  // 自定义关卡名
        mapInfo.map_desc = StrUtil.GetText("自定义关卡描述");  // 自定义关卡描述

        this.curMapInfo = mapInfo;
    }
    /// <summary>
    /// Turns limitId into flags for GetCardIds, whose result is the barred set. Cases 1 and 2 pass
    /// an inverted sex, so case 1 bars female cards and case 2 male cards; cases 3 to 7 pass a
    /// single class, so that class's cards are returned; 8 and 9 leave only SR or only R cards; 10
    /// to 18 bar the classes outside the three named; 19 to 23 bar every class except the one
    /// named.
    /// </summary>
    public override List<int> GetExcludeCardIds()
    {
        List<int> limitIds = new List<int>();

        CardTypeSex sexFlag = CardTypeSex.None;
        CardTypeClass classFlag = CardTypeClass.None;
        CardTypeColor colorFlag = CardTypeColor.None;

        switch (limitId)
        {
            case 1://   1=男1只限男性卡牌
                sexFlag = ~CardTypeSex.Man;
                break;
            case 2://   2=男2只限女性卡牌
                sexFlag = ~CardTypeSex.Female;
                break;
            case 3://   3=职业1限司祭
                classFlag = CardTypeClass.Pastor;
                break;
            case 4://   4=职业2限战士
                classFlag = CardTypeClass.Warrior;
                break;
            case 5://   5=职业3限弓手
                classFlag = CardTypeClass.Archer;
                break;
            case 6://   6=职业4限术师
                classFlag = CardTypeClass.Mage;
                break;
            case 7://   7=职业5限骑士
                classFlag = CardTypeClass.Knight;
                break;
            case 8://   8=星级1限3星级卡牌
                colorFlag = ~CardTypeColor.SR;
                break;
            case 9://   9=星级2限4星级卡牌
                colorFlag = ~CardTypeColor.R;
                break;
            case 10:
                classFlag = ~(CardTypeClass.Warrior | CardTypeClass.Archer | CardTypeClass.Knight);
                break;
            case 11:
                classFlag = ~(CardTypeClass.Warrior | CardTypeClass.Pastor | CardTypeClass.Knight);
                break;
            case 12:
                classFlag = ~(CardTypeClass.Mage | CardTypeClass.Warrior | CardTypeClass.Knight);
                break;
            case 13:
                classFlag = ~(CardTypeClass.Archer | CardTypeClass.Pastor | CardTypeClass.Knight);
                break;
            case 14:
                classFlag = ~(CardTypeClass.Mage | CardTypeClass.Warrior | CardTypeClass.Knight);
                break;
            case 15:
                classFlag = ~(CardTypeClass.Mage | CardTypeClass.Archer | CardTypeClass.Knight);
                break;
            case 16:
                classFlag = ~(CardTypeClass.Mage | CardTypeClass.Warrior | CardTypeClass.Archer);
                break;
            case 17:
                classFlag = ~(CardTypeClass.Mage | CardTypeClass.Warrior | CardTypeClass.Pastor);
                break;
            case 18:
                classFlag = ~(CardTypeClass.Warrior | CardTypeClass.Archer | CardTypeClass.Pastor);
                break;
            case 19:
                classFlag = ~CardTypeClass.Warrior;
                break;
            case 20:
                classFlag = ~CardTypeClass.Knight;
                break;
            case 21:
                classFlag = ~CardTypeClass.Pastor;
                break;
            case 22:
                classFlag = ~CardTypeClass.Archer;
                break;
            case 23:
                classFlag = ~CardTypeClass.Mage;
                break;
        }

        limitIds = GetCardIds(sexFlag, classFlag, colorFlag);


        return limitIds;
    }

    public override string consumeItemSpName
    {
        get
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// The item key doubles as the texture name under award/, so key "1" gives "award/1"; before a
    /// stage response sets consumeItem the path is empty.
    /// </summary>
    public override string consumeItemTexPath
    {
        get
        {
            // object 自己的名字 == tex 的名字
            if (consumeItem != null)
                return "award/" + consumeItem.item_key;
            else
                return string.Empty;
        }
    }

    public override Int32 enemyLv
    {
        get
        {
            // Unlike the spring map, the level is used as the server sent it, with no player-level
            // scaling or floor.
            return curStageInfo.rec_lv;
        }
    }

    /// <summary>
    /// Creates the template stage on first use only, so later calls keep the server-filled fields
    /// and just retarget stage_id; Repeat always maps to stage 6 and any other mode uses the given
    /// number.
    /// </summary>
    public override void UpdateStageInfo(int stageId)
    {
        if (this.curStageInfo == null)
        {
            this.curStageInfo = TuituStageinfo.create("1_12_1");
        }
        this.curStageInfo.stage_id = this.attackType != AttackType.Repeat ? stageId : 6;
    }
    /// <summary>
    /// Fills the stage from a custom show response, reusing the existing stage object so its table
    /// fields survive while title, info, level, limit, cost and the reward lists are replaced.
    /// </summary>
    public override void UpdateStageInfo(CustompveShowResponce dataFromServer)
    {
        if (this.curStageInfo == null)
        {
            this.curStageInfo = TuituStageinfo.create("1_12_1");
        }

        // 消耗资源
        // format: item_key:item_type:item_num     e.g. 1:2:1100
        this.consumeItem = new ItemOne();
        // Expects the key:type:num layout; fewer than three parts throws IndexOutOfRangeException,
        // a non-numeric type or count throws FormatException, and extra parts are ignored.
        string[] consumeStr = dataFromServer.consume.Split(':');
        this.consumeItem.item_key = consumeStr[0];
        this.consumeItem.item_type = int.Parse(consumeStr[1]);
        this.consumeItem.item_num = int.Parse(consumeStr[2]);


        this.curStageInfo.stage_name = dataFromServer.title;
        this.curStageInfo.stage_desc = dataFromServer.info;
        this.curStageInfo.rec_lv = dataFromServer.level;
        this.limitId = dataFromServer.limit;

        // Each money field is a colon-separated string whose first part is the amount; a resource
        // icon is listed only when that amount is above zero, so "0:1" adds nothing and "50" adds
        // the icon. An empty or non-numeric first part throws. Icons are added in this fixed
        // order, with coin shown as GuildPoint and badge as PvpPoint.
        Func<string, Boolean> checkValueExist = (string data) => {
            string[] pair = data.Split(':');
            int value = int.Parse(pair[0]);
            return value > 0;
        };
        CustompveMoney reward = dataFromServer.reward.money;
        this.curStageInfo.other_item_display = new List<Int32>();
        if (checkValueExist(reward.coin))
        {
            this.curStageInfo.other_item_display.Add(Util.ResItemID( ResType.GuildPoint ));
        }
        if (checkValueExist(reward.badge))
        {
            this.curStageInfo.other_item_display.Add(Util.ResItemID(ResType.PvpPoint));
        }
        if (checkValueExist(reward.skillpoint))
        {
            this.curStageInfo.other_item_display.Add(Util.ResItemID(ResType.SkillPoint));
        }
        if (checkValueExist(reward.jewel))
        {
            this.curStageInfo.other_item_display.Add(Util.ResItemID(ResType.Diamond));
        }
        if (checkValueExist(reward.ap))
        {
            this.curStageInfo.other_item_display.Add(Util.ResItemID(ResType.Ap));
        }
        if (checkValueExist(reward.gold))
        {
            this.curStageInfo.other_item_display.Add(Util.ResItemID(ResType.Gold));
        }
        if (checkValueExist(reward.sula_coin))
        {
            this.curStageInfo.other_item_display.Add(Util.ResItemID(ResType.SuLaPoint));
        }
        if (checkValueExist(reward.towerleague_coin))
        {
            this.curStageInfo.other_item_display.Add(Util.ResItemID(ResType.TowerCoin));
        }

        // display 图标加载的地方
        List<CustompveItemBase> dataItems = dataFromServer.reward.itemlist;
        // Reward items of type 3 join the money icons in other_item_display; all other types go
        // here.
        this.curStageInfo.item_display = new List<Int32>();
        for (int i = 0; i < dataItems.Count; i++)
        {
            int itemId = dataItems[i].item_id;
            if (dataItems[i].item_type == 3)
            {// 掉落物作为额外奖励
                this.curStageInfo.other_item_display.Add(itemId);
            }
            else
            {
                this.curStageInfo.item_display.Add(itemId);
            }
        }
        List<CustompveItemBase> dataEqps = dataFromServer.reward.eqplist;
        this.curStageInfo.eqp_display = new List<Int32>();
        for (int i = 0; i < dataEqps.Count; i++)
        {
            int itemId = dataEqps[i].item_id;
            this.curStageInfo.eqp_display.Add(itemId);
        }
        List<CustompveItemBase> dataCards = dataFromServer.reward.herolist;
        this.curStageInfo.card_display = new List<Int32>();
        for (int i = 0; i < dataCards.Count; i++)
        {
            int itemId = dataCards[i].item_id;
            this.curStageInfo.card_display.Add(itemId);
        }

        // An empty list gets a single 0 entry, so each display list has at least one element; 0
        // marks that the response had none of that kind.
        if (this.curStageInfo.item_display.Count < 1)
        {
            this.curStageInfo.item_display.Add(0);
        }
        if (this.curStageInfo.eqp_display.Count < 1)
        {
            this.curStageInfo.eqp_display.Add(0);
        }
        if (this.curStageInfo.card_display.Count < 1)
        {
            this.curStageInfo.card_display.Add(0);
        }
        if (this.curStageInfo.other_item_display.Count < 1)
        {
            this.curStageInfo.other_item_display.Add(0);
        }
    }

}
