/*
 * Drives the startup login screen. The flow checks the game version with the server, logs in
 * through the platform SDK, then logs in or registers the account on the game server and shows the
 * server list. A version-check coroutine starts once the warning finishes. A successful check
 * unlocks the SDK login, whose result comes back through SDKListener and returns here via
 * doLoginAfter. The shared connect flag records whether the last server request succeeded, and
 * Update restarts the whole version check every five seconds while it is false. PressGameStart
 * hands the stored login response and chosen server to GameStartController.
 */
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class SDKLogin : MonoBehaviour
{
	public LogoSelect logo;

	/// <summary>
	/// Retry interval in seconds used by Update while connect is false.
	/// </summary>
	private float dur = 5f;
	private float time;
	/// <summary>
	/// Set only by a successful version check; OnInvokeSDK refuses to start an SDK login until it
	/// is true.
	/// </summary>
	private bool check;
	private bool needsUpdate;
	private string bundleURL = string.Empty;

	private bool sdkLoginCheck;

	/// <summary>
	/// True only after the latest version check, login or registration request returned code 0;
	/// PressGameStart also clears it to trigger a retry.
	/// </summary>
	private bool connect;

	private CommandDataObjects.GsListResponce gsListResponce;
	private CommandDataObjects.AccountSdkloginResponce loginResponce;
	private CommandDataObjects.VersionCheckResponce checkInf;

	public Transform serverLayer;
	public Transform baseLayer;
	public Transform noticeLayer;

	/// <summary>
	/// Static, so the Game_Start data point is sent once per app run even if the login scene is
	/// loaded again.
	/// </summary>
	static bool appLaunched;

	public void WarningFinished ()
	{
		AudioSource ausource = transform.GetComponent<AudioSource> ();
		if (ausource != null) {
			ausource.enabled = true;
		}
		// The version check only starts after the warning finishes, not from Start.
		StartCoroutine (OnStart ());

		if (!appLaunched) {
			Debug.Log ("app launched");
			SDKManager.instance.OnDataBreakPoint (SDKGameEvent.Game_Start);
		}
		appLaunched = true;
	}
		
	void Awake ()
	{
		if (logo != null) {
			logo.OnSelect ("logo1");	
		}

		Transform tex = transform.Find ("warning/Texture");
		if (tex != null) {
			tex.gameObject.SetActive (true);
		}

		EventMgr.Ins.RegistEvent (EvtType.SDK_INIT, _sdkInit);
	
		SDKManager.instance.InitIdfa ();
		SDKManager.instance.InitGameID ();
		SDKManager.instance.InitChannelID ();
		SDKManager.instance.IsPushOpen ();

		string sysName = AccountInfo.inf.name;
		string pwd = AccountInfo.inf.pwd;
		//检查渠道系统账号
		if (string.IsNullOrEmpty (sysName) || string.IsNullOrEmpty (pwd)) {
			sysName = AccountInfo.inf.vname;
			pwd = string.Empty;
		}

		if (!string.IsNullOrEmpty (sysName)) {
			var dic = new System.Collections.Generic.Dictionary<string, string> ();
			dic.Add ("name", sysName);
			dic.Add ("pwd", pwd);
			SDKManager.instance.SetFendedorLoginInfo (JsonConvert.SerializeObject (dic));
		}

		SDKManager.instance.RegisterUtils ();

		// Accessing Instance creates the persistent SDKListener if the scene has none, so SDK
		// callbacks have a receiver.
		SDKListener.Instance.Init ();

		Debug.Log ("url: " + VersionInf.inf.GetVersionUrl ());
		Debug.Log ("gameid: " + AccountInfo.inf.gameID);
		Debug.Log ("channelid: " + AccountInfo.inf.channelID);
		SceneMgr.Instance.Init ();


		GetComponent<AudioSource> ().enabled = false;
		GetComponent<AudioSource> ().enabled = true;

		AudioSource audioSource = GetComponent<AudioSource> ();
		if (audioSource != null) {
			// Volume is 0 when either the main or the background audio option is off, otherwise
			// the configured BGM volume.
			audioSource.volume = ((!OptionSetting.Instance.MainAudio || !OptionSetting.Instance.BgmAudio) ? 0.0f : AudioManager.Instance.BgmVolume);
		}

		transform.Find ("warning").gameObject.SetActive (true);
	}

	void OnDestroy ()
	{
		EventMgr.Ins.UnRegistEvent (EvtType.SDK_INIT, _sdkInit);
	}

	void Start ()
	{
		StartCoroutine (OnOpenning ());
	}



	IEnumerator OnOpenning ()
	{
		yield return new WaitForSeconds(0);
		// AccountInfo.inf.open marks that the opening already ran, so the local Res folder is
		// deleted and the movie plays only the first time.
		if (!AccountInfo.inf.open) {
			AccountInfo.inf.open = true;

			string local_res = Application.persistentDataPath + "/Res/";
			if (Directory.Exists (local_res)) {
				Directory.Delete (local_res, true);
			}

			yield return new WaitForSeconds(0);
			Util.PlayOpenning (FullScreenMovieControlMode.CancelOnInput);
		}
	}

	IEnumerator OnStart ()
	{
		// The coroutine waits for the whole request, so the update and login decisions below see
		// the flags its callback set.
		yield return StartCoroutine (ServerCommand.create (CommandDataObjects.Command.VersionCheck, ServerCommand.URLType.Version, ServerCommand.SendType.Get).addPostValue ("gameid", AccountInfo.inf.gameID).addPostValue ("platformid", VersionInf.inf.platform).addPostValue ("subid", GameConfig.Config.sub).addPostValue ("channelid", AccountInfo.inf.channelID).addPostValue ("version", VersionInf.inf.version).send<CommandDataObjects.VersionCheckResponce> (delegate(int code, CommandDataObjects.VersionCheckResponce obj) {
			connect = code == 0;

			if (code == 0) {
				checkInf = obj;
				check = true;
				ServerCommand.loginURL = obj.loginurl;
				Util.Text (transform.Find ("MainPanel/topRight (1)/Label_2"), "V." + VersionInf.inf.version + "." + VersionInf.inf.build);
				// A force value of 1 blocks login and only offers the download link.
				needsUpdate = obj.force == 1;
				bundleURL = obj.downloadurl;

				VersionInf.inf.CleanBBundle ();
			}
		}));

		//检查更新
		if (needsUpdate) {
			Util.Alert (StrUtil.GetText ("str_10127"), false, () => { Application.OpenURL (bundleURL); }, null, string.Empty, false);
		} else if (check) {

			// If the SDK already returned credentials before this check finished, the server login
			// continues directly instead of asking the SDK again.
			if (AccountInfo.inf.sdkLoginInfo == null) {
				OnInvokeSDK ();
			} else {
				yield return StartCoroutine (doLoginAfter (AccountInfo.inf.sdkLoginInfo));
			}
		}
	}

	//SDK 登录相关
	void _sdkInit (params object[] args)
	{
		//参数为空
		if (args == null) {
			return;
		}
		//参数数量小1个
		if (args.Length < 1) {
			return;
		}
		//当前已经销毁
		if (this == null) {
			// Unity's overloaded null check is true once this component has been destroyed, so the
			// handler does nothing then.
			return;
		}
		var param = args [0].ToString ();
		//返回null
		if (string.IsNullOrEmpty (param)) {
			return;
		}
		var info = JsonConvert.DeserializeObject<SDKCallbackInfo<string>> (param);
		switch (info.errcode) {
		case SDKCallbackCode.CODE_INIT_SUCCESS:
			OnInvokeSDK ();
			break;
		case SDKCallbackCode.CODE_INIT_FAIL:
			// Both failure and unknown codes show the same alert, and confirming it registers the
			// SDK utilities again so initialisation can be retried.
			Util.Alert (StrUtil.GetText ("str_10656"), false, delegate() {
				SDKManager.instance.RegisterUtils();
			});
			break;
		default:
			Util.Alert (StrUtil.GetText ("str_10656"), false, delegate() {
				SDKManager.instance.RegisterUtils();
			});
			break;
		}
	}

	void OnInvokeSDK ()
	{
		// Needs both a successful SDK init and a passed version check; otherwise pressing login
		// does nothing.
		if (SDKListener.Instance.isInit) {
			if (this.check) {
				Util.SetActiveSafe (transform.Find ("WindowPanel/SDKLogin"), true);
				SDKManager.instance.OnLogin (string.Empty);
			}
		}
	}

	void OnRegSDK (SDKLoginInfo loginInfo)
	{
		// The device value is "android" on Android and "iphone" on every other platform.
		StartCoroutine (ServerCommand.create (CommandDataObjects.Command.AccountSdkreg, ServerCommand.URLType.Login, ServerCommand.SendType.Get).addPostValue ("device", Application.platform != RuntimePlatform.Android ? "iphone" : "android").addPostValue ("platformid", VersionInf.inf.platform).addPostValue ("subid", GameConfig.Config.sub).addPostValue ("invitecode", string.Empty).addPostValue ("sessionid", loginInfo.sid).addPostValue ("channelid", loginInfo.channelid).addPostValue ("serverid", PlayerData.Instance.serverid).addPostValue ("uid", loginInfo.uid).addPostValue ("token", loginInfo.token).addPostValue ("idfa", AccountInfo.inf.idfa).send<CommandDataObjects.AccountSdkregResponce> (delegate(int code, CommandDataObjects.AccountSdkregResponce obj) {
			connect = code == 0;

			if (code == 0) {
				// Registration returns its own response type, so a login response is assembled
				// from its fields; mark_award is not copied and keeps its default.
				loginResponce = new CommandDataObjects.AccountSdkloginResponce ();
				loginResponce.uid = obj.uid;
				loginResponce.time = obj.time;
				loginResponce.random = obj.random;
				loginResponce.access_token = obj.access_token;
				loginResponce.account = obj.account;

				PlayerData.Instance.uid = obj.uid;
				PlayerData.Instance.time = obj.time;

				// The server list calls onBack when closed, which returns to the account screen
				// through ShowLoginAfter.
				ServerListPanel.Instance ().onBack += delegate {
					ShowLoginAfter ();
				};

				ServerListPanel.Instance ().OnServerList (obj.uid, obj.access_token);
				ShowLoginAfter ();
			} else {
				loginResponce = null;
				Util.SetActiveSafe (baseLayer, false);
				Util.SetActiveSafe (serverLayer, false);
				Util.SetActiveSafe (noticeLayer, false);
			}
		}));
	}

	Coroutine OnLoginSDK (SDKLoginInfo loginInfo)
	{
		// Returned so doLoginAfter can wait for this request to finish.
		return StartCoroutine (ServerCommand.create (CommandDataObjects.Command.AccountSdklogin, ServerCommand.URLType.Login, ServerCommand.SendType.Get).addPostValue ("device", Application.platform != RuntimePlatform.Android ? "iphone" : "android").addPostValue ("platformid", VersionInf.inf.platform).addPostValue ("subid", GameConfig.Config.sub).addPostValue ("sessionid", loginInfo.sid).addPostValue ("channelid", loginInfo.channelid).addPostValue ("serverid", PlayerData.Instance.serverid).addPostValue ("uid", loginInfo.uid).addPostValue ("token", loginInfo.token).addPostValue ("idfa", AccountInfo.inf.idfa).send<CommandDataObjects.AccountSdkloginResponce> (delegate(int code, CommandDataObjects.AccountSdkloginResponce obj) {
			connect = code == 0;

			if (code == 0) {
				//经营统计
				SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_User_Login);
				loginResponce = obj;
				AccountInfo.inf.Set (obj.account, string.Empty);

				PlayerData.Instance.uid = obj.uid;
				PlayerData.Instance.mark_award = obj.mark_award;
				PlayerData.Instance.time = obj.time;

				// A have_reg of 0 means the account must still be registered, so OnRegSDK runs
				// instead of showing the server list.
				if (obj.have_reg == 0) {
					OnRegSDK (loginInfo);
				} else {
					ServerListPanel.Instance ().onBack += delegate {
						ShowLoginAfter ();
					};

					ServerListPanel.Instance ().OnServerList (obj.uid, obj.access_token);
					ShowLoginAfter ();
				}
			} else {
				//经营统计
				SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_User_Login_Fail);
				// The registration request runs as its own coroutine, so the layers are hidden now
				// and shown again only if registration succeeds.
				OnRegSDK (loginInfo);

				loginResponce = null;
				Util.SetActiveSafe (baseLayer, false);
				Util.SetActiveSafe (serverLayer, false);
				Util.SetActiveSafe (noticeLayer, false);
			}
		}));
	}

	void Update ()
	{
		time += Time.deltaTime;
		// time keeps growing while connected, so if connect later turns false after five seconds,
		// the retry happens on the next frame; stopping all coroutines also cancels any login
		// request still waiting.
		if (time >= dur && !connect) {
			StopAllCoroutines ();
			StartCoroutine ("OnStart");
			time = 0f;
		}
	}

	void ShowLoginAfter ()
	{
		// Reads loginResponce.account only when loginResponce is set.
		if (loginResponce != null)
			AccountInfo.inf.displayName = loginResponce.account;
		Util.SetActiveSafe (baseLayer, true);
		Util.SetActiveSafe (serverLayer, false);
		Util.SetActiveSafe (noticeLayer, false);
		Util.SetActiveSafe (transform.Find ("MainPanel/Logo/Particle System"), true);

		Util.Text<string> (baseLayer.Find ("topRight/account/Label_1"), string.Format (StrUtil.GetText ("str_10135"), AccountInfo.inf.displayName));
		Transform notice = baseLayer.Find ("topLeft/Label_8");
		// The notice link appears only when the version check returned non-empty notice text.
		Util.SetActiveSafe (notice, checkInf != null && checkInf.notice.Length > 0);
		Util.OnClick (notice, delegate(GameObject go) {
			if (checkInf == null) {
				return;
			}

			Util.SetActiveSafe (noticeLayer, true);
			Util.SetActiveSafe (baseLayer, false);
			Util.SetActiveSafe (serverLayer, false);
			Util.SetActiveSafe (transform.Find ("MainPanel/Logo/Particle System"), false);


			// The notice close button returns to the account screen by calling ShowLoginAfter
			// again.
			Util.OnClick (noticeLayer.Find ("btn"), delegate(GameObject oo) {
				ShowLoginAfter ();
			});
			Util.Text ( noticeLayer.Find ("Panel/Label_2"), checkInf.notice);
		});
	}

	public IEnumerator doLoginAfter (SDKLoginInfo loginInfo)
	{	//玩家数据从服务器加载中...

		// loginURL is set by a successful version check; without it the server login is skipped
		// and only one frame is yielded.
		if (!string.IsNullOrEmpty (ServerCommand.loginURL)) {
			yield return OnLoginSDK (loginInfo);
		}

		yield return 0;
	}


	/// <summary>
	/// Each failed precondition clears connect so Update restarts the version check and login after
	/// the retry interval.
	/// </summary>
	public void PressGameStart ()
	{	//一些前况条件检查，防止点击主界面游戏开始进不去游戏的问题

		if (this.loginResponce == null) {
			Debug.Log ("loginresponce null");	
			connect = false; 
			return;
		}
		if (ServerListPanel.Instance ().gsinfo == null) {
			Debug.Log ("gsinfo null");	
			connect = false; 
			return;
		}

		if (string.IsNullOrEmpty (PlayerData.Instance.uid)) {
			Debug.Log ("uid null");
			connect = false; 
			return;
		}


		var gsinfo = ServerListPanel.Instance ().gsinfo;
		var loginResponce = this.loginResponce;

		GameStartController.Instance ().OnGameStart (gsinfo, PlayerData.Instance.uid, loginResponce.time, loginResponce.random, loginResponce.access_token);
		// Runs when the game reports a started player, recording the server and building a push
		// alias of platform, uid, server id and player id, e.g. "p_7_3_42".
		GameStartController.Instance ().onStart += delegate(int playerid) {
			ServerListPanel.Instance ().AddLoginHistory (gsinfo.id);
			PlayerData.Instance.serverid = gsinfo.id;
			PlayerData.Instance.servername = gsinfo.name;
			var alias = VersionInf.inf.platform + "_" + PlayerData.Instance.uid + "_" + gsinfo.id + "_" + playerid;

			Debug.Log ("===============alias:" + alias);
			SDKManager.instance.jpush_setAlias (alias);
		};
	}

	public void PressServerChange ()
	{
	}

	public void PressAccountChange ()
	{	//注销账号
		// Completion arrives through SDKListener.onLogoutResult, which logs out of the scene on
		// success.
		SDKManager.instance.OnLogout ();
	}

	public void PressSDKLogin ()
	{
		OnInvokeSDK ();
	}
}
