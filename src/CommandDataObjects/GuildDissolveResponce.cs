/*
 * Protobuf contract that carries a single guildid integer at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildDissolveResponce
    {
        [ProtoMember(1)]
        public int guildid;
    }
}
