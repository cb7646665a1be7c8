/*
 * Protobuf contract with the allow_fighting, star and lefttms integers at tags 1 to 3.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PveShowstageResponce
    {
        [ProtoMember(1)]
        public int allow_fighting;
        [ProtoMember(2)]
        public int star;
        [ProtoMember(3)]
        public int lefttms;
    }
}
