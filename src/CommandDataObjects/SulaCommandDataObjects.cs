/*
 * Replies for the sula commands, encoded by protobuf-net by tag number. Open and reset return the
 * same map list, reset counters, coin balance and formation_ids string, and the formation reply
 * returns that string alone. Battle replies hand back a random_number, while the result and
 * sweeping replies report granted coin, gold, exp and item, hero and equipment lists. The af
 * replies track floors and stages and reuse that reward shape at shifted tags.
 */
using System.Collections.Generic;

using ProtoBuf;

namespace CommandDataObjects
{
    public class SulaOpenResponce : ResponceBase
    {
        // 地图列表
        [ProtoMember(1)]
        public List<SulaOneMap> maps;

        /// <summary>
        /// reset_max_tms and reset_tms are separate ints at tags 2 and 3; this class does not check
        /// one against the other.
        /// </summary>
        [ProtoMember(2)]
        public int reset_max_tms;

        [ProtoMember(3)]
        public int reset_tms;

        [ProtoMember(4)]
        public int reset_cd;

        [ProtoMember(5)]
        public int sula_coin;

        /// <summary>
        /// One string, also returned alone at tag 1 by SulaFormationResponce.
        /// </summary>
        [ProtoMember(6)]
        public string formation_ids;
    }

    [ProtoContract]
    public class SulaFormationResponce
    {
        [ProtoMember(1)]
        public string formation_ids;
    }

    /// <summary>
    /// Carries only random_number; the reward fields are in SulaFightingresultResponce.
    /// </summary>
    [ProtoContract]
    public class SulaFightingResponce
    {
        [ProtoMember(1)]
        public int random_number;
    }

    public class SulaFightingresultResponce : ResponceBase
    {
        /// <summary>
        /// An int code; this class defines no values for it.
        /// </summary>
        [ProtoMember(1)]
        public int status;

        // 奖励的徽章数量
        [ProtoMember(2)]
        public int sula_coin;

        // 奖励的金币数量
        [ProtoMember(3)]
        public int gold;

        // 奖励的经验数量
        [ProtoMember(4)]
        public int exp;

        // 获得的物品信息
        [ProtoMember(5)]
        public List<PveGetItem> itemlist;

        // 获得英雄
        [ProtoMember(6)]
        public List<PveGetHero> herolist;

        // 获得装备
        [ProtoMember(7)]
        public List<PveGetEqp> eqplist;
    }

    /// <summary>
    /// SulaLiveResponce, SulaUnliveResponce and the first three tags of SulaGetawardResponce share
    /// status, heroid and livecd at tags 1 to 3.
    /// </summary>
    [ProtoContract]
    public class SulaLiveResponce
    {
        [ProtoMember(1)]
        public int status;

        [ProtoMember(2)]
        public int heroid;

        [ProtoMember(3)]
        public int livecd;
    }

    [ProtoContract]
    public class SulaUnliveResponce
    {
        [ProtoMember(1)]
        public int status;

        [ProtoMember(2)]
        public int heroid;

        [ProtoMember(3)]
        public int livecd;
    }

    /// <summary>
    /// gold and sula_coin sit at tags 1 and 2 here, while SulaFightingresultResponce has sula_coin
    /// at 2 and gold at 3.
    /// </summary>
    [ProtoContract]
    public class SulaAwardinfoResponce
    {
        [ProtoMember(1)]
        public int gold;

        [ProtoMember(2)]
        public int sula_coin;
    }

    /// <summary>
    /// Adds sula_coin at tag 4 after the three fields it shares with SulaLiveResponce.
    /// </summary>
    public class SulaGetawardResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int status;

        [ProtoMember(2)]
        public int heroid;

        [ProtoMember(3)]
        public int livecd;

        [ProtoMember(4)]
        public int sula_coin;
    }

    public class SulaResetResponce : ResponceBase
    {
        // 地图列表
        [ProtoMember(1)]
        public List<SulaOneMap> maps;

        [ProtoMember(2)]
        public int reset_max_tms;

        [ProtoMember(3)]
        public int reset_tms;

        [ProtoMember(4)]
        public int reset_cd;

        [ProtoMember(5)]
        public int sula_coin;

        [ProtoMember(6)]
        public string formation_ids;
    }

    /// <summary>
    /// Joins the map list with one ItemOne at tag 2 and a full reward set; that single item is
    /// separate from itemlist at tag 6.
    /// </summary>
    public class SulaSweepingResponce : ResponceBase
    {
        // 地图列表
        [ProtoMember(1)]
        public List<SulaOneMap> maps;
        
        [ProtoMember(2)]
        public ItemOne item;

        [ProtoMember(3)]
        public int sula_coin;

        // 奖励的金币数量
        [ProtoMember(4)]
        public int gold;
        
        // 奖励的经验数量
        [ProtoMember(5)]
        public int exp;
        
        // 获得的物品信息
        [ProtoMember(6)]
        public List<PveGetItem> itemlist;

        // 获得英雄
        [ProtoMember(7)]
        public List<PveGetHero> herolist;
        
        // 获得装备
        [ProtoMember(8)]
        public List<PveGetEqp> eqplist;
    }

    /// <summary>
    /// current_floor is an int at tag 1, while hero_list and last_list are plain strings.
    /// </summary>
    [ProtoContract]
    public class SulaAflistResponce
    {
        [ProtoMember(1)]
        public int current_floor;

        [ProtoMember(2)]
        public string hero_list;

        [ProtoMember(3)]
        public string last_list;
    }

    /// <summary>
    /// random_number is at tag 4 here but at tag 1 in SulaFightingResponce, so the two do not share
    /// a layout.
    /// </summary>
    [ProtoContract]
    public class SulaAfbattleResponce
    {
        [ProtoMember(1)]
        public int floor;

        [ProtoMember(2)]
        public int typeid;

        [ProtoMember(3)]
        public int stageid;

        [ProtoMember(4)]
        public int random_number;
    }

    /// <summary>
    /// The same reward fields as SulaFightingresultResponce without status, so each tag is one
    /// lower here; for example gold is 2 instead of 3.
    /// </summary>
    public class SulaAfresultResponce : ResponceBase
    {
        [ProtoMember(1)]
        public int sula_coin;

        // 奖励的金币数量
        [ProtoMember(2)]
        public int gold;
        
        // 奖励的经验数量
        [ProtoMember(3)]
        public int exp;
        
        // 获得的物品信息
        [ProtoMember(4)]
        public List<PveGetItem> itemlist;

        // 获得英雄
        [ProtoMember(5)]
        public List<PveGetHero> herolist;
        
        // 获得装备
        [ProtoMember(6)]
        public List<PveGetEqp> eqplist;
    }
}
