/*
 * Protobuf contract with rank_lv and ranks at the same tags as RankOpenResponce, plus a
 * HeroOneResponce at tag 3.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class RankUpResponce
    {
        [ProtoMember(1)]
        public int rank_lv;
        [ProtoMember(2)]
        public List<RankPositioninfo> ranks;
        [ProtoMember(3)]
        public HeroOneResponce hero;
    }
}
