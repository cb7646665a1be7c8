/*
 * A ResponceBase reply that holds the PveFightingresultResponce fields shifted one tag up, after a
 * status integer at tag 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PveSakurachallengefightingresultResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int status;
        /// <summary>
        /// star is tag 2 here but tag 1 in the plain fighting result, so the two replies do not
        /// share tag numbers.
        /// </summary>
        [ProtoMember(2)]
        public int star;
        [ProtoMember(3)]
        public int gold;
        [ProtoMember(4)]
        public int exp;
        [ProtoMember(5)]
        public List<PveGetItem> itemlist;
        [ProtoMember(6)]
        public List<PveGetHero> herolist;
        [ProtoMember(7)]
        public List<PveGetEqp> eqplist;
    }
}
