/*
 * Protobuf contract that carries one allow_fighting integer at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PveChallengeshowstageResponce
    {
        [ProtoMember(1)]
        public int allow_fighting;
    }
}
