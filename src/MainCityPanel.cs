/*
 * Drives the main city screen's UI. On enable it greys entries the player's level has not
 * unlocked, loads the top-left player info and starts guide checks, and each frame Update toggles
 * red tips on entry buttons from RedTipManager flags. Clicks on entries push scenes through
 * SceneMgr, some behind a level or switch check, while the shop menu and shop panel are child
 * windows built on first use and then reused. The head frame opens an options flow of prefabs
 * under optionPath: the main window is kept in om and hidden by moving it, while the settings,
 * name and icon windows are created per visit and each returns to the main window when closed.
 * Settings are read from and saved to the OptionSetting singleton, and name and icon changes go to
 * the server through ServerCommand coroutines.
 */
using UnityEngine;
using System.Collections;
using CommandDataObjects;
using Data;
using System.Collections.Generic;
using System;

public class MainCityPanel : MonoBehaviour 
{
	/// <summary>
	/// Main options window, created on first use by OnOptionMain and kept across visits;
	/// sub-windows hide and show it through SpringOptionMain instead of rebuilding it.
	/// </summary>
	private GameObject om;
    #region options
    /// <summary>
    /// Resource folder prefix for every option prefab, e.g. MainOption_a loads from
    /// UI/OptionWindow/MainOption_a.
    /// </summary>
    private readonly string optionPath = "UI/OptionWindow/";
    private bool scoreOpened = false;

    /// <summary>
    /// Public so Unity serializes them for assignment in the scene; Update passes them to ReloadTip
    /// for red dots, and OnEnable greys the Sula, Tower, Gem, Friend and Guild entries by level.
    /// </summary>
    public Transform EntryGem;
	
	public Transform EntryTower;
	
	public Transform EntrySula;
	
	public Transform EntryCard;
	
	public Transform EntryPub;
	
	public Transform EntryPackage;
	
	public Transform EntryLibrary;
	
	public Transform EntryActivity;
	
	public Transform EntryRecallActivity;

    public Transform EntrySponsor;

    public Transform EntryDaily;

    public Transform EntryDemon;

    public Transform EntryShop;

    public Transform EntryCommunity;
	
	public Transform EntryTalk;
	
	public Transform EntryMail;

    public Transform EntryFriend;

    public Transform EntryGuild;
	
	/// <summary>
	/// Second red-dot target, driven by the same raidBoss flag as EntryGuild.
	/// </summary>
	public Transform RaidBossTip;
	#endregion
	
	/// <summary>
	/// Hides the main options window by shifting its center child 2000 units up instead of
	/// deactivating or destroying it, so its labels and handlers survive while a sub-window is
	/// open; it does nothing before the window exists.
	/// </summary>
	private void SpringOptionMain(bool show)
    {
        if (om == null)
            return;
        Transform center = om.transform.Find("center");
        if (center != null)
        {
            center.localPosition = new Vector3(0, show ? 0 : 2000, 0);
        }
    }

    /// <summary>
    /// Shows the main options window, building it from MainOption_a on the first call, and
    /// refreshes its labels from PlayerData on every call, so returning from a sub-window after a
    /// name or icon change shows the new values.
    /// </summary>
    private void OnOptionMain()
    {
        if (om == null)
        {
            om = NGUITools.AddChild(gameObject, ResLoader.Load(optionPath + "MainOption_a") as GameObject);
        }
        SpringOptionMain(true);
        PlayerData p = PlayerData.Instance;

        om.transform.Find("center/info_1").GetComponent<UILabel>().text = p.name;
        om.transform.Find("center/info_2").GetComponent<UILabel>().text = p.level.ToString();
        om.transform.Find("center/info_3").GetComponent<UILabel>().text = p.exp + "/" + p.maxExp;
        om.transform.Find("center/info_4").GetComponent<UILabel>().text = p.level.ToString();
        om.transform.Find("center/info_5").GetComponent<UILabel>().text = p.uid.ToString();
        om.transform.Find("center/info_6").GetComponent<UILabel>().text = p.dataVersion;
        om.transform.Find("center/info_7").GetComponent<UILabel>().text = CommandDataObjects.ProtocolVersion.version;
        Util.DoSkin(om.transform.Find("center/faceFrame/icon"), p.iconid, SkinType.Head, false, false);
        
        // Closing through the backdrop destroys the window and clears om, so the next OnOptionMain
        // builds a fresh one.
        Util.OnClick(om.transform.Find("black"), delegate (GameObject go)
        {
                Destroy(om);
                om = null;
        }, false);

        // Each sub-window button hides this window first; the sub-window's own close handlers call
        // OnOptionMain to bring it back.
        Util.OnClick(om.transform.Find("center/btn_1"), delegate (GameObject go)
        {
            SpringOptionMain(false);
            OnOptionBase();
        }, false);
        
        Util.OnClick(om.transform.Find("center/btn_2"), delegate (GameObject go)
        {
            SDKManager.instance.OnLogout();
        }, false);
        
        Util.OnClick(om.transform.Find("center/btn_3"), delegate (GameObject go)
        {
            SpringOptionMain(false);
            OnOptionName(false);
        }, false);

        Util.OnClick(om.transform.Find("center/btn_4"), delegate (GameObject go)
        {
            SpringOptionMain(false);
            OnOptionIcon();
        }, false);
    }

    /// <summary>
    /// Icon picker: builds MainOption_d, shows PlayerData icons in rows of four and confirms with
    /// btn_1. Each icons entry is used as an int pair, where [0] is the icon id and [1] a selected
    /// flag, and every exit path calls OnOptionMain before destroying the picker.
    /// </summary>
    private void OnOptionIcon()
    {
        GameObject obj = NGUITools.AddChild(gameObject, ResLoader.Load(optionPath + "MainOption_d") as GameObject);
        // Backdrop and btn_2 both cancel without sending anything, though selection flags changed
        // by clicks stay in PlayerData.icons.
        Util.OnClick(obj.transform.Find("black"), delegate (GameObject go)
        {
            OnOptionMain();
            Destroy(obj);
        }, false);

        Util.OnClick(obj.transform.Find("btn_2"), delegate (GameObject go)
        {
            OnOptionMain();
            Destroy(obj);
        }, false);

        Util.OnClick(obj.transform.Find("btn_1"), delegate (GameObject go)
        {
            // The chosen icon is the first entry whose flag is 1; when none is found nothing is
            // sent and the picker just closes.
            var list_s = PlayerData.Instance.icons.Find(o => o[1] == 1);
            if (list_s != null)
            {
                // The response callback is empty, so OnHeadModify updates the head locally right
                // after the request starts, whatever the server answers.
                StartCoroutine(ServerCommand.create(Command.PlayerSeticon, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue("iconid", list_s[0])
                .send<PlayerSeticonResponce>((code, obj1) =>
                {
                }));

                OnHeadModify(list_s[0]);
            }
            OnOptionMain();
            Destroy(obj);
        }, false);

        MyWrapContent wrap = obj.transform.Find("Scroll View/Grid").GetComponent<MyWrapContent>();
        var lists = PlayerData.Instance.icons;
        int row = 4;
        // Flags are cleared and the first icon is marked selected each time the picker opens, so
        // the highlight starts on icons[0] rather than on the current head.
        lists.ForEach(one => one[1] = 0);
        lists[0][1] = 1;
        // Row count is Count / row in integer division plus 0.5, rounded up; with 9 icons that is
        // 2 + 0.5, giving 3 rows, and 8 icons also give 3, with cells past the end hidden below.
        wrap.ResetIndex(Mathf.CeilToInt(lists.Count / row + 0.5f), true);
        wrap.onInitializeItem += delegate (GameObject go, int wrapIndex, int realIndex)
        {
            // The row is the negation of realIndex, so realIndex -2 gives row 2 and, with four per
            // row, icon indices 8 to 11.
            int i = -realIndex;
            Transform group = go.transform;
            
            for (int j = 0; j < row; j++)
            {
                int index = i * row + j;

                // Indices outside the list give null data, which hides that cell.
                var data = index < 0 || index >= lists.Count ? null : lists[index];
                Transform child = group.GetChild(j);
                if (child != null && data != null)
                {
                    child.gameObject.SetActive(true);
                   
                    Util.DoSkin(child.Find("icon"), data[0], SkinType.Head, false, false);
                    child.Find("type").gameObject.SetActive(false);
                    child.Find("lv").gameObject.SetActive(false);
                    child.Find("Star").gameObject.SetActive(false);
                    child.Find("selected").gameObject.SetActive(data[1] != 0);
                    // Clicking a cell moves the single selected flag to its icon and redraws every
                    // visible row so only that cell shows as selected.
                    Util.OnClick(child, delegate (GameObject o)
                    {
                        lists.ForEach(one => one[1] = 0);
                        data[1] = 1;
                        wrap.UpdateAllItem();
                    }, false);
                }
                if (data == null)
                {
                    child.gameObject.SetActive(false);
                }
            }
        };
    }

    /// <summary>
    /// Settings window: loads push, audio and language values from OptionSetting into the toggles
    /// of MainOption_b and writes them back only when btn_1 is pressed.
    /// </summary>
    private void OnOptionBase()
    {
        GameObject o = NGUITools.AddChild(gameObject, ResLoader.Load(optionPath + "MainOption_b") as GameObject);
        // The push group is shown only when ios_check is 0; hidden toggles fail activeInHierarchy,
        // so they are neither loaded nor saved.
        o.transform.Find("Panel/DragObject/3").gameObject.SetActive(PlayerData.Instance.Switch.ios_check == 0);

        Transform pushs = o.transform.Find("Panel/DragObject/3");
        if (pushs != null)
        {
            string[] option = HelixSingleton<OptionSetting>.Instance.PushOption;
            for (int i = 0; i < pushs.childCount; i++)
            {
                Transform child = pushs.GetChild(i);
                if (child.name.StartsWith("toggleBtn_") && child.gameObject.activeInHierarchy)
                {
                    // A toggle named toggleBtn_N reads PushOption[N-1], and a missing index counts
                    // as "0", meaning off; e.g. toggleBtn_5 against a 3-entry array starts
                    // unchecked.
                    int index = int.Parse(child.name.Split('_')[1]) - 1;
                    string s = index >= option.Length ? "0" : option[index];
                    UITempSwitch ts = child.GetComponent<UITempSwitch>();
                    ts.checkValue = s != "0";
                }
            }
        }

        Transform audio = o.transform.Find("Panel/DragObject/1");
        Transform lang = o.transform.Find("Panel/DragObject/2");
        UITempSwitch audio1 = audio.Find("toggleBtn_1").GetComponent<UITempSwitch>();
        UITempSwitch audio2 = audio.Find("toggleBtn_2").GetComponent<UITempSwitch>();
        UITempSwitch audio3 = audio.Find("toggleBtn_3").GetComponent<UITempSwitch>();
        UITempSwitch audio4 = audio.Find("toggleBtn_4").GetComponent<UITempSwitch>();
        // Language toggles: child "1" stands for cn and child "0" for jp.
        UIToggle zh = lang.Find("1").GetComponent<UIToggle>();
        UIToggle jp = lang.Find("0").GetComponent<UIToggle>();

        zh.value = HelixSingleton<OptionSetting>.Instance.language == OptionSetting.Language.cn;
        jp.value = HelixSingleton<OptionSetting>.Instance.language == OptionSetting.Language.jp;
        
        Util.OnClick(o.transform.Find("black"), delegate (GameObject go)
        {
                OnOptionMain();
                Destroy(o);
        }, false);
        
        // Cancel discards toggle changes. OnOptionMain shows or rebuilds om and then om is
        // destroyed; Unity reports destroyed objects as null, so the next OnOptionMain rebuilds
        // it.
        Util.OnClick(o.transform.Find("btn_2"), delegate (GameObject go)
        {
                OnOptionMain();
                Destroy(o);
                if (om != null)
                {
                    Destroy(om);
                }
        }, false);

        Util.OnClick(o.transform.Find("btn_1"), delegate (GameObject go)
        {

            // Each active push toggle contributes its number when checked and "0" when not, in
            // child order; e.g. toggles 1, 2, 3 with 2 off save {"1","0","3"}, matching the N-1
            // lookup used when loading.
            List<string> push = new List<string>();
            if (pushs != null)
            {
                for (int i = 0; i < pushs.childCount; i++)
                {
                    Transform child = pushs.GetChild(i);
                    if (child.name.StartsWith("toggleBtn_") && child.gameObject.activeInHierarchy)
                    {
                        string index = child.name.Split('_')[1];
                        UITempSwitch ts = child.GetComponent<UITempSwitch>();
                        push.Add(ts.checkValue ? index : "0");
                    }
                }
            }
            // With the push group hidden no entries are collected, and the stored PushOption is
            // left as it was.
            if (push.Count > 0)
            {
                string[] option = push.ToArray();
                HelixSingleton<OptionSetting>.Instance.PushOption = option;
            }
            HelixSingleton<OptionSetting>.Instance.MainAudio = audio1.checkValue;
            HelixSingleton<OptionSetting>.Instance.SeAudio = audio2.checkValue;
            HelixSingleton<OptionSetting>.Instance.BgmAudio = audio3.checkValue;
            HelixSingleton<OptionSetting>.Instance.VoaAudio = audio4.checkValue;
            // Only the cn toggle is read: cn when it is on, jp otherwise.
            HelixSingleton<OptionSetting>.Instance.language = (zh.value == true) ? OptionSetting.Language.cn : OptionSetting.Language.jp;
            
            // AudioManager is told to apply the newly stored audio flags before the windows close.
            AudioManager.Instance.OnSetting();
            OnOptionMain();
            Destroy(o);
            if (om != null)
            {
                Destroy(om);
            }
        }, false);

        // Audio toggles are loaded last, after the handlers that read them are registered; those
        // handlers only run on later clicks.
        audio1.checkValue = HelixSingleton<OptionSetting>.Instance.MainAudio;
        audio2.checkValue = HelixSingleton<OptionSetting>.Instance.SeAudio;
        audio3.checkValue = HelixSingleton<OptionSetting>.Instance.BgmAudio;
        audio4.checkValue = HelixSingleton<OptionSetting>.Instance.VoaAudio;
    }

    /// <summary>
    /// 修改界面作弊成功后不返回到上一个界面时  请把isGuide= true 
    /// </summary>
    private void OnOptionName(bool isGuide = false)
    {
        GameObject obj = NGUITools.AddChild(gameObject, ResLoader.Load(optionPath + "MainOption_e") as GameObject);
        UIInput input = obj.transform.Find("inputlabel").GetComponent<UIInput>();

        Util.MaxLimit(input, 18, true);

        Util.InputLimitBase(input, true);

        if (!isGuide)
        {

            Util.OnClick(obj.transform.Find("black"), delegate (GameObject go)
            {
                OnOptionMain();
                Destroy(obj);

            }, false);
        }
        else 
        {
            obj.transform.Find("black").GetComponent<UISprite>().alpha = 0.7f;
        }
        Util.OnClick(obj.transform.Find("randomBtn"), delegate (GameObject go)
        {
            input.value = Util.RollName();
        }, false);



        Util.OnClick(obj.transform.Find("btn_1"), delegate (GameObject go)
        {
            // An empty input does nothing; any non-empty name first goes through a confirmation
            // alert.
            if (input.value.Length > 0)
            {
                // send posts the new name with the current guide id, and guidetype is the main
                // guide name only when that id is non-empty, an empty string otherwise. Its guide
                // argument decides whether role creation is reported to the SDK.
                System.Action<bool> send = (guide) => 
                {
                    string guideid = GuideManager.Instance.PostID();

                    StartCoroutine(ServerCommand.create(Command.PlayerSetname, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue("playername", input.value)
                    .addPostValue("guideid", guideid)
                     .addPostValue("guidetype", guideid.Length > 0 ? GuideType.Main.Name() : string.Empty)
                    .send<PlayerSetnameResponce>((code, obj1) =>
                    {
                        // Only a zero code is handled: the window closes, the name is stored and
                        // shown top-left, a tip appears and Guide_Ended is raised. Any other code
                        // leaves the window open for another try.
                        if (code == 0)
                        {
                            
                            Destroy(obj);
                            OnNameModify(input.value);

                            // In guide mode the options window is not reopened, so the player goes
                            // straight back to the city.
                            if (!isGuide)
                                OnOptionMain();
                            Util.Tip(StrUtil.GetText("str_10145"));
                            EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
                            if (guide) SDKManager.instance.OnCreateRole(input.value);
                        }
                    }));
                };

                if (isGuide)
                {
                    Util.Alert(string.Format(StrUtil.GetText("确定使用{0}作为警备队的名字吗？"), input.value), true, () =>
                    {

                        send(isGuide);
                    }, null);
                }
                else
                {
                    // The rename alert text gets 150, the current name and the new name as its
                    // format arguments.
                    Util.Alert(string.Format(StrUtil.GetText("str_10146"), 150, PlayerData.Instance.name, input.value), true, () =>
                    {
                        send(isGuide);
                    });
                }
            }
        }, false);

        Util.OnClick(obj.transform.Find("btn_2"), delegate (GameObject go)
        {
                OnOptionMain();
                Destroy(obj);
        }, false);

        // Guide mode shows the notice text, blanks the current name and its caption, hides the
        // price and cancel button, left-aligns the name and moves the confirm button to y -170.
        Util.Text(obj.transform.Find("notice_label"), isGuide ? StrUtil.GetText("str_10147") : string.Empty);
        Util.Text(obj.transform.Find("name"), !isGuide ? PlayerData.Instance.name : string.Empty);
        Util.Text(obj.transform.Find("name/Label"), !isGuide ? StrUtil.GetText("str_10148") + ":" : string.Empty);
        obj.transform.Find("pirce").gameObject.SetActive(!isGuide);
        if (isGuide) obj.transform.Find("name").GetComponent<UIWidget>().pivot = UIWidget.Pivot.Left;
        if (isGuide) obj.transform.Find("btn_1").localPosition = new Vector3(0, -170, 0);
        obj.transform.Find("btn_2").gameObject.SetActive(!isGuide);

        Util.SetActiveSafe(obj.transform.Find("notice"), isGuide);

    }

    /// <summary>
    /// Stores the name in PlayerData and sets the top-left label directly, since loadPlayerInfo
    /// only runs on enable.
    /// </summary>
    private void OnNameModify(string name)
    {
        PlayerData.Instance.name = name;
        transform.Find("TopLeft/TopLeft/nameBox/name").GetComponent<UILabel>().text = name;
        StartCoroutine(onNickName(name));
    }
    IEnumerator onNickName(string name)
    {
        yield return new WaitForSeconds(0f);
        try
        {
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
    /// <summary>
    /// iconid is kept as a string in PlayerData and parsed back to int by loadPlayerInfo.
    /// </summary>
    private void OnHeadModify(int id)
    {
        PlayerData.Instance.iconid = id.ToString();
        Util.DoSkin(transform.Find("TopLeft/TopLeft/HeadFrame/face"), id, SkinType.Head, false, false);
    }
    #region unity event
    /// <summary>
    /// Runs after the first OnEnable: sets up the scene manager, the login notice, the head-frame
    /// click, the recall button and a few fixed layout tweaks.
    /// </summary>
    void Start()
    {
        HelixSingleton<SceneMgr>.Instance.Init();

        #region notice
        // The login notice or holiday page appears only on the first arrival from login and never
        // during a soft guide; the flag is then cleared so later returns to the city skip it.
        if (!GuideManager.Instance.softGuideing && SceneMgr.IsSceneLoginToMain)
        {
            // The web notice wins when both are enabled; the holiday page also needs ios_check 0
            // and the auto-show setting at 1.
            if (PlayerData.Instance.Switch.switch_shownotice == 1 && PlayerData.Instance.noticeURL != string.Empty)
            {
                NGUITools.AddChild(HelixSingleton<SceneMgr>.Instance.Root, ResLoader.Load<GameObject>("c/UI_Notice_WebView"));//登入公告
            }
            else if (PlayerData.Instance.Switch.switch_showactivebannar == 1 && PlayerData.Instance.Switch.ios_check == 0 && PlayerData.Instance.isAutoShowAvt == 1) //是否显示活动页面
            {
                GameActivityFactory.Instance.useType = GameActivityFactory.UseType.Holiday;
                HelixSingleton<SceneMgr>.Instance.Push(GScene.Holiday, false, true);
            }  
            SceneMgr.IsSceneLoginToMain = false;
        }
        // During a guide the head frame opens the name editor directly instead of the options
        // window.
        Util.OnClick(transform.Find("TopLeft/TopLeft/HeadFrame"), delegate (GameObject go)
        {
            if (!GuideManager.Instance.guideing)
            {
                OnOptionMain();
            }
            else 
            {
                OnOptionName();
            }
        }, false);
        #endregion

        SDKManager.instance.ShowSDKToolbar();

        Transform recall_trans = transform.Find("Left/Left/btn");
        bool active_recall = PlayerData.Instance.recallInfo.is_recall_player == 1;
        Util.SetActiveSafe(recall_trans, active_recall);
        // Recall players get a click that opens the holiday scene in recall mode and a countdown
        // refreshed every second by updateTime, starting at once.
        if (active_recall)
        {
            Util.OnClick(recall_trans, delegate (GameObject go)
            {
                GameActivityFactory.Instance.useType = GameActivityFactory.UseType.Recall;
                HelixSingleton<SceneMgr>.Instance.Push(GScene.Holiday, false, true);
            }, false);

            InvokeRepeating("updateTime", 0, 1.0f);
        }

        #region kakao
        Util.SetActiveSafe(transform.Find("kr_qiandao"), false);
        Util.SetActiveSafe(transform.Find("kr_navercafe"), false);
        #endregion

        Util.SetActiveSafe(transform.Find("googlebtn"), false);

        // Community tweens whose target is named talk are disabled, the mail entry tweens to the
        // talk entry's position instead, and the community background is shortened by 95.
        Transform transMenue = transform.Find("Bottom/communityPanel/communitybtn");
        if (transMenue != null)
        {
            UIPlayTween[] tweens = transMenue.GetComponentsInParent<UIPlayTween>(transMenue);
            foreach (UIPlayTween t in tweens)
            {
                if (t.tweenTarget != null && t.tweenTarget.name == "talk")
                {
                    t.enabled = false;
                }
            }
        }
        TweenPosition tpmail = Util.GetComponetSafe<TweenPosition>(EntryMail);
        TweenPosition tptalk = Util.GetComponetSafe<TweenPosition>(EntryTalk);
        if (tpmail != null && tptalk != null)
        {
            tpmail.to = tptalk.to;
        }
        UISprite commumet = Util.GetComponetSafe<UISprite>(transform.Find("Bottom/community/bg"));
        if (commumet != null)
        {
            commumet.height = commumet.height - 95;
        }
    }

    /// <summary>
    /// Called every second by InvokeRepeating from Start; the remaining recall time in seconds is
    /// the end time minus server now.
    /// </summary>
    void updateTime()
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (PlayerData.Instance.recallInfo.is_recall_player == 1)
        {
            Transform ts = transform.Find("Left/Left/btn/time");
            int time = PlayerData.Instance.recallInfo.recall_end_time - TimeManager.Instance.NowIntServer;
            int days;
            // e.g. 90000 seconds is 1 day and 1 hour, so days is 1 and the day text is shown; 3600
            // seconds gives 0 days and the Second2HHMMSS form.
            TimeSpan runsTime = new TimeSpan(0, 0, 0, time);
            days = runsTime.Days;
            if (days > 0)
                Util.Text(ts, StrUtil.GetText("{0}天后结束", days));
            else Util.Text(ts, TimeManager.Second2HHMMSS(time));
            // Once time runs out the recall flag is cleared, which skips this branch on later
            // calls and makes Update hide EntryRecallActivity.
            if (time <= 0)
            {
                PlayerData.Instance.recallInfo.is_recall_player = 0;
            }
        }

    }

    void OnBackToLogin()
    {
        SceneMgr.LoadLevel("Login", false);
    }

    /// <summary>
    /// Public entry for the guide to open the name editor in its locked guide mode.
    /// </summary>
    public void QuickOptionName4Guide()
    {
        OnOptionName(true);
    }

    /// <summary>
    /// 加载玩家信息
    /// </summary>
    void loadPlayerInfo()
    {
        UILabel lv = transform.Find("TopLeft/TopLeft/HeadFrame/rank/Label").GetComponent<UILabel>();//等级
        UILabel name = transform.Find("TopLeft/TopLeft/nameBox/name").GetComponent<UILabel>();//用户名
        UILabel vip = transform.Find("TopLeft/TopLeft/vip/Label").GetComponent<UILabel>();//vip等级
        UILabel fight = transform.Find("TopLeft/TopLeft/nameBox/battlePoint").GetComponent<UILabel>();//战斗力
        UISprite vipIcon = transform.Find("TopLeft/TopLeft/vip/icon").GetComponent<UISprite>();//vip图标
        UISprite exBar = transform.Find("TopLeft/TopLeft/HeadFrame/expbox/bar").GetComponent<UISprite>();//经验条

        lv.text = PlayerData.Instance.level + "";
        name.text = PlayerData.Instance.name;
        fight.text = PlayerData.Instance.BattlePoint + "";

        Vip d = Vip.create(PlayerData.Instance.vip);
        vip.text = Util.Num2Roman(d.icon_num);
        vipIcon.spriteName = d.icon;

        // int.Parse needs iconid to hold a number, as OnHeadModify stores it.
        OnHeadModify(int.Parse(PlayerData.Instance.iconid));
        exBar.fillAmount = PlayerData.Instance.getExpPercent();

        // Arena, Pub and Risk are greyed below levels 10, 11 and 20.
        Util.GraySprite(transform.Find("Arena"), PlayerData.Instance.level < 10);
        Util.GraySprite(transform.Find("Pub"), PlayerData.Instance.level < 11);



        Util.GraySprite(transform.Find("Risk"), PlayerData.Instance.level < 20);

        // The VIP badge needs both VIP and recharge enabled; banner and box panels need the banner
        // switch on and ios_check 0.
        bool showVip = PlayerData.Instance.enableVIP && PlayerData.Instance.enableRecharge;
        Util.SetActiveSafe(transform.Find("TopLeft/TopLeft/vip"), showVip);
        Util.SetActiveSafe(transform.Find("Right/Right/event"), PlayerData.Instance.Switch.switch_shownotice != 0);

        bool showActive = PlayerData.Instance.Switch.switch_showactivebannar != 0 && PlayerData.Instance.Switch.ios_check == 0;
        Util.SetActiveSafe(transform.Find("TopRight/BannerPanel"), showActive);
        Util.SetActiveSafe(transform.Find("TopRight/BoxPanel"), showActive);

        StartCoroutine(checkLate());
    }

    /// <summary>
    /// Defers to a later frame, then starts level-based guides: an exact match on the second free
    /// pick level, and three disjoint ranges split by sulalv and towerlv, e.g. levels 20 to 23 run
    /// Adv, 24 to 27 Sula, 28 and up Tower1.
    /// </summary>
    IEnumerator checkLate()
    {
        yield return new WaitForSeconds(0);
        GuideManager.Instance.checkCondition(true);

        int secondPicklv = PlayerData.Instance.Switch.second_pick10_free_lv;
        if (PlayerData.Instance.level == secondPicklv)
        {
            GuideManager.Instance.RunConditionStep(GuideType.CardPick1, false);
        }

        if (PlayerData.Instance.level >= 20 && PlayerData.Instance.level < sulalv)
        {
            GuideManager.Instance.RunConditionStep(GuideType.Adv, true);
        }

        if (PlayerData.Instance.level >= sulalv && PlayerData.Instance.level < towerlv)
        {
            GuideManager.Instance.RunConditionStep(GuideType.Sula, true);
        }

        if (PlayerData.Instance.level >= towerlv)
        {
            GuideManager.Instance.RunConditionStep(GuideType.Tower1, true);
        }
    }

    /// <summary>
    /// Shop menu dialog, created from c/ShopLibrary on first access and named so later lookups find
    /// it; its backdrop only deactivates it, so the same object is reused.
    /// </summary>
    Transform dlgShop
    {
        get
        {
            Transform dlg = transform.Find("ShopLibrary");

            if (dlg == null)
            {
                GameObject go = NGUITools.AddChild(gameObject, ResLoader.Load("c/ShopLibrary") as GameObject);
                go.name = "ShopLibrary";
                dlg = go.transform;

                Util.OnClick(go.transform.Find("black"), (GameObject g)=> { go.SetActive(false); }, false);
            }
            return dlg;
        }
    }

    #endregion

    /// <summary>
    /// Opens the shop menu: shows the buttons listed in lkey in a three-column grid, then binds
    /// each button's action.
    /// </summary>
    public void OnShopMain()
    {
        // Halves of a 328 by 403 cell give spacing of 164 across and 201.5 down.
        float hor = 328f / 2;
        float vec = 403f / 2;
        List<string> lkey = new List<string>();
        lkey.Add("t2");
        lkey.Add("t3");
        lkey.Add("t1");
        lkey.Add("t4");
        lkey.Add("t7");
        lkey.Add("t6");
        lkey.Add("t5");

        // An active diamond-shop activity puts t8 first, pushing every other button one slot
        // along.
        GameActivity activity = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Diamond_Shop, -1);
        if (activity!=null)
        {
            lkey.Insert(0, "t8");
        }

        var gridAllButton = dlgShop.Find("Scroll View/grid/");
        if (gridAllButton == null) return;

        // All grid buttons are hidden first, so any button not in lkey, such as t8 without the
        // activity, stays hidden.
        NGUITools.SetActiveChildren(gridAllButton.gameObject, false);
        for (int i = 0; i < lkey.Count; i++)
        {
            var child = gridAllButton.Find(lkey[i]);
            if (child != null)
            {
                // Column is i % 3 and row is i / 3: i = 0 sits at (-164, 201.5), i = 2 at (164,
                // 201.5), i = 4 at (0, 0).
                child.gameObject.SetActive(true);
                //位置
                child.localPosition = new Vector3(-hor + i % 3 * hor, vec - i / 3 * vec, child.localPosition.z);
            }
        }

        Util.SetActiveSafe(dlgShop, true);

        // Without a ResourcesController the menu is still shown, but no button gets a handler.
        var res = FindObjectOfType<ResourcesController>();
        if (res == null) return;

        Util.OnClick(dlgShop.Find("Scroll View/grid/t1"), (go) =>
        {
            res.OnBuyGold();
            Util.SetActiveSafe(dlgShop, false);
        }, false);
        Util.OnClick(dlgShop.Find("Scroll View/grid/t2"), (go) =>
        {
            res.OnOpenVip();
            Util.SetActiveSafe(dlgShop, false);
        }, false);
        Util.OnClick(dlgShop.Find("Scroll View/grid/t3"), (go) =>
        {
            res.OnBuyap();
            Util.SetActiveSafe(dlgShop, false);
        }, false);
        Util.OnClick(dlgShop.Find("Scroll View/grid/t4"), (go) => 
        {
            // Card exchange opens only when its switch is 1; otherwise a tip is shown and the menu
            // stays open.
            if (PlayerData.Instance.Switch.switch_exchangecard == 1)
            {
                Util.SetActiveSafe(dlgShop, false);
                CardDrawPanel.enterCardExchange = true;
    		    HelixSingleton<SceneMgr>.Instance.Push(GScene.CardDraw, false, true);
            }
            else {
                Util.Tip(StrUtil.GetText("str_10696"));
            }
            
        }
	    , false);
        // Builds UI_Shop on first use and hooks its close and purchase events to refresh
        // resources; the hooks are added only at creation, so reuse does not stack them, and later
        // calls just show it and switch to the requested shop.
        Action<ShopBase.ShopType, int> showShop = delegate (ShopBase.ShopType type, int shopId)
        {
            Transform ns = transform.Find("UI_Shop");
            if (ns == null)
            {
                GameObject go = NGUITools.AddChild(gameObject, ResLoader.Load("c/UI_Shop") as GameObject);
                go.name = "UI_Shop";
                ns = go.transform;

                ns.GetComponent<ShopPanel>().OnClose += () =>
                {
                    res.DoUpdate();
                };
                ns.GetComponent<ShopPanel>().buyFinisedVoid += () =>
                {
                    res.DoUpdate();
                };
            }
            Util.SetActiveSafe(ns, true);
            ns.GetComponent<ShopPanel>().SetShop(type, shopId, true);
        };

        Util.OnClick(dlgShop.Find("Scroll View/grid/t8"), (go) =>
        {
            showShop(ShopBase.ShopType.Activity , 0);
            Util.SetActiveSafe(dlgShop, false);
        }
                            , false);

        // t5, t6 and t7 open common shops 105, 103 and 104, gated by level 24, guild membership
        // and PVP level 2; a failed gate shows a tip and leaves the menu open.
        Util.OnClick(dlgShop.Find("Scroll View/grid/t5"), (go) =>
        {
            if (PlayerData.Instance.level < 24)
            {
                Util.Tip(StrUtil.GetText("str_10697"));
                return;
            }
            showShop(ShopBase.ShopType.Common, 105);
            Util.SetActiveSafe(dlgShop, false);
        }
                            , false);
        Util.OnClick(dlgShop.Find("Scroll View/grid/t6"), (go) =>
        {
            if (PlayerData.Instance.guildID == 0)
            {
                Util.Tip(StrUtil.GetText("str_10698"));
                return;
            }
            showShop(ShopBase.ShopType.Common, 103);
            Util.SetActiveSafe(dlgShop, false);
        }
                              , false);

        Util.OnClick(dlgShop.Find("Scroll View/grid/t7"), (go) =>
        {
            if (PVPManager.Instance.level < 2)
            {
                Util.Tip(StrUtil.GetText("str_10699"));
                return;
            }
            showShop(ShopBase.ShopType.Common, 104);
            Util.SetActiveSafe(dlgShop, false);
        }
                            , false);
    }

    public void OnCardDraw()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.CardDraw, false, true);
    }

    public void OnPackage()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Inventory, false, true);
    }

    /// <summary>
    /// Exceptions from pushing the library scene are logged instead of propagating out of the
    /// click.
    /// </summary>
    public void OnLibrary()
    {
        try
        {
            HelixSingleton<SceneMgr>.Instance.Push(GScene.Library, false, true);
        }
        catch(Exception e)
        {
            Util.writeLog(e);
        }
    }

    public void OnCard()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.CardList, false, true);
    }

    /// <summary>
    /// Tower, Gem, Friend and Sula entries share one pattern: below their level constant a tip
    /// naming that level is shown and no scene is pushed.
    /// </summary>
    public void OnTower()
    {
        if (PlayerData.Instance.level < towerlv)
        {
            Util.Tip(StrUtil.GetText("str_10368", towerlv));
            return;
        }
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Tower, false, true);
    }

    public void OnGem()
    {
        if (PlayerData.Instance.level < gemlv)
        {
            Util.Tip(StrUtil.GetText("str_10710", gemlv));
            return;
        }
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Gem, false, true);
    }

    public void OnGuild()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Guild, false, true);
    }

    public void OnFormation()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Team, false, true);
    }

    public void OnRecharge()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.VIP, false, true);
    }

    public void OnSocial()
    {
        MainCityController.Instance.InConstruction();
    }

    public void OnFriend()
    {
        if (PlayerData.Instance.level < friendlv)
        {
            Util.Tip(StrUtil.GetText("str_10655", friendlv));
            return;
        }
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Friend, false, true);
    }

    public void OnGift()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Gift, false, true);
    }

    public void OnNotice()
    {
        NGUITools.AddChild(HelixSingleton<SceneMgr>.Instance.Root, ResLoader.Load<GameObject>("c/UI_Notice_WebView"));//登入公告
    }

    public void OnHoliday()
    {
        GameActivityFactory.Instance.useType = GameActivityFactory.UseType.Holiday;
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Holiday, false, true);
    }

    public void OnCommunity()
    {
        // Opening the community menu clears its flag, and Update hides the red tip on the next
        // frame.
        RedTipManager.Instance.community = false;
    } 

    public void OnSula()
    {
        if (PlayerData.Instance.level < sulalv)
        {
            Util.Tip(StrUtil.GetText("str_10323", sulalv));
            return;
        }
        HelixSingleton<SceneMgr>.Instance.Push(GScene.SuLa, false, true);
    }

    public void OnTalk()
    {
    }

    public void OnMail()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.MailBox, false, true);
    }

    /// <summary>
    /// Expects a VIPPrivilege child already in this panel's hierarchy; it is shown and set to the
    /// player's VIP level.
    /// </summary>
    public void OnVIPPrivilege()
    {
        Transform ns = transform.Find("VIPPrivilege");

        ns.gameObject.SetActive(true);
        ns.GetComponent<VIPPrivilegePanel>().setCurLevel(PlayerData.Instance.vip);
    }

    public void OnRaidBoss()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Devil, false, true);
    }

    /// <summary>
    /// Destroys the whole panel, including any option or shop windows added to it as children.
    /// </summary>
    public void MainUITweenFinish()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Looks for the tip child as tip, or tip_Hot when hotTip is set, then falls back to icon/tip;
    /// a null entry or a missing tip is ignored.
    /// </summary>
    void ReloadTip(Transform ts, bool visable, bool hotTip = false)
    {
        if (ts == null) return;
        Transform tip = ts.Find(!hotTip ? "tip" : "tip_Hot");
        if (tip == null) tip = ts.Find("icon/tip");
        if (tip == null) return;
        Util.SetActiveSafe(tip, visable);
    }

    public void communityTweenFinish()
    {
        EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
    }
    /// <summary>
    /// Refreshes every red tip each frame from RedTipManager; friend, Sula and tower tips also
    /// require the level that unlocks them, and the guild entry follows the raid boss flag.
    /// </summary>
    void Update()
    {
        if (PlayerData.Instance == null) return;

        ReloadTip(EntryMail, RedTipManager.Instance.mail);
        ReloadTip(EntryCard, RedTipManager.Instance.starup);
        ReloadTip(EntryPub, RedTipManager.Instance.draw);
        ReloadTip(EntryTalk, RedTipManager.Instance.talk);
        ReloadTip(EntryFriend, RedTipManager.Instance.friend && PlayerData.Instance.level >= friendlv);
        ReloadTip(EntrySula, RedTipManager.Instance.sula && PlayerData.Instance.level >= sulalv);
        ReloadTip(EntryTower, RedTipManager.Instance.tower && PlayerData.Instance.level >= towerlv);
        ReloadTip(EntryCommunity, RedTipManager.Instance.community);
        ReloadTip(EntryGuild, RedTipManager.Instance.raidBoss);
        ReloadTip(RaidBossTip, RedTipManager.Instance.raidBoss);
        ReloadTip(EntryActivity, RedTipManager.Instance.activity);
        ReloadTip(EntryRecallActivity, RedTipManager.Instance.recallActivity);
        ReloadTip(EntryLibrary, RedTipManager.Instance.menu);
        ReloadTip(EntrySponsor, RedTipManager.Instance.sponsor);
        ReloadTip(EntryDaily, RedTipManager.Instance.daily || RedTipManager.Instance.achieveAward);
        ReloadTip(EntryCard, RedTipManager.Instance.starup);
        ReloadTip(EntryShop, RedTipManager.Instance.mainShopHotTip,true);

        Util.SetActiveSafe(EntryDemon, RedTipManager.Instance.demon);
        Util.SetActiveSafe(EntryRecallActivity, PlayerData.Instance.recallInfo.is_recall_player == 1);

        // The gift button needs an active gift activity whose end time is still after server now,
        // plus switch_gift_purchase at 1.
        bool isshowgif = true;
        GameActivity openGif = GameActivityFactory.Instance.GetActiveGameActivity(ACTIVITY_TYPE.Gift, -1);
        if (openGif != null)
        {
            isshowgif = openGif.endTime > TimeManager.Instance.NowIntServer;
        }
        else {
            isshowgif = false;
        }
        if (PlayerData.Instance.Switch != null)
        {
            Util.SetActiveSafe(transform.Find("Right/Right/gift"), PlayerData.Instance.Switch.switch_gift_purchase == 1 && isshowgif);
        }
    }

    /// <summary>
    /// Disabling the panel destroys it and hides the SDK toolbar shown in Start.
    /// </summary>
    void OnDisable()
    {

        Destroy(gameObject);
        SDKManager.instance.HideSDKToolbar();
    }

    /// <summary>
    /// Each enable caps the frame rate at 30, greys locked entries against the level constants (the
    /// guild at 14), shows the gem entry per its switch, starts the tower cooldown and then loads
    /// player info.
    /// </summary>
    void OnEnable()
    {
        Application.targetFrameRate = 30;
        UISprite sulashow = Util.GetComponetSafe<UISprite>(EntrySula.Find("Sprite"));
        UILabel sulashowLabel = Util.GetComponetSafe<UILabel>(EntrySula.Find("Label"));

        if (sulashow != null)
        {
            sulashow.color = (PlayerData.Instance.level >= sulalv) ? Color.white : Color.gray;
        }
        if (sulashowLabel != null)
        {
            sulashowLabel.color = (PlayerData.Instance.level >= sulalv) ? Color.white : Color.gray;
        }

        UISprite towershow = Util.GetComponetSafe<UISprite>(EntryTower.Find("Sprite"));
        UILabel towerlabelshow = Util.GetComponetSafe<UILabel>(EntryTower.Find("Label")); 

        if (towershow != null)
        {
            towershow.color = (PlayerData.Instance.level >= towerlv) ? Color.white : Color.gray;
        }
        if (towerlabelshow != null)
        {
            towerlabelshow.color = (PlayerData.Instance.level >= towerlv) ? Color.white : Color.gray;
        }

        Util.SetActiveSafe(EntryGem, PlayerData.Instance.Switch.switch_gem == 1);
        UITexture gemImage = Util.GetComponetSafe<UITexture>(EntryGem.Find("Sprite"));
        UILabel gemLabel = Util.GetComponetSafe<UILabel>(EntryGem.Find("Label")); 

        if (gemImage != null)
        {
            gemImage.color = (PlayerData.Instance.level >= gemlv) ? Color.white : Color.gray;
        }
        if (gemLabel != null)
        {
            gemLabel.color = (PlayerData.Instance.level >= gemlv) ? Color.white : Color.gray;
        }

        UISprite friendshow = Util.GetComponetSafe<UISprite>(EntryFriend.Find("Sprite"));
        UILabel friendshowlabel = Util.GetComponetSafe<UILabel>(EntryFriend.Find("Label"));

        if (friendshow != null)
        {
            friendshow.color = (PlayerData.Instance.level >= friendlv) ? Color.white : Color.gray;
        }
        if (friendshowlabel != null)
        {
            friendshowlabel.color = (PlayerData.Instance.level >= friendlv) ? Color.white : Color.gray;
        }

        UITexture guildshow = EntryGuild.GetComponentInChildren<UITexture>(true);
        UILabel guildshowlabel = Util.GetComponetSafe<UILabel>(EntryGuild.Find("Label"));

        if (guildshow != null)
        {
            guildshow.color = (PlayerData.Instance.level >= 14) ? Color.white : Color.gray;
        }
        if (guildshowlabel != null)
        {
            guildshowlabel.color = (PlayerData.Instance.level >= 14) ? Color.white : Color.gray;
        }

     
        // With a tower id, each tick of the invoker decrements tower_gaincd and keeps the tower
        // tip off, the end callback turns it back on, and every tenth tick is logged.
        CommandDataObjects.PlayerAlldataResponce info = PlayerData.Instance.Info;
        if (info != null)
        {
            Transform greyTow = EntryTower.Find("tip");
            if (info.extendinfo.towerid > 0)
            {
                Util.CreateInvoker(info.extendinfo.tower_gaincd, (i) =>
                {
                    RedTipManager.Instance.tower = false;
                    info.extendinfo.tower_gaincd--;
                    if(i % 10 == 0)
                        Debug.Log("tower gain cd(s):"+ i);
                }, () =>
                {
                    RedTipManager.Instance.tower = true;
                }, greyTow.gameObject);
            }
        }
        loadPlayerInfo();
        MainCityController.Instance.MoveCamera(string.Empty);
        Util.SetActiveSafe(transform.Find("kr_qiandao/icon/tip"), RedTipManager.Instance.monthLogin);
    }
    //檢測的等級條件
    private readonly int sulalv = 24;
    /// <summary>
    /// Unlock levels shared by the entry handlers, OnEnable, Update and checkLate; sulalv at 24 and
    /// towerlv at 28 also bound the guide ranges in checkLate.
    /// </summary>
    private readonly int towerlv = 28;
    private readonly int gemlv = 30;
    private readonly int friendlv = 5;
}
