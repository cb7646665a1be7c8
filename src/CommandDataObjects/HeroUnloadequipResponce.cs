/*
 * A ResponceBase reply with a HeroOneResponce at tag 1 and a SimpleEquip at tag 2.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class HeroUnloadequipResponce : ResponceBase
    {
        [ProtoMember(1)]
        public HeroOneResponce hero;
        [ProtoMember(2)]
        public SimpleEquip equip;
    }
}
