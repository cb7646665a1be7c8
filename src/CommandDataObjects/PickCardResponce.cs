/*
 * A ResponceBase reply that bundles four lists at tags 1 to 4 (Pubinfo, HeroOneResponce,
 * SimpleCard and ItemOne), plus a friend_value integer at tag 5.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PickCardResponce : ResponceBase
    {
        [ProtoMember(1)]
        public List<Pubinfo> pubs;
        [ProtoMember(2)]
        public List<HeroOneResponce> heros;
        [ProtoMember(3)]
        public List<SimpleCard> cards;
        [ProtoMember(4)]
        public List<ItemOne> items;
        [ProtoMember(5)]
        public int friend_value;
    }
}
