/*
 * A ResponceBase reply with the buytmsday, buycount and freecount integers at tags 1 to 3.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class PvpBuymatchtmsResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int buytmsday;
        [ProtoMember(2)]
        public int buycount;
        [ProtoMember(3)]
        public int freecount;
    }
}
