/*
 * Response messages for the raid boss commands and their PvP variant, encoded by protobuf-net by
 * tag number. Both info replies hold only an is_done int at tag 1. The award replies extend
 * ResponceBase with amounts and lists that differ between the two modes.
 */
using System.Collections.Generic;

using ProtoBuf;


namespace CommandDataObjects
{
    [ProtoContract]
    public class RaidbossInfoResponce
    {
        /// <summary>
        /// An int, not a bool; RaidbosspvpInfoResponce uses the same single-field layout.
        /// </summary>
        [ProtoMember(1)]
        public int is_done;

    }

    /// <summary>
    /// guildCoin is at tag 7 after the three lists, so a reader that knows only tags 1 to 6 skips
    /// it as an unknown field.
    /// </summary>
    public class RaidbossGetawardResponce : ResponceBase
    {
        // 通关星级
        [ProtoMember(1)]
        public int star;
        
        // 获得的金币数量
        [ProtoMember(2)]
        public int gold;

        // 获得的经验值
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
        
        //获得军团币
        [ProtoMember(7)]
        public int guildCoin;
    }


    [ProtoContract]
    public class RaidbosspvpInfoResponce
    {
        [ProtoMember(1)]
        public int is_done;

    }

    /// <summary>
    /// Carries no hero or equipment lists; items come at tag 5 here, not tag 4 as in
    /// RaidbossGetawardResponce.
    /// </summary>
    public class RaidbosspvpGetawardResponce : ResponceBase
    {
        // 获得的金币数量
        [ProtoMember(1)]
        public int gold;

        // 获得的军团贡献
        [ProtoMember(2)]
        public int contribution;

        // 获得的技能点
        [ProtoMember(3)]
        public int skillpoint;

        // 获得的声望
        [ProtoMember(4)]
        public int pvppoint;

        // 获得的物品信息
        [ProtoMember(5)]
        public List<PveGetItem> itemlist;

    }
}
