/*
 * Protobuf contract that describes a player by id, name, icon, lv, ce, winrate and wincount, plus
 * a HeroOneResponce formation at tag 8.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PvpShowotherplayerResponce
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
        public int ce;
        /// <summary>
        /// winrate is an int, so it cannot carry a fraction.
        /// </summary>
        [ProtoMember(6)]
        public int winrate;
        [ProtoMember(7)]
        public int wincount;
        [ProtoMember(8)]
        public List<HeroOneResponce> formation;
    }
}
