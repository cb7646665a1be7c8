/*
 * Protobuf-net contract that carries three integers for one achievement entry: type, count and
 * progress, under tags 1 to 3.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class AchievementOne
    {
        [ProtoMember(1)]
        public int type;
        [ProtoMember(2)]
        public int count;
        [ProtoMember(3)]
        public int progress;
    }
}
