/*
 * Protobuf contract that returns a HeroOneResponce formation list at tag 1 and a ce integer at tag
 * 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PvpFormationsaveResponce
    {
        [ProtoMember(1)]
        public List<HeroOneResponce> formation;
        [ProtoMember(2)]
        public int ce;
    }
}
