/*
 * Protobuf-net message with three integer fields for one challenge entry: id, count and award,
 * tagged 1 to 3.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class ChallengeOne
    {
        [ProtoMember(1)]
        public int id;
        [ProtoMember(2)]
        public int count;
        [ProtoMember(3)]
        public int award;

    }
}
