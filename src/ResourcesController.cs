/// <summary>
/// 顶部资源板
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using CommandDataObjects;

using UnityEngine;

/// <summary>
/// Drives the top resource bar: builds one prefab per entry in needs under a grid, wires its clicks
/// and tooltips, and refreshes the numbers whenever the Player_Info event fires while the component
/// is enabled.
/// </summary>
public class ResourcesController : MonoBehaviour
{
    /// <summary>
    /// Cached grid that holds one child per displayed resource; read it through Grid, not this
    /// field.
    /// </summary>
    private UIGrid _Grid;
    /// <summary>
    /// Lazy lookup: the first read searches "topRitht/grid" under this transform and caches the
    /// UIGrid, so later reads skip the search.
    /// </summary>
    private UIGrid Grid
    {
        get
        {
            if (null == _Grid)
            {
                _Grid = this.transform.Find("topRitht/grid").GetComponent<UIGrid>();
            }

            return _Grid;
        }
    }

    /// <summary>
    /// Kind of screen the bar sits on; entry holds it, and Update uses it to decide where the grid
    /// sits.
    /// </summary>
    public enum KTPlayType
    {
        None,
        Main,
        Hero,
        Stage,
        Adventure,
        Boss,
        Pvp,
        Sula,
        Tower,
    }


    /// <summary>
    /// Kind of panel hosting the bar; countIcon reads it to pick the LeftCount sprite.
    /// </summary>
    public enum PanelType
    {
        Normal,
        Pvp,
        Adventure,
        Tower,
    }

    /// <summary>
    /// Sprite name for the LeftCount icon, taken from parent; Normal and any unlisted value give an
    /// empty name.
    /// </summary>
    private string countIcon
    {
        get
        {
            switch (this.parent)
            {
                case PanelType.Normal:
                    return string.Empty;
                case PanelType.Pvp:
                    return "icon_pvp_ticket";
                case PanelType.Adventure:
                    return "icon_tower_ticket2";
                case PanelType.Tower:
                    return "icon_tower_ticket";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Must be set before InitRes runs, because InitRes reads countIcon for the LeftCount node;
    /// ResetResType assigns it first for that reason.
    /// </summary>
    public PanelType parent = PanelType.Normal;

    /// <summary>
    /// Set at the end of Start so that Update does not move the grid before the first build.
    /// </summary>
    private bool binit = false;
    public KTPlayType entry;
    public delegate void GOHandler(GameObject go);
    public event GOHandler OnCountClick;
    public event GOHandler OnCountReload;
    public event GOHandler OnGuildPointReload;
    public event GOHandler OnPvpPointReload;

    /// <summary>
    /// Resource types to show, in display order; a type missing from loadDict is skipped and gets
    /// no node.
    /// </summary>
    public List<ResType> needs = new List<ResType>();

    void Start()
    {
        // Builds the nodes before binit is set and before DoUpdate, which only fills nodes that
        // already exist.
        InitRes();

        binit = true;

       bool isActive = entry != KTPlayType.None;
        isActive = false;
        Grid.transform.localPosition = isActive == false ? Vector3.zero : new Vector3(-80, 0, 0);
        if (isActive)
        {
            GameObject btn = NGUITools.AddChild(Grid.transform.parent.gameObject
                                        , ResLoader.Load<GameObject>("UI/TitleResources/res_home"));
            if (btn != null)
            {
                btn.transform.localPosition = new Vector3(60, -13, 0);
                Util.OnClick(btn, o =>
                    {
                        switch (entry)
                        {
                            case KTPlayType.Main:
                                break;
                            case KTPlayType.Hero:
                                break;
                            case KTPlayType.Stage:
                                break;
                            case KTPlayType.Adventure:
                                break;
                            case KTPlayType.Boss:
                                break;
                            case KTPlayType.Pvp:
                                break;
                            case KTPlayType.Sula:
                                break;
                            case KTPlayType.Tower:
                                break;
                        }
                    }, true);
            }
        }
        // Fills every built node with the current player values straight away, without waiting for
        // a Player_Info event.
        DoUpdate();
    }

    /// <summary>
    /// Prefab path for each resource type; InitRes loads these, and a type with no entry here never
    /// appears on the bar.
    /// </summary>
    private Dictionary<ResType, string/*原始图片路径*/> loadDict = new Dictionary<ResType, string>() { 
        { ResType.Ap,               "UI/TitleResources/res_ap" }
        , { ResType.LeftCount,      "UI/TitleResources/res_count" }
        , { ResType.PvpPoint,       "UI/TitleResources/res_pvppoint" }
        , { ResType.GuildPoint,     "UI/TitleResources/res_guildpoint" }
        , { ResType.Gold,           "UI/TitleResources/res_gold"}
        , { ResType.Diamond,        "UI/TitleResources/res_Diamond"}
        , { ResType.SuLaCount,      "UI/TitleResources/res_sulacount" }
        , { ResType.SuLaPoint,      "UI/TitleResources/res_sulapoint" }
        , { ResType.SkillBook,      "UI/TitleResources/res_skillbook" } 
        //circus
        , { ResType.CircusCoin,      "UI/TitleResources/res_circuscoin" } 
        , { ResType.SakuraCoin,      "UI/TitleResources/res_sakura" } 
        , { ResType.SpringCoin,      "UI/TitleResources/res_spring" } 
        , { ResType.TowerCoin,       "UI/TitleResources/res_towercoin" } 
        , { ResType.FriendshipValue,       "UI/TitleResources/res_FP" }
        //lucky wheel
        , { ResType.LuckyCoin,      "UI/TitleResources/res_luckycoin" } 

        , { ResType.GemKey,      "UI/TitleResources/res_gemkey" } 
    };

    /// <summary>
    /// Rebuilds the bar from needs, so it can be called again after needs changes.
    /// </summary>
    public void InitRes()
    {
        // Clears the old nodes first so that calling again does not stack duplicates.
        Grid.transform.RemoveChildren();

        needs.ForEach(line =>
            {
                if (!loadDict.ContainsKey(line)) return;
                string path = loadDict[line];
                GameObject clone = NGUITools.AddChild(Grid.gameObject, ResLoader.Load<GameObject>(path));
                // Each clone is named after its ResType; GetNode, APcd and DoUpdate find nodes
                // only by this name.
                clone.name = line.ToString();
                Transform node = clone.transform;
                switch (line)
                {
                    case ResType.Ap:
                        // APcd looks the Ap node up by name, which works here because the clone
                        // was already added and renamed above.
                        if (PlayerData.Instance.apcd > 0)
                        {
                            APcd(PlayerData.Instance.apcd);
                        }

                        Util.OnClick(node.Find("value"), go =>
                        {
                            OnBuyap();
                        }, false);

                        // The getter builds the tooltip each time it is shown, so it reflects the
                        // energy and purchase counts at that moment; if sponsor 102 is missing the
                        // tooltip text is empty.
                        TipDialogS.Get(node.Find("value").gameObject).ContentGetter = () =>
                           {
                               SponsorPower sponsor = PlayerData.Instance.sponsors.Find(s => s.id == 102);
                               if (sponsor == null)
                               {
                                   Debug.Log("apSponsor null");
                                   return string.Empty;
                               }
                               // Energy still missing below the cap; at zero or below, a different
                               // text is used instead of the formatted amount.
                               int left = PlayerData.Instance.maxEnergy - PlayerData.Instance.energy;
                               // Purchases still left; zero or below switches to another text.
                               int total = sponsor.buyLeftTms;
                               string h = StrUtil.GetText("str_10285");
                               string c = left <= 0 ? StrUtil.GetText("str_10288") : StrUtil.GetText("str_10286", left * 6);
                               string t = total <= 0 ? StrUtil.GetText("str_10289") : StrUtil.GetText("str_10287", total);
                               return h + c + t;
                           };

                        TipDialogS.Get(node.Find("value").gameObject).ShowTip();

                        break;
                    case ResType.SkillBook:
                        Util.Text(node.Find("bg/value"), PlayerData.Instance.skillbookNums);
                        break;

                    case ResType.TowerCoin:
                        Util.Text(node.Find("bg/value"), PlayerData.Instance.towerCoin);
                        break;
                    case ResType.GemKey:
                        int haveGemKey = PlayerData.Instance.getLootNums(ItemType.Item, "500025");
                        Util.Text(node.Find("bg/value"), haveGemKey);
                        break;
                    case ResType.GuildPoint:
                        Util.Text(node.Find("bg/value"), PlayerData.Instance.coin);
                        break;
                    case ResType.PvpPoint:
                        Util.Text(node.Find("bg/value"), PlayerData.Instance.badge);
                        break;
                    case ResType.FriendshipValue:
                        Util.Text(node.Find("bg/value"), PlayerData.Instance.friendValue);
                        break;
                    case ResType.Gold:
                        Util.OnClick(node.Find("value"), go =>
                        {
                            OnBuyGold();
                        }, false);
                        break;
                    case ResType.Diamond:
                        // Without VIP the icon's collider and its "+" child are turned off, so the
                        // diamond node does nothing when clicked.
                        if (PlayerData.Instance.enableVIP)
                        {
                            Util.OnClick(node.Find("bg/icon"), go =>
                            {
                                OnOpenVip();
                            }, false);
                        }
                        else
                        {
                            node.Find("bg/icon").GetComponent<BoxCollider>().enabled = false;
                            node.Find("bg/icon/+").gameObject.SetActive(false);
                        }

                        break;
                    case ResType.LeftCount:
                        // The LeftCount prefab carries several sprites in its atlas; the panel
                        // type chooses which one shows.
                        node.Find("bg/icon").GetComponent<UISprite>().spriteName = countIcon;//级别res_Count存在于图集中，有不同的图片
                        Util.OnClick(node.Find("bg/icon"), go =>
                        {
                            // The click is only passed to OnCountClick; with no subscriber nothing
                            // happens.
                            if (null != OnCountClick)
                            {
                                OnCountClick(go);
                            }
                        }, false);
                        break;
                }
            });

        Grid.enabled = true;
    }

    /// <summary>
    /// 启用或禁用某个资源控件的btn
    /// </summary>
    /// <param name="type"></param>
    /// <param name="enable"></param>
    public void EnableTypeBtn(ResType type, bool enable)
    {
        // Only changes the collider when one is found under the node's "bg/icon".
        Transform bg = GetNode(type);
        BoxCollider collider = Util.GetComponetSafe<BoxCollider>(Util.FindSafe(bg, "bg/icon"));
        if (collider != null)
            collider.enabled = enable;
    }

    /// <summary>
    /// Replaces the shown types and panel kind and rebuilds at once; the list is kept as passed,
    /// not copied.
    /// </summary>
    public void ResetResType(List<ResType> types, PanelType p = PanelType.Normal)
    {
        needs = types;
        parent = p;
        InitRes();
        DoUpdate();

        // Unity cannot start a coroutine on an inactive object; when the bar is inactive, OnEnable
        // raises the refresh later instead.
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(sendUpdate());
        }
    }

    /// <summary>
    /// Waits for one yield, then raises Player_Info so that DoUpdate and any other listener refresh
    /// together.
    /// </summary>
    IEnumerator sendUpdate()
    {
        yield return new WaitForSeconds(0);
        EventMgr.Ins.DoEvent(EvtType.Player_Info);
    }

    /// <summary>
    /// Energy purchase from sponsor 102; nothing happens while a guide is running.
    /// </summary>
    public void OnBuyap()
    {
        if (GuideManager.Instance.guideing)
            return;

        SponsorPower sponsor = PlayerData.Instance.sponsors.Find(s => s.id == 102);
        if (sponsor == null)
        {
            Debug.Log("apSponsor null");
            return;
        }

        int buyMaxTms = sponsor.buyMaxTms;
        int buyTms = sponsor.buyTms;
        int buyAPCost = sponsor.buyCost;
        int addAPContent = sponsor.sponsorGetCount;
        // Only offers a purchase while buys remain; with buyMaxTms 5 and buyTms 2 the prompt shows
        // buy number 3 of 5.
        if (buyTms < buyMaxTms)
        {
            string tip = string.Empty;
            // A cost above zero picks the priced prompt; zero or below picks the free prompt,
            // which has no cost argument.
            if (buyAPCost > 0)
            {
                tip = StrUtil.GetText("str_10315", buyMaxTms, sponsor.resName, buyTms + 1, buyAPCost, addAPContent, sponsor.resNameExtra);
            }
            else
            {
                tip = StrUtil.GetText("str_10402", buyMaxTms, sponsor.resName, buyTms + 1, addAPContent, sponsor.resNameExtra);
            }
            // The request is sent only after the player confirms the alert.
            Util.Alert(tip, true, () =>
            {
                StartCoroutine(ServerCommand.create(Command.SponsorJewel, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue("key", "102")
                    .send((int code, SponsorJewelResponce obj) =>
                    {
                        if (code == 0)
                        {
                            // Only the energy purchase count is stored from the response, also on
                            // the sponsor, whose count the next prompt and price read; the energy
                            // value itself comes with the reply's player info.
                            PlayerData.Instance.apBuyTms = obj.buy_ap_tms;
                            sponsor.buyTms = obj.buy_ap_tms;
                            // buyAPCost was read before the request, so this checks the price of
                            // the buy just made; only a free buy refreshes that activity.
                            if (buyAPCost <= 0)
                            {
                                EventMgr.Ins.DoEvent(EvtType.Activity_RefreshOne, ACTIVITY_TYPE.TILI_QINGXIAO);
                            }
                            // Every successful energy buy adds one step of daily progress.
                            DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.AP_BUY, 1);
                        }
                    }, transform.Find("AP/value")));
            });
        }
        else
        {
            // Shown when the buy count has reached the maximum.
            Util.Tip(StrUtil.GetText("str_10166"));
        }
    }

    /// <summary>
    /// Gold purchase from sponsor 101, following the same confirm-then-send steps as OnBuyap.
    /// </summary>
    public void OnBuyGold()
    {

        if (GuideManager.Instance.guideing)
            return;

        SponsorPower sponsor = PlayerData.Instance.sponsors.Find(s => s.id == 101);
        if (sponsor == null)
        {
            Debug.Log("goldSponsor null");
            return;
        }

        int buyMaxTms = sponsor.buyMaxTms;
        int buyTms = sponsor.buyTms;
        int buyGoldCost = sponsor.buyCost;
        int addGoldContent = sponsor.sponsorGetCount;

        if (buyTms < buyMaxTms)
        {
            string tip = string.Empty;
            if (buyGoldCost > 0)
            {
                tip = StrUtil.GetText("str_10315", buyMaxTms, sponsor.resName, buyTms + 1, buyGoldCost, addGoldContent, sponsor.resNameExtra);
            }
            else
            {
                tip = StrUtil.GetText("str_10402", buyMaxTms, sponsor.resName, buyTms + 1, addGoldContent, sponsor.resNameExtra);
            }
            Util.Alert(tip, true, () =>
            {
                StartCoroutine(ServerCommand.create(Command.SponsorJewel, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue("key", "101")
                .send((int code, SponsorJewelResponce obj) =>
                {
                    if (code == 0)
                    {
                        // The sponsor is looked up again in the callback; only its count is
                        // updated, from the reply's gold purchase field, and nothing is written to
                        // PlayerData here.
                        SponsorPower sp = PlayerData.Instance.sponsors.Find(sponser => sponser.id == 101);
                        if (sp != null)
                        {
                            sp.buyTms = obj.buy_gold_tms;
                        }
                    }
                }, transform.Find("Gold/value")));
            });
        }
        else
        {
            Util.Tip(StrUtil.GetText("str_10166"));
        }
    }

    /// <summary>
    /// Opens the VIP scene unless it is already current, or unless a guild raid PVP panel reports
    /// that the player is in a room.
    /// </summary>
    public void OnOpenVip()
    {
        if (HelixSingleton<SceneMgr>.Instance.current == GScene.VIP) return;

        if (HelixSingleton<SceneMgr>.Instance.current == GScene.Guild)
        {
            Transform room = HelixSingleton<SceneMgr>.Instance.Cur.transform.FindChild("GuildRaidPVP");
            // With no GuildRaidPVP child the guild case falls through and the VIP scene opens.
            if (null != room)
            {
                GuildRaidPvpPanel pvp = room.GetComponent<GuildRaidPvpPanel>();
                if (pvp.isInRoom)
                    return;
            }
        }

        // Pushes the VIP scene onto the scene stack.
        HelixSingleton<SceneMgr>.Instance.Push(GScene.VIP, false, false);
    }

    /// <summary>
    /// Returns null when the type was not built by the last InitRes.
    /// </summary>
    public Transform GetNode(ResType type)
    {
        return Grid.transform.FindChild(type.ToString());
    }

    /// <summary>
    /// Shows the energy countdown on the Ap node; without that node it does nothing.
    /// </summary>
    public void APcd(int left)
    {
        Transform ts = Grid.transform.FindChild(ResType.Ap.ToString());
        if (ts == null) return;

        // Negative times are clamped to zero.
        left = left >= 0 ? left : 0;
        Util.CreateInvoker(left, i =>
        {
            // Each tick value is shown as a span of that many seconds; 125 shows "00:02:05".
            TimeSpan total = new TimeSpan(0, 0, i);
            Util.Text(ts.Find("Label"), total.ToString());
        }, () =>
        {
            // Runs when the countdown ends and replaces the time with the full-energy text.
            Util.Text(ts.Find("Label"), StrUtil.GetText("体力已满"));
        }, ts.gameObject);
    }


    /// <summary>
    /// The params signature lets this method be registered as the Player_Info handler; the
    /// arguments are ignored.
    /// </summary>
    public void DoUpdate(params object[] p)
    {
        PlayerData info = PlayerData.Instance;
        needs.ForEach(line =>
        {
            // Types in needs whose node is missing, such as types with no prefab path, are
            // skipped.
            Transform node = Grid.transform.FindChild(line.ToString());
            if (node != null)
            {
                switch (line)
                {
                    case ResType.Ap:
                        // Bar fill is the energy ratio; with 60 of 120 the fill is 0.5 and the
                        // label reads "60/120".
                        node.Find("percent").GetComponent<UISprite>().fillAmount = (float)info.energy / info.maxEnergy;
                        Util.Text(node.Find("value"), info.energy + "/" + info.maxEnergy);
                        break;
                    case ResType.Gold:
                        // Gold goes through LabelFx with the Decrease effect rather than being set
                        // directly.
                        LabelFx.Instance.DoFx(node.Find("value"), info.gold.ToString(), LabelFx.FxType.Decrease);
                        break;
                    case ResType.Diamond:
                        Util.Text(node.Find("bg/value"), info.diamond);
                        break;
                    case ResType.SkillBook:
                        Util.Text(node.Find("bg/value"), info.skillbookNums);
                        break;
                    case ResType.SuLaPoint://苏拉币
                        Util.Text(node.Find("bg/value"), info.sulaCoin);
                        break;
                    case ResType.GuildPoint:
                        Util.Text(node.Find("bg/value"), info.coin);
                        // The guild handler runs after the new value is written, so it sees the
                        // updated label.
                        if (null != OnGuildPointReload)
                        {
                            OnGuildPointReload(node.Find("bg/value").gameObject);
                        }
                        break;
                    case ResType.PvpPoint:
                        // The PVP handler runs before the text is set, so it sees the label's
                        // previous value.
                        if (null != OnPvpPointReload)
                        {
                            OnPvpPointReload(node.Find("bg/value").gameObject);
                        }
                        Util.Text(node.Find("bg/value"), PlayerData.Instance.badge);
                        break;
                    case ResType.LeftCount:
                        // LeftCount has no value of its own here; subscribers fill its label.
                        if (null != OnCountReload)
                        {
                            OnCountReload(node.Find("bg/value").gameObject);
                        }
                        break;
                    case ResType.SakuraCoin:
                        Util.Text(node.Find("value"), Util.ResCount(ResType.SakuraCoin));
                        break;
                    case ResType.SpringCoin:
                        Util.Text(node.Find("value"), Util.ResCount(ResType.SpringCoin));
                        break;

                    case ResType.TowerCoin:
                        Util.Text(node.Find("bg/value"), info.towerCoin);
                        break;
                    case ResType.FriendshipValue:
                        Util.Text(node.Find("bg/value"), Util.ResCount(ResType.FriendshipValue));
                        break;

                    case ResType.CircusCoin:
                        Util.Text(node.Find("bg/value"), Util.ResCount(ResType.CircusCoin));
                        break;
                    case ResType.GemKey:
                        Util.Text(node.Find("bg/value"), Util.ResCount(ResType.GemKey));
                        break;
                    case ResType.LuckyCoin:
                        Util.Text(node.Find("bg/value"), Util.ResCount(ResType.LuckyCoin));
                        break;
               }
            }
        });
    }

    /// <summary>
    /// Each time the bar becomes active it listens for Player_Info and asks for a refresh, so
    /// values are current after being hidden.
    /// </summary>
    void OnEnable()
    {
        EventMgr.Ins.RegistEvent(EvtType.Player_Info, DoUpdate);
        StartCoroutine(sendUpdate());
    }

    /// <summary>
    /// Unregisters so a disabled bar no longer refreshes.
    /// </summary>
    void OnDisable()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Player_Info, DoUpdate);
    }

    void Update()
    {
        // Skipped until Start has built the bar.
        if (!binit) return;

        // Every frame the grid sits at the origin when entry is None and 80 units to the left
        // otherwise, so a change to entry takes effect on the next frame.
        Grid.transform.localPosition = entry == KTPlayType.None ? Vector3.zero : new Vector3(-80, 0, 0);
    }
}
