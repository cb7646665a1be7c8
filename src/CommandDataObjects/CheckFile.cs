/*
 * Checkfile carries version, verify and url strings, a list of extra urls, a list of Zipinfo
 * entries and a total size. Each Zipinfo names one file with its index, path and size.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CommandDataObjects
{
    [ProtoContract]
    public class Checkfile
    {
        [ProtoMember(1)]
        public string version;
        [ProtoMember(2)]
        public string verify;
        [ProtoMember(3)]
        public string url;
        /// <summary>
        /// urls and zips have no initializer, so they stay null until assigned or filled during
        /// deserialization.
        /// </summary>
        [ProtoMember(4)]
        public List<string> urls;
        [ProtoMember(5)]
        public List<Zipinfo> zips;
        [ProtoMember(6)]
        public int size;
    }

    [ProtoContract]
    public class Zipinfo
    {
        [ProtoMember(1)]
        public int idx;
        [ProtoMember(2)]
        public string file;
        [ProtoMember(3)]
        public string path;
        [ProtoMember(4)]
        public int size;
    }
}
