/*
 * A ResponceBase reply that holds a hero's flat state at tags 1 to 15, in the same layout as
 * HeroLevelupResponce, plus one ItemOne at tag 16.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class HeroStarupResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int heroid;
        [ProtoMember(2)]
        public string card_key;
        [ProtoMember(3)]
        public string class_key;
        [ProtoMember(4)]
        public int star;
        [ProtoMember(5)]
        public int lv;
        [ProtoMember(6)]
        public int exp;
        [ProtoMember(7)]
        public int eatexp;
        [ProtoMember(8)]
        public int locked;
        [ProtoMember(9)]
        public int ce;
        /// <summary>
        /// protobuf-net does not write empty lists, so they arrive as null.
        /// </summary>
        [ProtoMember(10)]
        public List<Equip> equips;
        [ProtoMember(11)]
        public List<Skill> skills;
        [ProtoMember(12)]
        public int rank_lv;
        [ProtoMember(13)]
        public List<Rank> ranks;
        [ProtoMember(14)]
        public List<GemOne> gems;
        [ProtoMember(15)]
        public int skin_id;
        /// <summary>
        /// replace_item is the only field beyond the HeroLevelupResponce layout, and it stays null
        /// when the sender omits it.
        /// </summary>
        [ProtoMember(16)]
        public ItemOne replace_item;
    }
}
