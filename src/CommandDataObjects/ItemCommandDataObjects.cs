/*
 * Response messages for the item commands, encoded by protobuf-net by tag number. Selling and
 * composing report the affected item through the same three leading tags, and composition adds a
 * resulting item list at tag 4. The use-item reply mixes granted heroes, equipment and items with
 * reset and fight counters. The card selection reply returns heroes, cards and a single item.
 */
using System.Collections.Generic;

using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class ItemAllResponce
    {
        [ProtoMember(1)]
        public List<ItemOne> items;

    }

    /// <summary>
    /// Inherits from ResponceBase instead of declaring [ProtoContract]; item_key, item_type and
    /// item_num sit at tags 1 to 3, the same as in ItemCompositionResponce.
    /// </summary>
    public class ItemSoldResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string item_key;

        [ProtoMember(2)]
        public int item_type;

        [ProtoMember(3)]
        public int item_num;

    }

    [ProtoContract]
    public class ItemCompositioninfoResponce
    {
        [ProtoMember(1)]
        public List<NeedOneInfo> needs;

    }

    public class ItemCompositionResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string item_key;

        [ProtoMember(2)]
        public int item_type;

        [ProtoMember(3)]
        public int item_num;

        /// <summary>
        /// The only field beyond the three shared item fields; an empty list encodes to nothing and
        /// may decode as null.
        /// </summary>
        [ProtoMember(4)]
        public List<ItemOne> items;

    }

    /// <summary>
    /// Its lists take tags 1 to 3 with heroes first and items third, while the other reward replies
    /// put items before heroes and start at higher tags, so a shared reader cannot map them by
    /// number.
    /// </summary>
    public class ItemUseResponce : ResponceBase
    {
        // 获得英雄
        [ProtoMember(1)]
        public List<PveGetHero> herolist;

        // 获得装备
        [ProtoMember(2)]
        public List<PveGetEqp> eqplist;

        // 获得物品
        [ProtoMember(3)]
        public List<PveGetItem> itemlist;

        // 奖励金币
        [ProtoMember(4)]
        public int gold;

        // 奖励钻石
        [ProtoMember(5)]
        public int jewel;

        // 奖励行动点
		[ProtoMember(6)]
		public int ap;

        // 重置次数剩余
		[ProtoMember(7)]
		public int freecount;

        // 重置次数上限
		[ProtoMember(8)]
		public int reset_tms;

        // 挑战次数上限
        [ProtoMember(9)]
        public int fighting_tms;
    }

    [ProtoContract]
    public class ItemSelectcardResponce
    {
        [ProtoMember(1)]
        public List<HeroOneResponce> heros;

        [ProtoMember(2)]
        public List<SimpleCard> cards;

        /// <summary>
        /// One nested ItemOne message, not a list; it decodes as null when not sent.
        /// </summary>
        [ProtoMember(3)]
        public ItemOne item;

    }

}
