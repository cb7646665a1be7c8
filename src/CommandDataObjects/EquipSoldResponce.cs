/*
 * Derives from ResponceBase and adds one integer, gold, at protobuf tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class EquipSoldResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int gold;
    }
}
