/*
 * Sponsor replies encoded by protobuf-net by tag number. The open reply gives five purchase
 * counters, enable_num and the sponsor list. The jewel reply repeats those five counters at the
 * same tags and adds items and badge balances, while the free reply returns one sponsor with items
 * and balances.
 */
using System.Collections.Generic;

using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class SponsorOpenResponce
    {
        [ProtoMember(1)]
        public int buy_gold_tms;

        [ProtoMember(2)]
        public int buy_ap_tms;

        [ProtoMember(3)]
        public int buy_sp_tms;

        [ProtoMember(4)]
        public int buy_badge_tms;

        [ProtoMember(5)]
        public int buy_sula_coin_tms;

        [ProtoMember(6)]
        public int enable_num;

        [ProtoMember(7)]
        public List<Sponsor> sponsors;
    }

    public class SponsorFreeResponce : ResponceBase
    {
        /// <summary>
        /// A single nested Sponsor that decodes as null when not written.
        /// </summary>
        [ProtoMember(1)]
        public Sponsor sponsor;

        [ProtoMember(2)]
        public List<ItemOne> items;

        [ProtoMember(3)]
        public int badge;

        [ProtoMember(4)]
        public int sula_coin;
    }

    public class SponsorJewelResponce : ResponceBase
    {
        /// <summary>
        /// Tags 1 to 5 match SponsorOpenResponce, but from tag 6 on this reply holds items and
        /// balances where the open reply holds enable_num and sponsors, so the two layouts part
        /// after tag 5.
        /// </summary>
        [ProtoMember(1)]
        public int buy_gold_tms;

        [ProtoMember(2)]
        public int buy_ap_tms;

        [ProtoMember(3)]
        public int buy_sp_tms;

        [ProtoMember(4)]
        public int buy_badge_tms;

        [ProtoMember(5)]
        public int buy_sula_coin_tms;

        [ProtoMember(6)]
        public List<ItemOne> items;

        [ProtoMember(7)]
        public int badge;

        [ProtoMember(8)]
        public int sula_coin;
    }

    public class SponsorBuyenablenumResponce : ResponceBase
    {
        /// <summary>
        /// enable_num travels alone at tag 1 here, whereas SponsorOpenResponce carries it at tag 6.
        /// </summary>
        [ProtoMember(1)]
        public int enable_num;
    }

}
