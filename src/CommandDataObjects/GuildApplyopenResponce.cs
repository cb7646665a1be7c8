/*
 * Protobuf contract whose only payload is a list of ApplyOne at tag 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildApplyopenResponce
    {
        [ProtoMember(1)]
        public List<ApplyOne> applys;
    }
}
