/*
 * Protobuf contract whose only payload is a OneGuild list at tag 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildSearchResponce
    {
        [ProtoMember(1)]
        public List<OneGuild> guilds;
    }
}
