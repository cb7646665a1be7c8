/*
 * Declares protobuf-net message classes for equipment, items, shop entries and mail. Each field is
 * bound to a fixed numeric wire tag, and those tags are what peers must agree on. MailOne nests
 * MailMoney for currency amounts and MailGoods for hero, item and equipment lists. MailTakenGoods
 * carries the same three lists, using PveGetHero in place of MailGoodsHero. The classes hold only
 * public fields, with no methods or shared state.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    //装备
    [ProtoContract]
    public class EquipOne
    {
        /// <summary>
        /// The tag numbers, not the field names or their order, identify values on the wire.
        /// Renaming a field is harmless, but changing or reusing a tag breaks data exchanged with
        /// peers that use the old layout.
        /// </summary>
        [ProtoMember(1)]
        public string eqp_key;
        [ProtoMember(2)]
        public int eqp_num;
        [ProtoMember(3)]
        public int eqp_lv;
    }
    
    //杂碎物品
    [ProtoContract]
    public class ItemOne
    {
        [ProtoMember(1)]
        public string item_key;
        [ProtoMember(2)]
        public int item_type;
        [ProtoMember(3)]
        public int item_num;
    }

    
    //商城逻辑所需
    [ProtoContract]
    public class ShopItem
    {
        [ProtoMember(1)]
        public string item_key;
        [ProtoMember(2)]
        public int unlock;
        [ProtoMember(3)]
        public int sellout;
        [ProtoMember(4)]
        public int leftcount;
        [ProtoMember(5)]
        public int buytms;
    }

    [ProtoContract]
    public class MailOne
    {
        [ProtoMember(1)]
        public int mailid;
        [ProtoMember(2)]
        public int read;
        [ProtoMember(3)]
        public int taken;
        [ProtoMember(4)]
        public int sendtime;
        [ProtoMember(5)]
        public int delcd;
        [ProtoMember(6)]
        public string title;
        [ProtoMember(7)]
        public string content;
        [ProtoMember(8)]
        public int from_playerid;
        [ProtoMember(9)]
        public string from_playername;
        [ProtoMember(10)]
        public int from_playericonid;
        /// <summary>
        /// A null nested message is not written, and an absent one deserializes as null, so readers
        /// must check money and goods before using them.
        /// </summary>
        [ProtoMember(11)]
        public MailMoney money;
        [ProtoMember(12)]
        public MailGoods goods;
    }

    [ProtoContract]
    public class MailMoney
    {
        [ProtoMember(1)]
        public int coin;//元
        [ProtoMember(2)]
        public int badge;//勋章
        [ProtoMember(3)]
        public int skillpoint;//技能点
        [ProtoMember(4)]
        public int jewel; //宝石
        [ProtoMember(5)]
        public int ap; //ap
        [ProtoMember(6)]
        public int gold;
        [ProtoMember(7)]
        public int sula_coin;//苏拉铜币
        [ProtoMember(8)]
        public int towerleague_coin;//竞技场商店
    }

    //领取后回复的内容
    [ProtoContract]
    public class MailTakenGoods
    {
        /// <summary>
        /// PveGetHero has the same three tags and types as MailGoodsHero, so a hero written as one
        /// reads back correctly as the other.
        /// </summary>
        [ProtoMember(1)]
        public List<PveGetHero> herolist;
        [ProtoMember(2)]
        public List<MailGoodsItem> itemlist;
        [ProtoMember(3)]
        public List<MailGoodsEqp> eqplist;
    }

    [ProtoContract]
    public class MailGoods
    {
        [ProtoMember(1)]
        public List<MailGoodsHero> herolist;
        [ProtoMember(2)]
        public List<MailGoodsItem> itemlist;
        [ProtoMember(3)]
        public List<MailGoodsEqp> eqplist;
    }

    [ProtoContract]
    public class MailGoodsHero
    {
        [ProtoMember(1)]
        public int heroid;
        [ProtoMember(2)]
        public string card_key;
        [ProtoMember(3)]
        public int card_num;
    }

    [ProtoContract]
    public class MailGoodsItem
    {
        [ProtoMember(1)]
        public string item_key;
        [ProtoMember(2)]
        public int item_type;
        [ProtoMember(3)]
        public int item_num;
    }

    [ProtoContract]
    public class MailGoodsEqp
    {
        [ProtoMember(1)]
        public string eqp_key;
        [ProtoMember(2)]
        public int eqp_num;
        [ProtoMember(3)]
        public int eqp_lv;
    }
}
