using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using MiniJSON;
using CommandDataObjects;
using System.Xml.Serialization;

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

}
