/*
 * Plain data holders for socket messages: fight creation and setup, in-fight command batches,
 * errors, chat, PVP map entry and a raid-boss PVP result. They carry no methods and relate only
 * through nesting. FightInfoCmd lists FightPlayerInfo entries, and each of those holds
 * CommandDataObjects.HeroOneResponce records. CommandsInfoCmd batches CommandInfo entries, and
 * PvpEnterMapInfo lists PvpEnemyTeam entries. MapExitInfo has no fields, so it carries no data
 * beyond its type.
 */
using System.Collections.Generic;

namespace SocketCommandDataObjects
{
    // 战斗玩家信息
    public class FightPlayerInfo
    {
        public int id;                               // 玩家ID
        public int bot;                              // Bot AI
        /// <summary>
        /// The hero type comes from the CommandDataObjects namespace, not from this one.
        /// </summary>
        public List<CommandDataObjects.HeroOneResponce> heros; // 玩家英雄
    };
   
    // 创建战斗的输入
    public class CreateFightCmd
    {
        public string room_key;
        public int room_id;
    };

    // 战斗的基本信息
    public class FightInfoCmd
    {
        public int seed;                             // 随机种子
        public int interval;                         // 时间间隔 毫秒
        /// <summary>
        /// Each entry pairs a player id and bot value with that player's hero list.
        /// </summary>
        public List<FightPlayerInfo> players;        // 玩家队伍
    };

    // 战斗的操作指令
    public class CommandInfo
    {
        public int w;                                // 波次（世界等级）
        public int a;                                // 动作 
        public int h;                                // 英雄 
    };

    // 战斗的操作指令
    public class CommandsInfoCmd
    {
        public int pt;                               // 玩家ID
        public int v;                                // 版本
        /// <summary>
        /// Commands keep their list order, so the order the batch was built in is the order a
        /// reader sees.
        /// </summary>
        public List<CommandInfo> cs;                 // 命令队列
    };

    // 错误信息
    public class ErrorInfoCmd
    {
        public string msg;                            // 消息
        public int code;                              // 代码
    };

    //////////////////////聊天消息结构///////////////////
    public class ChatInfo
    {
        /// <summary>
        /// Both chat channels are held as single strings here, not as lists of ChatMsgInfo.
        /// </summary>
        public string guild_msgs;                      // 公会聊天
        public string world_msgs;                      // 世界聊天
        public int word_len;                           // 字节数
        public int interval;                           // 间隔时间
    }

    public class ChatMsgInfo
    {
        /// <summary>
        /// The shown values are 1 for world and 2 for guild; no other value is distinguished by
        /// this class.
        /// </summary>
        public int msg_type;                           //  世界消息 1    公会消息 2
        public string msg;                             //  聊天信息
        /// <summary>
        /// The send time is kept as a string, so any date handling falls to whoever reads it.
        /// </summary>
        public string time;                            //  发送消息时间
        public int playerid;                           //  发送人ID
        public int guild_role;                         //  消息发送人在公会的第几层
        public string player_name;                     //  发送人名字
        public int iconid;                             //  发送人头像
    }

    //////////////////////////////////////////////////////////
    ///////////////////////////PVP////////////////////////////
    public class PvpMapChooseInfo                      // 选择地图的返回值
    {
        public string choose;                          // 给服务器的对战传值方式 
    }

    // PVP的玩家队伍信息
    public class PvpEnemyTeam
    {
        public int id;
	    public string players;
	    public int num;
	    public int guildid;
	    public string guildname;
        /// <summary>
        /// players, card_data and fight_tm are plain strings, so any structure inside them must be
        /// read out by the consumer of this class.
        /// </summary>
        public string card_data;
        public string fight_tm;
    }

    // 进入PVP地图的返回信息
    public class PvpEnterMapInfo
    {
        public List<PvpEnemyTeam> teams;
    }

    //////////////////////////////////////////////////////////
    //////////////////////广播网关服务器//////////////////////
    public class RaidBossPvpInfo
    {
        public int raidboss_pvp_award_week;
        public int score;
        public int count;
        public int rank;
    }

    // 退出地图的返回信息
    public class MapExitInfo
    {

    }
}
