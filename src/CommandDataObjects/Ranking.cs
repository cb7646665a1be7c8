/*
 * Three protobuf row types for leaderboards. RankingPvp and RankingCe share tags 1 to 5 (sn,
 * player id, name, icon, level) and differ only at tag 6, score versus ce. RankingGuild describes
 * a guild row with level, member counts and activepoint.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class RankingPvp
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public int playerid;
        [ProtoMember(3)]
        public string playername;
        [ProtoMember(4)]
        public string iconid;
        [ProtoMember(5)]
        public int lv;
        /// <summary>
        /// Tag 6 is an int in both player rows and the wire carries no field names, so a RankingCe
        /// message decodes as RankingPvp with ce landing in score.
        /// </summary>
        [ProtoMember(6)]
        public int score;
    }

    [ProtoContract]
    public class RankingCe
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public int playerid;
        [ProtoMember(3)]
        public string playername;
        [ProtoMember(4)]
        public string iconid;
        [ProtoMember(5)]
        public int lv;
        [ProtoMember(6)]
        public int ce;
    }

    [ProtoContract]
    public class RankingGuild
    {
        [ProtoMember(1)]
        public int sn;
        [ProtoMember(2)]
        public int guildid;
        [ProtoMember(3)]
        public string guildname;
        [ProtoMember(4)]
        public int guildlv;
        /// <summary>
        /// member and maxmember are separate ints, and nothing in this type keeps member at or
        /// below maxmember.
        /// </summary>
        [ProtoMember(5)]
        public int member;
        [ProtoMember(6)]
        public int maxmember;
        [ProtoMember(7)]
        public int activepoint;
    }

}
