/*
 * Derives from ResponceBase and adds a guildid integer at protobuf tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class GuildCreateResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int guildid;
    }
}
