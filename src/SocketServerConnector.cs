using System;
using WebSocketSharp;
using UnityEngine;
using System.Collections;
using SocketCommandDataObjects;
using Newtonsoft.Json;

/// <summary>
/// Shape of an incoming message: type names the command and result is deserialized as T.
/// </summary>
class SocketResult<T> where T : class{

	public T result;

	public string type = string.Empty;
}

public class SocketServerConnector
{

	public static int raidBossOpen = 0;

	public static int raidBossPvpOpen = 0;

    public static int gsid = 0;

	private static SocketServerConnector instance;

	protected WebSocket client;

	private Hashtable handlers;

	private SocketErrorHandler errorHandler;

	private SocketCloseHandler closeHandler;

	private Loom l;

    public string url = string.Empty;

    public string KEY = "YOUR_SOCKET_KEY";

    /// <summary>
    /// Callbacks from the socket thread are passed to the main thread through
    /// Loom.QueueOnMainThread.
    /// </summary>
    protected SocketServerConnector()
	{
		l = Loom.Current;
		handlers = new Hashtable();
	}

	public static SocketServerConnector Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SocketServerConnector();
            }
            return instance;
        }
    }


    /// <summary>
    /// socketを作る
    /// </summary>
    public void create()
	{
		// Recreates the Loom dispatcher if its GameObject is gone, so socket callbacks can still
		// reach the main thread.
		if (!GameObject.Find("Loom"))
		{
			Loom.Reset();
		}
        // Does nothing while a client exists; call close first to reconnect, for example with a
        // new url.
        if (client == null)
        {
            try
            {
                client = new WebSocket(url);
                registEvent();
                // Connect blocks until the handshake ends.
                client.Connect();
            }
            catch (Exception)
            {
                Util.Alert(StrUtil.GetText("str_10003"), false);
            }
        }
	}

	/// <summary>
	/// socketを破壊する
	/// </summary>
	public void destroy()
	{
		close();
	}

	public void connect()
	{
	}

	/// <summary>
	/// socketを閉じる
	/// </summary>
	public void close()
	{
		if (client == null)
			return;
		// Closing runs on a worker thread, but the client is dropped at once and all registered
		// handlers are cleared, so they must be registered again after create.
		new System.Threading.Thread(client.Close) { IsBackground = true }.Start();
		client = null;
		handlers.Clear();
	}

	/// <summary>
	/// socketが生きかどうか調べる
	/// </summary>
	/// <returns><c>socket が生きだったらtrue</c>, <c>そうじゃなかったらfalse</c>.</returns>
	public bool isAlive()
	{
		if (client == null)
			return false;

		return client.IsAlive;
	}

	/// <summary>
	/// データを送る
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="completedAction">Completed action.</param>
	public void send(string data, System.Action<bool> completedAction)
	{
        Debug.Log("socket send " + data);
		// With no client the data is dropped and completedAction is not called.
		if (client == null)
			return;
        client.Send(data);
        if (completedAction != null) completedAction(true);
	}

	/// <summary>
	/// socketイベントを登録する
	/// </summary>
	public void registEvent()
	{
		if (client == null)
			return;
		// websocket-sharp raises these events off the main thread, so handlers are queued onto the
		// main thread where Unity objects can be used.
		client.OnOpen += (sender, e) =>
		{
            Debug.Log("socket open");
        };
		client.OnClose += (sender, e) =>
		{
            Debug.Log("socket close");
            if (closeHandler != null)
			{
				Loom.QueueOnMainThread(() =>
				{
					closeHandler();
				});
			}
		};
		client.OnError += (sender, e) =>
		{
            Debug.Log("socket error " + e.Message);
			if (errorHandler != null)
			{
				Loom.QueueOnMainThread(() =>
				{
					errorHandler();
				});
			}
		};
	}

	/// <summary>
	/// 回線が切れたときの処理を登録する
	/// </summary>
	/// <param name="h">コールバック</param>
	public void registCloseHandler(SocketCloseHandler h)
	{
		closeHandler = h;
	}

	/// <summary>
	/// エラー発生した時の処理を登録する
	/// </summary>
	/// <param name="h">コールバック</param>
	public void registErrorHandler(SocketErrorHandler h)
	{
		errorHandler = h;
	}

	/// <summary>
	/// サーバーからの送られたデータに対する処理を登録する
	/// </summary>
	/// <typeparam name="T">データの型</typeparam>
	/// <param name="o">呼び出したクラスのオブジェクト</param>
	/// <param name="cmd">呼び出したい命令</param>
	/// <param name="handler">登録する処理</param>
	public void registServerHandler<T>(GameObject o, SocketServerCommand cmd, SocketServerHandler<T> handler) where T : class
	{
		// Only the first handler per command is kept; later registrations for the same command are
		// ignored until close clears the table.
		if (handlers.ContainsKey(cmd.command()))
			return;
		try
		{
			// With no client yet, nothing is stored, so the command can be registered again once
			// create has built the client.
			if (client == null)
				return;
			handlers[cmd.command()] = handler;
			// One listener is attached per registered command; each parses every text message and
			// forwards only those whose type matches.
			client.OnMessage += (sender, e) =>
			{
				try
				{
					if (e.IsText)
					{
                        Debug.Log("socket receiver " + e.Data);
						SocketResult<T> d = null;
						d = JsonConvert.DeserializeObject<SocketResult<T>>(e.Data);
						if (d.type == cmd.command())
						{
                            Loom.QueueOnMainThread( () => 
							{
								// Checked again on the main thread because close may have cleared
								// the table in between.
								if (handlers.ContainsKey(cmd.command()))
								{
									((SocketServerHandler<T>)handlers[cmd.command()])(d.result);
								}
							});
						}
					}
				}
				catch (System.Exception ex)
				{
					Debug.Log(ex);
				}
			};
		}
		catch (System.Exception)
		{
		}
			
	}

	/// <summary>
	/// ハンドラーから登録の解除をします
	/// あんまり使わない
	/// </summary>
	/// <param name="cmd">登録解除する命令</param>
	public void unregistServerHandler(SocketServerCommand cmd)
	{
	}

}


/// <summary>
/// チャットサーバー通信クラス
/// </summary>
public class ChatSocketConnector : SocketServerConnector
{
	private static ChatSocketConnector instance;

    /// <summary>
    /// Hides the base KEY; code reading KEY through a SocketServerConnector reference sees the base
    /// value.
    /// </summary>
    public string KEY = "YOUR_CHAT_KEY";

    public ChatSocketConnector() : base () {

    }

	/// <summary>
	/// A separate singleton from SocketServerConnector.Instance, so game and chat keep their own
	/// client and handlers.
	/// </summary>
	public static new ChatSocketConnector Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ChatSocketConnector();
			}
			return instance;
		}
	}

	/// <summary>
	/// チャットサーバー用
	/// </summary>
	public new void create()
	{
		if (!GameObject.Find("Loom"))
		{
			Loom.Reset();
		}
		if (client == null)
		{
			try
			{
				client = new WebSocket(url);
				registEvent();
                // Connect blocks until the handshake ends, as the game connector's does; isAlive
                // then tells whether it opened.
                client.Connect();
			}
			catch (Exception)
			{
				Util.Alert(StrUtil.GetText("str_10003"), false);
			}
		}
	}


}
