/*
 * Protobuf messages for friend data. FriendRefreshPlayerOne, FriendApplyOne and FriendOne share
 * the same first six tags and types: player id, name, icon, level, captain hero and lastoptm. They
 * differ only in what follows: apply_tm for an application, and visit_tm and gain_status for a
 * friend. Friendinfo wraps a list of FriendOne together with a list of hero ids.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class FriendRefreshPlayerOne
    {
        [ProtoMember(1)]
        public int playerid;
        [ProtoMember(2)]
        public string playername;
        [ProtoMember(3)]
        public string iconid;
        [ProtoMember(4)]
        public int lv;
        /// <summary>
        /// HeroOneResponce is written as an embedded message under tag 5, and the field is left
        /// null when the bytes omit it.
        /// </summary>
        [ProtoMember(5)]
        public HeroOneResponce captain_heroinfo;
        [ProtoMember(6)]
        public int lastoptm;
    }

    [ProtoContract]
    public class FriendApplyOne
    {
        [ProtoMember(1)]
        public int playerid;
        [ProtoMember(2)]
        public string playername;
        [ProtoMember(3)]
        public string iconid;
        [ProtoMember(4)]
        public int lv;
        [ProtoMember(5)]
        public HeroOneResponce captain_heroinfo;
        [ProtoMember(6)]
        public int lastoptm;
        /// <summary>
        /// Tags 1 to 6 match FriendRefreshPlayerOne, so bytes of one decode as the other, and
        /// protobuf-net skips a tag such as 7 that the reading type does not declare.
        /// </summary>
        [ProtoMember(7)]
        public int apply_tm;
    }

    [ProtoContract]
    public class FriendOne
    {
        [ProtoMember(1)]
        public int playerid;
        [ProtoMember(2)]
        public string playername;
        [ProtoMember(3)]
        public string iconid;
        [ProtoMember(4)]
        public int lv;
        [ProtoMember(5)]
        public HeroOneResponce captain_heroinfo;
        [ProtoMember(6)]
        public int lastoptm;
        [ProtoMember(7)]
        public int visit_tm;
        [ProtoMember(8)]
        public int gain_status;
        
    }

    [ProtoContract]
    public class Friendinfo
    {
        [ProtoMember(1)]
        public List<FriendOne> friends;
        /// <summary>
        /// today_used_heroid is a repeated int with no initializer, so it stays null until assigned
        /// or filled.
        /// </summary>
        [ProtoMember(2)]
        public List<int> today_used_heroid;
    }
}
