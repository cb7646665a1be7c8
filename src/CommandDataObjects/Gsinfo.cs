// GS指令包定义

using ProtoBuf;

namespace CommandDataObjects
{
	// ---------------------
	// 服务器信息  
	// ---------------------
	[ProtoBuf.ProtoContract]
	public class Gsinfo
	{
		// 服务器大区id 从1开始
		[ProtoMember(1)]
		public int id;
		// 一个大区内服务器的序号 若为2，中心服7号为1
		[ProtoMember(2)]
		public int sn;
		// 服务器名称
		[ProtoMember(3)]
		public string name;
		// 连接字符串
		[ProtoMember(4)]
		public string url;
		// 服务器是否处于开启状态0关闭，1开启
		[ProtoMember(5)]
		public int open;
		// 服务器的当前状态 0:服务器状态良好
		// 1:服务器流畅
		// 2：服务器拥挤
		[ProtoMember(6)]
		public int status;
		// 军团入侵gs的ip
		[ProtoMember(7)]
		public string raidboss_url;
		// 军团入侵gs是否开放 0不开放 1开放
		[ProtoMember(8)]
		public int raidboss_open;
		// 军团入侵gs是否开放军团pvp 0不开放 1开放
		[ProtoMember(9)]
		public int raidboss_pvp_open;
		// 聊天gs的url
		[ProtoMember(10)]
		public string chat_url;
		// 聊天gs是否开发0/1
		[ProtoMember(11)]
		public int chat_open;
	}
}
