/*
 * Response messages for the exchange commands, encoded by protobuf-net by tag number. The open,
 * refresh-card and buy-count replies carry the same five tags, so each returns the full exchange
 * state in one shape. The get-exchange reply instead returns the heroes and cards obtained.
 */
using System.Collections.Generic;

using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class ExchangeOpenResponce
    {
        [ProtoMember(1)]
        public string exchange_list;

        [ProtoMember(2)]
        public string have_list;

        /// <summary>
        /// Counters as ints; a value of 0 and an absent field both read back as 0.
        /// </summary>
        [ProtoMember(3)]
        public int refresh_tms;

        [ProtoMember(4)]
        public int buy_tms;

        [ProtoMember(5)]
        public int sys_refresh_cd;
    }

    [ProtoContract]
    public class ExchangeGetexchangeResponce
    {
        /// <summary>
        /// Heroes and simple cards are separate repeated fields, so a reply can fill either, both
        /// or neither.
        /// </summary>
        [ProtoMember(1)]
        public List<HeroOneResponce> heros;

        [ProtoMember(2)]
        public List<SimpleCard> cards;
    }

    /// <summary>
    /// Derives from ResponceBase rather than declaring [ProtoContract]; its fields match
    /// ExchangeOpenResponce tag for tag, as do those of ExchangeBuytmsResponce.
    /// </summary>
    public class ExchangeRefreshcardResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string exchange_list;

        [ProtoMember(2)]
        public string have_list;

        [ProtoMember(3)]
        public int refresh_tms;

        [ProtoMember(4)]
        public int buy_tms;

        [ProtoMember(5)]
        public int sys_refresh_cd;
    }

    public class ExchangeBuytmsResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string exchange_list;

        [ProtoMember(2)]
        public string have_list;

        [ProtoMember(3)]
        public int refresh_tms;

        [ProtoMember(4)]
        public int buy_tms;

        [ProtoMember(5)]
        public int sys_refresh_cd;
    }
}
