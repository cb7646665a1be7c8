/*
 * Response messages for the activity commands, serialized with protobuf-net, where each
 * [ProtoMember] number is the field's tag on the wire and must match the peer that reads it. Some
 * classes declare their own [ProtoContract], while the reward-granting ones derive from
 * ResponceBase instead. Activity state travels as one string in active_list beside the typed data.
 * The two reward-granting responses use the same tags, names and types from 1 to 11, so one field
 * mapping decodes both.
 */
using System.Collections.Generic;

using ProtoBuf;

namespace CommandDataObjects
{
    /// <summary>
    /// Same tags and types as ActiveGetsomeResponce, so one reader decodes either.
    /// </summary>
    [ProtoContract]
    public class ActiveGetallResponce
    {
        /// <summary>
        /// A null list and an empty list both write no bytes, so after decoding this may be null
        /// rather than empty.
        /// </summary>
        [ProtoMember(1)]
        public List<ActiveInfo> actives;

        /// <summary>
        /// The activity list as a single string next to the typed actives; nothing in this class
        /// ties the two together.
        /// </summary>
        [ProtoMember(2)]
        public string active_list;
    }

    [ProtoContract]
    public class ActiveGetsomeResponce
    {
        [ProtoMember(1)]
        public List<ActiveInfo> actives;

        [ProtoMember(2)]
        public string active_list;
    }

    [ProtoContract]
    public class ActivePlayerewardResponce
    {
        /// <summary>
        /// The award arrives as one string here, not as the separate count and list fields the
        /// other reward responses use.
        /// </summary>
        [ProtoMember(1)]
        public string json_award;

        [ProtoMember(2)]
        public string active_list;
    }

    /// <summary>
    /// Derives from ResponceBase with no [ProtoContract] of its own; tags 2 to 11 hold the granted
    /// amounts and lists, matching ActiveMonthsignResponce in number, name and type.
    /// </summary>
    public class ActiveGetawardResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string active_list;

        // 奖励的物品信息
        [ProtoMember(2)]
        public int coin;

        [ProtoMember(3)]
        public int badge;

        [ProtoMember(4)]
        public int skillpoint;

        [ProtoMember(5)]
        public int jewel;

        [ProtoMember(6)]
        public int ap;

        [ProtoMember(7)]
        public int gold;

        [ProtoMember(8)]
        public int sula_coin;

        /// <summary>
        /// Items, heroes and equipment each have their own repeated field; a kind with nothing
        /// granted arrives as an empty or null list.
        /// </summary>
        [ProtoMember(9)]
        public List<PveGetItem> itemlist;

        // 获得英雄
        [ProtoMember(10)]
        public List<PveGetHero> herolist;

        // 获得装备
        [ProtoMember(11)]
        public List<PveGetEqp> eqplist;
    }

    [ProtoContract]
    public class ActiveGetconditionsumResponce
    {
        [ProtoMember(1)]
        public List<ActiveConditionSum> sumlist;
    }

    [ProtoContract]
    public class ActiveGetconditiontextResponce
    {
        [ProtoMember(1)]
        public List<ActiveConditionText> textlist;
    }

    [ProtoContract]
    public class ActiveSdkpayfundResponce
    {
        /// <summary>
        /// The order id is the only field; no reward data travels in this reply.
        /// </summary>
        [ProtoMember(1)]
        public string orderid;
    }

    /// <summary>
    /// Empty contract: it encodes to zero bytes, so the reply carries no data.
    /// </summary>
    [ProtoContract]
    public class ActiveTestpayfundResponce
    {
    }

    /// <summary>
    /// Tags 1 to 11 match ActiveGetawardResponce in name and type, so the same field mapping reads
    /// either reply.
    /// </summary>
    public class ActiveMonthsignResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string active_list;
        
        [ProtoMember(2)]
        public int coin;
        
        [ProtoMember(3)]
        public int badge;
        
        [ProtoMember(4)]
        public int skillpoint;
        
        [ProtoMember(5)]
        public int jewel;
        
        [ProtoMember(6)]
        public int ap;
        
        [ProtoMember(7)]
        public int gold;
        
        [ProtoMember(8)]
        public int sula_coin;
        
        [ProtoMember(9)]
        public List<PveGetItem> itemlist;
        
        [ProtoMember(10)]
        public List<PveGetHero> herolist;
        
        [ProtoMember(11)]
        public List<PveGetEqp> eqplist;
    }
}
