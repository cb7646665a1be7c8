/*
 * Shop replies encoded by protobuf-net by tag number. Opening and refreshing return the same
 * fourteen tags, covering the offered items, standing and badge values and refresh counters, so
 * one reader handles both. Buying returns the granted heroes, items and equipment with the badge
 * balances and the guild coin list, but at different tag numbers from the open and refresh
 * replies.
 */
using System.Collections.Generic;

using ProtoBuf;


namespace CommandDataObjects
{
    /// <summary>
    /// Inherits from ResponceBase instead of declaring [ProtoContract]; its tags match
    /// ShopRefreshResponce one for one, and changing one without the other splits the two layouts.
    /// </summary>
    public class ShopOpenResponce : ResponceBase
    {
        // 商店列表
        [ProtoMember(1)]
        public List<ShopItem> items;

        // 论坛声望
        [ProtoMember(2)]
        public int lv;

        // VIP声望
        [ProtoMember(3)]
        public int vip;

        // 比武声望
        [ProtoMember(4)]
        public int pvp;

        // 军团声望
        [ProtoMember(5)]
        public int guild;

        // 公会徽章
        [ProtoMember(6)]
        public int badge;

        // 贡献徽章
        [ProtoMember(7)]
        public int coin;

        // 团队徽章
		[ProtoMember(8)]
		public int sula_coin;

        // 联盟徽章
        [ProtoMember(9)]
        public int towerleague_coin;

        //军团币
        [ProtoMember(10)]
        public List<ItemOne> item_coin_list;

        //上次刷新的时候是否免费
        [ProtoMember(11)]
        public int freetms;
		
		// 消耗钻石刷新次数
		[ProtoMember(12)]
		public int costtms;
		
		// 刷新消耗钻石
		[ProtoMember(13)]
		public int cost;
		
		// 刷新冷却剩余时间
		[ProtoMember(14)]
		public int refreshcd;

    }

    public class ShopRefreshResponce : ResponceBase
    {
        // 商店列表
        [ProtoMember(1)]
        public List<ShopItem> items;

        // 论坛声望
        [ProtoMember(2)]
        public int lv;

        // VIP声望
        [ProtoMember(3)]
        public int vip;

        // 比武声望
        [ProtoMember(4)]
        public int pvp;

        // 军团声望
        [ProtoMember(5)]
        public int guild;

        // 公会徽章
        [ProtoMember(6)]
        public int badge;

        // 贡献徽章
        [ProtoMember(7)]
        public int coin;

        // 团队徽章
		[ProtoMember(8)]
		public int sula_coin;
        
        // 联盟徽章
        [ProtoMember(9)]
        public int towerleague_coin;

        //军团币
        [ProtoMember(10)]
        public List<ItemOne> item_coin_list;

        //上次刷新的时候是否免费
        [ProtoMember(11)]
        public int freetms;
		
		// 消耗钻石刷新次数
		[ProtoMember(12)]
		public int costtms;
		
		// 刷新消耗钻石
		[ProtoMember(13)]
		public int cost;
		
		// 刷新冷却剩余时间
		[ProtoMember(14)]
		public int refreshcd;
    }

    /// <summary>
    /// The badge fields and item_coin_list sit at tags 4 to 8 here, two lower than in the open and
    /// refresh replies, because the three granted lists take tags 1 to 3.
    /// </summary>
    public class ShopBuyResponce : ResponceBase
    {
        // 获得英雄
        [ProtoMember(1)]
        public List<PveGetHero> herolist;

        // 获得物品
        [ProtoMember(2)]
        public List<PveGetItem> itemlist;

        // 获得装备
        [ProtoMember(3)]
        public List<PveGetEqp> eqplist;

        // 公会徽章
        [ProtoMember(4)]
        public int badge;

        // 贡献徽章
        [ProtoMember(5)]
        public int coin;

        // 团队徽章
		[ProtoMember(6)]
		public int sula_coin;
        
        // 联盟徽章
        [ProtoMember(7)]
        public int towerleague_coin;

        //军团币
        [ProtoMember(8)]
        public List<ItemOne> item_coin_list;
    }
}
