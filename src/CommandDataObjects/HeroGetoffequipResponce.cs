/*
 * Protobuf contract that returns a HeroOneResponce and an ItemOne list, in the same layout as
 * HeroPutonequipResponce.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class HeroGetoffequipResponce
    {
        [ProtoMember(1)]
        public HeroOneResponce hero;
        [ProtoMember(2)]
        public List<ItemOne> items;
    }
}
