/*
 * Takes a chosen game server through to the Main scene. OnGameStart copies the server's endpoints
 * into static connector fields. A chain of requests then runs in this order: system_start,
 * player_get, player_create (only when no character exists), player_select and player_info, with
 * each step started from the previous step's success callback. Once player_info succeeds, the
 * component raises onStart, sets up the guide from the main guide id and loads Main.
 */
using UnityEngine;
using System.Collections;
using CommandDataObjects;
using System.Collections.Generic;
using ProtoBuf;

public class GameStartController : MonoBehaviour
{
	/// <summary>
	/// Handlers receive the playerid taken from the player_info reply; the event is raised once per
	/// successful chain, before the SDK role events.
	/// </summary>
	public delegate void startHandler(int playerid);
	/// <summary>
	/// Set only after player_create succeeds and read in InitData to also send Role_Create; nothing
	/// in this class resets it.
	/// </summary>
	private bool isNewRole;

	private static GameStartController _ins;
	public event startHandler onStart;
	/// <summary>
	/// Guards against a second chain while one is running. Every failure path clears it so the
	/// player can retry.
	/// </summary>
	private bool started = false;
    /// <summary>
    /// Returns the instance that ran Awake most recently, or null before any has; a later instance
    /// replaces an earlier one.
    /// </summary>
    public static GameStartController Instance()
    {
        return _ins;
    }

	void Awake()
	{
		_ins = this;
	}

	void Start ()
	{	    
	}
	
	void Update () 
	{
	}

    /// <summary>
    /// A null server returns before anything changes. Otherwise the endpoint fields are written on
    /// every call, even while a chain is running, because the started check happens only inside
    /// doGameStart.
    /// </summary>
    public void OnGameStart(Gsinfo server,string uid,string time,string random,string token)
    {
        if (server == null) return;

        ServerCommand.gsListURL = server.url;
        SocketServerConnector.Instance.url = server.raidboss_url;
        SocketServerConnector.raidBossOpen = server.raidboss_open;
        SocketServerConnector.raidBossPvpOpen = server.raidboss_pvp_open;
        SocketServerConnector.gsid = server.id;
        ChatSocketConnector.Instance.url = server.chat_url;
		SocketServerConnector.gsid = server.id;
        
        StartCoroutine(doGameStart(server.id,uid,time,random,token));
    }
   
	//游戏开始
    private IEnumerator doGameStart(int gsid,string uid,string time,string random,string token)
	{
		// After a successful run started stays true, so later calls on this instance go straight
		// to the final yield.
		if (!started) 
		{
			started = true;
            // The lambda receives a status code and the decoded reply, and only code 0 moves on to
            // GetPlayer. yield return keeps doGameStart waiting until this request coroutine has
            // finished.
            yield return StartCoroutine(ServerCommand.create(Command.SystemStart, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                                           .addPostValue("gsid", gsid)
                                           .addPostValue("platformid", VersionInf.inf.platform)
                                           .addPostValue("subid", VersionInf.inf.sub)
                                           .addPostValue("loginurl", ServerCommand.loginURL)
                                           .addPostValue("uid", uid)
                                           .addPostValue("time", time)
                                           .addPostValue("random", random)
                                           .addPostValue("access_token", token)
                                           .send<SystemStartResponce>((code, obj) =>
			{
				if( code == 0)
				{				
					GetPlayer();				
				}
				else
				{
					started = false;		
				}
			}
			));
		}
		yield return 0;
	}

	//获取玩家列表
	private void GetPlayer()
	{
		StartCoroutine(ServerCommand.create(Command.PlayerGet, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
		               .send<PlayerGetResponce>((code, obj) =>
		{
			if (code == 0)
			{
				// isNew is cleared here and set again only in InitData, when the main guide id is
				// 10.
				PlayerData.Instance.isNew = false;
				if (obj.players.Count == 0)
				{	
					CreatePlayer();
				}
				else
				{	
					SelectPlayer(obj.players[0].playerid);
				}
			}
			else
			{
				started = false;
				Debug.Log("error: "+code);
			}
		}
		));
	}
	
	//创建玩家
	private void CreatePlayer()
	{				
			StartCoroutine(ServerCommand.create(Command.PlayerCreate, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			               .addPostValue("playername", "玩家" + PlayerData.Instance.uid)
			               .addPostValue("iconid", "100")
			               .addPostValue("account", AccountInfo.inf.name)
			               .send<PlayerCreateResponce>((code, obj) =>
			{
				if(code == 0)
				{					
					SelectPlayer(obj.playerid);
                    isNewRole = true;
                    SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_Create_Role, 0, string.Empty);
				}
				else
				{
					started = false;
					Debug.Log("error: "+code);
				}
			}
			));
		
	}
	
	//选择玩家
	private void SelectPlayer(int id)
	{
		StartCoroutine(ServerCommand.create(Command.PlayerSelect, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
		               .addPostValue("playerid", id + "")
		               .send<PlayerSelectResponce>((code, obj) =>
		{
			if (code == 0)
			{
				// StartCoroutine runs InitData at once up to its first yield, so the push-option
				// setup and the player_info request start before createTime, the server time and
				// the fields below are assigned.
				StartCoroutine (InitData ());
				PlayerData.Instance.createTime = obj.createtm;
				TimeManager.Instance.SetServerTime (obj.time, obj.timezone_offset);
				PlayerData.Instance.overflowExp = obj.overflow_exp;
                PlayerData.Instance.sakuraAward = obj.sakura_oldaccount_award;
                SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_Role_Login, 0, string.Empty);
			}
			else
			{
				started = false;
			}
		}
		));
	}
	
	//玩家进入初始化
	private IEnumerator InitData()
	{
        // The six default option strings are written only when IsFirstPush returns true; in every
        // other case PushOption is left as it is.
        if (HelixSingleton<OptionSetting>.Instance.IsFirstPush())
        {
            HelixSingleton<OptionSetting>.Instance.PushOption = new string[]
            {
                "1",
                "2",
                "3",
                "4",
                "5",
                "6",
            };
        }

        // Waits for player_info, because the guide lookup below needs GuideChecker initialised by
        // this callback. On failure the chain stops here and can be retried.
        bool infoOk = false;
        yield return StartCoroutine(ServerCommand.create(Command.PlayerInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
		               .send<PlayerInfoResponce>((code, obj) =>
		{
			if (code == 0)
			{
				infoOk = true;
				PlayerData.Instance.SetBaseInfo(obj);
				HelixSingleton<GuideChecker>.Instance.Init(obj.extendinfo.guideid_list);
				PlayerData.init = true;
				// onStart can have no handlers, hence the null check. It gets the playerid from
				// this reply, not the id passed to SelectPlayer.
				if (onStart != null) onStart(obj.playerinfo.playerid);
                if (isNewRole) SDKManager.instance.OnRoleInfo(RoleSendType.Role_Create);
                SDKManager.instance.OnRoleInfo(RoleSendType.Role_Login);
			}
		}
		));

        if (!infoOk)
        {
            started = false;
            yield break;
        }

        // Runs only after the callback has called GuideChecker.Init, so the id comes from this
        // reply's guideid_list.
        int guideid = HelixSingleton<GuideChecker>.Instance.Get(GuideType.Main);

        GuideManager.Instance.Init(guideid);

		// Main tutorial step 10 marks the player as new. The scene loads only after player_info
		// succeeded.
		if (guideid == 10)
			PlayerData.Instance.isNew = true;
		SceneMgr.LoadLevel("Main", false);
	}
}
