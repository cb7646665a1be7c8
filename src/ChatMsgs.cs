/*
 * Keeps the chat history of one channel. It holds a time-ordered message list capped at 200, a
 * separate list of invite messages of types 3 and 4, and the newest ordinary message. AddMsg
 * inserts single messages, and reloadMsgs replaces everything from a compressed batch.
 * removeTimeUpInviteMsgs drops invites past their age limit from both lists.
 */
using System;
using System.Collections.Generic;
using SocketCommandDataObjects;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Chat msgs.
/// </summary>
public class ChatMsgs
{
    public ChannelType channel;
    public ChatMsgInfo lastMsg;
    public List<ChatMsgInfo> msgs;
    public List<ChatMsgInfo> inviteMsgs;
    /// <summary>
    /// Cap on msgs only; inviteMsgs has no cap of its own.
    /// </summary>
    int limit = 200;
    /// <summary>
    /// Invite age limit, in the same units as message times and server time.
    /// </summary>
    int inviteTimeUp = 900;           //过期时间


    /// <summary>
    /// Initializes a new instance of the <see cref="ChatMsgs"/> class.
    /// </summary>
    /// <param name="c">C.</param>
    public ChatMsgs(ChannelType c)
    {
        channel = c;
        msgs = new List<ChatMsgInfo>();
        inviteMsgs = new List<ChatMsgInfo>();
        // A placeholder with time 0 lets the first ordinary message with a positive time replace
        // it.
        lastMsg = new ChatMsgInfo();
        lastMsg.time = "0";
    }

    /// <summary>
    /// Adds the message.
    /// </summary>
    /// <param name="info">Info.</param>
    public void AddMsg(ChatMsgInfo info)
    {
        //保证msg按照时间排序
        var indexTo = msgs.FindLastIndex(i => int.Parse(i.time) <= int.Parse(info.time)) + 1;
        // The message goes after the last one whose time is not later. With times 10, 20 and 30, a
        // new 20 lands at index 2; an empty list gives index 0.
        msgs.Insert(indexTo, info);
        
        // Over the cap, the oldest entry is dropped from msgs; an invite dropped this way stays in
        // inviteMsgs.
        if (msgs.Count > limit)
            msgs.RemoveAt(0);
        // Only ordinary messages with a strictly newer time become lastMsg.
        if (int.Parse(info.time) > int.Parse(lastMsg.time) && 
            info.msg_type != 3 &&
            info.msg_type != 4)
            lastMsg = info;

        //RaidInvite
        if (info.msg_type == 3 ||
            info.msg_type == 4)
            inviteMsgs.Add(info);
    }

    /// <summary>
    /// Removes the message.
    /// </summary>
    /// <param name="msg"></param>
    public void removeMsg(ChatMsgInfo msg)
    {
        if (msgs != null)
            msgs.Remove(msg);
        if (inviteMsgs != null)
            inviteMsgs.Remove(msg);
    }

    /// <summary>
    /// Reloads the message.
    /// </summary>
    public void reloadMsgs(string msgStr)
    {
        // Errors in decoding, unzipping or parsing are logged and swallowed, so the lists may then
        // hold only part of the batch.
        try
        {
            //解码decode
            byte[] bytes = Convert.FromBase64String(msgStr);
            //解压zip
            string json = bytes.UnZip();
            // The payload is a JSON list of strings, each a ChatMsgInfo JSON object; a null or
            // empty list leaves the current messages untouched.
            var list = JsonConvert.DeserializeObject<List<string>>(json);
            if (list != null && list.Count > 0)
            {
                msgs.Clear();
                inviteMsgs.Clear();
                list.ForEach(m => {
                    var cmi = JsonConvert.DeserializeObject<ChatMsgInfo>(m);
                    msgs.Add(cmi);

                    //RaidInvite
                    if (cmi.msg_type == 3 || cmi.msg_type == 4)
                    {
                        inviteMsgs.Add(cmi);
                        RedTipManager.Instance.raidInvite = true;
                    }
                    else if (int.Parse(cmi.time) > int.Parse(lastMsg.time)) {
                        lastMsg = cmi;
                    }
                });
                msgs = msgs.OrderBy(o => o.time).ToList();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
        }
    }

    /// <summary>
    /// Returns true when at least one expired invite was removed.
    /// </summary>
    public bool removeTimeUpInviteMsgs() {
        if (inviteMsgs == null)
            return false;
        bool refresh = false;
        int time = TimeManager.Instance.NowIntServer;            //当前时间
        for (var i = 0; i < inviteMsgs.Count; i++)
        {
            ChatMsgInfo info = inviteMsgs[i];
            if (info.msg_type == 3 || info.msg_type == 4)
            {
                // An invite expires once more than 900 has passed, so with now 10000 and time 9000
                // the difference of 1000 removes it.
                if (time - int.Parse(info.time) > inviteTimeUp)
                {
                    msgs.Remove(info);
                    inviteMsgs.Remove(info);
                    // Removing an item shifts the later ones down, so the index steps back to
                    // check the item now at i.
                    i--;
                    refresh = true;
                }
            }
        }
        return refresh;
    }
}
