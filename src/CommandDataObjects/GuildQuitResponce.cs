/*
 * Protobuf contract that carries the guildid and quitcd integers at tags 1 and 2.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildQuitResponce
    {
        [ProtoMember(1)]
        public int guildid;
        [ProtoMember(2)]
        public int quitcd;
    }
}
