/*
 * Defines protobuf-net message classes that hold the server's reply to each gameplay command. The
 * classes have no logic; each is a set of public fields tagged with ProtoMember numbers. The wire
 * format matches fields by those numbers, not by name. Renaming a field is harmless, but
 * renumbering or reusing a tag breaks any peer still reading the old layout. Every class either
 * carries ProtoContract itself or inherits ResponceBase and its members. No field has an
 * initializer, so an absent int decodes as 0 and an absent list or object stays null.
 */
using System.Collections.Generic;
using ProtoBuf;


// ---------------------
// 砖塔升级  
// ---------------------
namespace CommandDataObjects
{
	/// <summary>
	/// Tower state returned after an upgrade. Tags 1 to 17 match TowerTechlevelupResponce field for
	/// field. Tag 18, material_key, is the only field that class lacks, so the same reading code
	/// can serve both if the two layouts stay aligned.
	/// </summary>
	public class TowerLevelupResponce : ResponceBase
	{
		[ProtoMember(1)]
		public int tower_lv;
		[ProtoMember(2)]
		public int material_type;
		[ProtoMember(3)]
		public int saved;
		[ProtoMember(4)]
		public int towerleague_coin;
		/// <summary>
		/// A repeated field with no initializer. When the reply has no entries the list stays null,
		/// so test for null before iterating. The same applies to every List field in these
		/// classes.
		/// </summary>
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
		/// Attacker and defender kings share the KingData type and differ only by tag, 15 versus
		/// 16. Swapping the numbers would silently swap the two sides on decode.
		/// </summary>
		[ProtoMember(15)]
		public KingData attack_king;
		[ProtoMember(16)]
		public KingData defend_king;
		[ProtoMember(17)]
		public int material_change_cd;
		/// <summary>
		/// Tag 18 is the highest number used here, so a new field must take 19 or above.
		/// </summary>
		[ProtoMember(18)]
		public int material_key;

	}

	// ---------------------
	// 砖塔搜索  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class TowerSearchResponce
	{
		/// <summary>
		/// The only payload is this list, so an empty search result decodes with search_list left
		/// null rather than as an empty list.
		/// </summary>
		[ProtoMember(1)]
		public List<SearchOne> search_list;

	}

	// ---------------------
	// 砖塔士兵分布  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class TowerFightingResponce
	{
		/// <summary>
		/// This class repeats three fields of the upgrade reply, which uses tags 5, 11 and 16 for
		/// them. Here they take tags 1 to 3. Tags are scoped to each message, so equal names do not
		/// imply equal numbers across classes.
		/// </summary>
		[ProtoMember(1)]
		public List<PointOne> point_list;
		[ProtoMember(2)]
		public List<OneBranch> tech_data;
		[ProtoMember(3)]
		public KingData defend_king;

	}

	// ---------------------
	// 砖塔战斗结果  
	// ---------------------
	public class TowerFightingresultResponce : ResponceBase
	{
		/// <summary>
		/// The battle result and TowerSweepingResponce use the same six fields under the same tags
		/// 1 to 6. A change to one layout should be mirrored in the other so both decode the same
		/// way.
		/// </summary>
		[ProtoMember(1)]
		public int boxnum;
		[ProtoMember(2)]
		public int gold;
		[ProtoMember(3)]
		public int jewel;
		[ProtoMember(4)]
		public int tower_lv;
		[ProtoMember(5)]
		public int material_type;
		[ProtoMember(6)]
		public int material_num;

	}


	// ---------------------
	// 砖塔扫荡  
	// ---------------------
	public class TowerSweepingResponce : ResponceBase
	{
		/// <summary>
		/// Same tag layout as TowerFightingresultResponce: box count, gold, jewel, tower level and
		/// material type and count.
		/// </summary>
		[ProtoMember(1)]
		public int boxnum;
		[ProtoMember(2)]
		public int gold;
		[ProtoMember(3)]
		public int jewel;
		[ProtoMember(4)]
		public int tower_lv;
		[ProtoMember(5)]
		public int material_type;
		[ProtoMember(6)]
		public int material_num;

	}
	// ---------------------
	// 砖塔科技升级   
	// ---------------------
	public class TowerTechlevelupResponce : ResponceBase
	{
		/// <summary>
		/// Tech upgrade reply, identical to TowerLevelupResponce through tag 17. It has no tag 18.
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
		[ProtoMember(15)]
		public KingData attack_king;
		[ProtoMember(16)]
		public KingData defend_king;
		/// <summary>
		/// Tag 17 is the last field in this class. Code shared with the upgrade reply will see
		/// material_key as 0 here, because it is never sent.
		/// </summary>
		[ProtoMember(17)]
		public int material_change_cd;

	}

	// ---------------------
	// 砖塔开宝箱  
	// ---------------------
	public class TowerOpenboxResponce : ResponceBase
	{
		/// <summary>
		/// have_box, boxid and box_cd take tags 1 to 3 here but tags 12 to 14 in the upgrade
		/// replies.
		/// </summary>
		[ProtoMember(1)]
		public int have_box;
		[ProtoMember(2)]
		public int boxid;
		[ProtoMember(3)]
		public int box_cd;
		[ProtoMember(4)]
		public int gold;
		[ProtoMember(5)]
		public int jewel;
		[ProtoMember(6)]
		public List<PveGetHero> herolist;
		/// <summary>
		/// Item and equipment rewards here use the MailGoodsItem and MailGoodsEqp types. Most other
		/// reward replies use PveGetItem and PveGetEqp, and the two families are different types.
		/// </summary>
		[ProtoMember(7)]
		public List<MailGoodsItem> itemlist;
		[ProtoMember(8)]
		public List<MailGoodsEqp> eqplist;

	}


	// ---------------------
	// 砖塔设置援军  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class TowerSetkingResponce
	{
		/// <summary>
		/// Carries both kings under tags 1 and 2, unlike the 15 and 16 used in the upgrade replies.
		/// </summary>
		[ProtoMember(1)]
		public KingData attack_king;
		[ProtoMember(2)]
		public KingData defend_king;

	}

	// ---------------------
	// 砖塔变换援军物资  
	// ---------------------
	public class TowerReschangeResponce : ResponceBase
	{
		/// <summary>
		/// Repacks four fields of the upgrade reply: gain_tm 9 to 1, material_key 18 to 2,
		/// material_num 10 to 3, material_change_cd 17 to 4.
		/// </summary>
		[ProtoMember(1)]
		public int gain_tm;
		[ProtoMember(2)]
		public int material_key;
		[ProtoMember(3)]
		public int material_num;
		[ProtoMember(4)]
		public int material_change_cd;

	}
	// ---------------------
	// 砖塔排行  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class TowerRankResponce
	{
		/// <summary>
		/// A single record followed by a ranked list, the same shape as QuestionRankResponce. The
		/// single record decodes as null when the server omits it.
		/// </summary>
		[ProtoMember(1)]
		public QuestionPlayerInfo record;
		[ProtoMember(2)]
		public List<QuestionPlayerInfo> rank_list;

	}



// ---------------------
// 激活码兑奖  
// ---------------------
	[ProtoBuf.ProtoContract]
	public class RedeemcodeRedeemResponce
	{
	}

	// ---------------------
	// 返回闯关试炼相关信息  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class LegendStageResponce
	{
		/// <summary>
		/// Trial stage state only. LegendAwardResponce reuses tag 1 for the same LegendStage and
		/// adds rewards from tag 2 on.
		/// </summary>
		[ProtoMember(1)]
		public LegendStage legend_stage;

	}
	// ---------------------
	// 领取闯关试炼奖励  
	// ---------------------
	public class LegendAwardResponce : ResponceBase
	{
		[ProtoMember(1)]
		public LegendStage legend_stage;
		[ProtoMember(2)]
		public int gold;
		[ProtoMember(3)]
		public int exp;
		/// <summary>
		/// Reward lists here are ordered items 4, heroes 5, equipment 6. DimaondstoreBuyResponce
		/// orders them heroes, items, equipment, so each class must be read by its own tags.
		/// </summary>
		[ProtoMember(4)]
		public List<PveGetItem> itemlist;
		[ProtoMember(5)]
		public List<PveGetHero> herolist;
		[ProtoMember(6)]
		public List<PveGetEqp> eqplist;
	}

	// ---------------------
	// 获得玩家的每日任务数据  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class DaytaskGetinfoResponce
	{
		/// <summary>
		/// Both daily task replies keep task_list at 1 and progress_list at 2. The award reply adds
		/// its VIP and currency fields from tag 3 upward.
		/// </summary>
		[ProtoMember(1)]
		public List<DaytaskTask> task_list;
		[ProtoMember(2)]
		public List<DaytaskProgress> progress_list;
	}

	// ---------------------
	// 每日试炼领取奖励  
	// ---------------------
	public class DaytaskGetawardResponce : ResponceBase
	{
		[ProtoMember(1)]
		public List<DaytaskTask> task_list;
		[ProtoMember(2)]
		public List<DaytaskProgress> progress_list;
		// 玩家VIP等级
		[ProtoMember(3)]
		public int vip;
		// 玩家VIP历史总经验
		[ProtoMember(4)]
		public int viptotalexp;
		// 获得的钻石
		[ProtoMember(5)]
		public int jewel;
		// 获得的金币
		[ProtoMember(6)]
		public int gold;
		// 获得的贡献度
		[ProtoMember(7)]
		public int contribution;
		// 获得的VIP经验
		[ProtoMember(8)]
		public int vip_exp;

		/// <summary>
		/// The item, hero and equipment lists follow the commented currency fields at tags 9 to 11.
		/// </summary>
		[ProtoMember(9)]
		public List<PveGetItem> itemlist;
		[ProtoMember(10)]
		public List<PveGetHero> herolist;
		[ProtoMember(11)]
		public List<PveGetEqp> eqplist;

	}


	// ---------------------
	// 上古魔神打开  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class DemonOpenResponce
	{
		/// <summary>
		/// champion and demon are nested messages and arrive null when the server leaves them out.
		/// </summary>
		[ProtoMember(1)]
		public DemonPlayerBase champion;
		[ProtoMember(2)]
		public DemonOne demon;

	}


	// ---------------------
	// 上古魔神排行  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class DemonRankResponce
	{
		/// <summary>
		/// record and rank_list entries use different types: DemonPlayerBase for the single record,
		/// DemonPlayerInfo for list entries.
		/// </summary>
		[ProtoMember(1)]
		public DemonPlayerBase record;
		[ProtoMember(2)]
		public List<DemonPlayerInfo> rank_list;

	}


	// ---------------------
	// 上古神魔排名榜  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class DemonRankbaseResponce
	{
		/// <summary>
		/// The only field is one nested DemonPlayerBase message.
		/// </summary>
		[ProtoMember(1)]
		public DemonPlayerBase base_info;

	}


	// ---------------------
	// 上古魔神战斗开始  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class DemonBattleResponce
	{
		/// <summary>
		/// Carries only the DemonOne state under tag 1, the same type DemonOpenResponce uses at tag
		/// 2.
		/// </summary>
		[ProtoMember(1)]
		public DemonOne demon;

	}



	// ---------------------
	// 上古魔神战斗结果  
	// ---------------------
	public class DemonResultResponce : ResponceBase
	{
		//返回每一段的奖励图片信息
		[ProtoMember(1)]
		public int reward;
		/// <summary>
		/// accumulate is a repeated message between the reward int at tag 1 and the kill count at
		/// tag 3.
		/// </summary>
		[ProtoMember(2)]
		public List<AccumulateOne> accumulate;
		[ProtoMember(3)]
		public int kill;
		/// <summary>
		/// score sits at tag 4, after kill at tag 3. Each is a plain int that decodes as 0 when
		/// absent.
		/// </summary>
		[ProtoMember(4)]
		public int score;
		[ProtoMember(5)]
		public int gold;
		//获得道具，名字和数量
		[ProtoMember(6)]
		public List<PveGetItem> itemlist;
		//获得英雄
		[ProtoMember(7)]
		public List<PveGetHero> herolist;
		//获得装备
		[ProtoMember(8)]
		public List<PveGetEqp> eqplist;

	}

	// ---------------------
	// 请求礼包购买列表  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class GiftGetallResponce
	{
		/// <summary>
		/// Two parallel lists, gifts and player_gifts, under tags 1 and 2.
		/// </summary>
		[ProtoMember(1)]
		public List<GiftInfo> gifts;
		[ProtoMember(2)]
		public List<PlayerGiftInfo> player_gifts;

	}


	// ---------------------
	// 请求sdk支付礼包  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class GiftSdkpaygiftResponce
	{
		// 如果过libao.pay验证通过，返回订单号
		[ProtoMember(1)]
		public string orderid;
	}


	// ---------------------
	// 请求测试环境支付礼包  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class GiftTestpaygiftResponce
	{
	}

	// ---------------------
	// 请求领取溢出关卡奖励  
	// ---------------------
	public class OverflowGetboxResponce : ResponceBase
	{
		//宝箱关卡index
		[ProtoMember(1)]
		public int section;
		//银币
		[ProtoMember(2)]
		public int coin;
		//军功
		[ProtoMember(3)]
		public int badge;
		//技能点
		[ProtoMember(4)]
		public int skillpoint;
		//钻石
		[ProtoMember(5)]
		public int jewel;
		//挑战令
		[ProtoMember(6)]
		public int ap;
		//金币
		[ProtoMember(7)]
		public int gold;
		//苏拉币
		[ProtoMember(8)]
		public int sula_coin;
		//道具列表，包含道具信息，和数量
		[ProtoMember(9)]
		public List<PveGetItem> itemlist;
		//获得的武将信息列表，包含武将信息和数量
		[ProtoMember(10)]
		public List<PveGetHero> herolist;
		//获得的装备列表，包含装备信息和数量
		[ProtoMember(11)]
		public List<PveGetEqp> eqplist;

	}
	// ---------------------
	// 春秋关卡界面  
	// ---------------------
	[ProtoBuf.ProtoContract]
	
	public class SpringShowResponce
	{
		/// <summary>
		/// The stage screen reply holds one int. A missing stageid decodes as 0.
		/// </summary>
		[ProtoMember(1)]
		public int stageid;
	
	}
	
	// ---------------------
	// 请求开始春秋战舰战斗  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class SpringBattleResponce
	{

		[ProtoMember(1)]
		public int stageid;
		/// <summary>
		/// random_number is tag 2 here, tag 1 in GoldendungeonBattleResponce and tag 3 in
		/// CustompveBattleResponce.
		/// </summary>
		[ProtoMember(2)]
		public int random_number;
	}

	// ---------------------
	// 请求春秋战舰结算  
	// ---------------------
	public class SpringResultResponce : ResponceBase
	{
		//星数（通关条件达成数，一共5个条件）
		[ProtoMember(1)]
		public int star;
		//金币数
		[ProtoMember(2)]
		public int gold;
		//武将经验
		[ProtoMember(3)]
		public int exp;
		//道具列表
		[ProtoMember(4)]
		public List<PveGetItem> itemlist;
		//武将列表
		[ProtoMember(5)]
		public List<PveGetHero> herolist;
		//装备列表
		[ProtoMember(6)]
		public List<PveGetEqp> eqplist;


	}

	/// <summary>
	/// Same eleven-field layout as OverflowGetboxResponce: section at 1, seven currency ints at 2
	/// to 8, lists at 9 to 11. AchievementGetawardResponce differs only by carrying progress at tag
	/// 1.
	/// </summary>
	public class SpringGetboxResponce : ResponceBase
	{
		//宝箱关卡index
		[ProtoMember(1)]
		public int section;
		//银币
		[ProtoMember(2)]
		public int coin;
		//军功
		[ProtoMember(3)]
		public int badge;
		//技能点
		[ProtoMember(4)]
		public int skillpoint;
		//钻石
		[ProtoMember(5)]
		public int jewel;
		//挑战令
		[ProtoMember(6)]
		public int ap;
		//金币
		[ProtoMember(7)]
		public int gold;
		//苏拉币
		[ProtoMember(8)]
		public int sula_coin;
		//道具列表，包含道具信息，和数量
		[ProtoMember(9)]
		public List<PveGetItem> itemlist;
		//获得的武将信息列表，包含武将信息和数量
		[ProtoMember(10)]
		public List<PveGetHero> herolist;
		//获得的装备列表，包含装备信息和数量
		[ProtoMember(11)]
		public List<PveGetEqp> eqplist;
	}

	// ---------------------
	// 答题排行  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class QuestionRankResponce
	{
		/// <summary>
		/// Same record plus rank_list shape as TowerRankResponce, with the same QuestionPlayerInfo
		/// type at tags 1 and 2.
		/// </summary>
		[ProtoMember(1)]
		public QuestionPlayerInfo record;
		[ProtoMember(2)]
		public List<QuestionPlayerInfo> rank_list;

	}

	// ---------------------
	// 获得要答题的题目ID列表  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class QuestionStartResponce
	{
		/// <summary>
		/// A single string, not a repeated field, so readers get text to split, not a ready list.
		/// </summary>
		[ProtoMember(1)]
		public string question_list;
	}

	/// <summary>
	/// Score, correct, total and accumulate_time take tags 1 to 4. This pushes the currency and
	/// list block to tags 5 to 14, four higher than in the box replies, so reward-reading code
	/// cannot be shared by tag.
	/// </summary>
	public class QuestionResultResponce : ResponceBase
	{
		// 得分
		[ProtoMember(1)]
		public int score;
		// 正确数
		[ProtoMember(2)]
		public int correct;
		// 总答题数
		[ProtoMember(3)]
		public int total;
		//循环用时（累积用时）
		[ProtoMember(4)]
		public int accumulate_time;
		//银币
		[ProtoMember(5)]
		public int coin;
		//军功
		[ProtoMember(6)]
		public int badge;
		//技能点
		[ProtoMember(7)]
		public int skillpoint;
		//钻石
		[ProtoMember(8)]
		public int jewel;
		//挑战令
		[ProtoMember(9)]
		public int ap;
		//金币
		[ProtoMember(10)]
		public int gold;
		//苏拉币
		[ProtoMember(11)]
		public int sula_coin;
		//道具列表，包含道具信息，和数量
		[ProtoMember(12)]
		public List<PveGetItem> itemlist;
		//获得的武将信息列表，包含武将信息和数量
		[ProtoMember(13)]
		public List<PveGetHero> herolist;
		//获得的装备列表，包含装备信息和数量
		[ProtoMember(14)]
		public List<PveGetEqp> eqplist;
	}

	// ---------------------
	// 获得玩家的所有成就信息  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class AchievementGetallResponce
	{
		//成就列表
		[ProtoMember(1)]
		public List<AchievementOne> list;

	}
	// ---------------------
	// 领取成就奖励  
	// ---------------------
	public class AchievementGetawardResponce : ResponceBase
	{
		//该成就当前进度值
		[ProtoMember(1)]
		public int progress;
		//银币
		[ProtoMember(2)]
		public int coin;
		//军功
		[ProtoMember(3)]
		public int badge;
		//技能点
		[ProtoMember(4)]
		public int skillpoint;
		//钻石
		[ProtoMember(5)]
		public int jewel;
		//挑战令
		[ProtoMember(6)]
		public int ap;
		//金币
		[ProtoMember(7)]
		public int gold;
		//苏拉币
		[ProtoMember(8)]
		public int sula_coin;
		//道具列表，包含道具信息，和数量
		[ProtoMember(9)]
		public List<PveGetItem> itemlist;
		//获得的武将信息列表，包含武将信息和数量
		[ProtoMember(10)]
		public List<PveGetHero> herolist;
		//获得的装备列表，包含装备信息和数量
		[ProtoMember(11)]
		public List<PveGetEqp> eqplist;
	}

	// ---------------------
	// 打开好友界面  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendOpenResponce
	{
		//好友申请列表
		[ProtoMember(1)]
		public List<FriendApplyOne> applys;
		//好友列表
		[ProtoMember(2)]
		public List<FriendOne> friends;
		//好友互助值
		[ProtoMember(3)]
		public int friend_value;
		//该武将信息（同航海UpdateFriendHero命令）
		[ProtoMember(4)]
		public HeroOneResponce captain_heroinfo;
	}

	// ---------------------
	// 刷新推荐好友玩家  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendRefreshResponce
	{
		//玩家列表
		[ProtoMember(1)]
		public List<FriendRefreshPlayerOne> players;
	}

	// ---------------------
	// 查询某昵称或Id玩家  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendSearchResponce
	{
		//玩家列表
		[ProtoMember(1)]
		public List<FriendRefreshPlayerOne> players;
	}
	// ---------------------
	// 申请加某玩家友谊  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendApplyResponce
	{
	}


	// ---------------------
	// 接受加我好友的友谊请求  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendAcceptResponce
	{

		/// <summary>
		/// FriendAccept, FriendVisit and FriendGain share tags 1 to 8 for the same friend fields.
		/// FriendGain adds friend_value at 9, which FriendOpenResponce sends at tag 3.
		/// </summary>
		[ProtoMember(1)]
		public int playerid;
		[ProtoMember(2)]
		public string playername;
		[ProtoMember(3)]
		public string iconid;
		[ProtoMember(4)]
		public int lv;
		/// <summary>
		/// A nested HeroOneResponce, the same type used for captain_heroinfo in FriendOpenResponce
		/// and FriendSetcaptainResponce.
		/// </summary>
		[ProtoMember(5)]
		public HeroOneResponce captain_heroinfo;
		[ProtoMember(6)]
		public int lastoptm;
		[ProtoMember(7)]
		public int visit_tm;
		[ProtoMember(8)]
		public int gain_status;

	}

	// ---------------------
	// 忽略加我好友的友谊请求  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendDeniedResponce
	{
	}

	// ---------------------
	// 花费钻石加速获得好友元宝  
	// ---------------------
	public class FriendVisitResponce : ResponceBase
	{
		/// <summary>
		/// Same eight-field friend layout as FriendAcceptResponce, but this class inherits
		/// ResponceBase while that one does not.
		/// </summary>
		[ProtoMember(1)]
		public int playerid;
		[ProtoMember(2)]
		public string playername;
		[ProtoMember(3)]
		public string iconid;
		[ProtoMember(4)]
		public int lv;
		[ProtoMember(5)]
		public HeroOneResponce captain_heroinfo;
		[ProtoMember(6)]
		public int lastoptm;
		[ProtoMember(7)]
		public int visit_tm;
		[ProtoMember(8)]
		public int gain_status;
	}

	// ---------------------
	// 完成拜访，领取友谊元宝  
	// ---------------------
	public class FriendGainResponce : ResponceBase
	{
		/// <summary>
		/// Friend fields at tags 1 to 8 match FriendVisitResponce exactly.
		/// </summary>
		[ProtoMember(1)]
		public int playerid;
		[ProtoMember(2)]
		public string playername;
		[ProtoMember(3)]
		public string iconid;
		[ProtoMember(4)]
		public int lv;
		[ProtoMember(5)]
		public HeroOneResponce captain_heroinfo;
		[ProtoMember(6)]
		public int lastoptm;
		[ProtoMember(7)]
		public int visit_tm;
		[ProtoMember(8)]
		public int gain_status;
		/// <summary>
		/// The extra tag 9 carries the updated friend_value alongside the friend record.
		/// </summary>
		[ProtoMember(9)]
		public int friend_value;
	}
	// ---------------------
	// 删除好友  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendDeleteResponce
	{
	}

	// ---------------------
	// 给好友发消息  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendSendmailResponce
	{
		/// <summary>
		/// An int flag. A decoded 0 means the field was absent, a value outside the two the
		/// trailing comment lists.
		/// </summary>
		[ProtoMember(1)]
		public int sent;// 1 表示发送邮件成功，-1表示不可重复发送 
	}

	// ---------------------
	// 设置援军武将  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendSetcaptainResponce
	{
		// 最终设置的援军武将信息，同航海updatefriendhero命令 
		// 同航海updatefriendhero命令
		[ProtoMember(1)]
		public HeroOneResponce captain_heroinfo;
	}
	// ---------------------
	// 已经调用过的好友援军武将  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class FriendUsefriendcaptainResponce
	{
		// 今天已经使用过的英雄ＩＤ
		[ProtoMember(1)]
		public List<int> today_used_heroid;
	}
	// ---------------------
	// 进入名将挑战界面  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class ChallengeGetallResponce
	{
		/// <summary>
		/// ChallengeGetall and ChallengeRefresh share info at 1 and free at 2. Only the refresh
		/// reply inherits ResponceBase.
		/// </summary>
		[ProtoMember(1)]
		public List<ChallengeOne> info;
		// 免费刷新次数
		[ProtoMember(2)]
		public int free;
	}
	// ---------------------
	// 刷新挑战目标  
	// ---------------------
	public class ChallengeRefreshResponce : ResponceBase
	{
		/// <summary>
		/// Same two tags as ChallengeGetallResponce, so the same list-handling code fits both.
		/// </summary>
		[ProtoMember(1)]
		public List<ChallengeOne> info;
		// 免费刷新次数
		[ProtoMember(2)]
		public int free;
	}
	// ---------------------
	// 领取挑战奖励  
	// ---------------------
	public class ChallengeGetawardResponce : ResponceBase
	{
		// 银币
		[ProtoMember(1)]
		public int coin;
		// 军功
		[ProtoMember(2)]
		public int badge;
		// 技能点
		[ProtoMember(3)]
		public int skillpoint;
		// 钻石
		[ProtoMember(4)]
		public int jewel;
		// 挑战令
		[ProtoMember(5)]
		public int ap;
		// 金币
		[ProtoMember(6)]
		public int gold;
		// 苏拉币
		[ProtoMember(7)]
		public int sula_coin;
		// 道具列表，包含道具信息，和数量
		[ProtoMember(8)]
		public List<PveGetItem> itemlist;
		// 获得的武将信息列表，包含武将信息和数量
		[ProtoMember(9)]
		public List<PveGetHero> herolist;
		// 获得的装备列表，包含装备信息和数量
		[ProtoMember(10)]
		public List<PveGetEqp> eqplist;
	}

	// ---------------------
	// 宝石合成  
	// ---------------------
	public class GemCompositionResponce : ResponceBase
	{
		//合成后的物品信息
		[ProtoMember(1)]
		public ItemOne item;

	}
	// ---------------------
	// 宝石镶嵌  
	// ---------------------
	public class GemSetResponce : ResponceBase
	{
		//镶嵌宝石后的武将信息
		[ProtoMember(1)]
		public HeroOneResponce hero;

	}
	// ---------------------
	// 请求进入玩法  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class GemOpenplayResponce
	{
		//玩家所拥有的队伍列表
		[ProtoMember(1)]
		public List<GemTeam> teams;
		//当前队伍的任务列表
		[ProtoMember(2)]
		public List<GemTask> tasks;
		//玩家拥有神秘商人信息的列表
		[ProtoMember(3)]
		public List<GemActiveOne> actives;
		//玩家所拥有的关卡列表
		[ProtoMember(4)]
		public List<GemOneStage> stages;
		//设置使用羁绊的列表
		[ProtoMember(5)]
		public List<GemUseBond> use_bond_list;

	}

	// ---------------------
	// 解锁队伍  
	// ---------------------
	public class GemUnlockteamResponce : ResponceBase
	{
		//玩家所拥有的队伍列表
		[ProtoMember(1)]
		public List<GemTeam> teams;

	}


	// ---------------------
	// 解锁关卡  
	// ---------------------
	public class GemUnlockstageResponce : ResponceBase
	{
		//玩家所拥有的关卡列表
		[ProtoMember(1)]
		public List<GemOneStage> stages;
		//获得装备
		[ProtoMember(2)]
		public List<SimpleEquip> equips;
		//获得道具
		[ProtoMember(3)]
		public List<ItemOne> items;
		//获得武将卡
		[ProtoMember(4)]
		public List<SimpleCard> cards;

	}


	// ---------------------
	// 宝石抽奖战斗  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class GemFightingResponce
	{
		//玩家所拥有的队伍列表
		[ProtoMember(1)]
		public List<GemTeam> teams;
		//当前队伍的任务列表
		[ProtoMember(2)]
		public List<GemTask> tasks;
		//玩家拥有神秘商人信息的列表
		[ProtoMember(3)]
		public List<GemActiveOne> actives;
		//玩家所拥有的关卡列表
		[ProtoMember(4)]
		public List<GemOneStage> stages;
		//设置使用羁绊的列表
		[ProtoMember(5)]
		public List<GemUseBond> use_bond_list;

	}


	// ---------------------
	// 开宝箱  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class GemAwardResponce
	{
		//玩家所拥有的队伍列表
		[ProtoMember(1)]
		public List<GemTeam> teams;
		//当前队伍的任务列表
		[ProtoMember(2)]
		public List<GemTask> tasks;
		//玩家拥有神秘商人信息的列表
		[ProtoMember(3)]
		public List<GemActiveOne> actives;
		//玩家所拥有的关卡列表
		[ProtoMember(4)]
		public List<GemOneStage> stages;
		//设置使用羁绊的列表
		[ProtoMember(5)]
		public List<GemUseBond> use_bond_list;
		//返回给前台进行动画显示的羁绊技能奖励
		[ProtoMember(6)]
		public List<BondAwardOne> bond_award_list;

	}

	// ---------------------
	// 宝箱加速  
	// ---------------------
	public class GemSpeedupResponce : ResponceBase
	{
		//玩家所拥有的队伍列表
		[ProtoMember(1)]
		public List<GemTeam> teams;
		//当前队伍的任务列表
		[ProtoMember(2)]
		public List<GemTask> tasks;
		//玩家拥有神秘商人信息的列表
		[ProtoMember(3)]
		public List<GemActiveOne> actives;
		//玩家所拥有的关卡列表
		[ProtoMember(4)]
		public List<GemOneStage> stages;
		//设置使用羁绊的列表
		[ProtoMember(5)]
		public List<GemUseBond> use_bond_list;


	}


	// ---------------------
	// 进入钻石商店  
	// ---------------------
	public class DimaondstoreInfoResponce : ResponceBase
	{
		//当前钻石商品列表
		[ProtoMember(1)]
		public List<ProductItem> product_list;

	}

	// ---------------------
	// 购买钻石商品  
	// ---------------------
	public class DimaondstoreBuyResponce : ResponceBase
	{

		//获得的武将信息列表，包含武将信息和数量
		[ProtoMember(1)]
		public List<PveGetHero> herolist;
		//道具列表，包含道具信息，和数量
		[ProtoMember(2)]
		public List<PveGetItem> itemlist;
		//获得的装备列表，包含装备信息和数量
		[ProtoMember(3)]
		public List<PveGetEqp> eqplist;
	}

	// ---------------------
	// 进入传说关卡  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class GoldendungeonShowResponce
	{
		/// <summary>
		/// Stage reply for this mode: stageid, then floor and init_level as ints.
		/// </summary>
		[ProtoMember(1)]
		public int stageid;
		/// <summary>
		/// min_rate and max_rate arrive as strings, so any numeric use needs parsing, and an absent
		/// value is null.
		/// </summary>
		[ProtoMember(2)]
		public string min_rate;
		[ProtoMember(3)]
		public string max_rate;
		[ProtoMember(4)]
		public int floor;
		[ProtoMember(5)]
		public int init_level;
		/// <summary>
		/// last_formation is also plain text, null when absent.
		/// </summary>
		[ProtoMember(6)]
		public string last_formation;


	}

	// ---------------------
	// 传说关卡战斗  
	// ---------------------
	public class GoldendungeonBattleResponce : ResponceBase
	{
		/// <summary>
		/// The only own field, next to whatever ResponceBase contributes.
		/// </summary>
		[ProtoMember(1)]
		public int random_number;
	}


	// ---------------------
	// 传说关卡结算  
	// ---------------------
	public class GoldendungeonResultResponce : ResponceBase
	{
		/// <summary>
		/// Rewards here are gold plus items only, with no hero or equipment lists, unlike most
		/// other result replies.
		/// </summary>
		[ProtoMember(1)]
		public int gold;
		[ProtoMember(2)]
		public List<PveGetItem> itemlist;
	}


	// ---------------------
	// 进入自定义关卡的界面  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class CustompveOpenResponce
	{

		/// <summary>
		/// One int count. An absent value decodes as 0.
		/// </summary>
		[ProtoMember(1)]
		public int count;

	}

	// ---------------------
	// 获得自定义pve的详细信息  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class CustompveShowResponce
	{
		[ProtoMember(1)]
		public string title;
		[ProtoMember(2)]
		public string info;
		[ProtoMember(3)]
		public int level;
		[ProtoMember(4)]
		public int limit;
		/// <summary>
		/// reward is a nested CustompveReward message. consume at tag 6 is text rather than a
		/// structured type.
		/// </summary>
		[ProtoMember(5)]
		public CustompveReward reward;
		[ProtoMember(6)]
		public string consume;
	}

	// ---------------------
	// 进入自定义关卡战斗  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class CustompveBattleResponce
	{
		/// <summary>
		/// background is an int, monsters a repeated nested message. The random_number that follows
		/// is tag 3 in this class.
		/// </summary>
		[ProtoMember(1)]
		public int background;
		[ProtoMember(2)]
		public List<CustompveMonsterBase> monsters;
		[ProtoMember(3)]
		public int random_number;
	}


	// ---------------------
	// 完成自定义关卡战斗返回结果  
	// ---------------------
	public class CustompveResultResponce : ResponceBase
	{
		/// <summary>
		/// Currency is grouped in one nested CustompveResultMoney message rather than separate int
		/// fields. A missing money block decodes as null, not as zeros.
		/// </summary>
		[ProtoMember(1)]
		public CustompveResultMoney money;
		[ProtoMember(2)]
		public List<PveGetItem> itemlist;
		[ProtoMember(3)]
		public List<PveGetHero> herolist;
		[ProtoMember(4)]
		public List<PveGetEqp> eqplist;
	}

}
