/*
 * Runs the login scene: WarningFinished starts OnStart, which sends a version check and then asks
 * for a forced update, shows the login form, or logs in again as a visitor or with the stored name
 * and password. Each window is a child of WindowPanel and is chosen by HideBut. ShowLogin,
 * ShowUserNotice, ShowRegister and ShowLoginAfter each build one window and bind its buttons.
 * Every successful login fills loginResponce, asks ServerListPanel for the server list and shows
 * window_0, whose start button passes that response to GameStart. checkInf from the version check
 * decides the register mode, the notice link and whether automatic login is tried.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using CommandDataObjects;

public class LoginController330 : MonoBehaviour {
    /// <summary>
    /// Optional; when set, it receives the name returned by a successful version check.
    /// </summary>
    public LogoSelect logo;

    /// <summary>
    /// Set from the version check's force flag; read after the check and again each time the start
    /// button is pressed.
    /// </summary>
    private bool needsUpdate;
    /// <summary>
    /// Stays null until a version check returns code 0; while null, OnStart shows the login form
    /// and ShowRegister does nothing.
    /// </summary>
    public VersionCheckResponce checkInf;

    /// <summary>
    /// Set only when register mode is 3; CheckTime writes the SMS countdown into it.
    /// </summary>
    private UILabel labCode;

    /// <summary>
    /// Seconds left before another SMS code may be requested; the SMS button ignores clicks while
    /// this is above zero.
    /// </summary>
    private int phoneCodeSec;

    private bool started;
    /// <summary>
    /// The Res folder under persistentDataPath is deleted only while AccountInfo.inf.open is false,
    /// and the flag is set first, so later calls skip the delete and only turn the music on and
    /// start OnStart.
    /// </summary>
    public void WarningFinished()
    {
        if(!AccountInfo.inf.open)
        {
            AccountInfo.inf.open = true;

            string path = Application.persistentDataPath + "/Res/";

            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        AudioSource bgm = transform.GetComponent<AudioSource>();
        if (bgm != null)
        {
            bgm.enabled = true;
        }
        StartCoroutine(OnStart());
    }
    /// <summary>
    /// Sets up the server sender, SDK, listener and scene manager singletons, then sets the music
    /// volume from the options.
    /// </summary>
    private void Awake() {
		ServerSender.Instance.test();

		SDKManager.instance.InitIdfa();
		SDKManager.instance.RegisterUtils();
		SDKListener.Instance.Init();

		HelixSingleton<SceneMgr>.Instance.Init();

        GetComponent<AudioSource>().enabled = false;
		GetComponent<AudioSource>().enabled = true;

        AudioSource bgm = GetComponent<AudioSource>();
        if (bgm != null)
        {
            // Volume is 0 if either the main audio or the bgm option is off; for example MainAudio
            // true and BgmAudio false gives 0, both true gives AudioManager's BgmVolume.
            bgm.volume = !HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio ? 0f : AudioManager.Instance.BgmVolume;
        }
    }

    /// <summary>
    /// Download link from the version check, opened when a forced update is required.
    /// </summary>
    string bundleURL = string.Empty;

    /// <summary>
    /// Holds the idfa while a visitor login is sent; it becomes the stored account name on success.
    /// </summary>
    private string vistor = string.Empty;

    /// <summary>
    /// The send is yielded on, so checkInf and needsUpdate are already set by the time the branch
    /// below reads them.
    /// </summary>
    private IEnumerator OnStart()
    {
        yield return new WaitForSeconds(0f);
        //首先检查版本
        Debug.Log(AccountInfo.inf.name);
        yield return StartCoroutine(ServerCommand.create(Command.VersionCheck, ServerCommand.URLType.Version, ServerCommand.SendType.Get)
                                    .addPostValue("platformid", VersionInf.inf.platform)
                                    .addPostValue("subid", GameConfig.Config.sub)
                                    .addPostValue("channelid",0)
                                    .addPostValue("version",VersionInf.inf.version)
                                    .send<VersionCheckResponce>((int code, VersionCheckResponce obj)=>
        {
            // Only code 0 updates state; any other code leaves checkInf null, so the branch below
            // falls through to the login form.
            if (code == 0)
            {
                checkInf = obj;

                ServerCommand.loginURL = obj.loginurl;
                // The version label joins version and build with a dot, so version "1.2" and build
                // "7" give "1.2.7".
                Util.Text<string>(transform.Find("MainPanel/topRight (1)/Label_2"), StrUtil.GetText("str_10465", VersionInf.inf.version + "." + VersionInf.inf.build));
                // Only force == 1 requires an update; any other value allows login.
                needsUpdate = obj.force == 1;
                bundleURL = obj.downloadurl;
                if (logo != null)
                {
                    logo.OnSelect(obj.name);
                }
            } 
        }));

        // With a forced update the alert only opens bundleURL, and no login window is shown.
        if (needsUpdate)
        {
            Util.Alert(StrUtil.GetText("str_10127"), false, delegate
            {
                Application.OpenURL(bundleURL);
            });
        }
        else
        {
            // Automatic login needs the sign flag, a successful version check and a stored name;
            // if any one is missing, the form is shown.
            if (!AccountInfo.inf.sign || checkInf == null || string.IsNullOrEmpty(AccountInfo.inf.name))
            {
                ShowLogin();
            }
            else
            {
                // Visitor accounts log in again by idfa; other accounts replay the stored name and
                // password.
                if (AccountInfo.inf.visitor)
                {
                    StartCoroutine(OnVisit());
                }
                else
                {
                    OnLogin(AccountInfo.inf.name, AccountInfo.inf.pwd);
                }
            }
        }
    }

    void Start() {
    }

    void Update() {
    }

    /// <summary>
    /// Name of the window that was active before the last HideBut call; OnLogin sets it to window_0
    /// after a login.
    /// </summary>
    private string lastWindow = string.Empty;
    /// <summary>
    /// Every child of WindowPanel is turned off except the one whose name equals showName, which is
    /// returned. If several children were active, lastWindow keeps the last one in child order.
    /// </summary>
    private Transform HideBut(string showName)
    {
        Transform window = transform.Find("WindowPanel");

        Transform shown = null;

        for (int i = 0; i < window.childCount; i++)
        {
            GameObject go = window.GetChild(i).gameObject;

            bool is_show = go.name == showName;

            //判断是否打开,控制效果显示
            if (go.activeInHierarchy) {
              lastWindow= go.name;  
            }


            go.SetActive(is_show);

            if(is_show)
            {
                shown = go.transform;
            }
        }
        // The logo particles stay on only while window_0 is the window shown.
        Util.SetActiveSafe(transform.Find("MainPanel/Logo/Particle System"), shown.name == "window_0");
        return shown;
    }


    /// <summary>
    /// Visitor login sends the idfa both as idfa and as account; if the idfa is empty, no request
    /// is made.
    /// </summary>
    private IEnumerator OnVisit()
    {
        vistor = AccountInfo.inf.idfa;

        if (vistor.Length > 0)
        {
            yield return StartCoroutine(ServerCommand.create(Command.AccountVisitorlogin, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
                                        .addPostValue("device", Application.platform == RuntimePlatform.Android ? "android" : "iphone")
                                        .addPostValue("platformid", VersionInf.inf.platform)
                                        .addPostValue("subid", GameConfig.Config.sub)
                                        .addPostValue("idfa", AccountInfo.inf.idfa)
                                        .addPostValue("account", vistor)
                                        .send<AccountVisitorloginResponce>((int code, AccountVisitorloginResponce obj) =>
            {
                if (code == 0)
                {
                    // The visitor response is copied into an AccountLoginResponce so that
                    // GameStart and ShowLoginAfter read the same fields whatever the login path.
                    AccountLoginResponce socket_info = new AccountLoginResponce();
                    socket_info.access_token = obj.access_token;
                    socket_info.random = obj.random;
                    socket_info.time = obj.time;
                    socket_info.uid = obj.uid;
                    socket_info.phonenumber = obj.phonenumber;
                    loginResponce = socket_info;
                    PlayerData.Instance.uid = obj.uid;
					PlayerData.Instance.phonenumber = obj.phonenumber;
                    PlayerData.Instance.time = obj.time;


					// Stored with an empty password, so ShowLogin later leaves both fields blank
					// for this account.
					AccountInfo.inf.Set(vistor, string.Empty);
                    // Returning from the server list shows window_0 again; window_0 is also shown
                    // at once, without waiting for the list.
                    ServerListPanel.Instance().onBack += delegate
                    {
                        ShowLoginAfter();
                    };
                    ServerListPanel.Instance().OnServerList(obj.uid, obj.access_token);
                    ShowLoginAfter();
                }
				else if (code == 9991017) {
					AccountInfo.inf.Set(string.Empty, string.Empty);
					Invoke ("reloadlevel", 1f);
				}
            }));
        }

    }

	/// <summary>
	/// Called only by name through Invoke, so renaming the method breaks that call.
	/// </summary>
	void reloadlevel(){

		Application.LoadLevel ("Login");
	}


    /// <summary>
    /// While the first_reg preference is still set, the user notice is shown instead, with toReg
    /// false so that accepting it returns here. A non-empty n fills the name field and clears the
    /// password; OnLogin passes it after a failed login.
    /// </summary>
    void ShowLogin(string n = "")
    {
        if (firstReg)
        {
            ShowUserNotice(false);
            return;
        }


        Transform trf = HideBut("window_3");

        UIInput name = trf.Find("Label_2").GetComponent<UIInput>();

        UIInput pwd = trf.Find("Label_3").GetComponent<UIInput>();


        Transform btnLogin = trf.Find("btn_1");

        Transform btnRegister = trf.Find("btn_2");

        Transform btnVisitor = trf.Find("btn_3");

        // The visitor button is hidden once the account is bound, and its click handler checks
        // bind again.
        btnVisitor.gameObject.SetActive(!AccountInfo.inf.bind);
        Util.OnClick(trf.Find("Label_7"), delegate
        {
            // Label_7 starts the AccountBack flow using windows 6 and 7, which ends back on this
            // form.
            AccountBack.Instance.AccountCheck(transform.Find("WindowPanel/window_6"), transform.Find("WindowPanel/window_7"), delegate
            {
                ShowLogin();
            });
        },false);

        // An empty saved password, as after a visitor login, blanks both fields; otherwise the
        // saved pair is restored.
        if (AccountInfo.inf.pwd.Length == 0)
        {
            name.value = string.Empty;
            pwd.value = string.Empty;
        }
        else
        {
            name.value = AccountInfo.inf.name;
            pwd.value = AccountInfo.inf.pwd;
        }

        if (!string.IsNullOrEmpty(n))
        {
            name.value = n;
            pwd.value = string.Empty;
        }

        Util.OnClick(btnVisitor, delegate
        {
            if (!AccountInfo.inf.bind)
            {
                StartCoroutine(OnVisit());
            }
        }, false);

        //登录
        Util.OnClick(btnLogin, delegate
        {
            // With an unbound visitor account and an empty name field, the login button does a
            // visitor login instead of checking the name.
            if (AccountInfo.inf.visitor && !AccountInfo.inf.bind && string.IsNullOrEmpty(name.value))
            {
                StartCoroutine(OnVisit());

            }else
            {
				OnLogin(name.value, pwd.value);

            }
            
        }, false);

        //注册
        Util.OnClick(btnRegister, delegate
        {
            ShowRegister();
        }, false);

        // The black area goes back to window_0 and passes false to ShowLoginAfter.
        Util.OnClick(trf.Find("black"), delegate
        {
            ShowLoginAfter(false);
        }, false);
    }

    /// <summary>
    /// The confirm button stays disabled until the toggle is checked. toReg picks whether accepting
    /// goes to registration or back to login.
    /// </summary>
    void ShowUserNotice(bool toReg = true)
    {
        Transform trf = HideBut("window_2");

        UIToggle toggle = trf.Find("Label_3").GetComponent<UIToggle>();

        UIButton btn = trf.Find("btn").GetComponent<UIButton>();

        btn.isEnabled = false;

        UILabel lab = trf.Find("Panel/Label_2").GetComponent<UILabel>();

        lab.text = "str_10242";
        // Each call adds another onChange handler to the toggle.
        toggle.onChange.Add(new EventDelegate(delegate
        {
            btn.isEnabled = toggle.value;
        }));

        Util.OnClick(btn.gameObject, delegate
        {
            // Accepting clears first_reg for good and unchecks the toggle. Registration is then
            // opened with clear false, so any text already typed there is kept.
            firstReg = false;
            toggle.Set(false);
            if (toReg)
            {
                ShowRegister(false);
            }
            else
            {
                ShowLogin();
            }
        }, true);
    }

    /// <summary>
    /// Backed by the "first_reg" PlayerPrefs key; a missing key reads as 1, so it is true on a
    /// first install.
    /// </summary>
    bool firstReg
    {
        get
        {
            int first = PlayerPrefs.GetInt("first_reg", 1);

            return first == 1;
        }
        set
        {
            PlayerPrefs.SetInt("first_reg", value ? 1 : 0);
        }
    }
    /// <summary>
    /// register_mode selects the form: 2 gives window_8, 3 gives window_9, and any other value
    /// gives window_4.
    /// </summary>
    void ShowRegister(bool clear = true)
    {
        if (checkInf == null)
        {
            return;
        }

        int type = checkInf.register_mode;

        Transform trf = null;

        if (type == 2)
        {
            trf = HideBut("window_8");
        }
        else if (type == 3)
        {
            trf = HideBut("window_9");
        }
        else
        {
            trf = HideBut("window_4");
        }

        UIInput name = trf.Find("Label_2").GetComponent<UIInput>();

        UIInput pwd = trf.Find("Label_3").GetComponent<UIInput>();

        UIInput pwd2 = trf.Find("Label_4").GetComponent<UIInput>();

        // With clear false, each field keeps its current text.
        name.value = clear ? string.Empty : name.value;
        pwd.value = clear ? string.Empty : pwd.value;
        pwd2.value = clear ? string.Empty : pwd2.value;

        Util.OnClick(trf.Find("Label_7"), delegate
        {
            ShowUserNotice();
        },false);


    // Code, phone and invite fields are looked up safely, because a given register window may not
    // have all of them.
    UIInput code = Util.GetComponetSafe<UIInput>(trf.Find("Label_8"));
    if (code != null)
    {
        code.value = clear ? string.Empty : code.value;
    }

    UIInput phonenum = Util.GetComponetSafe<UIInput>(trf.Find("Label_5"));
    if (phonenum != null)
    {
        phonenum.value = clear ? string.Empty : phonenum.value;
    }

    UIInput invite = Util.GetComponetSafe<UIInput>(trf.Find("Label_6"));
    if (invite != null)
    {
        invite.value = clear ? string.Empty : invite.value;
    }

    Transform btnRegister = trf.Find("btn_2");

    Transform btnConf = trf.Find("btn_1");

    // Only mode 3 wires the SMS code button and the countdown label.
    if (checkInf.register_mode == 3)
    {
     

        labCode = Util.GetComponetSafe<UILabel>(trf.Find("btn_3/Label"));
        Util.OnClick(trf.Find("btn_3"), delegate
        {
            if (string.IsNullOrEmpty(phonenum.value))
            {
                return;
            }

            if (phoneCodeSec > 0)
            {
                return;
            }


            // OnBindGet removes itself after one callback, so each request subscribes it once.
            SDKListener.Instance.onSMSGet += OnBindGet;
            
            SDKManager.instance.SendSMSGet(phonenum.value,"86");
        },false);
    }

    //注册
    Util.OnClick(btnRegister, delegate
    {
        ShowLogin();
    },false);

    // Checks run in this order: password, confirmation, match, name, phone (only if not empty),
    // invite code in mode 2, SMS code in mode 3. For example "abc123" with "abc124" passes both
    // account checks but stops at the match with str_10129.
    Util.OnClick(btnConf, delegate
    {
        if (!Util.AccountChecker(pwd.value))
        {
            Util.Tip(StrUtil.GetText("str_10128"), null);
            return;
        }

        if (!Util.AccountChecker(pwd2.value))
        {
            Util.Tip(StrUtil.GetText("str_10128"), null);
            return;
        }

        if (pwd.value != pwd2.value)
        {
            Util.Tip(StrUtil.GetText("str_10129"), null);
            return;
        }

        if (!Util.AccountChecker(name.value))
        {
            Util.Tip(StrUtil.GetText("str_10130"), null);
            return;
        }

        if (!Util.PhoneNumberChecker(phonenum.value) && phonenum.value.Length > 0)
        {
            Util.Tip(StrUtil.GetText("str_10131"), null);
            return;
        }

        if (type == 2)
        {
            if (invite.value.Length == 0)
            {
                Util.Tip(StrUtil.GetText("str_10132"), null);
                return;
            }
        }

        if(type == 3)
        {
            if(code.value.Length == 0)
            {
                Util.Tip(StrUtil.GetText("输入验证码"), null);
                return;
  	    }

        }

        if (name.value.Length == 0)
            return;

        OnRegister(name.value, pwd.value, phonenum.value, invite.value, code.value);
    },false);
    }

    /// <summary>
    /// An empty param means the code was sent and starts a 60 second countdown; any other text is
    /// shown as a tip and sets the counter to 0, so the next tick restores the button label.
    /// </summary>
    private void OnBindGet(string param)
    {
        // Any running countdown is cancelled first, so only one repeating CheckTime runs at a
        // time.
        CancelInvoke("CheckTime");

        if (param.Length == 0)
        {
            Util.Tip(StrUtil.GetText("str_10270"), null);
            phoneCodeSec = 60;
        }
        else
        {
            Util.Tip(param, null);

            phoneCodeSec = 0;
        }
        InvokeRepeating("CheckTime", 1, 1);
        SDKListener.Instance.onSMSGet -= OnBindGet;
    }

    /// <summary>
    /// Runs once a second. At 60 the label shows 60 seconds, then 59, and so on; at 0 it shows
    /// str_30065, stops repeating and leaves the counter at -1.
    /// </summary>
    private void CheckTime()
    {
        if (labCode != null)
        {
            labCode.text = (phoneCodeSec > 0) ? StrUtil.GetText("{0}秒", phoneCodeSec) : "str_30065";
        }
        if (phoneCodeSec <= 0)
        {
            CancelInvoke("CheckTime");
        }
        phoneCodeSec--;
    }

    /// <summary>
    /// Shows window_0 with the account name and binds the notice, change-account and start buttons.
    /// When loginResponce exists, its account becomes the display name.
    /// </summary>
    void ShowLoginAfter(bool needGetList = true)
    {
        if (loginResponce != null)
        {
            AccountInfo.inf.displayName = loginResponce.account;
        }
        Transform trf = HideBut("window_0");
        Transform btnChangeAcc = trf.Find("bottomRight/btn_2");
        Transform btnStart = trf.Find("bottom/startBtn");

        Util.Text(trf.Find("topRight/account/Label_1"), string.Format(StrUtil.GetText("str_10135"), (AccountInfo.inf.name)));

        Transform labNotice = trf.Find("topLeft/Label_8");

        // The notice link is visible only if the version check returned a non-empty notice.
        Util.SetActiveSafe(labNotice, checkInf != null && !string.IsNullOrEmpty(checkInf.notice));

        Util.OnClick(labNotice, delegate
        {
            if(checkInf == null)
            {
                return;
            }

            // The notice opens in window_10, and its button returns to window_0.
            Transform win = HideBut("window_10");

            Util.OnClick(win.Find("btn"), delegate
            {
                ShowLoginAfter();
            },false);

            Util.Text(win.Find("Panel/Label_2"), checkInf.notice);
        },false);

        // Changing account is allowed only after the server list has set gsinfo.
        Util.OnClick(btnChangeAcc, delegate
        {
            if(ServerListPanel.Instance().gsinfo == null)
            {
                return;
            }
            ShowLogin();
        },false);

        Util.OnClick(btnStart, delegate
        {

            // Start checks the forced update first, then needs a chosen server (gsinfo) before
            // GameStart runs.
            if (needsUpdate)
            {
                Util.Alert(StrUtil.GetText("str_10127"), false, delegate
                {
                    Application.OpenURL(bundleURL);
                });
                return;
            }

            if (ServerListPanel.Instance().gsinfo == null)
            {
                Util.Alert(StrUtil.GetText("str_10128"), false, delegate
                {
                    ShowLogin();
                });
                return;
            }
            StartCoroutine(GameStart());
        },false);
    }


    /// <summary>
    /// Needs loginResponce to be set, as it is after any successful login path.
    /// </summary>
    private IEnumerator GameStart()
    {
        yield return new WaitForSeconds(0f);

        Gsinfo gsinfo = ServerListPanel.Instance().gsinfo;
		GameStartController.Instance().OnGameStart(gsinfo, loginResponce.uid, loginResponce.time, loginResponce.random, loginResponce.access_token);
		// The handler is added after OnGameStart is called. It records the server in the login
		// history and sets the push alias as platform_uid_server_player; for example platform 1,
		// uid 1001, server 5 and player 42 give "1_1001_5_42".
		GameStartController.Instance().onStart += delegate(int playerid) {
            ServerListPanel.Instance().AddLoginHistory(gsinfo.id);
            string alias = VersionInf.inf.platform + "_" + loginResponce.uid + "_" + gsinfo.id + "_" + playerid;
            Debug.Log("===============alias:" + alias);
			SDKManager.instance.jpush_setAlias(alias);
		};
    }

    /// <summary>
    /// Filled by OnLogin, OnVisit and OnLoginMZ; GameStart and ShowLoginAfter read it.
    /// </summary>
    private CommandDataObjects.AccountLoginResponce loginResponce = null;

    /// <summary>
    /// Returns null and sends nothing if the name fails AccountChecker. The password is sent as an
    /// md5 hash but stored as entered. reg chooses the SDK register or login event.
    /// </summary>
    private Coroutine OnLogin(string name,string pwd,bool reg = false)
    {
        if (!Util.AccountChecker(name))
        {
            Util.Tip(StrUtil.GetText("str_10130"), null);
            return null;
        }

        return StartCoroutine(ServerCommand.create(Command.AccountLogin, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
                              .addPostValue("device", Application.platform == RuntimePlatform.Android ? "android" : "iphone")
                              .addPostValue("idfa", AccountInfo.inf.idfa)
                              .addPostValue("mail", name)
                              .addPostValue("pwd", Util.md5(pwd))
                              .send<AccountLoginResponce>((int code, AccountLoginResponce obj) =>
        {
            if (code == 0)
            {
                loginResponce = obj;
                // bind is set only if no name was stored before this login.
                if (AccountInfo.inf.name.Length == 0)
                {
                    AccountInfo.inf.bind = true;
                }
                AccountInfo.inf.Set(name, pwd);
                PlayerData.Instance.uid = obj.uid;
                PlayerData.Instance.phonenumber = obj.phonenumber;
                PlayerData.Instance.time = obj.time;


                if (reg)
                {
                    SDKManager.instance.OnRegister(obj.uid);
                }
                else
                {
                    SDKManager.instance.OnLogin(obj.uid);
                }
                
                ServerListPanel.Instance().onBack += delegate
                {
                    ShowLoginAfter();
                };
                ServerListPanel.Instance().OnServerList(obj.uid, obj.access_token);
                ShowLoginAfter();

                lastWindow = "window_0";
            }
            else
            {
                // On failure the login form reopens with the name kept and the password cleared.
                ShowLogin(name);
            }
        }));
    }

    /// <summary>
    /// On code 0 it logs in at once with the same account and password and reg true; other codes do
    /// nothing here.
    /// </summary>
    private Coroutine OnRegister(string account,string pwd,string phone,string invite,string smscode)
    {
        return StartCoroutine(ServerCommand.create(Command.AccountReg, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
                                    .addPostValue("device", Application.platform == RuntimePlatform.Android ? "android" : "iphone")
                                    .addPostValue("platformid", VersionInf.inf.platform)
                                    .addPostValue("subid", GameConfig.Config.sub)
                                    .addPostValue("idfa", AccountInfo.inf.idfa)
                                    .addPostValue("mail",account)
                                    .addPostValue("pwd", Util.md5(pwd))
                                    .addPostValue("phonenumber", phone)
                                    .addPostValue("invitecode",invite)
                                    .addPostValue("code",smscode)
                                    .send<AccountRegResponce>((int code, AccountRegResponce obj) =>
        {
            if (code == 0)
            {
                OnLogin(account, pwd,true);
            }
        }));
    }


	/// <summary>
	/// The message is split on ';' and needs at least four parts: part 0 is the uid, part 1 the
	/// session id and part 3 the user name, while part 2 is not used. For example "u1;s1;x;bob"
	/// gives u1, s1 and bob, and the login is sent only if all three are non-empty.
	/// </summary>
	void sdkLoginSucceed(string message)
	{
        string[] vals = message.Split(new char[] { ';' });
        if (vals.Length > 3)
        {
            string uid = vals[0];
            string sessionid = vals[1];
            string username = vals[3];
            if(uid != string.Empty && sessionid != string.Empty && username != string.Empty)
            {
                OnLoginMZ(uid, sessionid, username);
            }
        }
    }
    void sdkLoginCancle(string message)
    {

    }
    void sdkLoginFail(string message)
    {

    }
    /// <summary>
    /// Uses the Android UnityPlayer activity to call its onLogin on the UI thread.
    /// </summary>
    private void OnSdkLogin()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            jo.Call("onLogin");

        }));
    }

    private void OnSdkReLogin()
    {
        OnSdkLogin();
    }

    /// <summary>
    /// Same pattern as OnSdkLogin, calling onLogout.
    /// </summary>
    private void OnSdkLogout()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            jo.Call("onLogout");

        }));
    }

    /// <summary>
    /// Sends fixed device, platform and sub values; username is taken but not sent. On success it
    /// fills loginResponce and the player uid but opens no window.
    /// </summary>
    private Coroutine OnLoginMZ(string uid,string sessionid,string username)
    {
        return StartCoroutine(ServerCommand.create(Command.AccountSdklogin, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
                                    .addPostValue("device", "android")
                                    .addPostValue("platformid", 2)
                                    .addPostValue("subid", 3)
                                    .addPostValue("uid", uid)
                                    .addPostValue("sessionid", sessionid)
                                    .send<AccountSdkloginResponce>((int code, AccountSdkloginResponce obj) =>
        {
            if (code == 0)
            {
                loginResponce = new AccountLoginResponce();
                loginResponce.uid = obj.uid;
                loginResponce.time = obj.time;
                loginResponce.random = obj.random;
                loginResponce.access_token = obj.access_token;
                PlayerData.Instance.uid = obj.uid;
                
            }
        }));
    }
}
