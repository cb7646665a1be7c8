/*
 * Protobuf contract that returns a RankPositioninfo list at tag 1 and a HeroOneResponce at tag 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class RankPutonallitemResponce
    {
        [ProtoMember(1)]
        public List<RankPositioninfo> ranks;
        [ProtoMember(2)]
        public HeroOneResponce hero;
    }
}
