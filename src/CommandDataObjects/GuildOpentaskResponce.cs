/*
 * A ResponceBase reply with a TaskOne list at tag 1, followed by six integers at tags 2 to 7.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class GuildOpentaskResponce : ResponceBase
    {
        /// <summary>
        /// A null or empty tasks list writes no bytes for tag 1, so the reader can see null rather
        /// than an empty list.
        /// </summary>
        [ProtoMember(1)]
        public List<TaskOne> tasks;
        [ProtoMember(2)]
        public int total;
        [ProtoMember(3)]
        public int buytms;
        [ProtoMember(4)]
        public int taken;
        [ProtoMember(5)]
        public int complete;
        [ProtoMember(6)]
        public int refresh;
        [ProtoMember(7)]
        public int refreshcd;
    }
}
