/*
 * Builds a JSON message for a socket server. The constructor puts the command name under "type",
 * addSendData adds further keys in a chain, and send serializes the whole table. The message goes
 * to the game socket, or to the chat socket for sendChatCmd or connectorType 1.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using SocketCommandDataObjects;

public class SocketClientCommand
{
	public SocketClientCommand(ClientCommand c)
	{
		sendData.Add("type", c.command());
	}

	public int turn { get; private set; }
	public static SocketClientCommand create(ClientCommand command, int turn = 0)
	{
		SocketClientCommand c = new SocketClientCommand(command);
		// turn is kept on the object only and is never added to sendData.
		c.turn = turn;
		return c;
	}

	public SocketClientCommand addSendData<T>(string key, T value)
	{
		// Hashtable.Add throws on a repeated key, including "type", which the constructor already
		// set.
		sendData.Add(key, value);
        return this;
	}

    public void send(Action<bool> completedAction = null)
    {
        SocketServerConnector.Instance.send(JsonConvert.SerializeObject(sendData), completedAction);
    }

    public void send(int connectorType, Action<bool> completedAction = null)
    {
		// Values other than 0 and 1 send nothing and never call completedAction.
		if (connectorType == 0)
		{
            SocketServerConnector.Instance.send(JsonConvert.SerializeObject(sendData), completedAction);
        }
        else if (connectorType == 1)
		{
			ChatSocketConnector.Instance.send(JsonConvert.SerializeObject(sendData), completedAction);
		}
    }

    /// <summary>
    /// 発送聊天协议
    /// </summary>
    /// <param name="completedAction"></param>
    public void sendChatCmd(Action<bool> completedAction = null)
    {
        ChatSocketConnector.Instance.send(JsonConvert.SerializeObject(sendData), completedAction);
    }
	private System.Collections.Hashtable sendData = new System.Collections.Hashtable();
}
