/*
 * Protobuf contract with the same ten names, types and tags as PvpLevelupmatchResponce: a match
 * int, a player's id, name, icon and lv, two HeroOneResponce lists, two counts and random_number.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PvpNormalmatchResponce
    {
        [ProtoMember(1)]
        public int match;
        [ProtoMember(2)]
        public int playerid;
        [ProtoMember(3)]
        public string playername;
        [ProtoMember(4)]
        public string iconid;
        [ProtoMember(5)]
        public int lv;
        [ProtoMember(6)]
        public List<HeroOneResponce> formation;
        [ProtoMember(7)]
        public List<HeroOneResponce> bond_heros;
        [ProtoMember(8)]
        public int freecount;
        [ProtoMember(9)]
        public int buycount;
        /// <summary>
        /// Nothing in code ties this class to PvpLevelupmatchResponce, so the identical layout is
        /// kept only by hand.
        /// </summary>
        [ProtoMember(10)]
        public int random_number;
    }
}
