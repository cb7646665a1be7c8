/*
 * Runs the chat connection for world and guild channels. The lazily created singleton opens the
 * socket and registers handlers for auth, ping and errors. It then waits until the connector is
 * alive or about two seconds pass, and sends auth. The auth reply registers the chat handlers and
 * enters the chat system. Incoming messages go into two ChatMsgs buffers, set red tips and
 * PlayerPrefs markers, and refresh every registered panel. Failures go through recoverSocket,
 * which rebuilds the socket and calls closeChat from the fifth attempt on. createSeconds is a
 * static timer shared by createSocket and FixedUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ChatManager : MonoBehaviour
{
    /// <summary>
    /// 生成这个对象的时开始计时，如果在2s后没有用，则作废
    /// </summary>
    static float createSeconds = -1;
    /// <summary>
    /// Destroyed panels compare equal to null in Unity, so they are purged before the duplicate
    /// check, leaving each live transform listed once.
    /// </summary>
    public void registPanel(Transform ts)
    {
        chatPanels.RemoveAll(p => p == null);
        if (chatPanels.Contains(ts)) return;
        chatPanels.Add(ts);
    }

    #region properties

    /// <summary>
    /// GuildChatPanel用到
    /// </summary>
    public List<SocketCommandDataObjects.ChatMsgInfo> worldChatItems { get { return worldMsgs.msgs; } }
    /// <summary>
    /// closeChat empties both channels through these two properties.
    /// </summary>
    public List<SocketCommandDataObjects.ChatMsgInfo> guildChatItems { get { return guildMsgs.msgs; } }

    static ChatManager m_instance;
    List<Transform> chatPanels = new List<Transform>();
    ChatMsgs worldMsgs = new ChatMsgs(ChannelType.world);
    ChatMsgs guildMsgs = new ChatMsgs(ChannelType.guild);

    /// <summary>
    /// Stays at 50 until the EnterChatSystem reply overwrites it with word_len.
    /// </summary>
    public int lengthLimit = 50;
    /// <summary>
    /// Filled from the interval field of the EnterChatSystem reply; nothing here reads it.
    /// </summary>
    public int interval;

    public int SDKinit = -1;

    /// <summary>
    /// Counts recoverSocket calls since the last successful EnterChatSystem reply, which resets it
    /// to 0. Start only connects while it is below 5, and recoverSocket calls closeChat once it
    /// reaches 5.
    /// </summary>
    private int tryCount;
    private bool _socketOpened;
    /// <summary>
    /// Setting this also shows or hides every live registered panel, so the panels follow the
    /// connection state.
    /// </summary>
    public bool socketOpened { 
        get { return _socketOpened; }
        set
        {
            _socketOpened = value;
            chatPanels.ForEach(panel => { if (panel != null) Util.SetActiveSafe(panel, _socketOpened); });
        }
    }
    #endregion

    /// <summary>
    /// Creates a GameObject carrying this component that survives scene loads. OnDestroy clears
    /// m_instance, so the next access builds a fresh one.
    /// </summary>
    public static ChatManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("ChatManager");
                m_instance = go.AddComponent<ChatManager>();
                DontDestroyOnLoad(go);
            }
            return m_instance;
        }
    }

    /// <summary>
    /// The coroutine checks this condition each frame. It ends once the connector reports alive or
    /// createSeconds, advanced in FixedUpdate, passes 2.
    /// </summary>
    WaitUntil wait = new WaitUntil(() => ChatSocketConnector.Instance.isAlive() || createSeconds > 2f);
    void Start()
    {
        Debug.Log("chatManager start");
		// Start only begins connecting when the socket is closed and fewer than five attempts have
		// been made.
		if (!socketOpened && tryCount < 5)
			StartCoroutine (Instance.createSocket ());
	}
    void OnDestroy()
    {
        // Tearing down the connector here keeps a socket from outliving the manager; clearing the
        // field lets Instance rebuild.
        ChatSocketConnector.Instance.destroy();
        m_instance = null;
    }

    private GameObject currScene { get {
            return SceneMgr.Instance.Cur;
        }
    }

    /// <summary>
    /// All handlers are registered against the current scene object before waiting, so no early
    /// reply is missed. The auth message goes out only after the wait.
    /// </summary>
    public IEnumerator createSocket()
    {
        createSeconds = 0f;
        ChatSocketConnector.Instance.create();

        // auth的回应
        ChatSocketConnector.Instance.registServerHandler<SocketCommandDataObjects.AuthInfo>(currScene, SocketCommandDataObjects.SocketServerCommand.AuthInfo,
            (SocketCommandDataObjects.AuthInfo obj) =>
            {
                // A successful auth reply moves on to the second stage, which registers the chat
                // handlers and enters the chat system.
                registChatSocket();
            });

        // ping的回应
        ChatSocketConnector.Instance.registServerHandler<SocketCommandDataObjects.PingInfo>(currScene, SocketCommandDataObjects.SocketServerCommand.Ping, 
             (SocketCommandDataObjects.PingInfo obj) =>
             {
                 // The server's ping is answered with a client ping.
                 SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Ping).sendChatCmd();
             });

        // 错误处理
        ChatSocketConnector.Instance.registErrorHandler(() =>
            {
            	Debug.Log ("error handler");
                // Returning when the socket is already closed keeps repeated error callbacks from
                // starting several recoveries.
                if (!socketOpened) return;
                socketOpened = false;
                recoverSocket();
            });

        // 服务器主动发送的错误信息
        ChatSocketConnector.Instance.registServerHandler<SocketCommandDataObjects.ErrorInfoCmd>(currScene, SocketCommandDataObjects.SocketServerCommand.ErrorInfo,
            (SocketCommandDataObjects.ErrorInfoCmd obj) =>
            {
                // Code 1 shows an alert whose callback logs out. Code 2 recovers silently. Code 3
                // only alerts. Any other code marks the socket closed, alerts and recovers.
                if (obj.code == 1)
                {
                    // 需要重新登录
                    Util.Alert(obj.msg, false, () => { SceneMgr.Instance.Logout(true); });
                }
                else if (obj.code == 2)
                {
                    // 可以重发
                    recoverSocket();    

                }
                else if (obj.code == 3)
                {
                    // 错误消息
                    Util.Alert(obj.msg);
                }
                else
                {
                    // 错误消息
                    socketOpened = false;
                    Util.Alert(obj.msg);
                    recoverSocket();
                }
            });

        // Suspends until the connector is alive or the two-second window has run out.
        yield return wait;

        // Stops the timer before the check so FixedUpdate no longer counts it.
        createSeconds = -1f;
        if (ChatSocketConnector.Instance.isAlive())
        {
            sendAuthInfo();
        }
        else
        {
            // Reached on timeout. This counts as a failed attempt and tries again.
            recoverSocket();
        }

    }

    /// <summary>
    /// Time.deltaTime inside FixedUpdate gives the fixed step, so the connect timer advances in
    /// fixed steps.
    /// </summary>
    void FixedUpdate()
    {
        if (createSeconds >= 0)
            createSeconds += Time.deltaTime;

		// The count check avoids the expiry scan when there are no invites. Panels are refreshed
		// only when removeTimeUpInviteMsgs reports true.
		if (guildMsgs.inviteMsgs.Count > 0 && guildMsgs.removeTimeUpInviteMsgs ()) {
			chatPanels.ForEach( panel => { 
				if (panel != null) {
					Util.SetActiveSafe (panel, true);
					panel.GetComponent<GuildChatPanel> ().refreshMsgs ();
				} 
			});
			// Once every invite has expired, both invite red tips are cleared.
			if (guildMsgs.inviteMsgs.Count <= 0)
			{
				RedTipManager.Instance.chatInvite = false;
				RedTipManager.Instance.raidInvite = false;
			}
		}
    }

    /// <summary>
    /// The server sees the raw fields and a sign computed from them. For example, uid "a", gs_id 3,
    /// player 7, sid "s" and key "k" hash the string "a_3_7_s_k".
    /// </summary>
    private void sendAuthInfo()
    {
        // sign认证,md5(uid+'_'+gs_id+'_'+player_id+'_'+sid+'_'+key)
        string sign = Util.md5(PlayerData.Instance.uid + "_" + SocketServerConnector.gsid + "_" + PlayerData.Instance.playerID + "_"
            + ServerConnector.Instance.getSID() + "_" + ChatSocketConnector.Instance.KEY);

        SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.Auth).addSendData<string>("uid", PlayerData.Instance.uid)
            .addSendData<int>("gs_id", SocketServerConnector.gsid)
            .addSendData<int>("player_id", PlayerData.Instance.playerID)
            .addSendData<string>("sid", ServerConnector.Instance.getSID())
            .addSendData<string>("sign", sign).sendChatCmd();
    }

    /// <summary>
    /// tryCount rises on every call, even when no rebuild happens. The rebuild only runs while this
    /// component exists and the current scene object is active.
    /// </summary>
    public void recoverSocket()
    {
        Debug.Log("recoverSocket");
        if (tryCount >= 5)
        {
            closeChat();
        }
        // this != null uses Unity's destroyed-object check, so a destroyed manager does not
        // restart the coroutine.
        if (this != null && currScene.activeSelf)
        {
            ChatSocketConnector.Instance.destroy();
            socketOpened = false;
			StartCoroutine (createSocket ());
        }
        tryCount += 1;
    }

    /// <summary>
    /// auth收到正确的返回后，才能发送这些消息
    /// </summary>
    public void registChatSocket()
    {
        // This is the second stage of connecting, started by the auth reply. It registers the
        // enter, guild-message and world-message handlers, then sends EnterChatSystem.
        Debug.Log("chat regist");
        //进入聊天系统返回
        ChatSocketConnector.Instance.registServerHandler<SocketCommandDataObjects.ChatInfo>(currScene, SocketCommandDataObjects.SocketServerCommand.EnterChatSystem,
            (SocketCommandDataObjects.ChatInfo obj) =>
            {
                Debug.Log("EnterChatSystem succeed");
                // A successful entry reopens the panels and resets the attempt counter.
                socketOpened = true;
                tryCount = 0;
                if (!string.IsNullOrEmpty(obj.guild_msgs))
                {
                    guildMsgs.reloadMsgs(obj.guild_msgs);
					// The newest message is keyed as player id plus time, for example 12 and 345
					// give "12_345". The red tip lights only when this key differs from the last
					// one stored.
					string chatID = guildMsgs.lastMsg.playerid + "_" + guildMsgs.lastMsg.time;
					string oldChatID = PlayerPrefs.GetString ("last_guild_chat", string.Empty);
					if (!string.Equals (chatID, oldChatID)) {
						PlayerPrefs.SetString ("last_guild_chat", chatID);
						RedTipManager.Instance.guildChat = true;
					}
                }
                if (!string.IsNullOrEmpty(obj.world_msgs))
                {
                    worldMsgs.reloadMsgs(obj.world_msgs);
					string chatID = worldMsgs.lastMsg.playerid + "_" + worldMsgs.lastMsg.time;
					string oldChatID = PlayerPrefs.GetString ("last_world_chat", string.Empty);
					if (!string.Equals (chatID, oldChatID)) {
						PlayerPrefs.SetString ("last_world_chat", chatID);
						RedTipManager.Instance.worldChat = true;
					}
                }
                // Server limits replace the defaults on each successful entry.
                lengthLimit = obj.word_len;
                interval = obj.interval;

                // Each live panel is shown and told that entry finished.
                chatPanels.ForEach(panel => { if (panel != null){ Util.SetActiveSafe(panel, true); panel.GetComponent<GuildChatPanel>().enterSystemCallback(); } });
            });

		ChatSocketConnector.Instance.registServerHandler<SocketCommandDataObjects.ChatMsgInfo>(currScene, SocketCommandDataObjects.SocketServerCommand.GuildChatMsg,
            (SocketCommandDataObjects.ChatMsgInfo obj) =>
            {
                Debug.Log("chatItems.Add(obj);");
				guildMsgs.AddMsg(obj);

				// Messages from other players light the guild red tip. Types 3 and 4 are excluded
				// because they raise the raid invite tip instead.
				if (obj.playerid != PlayerData.Instance.playerID && obj.msg_type != 3 && obj.msg_type != 4)
                {
                    RedTipManager.Instance.guildChat = true;
                }
                if ( obj.msg_type == 3 || obj.msg_type == 4)
                {
					RedTipManager.Instance.raidInvite = true;
                }
				else
                {
					// Only types other than 3 and 4 move the last-seen marker, so invites never
					// count as the newest chat.
					PlayerPrefs.SetString ("last_guild_chat", obj.playerid + "_" + obj.time);
                }

				chatPanels.ForEach( panel => { 
					if (panel != null) {
						Util.SetActiveSafe (panel, true);
						panel.GetComponent<GuildChatPanel> ().refreshMsgs ();
					} 
				});
            });
        ChatSocketConnector.Instance.registServerHandler<SocketCommandDataObjects.ChatMsgInfo>(currScene, SocketCommandDataObjects.SocketServerCommand.WorldChatMsg,
            (SocketCommandDataObjects.ChatMsgInfo obj) =>
            {
                Debug.Log("chatItems.Add(obj);");
				worldMsgs.AddMsg(obj);

				// Same filtering as the guild handler, applied to the world channel and its own
				// red tip and marker.
				if (obj.playerid != PlayerData.Instance.playerID && obj.msg_type != 3 && obj.msg_type != 4)
                {
                    RedTipManager.Instance.worldChat = true;
                }
                if (obj.msg_type == 3 || obj.msg_type == 4)
                {
					RedTipManager.Instance.raidInvite = true;
                }
				else
                {
					PlayerPrefs.SetString ("last_world_chat", obj.playerid + "_" + obj.time);
                }

				chatPanels.ForEach( panel => { 
					if (panel != null) {
						Util.SetActiveSafe (panel, true);
						panel.GetComponent<GuildChatPanel> ().refreshMsgs ();
					} 
				});
            });

        // 进入聊天系统
        SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.EnterChatSystem).sendChatCmd();
    }

    /// <summary>
    /// Runs only while the manager exists and the scene object is active. It closes the socket,
    /// empties both channels and destroys the manager. It also removes the "Loom" object unless the
    /// current scene is Guild.
    /// </summary>
    public void closeChat()
    {
        if (this != null && currScene.activeSelf)
        {
            ChatSocketConnector.Instance.destroy();
            socketOpened = false;
            worldChatItems.Clear();
            guildChatItems.Clear();
            StopCoroutine("createSocket");
            Destroy(gameObject);
            GameObject obj = GameObject.Find("Loom");
            if (obj != null && SceneMgr.Instance.current != GScene.Guild)
                Destroy(obj);
        }
    }

    public void back()
    {
		// Each live panel plays its reverse animation.
		chatPanels.ForEach( panel => { if (panel != null) panel.GetComponent<GuildChatPanel>().playReverse(); });
    }

    public bool isOpened()
    {
        bool res = false;
		// The result is the static GuildChatPanel.isOpened when at least one live panel is
		// registered, and false otherwise.
		chatPanels.ForEach( panel => { if (panel != null) res = GuildChatPanel.isOpened; });
        return res;
    }
	public void removeMsg(SocketCommandDataObjects.ChatMsgInfo msg)
	{
		// The guild channel is searched first by ==, then the world channel. Panels are refreshed
		// even when no message was found.
		if (guildMsgs.msgs.Exists (m => m == msg)) {
			guildMsgs.removeMsg (msg);
		}
		else if (worldMsgs.msgs.Exists (m => m == msg)) {
			worldMsgs.removeMsg (msg);
		}
		chatPanels.ForEach( panel => { 
			if (panel != null) 
				panel.GetComponent<GuildChatPanel> ().refreshMsgs (); 
		});;
	}
}
