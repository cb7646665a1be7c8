/*
 * Protobuf contract with the pos_id, rank_id, active and load integers, item_key, item_type and
 * item_num, and a HeroOneResponce at tag 8.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class RankPutonitemResponce
    {
        [ProtoMember(1)]
        public int pos_id;
        [ProtoMember(2)]
        public int rank_id;
        [ProtoMember(3)]
        public int active;
        [ProtoMember(4)]
        public int load;
        /// <summary>
        /// item_key is the only string field here, and every other scalar is an int.
        /// </summary>
        [ProtoMember(5)]
        public string item_key;
        [ProtoMember(6)]
        public int item_type;
        [ProtoMember(7)]
        public int item_num;
        [ProtoMember(8)]
        public HeroOneResponce hero;
    }
}
