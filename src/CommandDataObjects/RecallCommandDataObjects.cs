/*
 * Recall replies encoded by protobuf-net by tag number. The info reply is a flat set of int
 * fields. The package reply returns recall_info as a string together with the same reward amounts
 * and lists at tags 2 to 11 as the activity award replies.
 */
using System.Collections.Generic;

using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class RecallInfoResponce
    {
        [ProtoMember(1)]
        public int is_recall_player;

        /// <summary>
        /// Ints on the wire; the unit is set by whatever code fills them, not by this class.
        /// </summary>
        [ProtoMember(2)]
        public int recall_end_time;

        [ProtoMember(3)]
        public int lv;

        [ProtoMember(4)]
        public int offline_time;

        [ProtoMember(5)]
        public int free;

        [ProtoMember(6)]
        public int pay;
    }

    /// <summary>
    /// Derives from ResponceBase; tag 1 holds recall_info where the activity award replies hold
    /// active_list, and tags 2 to 11 line up with theirs.
    /// </summary>
    public class RecallGetrecallpackageResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string recall_info;

        // 奖励的物品信息
        [ProtoMember(2)]
        public int coin;

        [ProtoMember(3)]
        public int badge;

        [ProtoMember(4)]
        public int skillpoint;

        [ProtoMember(5)]
        public int jewel;

        [ProtoMember(6)]
        public int ap;

        [ProtoMember(7)]
        public int gold;

        [ProtoMember(8)]
        public int sula_coin;

        [ProtoMember(9)]
        public List<PveGetItem> itemlist;

        // 获得英雄
        [ProtoMember(10)]
        public List<PveGetHero> herolist;

        // 获得装备
        [ProtoMember(11)]
        public List<PveGetEqp> eqplist;
    }

}
