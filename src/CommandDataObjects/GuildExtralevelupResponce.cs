/*
 * A ResponceBase reply with guild details. Its tags 1 to 19 repeat GuildInfoResponce exactly in
 * name, type and order, though nothing in code ties the two layouts together, so they stay aligned
 * only by hand.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class GuildExtralevelupResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int guildid;
        /// <summary>
        /// A null string is not written on the wire, so it arrives as null, not as an empty string.
        /// </summary>
        [ProtoMember(2)]
        public string name;
        [ProtoMember(3)]
        public int lv;
        [ProtoMember(4)]
        public int membernum;
        [ProtoMember(5)]
        public int maxnum;
        [ProtoMember(6)]
        public string logoid;
        [ProtoMember(7)]
        public int autojoin;
        [ProtoMember(8)]
        public int joinlv;
        [ProtoMember(9)]
        public int totalranking;
        [ProtoMember(10)]
        public int battleranking;
        [ProtoMember(11)]
        public string presidentname;
        [ProtoMember(12)]
        public int extralv;
        [ProtoMember(13)]
        public string notice;
        [ProtoMember(14)]
        public int exp;
        [ProtoMember(15)]
        public int activepoint;
        [ProtoMember(16)]
        public int activelv;
        [ProtoMember(17)]
        public int myguildrole;
        [ProtoMember(18)]
        public int mycoin;
        /// <summary>
        /// Tag 19 is a repeated field, and protobuf-net writes nothing for an empty or null list,
        /// so a reader can see null here.
        /// </summary>
        [ProtoMember(19)]
        public List<Activebox> activeboxs;
    }
}
