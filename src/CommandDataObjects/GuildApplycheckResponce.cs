/*
 * Protobuf contract that pairs an applyid with the integer deal code, at tags 1 and 2.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildApplycheckResponce
    {
        [ProtoMember(1)]
        public int applyid;
        //審核結果 ; 0 拒絕 1 同意
        [ProtoMember(2)]
        public int deal;
    }
}
