/*
 * A ResponceBase reply with Pubpoolinfo and Pubinfo lists, plus the friend_value that
 * PickCardResponce and PickGetboxResponce also send.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PickOpenResponce : ResponceBase
    {
        [ProtoMember(1)]
        public List<Pubpoolinfo> pub_pool;
        [ProtoMember(2)]
        public List<Pubinfo> pubs;
        [ProtoMember(3)]
        public Int32 friend_value;
    }
}
