/*
 * A ResponceBase reply with the sn, open, ap, gold and jewel integers, three PveGet lists at tags
 * 6 to 8, and total_pve_box_count at tag 9.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PveOpenboxResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public int open;
        [ProtoMember(3)]
        public int ap;
        [ProtoMember(4)]
        public int gold;
        [ProtoMember(5)]
        public int jewel;
        [ProtoMember(6)]
        public List<PveGetItem> itemlist;
        [ProtoMember(7)]
        public List<PveGetHero> herolist;
        [ProtoMember(8)]
        public List<PveGetEqp> eqplist;
        /// <summary>
        /// Tag 9 comes after the lists, and a reader whose class lacks this member skips it as an
        /// unknown field.
        /// </summary>
        [ProtoMember(9)]
        public int total_pve_box_count;
    }
}
