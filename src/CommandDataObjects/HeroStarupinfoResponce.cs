/*
 * Protobuf contract that pairs a HeroOneResponce with the neednum and havenum integers and an
 * ItemOne replace_item, which may be absent.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class HeroStarupinfoResponce
    {
        [ProtoMember(1)]
        public HeroOneResponce hero;
        [ProtoMember(2)]
        public int neednum;
        [ProtoMember(3)]
        public int havenum;
        [ProtoMember(4)]
        public ItemOne replace_item;
    }
}
