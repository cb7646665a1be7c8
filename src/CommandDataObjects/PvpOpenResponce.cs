/*
 * A ResponceBase reply with eighteen fields: keyid, score, badge and skillpoint, a HeroOneResponce
 * formation with its ce, purchase counters, levelup progress with a String log, HistoryOne and
 * RankOne lists, rank_sn, pvp_resettm and total_pvp_count.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PvpOpenResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string keyid;
        [ProtoMember(2)]
        public int score;
        [ProtoMember(3)]
        public int badge;
        [ProtoMember(4)]
        public int skillpoint;
        [ProtoMember(5)]
        public List<HeroOneResponce> formation;
        [ProtoMember(6)]
        public int ce;
        /// <summary>
        /// freecount, buytmsday and buycount use tags 7 to 9 here, but tags 3, 1 and 2 in
        /// PvpBuymatchtmsResponce.
        /// </summary>
        [ProtoMember(7)]
        public int freecount;
        [ProtoMember(8)]
        public int buytmsday;
        [ProtoMember(9)]
        public int buycount;
        [ProtoMember(10)]
        public int levelup;
        [ProtoMember(11)]
        public int levelupcount;
        [ProtoMember(12)]
        public int levelupwincount;
        /// <summary>
        /// List&lt;String&gt; is the same as List&lt;string&gt;, and a null or empty log writes
        /// nothing for tag 13.
        /// </summary>
        [ProtoMember(13)]
        public List<String> leveluplog;
        [ProtoMember(14)]
        public List<HistoryOne> history;
        [ProtoMember(15)]
        public List<RankOne> rank;
        [ProtoMember(16)]
        public int rank_sn;
        [ProtoMember(17)]
        public int pvp_resettm;
        [ProtoMember(18)]
        public int total_pvp_count;
    }
}
