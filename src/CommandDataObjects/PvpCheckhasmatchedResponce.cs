/*
 * Protobuf contract that carries one matched integer at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PvpCheckhasmatchedResponce
    {
        [ProtoMember(1)]
        public int matched;
    }
}
