/*
 * Protobuf contract that carries only the notice string at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildNoticeResponce
    {
        [ProtoMember(1)]
        public string notice;
    }
}
