/*
 * A ResponceBase reply that spells out a hero's state field by field. Tags 1 to 15 are identical
 * to HeroStarupResponce, which adds replace_item at tag 16.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class HeroLevelupResponce : ResponceBase
    {
        /// <summary>
        /// The hero data is laid out flat here instead of being nested in a HeroOneResponce, so it
        /// does not follow changes to that type.
        /// </summary>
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
        /// The lists at tags 10, 11, 13 and 14 decode as null when the sender wrote no entries for
        /// them.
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
    }
}
