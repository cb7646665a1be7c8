/*
 * Ranking replies encoded by protobuf-net, each pairing a ranked list at tag 1 with one separate
 * entry at tag 2. The guild and raid boss PvP replies share the RankingGuild entry type.
 */
using System.Collections.Generic;

using ProtoBuf;



namespace CommandDataObjects
{
    [ProtoContract]
    public class RankingPvpResponce
    {
        [ProtoMember(1)]
        public List<RankingPvp> rankinglist;

        /// <summary>
        /// Nested message that decodes as null when not written, so a reader must handle a missing
        /// entry.
        /// </summary>
        [ProtoMember(2)]
        public RankingPvp myranking;

    }

    [ProtoContract]
    public class RankingCeResponce
    {
        [ProtoMember(1)]
        public List<RankingCe> rankinglist;

        [ProtoMember(2)]
        public RankingCe myranking;
    }

    [ProtoContract]
    public class RankingGuildResponce
    {
        [ProtoMember(1)]
        public List<RankingGuild> rankinglist;

        [ProtoMember(2)]
        public RankingGuild myranking;
    }

    /// <summary>
    /// Uses RankingGuild for both fields, so its rows have the same shape as those in
    /// RankingGuildResponce.
    /// </summary>
    [ProtoContract]
    public class RankingRaidbosspvpResponce
    {
        [ProtoMember(1)]
        public List<RankingGuild> rankinglist;

        [ProtoMember(2)]
        public RankingGuild myranking;
    }
}
