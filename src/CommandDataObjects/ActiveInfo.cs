/*
 * Defines three unrelated protobuf-net message types for activity data. ActiveInfo describes one
 * activity with text, image strings, an order, start and end values and a show flag.
 * ActiveConditionSum holds one counted entry keyed by id, day_index and index. ActiveConditionText
 * pairs a type with display text and a module number.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class ActiveInfo
    {
        [ProtoMember(1)]
        public int id;                      //id     
        [ProtoMember(2)]
        public int active_type;             //type
        [ProtoMember(3)]
        public string active_name;          //name               
        [ProtoMember(4)]
        public string content;              //content
        [ProtoMember(5)]
        public string icon;                 //icon
        [ProtoMember(6)]
        public string banner;               //banner
        [ProtoMember(7)]
        public int active_order;            //order
        /// <summary>
        /// json_info is carried as an opaque string: the serializer writes and reads it without
        /// parsing, so its layout is set only by the code that fills and reads it.
        /// </summary>
        [ProtoMember(8)]
        public string json_info;            //json
        /// <summary>
        /// start_time and end_time are 32-bit ints, so no value above int.MaxValue can be carried
        /// in them.
        /// </summary>
        [ProtoMember(9)]
        public int start_time;              //start time
        [ProtoMember(10)]
        public int end_time;                //end time
        [ProtoMember(11)]
        public int is_show;                 //show
    }

    [ProtoContract]
    public class ActiveConditionSum
    {
        [ProtoMember(1)]
        public int id;               //id
        [ProtoMember(2)]
        public int day_index;        //date
        [ProtoMember(3)]
        public int index;            //index
        [ProtoMember(4)]
        public int type;             //type
        [ProtoMember(5)]
        public int sum;              //count
    }

    [ProtoContract]
    public class ActiveConditionText
    {
        [ProtoMember(1)]
        public int type;             //type
        [ProtoMember(2)]
        public string text;          //text
        /// <summary>
        /// module is tag 3, after text, so adding a field to this message needs tag 4 or higher to
        /// keep existing bytes readable.
        /// </summary>
        [ProtoMember(3)]
        public int module;          //module
    }
}
