/*
 * Payment and VIP replies encoded by protobuf-net by tag number. Three feed replies share one
 * five-field layout: VIP level, total exp, month card purchase id and days left, and a feed_list
 * string. The payment replies return only strings: an order id, a request parameter string, or a
 * set of prepay and signature values.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    /// <summary>
    /// VipFeedResponce, VipGooglefeedResponce and VipTestfeedResponce match tag for tag, so a
    /// change to one must go into all three for one reader to keep decoding them.
    /// </summary>
    public class VipFeedResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int vip;

        [ProtoMember(2)]
        public int viptotalexp;

        /// <summary>
        /// monthcard_purchaseid is a string, while monthcard_leftday is an int count.
        /// </summary>
        [ProtoMember(3)]
        public string monthcard_purchaseid;

        [ProtoMember(4)]
        public int monthcard_leftday;

        [ProtoMember(5)]
        public string feed_list;

    }

    public class VipGooglefeedResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int vip;

        [ProtoMember(2)]
        public int viptotalexp;

        [ProtoMember(3)]
        public string monthcard_purchaseid;

        [ProtoMember(4)]
        public int monthcard_leftday;

        [ProtoMember(5)]
        public string feed_list;

    }

    public class VipTestfeedResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int vip;

        [ProtoMember(2)]
        public int viptotalexp;

        [ProtoMember(3)]
        public string monthcard_purchaseid;

        [ProtoMember(4)]
        public int monthcard_leftday;

        [ProtoMember(5)]
        public string feed_list;

    }

    [ProtoContract]
    public class VipAlipayResponce
    {
        [ProtoMember(1)]
        public string request_params;

    }

    /// <summary>
    /// Every field here, timestamp included, is a string; none is parsed into a number.
    /// </summary>
    [ProtoContract]
    public class VipWeixinpayResponce
    {
        [ProtoMember(1)]
        public string appid;

        [ProtoMember(2)]
        public string partnerid;

        [ProtoMember(3)]
        public string prepayid;

        [ProtoMember(4)]
        public string noncestr;

        [ProtoMember(5)]
        public string package;

        [ProtoMember(6)]
        public string sign;

        [ProtoMember(7)]
        public string timestamp;

    }

    [ProtoContract]
    public class VipSdkpayResponce
    {
        [ProtoMember(1)]
        public string orderid;

    }

    /// <summary>
    /// Empty contract; it encodes to zero bytes.
    /// </summary>
    [ProtoContract]
    public class VipOverage20Responce
    {
    }

}
