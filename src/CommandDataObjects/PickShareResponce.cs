/*
 * Protobuf contract that wraps one ShareSetting object at tag 1.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class PickShareResponce
    {
        [ProtoMember(1)]
        public ShareSetting share_setting;
    }
}
