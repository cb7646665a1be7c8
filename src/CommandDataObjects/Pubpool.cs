/*
 * Two protobuf messages for pubs. Pubpoolinfo describes a pool entry with pubid, drawid, start and
 * end times, a show flag, a banner and show_sn. Pubinfo holds a pub's state: the same id, pubid
 * and drawid under tags 1 to 3, then a free cooldown, free flags, single and ten counts, and
 * show_sn.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class Pubpoolinfo
    {
        [ProtoMember(1)]               //id      
        public int id;
        /// <summary>
        /// The field is named pubid while its comment says pub_id. Only tag 2 is written to the
        /// wire, so the C# name can differ without changing the bytes.
        /// </summary>
        [ProtoMember(2)]               //pub_id  
        public int pubid;
        [ProtoMember(3)]               //draw_id 
        public int drawid;
        [ProtoMember(4)]               //start_time
        public int starttm;
        [ProtoMember(5)]               //end_time
        public int endtm;
        [ProtoMember(6)]               //is_show_end_time
        public int is_show_end_time;
        [ProtoMember(7)]               //banner
        public string banner;
        /// <summary>
        /// show_sn is tag 8 here but tag 9 in Pubinfo, so the same value sits under different
        /// numbers in the two messages.
        /// </summary>
        [ProtoMember(8)]               //show_sn
        public int show_sn;
    }

    [ProtoContract]
    public class Pubinfo
    {
        [ProtoMember(1)]      //id      
        public int id;
        [ProtoMember(2)]      //pub_id  
        public int pubid;
        [ProtoMember(3)]      //draw_id 
        public int drawid;
        [ProtoMember(4)]      //freecd  
        public int freecd;
        [ProtoMember(5)]      //enable_free
        public int enable_free;
        [ProtoMember(6)]      //pick10_free
        public int pick10_free;
        [ProtoMember(7)]      //single_count
        public int single_count;
        [ProtoMember(8)]      //ten_count
        public int ten_count;
        [ProtoMember(9)]      //show_sn
        public int show_sn;

    }
}
