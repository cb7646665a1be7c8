/*
 * Protobuf contract with the full guild view. Tags 1 to 19 match GuildExtralevelupResponce, and
 * tags 20 to 24 add the member list, two raid boss open times, and the guild mail title and
 * content length limits.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildInfoResponce
    {
        /// <summary>
        /// Protobuf identifies each field by its ProtoMember number, not by its name, so
        /// renumbering or reusing a tag breaks decoding on the other side.
        /// </summary>
        [ProtoMember(1)]
        public int guildid;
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
        [ProtoMember(19)]
        public List<Activebox> activeboxs;
        /// <summary>
        /// When the sender had no members to write, members comes back null after decoding rather
        /// than as an empty list.
        /// </summary>
        [ProtoMember(20)]
        public List<Member> members;
        [ProtoMember(21)]
        public int raidboss_open_time;
        [ProtoMember(22)]
        public int raidboss_pvp_open_time;
        /// <summary>
        /// Both limits are plain ints sent to the reader, and nothing in this class enforces a
        /// length itself.
        /// </summary>
        [ProtoMember(23)]
        public int guild_mail_title_length_limit;
        [ProtoMember(24)]
        public int guild_mail_content_length_limit;
    }
}
