/*
 * Protobuf messages for the Sula and tower features and two stage or ranking records. SulaOpen,
 * derived from ResponceBase, returns SulaOneMap entries with reset counts, a reset cooldown, a
 * coin total and formation_ids. TowerInfo embeds lists of PointOne, DefendOne and OneBranch, each
 * OneBranch holding OneTech entries, plus two KingData values. SearchOne reuses OneBranch for its
 * tech_data. LegendCard groups LegendStage entries under a card_key, and PveRankOne lists
 * OneRankHero entries.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class SulaOpen : ResponceBase
    {
        /// <summary>
        /// maps has no initializer, so it is null until assigned or filled during deserialization.
        /// </summary>
        [ProtoMember(1)]
        public List<SulaOneMap> maps;                   //Map Data
        [ProtoMember(2)]
        public int reset_max_tms;                       //The limit number of SweepWar reset.
        [ProtoMember(3)]
        public int reset_tms;                           //Number of remaining SweepWar sweep
        [ProtoMember(4)]
        public int reset_cd;                            //The rest time of SweepWar reset
        [ProtoMember(5)]
        public int sula_coin;                           //The number of SweepWar currency that owned
        /// <summary>
        /// formation_ids is a single string rather than a repeated field, so the format of the ids
        /// inside it is fixed only by the code that writes and reads it.
        /// </summary>
        [ProtoMember(6)]
        public string formation_ids;

    }

    [ProtoContract]
    public class SulaOneMap
    {
        [ProtoMember(1)]
        public int mapid;                       //Map id.
        [ProtoMember(2)]
        public int stageid;                     //Stage id
        [ProtoMember(3)]
        public int status;                      //Status 0 normal, 2 reset complete . 3 wait to resetng , 4 can nolog attack, 5 jiezhan zizhu, 6 jiezhan fangzhu
        [ProtoMember(4)]
        public int heroid;                      // Leading herio
        [ProtoMember(5)]
        public int livecd;                      //Remaining time of death
        [ProtoMember(6)]
        public int reset_before_status;         //Status before reset


    }

    [ProtoContract]
    public class TowerInfo
    {
        /// <summary>
        /// tower_lv, material_type and material_num also appear in SearchOne at tags 4, 5 and 6,
        /// but here they sit at tags 1, 2 and 10. The two messages therefore cannot be decoded as
        /// each other.
        /// </summary>
        [ProtoMember(1)]
        public int tower_lv;
        [ProtoMember(2)]
        public int material_type;
        [ProtoMember(3)]
        public int saved;
        [ProtoMember(4)]
        public int towerleague_coin;
        [ProtoMember(5)]
        public List<PointOne> point_list;
        [ProtoMember(6)]
        public List<DefendOne> defend_list;
        [ProtoMember(7)]
        public int fighting_tms;
        [ProtoMember(8)]
        public int status;
        [ProtoMember(9)]
        public int gain_tm;
        [ProtoMember(10)]
        public int material_num;
        [ProtoMember(11)]
        public List<OneBranch> tech_data;
        [ProtoMember(12)]
        public int have_box;
        [ProtoMember(13)]
        public int boxid;
        [ProtoMember(14)]
        public int box_cd;
        /// <summary>
        /// Tags 16 and 17 need a two-byte key on the wire. The key is tag times 8 plus the wire
        /// type, so for attack_king it is 16 × 8 + 2 = 130, above the one-byte limit of 127. Tags 1
        /// to 15 fit in one byte.
        /// </summary>
        [ProtoMember(15)]
        public KingData attack_king;
        [ProtoMember(16)]
        public KingData defend_king;
        [ProtoMember(17)]
        public int material_change_cd;
    }

    [ProtoContract]
    public class KingData
    {
        [ProtoMember(1)]
        public int heroid;
        /// <summary>
        /// card_key is a string here, in OneRankHero and in LegendCard, but an int in DemonHeroOne
        /// and AccumulateOne, so keys need conversion to pass between those types.
        /// </summary>
        [ProtoMember(2)]
        public string card_key;
        [ProtoMember(3)]
        public int ce;
        [ProtoMember(4)]
        public int change_cd;
    }

    [ProtoContract]
    public class OneBranch
    {
        [ProtoMember(1)]
        public int branchid;
        /// <summary>
        /// techinfo nests OneTech entries, so tech levels sit two lists deep: TowerInfo.tech_data
        /// holds branches, and each branch holds its techs.
        /// </summary>
        [ProtoMember(2)]
        public List<OneTech> techinfo;
    }

    [ProtoContract]
    public class OneTech
    {
        [ProtoMember(1)]
        public int techid;
        [ProtoMember(2)]
        public int lv;
    }

    [ProtoContract]
    public class PointOne
    {
        [ProtoMember(1)]
        public int id;
        /// <summary>
        /// heroid_list and card_key_list are plain strings, not repeated fields, so splitting them
        /// into separate ids is left to the code that uses them.
        /// </summary>
        [ProtoMember(2)]
        public string heroid_list;
        [ProtoMember(3)]
        public string card_key_list;
        [ProtoMember(4)]
        public int ce;
        [ProtoMember(5)]
        public int box;
    }

    [ProtoContract]
    public class DefendOne
    {
        [ProtoMember(1)]
        public int win;
        [ProtoMember(2)]
        public string keyid;
        [ProtoMember(3)]
        public string playername;
        [ProtoMember(4)]
        public int lose;
        [ProtoMember(5)]
        public int time;
        /// <summary>
        /// material_key is an int while keyid at tag 2 is a string, so the two keys are not
        /// interchangeable.
        /// </summary>
        [ProtoMember(6)]
        public int material_key;
    }

    [ProtoContract]
    public class SearchOne
    {
        [ProtoMember(1)]
        public int playerid;
        [ProtoMember(2)]
        public string keyid;
        [ProtoMember(3)]
        public string playername;
        [ProtoMember(4)]
        public int tower_lv;
        [ProtoMember(5)]
        public int material_type;
        [ProtoMember(6)]
        public int material_num;
        /// <summary>
        /// tech_data reuses OneBranch, so any change to OneBranch or OneTech alters this message
        /// and TowerInfo alike.
        /// </summary>
        [ProtoMember(7)]
        public List<OneBranch> tech_data;
    }

    [ProtoContract]
    public class LegendCard
    {
        [ProtoMember(1)]
        public string card_key;
        /// <summary>
        /// list has no initializer. Each LegendStage keeps story, battle and award as separate ints
        /// for one stageid.
        /// </summary>
        [ProtoMember(2)]
        public List<LegendStage> list;
    }

    [ProtoContract]
    public class LegendStage
    {
        [ProtoMember(1)]
        public int stageid;
        [ProtoMember(2)]
        public int story;
        [ProtoMember(3)]
        public int battle;
        [ProtoMember(4)]
        public int award;

    }

    [ProtoContract]
    public class PveRankOne
    {
        [ProtoMember(1)] 
        public string playername;
        [ProtoMember(2)] 
        public string iconid;
        [ProtoMember(3)] 
        public int lv;
        /// <summary>
        /// rank_formation and rank_formation_ce are sent separately; nothing here derives the total
        /// from the listed OneRankHero ce values.
        /// </summary>
        [ProtoMember(4)] 
        public List<OneRankHero> rank_formation;
        [ProtoMember(5)] 
        public int rank_formation_ce;
        /// <summary>
        /// passtm is a string while createtm is an int, so the two times are not stored in the same
        /// form.
        /// </summary>
        [ProtoMember(6)] 
        public string passtm;
        [ProtoMember(7)] 
        public int createtm;
        
    }

    [ProtoContract]
    public class OneRankHero
    {
        [ProtoMember(1)] 
        public string card_key;
        [ProtoMember(2)] 
        public int lv;
        [ProtoMember(3)] 
        public int star;
        [ProtoMember(4)] 
        public int ce;
    }

}
