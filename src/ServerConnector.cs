using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using CommandDataObjects;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;

/**
 * サーバーとのやり取りを行います
 * シングルトンになってます。
 */
public class ServerConnector {

	private static ServerConnector instance;

	private string sid = string.Empty;

    /// <summary>
    /// 被踢下线的code
    /// </summary>
    List<int> backtoLogincode = new List<int>()
    {
        10003,
        10006,
        10010,
        10013,
        10014,
        10017,
        9991017,
    };

    /// <summary>
    /// 请求反馈弹出错误的code
    /// </summary>
    List<int> vipFeedCode = new List<int>()
    {
        9992001,
        9992005,
    };

	/// <summary>
	/// Private, so the only instance is the one handed out by Instance.
	/// </summary>
	private ServerConnector()
	{
	}

	/**
	 * インスタンスの作成されていない場合は作成
	 * すでにある場合はそのインスタンスを返却
	 */
	public static ServerConnector Instance
	{
		get
		{
			// Created lazily on first access with no locking, so the first access is expected to
			// come from one thread.
			if ( instance == null){
				instance = new ServerConnector();
			}
			return instance;
		}
	}

	/// <summary>
	/// Returns an empty string until sid is assigned.
	/// </summary>
	public string getSID()
	{
		return sid;
	}

	/// <summary>
	/// Senders whose request is still running; a second send from one of them is dropped.
	/// </summary>
	private readonly List<Transform> busy = new List<Transform>();

	/// <summary>
	/// Sends cmd over HTTP (Game commands carry the sid) and reads the reply
	/// {errcode, errtype, errmsg, param, gzip, encrypt, result}. On success a Pinfo block in the
	/// result is applied to PlayerData first; an error code is shown to the player. The callback
	/// gets the code, or -1 when no reply could be read.
	/// </summary>
	public IEnumerator send<T>(ServerCommand cmd, CommandCallback<T> callback, Transform sender) where T : class
	{
		string url = cmd.url;
		if (url.Length == 0)
		{
			Debug.LogError("no url for " + cmd.command.command());
			callback(-1, null);
			yield break;
		}
		if (sender != null)
		{
			if (busy.Contains(sender))
				yield break;
			busy.Add(sender);
		}

		string param = cmd.param;
		if (cmd.needsEncryption && sid.Length > 0)
			param += "&sid=" + WWW.EscapeURL(sid);
		WWW www = cmd.sendType == ServerCommand.SendType.Post
			? new WWW(url, System.Text.Encoding.UTF8.GetBytes(param))
			: new WWW(url + param);
		ServerListener.Instance.wwws.Add(www);
		yield return www;
		busy.Remove(sender);

		int code = -1;
		string errmsg = string.Empty, errparam = string.Empty;
		T obj = null;
		try
		{
			if (!string.IsNullOrEmpty(www.error))
				throw new System.Exception(www.error);
			JObject json = JObject.Parse(www.text);
			Result<T> head = json.ToObject<Result<T>>();
			ResultCrypt crypt = json.ToObject<ResultCrypt>();
			if (crypt.encrypt != 0)
				throw new System.Exception("encrypted reply");
			JToken result = json["result"];
			if (crypt.gzip == 1 && result != null && result.Type == JTokenType.String)
				result = JToken.Parse(result.ToString().Base64AndGZipDecompress());
			if (result == null || result.Type == JTokenType.Null)
				result = head.errcode == 0 ? new JObject() : null;
			obj = result == null ? null : result.ToObject<T>();
			code = head.errcode;
			errmsg = head.errmsg;
			errparam = head.param;
		}
		catch (System.Exception e)
		{
			Debug.LogError(cmd.command.command() + " failed: " + e.Message);
			callback(-1, null);
			yield break;
		}

		if (code == 0)
		{
			SystemStartResponce start = obj as SystemStartResponce;
			if (start != null)
				sid = start.sid ?? string.Empty;
			ResponceBase rb = obj as ResponceBase;
			if (rb != null && rb.playerinfo != null)
			{
				PlayerData.Instance.SetPlayerInfo(rb.playerinfo);
				EventMgr.Ins.DoEvent(EvtType.Player_Info);
			}
		}
		else
		{
			try
			{
				string msg = StrUtil.GetText(errmsg, errparam);
				if (backtoLogincode.Contains(code))
					Util.Alert(msg, false, () => HelixSingleton<SceneMgr>.Instance.Logout());
				else if (vipFeedCode.Contains(code))
					Util.Alert(msg);
				else
					Util.Tip(msg);
			}
			catch (System.Exception e)
			{
				Debug.LogError("error " + code + " not shown: " + e.Message);
			}
		}
		callback(code, obj);
	}

}
