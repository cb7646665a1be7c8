/*
 * Protobuf contract that pairs a memberid with a role integer, at tags 1 and 2.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildChangeroleResponce
    {
        [ProtoMember(1)]
        public int memberid;
        [ProtoMember(2)]
        public int role;
    }
}
