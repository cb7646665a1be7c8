/*
 * A ResponceBase reply with star, gold and exp at tags 1 to 3, and PveGetItem, PveGetHero and
 * PveGetEqp lists at tags 4 to 6.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PveFightingresultResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int star;
        [ProtoMember(2)]
        public int gold;
        [ProtoMember(3)]
        public int exp;
        [ProtoMember(4)]
        public List<PveGetItem> itemlist;
        [ProtoMember(5)]
        public List<PveGetHero> herolist;
        [ProtoMember(6)]
        public List<PveGetEqp> eqplist;
    }
}
