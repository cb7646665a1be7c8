/*
 * Protobuf contract that carries the autojoin and joinlv integers at tags 1 and 2.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildSettingResponce
    {
        [ProtoMember(1)]
        public int autojoin;
        [ProtoMember(2)]
        public int joinlv;
    }
}
