/*
 * Protobuf contract that carries one integer, applyid, at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildApplyResponce
    {
        [ProtoMember(1)]
        public int applyid;
    }
}
