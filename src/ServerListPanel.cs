/*
 * Fetches the game-server list for a login and lets the player pick the server to log in with.
 * OnServerList requests the list and stores the reply. It then groups the reply into titled pages
 * with parseGsList and shows the last-used server, or else the first listed, in the top-left area,
 * whose clicks open the list. ShowServerList fills up to three recently used servers from the
 * history kept in PlayerPrefs, then a column of page tabs from serverNameList. Choosing a tab runs
 * updateGsPage, which lays that page's servers out two per line. Picking any server sets gsinfo,
 * moves it to the front of the history, raises onBack and refreshes the top-left area.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using CommandDataObjects;

public class ServerListPanel : MonoBehaviour
{
    public delegate void voidHandler();
    public event voidHandler onBack;
    /// <summary>
    /// Set in Awake, so Instance returns null until a panel has woken.
    /// </summary>
    private static ServerListPanel _ins;
    public static ServerListPanel Instance()
    {
        return _ins;
    }

    /// <summary>
    /// 获取的服务器消息
    /// </summary>
    private CommandDataObjects.GsListResponce gsListResponce;

    /// <summary>
    /// 根据列表整理好的服务器一行一行的服务器列表
    /// </summary>
    private List<List<CommandDataObjects.Gsinfo>> serverTitleList = new List<List<CommandDataObjects.Gsinfo>>();

    /// <summary>
    /// 根据服务器列表整理好的服务器号的一行一行的标题
    /// </summary>
    private List<KeyValuePair<string, bool>> serverNameList = new List<KeyValuePair<string, bool>>();

    /// <summary>
    /// 左上角的服务器
    /// </summary>
    public Transform basePanel;

    /// <summary>
    /// サーバー選択
    /// </summary>
    public Transform listPanel;

    /// <summary>
    /// ログインに使用するサーバー情報
    /// </summary>
    public CommandDataObjects.Gsinfo gsinfo;

    /// <summary>
    /// 服务器状态图片
    /// </summary>
    List<string> serverStatusSprite = new List<string> { "icon_green_b", "icon_green_b", "icon_ol_b", "icon_red_b", "icon_gery_b" };

    /// <summary>
    /// サーバーの状態
    /// </summary>
    Dictionary<int, string> serverStatus = new Dictionary<int, string>()
    {
        {0, "str_10225"},
        {1, "str_10226"},
        {2, "str_10227"},
        {3, "str_10228"},
        {4, "str_10229"},
    };

    /// <summary>
    /// Selected tab, an index into serverTitleList; read it through currentgsPage, which turns any
    /// out-of-range value into -1.
    /// </summary>
    private int _currentgsPage = 0;

    // Use this for initialization
    void Awake()
    {
        _ins = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnServerList(string uid, string token)
    {
        // The request runs as a coroutine on ServerSender's persistent object. The callback body
        // acts only when code is 0, so a failed fetch leaves gsListResponce and the top-left area
        // as they were.
        ServerSender.Instance.StartCoroutine(
            ServerCommand.create(Command.GsList, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
                        .addPostValue("access_token", token)
                        .addPostValue("uid", uid)
                        .send<CommandDataObjects.GsListResponce>((code, obj) =>
                        {
                            if (code == 0)
                            {
                                gsListResponce = obj;
                                basePanel.Find("area").gameObject.SetActive(obj.gslist.Count > 0);
                                // parseGsList needs at least one server, because it takes the
                                // highest sn of the list.
                                if (obj.gslist.Count != 0)
                                {
                                    parseGsList();

                                    // GetLastLoginServerid gives -1 for an empty history; when no
                                    // server matches the id, the first server in the reply is
                                    // chosen.
                                    CommandDataObjects.Gsinfo last = obj.gslist.Find(o => o.id == GetLastLoginServerid());
                                    gsinfo = last == null ? obj.gslist[0] : last;
                                    reloadTopLeft(gsinfo);
                                    Util.OnClick(basePanel.Find("bottomLeft/btn_1"), go => ShowServerList());
                                    Util.OnClick(basePanel.Find("area"), go => ShowServerList());
                                }
                            }
                        })
                        );
    }

    private void reloadTopLeft(Gsinfo inf)
    {
        if (inf == null)
        {
            return;
        }

        // A server whose open flag is not 1 uses slot 4 for both the icon and the status text.
        // Otherwise status indexes both tables directly, so it must lie in 0-4. Example: open 1
        // with status 2 gives icon_ol_b and str_10227.
        Util.SpriteName(basePanel.Find("area/gem"), serverStatusSprite[inf.open != 1 ? 4 : inf.status]);
        Util.Text(basePanel.Find("area/Label_1"), StrUtil.GetText(serverStatus[inf.open != 1 ? 4 : inf.status]));
        Util.Text(basePanel.Find("area/Label_2"), inf.sn + StrUtil.GetText("str_10133"));
        Util.Text(basePanel.Find("area/Label_3"), inf.name);
    }

    private void ShowServerList()
    {
        // This local hides the component's own transform, so the Find calls below search
        // listPanel; the Particle System lookup uses this.transform explicitly.
        Transform transform = listPanel;
        Util.SetActiveSafe(listPanel, true);
        Util.SetActiveSafe(basePanel, false);
        Util.SetActiveSafe(this.transform.Find("MainPanel/Logo/Particle System"), false);

        UIGrid grid = transform.Find("Scroll View_1/Grid").GetComponent<UIGrid>();
        Util.OnClick(transform.Find("black"), delegate (GameObject go) {
            if (onBack != null)
            {
                onBack();

            }
        });

        try
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Transform trans = grid.transform.GetChild(i);
                // Each fixed slot shows one history entry in order. Slots past the end of the
                // history look up id 0 and are shown only if a server has that id.
                int historyid = i >= history.Count ? 0 : history[i];
                var currentGsinfo = gsListResponce.gslist.Find(one => one.id == historyid);
                trans.gameObject.SetActive(currentGsinfo != null);
                if (gsListResponce.gslist.Count == 0)
                {
                    continue;
                }

                if (currentGsinfo == null)
                {
                    continue;
                }

                trans.Find("Label_4").gameObject.SetActive(false);
                Util.Text(trans.Find("Label_1"), StrUtil.GetText(serverStatus[currentGsinfo.open != 1 ? 4 : currentGsinfo.status]));
                Util.Text(trans.Find("Label_2"), currentGsinfo.sn + StrUtil.GetText("str_10133"));
                Util.Text(trans.Find("Label_3"), currentGsinfo.name);
                trans.Find("gem").GetComponent<UISprite>().spriteName
                    = serverStatusSprite[currentGsinfo.open != 1 ? 4 : currentGsinfo.status];

                // currentGsinfo is declared inside the loop, so each slot's handler keeps its own
                // server.
                Util.OnClick(trans, delegate (GameObject go) {

                    if (currentGsinfo == null)
                    {
                        return;
                    }
                    gsinfo = currentGsinfo;
                    AddLoginHistory(gsinfo.id);
                    if (onBack != null)
                    {
                        onBack();
                    }
                    reloadTopLeft(gsinfo);
                });
            }
            // An exception while filling the history slots is only logged, so the tab and page
            // lists below are still built.
            grid.enabled = true;
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }

        MyWrapContent wrap = transform.Find("Scroll View_2/Grid").GetComponent<MyWrapContent>();
        wrap.ResetIndex(serverNameList.Count);
        // The handler is set, not added, so showing the list again leaves a single handler.
        wrap.onInitializeItem = (obj, wrapIndex, realIndex) =>
        {
            if (serverNameList == null)
            {
                return;
            }

            // Negating realIndex maps 0, -1, -2 to entries 0, 1, 2. Positions past the end get an
            // empty title, and their item is hidden.
            int i = -realIndex;
            Transform item = obj.transform;
            KeyValuePair<string, bool> serverNameOne = i < serverNameList.Count ? serverNameList[i] : new KeyValuePair<string, bool>(string.Empty, true);
            bool show = !(string.IsNullOrEmpty(serverNameOne.Key));
            Util.SetActiveSafe(item, show);

            if (show)
            {
                // Only the tab equal to currentgsPage shows its highlight sprite; a true flag,
                // which marks the recommend entry, gives the red background.
                Util.SetActiveSafe(item.Find("sprite"), currentgsPage == i);
                Util.SpriteName(item, serverNameOne.Value ? "btn_back_red_up" : "btn_back_blue_up" );
                Util.Text(item.Find("Label"), serverNameOne.Key);
                Util.OnClick(item, delegate (GameObject o) {
                    Debug.Log("serverlist:" + i);
                    // Clicking a tab repaints every tab so the highlight moves, then rebuilds the
                    // server page for the new index.
                    currentgsPage = i;
                    wrap.UpdateAllItem();
                    updateGsPage();
                });
            }
        };
        wrap.UpdateAllItem();
        // Opens on whatever page currentgsPage already held; index 0 is the recommend page
        // whenever parseGsList added one.
        updateGsPage();
    }

    /// <summary>
    /// サーバーリストの変更
    /// </summary>
    void updateGsPage()
    {
        // -1 means there is no valid page, for example when serverTitleList is empty, so nothing
        // is drawn.
        if (currentgsPage < 0)
        {
            return;
        }

        Transform transform = listPanel;
        MyWrapContent wrap = transform.Find("scroll/WrapContent").GetComponent<MyWrapContent>();
        var scrollView = transform.Find("scroll").GetComponent<UIScrollView>();
        // The scroll view is enabled only when serverTitleList holds more than 8 pages.
        scrollView.enabled = serverTitleList.Count > 8;
        // Count / 2 is integer division, then 0.5 is added and the result rounded up. For 5
        // servers, 2 + 0.5 rounds to 3 lines. Slots past the page's servers are hidden by
        // updateItem.
        wrap.ResetIndex(Mathf.CeilToInt(serverTitleList[currentgsPage].Count / 2 + 0.5f));
        wrap.onInitializeItem = (obj, wrapIndex, realIndex) =>
        {
            updateLine(obj.transform, -realIndex);
        };

        wrap.UpdateAllItem();
    }

    /// <summary>
    /// 服务器的赋值
    /// </summary>
    void updateLine(Transform lineTs, int lineID)
    {
        if (gsListResponce == null)
        {
            return;
        }

        for (int i = 0; i < 2; ++i)
        {
            int realID = lineID * 2 + i;
            Gsinfo gsone = realID >= serverTitleList[currentgsPage].Count ? null : serverTitleList[currentgsPage][realID];

            updateItem(lineTs.Find(string.Empty + i), gsone, realID);
        }
    }

    void updateItem(Transform cardTs, Gsinfo gsone, int realIndex)
    {
        Transform go = cardTs;
        // A missing card transform is skipped, and a card with no server is hidden.
        if (cardTs != null && gsone == null)
        {
            cardTs.gameObject.SetActive(false);
        }
        if (cardTs != null && gsone != null)
        {
            cardTs.gameObject.SetActive(true);

            Util.Text(go.Find("Label_1"), StrUtil.GetText(serverStatus[gsone.open != 1 ? 4 : gsone.status]));
            Util.Text(go.Find("Label_2"), gsone.sn + StrUtil.GetText("str_10133"));
            Util.Text(go.Find("Label_3"), gsone.name);
            cardTs.Find("gem").GetComponent<UISprite>().spriteName
                = serverStatusSprite[gsone.open != 1 ? 4 : gsone.status];
            // Same selection steps as the history slots: set gsinfo, record it in the history,
            // raise onBack, refresh the top-left area.
            Util.OnClick(go, delegate (GameObject x) {

                gsinfo = gsone;
                AddLoginHistory(gsinfo.id);
                if (onBack != null)
                {
                    onBack();
                }

                reloadTopLeft(gsinfo);
            });
        }
    }

    private List<int> history
    {
        get
        {
            // Read fresh from PlayerPrefs on every access and cut to the first three ids, most
            // recent first; a write stores the list exactly as given.
            int[] login_history = PlayerPrefsX.GetIntArray("login_history");
            List<int> hst = login_history.ToList();
            if (hst.Count > 3)
            {
                hst = hst.GetRange(0, 3);
            }

            if (hst.Count == 0)
            {
                return new List<int>();
            }

            return hst;
        }
        set
        {
            PlayerPrefsX.SetIntArray("login_history", value.ToArray());
        }
    }

    private int GetLastLoginServerid()
    {
        if (history.Count == 0)
        {
            // -1 means no history, and OnServerList then falls back to the first server.
            return -1;
        }

        return history[0];
    }

    private void parseGsList()
    {
        if (gsListResponce == null)
        {
            return;
        }

        int linecount = 0;
        int maxGsOneLine = 8;
        serverTitleList = new List<List<Gsinfo>>();
        serverNameList = new List<KeyValuePair<string, bool>>();

        // Sorted by sn, the last element is the server with the highest sn, which bounds the
        // ranges below. Last throws on an empty gslist, so OnServerList checks the count before
        // calling this.
        Gsinfo last = (from one in gsListResponce.gslist select one).OrderBy(o => o.sn).Last();

        if (last == null)
        {
            return;
        }

        Debug.Log(last.sn + "-------------");
        // Only i = 0, 8, 16, … start a range of up to eight sn values. Example: a highest sn of 19
        // gives 1-8, 9-16 and 17-19. A range with no servers gets neither a page nor a title.
        for (int i = 0; i < last.sn; i++)
        {
            if (i % maxGsOneLine != 0)
            {
                continue;
            }

            linecount++;
            int startid = i + 1;
            int endid = last.sn < i + maxGsOneLine ? last.sn : i + maxGsOneLine;
            List<Gsinfo> linegslist = gsListResponce.gslist.FindAll(line => line.sn >= startid && line.sn <= endid);

            if (linegslist.Count > 0)
            {
                // 第一个数据代表标题，第二个bool代表是否是推荐，目前暂时用于加红颜色
                serverNameList.Add(new KeyValuePair<string, bool>(string.Format("{0}-{1}", startid, endid) + StrUtil.GetText("str_10133"), false));
                serverTitleList.Add(linegslist);
                Debug.Log(string.Format("{0}:{1}-{2}", linecount, startid, endid));
            }
        }

        //parse recommend list
        try
        {
            // recommend_list holds comma-separated ids. Entries that don't parse become 0, and ids
            // with no matching server are dropped. If this block throws, the exception is logged
            // and the range pages are kept.
            List<string> recommendList = gsListResponce.recommend_list.Split(',').ToList();
            List<Gsinfo> recList = new List<Gsinfo>();
            recommendList.ForEach(one =>
            {
                int id = 0;
                int.TryParse(one, out id);
                Gsinfo tmp = gsListResponce.gslist.Find(o => o.id == id);
                if (tmp != null)
                {
                    recList.Add(tmp);
                }
            });

            // The recommend page is added last with flag true, so after the reversal below it sits
            // at index 0.
            serverTitleList.Add(recList);
            serverNameList.Add(new KeyValuePair<string, bool>(StrUtil.GetText("推荐"), true));
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }

        // Both lists are reversed together, which keeps each title at the same index as its
        // servers and puts the highest ranges first.
        serverTitleList.Reverse();
        serverNameList.Reverse();
    }

    public void AddLoginHistory(int id)
    {
        List<int> history = this.history;
        // 如果开始的时候有多个id存在，以后选择服务器后会删掉
        history.RemoveAll((int one) => { return one == id; });
        // Example: a history of 5,2,7 with id 2 becomes 2,5,7. With three stored ids a new one
        // makes four, and the getter trims it back to three on the next read.
        history.Insert(0, id);
        this.history = history;
    }

    /// <summary>
    /// サーバーページの選択
    /// get settを使う必要はない
    /// </summary>
    private int currentgsPage
    {
        get
        {
            if (serverTitleList == null)
            {
                return -1;
            }

            // Any index outside serverTitleList, including one left over after a new parse shrinks
            // the list, reads as -1.
            if (_currentgsPage < 0 || _currentgsPage >= serverTitleList.Count)
            {
                return -1;
            }

            return _currentgsPage;
        }

        set
        {
            _currentgsPage = value;
        }
    }
}
