/*
 * Receives JSON result strings from the platform SDK and turns them into game state changes,
 * events and UI actions. The only instance persists across scene loads. It is either the one
 * placed in a scene or one created on first access. Init and pay results are forwarded through
 * EventMgr. Pay and share results also go to the delegates callers assign to PaySDKResult and
 * ShareSdkResult. Login results drive the SDKLogin screen if one exists, and the Android back key
 * is routed here to pause battles, close popups or leave the game.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class SDKListener : MonoBehaviour
{

	public delegate void Finised (string param);
	/// <summary>
	/// Set true in Awake, so it reads true until onSDKInitResult reports a non-success code;
	/// SDKLogin.OnInvokeSDK starts a login only while it is true.
	/// </summary>
	public bool isInit = false;
	private static SDKListener instance = null;


	//---------------pay-----------
	public delegate void SDKResultHandler(SDKInfo info);
	public SDKListener.SDKResultHandler PaySDKResult;

	public SDKListener.SDKResultHandler ShareSdkResult;

	public event Finised onSMSGet;
	public event Finised onSMSCommit;

	/// <summary>
	/// Creating the GameObject runs Awake on the new component, which also assigns instance.
	/// </summary>
	public static SDKListener Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject ("sdk_listener");
				instance = go.AddComponent<SDKListener> ();
			}
			return instance;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		instance = this;
		isInit = true;
	}


	void Start ()
	{
		// Keeps the listener alive across scene loads so SDK results arriving mid-transition still
		// find a receiver.
		GameObject.DontDestroyOnLoad (this.gameObject);
	}



	public void Init ()
	{
		
	}

	//短信支付结果
	private void onSMSGetFinished (string param)
	{
		if (onSMSGet != null) {
			onSMSGet (param);
		}
	}

	private void onSMSCommitFinised (string param)
	{
		if (onSMSCommit != null) {
			onSMSCommit.Invoke (param);
		}
	}	

	//初始化SDK
	private void onSDKInitResult (string result)
	{
		// Any code other than init success, including unknown ones, leaves isInit false.
		SDKCallbackInfo<string> info = JsonConvert.DeserializeObject<SDKCallbackInfo<string>> (result);
		switch (info.errcode) {
		case SDKCallbackCode.CODE_INIT_SUCCESS:
			isInit = true;
			break;
		case SDKCallbackCode.CODE_INIT_FAIL:
			isInit = false;
			break;
		default:
			isInit = false;
			break;
		}
		// isInit is updated before the event fires because SDKLogin._sdkInit, which handles
		// SDK_INIT, calls OnInvokeSDK, and that checks isInit.
		EventMgr.Ins.DoEvent (EvtType.SDK_INIT, result);
	}

	/// <summary>
	/// Clears the stored account name, alternate name and password, so the next SDKLogin.Awake
	/// sends no remembered credentials when all are empty.
	/// </summary>
	private void onSDKRememberedFendedorAccount (string inf)
	{
		AccountInfo.inf.name = string.Empty;
		AccountInfo.inf.vname = string.Empty;
		AccountInfo.inf.pwd = string.Empty;
	}
	//等待界面
	public void onShowWaitForSec (string param)
	{
		float sec;
		// A non-numeric param leaves sec at 0, which still passes the check below and starts a
		// wait with a zero second argument.
		float.TryParse (param, out sec);
		if (sec >= 0)
			WaitListener.Instance.BeginWait (60f, sec);
	}

	public void onEndWait (string param = null)
	{
		if (!string.IsNullOrEmpty (param)) {
			Debug.Log (param);
		}
		WaitListener.Instance.EndWait ();
	}

	public void onPayFinished (string param)
	{
		Debug.Log ("========onPayFinished:  " + param);
		Action<double, string> action = delegate(double amount, string currency) {
			//经营统计
			SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_Pay);
			SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_Income,amount,currency);
			if(PlayerData.Instance.Info.extendinfo.pay_tms==0){
				SDKManager.instance.OnDataBreakPoint(SDKGameEvent.Game_First_Pay);
			}
			PlayerData.Instance.Info.extendinfo.pay_tms++;
		};
			
		// The raw JSON is broadcast before the typed info is handed to PaySDKResult, so event
		// listeners run first.
		SDKCallbackInfo<string> info = JsonConvert.DeserializeObject<SDKCallbackInfo<string>> (param);

		EventMgr.Ins.DoEvent (EvtType.SDK_PAY, param);

		if (PaySDKResult != null) {
			PaySDKResult (info);
		} else {
			Debug.Log ("========PaySDKResult 回调未注册 ");
		}
	}


	private void onLoginResult (string param)
	{
		if (string.IsNullOrEmpty (param)) {
			return;
		}
		string realParam = param;
		Debug.Log ("=====LoginResult   " + realParam);
		var info = JsonConvert.DeserializeObject<SDKCallbackInfo<SDKLoginInfo>> (realParam);

		// The login screen may not be loaded; when absent, a success falls back to SceneMgr logout
		// instead of continuing login.
		var sdkLogin = GameObject.FindObjectOfType<SDKLogin>();
		switch (info.errcode) {
		case SDKCallbackCode.CODE_LOGIN_SUCCESS:
			AccountInfo.inf.sdkLoginInfo = info.result;
			SDKAchievementInfo.ResetPosted();
			if (sdkLogin != null) {
			    // The coroutine is started on this persistent listener rather than on the
			    // SDKLogin, and runs the server-side account login with the SDK credentials.
			    StartCoroutine (sdkLogin.doLoginAfter (AccountInfo.inf.sdkLoginInfo));
                Util.SetActiveSafe (sdkLogin.transform.Find ("WindowPanel/SDKLogin"), false);
			} else {
				SceneMgr.Instance.Logout (false);
			}
				
			break;
		// A failure leaves the login window as it is, while a cancel or unknown code re-shows it
		// so the player can retry.
		case SDKCallbackCode.CODE_LOGIN_FAIL:
			break;
		case SDKCallbackCode.CODE_LOGIN_CANCEL:

			if (sdkLogin != null) {
				Util.SetActiveSafe (sdkLogin.transform.Find ("WindowPanel/SDKLogin"), true);
			}
			break;
		default:
			if (sdkLogin != null) {
				Util.SetActiveSafe (sdkLogin.transform.Find ("WindowPanel/SDKLogin"), true);
			}
			break;
		}
	}

	//登出
	private void onLogoutResult (string result)
	{
		SDKCallbackInfo<string> info = JsonConvert.DeserializeObject<SDKCallbackInfo<string>> (result);

		switch (info.errcode) {
		case SDKCallbackCode.CODE_LOGOUT_SUCCESS:
			SceneMgr.Instance.Logout (true);
			break;
		case SDKCallbackCode.CODE_LOGOUT_FAIL:
			break;
		}
	}

	//退出游戏
	private void onExitGameResult (string result)
	{
		SDKCallbackInfo<string> info = JsonConvert.DeserializeObject<SDKCallbackInfo<string>> (result);

		switch (info.errcode) {
		case SDKCallbackCode.CODE_EXIT_SUCCESS:
			Application.Quit ();
			break;
		case SDKCallbackCode.CODE_LOGOUT_FAIL:
			break;
		// Shows a text alert first and quits only when its callback runs.
		case SDKCallbackCode.CODE_EXIT_GAME:
			Util.Alert (StrUtil.GetText ("str_10431"), true, delegate {
				Application.Quit ();
			});
			break;
		}
	}

	//商品支付信息
	private void onQueryProductsResult (string param)
	{
		Debug.Log ("onQueryProductsResult " + param);
		EventMgr.Ins.DoEvent (EvtType.SDK_ProductInfo, param);
	}

	private void FailQueryProductsResult (string param)
	{
		EventMgr.Ins.DoEvent (EvtType.SDK_ProductInfoFail, param);
	}

	//推送权限检查
	private void isMainPushOpen (string param)
	{
		Debug.Log ("push....." + param);
		if (string.IsNullOrEmpty (param)) {
			return;
		}
		int state = PlayerData.Instance.mainPushOpen;
		// Only the value 2 is changed, to 1; the content of param is not inspected beyond being
		// non-empty.
		if (state == 2) {
			PlayerData.Instance.mainPushOpen = 1;
		}
	}

	private void onIdfa (string param)
	{
		//ios 下的idfa
		if (string.IsNullOrEmpty (param)) {
			return;
		}
		// Removes separators, so "AB-CD:EF" becomes "ABCDEF".
		AccountInfo.inf.idfa = param.Replace ("-", string.Empty).Replace (":", string.Empty);
	}

	private void onGameID (string param)
	{
		if (string.IsNullOrEmpty (param)) {
			return;
		}
		AccountInfo.inf.gameID = param;
	}

	private void onChannelID (string param)
	{
		if (string.IsNullOrEmpty (param)) {
			return;
		}
		AccountInfo.inf.channelID = param;
	}

	/// <summary>
	/// Checks run in order: loading screen ignored, battle toggles pause, guide in progress exits,
	/// otherwise the scene-aware action below runs.
	/// </summary>
	private void onAndoridBack ()
	{
		if (Application.loadedLevelName == "SceneLoading") {
			return;
		}
		Action bye = delegate {
			SDKManager.instance.OnExitGame();
		};

		Action action = delegate {
			if (SceneMgr.Instance.current == GScene.Guild) {
				SocketServerConnector.Instance.destroy ();
			}
			if (Application.loadedLevelName != "Main") {
				bye ();
			} else {
				if (SceneMgr.Instance.Cur == null) {
					bye ();
					return;
				}

				// Any active popup is destroyed and the back press ends there, so one press closes
				// all visible popups before any scene change.
				GameObject[] popups = GameObject.FindGameObjectsWithTag ("Popup");
				bool destroied = false;
				foreach (var popup in popups) {
					if (!popup.activeInHierarchy) {
						continue;
					}
					if (!destroied) {
						destroied = true;
					}
					GameObject.Destroy (popup);
				}
				if (destroied) {
					return;
				}

				if (SceneMgr.Instance.current == GScene.Main) {
					bye ();
				} else if (SceneMgr.Instance.current == GScene.Tower) {
					var tower = GameObject.FindObjectOfType<TowerPanel> ();
					if (tower != null) {
						tower.OnBack ();
					}
				} else if (SceneMgr.Instance.current == GScene.PVP && PVPManager.Instance.Matching) {
					
				} else {
					SceneMgr.Instance.CleanAndMain ();
				}
			}
		};
			
		if (Application.loadedLevelName == "SceneBattle") {
			BattleSceneController controller = BattleSceneController.Instance;
			if (controller == null) {
				bye ();
				return;
			}

			var pauseBtn = GameObject.Find("TopRight").transform.Find("Pause");
			// Without a visible pause button the battle cannot be paused, so the press exits the
			// game instead.
			if (pauseBtn == null || pauseBtn != null && !pauseBtn.gameObject.activeInHierarchy) {
				bye ();
				return;
			}

			//暂停
			if (controller.pausePopup.activeInHierarchy) {
				controller.OnBtnResume ();
			} else {
				controller.OnBtnPause ();
			}
		} else if(GuideManager.Instance.guideing || (GuideManager.Instance.softGuideing && !GuideManager.Instance.shoumoYindao)){
			bye();
		}else {
			action ();
		}
	}

	public void onShareResult (string result)
	{
		if (ShareSdkResult != null) {
			// Deserialization happens only when a handler is assigned.
			SDKCallbackInfo<string> info = JsonConvert.DeserializeObject<SDKCallbackInfo<string>> (result);

			ShareSdkResult (info);
		} else {
			Debug.Log ("ShareSdkResult 回调未注册");
		}
	}




	public void onLoginAwardCode (string awardCode)
	{
		if (!string.IsNullOrEmpty (awardCode)) {
			AccountInfo.inf.loginAwardCode = awardCode;
			// During a guide or before player data loads, the code is only stored in AccountInfo
			// and no request is sent.
			if (!GuideManager.Instance.guideing && PlayerData.init) {
				StartCoroutine (ServerCommand.create (CommandDataObjects.Command.PlayerGetloginaward, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue ("code", awardCode).send<CommandDataObjects.PlayerGetloginawardResponce> (delegate(int code, CommandDataObjects.PlayerGetloginawardResponce res) {
					// The stored code is cleared whatever the response, so each code is sent at
					// most once from here.
					AccountInfo.inf.loginAwardCode = null;
					if (code == 0) {
						if (res.award == 1) {
							Util.Alert (StrUtil.GetText ("奖励已经发放到邮箱"), false);
						} else {
							Debug.Log ("PlayerGetloginaward== " + res.award + " " + code);
						}
					}
				}, null));
			}
		} else {
			Debug.Log ("onLoginAwardCode== code is null");
		}
	}
}
