/*
 * Protobuf contract that carries a single memberid integer at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildDismissResponce
    {
        [ProtoMember(1)]
        public int memberid;
    }
}
