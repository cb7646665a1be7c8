/*
 * Drives an activity screen with two panels: a left grid of activity bars built from
 * GameActivityFactory's list, and a right "Patterns" container that shows the selected activity's
 * pattern prefab. On enable it hides both panels and requests condition sums from the server. When
 * the request succeeds it reveals the panels and rebuilds the grid, which selects the activity at
 * BannerIndex and shows its pattern through updateRight. Avtivity_Get events refresh both sides
 * through updateAll. A 10-second timer redraws the NEWBIE_AP pattern and raises
 * Activity_RefreshAll for expired activities. BannerIndex, GameActivity.current and two cached
 * delegates are static and shared across instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class HldMain : MonoBehaviour
{
    public enum Entry
    {
        Holiday,
        Recall,
    }

    // for show banner specially from outer entry
    public static int BannerIndex = -1;
    UIGrid leftGrid { get { return transform.Find("Scroll View/Grid").GetComponent<UIGrid>(); } }
    /// <summary>
    /// Reads the factory's list on every access, so no copy of it is held here.
    /// </summary>
    private List<GameActivity> activities { get { return GameActivityFactory.Instance.gameActivities; } }
	delegate void ClientDoHandler(params object[] param);
    /// <summary>
    /// Static, so every instance shares the one handler built in Start.
    /// </summary>
    private static UIEventListener.VoidDelegate backClickHandler;
    private static CommandCallback<CommandDataObjects.ActiveGetsomeResponce> refreshCallback;

    void Awake()
    {
        // Registered in Awake and removed in OnDestroy, so events still arrive while the object is
        // disabled; updateAll ignores them in that case.
        EventMgr.Ins.RegistEvent(EvtType.Avtivity_Get, updateAll);
        Debug.Log(TimeManager.Instance.NowDateServer);
    }

	void Start ()
    {
        Transform boardTs = transform.Find("Black");

        if (backClickHandler == null) {
            backClickHandler = delegate(GameObject go) {

                SceneMgr.Instance.Pop();
            };
        }
        Util.OnClick(boardTs, backClickHandler);

        // Calls updateTime immediately and then every 10 seconds.
        InvokeRepeating("updateTime", 0f, 10f);
    }

    void OnEnable()
    {
        PlayerData.Instance.isAutoShowAvt = 0;
        // The LIEMO_WANGZHE refresh request is sent only when the factory holds that activity.
        if (GameActivityFactory.Instance.GetGameActivity(ACTIVITY_TYPE.LIEMO_WANGZHE) != null) {
            RefeshAvt(ACTIVITY_TYPE.LIEMO_WANGZHE);
        }
        
        Transform leftBanner = transform.Find("Scroll View");
        Transform rightBanner = transform.Find("Patterns");

        // Both panels stay hidden until the condition-sum request returns code 0. On any other
        // code the callback never runs and the panels remain hidden.
        Util.SetActiveSafe(leftBanner, false);
        Util.SetActiveSafe(rightBanner, false);

        Util.Text(transform.Find("box/Label"), GameActivityFactory.Instance.useType == GameActivityFactory.UseType.Recall ? StrUtil.GetText("回归奖励") : StrUtil.GetText("活动"));

        getConditionSum( (objs)=> {
            // Unity's overloaded equality makes this true once the component is destroyed, so a
            // late response does nothing.
            if (this == null) return;

            Util.SetActiveSafe(leftBanner, true);
            Util.SetActiveSafe(rightBanner, true);

            // Passing true makes updateLeft select the BannerIndex activity and show its pattern.
            updateLeft(true);
        } );
    }
	
	void Update ()
    {
    
    }

    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Avtivity_Get, updateAll);
        CancelInvoke("CheckTime");
    }

    private void updateAll(params object[] param)
    {
        if (gameObject.activeInHierarchy) {
            bool rePos = true;
            // Without a parameter rePos stays true. GetAward raises the event with a boxed bool
            // false; "as string" then gives null, TryParse fails and sets rePos to false.
            if(param.Length == 1) bool.TryParse(param[0] as string, out rePos);
            updateLeft(rePos);
            updateRight(rePos);//不需要在其中调用repositionnow，因为有那个参数rePos
        }
    }

    private void updateTime()
    {
        if (!gameObject.activeInHierarchy || GameActivityFactory.Instance.pauseRefresh) return;
        // The NEWBIE_AP pattern is redrawn on every tick without repositioning.
        if (GameActivity.current != null && GameActivity.current.type == ACTIVITY_TYPE.NEWBIE_AP) {
            updateRight(false);
        }
        foreach (var avt in activities) {
            // The event is raised once per expired activity with endRefresh set. Two such
            // activities raise it twice in one tick, and it repeats every tick until the list
            // changes.
            if((TimeManager.Instance.NowIntServer > avt.endTime && avt.endRefresh)){
                Debug.Log("refresh all............" + avt.type);
                EventMgr.Ins.DoEvent(EvtType.Activity_RefreshAll);
            }
        }     
    }

    /// <summary>
    /// updatePatterns,the right pattern can call update left Patterns repos
    /// rePos : is it necessary to update left patterns repos?
    /// </summary>
    /// <param name="rePos"></param>
    public void updateLeft(bool rePos = false)
    {
        UIGrid grid = leftGrid;
        if (leftGrid == null) return;

        #region
        Debug.Log("start=" + BannerIndex);
        Transform gridTs = grid.transform;
        Transform barTs = Util.FindSafe(gridTs, "bar");
        int childCount = gridTs.childCount;
        // The grid only grows, by cloning its "bar" child. For example, 3 children and 5
        // activities add 2 clones. Surplus children are hidden below. Without a "bar" child the
        // method returns before updating anything.
        if(childCount < activities.Count){
            if (barTs == null) return;
            for (int i = 0; i < activities.Count - childCount; i++) {
                NGUITools.AddChild(gridTs.gameObject, barTs.gameObject);
            }
            gridTs.GetComponent<UIGrid>().repositionNow = true;
        }
        // The default -1, or any out-of-range index, is clamped to 0.
        if (BannerIndex < 0 || BannerIndex >= activities.Count) BannerIndex = 0;

        for (int i = 0; i < grid.transform.childCount; i++) {
            Transform child = grid.transform.GetChild(i);

            GameActivity one = i >= activities.Count ? null : activities[i];
            Util.SetActiveSafe(child, one != null);
            if (one != null) {
                Util.SetActiveSafe(child.Find("tip"), one.ActivityGetStatus() == ACTIVITY_TASK_STATUS.CANGET);
                ImageLoader.Instance.SetTexture(child.Find("Texture"), one.iconPath, one.iconUrl);
                // `one` is declared inside the loop, so each handler selects its own activity.
                Util.OnClick(child, delegate (GameObject go)
                {
                    one.Select();
                    updateRight(true);
                });
                // Only a rePos call auto-selects the banner; otherwise the current selection and
                // right panel are kept.
                if (i == BannerIndex) {
                    if (rePos) {
                        one.Select();
                        updateRight(true);
                    }
                }
            }
        }
        #endregion
        // this resets self once  
        if (rePos) grid.repositionNow = true;
    }

    // repos will execute the last action
    public void updateRight(bool repos = false)
    {
        // GameActivity.current is the activity most recently passed to Select().
        GameActivity current = GameActivity.current;
        if (current == null) return;

        Transform container = transform.Find("Patterns");
        // All patterns are hidden, then the one named current.ui is shown. It is loaded from
        // "UI/Holiday/" the first time and found by name afterwards. If loading fails, nothing
        // stays visible.
        NGUITools.SetActiveChildren(container.gameObject, false);
        Transform target = container.Find(current.ui);
        if (target == null) {
            GameObject one = NGUITools.AddChild(container.gameObject, ResLoader.Load("UI/Holiday/" + current.ui) as GameObject);
            if (one == null) return;
            one.name = current.ui;
            target = one.transform;
        }

        target.gameObject.SetActive(true);

        HldPattern pattern = Util.GetComponetSafe<HldPattern>(target);
        if (pattern != null) pattern.Show(current, repos);        
    }

    #region
    /// <summary>
    /// update to simple data  
    /// </summary>
    private void getConditionSum(ClientDoHandler clientDo = null)
    {
        // Runs on ServerSender's coroutine host, not on this component, so the request outlives
        // this object; the OnEnable callback guards against that.
        ServerSender.Instance.StartCoroutine(
        ServerCommand.create(CommandDataObjects.Command.ActiveGetconditionsum).
            send<CommandDataObjects.ActiveGetconditionsumResponce>((int code, CommandDataObjects.ActiveGetconditionsumResponce obj) =>
            {
                // Only code 0 stores sumlist and passes the response to clientDo as its only
                // parameter.
                if (code == 0) {
                    GameActivityFactory.Instance.conditionSum = obj.sumlist;
                    if (clientDo != null) {
                        clientDo(obj);
                    }
                }
            })
        );
    }

    //刷新额度
    void RefeshAvt(params object[] p)
    {
        if (p.Length < 1) return;
        // p[0] must be a boxed ACTIVITY_TYPE.
        ACTIVITY_TYPE type = (ACTIVITY_TYPE)p[0];

        GameActivity ga = GameActivityFactory.Instance.GetGameActivity(type);
        if (ga == null) return;

        if (type == ACTIVITY_TYPE.TILI_QINGXIAO)
        {
            // TILI_QINGXIAO is set to "0" locally before the server request is sent.
            GameActivityFactory.Instance.SetAvt(ACTIVITY_TYPE.TILI_QINGXIAO, "0");
        }

        ServerCommand cmd = ServerCommand.create(CommandDataObjects.Command.ActiveGetsome);
        cmd.addPostValue<int>("type", (int)type);
        // Built once and reused by every instance. The callback replaces active_list and resets
        // the returned activities.
        if (refreshCallback == null) {
            refreshCallback = delegate(int code, CommandDataObjects.ActiveGetsomeResponce obj)
            {
                if (code == 0)
                {
                    Debug.Log("refresh avt");
                    GameActivityFactory.Instance.active_list = obj.active_list;
                    GameActivityFactory.Instance.ResetSomeActivities(obj.actives);
                }
            };
        }
        // Runs on this component, so it stops if the object is deactivated or destroyed.
        StartCoroutine(cmd.send<CommandDataObjects.ActiveGetsomeResponce>(refreshCallback));
    }
    #endregion
}
