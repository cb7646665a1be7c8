/*
 * Defines protobuf messages for custom PVE product, reward and result data. CustompveReward groups
 * one CustompveMoney with three lists of CustompveItemBase. CustompveMonsterBase holds per-monster
 * level, star and skill values with a percent string. CustompveResultMoney mirrors CustompveMoney
 * with int fields. CustompveResultBase, derived from ResponceBase, combines a result money with
 * lists of PveGetItem, PveGetHero and PveGetEqp.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class ProductItem
    {
        [ProtoMember(1)]
        public int id;
        /// <summary>
        /// item_type and item_id are strings here, while CustompveItemBase uses ints under similar
        /// names, so values need conversion to move between the two.
        /// </summary>
        [ProtoMember(2)]
        public string item_type;
        [ProtoMember(3)]
        public string item_id;
        [ProtoMember(4)]
        public int item_price;
        [ProtoMember(5)]
        public int item_count;
        [ProtoMember(6)]
        public int item_order;
        [ProtoMember(7)]
        public int item_discount;
        [ProtoMember(8)]
        public int is_hot;
        [ProtoMember(9)]
        public int buy;
    }

    /// <summary>
    /// 货币显示
    /// </summary>
    [ProtoContract]
    public class CustompveMoney
    {
        /// <summary>
        /// Every amount here is a string. CustompveResultMoney uses the same eight names and tags
        /// with int fields. Strings and ints use different protobuf wire types, so bytes written
        /// from one type do not read back correctly as the other.
        /// </summary>
        [ProtoMember(1)]
        public string coin;
        [ProtoMember(2)]
        public string badge;
        [ProtoMember(3)]
        public string skillpoint;
        [ProtoMember(4)]
        public string jewel;
        [ProtoMember(5)]
        public string ap;
        [ProtoMember(6)]
        public string gold;
        [ProtoMember(7)]
        public string sula_coin;
        [ProtoMember(8)]
        public string towerleague_coin;
    }

    /// <summary>
    /// 物品存储结构
    /// </summary>
    [ProtoContract]
    public class CustompveItemBase
    {
        [ProtoMember(1)]
        public int item_id;
        [ProtoMember(2)]
        public int item_type;
        [ProtoMember(3)]
        public int item_num;
        [ProtoMember(4)]
        public int item_probability;
    }

    /// <summary>
    /// 物品统一返回结构
    /// </summary>
    [ProtoContract]
    public class CustompveReward
    {
        [ProtoMember(1)]
        public CustompveMoney money;
        /// <summary>
        /// The three lists share one element type, so an entry's list, not its fields, marks it as
        /// equipment, hero or item.
        /// </summary>
        [ProtoMember(2)]
        public List<CustompveItemBase> eqplist;
        [ProtoMember(3)]
        public List<CustompveItemBase> herolist;
        [ProtoMember(4)]
        public List<CustompveItemBase> itemlist;
    }

    /// <summary>
    /// 额外加成结构
    /// </summary>
    [ProtoContract]
    public class CustompveMonsterBase
    {
        [ProtoMember(1)]
        public int id;
        [ProtoMember(2)]
        public int level;
        [ProtoMember(3)]
        public int star;
        [ProtoMember(4)]
        public int skill_level;
        /// <summary>
        /// percent is a string rather than a number, so any arithmetic on it needs parsing first.
        /// </summary>
        [ProtoMember(5)]
        public string percent;
    }

    

    /// <summary>
    /// 货币显示
    /// </summary>
    [ProtoContract]
    public class CustompveResultMoney
    {
        [ProtoMember(1)]
        public int coin;
        [ProtoMember(2)]
        public int badge;
        [ProtoMember(3)]
        public int skillpoint;
        [ProtoMember(4)]
        public int jewel;
        [ProtoMember(5)]
        public int ap;
        [ProtoMember(6)]
        public int gold;
        [ProtoMember(7)]
        public int sula_coin;
        [ProtoMember(8)]
        public int towerleague_coin;
    }

    public class CustompveResultBase:ResponceBase
    {
        /// <summary>
        /// Tags here run money, items, heroes, equipment. CustompveReward puts equipment at tag 2
        /// and items at tag 4, so the two reward shapes do not line up tag for tag.
        /// </summary>
        [ProtoMember(1)]
        public CustompveResultMoney money;
        [ProtoMember(2)]
        public List<PveGetItem> itemlist;
        [ProtoMember(3)]
        public List<PveGetHero> herolist;
        [ProtoMember(4)]
        public List<PveGetEqp> eqplist;
    }
}
