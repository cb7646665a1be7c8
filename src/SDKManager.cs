/*
 * Routes game actions to the Android SDK through one lazily created instance. Each private method
 * passes a fixed Java method name and one string to callJar, which invokes that method on the
 * current Unity activity. Public methods build the string, either as SDKRoleInfo JSON or as values
 * joined with ';', and then call the private method. The push methods only set
 * PlayerData.mainPushOpen. Sharing first saves a screenshot and sends the share request from the
 * capture's completion callback.
 */
using UnityEngine;
using LitJson;
using Newtonsoft.Json;
using Ionic.Zlib;
using System.IO;

public class SDKManager
{

    /// <summary>
    /// Created on the first read of instance; the constructor is private, so this is the only way
    /// to obtain one.
    /// </summary>
    static SDKManager _instance;

    SDKManager()
    {
    }

    public static SDKManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SDKManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 调用Android SDK接口
    /// </summary>
    /// <param name="method">方法名</param>
    /// <param name="param">参数，若有多个参数，需自行拼接，例如转换成JSON字符串之类的规则</param>
    void callJar(string method, string param = "")
    {
        // Looks up the player class and its current activity on every call. AndroidJavaClass works
        // only in an Android player.
        AndroidJavaClass vs = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject vsActivity = vs.GetStatic<AndroidJavaObject>("currentActivity");

        // The param is always passed as exactly one string argument, even when a caller supplies
        // none. Each Java method called here therefore receives a single String, which is empty
        // for calls like logout.
        vsActivity.Call(method, param);
    }

    /// <summary>
    /// 调用Android登录接口
    /// </summary>
    /// <param name="uid">透传登录返回</param>
    void onLogin(string uid)
    {
        callJar("login", uid);
    }

    /// <summary>
    /// 调用Android登出接口
    /// </summary>
    void onLogout()
    {
        callJar("logout");
    }

    /// <summary>
    /// 调用Android注册接口
    /// </summary>
    /// <param name="uid"></param>
    void onRegister(string uid)
    {
        callJar("register", uid);
    }

    /// <summary>
    /// 注册Android支付回调机制
    /// </summary>
    void registerUtils()
    {
        callJar("registerUtils");
    }

    /// <summary>
    /// 调用Android支付接口
    /// </summary>
    /// <param name="order">透传支付信息</param>
    /// <param name="type">支付方式，微信或支付宝</param>
    void onPurchaseAndroid(string order, int type)
    {
        // Type 1 and type 2 call two different Java payment methods; any other type sends nothing.
        if (type == 1)
        {
            callJar("pay", order);
        }
        else if (type == 2)
        {
            callJar("payWeChat", order);
        }
    }

    /// <summary>
    /// 调用Android数据统计接口
    /// </summary>
    /// <param name="data"></param>
    void onDataBreakPoint(string data)
    {
        callJar("DataBreakPoint", data);
    }

    /// <summary>
    /// 调用Android角色上报统计接口
    /// </summary>
    /// <param name="data"></param>
    void onRoleInfo(string data)
    {
        callJar("RoleInfo", data);
    }

    /// <summary>
    /// 调用Android发送邮件
    /// </summary>
    /// <param name="sendTo"></param>
    void onSendMail(string sendTo)
    {
        callJar("sendMail", sendTo);
    }

    /// <summary>
    /// 调用Android退出游戏
    /// </summary>
    void onExitGame()
    {
        callJar("ExitGame");
    }

    /// <summary>
    /// BugReport
    /// </summary>
    /// <param name="data">透传reportbug接口</param>
    void bugReport(string data)
    {
        callJar("bugReport", data);
    }

    /// <summary>
    /// 进入用户中心
    /// </summary>
    /// <param name="data">透传需要给SDK的参数</param>
    void userCenter(string data)
    {
        callJar("userCenter", data);
    }

    /// <summary>
    /// 向SDK传参
    /// </summary>
    /// <param name="data"></param>
    void queryProducts(string data)
    {
        callJar("queryProducts", data);
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    /// <param name="_config"></param>
    void SMSGet(string _config)
    {
        callJar("smsGet", _config);
    }

    /// <summary>
    /// 提交验证码
    /// </summary>
    /// <param name="_config"></param>
    void SMSCommitCode(string _config)
    {
        callJar("smsCommitCode", _config);
    }

    /// <summary>
    /// 保存图片
    /// </summary>
    /// <param name="path_warning"></param>
    void saveImage(string path_warning)
    {
    }

    /// <summary>
    /// 留存日志
    /// </summary>
    /// <param name="name"></param>
    void onCreateRole(string name)
    {
        callJar("createRole", name);
    }

    /// <summary>
    /// 极光设定别名
    /// </summary>
    /// <param name="uid"></param>
    void onJpushSetAlias(string uid)
    {
    }

    /// <summary>
    /// 开启客户端事件
    /// </summary>
    void onOpenClient()
    {
        callJar("custEvent1");
    }

    /// <summary>
    /// 升级事件
    /// </summary>
    void onLevelup2()
    {
        callJar("custEvent2");
    }

    /// <summary>
    /// 获取游戏ID
    /// </summary>
    void tryGetGameID()
    {
        callJar("getGameID");
    }
	
    /// <summary>
    /// 获取渠道ID
    /// </summary>
    void tryGetChannelID()
    {
        callJar("getChannelID");
    }

    /// <summary>
    /// 获取平台需要的唯一性ID
    /// </summary>
    void tryGetIdfa()
    {
        callJar("getIdfa");
    }

    /// <summary>
    /// 分享接口
    /// </summary>
    /// <param name="data"></param>
    void onShare(string data)
    {
        callJar("share", data);
    }

    void startCafeHome()
    {
        callJar("startCafeHome");
    }

    void showToolbar(string data)
    {
        callJar("showToolbar", data);
    }

    void googleShowAchievements()
    {
        callJar("googleShowAchievements");
    }

    void googleSubmitAchievementsRequested(string data)
    {
        callJar("googleSubmitAchievementsRequested", data);
    }

    void googleSubmitAchievements(string data)
    {
        callJar("googleSubmitAchievements", data);
    }

    void isPushOpen()
    {
        callJar("isPushOpen");
    }

    void openPush()
    {
        callJar("openPush");
    }

    void closePush()
    {
        callJar("closePush");
    }
    /// <summary>
    /// 获取礼拜登录奖励的code
    /// </summary>
    void getLoginAwardCode()
    {
        callJar("getLoginAwardCode");
    }

    public void ShowAchievements()
    {
    }

    public void SubmitAchievementsRequested(SDKAchievementType type, int score)
    {
    }

    public void SubmitAchievements(SDKAchievementType type)
    {
    }

    public void IsPushOpen()
    {
    }

    public void OpenPush()
    {
        // Only the local flag changes; no SDK call is made.
        PlayerData.Instance.mainPushOpen = 1;
    }

    public void ClosePush()
    {
        PlayerData.Instance.mainPushOpen = 0;
    }

    public void JPushSetAlias(string alias)
    {
    }

    public void RegisterUtils()
    {
    }

    public void RegisterTransactionObserver()
    {
    }

    public void OnLogin(string uid)
    {
        onLogin(uid);
    }

    public void SetFendedorLoginInfo(string inf)
    {
    }

    public void OnLogout()
    {
        // Stored login details are cleared before the SDK logout is requested, so AccountInfo
        // reads null afterwards even if the Java call throws.
        AccountInfo.inf.sdkLoginInfo = null;
        onLogout();
    }

    public void OnRegister(string uid)
    {
    }

    public void OnDataBreakPoint(SDKGameEvent evt, double amount = 0, string currency = "")
    {
        // Sends only the event name, so event X sends "X"; an empty name sends nothing.
        string code = evt.GetEventCode();
        if (!string.IsNullOrEmpty(code))
        {
            onDataBreakPoint(code);
        }
    }

    /// <summary>
    /// 角色上报
    /// </summary>
    /// <param name="roleInfo"></param>
    public void OnRoleInfo(SDKRoleInfo roleInfo)
    {
        // Sends the given record as JSON exactly as the caller filled it.
        onRoleInfo(roleInfo.ToJson());
    }

    public void RequestRating()
    {
    }

    public void OnRoleInfo(RoleSendType type)
    {
        var roleInfo = new SDKRoleInfo();
        // Every value is read from PlayerData and VersionInf at call time, so the record reflects
        // whatever those hold at that moment.
        roleInfo.sendtype = type;
        roleInfo.playerid = PlayerData.Instance.playerID;
        roleInfo.rolename = PlayerData.Instance.name;
        roleInfo.rolelevel = PlayerData.Instance.level;
        roleInfo.viplevel = PlayerData.Instance.vip;
        roleInfo.serverid = PlayerData.Instance.serverid;
        // A guild id of 0 keeps the default label, while guild 12 is sent as the text "12".
        roleInfo.laborunion = PlayerData.Instance.guildID != 0 ? PlayerData.Instance.guildID + "" : "未定义";
        roleInfo.servername = PlayerData.Instance.servername;
        roleInfo.roleCreateTime = System.Convert.ToInt64(PlayerData.Instance.createTime);
        // Level-up time falls back to creation time when it is 0, so a role that never leveled
        // reports both times as equal.
        roleInfo.roleLevelMTime = PlayerData.Instance.levelupTime != 0 ? System.Convert.ToInt64(PlayerData.Instance.levelupTime) : System.Convert.ToInt64(PlayerData.Instance.createTime);
        roleInfo.version = VersionInf.inf.version;
        onRoleInfo(roleInfo.ToJson());
    }

    /// <summary>
    /// 发送邮件
    /// </summary>
    public void OnSendMail(string sendTo)
    {
        onSendMail(sendTo);
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void OnExitGame()
    {
        onExitGame();
    }

    /// <summary>
    /// 开始咖啡会界面
    /// </summary>
    public void StartCafeHome()
    {
    }

    /// <summary>
    /// 显示BugReport界面
    /// </summary>
    public void BugReport()
    {
        // Only name, server and version are filled. Player id, levels and times stay 0, and
        // sendtype and laborunion keep their defaults.
        var roleInfo = new SDKRoleInfo();
        roleInfo.rolename = PlayerData.Instance.name;
        roleInfo.serverid = PlayerData.Instance.serverid;
        roleInfo.version = VersionInf.inf.version;
        bugReport(roleInfo.ToJson());
    }

    /// <summary>
    /// 进入用户中心
    /// </summary>
    public void UserCenter()
    {
        // Builds the same partial record as BugReport and sends it to the user-center call
        // instead.
        var roleInfo = new SDKRoleInfo();
        roleInfo.rolename = PlayerData.Instance.name;
        roleInfo.serverid = PlayerData.Instance.serverid;
        roleInfo.version = VersionInf.inf.version;
        userCenter(roleInfo.ToJson());
    }

    #region toobar

    /// <summary>
    /// 显示悬浮窗
    /// </summary>
    public void ShowSDKToolbar()
    {
    }

    /// <summary>
    /// 隐藏悬浮窗
    /// </summary>
    public void HideSDKToolbar()
    {
    }

    #endregion

    /// <summary>
    /// 获取验证码
    /// </summary>
    /// <param name="phonenum"></param>
    public void SendSMSGet(string phonenum, string zone = "86")
    {
        // Phone 5551234 with the default zone gives "5551234;86".
        string new_config = phonenum + ";" + zone;
        SMSGet(new_config);
    }

    /// <summary>
    /// 提交验证码
    /// </summary>
    /// <param name="code"></param>
    /// <param name="phone"></param>
    public void SendSMSCommitCode(string code, string phone, string zone = "86")
    {
        // Code 1234 for phone 5551234 with the default zone gives "1234;5551234;86", with the
        // parts joined in the order code, phone, zone.
        string new_config = code + ";" + phone + ";" + zone;
        SMSCommitCode(new_config);
    }

    public void onPurchase(string p, int amount, string orderId, string currency = "CNY", string payType = "1")
    {
        string result = p + ";" + amount + ";" + orderId + ";" + currency + ";" + payType;
    }

    /// <summary>
    /// 分享
    /// </summary>
    /// <param name="inf"></param>
    public void OnShare(SDKShareInfo inf)
    {
        //截图
        string targetImagePath = SDKShareInfo.shareImgDirPath;
        // Creates the share folder when it is missing; the capture itself is written to
        // inf.image_url.
        if (!Directory.Exists(targetImagePath))
        {
            Directory.CreateDirectory(targetImagePath);
        }
        // The capture runs as a coroutine at the end of the frame. The share request is therefore
        // sent later from the callback, after the image file has been written, and not before this
        // method returns.
        ScreenCapture.Instance.SaveScreenCapture(inf.image_url, () =>
        {
            // Logs whether the image file exists at that path just before the share request is
            // sent.
            Debug.Log(File.Exists(inf.image_url));
            onShare(inf.ToJson());

        });
    }
    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="p">packageid</param>
    /// <param name="type">支付方式</param>
    public void onPurchase(string p, int type)
    {
		// Forwards to the Android payment dispatch, where only types 1 and 2 lead to a call.
		onPurchaseAndroid(p, type);
    }

    /// <summary>
    /// 注册事件
    /// </summary>
    /// <param name="name"></param>
    public void OnCreateRole(string name)
    {
    }

    /// <summary>
    /// 开启游戏
    /// </summary>
    public void OnOpenClient()
    {
    }

    /// <summary>
    /// 升级回调
    /// </summary>
    public void OnLevelup2()
    {
    }

    /// <summary>
    /// 截图，需要在平台做处理
    /// </summary>
    public void OnScreenShot(string errstr)
    {
        System.DateTime now = System.DateTime.Now;
        // Parts are not zero padded, so month 3, day 5, hour 9, minute 7, second 3 give
        // "image35973.png".
        string picName = string.Format("image{0}{1}{2}{3}{4}.png", now.Month, now.Day, now.Hour, now.Minute, now.Second);
        string errFileName = errstr;
        string path = Application.persistentDataPath + "/ImageCache/";
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        string targetImagePath = path + picName;
    }

    /// <summary>
    /// 获取平台需要的唯一性ID
    /// </summary>
    public void InitIdfa()
    {
        // Only issues the SDK call; this method returns nothing.
        tryGetIdfa();
    }

    /// <summary>
    /// 带回游戏ID
    /// </summary>
    public void InitGameID()
    {
        tryGetGameID();
    }
	
    /// <summary>
    /// 带回渠道ID
    /// </summary>
    public void InitChannelID()
    {
        tryGetChannelID();
    }
    #region jpush

    public void jpush_filteTags(params string[] option)
    {
    }

    public void jpush_setAlias(string alias)
    {
    }

    public void jpush_localPush(int pushid, int delay, string content)
    {
        int time = 0;
    }

    public void jpush_removePush(int pushid)
    {
    }

    #endregion

    public void QueryProducts(string data)
    {
        // Passes the caller's string to the SDK unchanged.
        queryProducts(data);
    }
}
