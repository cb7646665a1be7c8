using ProtoBuf;

namespace CommandDataObjects
{
    /// <summary>
    /// A ResponceBase reply of five integers that describe one task by key, star, status and
    /// counts.
    /// </summary>
    public class GuildTaskstarupResponce : ResponceBase
    {
        //任務類型key
        [ProtoMember(1)]
        public int task_key;
        /// <summary>
        /// Tags 1 to 5 are used in sequence, so any new field needs a fresh tag of 6 or higher.
        /// </summary>
        [ProtoMember(2)]
        public int task_star;
        //任务当前状态; 0 NotTaken  1 Taken  2 Complete
        [ProtoMember(3)]
        public int status;
        //目前已完成數量
        [ProtoMember(4)]
        public int finish_count;
        //總完成數量
        [ProtoMember(5)]
        public int total_count;
    }
}
