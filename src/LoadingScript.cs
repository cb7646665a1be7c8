/*
 * Drives a loading screen that shows a random picture and tip, reports progress on two labels and
 * a slider, and then moves the player into the next scene. Start picks the path: after a login it
 * first runs a resource update, and the update's OnFinished callback either updates the progress
 * bar or starts loadData once the update is finished. loadData runs server requests one after
 * another and fills the player, activity and daily-task singletons with their results. It then
 * either starts a scripted first battle for a new player or loads SceneMgr.level, from asset
 * bundles where possible. Update and a click on "Black" share the timer t to rotate the tip and
 * picture, and downloadUpdate shares the speed fields to show download throughput.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CommandDataObjects;
using DG.Tweening;
public class LoadingScript : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of each throughput window in downloadUpdate; kbs is only recomputed once
    /// time reaches this.
    /// </summary>
    float dur = 2.0f;
    private void Awake()
    {
        // Clears all tweens and DOTween state left over from the previous scene, then initializes
        // DOTween again for this one.
        DOTween.Clear(true);
        DOTween.Init();
    }
    void OnDestroy()
    {

    }
    #region tip + picture
    /// <summary>
    /// 读取加载页的 tip + 图文列表
    /// </summary>
    void ReloadTipAndPic()
    {
        // Resetting t restarts both the 10 second auto-refresh in Update and the 1 second click
        // cooldown in Start.
        t = 0;

        //图片资源
        Transform pic = transform.Find("pic");
        if (pic != null)
        {
            UITexture pictexture = pic.GetComponent<UITexture>();
            //随机路径
            string picname = "Sprite/loading/loading_p0" + NGUITools.RandomRange(1, 6);
            // Picks one of the numbered loading pictures at random; if that texture fails to load
            // it falls back to loading_p01, and the texture is left unchanged if both fail.
            Texture tex = ResLoader.Load<Texture>(picname);
            if (tex == null)
                tex = ResLoader.Load<Texture>("Sprite/loading/loading_p01");

            if (pictexture != null && tex != null)
                pictexture.mainTexture = tex;
        }

        // Row 0 serves as the default tip and also as a guard: without it no tip is set at all.
        Data.Loading data = Data.Loading.create(0);
        if (data != null)
        {
            // Picks a random row from 1 to Count-1 so that row 0 is skipped; if that row cannot be
            // created, the text of row 0 is used instead.
            Data.Loading d2 = Data.Loading.create(NGUITools.RandomRange(1, Data.Loading.items.Count - 1));
            Util.Text(transform.Find("content"), d2 == null ? data.value : d2.value);
        }
    }
    #endregion
    void Start()
    {
        // A click only refreshes once at least one second has passed since the last refresh,
        // because t is reset inside ReloadTipAndPic.
        Util.OnClick(transform.Find("Black"),
            delegate(GameObject go)
            {
                if (t < 1) return;
                //点击刷新加载页的图文
                ReloadTipAndPic();
            });
        ReloadTipAndPic();
        // Only a scene reached from Login gets the resource update and the full data load; other
        // scene changes go straight to loadData.
        if (SceneMgr.lastLavel.Contains("Login"))
        {

            StartCoroutine(onPercent(10, "str_10276"));
            ResUpdate ru = gameObject.AddComponent<ResUpdate>();
            // The update reports through one string: an empty string means it is finished, a
            // negative integer means failure, and "name_per_cur_total" means progress.
            ru.OnFinished += delegate(string percent)
            {
                // Daily task state is cleared before loadData, which fetches it again.
                if (percent.Length == 0)
                {
                    DailyComplete.Instance.Clear();
                    StartCoroutine(loadData());
                }
                else
                {
                    int per = -1;
                    // TryParse writes 0 when parsing fails, so the initial -1 is overwritten; only
                    // a string that parses as a negative integer reaches the alert, and a progress
                    // string gives 0 and falls through.
                    int.TryParse(percent, out per);
                    if (per < 0)
                    {
                        Util.Alert(StrUtil.GetText("str_10434"), false, delegate { HelixSingleton<SceneMgr>.Instance.Logout(true); });
                        return;
                    }
                    //name_per_cur_total
                    string[] pers = percent.Split('_');
                    if (pers != null && pers.Length == 4)
                    {
                        float couDown = 0;
                        int current = 0;
                        int total = 0;
                        float.TryParse(pers[1], out couDown);
                        int.TryParse(pers[2], out current);
                        int.TryParse(pers[3], out total);
                        // Maps the fraction in the second field onto 20–70%; for example
                        // "data_0.5_3_10" gives 20 + 50 × 0.5 = 45% and shows "3/10" as the file
                        // counter.
                        StartCoroutine(onPercent((int)(20 + 50 * couDown), StrUtil.GetText("str_10277") + pers[0] + "..", current + "/" + total));
                    }
                }
            };
        }
        else StartCoroutine(loadData());
        // Runs right after the coroutines are started, so it does not wait for the update or the
        // load to finish.
        Resources.UnloadUnusedAssets();//释放内存
    }
    IEnumerator loadData()
    {
        if (SceneMgr.lastLavel.Contains("Login"))
        {
            if (Util.AntiWords.Count == 0)
                Debug.Log("init bad words");


            yield return StartCoroutine(onPercent(70, "str_10278"));
            // Each request is yielded, so the requests run one at a time and every later step can
            // read what earlier callbacks stored; if a request fails (non-zero code) its callback
            // stores nothing.
            yield return StartCoroutine(ServerCommand.create(Command.PlayerAlldata, ServerCommand.URLType.Game).send<PlayerAlldataResponce>(delegate(int code, PlayerAlldataResponce obj)
            {
                if (code == 0)
                {
                    StartCoroutine(onPercent(75, "str_10279"));

                    PlayerData.Instance.SetItemAll(obj.items);
                    PlayerData.Instance.SetFoodAll(obj.cards);
                    PlayerData.Instance.SetEquipAll(obj.simple_equips);
                    PlayerData.Instance.SetHeroAll(obj.heros);


                    // SetBaseInfo takes a PlayerInfoResponce, so one is assembled from the three
                    // matching fields of the all-data response.
                    PlayerInfoResponce pir = new PlayerInfoResponce();
                    pir.extendinfo = obj.extendinfo;
                    pir.playerinfo = obj.playerinfo;
                    pir.switchinfo = obj.switchinfo;
                    PlayerData.Instance.SetBaseInfo(pir);




                    PlayerData.Instance.Info = obj;
                }
            }));

            //召回信息
            yield return StartCoroutine(ServerCommand.create(Command.RecallInfo, ServerCommand.URLType.Game).send<RecallInfoResponce>(delegate(int code, RecallInfoResponce obj)
            {
                if (code == 0)
                {
                    PlayerData.Instance.recallInfo = obj;
                }
            }));

            // Read only after the all-data request has completed, so it uses the switch values
            // from this login.
            if (PlayerData.Instance.Switch.switch_showactivebannar == 1)
            {
                //活动 start ===
                List<ImageLoaderInfo> imageInfos = new List<ImageLoaderInfo>();
                yield return StartCoroutine(ServerCommand.create(Command.ActiveGetall, ServerCommand.URLType.Game).send<ActiveGetallResponce>(delegate(int code, ActiveGetallResponce obj)
                {
                    if (code == 0)
                    {
                        GameActivityFactory.Instance.ClearActivities();
                        GameActivityFactory.Instance.active_list = obj.active_list;
                        foreach (ActiveInfo ai in obj.actives)
                        {
                            GameActivity ga = GameActivityFactory.Instance.NewGameActivity(ai);
                            if (ga != null)
                            {
                                // Each activity that was created adds two entries, its icon and
                                // its banner, and they are all downloaded together before the next
                                // request.
                                imageInfos.Add(new ImageLoaderInfo(ga.iconUrl, ga.iconPath));
                                imageInfos.Add(new ImageLoaderInfo(ga.bannerUrl, ga.bannerPath));
                            }
                        }
                    }
                }));

                yield return StartCoroutine(ImageLoader.Instance.DownloadPngsYield(imageInfos));
                //下载活动的图片资源预加载好
                yield return StartCoroutine(ServerCommand.create(Command.ActiveGetconditiontext, ServerCommand.URLType.Game).send<ActiveGetconditiontextResponce>(delegate(int code, ActiveGetconditiontextResponce obj)
                {
                    if (code == 0)
                    {
                        GameActivityFactory.Instance.textlist = obj.textlist;
                    }
                }));
                yield return StartCoroutine(ServerCommand.create(Command.DaytaskGetinfo, ServerCommand.URLType.Game).send<DaytaskGetinfoResponce>(delegate(int code, DaytaskGetinfoResponce obj)
                {
                    if (code == 0)
                    {
                        DailyComplete.Instance.info = obj;
                        RedTipManager.Instance.daily = DailyComplete.Instance.SomethingCompleted();
                    }
                }));

                // Only progress and days-task activities ask the server for their award state, one
                // request per activity in list order, and the reply is stored as a raw json string
                // on the activity.
                foreach (GameActivity ga in GameActivityFactory.Instance.gameActivities)
                {
                    if (ga.type == ACTIVITY_TYPE.PROGRESS || ga.type == ACTIVITY_TYPE.DaysTasks)
                    {
                        yield return StartCoroutine(ServerCommand.create(Command.ActivePlayereward
                            , ServerCommand.URLType.Game
                            ).addPostValue<int>("id", ga.id).addPostValue<int>("type", ga.typeInt)
                            .send<ActivePlayerewardResponce>(delegate(int code, ActivePlayerewardResponce obj)
                                {
                                    if (code == 0)
                                    {
                                        ga.taskStateStr = obj.json_award;
                                    }
                                }));
                    }
                }
                //活动 end ===
            }
            // Each static table is loaded only if it has not been loaded yet, so a second login
            // does not load it again.
            if (Data.Dialog.items == null)
            {
                Data.Dialog.create(0);
            }
            if (Data.TuituMapinfo.items == null)
            {
                Data.TuituMapinfo.create();
            }
            if (Data.TuituStageinfo.items == null)
            {
                Data.TuituStageinfo.create();
            }
        }
        AliveListener.Instance.enabled = true;

		//注册商品购买完成 观察者
		SDKManager.instance.RegisterTransactionObserver();

        //音乐整理
        AudioManager.Instance.Clear();
        yield return StartCoroutine(onPercent(90, "str_10280"));
        // For a new player no scene is loaded here; instead a fixed first battle is requested on
        // the server and then started locally.
        if (PlayerData.Instance.isNew)
        {
            //新手流程,先拿到地图玩法信息,根据地图面板规则显示进度,没有的进度即打不超过1赢
            yield return StartCoroutine(ServerCommand.create(Command.PveShowmap, ServerCommand.URLType.Game)
                .addPostValue<int>("mapid", 0)
                .addPostValue<int>("type", 1)
                .send<PveShowmapResponce>(delegate(int code, PveShowmapResponce obj)
                {
                }));

            //打赢,已经经过验证了,所以不需要拿到返回再处理,只需要返回的包能解析即可
            yield return StartCoroutine(ServerCommand.create(Command.PveFighting, ServerCommand.URLType.Game)
                .addPostValue<int>("mapid", 0)
                .addPostValue<int>("type", 1)
                .addPostValue<int>("stageid", 1)
                .addPostValue<int>("formationsn", 1)
                .send<PveFightingResponce>(delegate(int c, PveFightingResponce o)
                {
                }));

            StageInfo stage = new StageInfo(Data.TuituStageinfo.create("0_1_1"));
            PlayerData.Instance.currentStage = stage;

            //显示详细0_1关需要的武将
            List<HeroCard> heroes = new List<HeroCard>() { 
                DataLoader.Instance.getCard(50401),
                DataLoader.Instance.getCard(50602),
                DataLoader.Instance.getCard(30501),
                DataLoader.Instance.getCard(50102)
            };
            // The four cards are raised to level 60 and rank 8, and each gets one level-30 skill
            // keyed by typeId × 10; for example a typeId of 5 gives skill_key "50".
            heroes.ForEach(delegate(HeroCard c)
            {
                c.level = 60;
                c.hero.rank_lv = 8;
                CommandDataObjects.Skill sk = new CommandDataObjects.Skill { skilllv = 30, skill_key = "" + (c.typeId * 10) };
                c.hero.skills = new List<CommandDataObjects.Skill>() { sk };

            });
            // The flag is cleared before the battle starts, so this scripted path runs once per
            // player.
            PlayerData.Instance.isNew = false;
            BattleSceneController.createBattle(stage, null, 0, BattleType.PVE, delegate(bool win, string report)
                {
                    if (BattleSceneController.Instance != null)
                        BattleSceneController.Instance.BattleEnd(win);
                }, heroes, 0, "1,7");
        }
        else
        {
            string localPath = Application.persistentDataPath + "/Res/";
            string to = SceneMgr.level;
            string pathLower = to.ToLower();
            bool fromBundle = false;
            //bundle
            if (to.Contains("Main") || to.Contains("Battle"))
            {
                bool isMain = to.Contains("Main");
                string basepath = (isMain ? "ui/scenes/" : "helix/ui/scenes/") + pathLower;
                string path = localPath + basepath;
                bool unloadtemp = false;
                AssetBundle bundle = ResLoader.Get(basepath, out unloadtemp);
                if (bundle != null)
                {
                    bool mainunload = true;
                    AssetBundle main = ResLoader.Get("bundle", out mainunload);
                    // The load counts as a bundle load only when both the scene bundle and the
                    // "bundle" manifest are available; otherwise the plain load further down runs.
                    fromBundle = main != null;
                    if (main != null)
                    {
                        string[] depsNames = ResLoader.AssetMain.GetAllDependencies(basepath);
                        List<AssetBundle> unloads = new List<AssetBundle>();
                        if (depsNames.Length > 0)
                        {
                            for (int i = 0; i < depsNames.Length; i++)
                            {
                                bool unload = false;
                                // This dependency is skipped and not loaded here.
                                if (depsNames[i] == "mainleftchat")
                                {
                                    continue;
                                }
                                AssetBundle temp = ResLoader.Get(ResLoader.remapVariant(depsNames[i]), out unload);
                                // Only bundles that ResLoader marks as temporary are collected, so
                                // they can be released once the scene has been activated.
                                if (unload)
                                    unloads.Add(temp);
                            }
                        }
                        async = Application.LoadLevelAsync(SceneMgr.level);
                        // With activation held back, Unity stops loading progress at 0.9, so the
                        // loop waits for that value rather than for isDone.
                        async.allowSceneActivation = false;
                        while (async.progress < 0.9f)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        yield return new WaitForEndOfFrame();
                        async.allowSceneActivation = true;
                        unloads.ForEach(delegate(AssetBundle one)
                        {
                            // Unload(false) frees the bundle data but keeps the objects already
                            // loaded from it, which the new scene is using.
                            one.Unload(false);
                        });
                        if (unloadtemp)
                        {
                            bundle.Unload(false);
                        }
                    }
                }
            }

            if (!fromBundle)
            {
                async = Application.LoadLevelAsync(SceneMgr.level);
                yield return async;
            }
        }
    }

    /// <summary>
    /// Updates the progress display for one step: Label_1 gets the localized step text, and Label_2
    /// gets either the percentage or the file counter when one is given.
    /// </summary>
    IEnumerator onPercent(int num, string content, string filePrgress = "")
    {
        // Waiting zero seconds still defers the label updates to the next frame.
        yield return new WaitForSeconds(0);
        Util.Text(transform.Find("Label_1"), StrUtil.GetText(content) + "...");
        if (string.IsNullOrEmpty(filePrgress))
            Util.Text(transform.Find("Label_2"), num + "%");
        else
            Util.Text(transform.Find("Label_2"), StrUtil.GetText("str_10390", filePrgress));
        //调整下载百分比
        transform.Find("Progress Bar").GetComponent<UISlider>().value = (num / 100.0f); ;
        // Holds each step for 0.2 seconds so that quick steps stay visible on screen.
        yield return new WaitForSeconds(0.2f);
    }
    /// <summary>
    /// Polls www every 0.1 seconds until it is done, writing progress and download speed to
    /// Label_1.
    /// </summary>
    public IEnumerator downloadUpdate(WWW www, string prefix, int size)
    {
        downloaded = 0;
        lastprog = 0;
        time = 0;
        kbs = 0;
        while (!www.isDone)
        {
            string per = prefix + " " + string.Format("{0:P1}", www.progress);
            // Converts the change in progress since the last poll into bytes; for example size
            // 1000000 going from 0.10 to 0.12 adds 20000.
            downloaded += (size * (www.progress - lastprog));
            lastprog = www.progress;
            if (time >= dur)
            {
                time = 0;
                kbs = downloaded * 1000 / dur;//dur as seconds,*1000 for 1000b = 1kb.
                downloaded = 0;
            }
            // time is advanced by the fixed poll interval, not by measured time, so each window of
            // dur seconds lasts about 20 polls.
            time += .1f;
            Debug.Log(string.Format("per:{0} - size:{1} - kbs:{2} - progress:{3} - downloaded:{4} - time:{5}", per, size, kbs, www.progress, downloaded, time));

            //UIProgressBar
            Util.Text(transform.Find("Label_1"), per + (kbs > 1000 ? string.Format("   {0:F1}mb/s", kbs / 1000) : string.Format("   {0:F1}kb/s", kbs)));
            yield return new WaitForSeconds(0.1f);
        }
        Debug.Log("Done");
    }
    float downloaded = 0;
    float lastprog = 0;
    float time = 0; //deltatime to reset per dur
    float kbs = 0; //result kbs
    void Update()
    {
        // Once t reaches 10 seconds, ReloadTipAndPic resets it to 0, so the tip and picture rotate
        // about every 10 seconds.
        t += Time.deltaTime;
        if (t >= 10f)
        {
            ReloadTipAndPic();
        }
    }

    void OnGUI()
    {
    }

    private int frame = 0;
    /// <summary>
    /// Seconds since the last tip refresh, shared by Update and the click handler set up in Start.
    /// </summary>
    private float t = 0;

    /// <summary>
    /// Shared by the bundle path and the plain scene-load path in loadData.
    /// </summary>
    private AsyncOperation async = null;
    private int progress = 0;
}
