/*
 * Protobuf contract with a rank_lv integer at tag 1 and a RankPositioninfo list at tag 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class RankOpenResponce
    {
        [ProtoMember(1)]
        public int rank_lv;
        [ProtoMember(2)]
        public List<RankPositioninfo> ranks;
    }
}
