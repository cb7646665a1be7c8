/*
 * Drives a monthly sign-in reward panel. MonthLoginMgr builds, on first access, a daily list and a
 * multi-day list of reward entries from config keyed by the current month, wrapping each in a
 * MonthLoginData subclass whose status getter decides from the progress strings under
 * activeStatus["30"] whether it is claimable, claimed or locked. MonthLoginPanel draws daily
 * entries in a recycled grid of five per row and the five multi-day entries as boxes, claims
 * through GetAward, then redraws from the same entries. Statuses are recomputed on every draw and
 * click, never stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CommandDataObjects;

using Data;

public class MonthLoginData
{

    /// <summary>
    /// The numeric values are passed as ints to Util.updateBox in updateDaysItems, so their order
    /// matters there.
    /// </summary>
    public enum Status
    {
        CantGet = 0,
        CanGet = 1,
        AlreadyGet = 2,

    }

    public MonthLoginData(Data.MonthLogin data)
    {
        this.data = data;
    }

    public Data.MonthLogin data;


    /// <summary>
    /// The base class reports CanGet; both subclasses override this.
    /// </summary>
    public virtual Status status
    {
        get { return Status.CanGet; }
    }

    /// <summary>
    /// Read fresh on each access; the subclasses parse index 0 as month, 1 as day and 2 as id.
    /// Without the "30" key the default of three "0" strings means nothing has been claimed.
    /// </summary>
    public List<string> statusList {
        get {
            List<string>  backlist;
            if (GameActivityFactory.Instance.activeStatus.ContainsKey("30"))
            {
                backlist = GameActivityFactory.Instance.activeStatus["30"];
            }
            else
            {
                backlist = new List<string>() { "0", "0", "0" };
            }
            return backlist;
        }
    }

    /// <summary>
    /// Builds reward triples of [category, subtype, amount]. Currencies come first in a fixed
    /// order, all under category 201, then the reward strings are read as groups of (type, id,
    /// count). E.g. gold 500 and reward {"item","1001","3"} give [[201,1,500],[2,1001,3]].
    /// </summary>
    public List<List<int>> GetAwardList()
    {
        List<List<int>> back = new List<List<int>>();
        List<string> rewardList = data.reward;
        if (data.guild_coin > 0)
        {
            back.Add(new List<int>() { 201, 4, data.guild_coin });
        }

        if (data.pvp_coin > 0)
        {
            back.Add(new List<int>() { 201, 6, data.pvp_coin });
        }

        if (data.diamond > 0)
        {
            back.Add(new List<int>() { 201, 2, data.diamond });
        }

        if (data.ap > 0)
        {
            back.Add(new List<int>() { 201, 8, data.ap });
        }

        if (data.gold > 0)
        {
            back.Add(new List<int>() { 201, 1, data.gold });
        }

        if (data.sula_coin > 0)
        {
            back.Add(new List<int>() { 201, 9, data.sula_coin });
        }


        // i points at the last string of each group, so a trailing group of fewer than three
        // strings is ignored; unknown types are skipped, and int.Parse throws on a non-numeric id
        // or count.
        for (int i=2;i<rewardList.Count; i+=3)
        {
            string type = rewardList[i - 2];

            if (type == "material")
            {
                back.Add(new List<int>() { 1, int.Parse(rewardList[i-1]), int.Parse(rewardList[i]) });
                continue;
            }

            if (type == "item")
            {
                back.Add(new List<int>() { 2, int.Parse(rewardList[i - 1]), int.Parse(rewardList[i]) });
                continue;
            }

            if (type == "card_list")
            {
                back.Add(new List<int>() { 4, int.Parse(rewardList[i - 1]), int.Parse(rewardList[i]) });
                continue;
            }

            if (type == "equipment")
            {
                back.Add(new List<int>() { 5, int.Parse(rewardList[i - 1]), int.Parse(rewardList[i]) });
                continue;
            }
        }

        return back; 
    }

}


public class DayLoginAward : MonthLoginData
{
    public DayLoginAward(Data.MonthLogin data)
        : base(data)
    { 
    }


    public override Status status
    {

        get
        {
            // Fewer than three progress strings means locked. Days up to the stored day are
            // claimed; only the next day can be claimable, and only while TimeManager.CompareToday
            // of the stored month value with -18000 is negative. E.g. stored day 3: day 3 is
            // claimed, day 4 depends on that check, day 5 is locked.
            if (statusList.Count > 2)
            {
                int month = int.Parse(statusList[0]);
                int day = int.Parse(statusList[1]);
                int id = int.Parse(statusList[2]); 

                if (data.day <= day)
                {
                    return Status.AlreadyGet;
                }
                else if (data.day == day + 1)
                {//还没领完
                    if (TimeManager.CompareToday(month + string.Empty, -18000) < 0)
                    {
                        return Status.CanGet;
                    }
                    else
                    {
                        return Status.CantGet;
                    }
                }
                else
                {
                    return Status.CantGet;
                }
            }

            return Status.CantGet;
        }
    }


}

/// <summary>
/// Multi-day entry ordered by data.id, with data.day compared against the stored day count.
/// </summary>
public class DaysLoginAward : MonthLoginData
{
    public DaysLoginAward(Data.MonthLogin data)
        : base(data)
    {
    }

    public override Status status
    {
        get
        {
            if (statusList.Count > 2)
            {
                int month = int.Parse(statusList[0]);
                int day = int.Parse(statusList[1]);
                int id = int.Parse(statusList[2]); 

                // Ids up to the stored id are claimed; the next id is claimable once the stored
                // day is at least data.day. E.g. stored day 7 and id 1: id 2 with day 7 is
                // claimable, id 2 with day 10 and id 3 are locked. With fewer than three strings
                // the getter returns CanGet.
                if (data.id <= id)
                {
                    return Status.AlreadyGet;
                }
                else if (data.id == id + 1)
                {//还没领完

                    if (day >= data.day)
                    {
                        return Status.CanGet;
                    }
                    else
                    {
                        return Status.CantGet;
                    }
                }
                else
                {
                    return Status.CantGet;
                }
            }

            return Status.CanGet;
        }
    }
}

public class MonthLoginMgr
{
    public int month;
    public List<DayLoginAward> dayLoginAwards;
    public List<DaysLoginAward> daysLoginAwards;

    /// <summary>
    /// Lazily created by instance and then shared by every caller, including each MonthLoginPanel.
    /// </summary>
    private static MonthLoginMgr _instance = null;
    private MonthLoginMgr()
    {
        dayLoginAwards = new List<DayLoginAward>();
        daysLoginAwards = new List<DaysLoginAward>();

        // month is read once, from today shifted back five hours, and stays fixed for the life of
        // the instance; it prefixes every config key below.
        month = TimeManager.Instance.Today.AddHours(-5).Month;

        // Keys take the form month_1_n for daily entries (n 1 to 31) and month_2_n for multi-day
        // entries (n 1 to 5); ids with no config are skipped.
        for (int i = 1; i <= 31; i++)
        {
            Data.MonthLogin monthLogin = Data.MonthLogin.create(month + "_1_" + i);
            if (monthLogin != null)
            {
                dayLoginAwards.Add(new DayLoginAward(monthLogin));
            }
        }

        for (int i = 1; i <= 5; i++)
        {
            Data.MonthLogin monthLogin = Data.MonthLogin.create(month + "_2_" + i);
            if (monthLogin != null)
            {
                daysLoginAwards.Add(new DaysLoginAward(monthLogin));
            }
        }
    }

    public static MonthLoginMgr instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MonthLoginMgr();
            }
            return _instance;
        }
    }

    /// <summary>
    /// True if any entry is claimable; each call recomputes statuses from the current progress
    /// strings.
    /// </summary>
    public bool HasAward()
    {
        foreach (var item in daysLoginAwards)
        {
            if (item.status == MonthLoginData.Status.CanGet)
            {
                return true;
            }
        }
        foreach (var item in dayLoginAwards)
        {
            if (item.status == MonthLoginData.Status.CanGet)
            {
                return true;
            }
        }
        return false;
    }

}

public class MonthLoginPanel : MonoBehaviour
{
    public delegate void ClientDoHandler(params object[] param);


    public MonthLoginMgr monthLoginMgr = MonthLoginMgr.instance;

    // Use this for initialization
    void Start()
    {
        Util.OnClick(transform.Find("black"), (go) => { HelixSingleton<SceneMgr>.Instance.Pop(); }, false);
        updatePanel();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// repos false keeps the scroll position, which is how redraws after a claim are done.
    /// </summary>
    private void updatePanel(bool repos = true)
    {
        updateDayItems(repos);
        updateDaysItems();
    }

    

    private void updateDayItems(bool repos=true)
    {
        MyWrapContent pageWrap = Util.GetComponetSafe<MyWrapContent>(transform.Find("Scroll View/Wrap Content"));
        if (pageWrap == null)
        {
            return;
        }
        
        // Each cell shows only the first award of its entry, so every daily entry needs at least
        // one award; the box is greyed unless claimable. The click handler reads status again when
        // clicked instead of using the value from drawing.
        Action<Transform, DayLoginAward> updateItem = (itemTs, dayData) =>
        {
            Transform dailingquTs = itemTs.Find("dailingqu");
            Transform yilingquTs = itemTs.Find("yilingqu");
            Transform dayTs = itemTs.Find("day");

            MonthLoginData.Status status = dayData.status;
            Util.updateAwardBox(itemTs, dayData.GetAwardList()[0],string.Empty, status != MonthLoginData.Status.CanGet);
            Util.Text(dayTs, StrUtil.GetText("第{0}天", dayData.data.day));
            Util.SetActiveSafe(dailingquTs, status == MonthLoginData.Status.CanGet);
            Util.SetActiveSafe(yilingquTs, status == MonthLoginData.Status.AlreadyGet);
            Util.OnClick(itemTs, (go) =>
                {
                    if (dayData.status == MonthLoginData.Status.CanGet)
                    {
                        GetAward(dayData.data.type, dayData.data.id, (objs) =>
                        {
                            updatePanel(false);
                        }
                        );
                    }
                }, false);

        };

        // Row cells are named "item (0)" to "item (4)"; cell i of row r shows entry r*5+i, e.g.
        // row 2 cell 3 shows entry 13, the 14th day. Cells past the list have their children
        // hidden.
        Action<Transform, int> updateLine = (lineTs, lineIndex) =>
        {
            for (int i = 0; i < 5; i++)
            {
                Transform itemTs = lineTs.Find("item (" + i + ")");
                int index = lineIndex * 5 + i;
                var dayDatas = monthLoginMgr.dayLoginAwards;
                if (index < dayDatas.Count)
                {
                    NGUITools.SetActiveChildren(itemTs.gameObject, true);
                    updateItem(itemTs, dayDatas[index]);
                }
                else
                {
                    NGUITools.SetActiveChildren(itemTs.gameObject, false);
                }
            }
        };

        pageWrap.ResetIndex(monthLoginMgr.dayLoginAwards.Count);
        pageWrap.onInitializeItem = (go, i, r) =>
            {
                // The row index is taken as -r, so r is expected to be zero or negative.
                updateLine(go.transform,-r);
            };

        if (repos)
        {
            pageWrap.ResetPosition();
        }
        else
        {
            pageWrap.UpdateAllItem();
        }

    }

    /// <summary>
    /// Reads multi-day entries 0 to 4, so daysLoginAwards must hold at least five entries or
    /// indexing throws.
    /// </summary>
    private void updateDaysItems()
    {
        Transform bottomTs = transform.Find("bottom");
        Transform itemTipTs = transform.Find("ItemTip");
        if (bottomTs == null)
        {
            return;
        } 

        for (int i = 0; i < 5; i++)
        {
            DaysLoginAward data = monthLoginMgr.daysLoginAwards[i];
            Transform boxTs = bottomTs.Find("box (" + i + ")");
            Transform posTs = boxTs.Find("pos");
            Transform labelTs = boxTs.Find("lb_day");
            Util.Text(labelTs, StrUtil.GetText("str_10642", data.data.day));
            Util.updateBox(boxTs.Find("box"), (int)data.status);
            // While a box that is not claimable is pressed, its rewards show in ItemTip at posTs;
            // the press state is passed through so the tip follows press and release.
            UIEventListener.Get(boxTs.gameObject).onPress = (go, state) =>
                {  
                    if (data.status != MonthLoginData.Status.CanGet)
                    {
                        Util.updateBoxTip(itemTipTs, posTs, state, data.GetAwardList());
                    }
                };
            // A claimable box first plays its update, then claims; on success the result popup
            // opens and the panel redraws in place.
            UIEventListener.Get(boxTs.gameObject).onClick = go =>
                {
                    if (data.status == MonthLoginData.Status.CanGet)
                    {
                        Util.updateBox(boxTs.Find("box"), 1, true, gVoid =>
                        {
                            GetAward(data.data.type, data.data.id, (objs) =>
                            {
                                updatePopPanel(data);
                                updatePanel(false);
                            });
                        });
                    }
                };
        }
    }

    /// <summary>
    /// Shows at most two awards of the entry; unused slots are hidden, and a missing slot ends the
    /// method before the grid is repositioned.
    /// </summary>
    private void updatePopPanel(MonthLoginData daysData)
    {
        Transform popTs = transform.Find("Popup_result");
        if (popTs == null)
        {
            return;
        }
        popTs.gameObject.SetActive(true);
        Util.OnClick(popTs.Find("black"), g =>
        {
            popTs.gameObject.SetActive(false);
        }, false);

        Transform itemsTs = popTs.Find("bg/items");
        if (itemsTs == null)
        {
            return;
        }

        for (int i = 0; i < 2; i++)
        {
            Transform itemTs = itemsTs.Find("item (" + i + ")");
            if (itemTs == null)
            {
                return;
            }
            if (daysData.GetAwardList().Count > i)
            {
                Util.updateAwardBox(itemTs, daysData.GetAwardList()[i], string.Empty, true);
                itemTs.gameObject.SetActive(true);
            }
            else
            {
                itemTs.gameObject.SetActive(false);
            }
        }

        UIGrid grid = itemsTs.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
    }

    /// <summary>
    /// On code 0 the activity list is replaced, badge, coin and sula_coin are added, equipment,
    /// items and heroes are merged into the player, and clientDo gets the response; on other codes
    /// only failDo runs. clientDo does not wait for the hero-info request.
    /// </summary>
    public void GetAward(int type, int index = 0, ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {

        StartCoroutine(ServerCommand.create(Command.ActiveMonthsign, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("type", type).addPostValue("index", index).send<ActiveGetawardResponce>(
            (code, obj) =>
            {
                if (code == 0)
                {
                    GameActivityFactory.Instance.active_list = obj.active_list;

                    PlayerData.Instance.badge += obj.badge;
                    PlayerData.Instance.coin += obj.coin;
                    PlayerData.Instance.sulaCoin += obj.sula_coin;
                    PlayerData.Instance.addLoot(obj.eqplist);
                    PlayerData.Instance.addLoot(obj.itemlist);
                    PlayerData.Instance.addLoot(obj.herolist);
                    Util.CardAvg(obj.herolist);

                    // Builds a comma list of hero ids above zero: ids 12, 0 and 15 give "12,15"
                    // once the trailing comma is cut. No request is sent when none qualify.
                    string _ids = string.Empty;
                    foreach (var item in obj.herolist)
                    {
                        if (item.heroid > 0)
                        {
                            _ids += item.heroid + ",";
                        }
                    }
                    if (_ids != string.Empty)
                    {
                        _ids = _ids.Substring(0, _ids.Length - 1);
                        getHeroInfo(_ids, (ones) =>
                        {
                            // The first callback argument is the hero-info response passed by
                            // getHeroInfo.
                            HeroOneInfoResponce responInfo = ones[0] as HeroOneInfoResponce;
                            PlayerData.Instance.SetHeroAll(responInfo.heros, true);
                        });
                    }


                    if (clientDo != null)
                    {
                        clientDo(obj);
                    }
                }
                else
                {
                    if (failDo != null)
                    {
                        failDo(obj);
                    }
                }
            }));  

    }

    /// <summary>
    /// The callback runs only on code 0; other codes are dropped silently.
    /// </summary>
    void getHeroInfo(string ids, ClientDoHandler clientDo = null)
    {
        StartCoroutine(ServerCommand.create(Command.HeroOneInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("heroids", ids).send<HeroOneInfoResponce>(
            (code, obj) =>
            {
                if (code == 0)
                {
                    if (clientDo != null)
                    {
                        clientDo(obj);
                    }
                }
            }));
    }
}
