/*
 * Tower replies encoded by protobuf-net by tag number. Create and open return the same seventeen
 * tags: tower level and material state, the point, defense and tech lists, and a king boss group
 * at tags 12 to 17 with box state and two KingData entries. Save and gain return only a few
 * fields, and those use tag numbers of their own.
 */
using System.Collections.Generic;

using ProtoBuf;

namespace CommandDataObjects
{
    /// <summary>
    /// Declares [ProtoContract] with no base class, while TowerOpenResponce also derives from
    /// ResponceBase; their own fields match tag for tag.
    /// </summary>
    [ProtoContract]
    public class TowerCreateResponce
    {
        [ProtoMember(1)]
        public int tower_lv;

        [ProtoMember(2)]
        public int material_type;

        /// <summary>
        /// saved is at tag 3 here and is the only field of TowerSaveResponce, at tag 1.
        /// </summary>
        [ProtoMember(3)]
		public int saved;

		[ProtoMember(4)]
		public int towerleague_coin;

        [ProtoMember(5)]
        public List<PointOne> point_list;

        [ProtoMember(6)]
        public List<DefendOne> defend_list;//塔防筑塔信息

        [ProtoMember(7)]
        public int fighting_tms;

        [ProtoMember(8)]
        public int status;
        
        [ProtoMember(9)]
        public int gain_tm;

        /// <summary>
        /// material_num is at tag 10 here and at tag 3 in TowerGainResponce.
        /// </summary>
        [ProtoMember(10)]
        public int material_num;

        [ProtoMember(11)]
        public List<OneBranch> tech_data;//科技系统信息

#region KingBossPVP

    /// <summary>
    /// The #region only groups lines in the editor; tags 12 to 17 are serialized like the other
    /// fields.
    /// </summary>
    [ProtoMember(12)]
        public int have_box;
		
		[ProtoMember(13)]
		public int boxid;

		[ProtoMember(14)]
		public int box_cd;

		/// <summary>
		/// attack_king and defend_king are nested KingData messages and decode as null when not
		/// sent.
		/// </summary>
		[ProtoMember(15)]
		public KingData attack_king;

		[ProtoMember(16)]
		public KingData defend_king;

        [ProtoMember(17)]
        public int material_change_cd;//下次更换时间

#endregion

    }

    /// <summary>
    /// Carries its own [ProtoContract] and also derives from ResponceBase, unlike the other
    /// ResponceBase subclasses here.
    /// </summary>
    [ProtoContract]
    public class TowerOpenResponce : ResponceBase
    {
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
        public List<OneBranch> tech_data;//科技系统信息

        #region KingBossPVP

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

        [ProtoMember(17)]
        public int material_change_cd;//下次更换时间

#endregion
    }

    [ProtoContract]
    public class TowerSaveResponce
    {
        [ProtoMember(1)]
        public int saved;

    }

    [ProtoContract]
    public class TowerGainResponce
    {
        [ProtoMember(1)]
        public int gain_tm;

        /// <summary>
        /// material_key is an int at tag 2; the create and open replies carry material_type
        /// instead.
        /// </summary>
        [ProtoMember(2)]
        public int material_key;

        [ProtoMember(3)]
        public int material_num;

    }

}
