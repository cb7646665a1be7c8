/*
 * Polls the game server with a PlayerAlive request on a repeating timer and spreads the reply over
 * player state, UI events, red-dot flags and two optional listeners. A lazily created singleton
 * GameObject hosts the component. Enabling it starts an InvokeRepeating of GetAlive, and resuming
 * from pause triggers an immediate poll; polls are skipped while a Battle, Loading or Login scene
 * is loaded or an AVG is playing. doAlive applies the reply: it sets energy, works out a refill
 * countdown, and decodes the nested notify_json to update VIP, mail, guild, raid boss, marquee and
 * activity state. GetAvt rebuilds the whole activity list through a strict chain of requests and
 * then raises Avtivity_Get, while RefeshAvt reloads one activity type; both are hooked to EventMgr
 * in Start and unhooked in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using CommandDataObjects;

// 获取玩家冒泡
public class AliveListener : MonoBehaviour
{
    /// <summary>
    /// Callback shape shared by fundPayListener and giftPayListener; each handler receives the
    /// whole alive response after energy has already been updated.
    /// </summary>
    public delegate void ListenerDelegate(PlayerAliveResponce obj);
    /// <summary>
    /// Filled by the Instance getter the first time it is read while null.
    /// </summary>
    private static AliveListener instance;
    /// <summary>
    /// Optional hooks run on every successful poll, fund before gift; a null field is skipped, and
    /// several handlers can be combined on one field with +=.
    /// </summary>
    public ListenerDelegate fundPayListener;
    public ListenerDelegate giftPayListener;

    /// <summary>
    /// Unity passes true when the app pauses and false when it resumes; only the resume case polls,
    /// so state catches up at once instead of waiting for the next timer tick.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if (isPause) return;
        GetAlive();
    }

    /// <summary>
    /// On first access, creates a GameObject named alive_listener that carries this component;
    /// Start then marks it DontDestroyOnLoad, so the same instance persists across scene loads.
    /// </summary>
    public static AliveListener Instance
    {
        get
        {
            if (instance == null)
            {
                var obj = new GameObject("alive_listener");
                instance = obj.AddComponent<AliveListener>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Write-only; restarts the repeating GetAlive poll with a 1 second first delay. The assigned
    /// value is only a fallback: a positive alive_interval in the player's Switch config wins. For
    /// example, setting 15 with alive_interval 30 polls every 30 s; with alive_interval 0 or no
    /// Switch loaded it polls every 15 s.
    /// </summary>
    public int Interval
    {
        set
        {
            int inter = value;
            if (PlayerData.Instance != null && PlayerData.Instance.Switch != null &&
                PlayerData.Instance.Switch.alive_interval > 0)
            {
                inter = PlayerData.Instance.Switch.alive_interval;
            }

            // Clears the old schedule first so that repeated assignments never stack several
            // timers; the string must match the method name GetAlive.
            CancelInvoke("GetAlive");
            InvokeRepeating("GetAlive", 1f, inter);
        }
    }

    void OnEnable()
    {
        // Every enable restarts polling with 15 as the fallback interval.
        Interval = 15;
    }

    void OnDisable()
    {
        // Stops polling while the component is disabled; OnEnable starts it again.
        CancelInvoke("GetAlive");
    }

    // Use this for initialization
    void Start()
    {
        // Activity_RefreshOne reloads one activity type and Activity_RefreshAll rebuilds the whole
        // list; OnDestroy must unregister the same two delegates.
        EventMgr.Ins.RegistEvent(EvtType.Activity_RefreshOne, RefeshAvt);
        EventMgr.Ins.RegistEvent(EvtType.Activity_RefreshAll, GetAvt);
        // Keeps the timer and the event subscriptions alive across scene changes.
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Activity_RefreshOne, RefeshAvt);
        EventMgr.Ins.UnRegistEvent(EvtType.Activity_RefreshAll, GetAvt);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Returns a Coroutine so callers can yield on it in every case; where polling is blocked it
    /// runs a coroutine that only waits zero seconds, so a caller's yield still finishes.
    /// </summary>
    public Coroutine InvokeAlive()
    {
        bool check = true;
        if (Application.loadedLevelName.Contains("Battle")) check = false;
        if (Application.loadedLevelName.Contains("Loading")) check = false;
        if (Application.loadedLevelName.Contains("Login")) check = false;
        if (AVGManager.IsPlaying) check = false;

        return (!check ? doNothing() : doAlive());
    }

    private Coroutine doNothing()
    {
        return StartCoroutine(nothing());
    }

    private IEnumerator nothing()
    {
        yield return new WaitForSeconds(0);
    }

    private Coroutine doAlive()
    {
        // All state changes happen inside the callback, once the response has arrived, and only
        // when code is 0; any other code leaves everything untouched.
        return StartCoroutine(ServerCommand.create(Command.PlayerAlive, ServerCommand.URLType.Game).send<PlayerAliveResponce>((int code, PlayerAliveResponce obj) =>
        {
            if (code == 0)
			{		
                Debug.Log ("alive");
                PlayerData.Instance.energy = obj.ap;
                // Raised after energy is assigned, so Player_Info listeners read the new value.
                EventMgr.Ins.DoEvent(EvtType.Player_Info);

                // 基金
                if (fundPayListener != null)
                {
                    fundPayListener.Invoke(obj);
                }

                // 礼包
                if (giftPayListener != null)
                {
                    giftPayListener.Invoke(obj);
                }

                // resumeaptm is turned into a string by concatenation before CalaCD; a result of
                // zero or less skips the countdown, the UI update and the local push.
                int ttt = PlayerData.Instance.CalaCD(string.Empty + obj.resumeaptm);
                if (ttt > 0)
                {
                    int time = PlayerData.Instance.maxEnergy - PlayerData.Instance.energy;
                    // The countdown is (points missing minus one) times 360, plus ttt. Example:
                    // maxEnergy 100, energy 97, ttt 120 gives (3-1)*360+120 = 840, which is stored
                    // in apcd.
                    time = (time - 1) * 360 + ttt;
                    PlayerData.Instance.apcd = time;
                    // The display is found by a scene search, so it updates only when a
                    // ResourcesController exists in the loaded scene; at full energy it receives 0
                    // instead of the computed time.
                    ResourcesController rc = FindObjectOfType<ResourcesController>();
                    if (rc != null)
                    {
                        if (PlayerData.Instance.maxEnergy <= PlayerData.Instance.energy)
                        {
                            rc.APcd(0);
                        }
                        else
                        {
                            rc.APcd(time);
                        }
                    }
                    Debug.Log(time + "警备队的体力回满啦！");

                    // The local notification is scheduled only when push option 1 is on; it uses
                    // the computed time and the text key str_10428.
                    if (HelixSingleton<OptionSetting>.Instance.IsPushOn(1))
                    {
                        SDKManager.instance.jpush_localPush(1, time, StrUtil.GetText("str_10428"));
                    }
                }

                // notify_json holds a second JSON document of notification flags; an empty string
                // skips all of the handling below.
                if (obj.notify_json != string.Empty)
                {
                    NotifyResponce notify = JsonConvert.DeserializeObject<NotifyResponce>(obj.notify_json);
                    if (notify != null)
                    {
                        // Any one of the three feed flags triggers a single VIP refresh request.
                        if (notify.feed == 1 || notify.feed_fund == 1 || notify.feed_gift == 1)
                        {
                            RefreshVIP();
                        }
                        if (notify.mail == 1)
                        {
                            RedTipManager.Instance.mail = true;
                            EventMgr.Ins.DoEvent(EvtType.Mail_Receive);
                        }


						// A negative myguildid leaves the stored guild alone. Otherwise a changed
						// id reconnects the chat socket before the new id is saved, so the
						// comparison still sees the old id.
						if(notify.myguildid >= 0){
							if(PlayerData.Instance.guildID != notify.myguildid){
								ChatManager.Instance.recoverSocket();
							}
							PlayerData.Instance.guildID = notify.myguildid;
						}

                        // Zero means no floor update. The update applies only when the forest
                        // activity is loaded, and the direct cast requires that activity to be a
                        // SulaTrippyForrest.
                        if (notify.current_floor != 0)
                        {
                            GameActivity act = GameActivityFactory.Instance.GetGameActivity(ACTIVITY_TYPE.Sula_TrippyForrest);
                            if (act != null)
                            {
                                var forrest = (SulaTrippyForrest)(act);
                                forrest.floorInfo.current_floor = notify.current_floor;
                            }
                        }

                        if (notify.achievement > 0)
                        {
                            RedTipManager.Instance.achieveAward = true;
                        }

                        // Unlike the flags around it, which are only ever set to true, demon is
                        // reassigned on every poll, so any value other than 1 clears it.
                        RedTipManager.Instance.demon = notify.demon == 1;

                        if (notify.raidboss != null)
                        {
                            // The text is a list of entries separated by semicolons, and only the
                            // first comma-separated field of each entry is used as the room id;
                            // for example "12,a;15,b" adds "12" and "15".
                            string[] rooms = notify.raidboss.Split(';');
                            foreach (var o in rooms)
                            {
                                string[] room_p = o.Split(',');
                                RedTipManager.Instance.raidBossRoomIds.Add(room_p[0]);
                            }
                        }

                        // Runs after the add step, so a room listed in both raidboss and
                        // raidboss_over ends up removed.
                        if (notify.raidboss_over != null)
                        {
                            string[] rooms = notify.raidboss_over.Split(';');
                            foreach (var o  in rooms)
                            {
                                string[] room_p = o.Split(',');
                                RedTipManager.Instance.raidBossRoomIds.Remove(room_p[0]);
                            }
                        }

                        if (notify.friend > 0)
                        {
                            RedTipManager.Instance.friend = true;
                        }

                       

                       

                        if (notify.marquee != null && ScrollNoticeController.Instance != null)
                        {
                            ScrollNoticeController.Instance.SetMarquee(notify.marquee);
                        }

                        // An active value of 1 triggers a full activity rebuild through GetAvt.
                        if (notify.active == 1)
                        {
                            GetAvt();
                        }
                    }
                }
			}
		}));
    }

    void GetAlive()
    {
        // This is the timer and resume target called by name; it applies the same scene and AVG
        // checks as InvokeAlive before starting a request.
        if (Application.loadedLevelName.Contains("Battle"))
        {
            return;
        }

        if (Application.loadedLevelName.Contains("Loading"))
            return;

        if (Application.loadedLevelName.Contains("Login"))
            return;

        if (AVGManager.IsPlaying)
            return;

        doAlive();
    }

    void RefreshVIP()
    {
        Debug.Log("Refresh VIP");
        // Copies the reply into VIPPanel's static fields and then raises VIP_Feed; a non-zero code
        // changes nothing and raises no event.
        StartCoroutine(ServerCommand.create(Command.VipOpen, ServerCommand.URLType.Game).send<VipOpenResponce>((int code, VipOpenResponce obj) =>
		{
			if (code == 0) {
                VIPPanel.vipLevel = obj.vip;
                VIPPanel.vipExp = obj.viptotalexp;
                VIPPanel.vipPurchaseId = obj.monthcard_purchaseid;
                VIPPanel.vipLeft = obj.monthcard_leftday;
                VIPPanel.feedListStr = obj.feed_list;
                EventMgr.Ins.DoEvent(EvtType.VIP_Feed);
			}
		}));
    }

    private void RefeshAvt(params object[] p)
    {
        // p[0] must be a boxed int activity type, because the unboxing cast accepts only int.
        // Calls with no arguments, or for a type that is not currently loaded, are ignored.
        if (p.Length < 1) return;
        ACTIVITY_TYPE avtType = (ACTIVITY_TYPE)((int)p[0]);
        if (GameActivityFactory.Instance.GetGameActivity(avtType) == null) return;
        if (avtType == ACTIVITY_TYPE.TILI_QINGXIAO)
        {
            // For TILI_QINGXIAO, the local value is set to "0" before the server request is sent.
            GameActivityFactory.Instance.SetAvt(ACTIVITY_TYPE.TILI_QINGXIAO, "0");
        }

        // The type is posted as "type". On success, active_list is replaced and only the returned
        // activities are reset.
        StartCoroutine(ServerCommand.create(Command.ActiveGetsome, ServerCommand.URLType.Game).addPostValue("type", (int)avtType).send<ActiveGetsomeResponce>((int code, ActiveGetsomeResponce obj) =>
          {
              if (code == 0)
              {
                  Debug.Log("refresh avt");
                  GameActivityFactory.Instance.active_list = obj.active_list;
                  GameActivityFactory.Instance.ResetSomeActivities(obj.actives);
              }
          }));
    }

    /// <summary>
    /// 明明就是直接重新获取列表的方法...
    /// </summary>
    /// <param name="p"></param>
    private void GetAvt(params object[] p)
    {
        // Fire-and-forget wrapper, so event handlers can start the rebuild without waiting for it.
        StartCoroutine(getAvtYield());
    }

    private IEnumerator getAvtYield()
    {
        // Each later step yields on the previous coroutine, so they run strictly in order: list,
        // images, condition texts, per-activity rewards, then the Avtivity_Get event. Nothing runs
        // unless the banner switch is 1 and pauseRefresh is off.
        if (PlayerData.Instance.Switch.switch_showactivebannar != 1 ||
            GameActivityFactory.Instance.pauseRefresh)
        {
            yield break;
        }

        // Filled inside the list request's callback and read by the download step, so it stays
        // empty when that request fails.
        List<ImageLoaderInfo> imageInfos = new List<ImageLoaderInfo>();

        yield return StartCoroutine(ServerCommand.create(Command.ActiveGetall, ServerCommand.URLType.Game).send<ActiveGetallResponce>((int code, ActiveGetallResponce obj) =>
        {
            if (code == 0)
            {
                // Old activities are cleared only on a successful reply and then rebuilt from
                // obj.actives; each activity created adds an icon and a banner pair to the
                // download list.
                GameActivityFactory.Instance.ClearActivities();
                GameActivityFactory.Instance.active_list = obj.active_list;
                foreach (var a in obj.actives)
                {
                    var gameAct = GameActivityFactory.Instance.NewGameActivity(a, true);
                    if (gameAct != null)
                    {
                        imageInfos.Add(new ImageLoaderInfo(gameAct.iconUrl, gameAct.iconPath));
                        imageInfos.Add(new ImageLoaderInfo(gameAct.bannerUrl, gameAct.bannerPath));
                    }
                }
            }
        }));

        yield return StartCoroutine(ImageLoader.Instance.DownloadPngsYield(imageInfos));

        yield return StartCoroutine(ServerCommand.create(Command.ActiveGetconditiontext, ServerCommand.URLType.Game).send<ActiveGetconditiontextResponce>((int code, ActiveGetconditiontextResponce obj) =>
        {
            if (code == 0)
            {
                GameActivityFactory.Instance.textlist = obj.textlist;
            }
        }));

        // Walks whatever activities exist at this point, which are the old ones if the list
        // request failed. Only PROGRESS and DaysTasks fetch their reward state, one request at a
        // time.
        foreach (var ga in GameActivityFactory.Instance.gameActivities)
        {
            if (ga.type == ACTIVITY_TYPE.PROGRESS || ga.type == ACTIVITY_TYPE.DaysTasks)
            {

                yield return StartCoroutine(ServerCommand.create(Command.ActivePlayereward, ServerCommand.URLType.Game).addPostValue("id", ga.id).addPostValue("type", ga.typeInt).send<ActivePlayerewardResponce>((int code, ActivePlayerewardResponce obj) =>
                {
                    if (code == 0)
                    {
                        ga.taskStateStr = obj.json_award;
                    }
                }));
            }
        }
        // Raised once the chain ends, whether or not each request in it succeeded.
        EventMgr.Ins.DoEvent(EvtType.Avtivity_Get);
    }
}
