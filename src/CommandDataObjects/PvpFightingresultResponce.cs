/*
 * A ResponceBase reply with keyid, score, badge, skillpoint and the levelup fields at tags 1 to 8,
 * plus an ItemOne list at tag 9.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PvpFightingresultResponce : ResponceBase
    {
        /// <summary>
        /// These fields share names with PvpOpenResponce but not all of their tags. For example,
        /// levelup is tag 5 here and tag 10 there.
        /// </summary>
        [ProtoMember(1)]
        public string keyid;
        [ProtoMember(2)]
        public int score;
        [ProtoMember(3)]
        public int badge;
        [ProtoMember(4)]
        public int skillpoint;
        [ProtoMember(5)]
        public int levelup;
        [ProtoMember(6)]
        public int levelupcount;
        [ProtoMember(7)]
        public int levelupwincount;
        [ProtoMember(8)]
        public List<String> leveluplog;
        [ProtoMember(9)]
        public List<ItemOne> items;
    }
}
