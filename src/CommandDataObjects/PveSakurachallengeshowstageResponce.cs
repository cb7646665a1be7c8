/*
 * Protobuf contract that carries one status integer at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PveSakurachallengeshowstageResponce
    {
        [ProtoMember(1)]
        public int status;
    }
}
