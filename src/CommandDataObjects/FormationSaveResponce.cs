/*
 * Protobuf contract that returns a single integer, ce, at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class FormationSaveResponce
    {
        [ProtoMember(1)]
        public int ce;
    }
}
