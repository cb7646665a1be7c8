/*
 * Protobuf contract that carries one random_number integer at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PveFightingResponce
    {
        [ProtoMember(1)]
        public int random_number;
    }
}
