/*
 * Protobuf reply carrying an Equip at tag 1 and a HeroOneResponce at tag 2.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class EquipClassupResponce : ResponceBase
    {
        [ProtoMember(1)]
        public Equip equip;
        [ProtoMember(2)]
        public HeroOneResponce hero;
    }
}
