/*
 * Protobuf contract that wraps one HeroOneResponce at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class HeroChangeskinResponce
    {
        [ProtoMember(1)]
        public HeroOneResponce hero;
    }
}
