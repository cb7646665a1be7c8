/*
 * Protobuf contract that returns a HeroOneResponce and an ItemOne list, in the same layout as
 * HeroGetoffequipResponce.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class HeroPutonequipResponce
    {
        [ProtoMember(1)]
        public HeroOneResponce hero;
        [ProtoMember(2)]
        public List<ItemOne> items;
    }
}
