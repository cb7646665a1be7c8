/*
 * Drives a stage detail popup: it shows the stage's name, rewards, stars, cost and remaining
 * attempts, and wires buttons to buy attempts, sweep, open rankings, edit the team and challenge.
 * reload is the entry point: assigning the stage property draws the static info, then the
 * response's attempt count and stars decide which buttons show. A sweep runs OnSweeping (panel
 * moved off screen, progress tween, box animation), then doSweeping sends the request and
 * SweepResult lowers the shared attempt count. The team comes from PlayerData slot 1 and is edited
 * in a lazily created FormationPanel whose events, hooked in Awake, refresh the slots and hide or
 * restore the buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CommandDataObjects;
using System;
using Spine.Unity;
using DG.Tweening;
using Data;
using System.Linq;

public class StagePanel : MonoBehaviour
{
    private StageInfo _stage;
    /// <summary>
    /// Stored by reload and shared with the buy, sweep and challenge handlers; SweepResult
    /// subtracts from its lefttms, so every later check reads the lowered count from this one
    /// object.
    /// </summary>
    private PveShowstageResponce _responce;
    /// <summary>
    /// Set to true only while the buy handler re-runs reload, so that refreshing the panel does not
    /// start the stage's story sequence again.
    /// </summary>
    private bool skipStartAvg;

    public StageInfo stage
    {
        get
        {
            return this._stage;
        }
        // Assigning the stage redraws the stage's static parts; reload does this first, before it
        // applies the response data.
        set
        {
            this._stage = value;
            // This label is fixed at 50, the same diamond amount the buy-attempts handler in
            // reload requires.
            this.transform.Find("yellow_window/info/Label_3").GetComponent<UILabel>().text = "50";
            this.transform.Find("yellow_window/name").GetComponent<UILabel>().text = this._stage.info.stage_name;

            List<int[]> items = this.stage.displayPaths;
            // The grid has eight reward cells; cells past the end of displayPaths are hidden. With
            // 3 entries, cells 0 to 2 are filled and cells 3 to 7 are turned off.
            for (int i = 0; i < 8; i++)
            {
                Transform cell = this.transform.Find("yellow_window/items/Grid").GetChild(i);

                cell.gameObject.SetActive(i < items.Count);
                if (i < items.Count)
                {
                    // Each displayPaths entry is read by position: 0 is the award texture id, 1
                    // the colour for the frame, 2 a flag for the fragment mark, 3 the item type
                    // and 4 the id passed to the tooltip together with the type.
                    ItemType type = (ItemType)items[i][3];

                    Util.DoTexture(cell, "award/" + items[i][0]);
                    Util.MaskHeadIcon(cell, type == ItemType.Card);
                    cell.Find("fragment").gameObject.SetActive(items[i][2] == 1);
                    // Cards get a circular frame and other items an item frame, both chosen from
                    // the same colour value.
                    cell.Find("box").GetComponent<UISprite>().spriteName = type == ItemType.Card ? Util.Color2Circle(items[i][1]) : Util.Color2Item(items[i][1]);
                    var tip = cell.GetComponent<ItemTipController>();
                    if (tip != null)
                    {
                        tip.Init(items[i][4], items[i][3]);
                    }
                }
            }

            int[] startAvg = this._stage.startAvg;
            // The story sequence needs a non-null startAvg, no skip flag and no soft guide
            // running; its first two values are passed to InitAvg.
            if (startAvg != null && !this.skipStartAvg && !GuideManager.Instance.softGuideing)
            {
                Debug.Log(startAvg[0] + "," + startAvg[1]);
                var avg = NGUITools.AddChild(HelixSingleton<SceneMgr>.Instance.Root, ResLoader.Load(Util.AVGName) as GameObject);
                avg.GetComponent<AVGManager>().InitAvg(startAvg[0], startAvg[1]);
            }
            UILabel label2 = this.transform.Find("yellow_window/info/Label_2").GetComponent<UILabel>();
            label2.text = this._stage.info.ap + "";

            // Clicking the dark background destroys the whole panel, except while a guide is
            // running, when the click is ignored.
            Util.OnClick(transform.Find("blackbg").gameObject, (o) =>
            {
                if (GuideManager.Instance.guideing)
                {
                    return;
                }

                Destroy(this.gameObject);
            }, true);
        }
    }

    /// <summary>
    /// Shows the panel for a stage and applies a server response; it is also re-run by the buy
    /// handler with the same response object after lefttms changes.
    /// </summary>
    public void reload(Data.TuituStageinfo stage, PveShowstageResponce responce)
    {
        base.gameObject.SetActive(true);
        this.stage = new StageInfo(stage);

        // The panel always works on team slot 1; formationsn 1 in the sweep and fight requests and
        // sn 1 in saveFormation refer to the same slot.
        team = PlayerData.Instance.GetTeam(1);

        formation.setTeam(team, false, PlayerData.Instance.friendinfo.today_used_heroid);

        updateTeam(team);

        // Any friend supporter shown from an earlier opening is hidden; the FormationPanel
        // addMember event turns it on again when a friend card is picked.
        Util.SetActiveSafe(Util.FindSafe(this.transform, "yellow_window/Team/support"), false);
        friendHeros.Clear();
        // Friend support candidates are rebuilt from the captain hero of each friend, so a
        // repeated reload does not keep cards from a previous call.
        foreach (FriendOne friend in PlayerData.Instance.Info.friendinfo.friends)
        {
            friendHeros.Add(DataLoader.Instance.HeroOneToHeroCard(friend.captain_heroinfo));
        }
        formation.friendsSupportCards = friendHeros;
        
        formation.restHeroes = PlayerData.Instance.friendinfo.today_used_heroid;

        // A fresh one-member team is created for the friend supporter on each reload, so a
        // supporter picked before is dropped.
        friendTeam = new Team(false);
        friendTeam.specifiedWidth = 1;
        formation.friendSupportTeam = friendTeam;

        Util.SetActiveSafe(formation.transform.Find("Toggle_1"), true);
        Util.SetActiveSafe(formation.transform.Find("Toggle_2"), true);

        // The rank button is visible only when the map was entered from the Normal entry.
        Util.SetActiveSafe(this.transform.Find("yellow_window/btn_rank"), MapPanel.entry == MapPanel.Entry.Normal);
        Util.OnClick(this.transform.Find("yellow_window/btn_rank"), (go) =>
        {
            // The ranking panel is placed under the root panel; without that parent the click does
            // nothing.
            if(this.transform.root.Find(Util.RootPanelPrefix) == null)
            {
                return;
            }

            // An existing MapRankPanel in the scene is reused; a new one is created only when none
            // is found. This panel is hidden, not destroyed, once the ranking opens.
            MapRankPanel panel = GameObject.FindObjectOfType<MapRankPanel>();
            if (panel == null)
            {
                GameObject prefab = NGUITools.AddChild(this.transform.root.Find(Util.RootPanelPrefix).gameObject, ResLoader.Load("UI/UI_MapRank") as GameObject);
                if(prefab != null)
                {
                    prefab.name = "UI_MapRank";
                    panel = prefab.GetComponent<MapRankPanel>();
                }
            }

            if (panel != null)
            {
                panel.Init(stage);
                this.gameObject.SetActive(false);
            }
        });
        for (int i = 0; i < 3; i++)
        {
            // Stars are lit by the cleared star count: with responce.star 2, stars 1 and 2 are
            // white and star 3 is gray.
            this.transform.Find("yellow_window/Stars/" + (i + 1)).GetComponent<UITexture>().color = responce.star >= (1 + i) ? Color.white : Color.gray;
        }
        UILabel leftItem = this.transform.Find("yellow_window/info/Label_1").GetComponent<UILabel>();
        string text_key = "str_10235";
        Transform singleButton = this.transform.Find("yellow_window/btn_1");
        Transform muti = this.transform.Find("yellow_window/btn_3");

        Transform btnText = this.transform.Find("yellow_window/btn_5");

        // Buttons btn_2 and btn_4 are shown only while attempts remain.
        Util.SetActiveSafe(this.transform.Find("yellow_window/btn_2"), responce.lefttms > 0);
        Util.SetActiveSafe(this.transform.Find("yellow_window/btn_4"), responce.lefttms > 0);

        leftItem.text = responce.lefttms + "";

        // The remaining-attempt label is shown only for stage types above 1.
        leftItem.gameObject.SetActive(stage.stage_type > 1);
        this._responce = responce;

        // The buy button and its 50 diamond price label appear only when no attempts remain and
        // the map was entered from the Normal entry.
        btnText.gameObject.SetActive(responce.lefttms == 0 && MapPanel.entry == MapPanel.Entry.Normal);
        this.transform.Find("yellow_window/info/Label_3").gameObject.SetActive(responce.lefttms == 0 && MapPanel.entry == MapPanel.Entry.Normal);
        Util.OnClick(btnText.gameObject, (o) =>
        {
            int diam = PlayerData.Instance.diamond;
            // The diamond check runs before the confirmation dialog, so a player with fewer than
            // 50 gets a tip and no dialog.
            if (diam < 50)
            {
                Util.Tip(StrUtil.GetText("str_10078"));
                return;
            }
            Util.Alert(StrUtil.GetText("str_10181"), true, () =>
            {
                this.StartCoroutine(ServerCommand.create(Command.PveBuytms, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue<int>("mapid", stage.map_id)
                    .addPostValue<int>("type", stage.type_id)
                    .addPostValue<int>("stageid", stage.stage_id)
                    .send<PveBuytmsResponce>((code, obj) =>
                    {
                        if (code == 0)
                        {
                            // The new count is written into the shared response object, then
                            // reload redraws every button from it; skipStartAvg is raised only
                            // around that call so the story sequence is not replayed.
                            responce.lefttms = obj.lefttms;
                            this.skipStartAvg = true;
                            this.reload(this.stage.info, responce);
                            this.skipStartAvg = false;
                        }
                    }, o.transform)
                    );
            });
        }, true);

        // Without VIP data, the two sweep buttons only need stage type other than 1, three stars,
        // level 12 or higher and attempts left; with VIP data each also needs its own VIP flag
        // (btn_1 quick_clear_all, btn_3 quick_clear_single).
        Data.Vip vipdata = Data.Vip.create(PlayerData.Instance.vip);
        if(vipdata == null)
        {
            singleButton.gameObject.SetActive(stage.stage_type != 1 && responce.star == 3 && PlayerData.Instance.level >= 12 && responce.lefttms > 0);
            muti.gameObject.SetActive(stage.stage_type != 1 && responce.star == 3 && PlayerData.Instance.level >= 12 && responce.lefttms > 0);
        }
        else
        {
            singleButton.gameObject.SetActive(stage.stage_type != 1 && responce.star == 3 && PlayerData.Instance.level >= 12 && responce.lefttms > 0 && vipdata.quick_clear_all == 1);
            muti.gameObject.SetActive(stage.stage_type != 1 && responce.star == 3 && PlayerData.Instance.level >= 12 && responce.lefttms > 0 && vipdata.quick_clear_single == 1);
        }
        // btn_1's label is formatted with the remaining attempt count, and its handler passes tms
        // 0, which makes doSweeping sweep as many attempts as energy allows.
        singleButton.Find("Normal/Label").GetComponent<UILabel>().text = string.Format(StrUtil.GetText("str_10182"), responce.lefttms);

        // btn_1 can be visible from level 12 yet is grayed and refused below level 20; the handler
        // shows a tip naming level 20 instead of sweeping.
        bool canSweepMuti = PlayerData.Instance.level >= 20;

        Util.GrayButton(singleButton, !canSweepMuti);

        Util.OnClick(singleButton.gameObject, (o) =>
            {
                // Checks run in order: attempts left, then energy for one run, then the level
                // rule; the first failure shows a tip and stops.
                int tims = responce.lefttms;
                if (tims == 0)
                {
                    Util.Tip("挑战次数不足");
                    return;
                }

                int ap = stage.ap;
                int ename = PlayerData.Instance.energy;
                if (ap > ename)
                {
                    Util.Tip("体力不足");
                    return;
                }

                if (!canSweepMuti)
                {
                    Util.Tip(StrUtil.GetText("str_10382", 20));
                    return;
                }

                OnSweeping(o.transform, stage, 0);
            }
            , true);

        Util.OnClick(muti.gameObject, (o) =>
        {
             int tims = responce.lefttms;
             if(tims == 0)
             {
                 Util.Tip("挑战次数不足");
                 return;
             }

             int ap = stage.ap;
             int ename = PlayerData.Instance.energy;
             if(ap > ename)
             {
                 Util.Tip("体力不足");
                 return;
             }

             // btn_3 passes tms 1, so doSweeping sweeps a single attempt, and it has no level 20
             // rule.
             OnSweeping(o.transform, stage, 1);
        }
            , true);
    }   

    /// <summary>
    /// Returns the largest count, starting from count and going down one at a time, whose total
    /// energy cost fits the player's energy. Example: count 5, ap 6, energy 20: 30 &gt; 20, then 24
    /// &gt; 20, then 18 fits, so the result is 3. A count of 0 returns 0.
    /// </summary>
    private int canSweepCount(int count, Data.TuituStageinfo stage)
    {
        int energy = PlayerData.Instance.energy;
        int apCount = count;
        if(count * stage.ap > energy)
        {
            apCount = canSweepCount(apCount - 1, stage);
        }

        return apCount;
    }

    private void doSweeping(Transform sender, Data.TuituStageinfo stage, int tms = 0, System.Action cbk = null)
    {
        // tms 0 sends an empty "tms" value and expects the server to sweep all affordable
        // attempts; any other tms sends "1" for a single sweep.
        string paramesTms = tms != 0 ? "1" : string.Empty;

        // sweepCount is what SweepResult later subtracts from lefttms, so it has to match the
        // number of runs the request asks for.
        int sweepCount = tms != 0 ? 1 : canSweepCount(_responce.lefttms, stage);

        // Daily progress is credited with sweepCount here, when the request is made, not in the
        // reply handler.
        doComplete(stage.type_id, sweepCount);

        this.StartCoroutine(ServerCommand.create(Command.PveSweeping, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue<int>("mapid", stage.map_id)
            .addPostValue<int>("type", stage.type_id)
            .addPostValue<int>("stageid", stage.stage_id)
            .addPostValue<int>("formationsn", 1)
            .addPostValue<string>("tms", paramesTms)
            .send<PveSweepingResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    this.SweepResult(obj, sweepCount);

                    if (cbk != null)
                    {
                        cbk();
                    }
                }
                else
                {
                    // On an error code only the panel position is restored; SweepResult does this
                    // on success. The callback runs in both cases, so the box animation is removed
                    // either way.
                    this.transform.localPosition = oriPosition;
                    if (cbk != null)
                    {
                        cbk();
                    }
                }
            }, sender.transform)
            );
    }

    /// <summary>
    /// Returns the patrol popup that sits next to this panel, creating it from a prefab on first
    /// use; naming the new object lets the next Find reuse it.
    /// </summary>
    private Transform patrolLayer
    {
        get
        {
            Transform ret = this.transform.parent.Find("PopupWindow_Patrol");
            if (ret == null)
            {
                var tmpobj = NGUITools.AddChild(this.transform.parent.gameObject, ResLoader.Load("c/map/PopupWindow_Patrol") as GameObject);
                tmpobj.name = "PopupWindow_Patrol";

                ret = tmpobj.transform;
            }

            return ret;
        }
    }

    /// <summary>
    /// Plays the sweep animation before the request: the panel is moved far off screen, a progress
    /// bar fills over 4.4 seconds, then a box-opening animation appears and its onOpen handler
    /// calls doSweeping.
    /// </summary>
    private void OnSweeping(Transform sender, Data.TuituStageinfo stage, int tms = 0)
    {
        Transform panel = patrolLayer;
        if (panel == null)
        {
            return;
        }

        Util.SetActiveSafe(panel, true);
        // The position saved here is restored by the cancel button, by SweepResult and by the
        // error path in doSweeping.
        oriPosition = this.transform.localPosition;
        this.transform.localPosition = Vector3.one * 9999f;

        // GetComponentsInChildren also returns the anis transform itself, so that one is skipped
        // by name and only its children are hidden; one of them is then picked by a random index
        // and shown.
        var skeletons = panel.Find("anis").GetComponentsInChildren<Transform>();
        foreach (var one in skeletons)
        {
            if (one.name != "anis")
            {
                Util.SetActiveSafe(one, false);
            }
        }
        int index = NGUITools.RandomRange(0, 2);

        var computed = Util.GetComponetSafe<SkeletonAnimation>(panel.Find("anis/" + index));
        if (computed != null)
        {
            computed.gameObject.SetActive(true);
            // Clearing the name first makes the setter take "attack1" as a new animation, so the
            // clip restarts even if it was already set.
            computed.AnimationName = string.Empty;
            computed.AnimationName = "attack1";
        }

        UISlider progress = Util.GetComponetSafe<UISlider>(panel.Find("Progress Bar"));
        UILabel progressLab = Util.GetComponetSafe<UILabel>(panel.Find("Progress Bar/Label"));
        if (progress != null)
        {
            progress.onChange.Add(new EventDelegate(() =>
            {
                // The label shows the bar as a whole percentage: a value of 0.374 gives "37%".
                progressLab.text = (int)(progress.value * 100) + "%";
            }));
            progress.value = 0f;
        }

        var mytween = DG.Tweening.TweenSettingsExtensions.OnComplete(DOTween.To(() =>
        {
            return progress.value;
        }, (x) =>
        {
            progress.value = x;
        }, 1, 4.4f), new TweenCallback(() =>
        {
            // The box animation is added next to the patrol popup, which is hidden right after; if
            // the prefab or its OpenBoxController is missing, the popup stays open and no sweep is
            // sent.
            var Anim = NGUITools.AddChild(panel.transform.parent.gameObject, ResLoader.Load<GameObject>("BoxOpenAni"));
            if (Anim == null)
            {
                return;
            }

            var controller = Anim.GetComponent<OpenBoxController>();
            if (controller == null)
            {
                return;
            }
            controller.onOpen = () =>
            {
                doSweeping(sender, stage, tms, () =>
                {
                    // The box animation is destroyed only once the sweep reply arrives, success or
                    // error.
                    GameObject.Destroy(Anim);
                });
            };
            Util.SetActiveSafe(panel, false);
        }));

        // Cancelling hides the popup, brings the panel back and pauses the tween so its completion
        // callback does not fire and no sweep is sent.
        Util.OnClick(panel.Find("box/btn"), (go) =>
        {
            Util.SetActiveSafe(panel, false);
            this.transform.localPosition = oriPosition;
            mytween.Pause();
        }, false);
    }

    /// <summary>
    /// Waits 0.2 seconds, then shows the box and plays it.
    /// </summary>
    private IEnumerator delayOpen(OpenBoxController box)
    {
        yield return new WaitForSeconds(0.2f);

        box.gameObject.SetActive(true);
        box.Play();
    }

    private void SweepResult(PveSweepingResponce obj, int count)
    {
        Transform btnText = this.transform.Find("yellow_window/btn_5");
        // The panel is hidden and put back at its saved position before the result window opens
        // under the same parent.
        this.gameObject.SetActive(false);
        transform.localPosition = oriPosition;

        // These two objects are set from lefttms as it is before the subtraction below.
        btnText.gameObject.SetActive(_responce.lefttms == 0);
        this.transform.Find("yellow_window/info/Label_3").gameObject.SetActive(_responce.lefttms == 0);


        Debug.LogFormat("{0} - {1} = {2}", _responce.lefttms, count, _responce.lefttms - count);
        // The attempt count is lowered in the shared response: 3 attempts with a sweep count of 3
        // leaves 0.
        _responce.lefttms = _responce.lefttms - count;

        

        var miniphone = NGUITools.AddChild(this.transform.parent.gameObject, ResLoader.Load("c/UI_SweepResult") as GameObject);
        miniphone.GetComponent<SweepResultPaenl>().reload(obj);
    }

    void Start()
    {
        // btn_4 and btn_2 get a Guider component once, when the object starts.
        transform.Find("yellow_window/btn_4").gameObject.AddComponent<Guider>();
        transform.Find("yellow_window/btn_2").gameObject.AddComponent<Guider>();
    }

    void OnEnable()
    {
        // The glow on btn_2 appears one second after each enable.
        this.StartCoroutine(ShowGlowBtn(1));
        // The delegate is kept in a field so that OnDisable can unregister the same instance that
        // was registered here.
        callbackforGuide = (param) =>
        {
        };
        EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callbackforGuide);

        team = PlayerData.Instance.GetTeam(1);
        // The friend-support guide runs when its check value is 0 or less, no soft guide is active
        // and the player has at least one friend.
        bool skip = HelixSingleton<GuideChecker>.Instance.Get(GuideType.FriendSupport) <= 0;
        if (skip && !GuideManager.Instance.softGuideing && PlayerData.Instance.Info.friendinfo.friends.Count > 0)
        {
            GuideManager.Instance.RunConditionStep(GuideType.FriendSupport, false);
        }
    }

    void OnDisable()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callbackforGuide);
    }

    IEnumerator ShowGlowBtn(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.transform.Find("yellow_window/btn_2/Normal/Sprite/Glow").gameObject.SetActive(true);
    }

    private System.Action<object[]> callbackforGuide;

    /// <summary>
    /// Sends team slot 1 to the server as hero ids joined by underscores; for ids 11, 22 and 35 the
    /// value is "11_22_35", after the trailing underscore is cut. An empty team sends nothing.
    /// </summary>
    private void saveFormation()
    {
        string heroids = string.Empty;
        var teamTo = new List<int>();
        if (team.members.Count > 0)
        {
            team.members.ForEach(card =>
                {
                    heroids += (card.hero.heroid + "_");
                    teamTo.Add(card.hero.heroid);
                });
            heroids = heroids.Substring(0, heroids.Length - 1);
        }
        if (heroids.Length == 0)
        {
            return;
        }
        this.StartCoroutine(ServerCommand.create(Command.FormationSave, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue<string>("heroids", heroids)
                .addPostValue<string>("sn", "1")
                .addPostValue<string>("guideid", GuideManager.Instance.PostID())
                .addPostValue<string>("guidetype", GuideManager.Instance.PostID().Length > 0 ? StringEnum.Name(GuideType.Main) : string.Empty)
                .send<FormationSaveResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        // Local state changes only on a success code: the team is rebuilt from the
                        // sent ids, slot 1 is stored in PlayerData and the Guide_Ended event is
                        // raised.
                        this.team = new Team(0, teamTo, false);
                        PlayerData.Instance.SaveTeam(1, teamTo);
                        EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
                    }
                })
                );
    }

    /// <summary>
    /// Draws up to four team slots and hides the rest; with two members, slots 0 and 1 show heroes
    /// and slots 2 and 3 are off.
    /// </summary>
    private void updateTeam(Team team)
    {
        for (int i = 0; i < 4; i++)
        {
            Transform slot = this.transform.Find("yellow_window/Team/box/grid/" + i);
            slot.gameObject.SetActive(i < team.Count);
            if (i < team.Count)
            {
                slot.Find("lv").GetComponent<UILabel>().text = StrUtil.GetText("str_10468", team[i].level);
                slot.Find("type").GetComponent<UISprite>().spriteName = "F" + team[i].classId;
                slot.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(team[i].color);
                string headPath = Util.GetSkinPathWithId(int.Parse(team[i].hero.card_key), team[i].hero.skin_id, SkinType.Head);
                Util.DoTexture(slot.Find("icon"), headPath);
                slot.Find("Star").GetComponent<StarLayer>().star = team[i].star;
            }
        }
        // This label under base slot 3 is shown while the player is below level 8.
        this.transform.Find("yellow_window/Team/box/base/3/Label").gameObject.SetActive(PlayerData.Instance.level < 8);

        var heroIds = new List<int>();
        team.members.ForEach(one =>
            {
                heroIds.Add(one.hero.heroid);
            });
        // Each redraw also writes the team's hero ids back to slot 1 in PlayerData.
        PlayerData.Instance.SaveTeam(1, heroIds);
    }

    public void onTeamPrev()
    {
    }

    public void onTeamNext()
    {
    }

    /// <summary>
    /// The formation panel is a child named UI_Formation, created from a prefab on first access;
    /// Awake's first access creates it, so later calls all reach one instance.
    /// </summary>
    private FormationPanel formation
    {
        get
        {
            Transform trans = this.transform.Find("UI_Formation");
            if (trans == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject, ResLoader.Load("c/UI_Formation") as GameObject);
                go.name = "UI_Formation";
                trans = go.transform;
            }
            return trans.GetComponent<FormationPanel>();
        }
    }

    void Awake()
    {
        // A card from the friend list goes to the separate support slot; any other card means the
        // own team changed, so the team slots are redrawn.
        this.formation.addMember += (card) =>
        {
            if (formation.friendsSupportCards.Contains(card))
            {
                Transform trans = Util.FindSafe(this.transform, "yellow_window/Team/support");
                if (trans == null)
                {
                    return;
                }

                trans.gameObject.SetActive(true);
                string headPath = Util.GetSkinPathWithId(int.Parse(card.hero.card_key), card.hero.skin_id, SkinType.Head);
                Util.DoTexture(trans.Find("icon"), headPath);
                trans.Find("lv").GetComponent<UILabel>().text = StrUtil.GetText("str_10468", card.level);
                trans.Find("type").GetComponent<UISprite>().spriteName = "F" + card.classId;
                trans.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(card.color);
                trans.Find("Star").GetComponent<StarLayer>().star = card.star;
            }
            else
            {
                updateTeam(team);
            }

            Debug.Log("+");
        };
        this.formation.removeMember += (card) =>
        {
            if (formation.friendsSupportCards.Contains(card))
            {
                Transform trans = Util.FindSafe(this.transform, "yellow_window/Team/support");
                Util.SetActiveSafe(trans, false);
            }
            else
            {
                updateTeam(team);
            }

            Debug.Log("-");
        };
        // Saving sends the team to the server and closes the formation panel.
        this.formation.saveMember += () =>
        {
            Debug.Log("save");
            saveFormation();
            toggleTeam(false);
        };

        // With bvisable true the panel records which buttons, map tabs and map arrow are active
        // and hides them; with false it shows those same objects again. The list holds the state
        // between the two calls, so a false call with no earlier true call only shows the back
        // button.
        this.formation.startEnd += (bvisable) =>
        {
            if (lastBtns == null) 
            {
                lastBtns = new List<Transform>();
            }

            if (bvisable)
            {
                Transform btnTransform1 = this.transform.Find("yellow_window/btn_1");
                Transform btnTransform2 = this.transform.Find("yellow_window/btn_2");
                Transform btnTransform3 = this.transform.Find("yellow_window/btn_3"); 
                Transform btnTransform4 = this.transform.Find("yellow_window/btn_4");

                Transform btnTransform5 = this.transform.Find("yellow_window/btn_5");

                Transform btnTransform6 = this.transform.Find("yellow_window/info/Label_3");

                MapPanel mapPanel = this.transform.GetComponentInParent<MapPanel>();

                Transform transTaps = null, transArrow = null;
                if(mapPanel != null)
                {
                    transTaps = mapPanel.transform.Find("Panel/TopLeft/Taps");
                    transArrow = mapPanel.transform.Find("Panel/arrow");
                }
                
                lastBtns.Clear();
                if (btnTransform1.gameObject.activeInHierarchy)
                {
                    lastBtns.Add(btnTransform1);
                }
                if (btnTransform2.gameObject.activeInHierarchy)
                {
                    lastBtns.Add(btnTransform2);
                }
                if (btnTransform3.gameObject.activeInHierarchy)
                {
                    lastBtns.Add(btnTransform3);
                }
                if (btnTransform4.gameObject.activeInHierarchy)
                {
                    lastBtns.Add(btnTransform4);
                }
                if (btnTransform5.gameObject.activeInHierarchy)
                {
                    lastBtns.Add(btnTransform5);
                }
                if (btnTransform6.gameObject.activeInHierarchy)
                {
                    lastBtns.Add(btnTransform6);
                }
                if(transTaps != null && transTaps.gameObject.activeInHierarchy)
                {
                    lastBtns.Add(transTaps);
                }
                if(transArrow != null && transArrow.gameObject.activeInHierarchy)
                {
                    lastBtns.Add(transArrow);
                }
            }

            lastBtns.ForEach(one =>
                {
                    one.gameObject.SetActive(!bvisable);
                }
            );

            this.transform.Find("TopLeft/btnBack").gameObject.SetActive(!bvisable);
        };
    }

    /// <summary>
    /// Loads the current team and today's used friend heroes into the formation panel, then shows
    /// it.
    /// </summary>
    public void OnChangeTeam()
    {
        formation.setTeam(team, false, PlayerData.Instance.friendinfo.today_used_heroid);
        toggleTeam(true);
    }

    /// <summary>
    /// Objects hidden by the formation panel's startEnd event, kept so the matching hide event can
    /// show them again.
    /// </summary>
    private List<Transform> lastBtns;

    private UnityEngine.Vector3 oriPosition;
    /// <summary>
    /// Captain cards of all friends, rebuilt by reload and given to the formation panel as support
    /// choices.
    /// </summary>
    private List<HeroCard> friendHeros = new List<HeroCard>();
    private Team team;
    /// <summary>
    /// One-member team holding the chosen friend supporter; onChallengeStage and readyBattle read
    /// its first member.
    /// </summary>
    private Team friendTeam;

    void toggleTeam(bool on)
    {
        formation.gameObject.SetActive(on);
    }

    /// <summary>
    /// Hides the given object and shows its sibling PopupWindow_Sweep.
    /// </summary>
    public void onMopupStage(GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.parent.Find("PopupWindow_Sweep").gameObject.SetActive(true);
    }

    /// <summary>
    /// Maps a stage type (the callers pass type_id) to a daily progress kind and adds num: 1 main,
    /// 2 rank, 3 equip; any other value adds nothing.
    /// </summary>
    private void doComplete(int stageid, int num = 1)
    {
        switch(stageid)
        {
        case 1: DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.STAGE_MAIN_WIN, num);
            break;
        case 2: DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.STAGE_RANK_WIN, num);
            break;
        case 3: DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.STAGE_EQUIP_WIN, num);
            break;
        }
    }

    /// <summary>
    /// Starts the PvE battle with the server's random seed; for type 1 stages a voice clip plays
    /// first, and a win adds one to daily progress.
    /// </summary>
    IEnumerator readyBattle(int seed)
    {
        if (stage.info.type_id == 1)
        {
            EventAudioListener.Instance.PlayOneShotWithPath("se/voice/jp/story/arun_043b");
        }

        // Waiting zero seconds still defers the rest of the coroutine to a later frame.
        yield return new WaitForSeconds(0f);
        HeroCard friendHero = null;
        if (friendTeam.members != null && friendTeam.members.Count > 0)
        {
            friendHero = friendTeam.members[0];
        }
        BattleSceneController.createBattle(stage, friendHero, seed, BattleType.PVE, delegate(bool win, string report)
            {
                BattleSceneController.Instance.BattleEnd(win);

                if (win)
                {
                    doComplete(stage.info.type_id);
                }
            });
    }

    /// <summary>
    /// Checks run in order: a team exists, it has members, attempts remain and energy covers the
    /// stage cost; the first failure shows a tip and stops.
    /// </summary>
    public void onChallengeStage(GameObject obj)
    {
        if (team == null)
            return;
        if (team.Count <= 0)
        {
            Util.Tip(StrUtil.GetText("str_10183"));
            return;
        }
        if (_responce.lefttms <= 0)
        {
            Util.Tip(StrUtil.GetText("str_10184"));
            return;
        }
        if (PlayerData.Instance.energy < stage.info.ap)
        {
            Util.Tip(StrUtil.GetText("str_10185"));
            return;
        }

        // Asks the server to start the fight; a normal run leaves for the battle scene, while
        // quick battle at once reports a three-star win with zero pass time.
        System.Action startFight = () =>
        {
            this.StartCoroutine(ServerCommand.create(Command.PveFighting, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue<int>("mapid", stage.info.map_id)
            .addPostValue<int>("type", stage.info.type_id)
            .addPostValue<int>("stageid", stage.info.stage_id)
            .addPostValue<int>("formationsn", 1)
            .send<PveFightingResponce>((code, o) =>
            {
                if (code == 0)
                {
                    MapPanel mapController = GameObject.FindObjectOfType<MapPanel>();
                    if (!mapController.QuickBattle)
                    {
                        if (!GuideManager.Instance.guideing)
                        {
                            HelixSingleton<SceneMgr>.Instance.Save();
                        }
                        PlayerData.Instance.currentStage = stage;
                        // Disabling the pressed button's collider stops a second click from
                        // starting another battle while the scene loads.
                        obj.GetComponent<BoxCollider>().enabled = false;

                        this.StartCoroutine(readyBattle(o.random_number));
                    }
                    else
                    {
                        this.StartCoroutine(ServerCommand.create(Command.PveFightingresult, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                                    .addPostValue<int>("mapid", stage.info.map_id)
                                    .addPostValue<int>("type", stage.info.type_id)
                                    .addPostValue<int>("stageid", stage.info.stage_id)
                                    .addPostValue<int>("passtime", 0)
                                    .addPostValue<int>("result", 1)
                                    .addPostValue<int>("star", 3)
                                    .addPostValue<string>("guideid", GuideManager.Instance.PostID())
                                    .addPostValue<string>("guidetype", GuideManager.Instance.PostID().Length > 0 ? StringEnum.Name(GuideType.Main) : string.Empty)
                                    .send<PveFightingresultResponce>((c, oo) =>
                                        {
                                            if (c == 0)
                                            {
                                                PlayerData.Instance.currentStage = stage;
                                                PlayerData.Instance.FightStage(stage.info.map_id, stage.info.type_id, stage.info.stage_id, 3);
                                                // currentStage is read again after FightStage, so
                                                // the map jump goes to whichever stage FightStage
                                                // left there.
                                                StageInfo nextStage = PlayerData.Instance.currentStage;
                                                mapController.GoMap(nextStage.info.map_id, nextStage.info.type_id);
                                                Destroy(this.gameObject);
                                            }
                                        })
                                    );
                    }
                }
            })
            );
        };

        // When a friend supporter is chosen, the server must accept it first; the reply updates
        // today's used friend heroes and only then starts the fight, and an error code stops here.
        if (friendTeam.members.Count > 0)
        {
            this.StartCoroutine(ServerCommand.create(Command.FriendUsefriendcaptain, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue<int>("heroid", friendTeam.members[0].hero.heroid)
                .send<FriendUsefriendcaptainResponce>((code, o) =>
                {
                    if (code == 0)
                    {
                        PlayerData.Instance.friendinfo.today_used_heroid = o.today_used_heroid;
                        startFight();
                    }
                }, null)
                );
        }
        else
        {
            startFight();
        }
    }
}
