/*
 * Derives from ResponceBase and declares no fields of its own.
 */
using ProtoBuf;

namespace CommandDataObjects
{
    public class GuildCompletetaskusejewelResponce : ResponceBase
    {
    }
}
