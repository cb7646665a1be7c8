/*
 * Protobuf contract that holds two PveRankOne lists, ce_ranks at tag 1 and tm_ranks at tag 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PveRankResponce
    {
        [ProtoMember(1)]
        public List<PveRankOne> ce_ranks;
        [ProtoMember(2)]
        public List<PveRankOne> tm_ranks;
    }
}
