/*
 * Gives guildTask a public constructor that takes no arguments and does nothing.
 */
namespace DataCSharp
{
partial class guildTask //行会任务表
        {
	           public guildTask()
             {
             }
}
}
