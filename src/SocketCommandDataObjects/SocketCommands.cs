namespace SocketCommandDataObjects
{
    /// <summary>
    /// Commands the client sends on the raid and chat sockets; wire names are in CommandDefine.cs.
    /// </summary>
    public enum ClientCommand
    {
        Auth, Ping, GuildRewardInfo, CreateRoom, EnterRoom, LeaveRoom, ChangeFormation, GetReady,
        AddBot, AddPing, InPing, StartFight, EnterFight, LoadFightPlayer, PlayerCommand, End,
        GetRooms, EnterRaidbossSystem, EnterChatSystem, GuildChat, WorldChat, GuildOp,
        EnterRaidbossPvpSystem, Pvp_getRooms, Pvp_createRoom, Pvp_enterRoom, Pvp_leaveRoom,
        Pvp_changeFormation, Pvp_getReady, Pvp_enterMap, Pvp_exitMap, Pvp_mapOp, Pvp_startFight,
        Pvp_enterFight, Pvp_loadFightPlayer, Pvp_inPing, Pvp_pc, Pvp_end,
    }

    /// <summary>
    /// Messages the server sends on those sockets. PingInfo is another name for Ping.
    /// </summary>
    public enum SocketServerCommand
    {
        AuthInfo, Ping, GuildRewardInfo, AllRoomsInfo, RoomInfo, LeaveRoom, AddPing, InPing,
        CreateFight, EnterFight, StartFight, CommandsInfo, ErrorInfo, End, GetRooms, Reload,
        EnterRaidbossSystem, EnterChatSystem, GuildChatMsg, WorldChatMsg, EnterRaidbossPvpSystem,
        Pvp_roomsInfo, Pvp_leaveRoom, Pvp_roomInfo, Pvp_enterMap, Pvp_mapExit, Pvp_mapOp, Pvp_enter,
        Pvp_reload, Pvp_create, Pvp_inPing, Pvp_start, Pvp_ci, Pvp_end,
        PingInfo = Ping,
    }
}
