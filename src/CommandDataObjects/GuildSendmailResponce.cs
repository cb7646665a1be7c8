/*
 * Protobuf contract that carries a single sent integer at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildSendmailResponce
    {
        [ProtoMember(1)]
        public int sent;
    }
}
