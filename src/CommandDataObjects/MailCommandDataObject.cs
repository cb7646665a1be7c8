/*
 * Response messages for the mail commands, encoded by protobuf-net by tag number. Single-mail
 * replies report one mail id as an int, bulk replies a repeated list of ids, and both take-mail
 * replies carry a money total and a goods total.
 */
using System.Collections.Generic;

using ProtoBuf;


namespace CommandDataObjects
{
    [ProtoContract]
    public class MailOpenResponce
    {
        [ProtoMember(1)]
        public List<MailOne> mails;

    }

    [ProtoContract]
    public class MailShowResponce
    {
        [ProtoMember(1)]
        public int mailid;

        [ProtoMember(2)]
        public int read;

    }

    [ProtoContract]
    public class MailDelallreadResponce
    {
        /// <summary>
        /// Ids reported by the bulk delete; with none, the list writes no bytes and may decode as
        /// null.
        /// </summary>
        [ProtoMember(1)]
        public List<int> mailids;

    }

    /// <summary>
    /// Money and goods sit at tags 2 and 3 here because tag 1 holds the id list, while
    /// MailTakenoneResponce has them at 1 and 2, so the two take replies do not share a layout.
    /// </summary>
    public class MailTakenallResponce : ResponceBase
    {
        [ProtoMember(1)]
        public List<int> mailids;

        // 获得金钱统计
        [ProtoMember(2)]
        public MailMoney money;

        // 获得物品统计
        [ProtoMember(3)]
        public MailTakenGoods goods;

    }

    public class MailTakenoneResponce : ResponceBase
    {
        // 获得金钱统计
        [ProtoMember(1)]
        public MailMoney money;

        // 获得物品统计
        [ProtoMember(2)]
        public MailTakenGoods goods;

    }

    [ProtoContract]
    public class MailDeloneResponce
    {
        [ProtoMember(1)]
        public int mailid;

    }

    [ProtoContract]
    public class MailSendResponce
    {
        [ProtoMember(1)]
        public int mailid;

    }

}
