/*
 * A ResponceBase reply with eight Int32 amounts at tags 1 to 8, PveGetItem, PveGetHero and
 * PveGetEqp lists at tags 9 to 11, Pubinfo entries at tag 12, and friend_value at tag 13.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PickGetboxResponce : ResponceBase
    {
        /// <summary>
        /// Int32 is the same type as int, so this spelling does not change the wire encoding.
        /// </summary>
        [ProtoMember(1)]
        public Int32 section;
        [ProtoMember(2)]
        public Int32 coin;
        [ProtoMember(3)]
        public Int32 badge;
        [ProtoMember(4)]
        public Int32 skillpoint;
        [ProtoMember(5)]
        public Int32 jewel;
        [ProtoMember(6)]
        public Int32 ap;
        [ProtoMember(7)]
        public Int32 gold;
        [ProtoMember(8)]
        public Int32 sula_coin;
        /// <summary>
        /// itemlist, herolist and eqplist reuse the same element types that the Pve fighting result
        /// replies carry.
        /// </summary>
        [ProtoMember(9)]
        public List<PveGetItem> itemlist;
        [ProtoMember(10)]
        public List<PveGetHero> herolist;
        [ProtoMember(11)]
        public List<PveGetEqp> eqplist;
        [ProtoMember(12)]
        public List<Pubinfo> pubs;
        [ProtoMember(13)]
        public Int32 friend_value;
    }
}
