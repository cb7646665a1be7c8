/*
 * Two unrelated protobuf messages. Sponsor holds a key with level, exp, cd and total_value.
 * GamePlayerinfo identifies a player on a game server by gsid, uid, playerid, platformid and
 * subid, with player and server names and gsurl.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class Sponsor    
    {
        [ProtoMember(1)]
        public string key;
        [ProtoMember(2)]
        public int lv;
        [ProtoMember(3)]
        public int exp;
        [ProtoMember(4)]
        public int cd;
        [ProtoMember(5)]
        public int total_value;
    }

    [ProtoContract]
    public class GamePlayerinfo
    {
        [ProtoMember(1)]
        public int gsid;
        /// <summary>
        /// uid is a string while playerid is an int, so the two identifiers travel under separate
        /// tags and types.
        /// </summary>
        [ProtoMember(2)]
        public string uid;
        [ProtoMember(3)]
        public int playerid;
        [ProtoMember(4)]
        public int platformid;
        [ProtoMember(5)]
        public int subid;
        [ProtoMember(6)]
        public string playername;
        [ProtoMember(7)]
        public string gsname;
        [ProtoMember(8)]
        public string gsurl;
    }

}
