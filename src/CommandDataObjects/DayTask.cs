/*
 * Two protobuf messages for daily tasks: DaytaskTask tracks a task id, count and status, and
 * DaytaskProgress pairs a progress id with a status.
 */
using ProtoBuf;
namespace CommandDataObjects
{
    [ProtoContract]
    public class DaytaskTask
    {
        [ProtoMember(1)]
        public int taskid;
        [ProtoMember(2)]
        public int count;
        [ProtoMember(3)]
        public int status;
    }
    [ProtoContract]
    public class DaytaskProgress
    {

        [ProtoMember(1)]
        public int progressid;
        [ProtoMember(2)]
        public int status;
    }
}
