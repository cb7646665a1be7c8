/*
 * Protobuf message for exchange state: exchange_list and have_list as strings, plus ints for
 * refresh count, buy count and a system refresh cooldown.
 */
using ProtoBuf;
namespace CommandDataObjects
{
    [ProtoContract]
    public class ExchangeInfo
    {
        [ProtoMember(1)]
        public string exchange_list;
        [ProtoMember(2)]
        public string have_list;
        [ProtoMember(3)]
        public int refresh_tms;
        [ProtoMember(4)]
        public int buy_tms;
        [ProtoMember(5)]
        public int sys_refresh_cd;
    }
}
