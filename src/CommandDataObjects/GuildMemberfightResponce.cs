/*
 * Protobuf contract that describes a player by name, icon and lv, with two HeroOneResponce lists
 * at tags 4 and 5 for formation and bond_heros.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildMemberfightResponce
    {
        [ProtoMember(1)]
        public string playername;
        [ProtoMember(2)]
        public string iconid;
        [ProtoMember(3)]
        public int lv;
        [ProtoMember(4)]
        public List<HeroOneResponce> formation;
        [ProtoMember(5)]
        public List<HeroOneResponce> bond_heros;
    }
}
