/*
 * Protobuf contract that carries one integer autojoin value at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildAutojoinResponce
    {
        [ProtoMember(1)]
        public int autojoin;
    }
}
