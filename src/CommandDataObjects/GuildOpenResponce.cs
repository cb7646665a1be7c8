/*
 * Protobuf contract that lists OneGuild entries, together with the myguildid and myguildrole
 * integers.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class GuildOpenResponce
    {
        [ProtoMember(1)]
        public List<OneGuild> guilds;
        [ProtoMember(2)]
        public int myguildid;
        [ProtoMember(3)]
        public int myguildrole;
        /// <summary>
        /// Unlike myguildid, myapply_guildid is a string, not an int.
        /// </summary>
        [ProtoMember(4)]
        public string myapply_guildid;
    }
}
