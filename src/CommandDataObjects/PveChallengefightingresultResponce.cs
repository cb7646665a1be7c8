/*
 * A ResponceBase reply with star, gold and exp integers and three PveGet lists. Its tags and types
 * match PveFightingresultResponce exactly.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PveChallengefightingresultResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int star;
        [ProtoMember(2)]
        public int gold;
        [ProtoMember(3)]
        public int exp;
        /// <summary>
        /// Any of the three lists that is absent on the wire stays null after decoding.
        /// </summary>
        [ProtoMember(4)]
        public List<PveGetItem> itemlist;
        [ProtoMember(5)]
        public List<PveGetHero> herolist;
        [ProtoMember(6)]
        public List<PveGetEqp> eqplist;
    }
}
