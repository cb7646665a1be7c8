/*
 * A ResponceBase reply that bundles a TaskOne at tag 1 with a TaskAward at tag 2.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class GuildGettaskawardResponce : ResponceBase
    {
        [ProtoMember(1)]
        public TaskOne task_one;
        [ProtoMember(2)]
        public TaskAward award;
    }
}
