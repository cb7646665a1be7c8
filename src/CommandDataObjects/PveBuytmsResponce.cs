/*
 * Derives from ResponceBase and adds one integer, lefttms, at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class PveBuytmsResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int lefttms;
    }
}
