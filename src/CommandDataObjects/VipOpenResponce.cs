/*
 * A ResponceBase reply with vip and viptotalexp, monthcard_purchaseid, monthcard_leftday,
 * feed_list and over_20age at tags 1 to 6.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class VipOpenResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int vip;
        [ProtoMember(2)]
        public int viptotalexp;
        [ProtoMember(3)]
        public string monthcard_purchaseid;
        [ProtoMember(4)]
        public int monthcard_leftday;
        /// <summary>
        /// feed_list is a single string, not a list type.
        /// </summary>
        [ProtoMember(5)]
        public string feed_list;
        [ProtoMember(6)]
        public int over_20age;
    }
}
