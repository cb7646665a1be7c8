/*
 * Derives from ResponceBase and adds one integer, ap, at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class PveBuyapResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int ap;
    }
}
