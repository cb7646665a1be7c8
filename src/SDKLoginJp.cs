/*
 * Runs the login screen. Awake sets up SDK and attribution and listens for the SDK init event,
 * then the opening coroutine reveals the screen. When the intro animation ends, Update calls
 * OnAniFinished once. That shows the platform buttons and starts a visitor login when no channel
 * is saved, or an SDK login for the saved channel. Both paths first run a version check that sets
 * check, checkInf and the login URL. A successful login, registration or visitor reply is kept in
 * loginResponce and opens the server list. PressGameStart requires loginResponce, a chosen server
 * and a uid.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

using com.adjust.sdk;
using Newtonsoft.Json;

public class SDKLoginJp : MonoBehaviour
{
	public Transform AndroidBtns;
	public Transform iOSBtns;
	public Transform baseLayer;
	public Transform serverLayer;
	public Transform noticeLayer;
	public Transform uidText;
	public Animator ani;

	//透明层
	public Transform black
	{
		get
		{
			return transform.Find("black");
		}
	}

	/// 是否弹出过公告（完全退出之前）
	public static bool NoticeOpened
	{
		set
		{
			// Stored in PlayerPrefs, so it persists across restarts. Any stored value other than 1
			// reads as false.
			PlayerPrefs.SetInt("noticeopened_onlyjp", value ? 1 : 0);
		}
		get
		{
			return PlayerPrefs.GetInt("noticeopened_onlyjp", 0) == 1;
		}
	}

	/// 是否已经热更完毕
	public static bool Opened
	{
		set
		{
			// Set to true by the game-start callback in PressGameStart. When true, OnAniFinished
			// hides both login button groups.
			PlayerPrefs.SetInt("opened_onlyjp", value ? 1 : 0);
		}
		get
		{
			return PlayerPrefs.GetInt("opened_onlyjp", 0) == 1;
		}
	}

	/// <summary>
	/// An empty value sends OnAniFinished down the visitor path. A successful SDK login stores its
	/// channel id here.
	/// </summary>
	public static string Channel
	{
		set
		{
			PlayerPrefs.SetString("channel_onlyjp", value);
		}
		get
		{
			return PlayerPrefs.GetString("channel_onlyjp", string.Empty);
		}
	}

	/// <summary>
	/// The shown code only ever sets check to true, after a successful version check. Once set, it
	/// allows SDK login and the version-check success callback.
	/// </summary>
	bool check = false;
	/// <summary>
	/// Taken from the version reply's force flag. When it is 1, a download prompt replaces login.
	/// </summary>
	bool needsUpdate = false;
	/// sdkLogin接口已经调用，测试用
	bool sdkLoginCheck = false;
	bool connect = false;

	string bundleURL = string.Empty;
	string vistor = string.Empty;
	CommandDataObjects.GsListResponce gsListResponce;
	CommandDataObjects.AccountSdkloginResponce loginResponce;
	CommandDataObjects.VersionCheckResponce checkInf;

	void Awake()
	{
		// OnDestroy removes the SDK_INIT handler that is registered below.
		StrUtil.GetText("do init");
		SDKListener.Instance.Init();
		EventMgr.Ins.RegistEvent(EvtType.SDK_INIT, _sdkInit);
		SDKManager.instance.RegisterUtils();
		SDKManager.instance.InitIdfa();

		Adjust adj = FindObjectOfType<Adjust>();
		// An attribution component is created and started only when none exists in the scene.
		if (adj == null)
		{
			GameObject adjustObj = new GameObject("adjust");
			if (adjustObj != null)
			{
				adj = adjustObj.AddComponent<Adjust>();
				AdjustConfig adjustConfig = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", AdjustEnvironment.Production, true);
				adjustConfig.setLogLevel(AdjustLogLevel.Suppress);
				Adjust.start(adjustConfig);
			}
		}

		// The black layer covers the screen and the panel is moved to 9999 on each axis until
		// OnOpenning moves it back to 1.
		Util.SetActiveSafe(black, true);
		transform.localPosition = Vector3.one * 9999f;
		StartCoroutine(OnOpenning());

		AudioSource source = GetComponent<AudioSource>();
		source.enabled = false;
		source.enabled = true;

		AudioSource audio = GetComponent<AudioSource>();
		if (audio != null)
		{
			// Volume is 0 if either the main audio option or the background music option is off.
			// Otherwise the manager's background volume is used.
			audio.volume = (HelixSingleton<OptionSetting>.Instance.MainAudio == false ||
			                HelixSingleton<OptionSetting>.Instance.BgmAudio == false) ? 0 : AudioManager.Instance.BgmVolume;
		}
	}

	void OnDestroy()
	{
		EventMgr.Ins.UnRegistEvent(EvtType.SDK_INIT, _sdkInit);
	}

	void Start()
	{
		#region 测试用
		// The notice layer opens only while the stored flag is unset, and the flag is set at the
		// same moment.
		if (!NoticeOpened)
		{
			NoticeOpened = true;
			Util.SetActiveSafe(noticeLayer, true);
		}

		AudioSource thi = transform.GetComponent<AudioSource>();
		if (thi != null)
			thi.enabled = true;
		#endregion
	}

	void OnOpenningIm()
	{
		if (!AccountInfo.inf.open)
		{
			AccountInfo.inf.open = true;
			string local_res = Application.persistentDataPath + "/Res/";
			if (Directory.Exists(local_res))
			{
				Directory.Delete(local_res, true);
			}
			
			Util.PlayOpenning(FullScreenMovieControlMode.CancelOnInput);
		}
	}

	IEnumerator OnOpenning()
	{
		yield return new WaitForSeconds(0f);

		// When AccountInfo.inf.open is false, it is set to true, the Res folder under
		// persistentDataPath is deleted recursively, and the opening movie plays (a touch cancels
		// it). The cover is removed in either case.
		if (!AccountInfo.inf.open)
		{
			AccountInfo.inf.open = true;
			string local_res = Application.persistentDataPath + "/Res/";
			if (Directory.Exists(local_res))
			{
				Directory.Delete(local_res, true);
			}

			yield return new WaitForSeconds(0f);
			Util.PlayOpenning(FullScreenMovieControlMode.CancelOnInput);
		}

		Util.SetActiveSafe(black, false);
		transform.localPosition = Vector3.one * 1f;
	}

	void OnAniFinished()
	{
		// With Opened saved, both button groups are hidden. Otherwise only the group for the
		// current platform is shown, and any platform other than Android counts as iOS.
		if (Opened)
		{
			Util.SetActiveSafe(AndroidBtns, false);
			Util.SetActiveSafe(iOSBtns, false);
		}
		else
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				Util.SetActiveSafe(AndroidBtns, true);
				Util.SetActiveSafe(iOSBtns, false);
			}
			else
			{
				Util.SetActiveSafe(AndroidBtns, false);
				Util.SetActiveSafe(iOSBtns, true);
			}
		}

		if (string.IsNullOrEmpty(Channel))
		{
			//游客登入测试
			ServerSender.Instance.StartCoroutine(OnVisit());
		}
		else
		{
			// Both login coroutines run on ServerSender's instance, so their lifetime follows that
			// object, not this screen.
			ServerSender.Instance.StartCoroutine(OnSDKContinue());
		}
	}

	/// 状态机
	/// 表现层
	bool ready = false;
	void Update()
	{
		if (ani == null)
			return;

		AnimatorStateInfo asi = ani.GetCurrentAnimatorStateInfo(0);
		// ready latches, so OnAniFinished runs only once: on the first frame the layer-0 state
		// reaches normalizedTime 1.
		if (asi.normalizedTime >= 1f && !ready)
		{
			OnAniFinished();
			ready = true;
		}
	}

	public void OnTouchStart()
	{
		if (string.IsNullOrEmpty(Channel))
		{
		}
	}

	public void OnGoogle()
	{
		// The login buttons do nothing until a version check has stored checkInf. Each button
		// passes its own fixed channel id to the SDK.
		if (checkInf == null)
			return;
		
		Debug.Log("sdk google");
		SDKManager.instance.OnLogin("1003");
	}

	public void OnLine()
	{
		if (checkInf == null)
			return;
		
		Debug.Log("sdk line");
		SDKManager.instance.OnLogin("1002");
	}

	public void OnTwitter()
	{
		if (checkInf == null)
			return;

		Debug.Log("sdk twitter");
		SDKManager.instance.OnLogin("1001");
	}
	
	void _sdkInit(params object[] args)
	{
		if (args == null)
			return;
		if (args.Length < 1)
			return;
		// Unity's overloaded equality makes this == null true for a destroyed component, so an
		// event that arrives after destruction is dropped.
		if(this==null)
			return;

		string str = args[0].ToString();
		if (string.IsNullOrEmpty(str))
			return;

		// args[0] is JSON parsed into SDKCallbackInfo. Init success goes on to SDK login. Failure
		// and any unknown code show an alert whose confirm runs RegisterUtils again.
		var param = JsonConvert.DeserializeObject<SDKCallbackInfo<string>>(str);

		switch (param.errcode)
		{
		case SDKCallbackCode.CODE_INIT_SUCCESS:
			OnInvokeSDK();
			break;
		case SDKCallbackCode.CODE_INIT_FAIL:
			Util.Alert(StrUtil.GetText("str_10656"), false, delegate()
			{
				SDKManager.instance.RegisterUtils();
			});
			break;
		default:
			Util.Alert(StrUtil.GetText("str_10656"), false, delegate()
			{
				SDKManager.instance.RegisterUtils();
			});
			break;
		}
	}

	IEnumerator doVersionCheck(Action success, bool onlyCheck = false)
	{
		yield return new WaitForSeconds(0f);

		// Sends the game id, platform, sub id, channel and version, and waits for the reply. Code
		// 0 stores the response, points ServerCommand.loginURL at the returned login URL, sets the
		// version label and reads the force flag. Any other code alerts and reloads the Login
		// scene.
		yield return StartCoroutine
		(
			ServerCommand.create(CommandDataObjects.Command.VersionCheck, ServerCommand.URLType.Version, ServerCommand.SendType.Get)
			.addPostValue("gameid", AccountInfo.inf.gameID)
			.addPostValue("platformid", VersionInf.inf.platform)
			.addPostValue("subid", GameConfig.Config.sub)
			.addPostValue("channelid", Channel)
			.addPostValue("version", VersionInf.inf.version)
			.send<CommandDataObjects.VersionCheckResponce>(delegate(int code, CommandDataObjects.VersionCheckResponce obj)
			{
				if (code == 0)
				{
					checkInf = obj;
					check = true;
					ServerCommand.loginURL = obj.loginurl;
					Util.Text<string>(transform.Find("MainPanel/topRight (1)/Label_2"), "V." + VersionInf.inf.version_jp + "." + VersionInf.inf.build);
					needsUpdate = obj.force == 1;
					bundleURL = obj.downloadurl;
					VersionInf.inf.CleanBBundle();
				}
				else
				{
					Util.Alert(StrUtil.GetText("temp_10001"), false, delegate()
					{
						Application.LoadLevel("Login");
					});
				}
			})
		);

		// A forced update only offers the download URL; neither login nor success runs after it.
		// Otherwise, when onlyCheck is false, a stored SDK login is resumed or a new one is
		// requested. success runs only when check is true.
		if (needsUpdate)
		{
			Util.Alert(StrUtil.GetText("str_10127"), false, delegate()
			{
				Application.OpenURL(bundleURL);
			});
		}
		else
		{
			if (!onlyCheck && check)
			{
				if (AccountInfo.inf.sdkLoginInfo == null)
					OnInvokeSDK();
				else
					yield return StartCoroutine(doLoginAfter(AccountInfo.inf.sdkLoginInfo));
			}
			if (check && success != null)
				success();
		}
	}

	public IEnumerator doLoginAfter(SDKLoginInfo loginInfo)
	{
		// Yielding the Coroutine returned by OnLoginSDK waits until the login request has
		// finished.
		yield return OnLoginSDK(loginInfo);
		yield return 0;
	}

	void OnInvokeSDK()
	{
		// Logs in with the saved channel only when the SDK reports that it is initialised and a
		// version check has succeeded. Otherwise the call does nothing.
		if (SDKListener.Instance.isInit && check)
		{
			SDKManager.instance.OnLogin(Channel);
		}
	}

	Coroutine OnLoginSDK(SDKLoginInfo loginInfo)
	{
		return StartCoroutine
		(
			ServerCommand.create(CommandDataObjects.Command.AccountSdksingle, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
			.addPostValue("account", AccountInfo.inf.name)
			.addPostValue("platformid", VersionInf.inf.platform)
			.addPostValue("subid", GameConfig.Config.sub)
			.addPostValue("channelid", loginInfo.channelid)
			.addPostValue("uid", loginInfo.uid)
			.addPostValue("token", loginInfo.token)
			.send<CommandDataObjects.AccountSdkloginResponce>(delegate(int code, CommandDataObjects.AccountSdkloginResponce obj)
			{
				// connect records whether the most recent login or registration request returned
				// code 0.
				connect = code == 0;
				if (code == 0)
				{
					// 登录
					SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_User_Login, 0, string.Empty);

					// On success, the account and channel are saved and the server list is
					// requested with the new uid and token. The base layer is shown now, and again
					// whenever the server list calls onBack.
					loginResponce = obj;
					AccountInfo.inf.Set(obj.account, obj.account);
					Channel = loginInfo.channelid;
					PlayerData.Instance.uid = obj.uid;
					PlayerData.Instance.mark_award = obj.mark_award;
					PlayerData.Instance.time = obj.time;
					
					ServerListPanel.Instance().onBack += delegate()
					{
						ShowLoginAfter();
					};
					ServerListPanel.Instance().OnServerList(obj.uid, obj.access_token);
					ShowLoginAfter();
				}
				else
				{
					SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_User_Login_Fail, 0, string.Empty);

					// A failed SDK login falls back to registering the same SDK identity, and both
					// layers are hidden meanwhile.
					OnRegSDK(loginInfo);
					loginResponce = null;
					Util.SetActiveSafe(baseLayer, false);
					Util.SetActiveSafe(serverLayer, false);
				}
			})
		);
	}

	void OnRegSDK(SDKLoginInfo loginInfo)
	{
		StartCoroutine
			(
				ServerCommand.create(CommandDataObjects.Command.AccountSdkreg, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
				.addPostValue("device", Application.platform == RuntimePlatform.Android ? "android" : "iphone")
				.addPostValue("platformid", VersionInf.inf.platform)
				.addPostValue("subid", GameConfig.Config.sub)
				.addPostValue("invitecode", string.Empty)
				.addPostValue("sessionid", loginInfo.sid)
				.addPostValue("channelid", loginInfo.channelid)
				.addPostValue("serverid", PlayerData.Instance.serverid)
				.addPostValue("uid", loginInfo.uid)
				.addPostValue("token", loginInfo.token)
				.addPostValue("idfa", AccountInfo.inf.idfa)
				.send<CommandDataObjects.AccountSdkregResponce>(delegate(int code, CommandDataObjects.AccountSdkregResponce obj)
				{
					connect = code == 0;
					if (code == 0)
					{
						// The registration reply is copied into a login response, so
						// ShowLoginAfter and PressGameStart read the same fields as after a normal
						// login.
						loginResponce = new CommandDataObjects.AccountSdkloginResponce();
						loginResponce.uid = obj.uid;
						loginResponce.time = obj.time;
						loginResponce.random = obj.random;
						loginResponce.access_token = obj.access_token;
						loginResponce.account = obj.account;
						PlayerData.Instance.uid = obj.uid;
						PlayerData.Instance.time = obj.time;
						ServerListPanel.Instance().onBack += delegate()
						{
							ShowLoginAfter();
						};
						ServerListPanel.Instance().OnServerList(obj.uid, obj.access_token);
						ShowLoginAfter();
					}
					else
					{
						loginResponce = null;
						Util.SetActiveSafe(baseLayer, false);
						Util.SetActiveSafe(serverLayer, false);
					}
				}));
	}

	/// <summary>
	/// Reads loginResponce.account only when loginResponce is set.
	/// </summary>
	void ShowLoginAfter(bool isVisitor = false)
	{
		if (loginResponce != null)
			AccountInfo.inf.displayName = loginResponce.account;
		Util.SetActiveSafe(transform.Find("start"), false);
		// For visitors the platform login buttons are left as they are; after an SDK login both
		// groups are hidden.
		if (!isVisitor)
		{
			Util.SetActiveSafe(iOSBtns, false);
			Util.SetActiveSafe(AndroidBtns, false);
		}
		Util.SetActiveSafe(baseLayer, true);
		Util.SetActiveSafe(serverLayer, false);

		if (loginResponce != null)
		{
			// The uid fills the {0} slot of the account label text.
			Util.Text<string>(uidText, StrUtil.GetText("当前账号：{0}", loginResponce.uid));
		}
	}

	IEnumerator OnSDKContinue()
	{
		if (!string.IsNullOrEmpty(Channel))
		{
			// Runs only the version check, then asks the SDK to log in with the saved channel from
			// its success callback.
			yield return ServerSender.Instance.StartCoroutine(doVersionCheck(delegate()
			{
				SDKManager.instance.OnLogin(Channel);
			}, onlyCheck : true));
		}
	}

	IEnumerator OnVisit()
	{
		string idfa = AccountInfo.inf.idfa;
		string account = AccountInfo.inf.name;

		yield return ServerSender.Instance.StartCoroutine(doVersionCheck(null, onlyCheck : true));
		if (!check)
			yield break;

		// With no stored account name, a new visitor account is requested first. If that request
		// fails, account stays empty and the visitor login below is still sent.
		if (string.IsNullOrEmpty(account))
		{
			yield return ServerSender.Instance.StartCoroutine
			(
				ServerCommand.create(CommandDataObjects.Command.AccountVisitoraccount, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
				.send<CommandDataObjects.AccountVisitoraccountResponce>(delegate(int code, CommandDataObjects.AccountVisitoraccountResponce obj)
				{
					if (code != 0)
					{
						return;
					}
					
					account = obj.account;
				})
			);
		}

		Debug.Log("name:"+account);

		yield return ServerSender.Instance.StartCoroutine
		(
			ServerCommand.create(CommandDataObjects.Command.AccountVisitorlogin, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
				.addPostValue("device", Application.platform == RuntimePlatform.Android ? "android" : "iphone")
				.addPostValue("platformid", VersionInf.inf.platform)
				.addPostValue("subid", GameConfig.Config.sub)
				.addPostValue("udid", account)
				.addPostValue("idfa", AccountInfo.inf.idfa)
				.addPostValue("account", account)
				.send<CommandDataObjects.AccountVisitorloginResponce>(delegate(int code, CommandDataObjects.AccountVisitorloginResponce obj)
				{
					// The visitor reply is copied into a login response and player data. The
					// account name is saved with an empty second value, and the server list opens
					// as it does after an SDK login.
					if (code == 0)
					{
						var responce = new CommandDataObjects.AccountSdkloginResponce();
						responce.access_token = obj.access_token;
						responce.random = obj.random;
						responce.time = obj.time;
						responce.uid = obj.uid;
						responce.account = obj.account;
						responce.phonenumber = obj.phonenumber;
						loginResponce = responce;

						PlayerData.Instance.uid = obj.uid;
						PlayerData.Instance.mark_award = obj.mark_award;
						PlayerData.Instance.phonenumber = obj.phonenumber;
						PlayerData.Instance.time = obj.time;
						AccountInfo.inf.Set(account, string.Empty);

						ServerListPanel.Instance().onBack += delegate()
						{
							ShowLoginAfter(true);
						};
						ServerListPanel.Instance().OnServerList(obj.uid, obj.access_token);
						ShowLoginAfter(isVisitor : true);
					}
					else if (code == 9991017)
					{
						// On code 9991017, the saved account is cleared and the Login scene
						// reloads one second later through reloadlevel.
						AccountInfo.inf.Set(string.Empty, string.Empty);
						Invoke("reloadlevel", 1);
					}
				})
			);
	}

	public void PressGameStart()
	{
		// Each missing prerequisite logs, clears connect and returns without starting the game.
		if (loginResponce == null)
		{
			Debug.Log("loginresponce null");
			connect = false;
			return;
		}
		if (ServerListPanel.Instance().gsinfo == null)
		{
			Debug.Log("gsinfo null");
			connect = false;
			return;
		}
		if (string.IsNullOrEmpty(PlayerData.Instance.uid))
		{
			Debug.Log("uid null");
			connect = false;
			return;
		}

		//服务器
		var gsinfo = ServerListPanel.Instance().gsinfo;
		
		GameStartController.Instance().OnGameStart(gsinfo, PlayerData.Instance.uid,
		                                                loginResponce.time, loginResponce.random, loginResponce.access_token);
		// The onStart handler is attached after OnGameStart is called. When it runs, it adds the
		// server to the login history, stores the server id and name, sets Opened and registers a
		// push alias.
		GameStartController.Instance().onStart += delegate(int playerid)
		{
			// 保存记录
			ServerListPanel.Instance().AddLoginHistory(gsinfo.id);
			// 更新数据
			PlayerData.Instance.serverid = gsinfo.id;
			PlayerData.Instance.servername = gsinfo.name;

			Opened = true;

			// For example, platform 2, uid "abc", server 5 and player 77 give the alias
			// "2_abc_5_77".
			string alias = VersionInf.inf.platform.ToString() + "_" + PlayerData.Instance.uid + "_" + gsinfo.id.ToString() + "_" + playerid.ToString();
			Debug.Log("===============alias:" + alias);
			SDKManager.instance.jpush_setAlias(alias);
		};
	}

	void reloadlevel()
	{
		// Invoke in OnVisit calls this method by its name string, so renaming the method breaks
		// that call.
		Application.LoadLevel("Login");
	}
}
