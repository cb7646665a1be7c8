/*
 * A ResponceBase reply with skill_key, skilltype and skilllv at tags 1 to 3 and an ItemOne list at
 * tag 4. SkillUpallResponce has the same layout.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    public class SkillUpResponce : ResponceBase
    {
        [ProtoMember(1)]
        public string skill_key;
        [ProtoMember(2)]
        public int skilltype;
        [ProtoMember(3)]
        public int skilllv;
        [ProtoMember(4)]
        public List<ItemOne> items;
    }
}
