/*
 * Shows a leaderboard for one stage: Init fetches the top five entries from the server, then OnTab
 * fills a recycled list for whichever of the two tabs is selected. Tab "1" lists ce_ranks and the
 * other tab lists tm_ranks from the same response, so switching tabs sends no new request.
 * Clicking a row opens a popup with that player's details and up to four heroes. The stage and the
 * response are kept in fields, and OnTab does nothing until Init has set both.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;
using System;
using Data;

public class MapRankPanel : MonoBehaviour {
    Data.TuituStageinfo stage;
    PveRankResponce data;
    GameObject tab1;

    void Awake()
    {
        // tab1 is cached here so that toggle1 and the reply handler in Init can reach the first
        // tab.
        tab1 = transform.Find("Taps/1").gameObject;
    }

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnBack()
    {
        Destroy(gameObject);
    }

    public void Init(Data.TuituStageinfo _stage)
    {
        Util.Text(transform.Find("TitleLabel"), _stage.stage_name);
        stage = _stage;

        // Asks for the top five entries (rank_count 5) of this map, type and stage; one reply
        // carries both ranking lists.
        StartCoroutine(ServerCommand.create(Command.PveRank, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
          .addPostValue("mapid",_stage.map_id)
          .addPostValue("type", _stage.type_id)
          .addPostValue("stageid",_stage.stage_id)
          .addPostValue("rank_count",5)
          .send<PveRankResponce>(
            (code, obj) =>
            {
                // Only a zero code stores the response; on any other code data stays null and both
                // tabs stay empty. The toggles are set by hand and OnTab is called directly, so
                // the first tab is drawn as soon as data arrives.
                if (code == 0)
                {
                    data = obj;
                    toggle1.value = true;
                    toggle2.value = false;
                    OnTab(tab1);
                }
            }
            ));
    }

    string rank2Sp(int rank)
    {
        switch (rank)
        {
            case 1:
                return "1st";
            case 2:
                return "2nd";
            case 3:
                return "3rd";
            default:
                return string.Empty;
        }
    }

    public void OnTab(GameObject go)
    {
        // Each guard makes the call a no-op: before Init or its reply (stage or data null), for an
        // object without a UIToggle, and for a toggle that is off, so only a call for the selected
        // tab redraws the list.
        if (stage == null)
        {
            return;
        }

        if (go == null)
        {
            return;
        }

        var toggle = go.GetComponent<UIToggle>();
        if (toggle == null)
        {
            return;
        }

        if (!toggle.value)
        {
            return;
        }

        if (data == null)
        {
            return;
        }
        Debug.Log(go.name+":"+toggle.value);

        bool isCeRank = go.name == "1";
        List<CommandDataObjects.PveRankOne> list = isCeRank ? data.ce_ranks : data.tm_ranks;
        // The bottom text depends on the tab; the second tab's text gets stage.rec_lv plus five,
        // e.g. rec_lv 30 gives 35.
        Util.Text(transform.Find("BottomLabel"), isCeRank ? StrUtil.GetText("str_10440") : StrUtil.GetText("str_10451", stage.rec_lv + 5));

        // The wrap is sized to the list, and its item callback is replaced on each tab switch so
        // rows read the current tab's list.
        wrap.ResetIndex(list.Count);
        wrap.onInitializeItem = (item, i, r) =>
        {
            PveRankOne one = null;

            // The row position is taken as -r, so r is expected to be zero or negative; positions
            // outside the list leave one null and the row is hidden.
            if (-r < list.Count && -r >= 0)
            {
                one = list[-r];
            }
            Transform box = item.transform;
            // _i is the one-based rank shown: -r of 0 gives rank 1.
            int _i = -r + 1;
            if (box == null)
            {
                return;
            }

            Util.SetActiveSafe(box, one != null);
            if (one != null)
            {
                Util.Text(box.Find("name"), one.playername);
                Util.Text(box.Find("lv"), StrUtil.GetText("str_10468", one.lv));
                Util.Text(box.Find("bp/label"), isCeRank? StrUtil.GetText("str_30171") : StrUtil.GetText("通关时间："));
                Util.Text(box.Find("bp"), isCeRank ? one.rank_formation_ce+string.Empty : one.passtm + StrUtil.GetText("秒"));
                   
                // Ranks 1 to 3 show the sprite from rank2Sp instead of a number; from rank 4 the
                // number label shows and the icon is hidden, so rank2Sp's empty result is never
                // seen.
                Util.SetActiveSafe(box.Find("label"), _i>3);
                Util.SetActiveSafe(box.Find("icon"), _i <= 3);
                Util.SpriteName(box.Find("icon"), rank2Sp(_i));
                Util.Text(box.Find("label"), _i);
                Util.OnClick(box, o =>
                {

                    // The popup's dismiss handler is registered again on each row click, and the
                    // popup is filled before it is shown.
                    Transform pop = transform.Find("PopopPanel");
                    Util.OnClick(pop.Find("black"), g =>
                    {
                        Util.SetActiveSafe(pop, false);
                    }, false);

                    Transform info = pop.Find("Team");
                    Util.Text(info.Find("Name"), one.playername);
                    Util.SetActiveSafe(info.Find("0/type"), false);
                    Util.DoSkin(info.Find("0/icon"), one.iconid, SkinType.Head);
                    Util.Text(info.Find("info/label_1"), one.lv);
                    Util.Text(info.Find("info/label_2"), one.passtm + StrUtil.GetText("秒"));
                    Util.Text(info.Find("info/label_3"), getTime(TimeManager.Timestamp2DateTime(one.createtm + string.Empty).ToString()));
                    Util.Text(info.Find("info/label_4"), one.rank_formation_ce);
                   
                    Util.SetActiveSafe(pop, true);

                    // Hero slots are children named "1" to "4"; slot k shows rank_formation[k],
                    // and slots past the formation's length are hidden, e.g. two heroes hide slots
                    // 3 and 4. Missing slot objects are skipped.
                    for (int k = 0; k < 4; k++)
                    {
                        Transform heroBox = info.Find((k + 1) + string.Empty);
                        if (heroBox == null)
                        {
                            continue;
                        }

                        OneRankHero heroOne = null;
                        heroOne = k >= one.rank_formation.Count ? null : one.rank_formation[k];

                        Util.SetActiveSafe(heroBox, heroOne != null);
                        if (heroOne != null)
                        {
                            // card_key goes through int.Parse, which throws on a non-numeric key;
                            // if Card.create returns null the slot stays active but is not
                            // refreshed.
                            Card card = Card.create(int.Parse(heroOne.card_key));
                            if (card != null)
                            {
                                Util.DoSkin(heroBox.Find("icon"), heroOne.card_key,  SkinType.Head);
                                Util.SpriteName(heroBox.Find("box"), Util.Color2Circle(card.color_id));
                                Util.Text(heroBox.Find("lv"), StrUtil.GetText("str_10468", heroOne.lv));
                                Util.SpriteName(heroBox.Find("type"), "F" + card.class_type);
                                StarLayer starOb = heroBox.GetComponentInChildren<StarLayer>();
                                if (starOb != null && starOb.star <= 10)
                                {
                                    starOb.star = heroOne.star;
                                }

                            }
                            
                        }

                    }
                     
                }, false);
            }
        };
        wrap.UpdateAllItem();
        wrap.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Gives "MM/dd" when the day of the month differs from today's and "HH:mm" when it matches;
    /// e.g. 14:30 on the 5th reads "14:30" while today is also the 5th.
    /// </summary>
    public string getTime(string past)
    {
        
        DateTime pastTime = DateTime.Parse(past);
        DateTime now = DateTime.Now;
        if (pastTime.Day != now.Day)
        {
            return pastTime.ToString("MM/dd");
        }
        return pastTime.ToString("HH:mm");
    }

    /// <summary>
    /// Each of these looks its component up again on every access instead of caching it.
    /// </summary>
    UIToggle toggle1 { get { return tab1.GetComponent<UIToggle>(); } }
    UIToggle toggle2 { get { return transform.Find("Taps/2").GetComponent<UIToggle>(); } }
    MyWrapContent wrap { get { return Util.GetComponetSafe<MyWrapContent>(transform.Find("scroll/WrapContent")); } }
    UIScrollView scroll { get { return Util.GetComponetSafe<UIScrollView>(transform.Find("scroll")); } }
}
