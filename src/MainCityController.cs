/*
 * Drives the main city hub. MoveCamera stores a destination name and tweens the city camera toward
 * a matching transform. Update counts frames down while the camera moves, then CameraMoveFinish
 * pushes the scene or loads the panel for the stored name. Start picks the day or night city model
 * through CheckTime, repeats that check every five seconds, and rebuilds the chat panel under the
 * UI camera. The static Night flag holds the latest day/night result, and OnEnable sets audio
 * volumes from the option settings.
 */
using UnityEngine;
using System;
public class MainCityController : MonoBehaviour
{
    private static MainCityController sInstance;

    /// <summary>
    /// Written by MoveCamera and read later by CameraMoveFinish, so it carries the destination
    /// across the camera countdown; a name with no case there changes no scene.
    /// </summary>
    string gotoUIName = string.Empty;
    string mainPath = "UI/MainCity/MainUIPanel";

    public GameObject MainUI;
    public GameObject City;
    public GameObject CityCamera; //摄像机

    //==============================//
    //     摄像机移动到的位置
    //==================================//
    public Transform CamerBass;
    public Transform Arena;       //竞技场
    public Transform Market;      //市场
    public Transform Daily;       //图书馆
    public Transform Quest;       //冒险
    public Transform RankList;    //排行榜
    public Transform Pub;         //酒馆
    public Transform Risk;        //任务
    public Transform MonthLogin;  //月签到

    /// <summary>
    /// Looks up the first MainCityController in the scene on first use and caches it; it stays null
    /// if none exists.
    /// </summary>
    public static MainCityController Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = (MainCityController)FindObjectOfType(typeof(MainCityController));
            }
            return sInstance;
        }
    }

    //发送移动摄像机指令
    public void MoveCamera(string name)
    {
        // The camera and scene switches use different names for some places: "Blacksmith" tweens
        // to Daily and pushes DailyTask, while "Daily" only reaches the default tween to CamerBass
        // but pushes Library on finish.
        gotoUIName = name;
        switch (name)
        {
            case "Arena":
                playCameraTween(Arena);      //竞技场
                break;
            case "Market":     
                playCameraTween(Market);     //市场
                break;
            case "Blacksmith":     
                playCameraTween(Daily);      //图书馆
                break;
            case "Quest":     
                playCameraTween(Quest);      //冒险
                break;
            case "RankList":    
                playCameraTween(RankList);   //排行榜
                break;
            case "Pub":        
                playCameraTween(Pub);        //酒馆
                break;
            case "Risk":       
                playCameraTween(Risk);       //任务
                break;
            case "Bass":        
                playCameraTween(CamerBass);
                break;
            case "MonthLogin":
                playCameraTween(MonthLogin);
                break;
            default:
                playCameraTween(CamerBass);
                break;
        }
    }

    //摄像机移动完毕时候回调，实现界面跳转
    public void CameraMoveFinish()
    {
        switch (gotoUIName)
        {
            case "Arena":
                HelixSingleton<SceneMgr>.Instance.Push(GScene.PVP, false, true);
                break;
            case "Market":
                HelixSingleton<SceneMgr>.Instance.Push(GScene.Shop, false, true);
                break;
            case "Daily":
                HelixSingleton<SceneMgr>.Instance.Push(GScene.Library, false, true);
                break;
            case "Quest":
                // Clears the current stage and sets the normal entry mode before the map scene is
                // pushed, so the map opens in its plain mode.
                PlayerData.Instance.currentStage = null;

                MapPanel.entry = MapPanel.Entry.Normal;

                HelixSingleton<SceneMgr>.Instance.Push(GScene.Map, false, true);
                break;
            case "RankList":
                HelixSingleton<SceneMgr>.Instance.Push(GScene.RankList, false, true);
                break;
            case "Pub":
                HelixSingleton<SceneMgr>.Instance.Push(GScene.Sponsor, false, true);
                break;
            case "Risk":
                HelixSingleton<SceneMgr>.Instance.Push(GScene.Adventure, false, true);
                break;
            case "Blacksmith":
                HelixSingleton<SceneMgr>.Instance.Push(GScene.DailyTask, false, true);
                break;
            case "Bass":
                loadUI(mainPath);
                break;
            case "MonthLogin":
                HelixSingleton<SceneMgr>.Instance.Push(GScene.MonthLogin, false, true);
                break;
        }
    }

    //临时用，活动界面没有做
    public void InConstruction()
    {
        // Removes the main scene object if present, then shows the placeholder panel in its place.
        Transform trans = HelixSingleton<SceneMgr>.Instance.Find(GScene.Main);
        if (trans != null)
            Destroy(trans.gameObject);
        loadUI("UI/InConstruction");
    }


    void playCameraTween(Transform destination)
    {
        // Expects a TweenTransform on CityCamera. ResetToBeginning restarts the tween from its
        // start on every call, so repeated moves do not continue from a half-played state.
        TweenTransform ttt = CityCamera.GetComponent<TweenTransform>();
        ttt.to = destination;
        ttt.ResetToBeginning();
        ttt.PlayForward();
        // Starts Update's frame countdown; the finish callback is timed by that countdown, not by
        // the tween's own end.
        cameraIsMoving = true;
    }

    void loadUI(string path)
    {
        string[] arrs = path.Split(new char[] { '/' });
        if (GameObject.Find(arrs[arrs.Length - 1]) != null)
            return;
        GameObject obj = NGUITools.AddChild(HelixSingleton<SceneMgr>.Instance.Root, ResLoader.Load<GameObject>(path));
        string[] tmp = path.Split(new char[] { '/' });
        obj.name = tmp[tmp.Length - 1];
    }

    float mTime;          //临时浮标
    float mDelay = 30f;    //预留时间差，
    bool cameraIsMoving;
    public static bool Night = false;
    void Update()
    {
        if (cameraIsMoving)
        {
            // The countdown runs one per frame, not per second. With mDelay 30 it takes 31 moving
            // frames to go from 30 to -1 before the finish fires, after which it is reset to 30.
            mTime -= 1;
        }
        //倒计时结束，恢复参数，
        if (mTime < 0)
        {
            cameraIsMoving = false;
            mTime = mDelay;
            CameraMoveFinish();
        }
    }

    void Start()
    {

        //检测里面的时间
        CheckTime();

        mTime = mDelay;
        // The first repeat runs after 1 second, then every 5 seconds; OnDestroy cancels it by the
        // same method name.
        InvokeRepeating("CheckTime", 1f, 5f);

        // Expects "UI Root" with a "Camera" child. The old "MainLeftChat" is destroyed immediately
        // so only the fresh copy carries that name.
        Transform TransCameraChat = GameObject.Find("UI Root").transform.Find("Camera");
        Transform TransCamera = TransCameraChat.Find("MainLeftChat");
        if (TransCamera != null)
            DestroyImmediate(TransCamera.gameObject);
        GameObject TansObjCame = NGUITools.AddChild(TransCameraChat.gameObject, ResLoader.Load("MainLeftChat") as GameObject);
        TansObjCame.name = "MainLeftChat";
        TansObjCame.transform.localPosition = new Vector3(0, 0, 2043);
    }

    void OnDestroy()
    {
        CancelInvoke("CheckTime");
    }

    public void CheckTime()
    {

        DateTime currentTime = DateTime.Now;
        int hour = currentTime.Hour;

        bool beforeNight = Night;
        // Returns the existing child with this name. Otherwise it destroys all three city variants
        // and loads "map/City/" + name, renaming the copy so later checks reuse it instead of
        // reloading.
        Func<string, Transform> GetCityObj = delegate(string name)
        {
            Transform Trans = null;
            Trans = transform.Find(name);
            if (Trans == null)
            {
                Transform City = transform.Find("City");
                Transform City_D = transform.Find("City_D");
                Transform City_N = transform.Find("City_N");

                if (City != null)
                    Destroy(City.gameObject);
                if (City_D != null)
                    Destroy(City_D.gameObject);
                if (City_N != null)
                    Destroy(City_N.gameObject);

                GameObject TaskObj = NGUITools.AddChild(gameObject, ResLoader.Load("map/City/" + name) as GameObject);
                if (TaskObj != null)
                {
                    Trans = TaskObj.transform;
                }

                if (Trans != null)
                    Trans.name = name;
            }
            return Trans;
        };
        Transform CityObj = null;
        // Local hour mapping: 15–18 gives City_D, 19–23 and 0–5 give City_N with Night true, and
        // 6–14 gives City. For example, hour 20 loads City_N and sets Night.
        if (hour >= 15 && hour < 19)
        {
            CityObj = GetCityObj("City_D");

            Night = false;
        }
        else if ((hour >= 19 && hour < 24))
        {
            CityObj = GetCityObj("City_N");

            Night = true;
        }
        else if (hour >= 0 && hour < 6)
        {
            CityObj = GetCityObj("City_N");

            Night = true;
        }
        else
        {
            CityObj = GetCityObj("City");

            Night = false;
        }
        try
        {
            // Restarts scene music only when Night flipped on this check, compared with the value
            // saved before the hour test.
            if (beforeNight != Night)
            {
                AudioManager.Instance.playByScene(GScene.None);
            }
            if (CityObj != null)
            {
                bool FireworksOpen = PlayerData.Instance.Switch.city_fireworks == (int)SWITCH.open;
                bool SakuraOpen = PlayerData.Instance.Switch.switch_sakura == (int)SWITCH.open;
                Util.SetActiveSafe(CityObj.Find("EventsSAKURA"), SakuraOpen);
                // Sakura takes priority: when both switches are open, "Events" is hidden. Errors
                // from these lookups are logged rather than thrown.
                Util.SetActiveSafe(CityObj.Find("Events"), SakuraOpen ? false : FireworksOpen);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    void OnDisable()
    {
    }

    void OnEnable()
    {
        AudioSource[] csoundxx = GameObject.FindObjectsOfType<AudioSource>();
        for (int i = 0; i < csoundxx.Length; i++)
        {
            if (csoundxx[i].clip != null)
            {
                // Sets the volume to 0 when either the main or the BGM option is off, and to 1
                // otherwise; sources without a clip keep their volume.
                csoundxx[i].volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio) ? 0.0f : 1.0f;
            }
        }
    }
}
