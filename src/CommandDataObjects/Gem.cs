/*
 * Protobuf messages for gem tasks and stages. GemTeam links a team to a status and task id.
 * GemTask describes a task at a chapter_stage with status, cooldown and a list of GemOneBond hero
 * results. GemActiveOne and GemOneStage describe active periods and per-stage progress. GemUseBond
 * tracks one hero's status and resume cooldown, and BondAwardOne pairs a hero result with
 * SimpleEquip, ItemOne and SimpleCard lists.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GemTeam
    {
        [ProtoMember(1)]
        public int teamid;
        [ProtoMember(2)]
        public int status;
        [ProtoMember(3)]
        public int taskid;

    }

    [ProtoContract]
    public class GemTask
    {
        [ProtoMember(1)]
        public int taskid;
        /// <summary>
        /// chapter_stage is one string, and GemActiveOne and GemOneStage declare the same name and
        /// type, at tags 2 and 1 respectively.
        /// </summary>
        [ProtoMember(2)]
        public string chapter_stage;
        [ProtoMember(3)]
        public int status;
        [ProtoMember(4)]
        public int left_cd;
        /// <summary>
        /// bond_list has no initializer, so it is null until assigned or filled during
        /// deserialization.
        /// </summary>
        [ProtoMember(5)]
        public List<GemOneBond> bond_list;
    }

    [ProtoContract]
    public class GemOneBond
    {
        [ProtoMember(1)]
        public int heroid;
        /// <summary>
        /// BondAwardOne repeats heroid and result under the same tags 1 and 2. A GemOneBond message
        /// therefore decodes as a BondAwardOne with no reward lists, and the reverse skips tags 3
        /// to 5.
        /// </summary>
        [ProtoMember(2)]
        public int result;
    }

    [ProtoContract]
    public class GemActiveOne
    {
        [ProtoMember(1)]
        public int activeid;
        [ProtoMember(2)]
        public string chapter_stage;
        [ProtoMember(3)]
        public int start_tm;
        [ProtoMember(4)]
        public int end_tm;
    }
    [ProtoContract]
    public class GemOneStage
    {
        [ProtoMember(1)]
        public string chapter_stage;
        [ProtoMember(2)]
        public int lv;
        [ProtoMember(3)]
        public int pass_tms;
        [ProtoMember(4)]
        public int enable_boss;
        [ProtoMember(5)]
        public int boss_taskid;
    }
    [ProtoContract]
    public class GemUseBond
    {
        [ProtoMember(1)]
        public int heroid;
        [ProtoMember(2)]
        public int status;
        [ProtoMember(3)]
        public int resume_cd;
    }
    [ProtoContract]
    public class BondAwardOne
    {
        [ProtoMember(1)]
        public int heroid;
        [ProtoMember(2)]
        public int result;
        [ProtoMember(3)]
        public List<SimpleEquip> equips;
        [ProtoMember(4)]
        public List<ItemOne> items;
        [ProtoMember(5)]
        public List<SimpleCard> cards;

    }
}
