/*
 * Holds the friend system's client-side state in static members: pending applicants, candidate
 * players to add, and pass-through properties onto PlayerData for the friend list and friend
 * value. reloadData is a coroutine that sends FriendOpen. On a zero code its callback rebuilds
 * applicants, replaces the friend list, and sets the captain hero and friend value. It then
 * fetches candidates through reloadAddFriend only if none are cached. The two Ext classes wrap
 * server records with local status flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommandDataObjects;
using UnityEngine;
using KVDictionary = System.Collections.Generic.Dictionary<string, object>;

//该类只用于存储好友系统的数据及相关方法
public class FriendsInfo
{
    public static List<FriendApplyOneExt> applicants = new List<FriendApplyOneExt>();

    public static List<FriendRefreshPlayerOneExt> canAddPlayers = new List<FriendRefreshPlayerOneExt>();

    public static int friendValue
    {
        get
        {
            return PlayerData.Instance.friendValue;
        }
        set
        {
            PlayerData.Instance.friendValue = value;
        }
    }

    public static List<FriendOne> friends
    {
        get
        {
            return PlayerData.Instance.friendinfo.friends;
        }
        set
        {
            PlayerData.Instance.friendinfo.friends = value;
        }
    }

    private static int _MyCaptainHeroId = 0;
    public static int MyCaptainHeroId
    {
        get
        {
            // Zero means unset, so the fallback is retried on every read until a non-zero ID
            // sticks; with no origin cards it stays 0.
            if (_MyCaptainHeroId == 0)
            {
                //默认取原始卡片第一张卡片
                _MyCaptainHeroId = (PlayerData.Instance.originCards.Count <= 0) ? 0 : PlayerData.Instance.originCards[0].ID;
            }
            return _MyCaptainHeroId;
        }
        set
        {
            _MyCaptainHeroId = value;
        }
    }
 

    public static IEnumerator reloadData()
    {
        CommandCallback<FriendOpenResponce> onReturn = null;
        if (onReturn == null)
        {
            onReturn = delegate(int code, FriendOpenResponce obj)
            {
                if (code == 0)
                {
                    // Applicants are filtered against the friend list as it was before this
                    // response replaces it below.
                    applicants.Clear();

                    obj.applys.ForEach(one =>
                    {
                        if (!friends.Exists(c => c.playerid == one.playerid))
                        {
                            applicants.Add(new FriendApplyOneExt(one));
                        }
                    });
                    
                    // Clearing first also empties the old list object for anyone still holding it,
                    // before the reference is swapped to the server's list.
                    friends.Clear();

                    friends = obj.friends;

                    MyCaptainHeroId = obj.captain_heroinfo.heroid;

                    friendValue = obj.friend_value;
                }
            };
        }
        yield return ServerCommand.create(Command.FriendOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .send<FriendOpenResponce>(onReturn, null);

        // Candidates are refetched only when the cache is empty, so reopening keeps the existing
        // list and its isApplied flags.
        if (canAddPlayers.Count <= 0)
        {
            yield return reloadAddFriend(0);
        }
    }

    /// <summary>
    /// A non-zero code leaves the previous candidates untouched; on success players already in
    /// friends are dropped.
    /// </summary>
    public static IEnumerator reloadAddFriend(int playerId)
    {
        CommandCallback<FriendRefreshResponce> onReturn = null;
        if (onReturn == null)
        {
            onReturn = delegate(int code, FriendRefreshResponce obj)
            {
                if (code == 0)
                {
                    canAddPlayers.Clear();

                    obj.players.ForEach(one =>
                    {
                        if (!friends.Exists(c => c.playerid == one.playerid))
                        {
                            canAddPlayers.Add(new FriendRefreshPlayerOneExt(one));
                        }
                    });
                }
            };
        }

        yield return ServerCommand.create(Command.FriendRefresh, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue<int>("playerid", playerId)
            .send<FriendRefreshResponce>(onReturn, null);
    }
}

public class FriendRefreshPlayerOneExt
{
    public FriendRefreshPlayerOne baseInfo;

    /// <summary>
    /// A local flag starting false; the server record in baseInfo is kept as received.
    /// </summary>
    public bool isApplied = false;

    public FriendRefreshPlayerOneExt(FriendRefreshPlayerOne one)
    {
        baseInfo = one;
    }
}

public class FriendApplyOneExt
{
    public FriendApplyOne baseInfo;

    public bool isAccepted = false;

    public bool isDenied = false;

    public FriendApplyOneExt(FriendApplyOne one)
    {
        baseInfo = one;
    }
}
