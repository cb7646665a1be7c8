/*
 * Protobuf contract whose only payload is a list of ItemOne at tag 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class EquipResolveResponce
    {
        [ProtoMember(1)]
        public List<ItemOne> items;
    }
}
