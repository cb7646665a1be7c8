/*
 * A ResponceBase reply with the unlock, mapid, starnum and stageid integers, StageInfo and BoxInfo
 * lists, a challenged integer, and a SakuraChallengeOne list at tag 8.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class PveShowmapResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int unlock;
        [ProtoMember(2)]
        public int mapid;
        [ProtoMember(3)]
        public int starnum;
        [ProtoMember(4)]
        public int stageid;
        [ProtoMember(5)]
        public List<StageInfo> stagelist;
        [ProtoMember(6)]
        public List<BoxInfo> boxlist;
        [ProtoMember(7)]
        public int challenged;
        /// <summary>
        /// A null or empty sakura_challenge list writes nothing and decodes as null.
        /// </summary>
        [ProtoMember(8)]
        public List<SakuraChallengeOne> sakura_challenge;
    }
}
