/*
 * Declares several independent protobuf message types. DemonOne describes a target's map, type,
 * stage, blood values and timing. DemonPlayerInfo and DemonPlayerBase carry player ranking rows,
 * and DemonPlayerBase also holds a max_formation list of DemonHeroOne. AccumulateOne,
 * SakuraChallengeOne, GiftInfo, PlayerGiftInfo and QuestionPlayerInfo are standalone records. Of
 * these types, only DemonPlayerBase nests another type from this file.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class DemonHeroOne
    {
        [ProtoMember(1)] //card_key
        public int card_key;
        [ProtoMember(2)] //star
        public int star;
        [ProtoMember(3)] //lv
        public int lv;
        [ProtoMember(4)] //ce
        public int ce;
    }

    [ProtoContract]
    public class DemonOne
    {
        [ProtoMember(1)] //mapid
        public int mapid;
        [ProtoMember(2)] //typeid
        public int typeid;
        [ProtoMember(3)] //stageid
        public int stageid;
        /// <summary>
        /// blood and left_blood are strings, not ints, so they can hold values a 32-bit int could
        /// not. Comparing or subtracting them requires parsing first.
        /// </summary>
        [ProtoMember(4)] //blood
        public string blood;
        [ProtoMember(5)] //left_blood
        public string left_blood;
        [ProtoMember(6)] //start_time
        public int start_time;
        [ProtoMember(7)] //invincible_time
        public int invincible_time;
    }

    [ProtoContract]
    public class DemonPlayerInfo
    {
        [ProtoMember(1)] //playerid
        public int playerid;
        [ProtoMember(2)] //playername
        public string playername;
        [ProtoMember(3)] //lv
        public int lv;
        /// <summary>
        /// dps is a string while lv and rank are ints, the same split DemonPlayerBase uses for dps
        /// and max_dps.
        /// </summary>
        [ProtoMember(4)] //dps
        public string dps;
        [ProtoMember(5)] //rank
        public int rank;
    }

    [ProtoContract]
    public class DemonPlayerBase
    {
        [ProtoMember(1)] //iconid
        public string iconid;
        [ProtoMember(2)] //playername
        public string playername;
        [ProtoMember(3)] //lv
        public int lv;
        [ProtoMember(4)] //max_dps
        public string max_dps;
        /// <summary>
        /// max_formation has no initializer, so it is null until assigned or filled during
        /// deserialization. Each entry names a hero by an int card_key, whereas OneRankHero and
        /// KingData in Sula.cs use a string card_key.
        /// </summary>
        [ProtoMember(5)] //max_formation
        public List<DemonHeroOne> max_formation;
        /// <summary>
        /// Tags 6 and 7 carry dps and rank, which DemonPlayerInfo places at tags 4 and 5, so the
        /// same values sit under different numbers in the two messages.
        /// </summary>
        [ProtoMember(6)] //dps
        public string dps;
        [ProtoMember(7)] //rank
        public int rank;

    }

    [ProtoContract]
    public class AccumulateOne
    {
        [ProtoMember(1)] //card_key
        public int card_key;
        [ProtoMember(2)] //base_score
        public int base_score;
        [ProtoMember(3)] //accumulate
        public int accumulate;
    }


    [ProtoContract]
    public class SakuraChallengeOne
    {
        [ProtoMember(1)] //stageid
        public int stageid;
        [ProtoMember(2)] //status
        public int status;
    }    



    [ProtoContract]
    public class GiftInfo
    {
        [ProtoMember(1)]               //id      
        public int id;
        /// <summary>
        /// gift_id is a string while id is an int. PlayerGiftInfo declares both under the same tags
        /// 1 and 2 with the same types.
        /// </summary>
        [ProtoMember(2)]               //gift_id  
        public string gift_id;
        [ProtoMember(3)]               //gift_name 
        public string gift_name;
        [ProtoMember(4)]               //gift_order
        public int gift_order;
        [ProtoMember(5)]               //icon
        public string icon;
        [ProtoMember(6)]               //json_info
        public string json_info;
        [ProtoMember(7)]               //start_time
        public int start_time;
        [ProtoMember(8)]               //end_time
        public int end_time;
        [ProtoMember(9)]               //exist
        public int exist;
    }

    [ProtoContract]
    public class PlayerGiftInfo
    {
        [ProtoMember(1)]               //id      
        public int id;
        [ProtoMember(2)]               //gift_id  
        public string gift_id;
        [ProtoMember(3)]               //count
        public int count;
        [ProtoMember(4)]               //time
        public int time;
    }

    [ProtoContract]
    public class QuestionPlayerInfo
    {
        [ProtoMember(1)]               //playername      
        public string playername;
        /// <summary>
        /// score is a string, unlike rank, so ordering by score needs numeric parsing: compared as
        /// text, "9" sorts after "10".
        /// </summary>
        [ProtoMember(2)]               //score  
        public string score;
        [ProtoMember(3)]               //rank 
        public int rank;
    }
}
