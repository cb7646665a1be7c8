/*
 * Empty protobuf contract for the guide-save reply; it encodes to zero bytes.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuideSaveResponce
    {
    }
}
