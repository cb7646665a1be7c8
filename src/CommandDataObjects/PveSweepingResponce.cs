/*
 * A ResponceBase reply that holds only a SweepingResultOne list at tag 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PveSweepingResponce : ResponceBase
    {
        [ProtoMember(1)]
        public List<SweepingResultOne> resultlist;
    }
}
