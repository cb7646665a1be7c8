/*
 * Drives a supply-box activity panel with two art variants, chosen by whether the activity is the
 * spring red-packet type. Show stores the activity, switches the art and button label, fills the
 * time and description text, then builds the progress bar and the open button. The panel reads
 * progress from the activity cast to AwardBoxAvt. Clicking the button sends one of two server
 * requests, picked by the same type check. On success the reward is credited to PlayerData,
 * details are requested for any new heroes, and the callback passes the result to DrawItemPanel
 * and redraws the panel.
 */
using CommandDataObjects;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 活动面板 - 物资补给 - 新服版
/// </summary>
public class HldPatternAwardBox : HldPattern
{
    /// <summary>
    /// Set in Show and read later by getEffectType and GetAwardSpring, so Show must run before
    /// either of them is used.
    /// </summary>
    GameActivity gameActivity;
    /// <summary>
    /// Hidden as soon as a draw result arrives and shown again only through the callback handed to
    /// DrawItemPanel.Init.
    /// </summary>
    public Transform SearchBtnEff;

    Transform picParent;//礼物图片的父类
    Transform bgTitleParent;//标题背景图片的父类
    Transform boxIconParent;//礼物盒子图标的父类
    /// <summary>
    /// Replaced by the hero list of the latest successful box response in both request methods.
    /// </summary>
    List<PveGetHero> herolist = new List<PveGetHero>();//抽中的所有的武将
    void Start()
    {

    }

    void Update()
    {

    }

    public override void Show(GameActivity gameActivity, bool rePos = false)
    {
        this.gameActivity = gameActivity;

        selectUI(gameActivity.type);
        updateText(transform, gameActivity.GetTimeContent(), StrUtil.GetText(gameActivity.content));
        updatePanel(gameActivity);

        if (rePos)
            Reposition();
    }

    public override void Reposition()
    {

    }

    #region 按钮
    /// <summary>
    /// 选择对应的页面
    /// </summary>
    /// <param name="type">活动的类型</param>
    private void selectUI(ACTIVITY_TYPE type)
    {
        // The lookups are repeated on every Show; if any of the three parents is missing, the art
        // and the button label stay as they were.
        picParent = this.transform.Find("pic");
        bgTitleParent = this.transform.Find("bg/tx_bgTitle");
        boxIconParent = this.transform.Find("boxIcon");

        if (picParent == null || bgTitleParent == null || boxIconParent == null)
            return;

        // Variant index is 2 for the spring red-packet activity and 1 for every other type; for
        // example type Spring_RedPacket activates pic_2, tx_bgTitle_2 and boxIcon_2 and the second
        // label.
        int temp = 1;
        if (type == ACTIVITY_TYPE.Spring_RedPacket)
            temp = 2;

        // All children are hidden first so that only the chosen variant stays visible under each
        // parent.
        NGUITools.SetActiveChildren(picParent.gameObject, false);
        Util.SetActiveSafe(Util.FindSafe(picParent, "pic_" + temp), true);

        NGUITools.SetActiveChildren(bgTitleParent.gameObject, false);
        Util.SetActiveSafe(Util.FindSafe(bgTitleParent, "tx_bgTitle_" + temp), true);

        NGUITools.SetActiveChildren(boxIconParent.gameObject, false);
        Util.SetActiveSafe(Util.FindSafe(boxIconParent, "boxIcon_" + temp), true);

        Util.Text(transform.Find("btn_search/Label"), temp == 1 ? StrUtil.GetText("寻宝") : StrUtil.GetText("开启"));
    }

    //获取类型id
    private int getEffectType(int itemId)
    {
        // Looks the item up in the box table that matches the activity type; -1 comes back when
        // that table has no entry for the id.
        int typeId = -1;
        if (gameActivity.type == ACTIVITY_TYPE.Spring_RedPacket)
        {
            Data.Festival2017Box box = Data.Festival2017Box.create(itemId);
            if (box != null)
                typeId = box.type_id;
        }
        else
        {
            Data.MaxLevelBox box = Data.MaxLevelBox.create(itemId);
            if (box != null)
                typeId = box.type_id;
        }

        return typeId;
    }
    #endregion

    #region 更新界面
    private void updatePanel(GameActivity gameActivity)
    {
        //UI
        Transform panel = this.transform;
        // Direct cast, so an activity of any other class throws here instead of showing the panel.
        AwardBoxAvt avt = (AwardBoxAvt)gameActivity;

        //消耗数
        int consume = avt.expInfo.consume;

        //当前进度
        int alreadyGet = avt.GetTaskProgress(0, 0);

        //进度条
        UISlider slider = panel.Find("Progress Bar").GetComponetSafe<UISlider>();
        if (slider == null)
            return;
        // Fill is current progress over cost, e.g. 3 collected of a cost of 5 gives 0.6; the ratio
        // is passed as computed, without clamping.
        slider.value = (float)alreadyGet / (float)consume;

        //进度条数
        if (avt.CanGet(0, 0))
        {
            // When the box can be opened the count is shown plain and the bar effect is on;
            // otherwise the current progress is wrapped in an NGUI colour tag and the effect is
            // hidden.
            Util.Text(panel.Find("num"), alreadyGet + "/" + consume);
            Util.SetActiveSafe(slider.transform.Find("eff"), true);
        }
        else
        {
            Util.Text(panel.Find("num"), "[A92B03FF]" + alreadyGet + "/[-]" + consume);
            Util.SetActiveSafe(slider.transform.Find("eff"), false);
        }

        //开启按钮
        Transform btnSerachTs = panel.Find("btn_search");

        // The open button is visible only while the box can be opened.
        Util.SetActiveSafe(btnSerachTs, avt.CanGet(0, 0));
        // The handler captures this call's activity and button; after each successful draw it
        // calls updatePanel again, so progress and button state are re-read from the activity.
        Util.OnClick(btnSerachTs, delegate (GameObject go) 
        {
            //DrawItemPanel 节点
            var drawItemPanel = DrawItemPanel.Get(gameObject);
            // Nothing happens if no DrawItemPanel can be found from this object.
            if (drawItemPanel == null)
                return;

            if (gameActivity.type == ACTIVITY_TYPE.Spring_RedPacket)
            {
                GetAwardSpring(gameActivity.id,
                    objs =>
                    {
                        // objs[0] is the parsed response handed over by the request method's
                        // clientDo; the as cast gives null for any other type.
                        var resp = objs[0] as SpringGetboxResponce;
                        // DrawItemPanel gets the tasks, the button and a callback that re-shows
                        // the search effect; the effect is hidden right after, so it stays off
                        // until that callback runs.
                        drawItemPanel.Init(DrawItemPanel.DrawAwardBoxType.SpringAwardBoxAvt, gameActivity.tasks, btnSerachTs, () => 
                        {
                            Util.SetActiveSafe(SearchBtnEff, true);
                        });
                        drawItemPanel.UpdatePopAward(resp.section);
                        updatePanel(gameActivity);
                        Util.SetActiveSafe(SearchBtnEff, false);
                    },
                    null, btnSerachTs);
            }
            else
            {
                // Same flow as the spring branch, with the other request and response type.
                _GetAward(gameActivity.id,
                    objs =>
                    {
                        var resp = objs[0] as OverflowGetboxResponce;
                        drawItemPanel.Init(DrawItemPanel.DrawAwardBoxType.AwardBoxAvt, gameActivity.tasks, btnSerachTs, () =>
                        {
                            Util.SetActiveSafe(SearchBtnEff, true);
                        });
                        drawItemPanel.UpdatePopAward(resp.section);
                        updatePanel(gameActivity);
                        Util.SetActiveSafe(SearchBtnEff, false);
                    },
                    null, btnSerachTs);
            }
        });
    }
    #endregion

    //领取奖励
    private void _GetAward(int id, ClientDoHandler clientDo = null, ClientDoHandler failDo = null, Transform btnTs = null)
    {
        StartCoroutine(ServerCommand.create(Command.OverflowGetbox, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<OverflowGetboxResponce>(
            (code, obj) =>
            {
                // Code 0 is treated as success: the three currencies are added and the equipment,
                // item and hero lists are added to the player's loot before any callback runs.
                if (code == 0)
                {
                    PlayerData.Instance.badge += obj.badge;
                    PlayerData.Instance.coin += obj.coin;
                    PlayerData.Instance.sulaCoin += obj.sula_coin;
                    PlayerData.Instance.addLoot(obj.eqplist);
                    PlayerData.Instance.addLoot(obj.itemlist);
                    PlayerData.Instance.addLoot(obj.herolist);

                    //新增武将
                    herolist = obj.herolist;

                    // Builds a comma-separated list of positive hero ids, e.g. ids 12, 0 and 40
                    // give "12,40" once the trailing comma is cut; entries with id 0 or less are
                    // left out.
                    string heroids = string.Empty;
                    foreach (var one in obj.herolist)
                    {
                        if (one.heroid > 0)
                            heroids += one.heroid + ",";
                    }

                    // Hero details are requested only when at least one id was collected, and
                    // SetHeroAll receives the heroes from that reply.
                    if (heroids != string.Empty)
                    {
                        heroids = heroids.Substring(0, heroids.Length - 1);
                        getHeroInfo(heroids, ones =>
                        {
                            var herosInfoObj = ones[0] as HeroOneInfoResponce;
                            PlayerData.Instance.SetHeroAll(herosInfoObj.heros, true);
                        });
                    }

                    if (clientDo != null)
                        clientDo(obj);
                }
                else
                {
                    // On a non-zero code the response goes to failDo; the click handler passes
                    // null here.
                    if (failDo != null)
                        failDo(obj);
                }
            }, btnTs));
    }

    //领取春节宝箱
    private void GetAwardSpring(int id, ClientDoHandler clientDo = null, ClientDoHandler failDo = null, Transform btnTs = null)
    {
        // Same steps as _GetAward with the spring request, plus a local deduction of the spent
        // spring coins.
        StartCoroutine(ServerCommand.create(Command.SpringGetbox, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<SpringGetboxResponce>(
            (code, obj) =>
            {
                if (code == 0)
                {
                    PlayerData.Instance.badge += obj.badge;
                    PlayerData.Instance.coin += obj.coin;
                    PlayerData.Instance.sulaCoin += obj.sula_coin;
                    PlayerData.Instance.addLoot(obj.eqplist);
                    PlayerData.Instance.addLoot(obj.itemlist);
                    PlayerData.Instance.addLoot(obj.herolist);

                    //消耗春袋
                    {
                        // The cost is removed as one spring-coin item whose count is the
                        // activity's consume value; this reads gameActivity, so Show must have
                        // run.
                        var costItem = new ItemOne();
                        costItem.item_key = Util.ResItemID(ResType.SpringCoin).ToString();
                        costItem.item_num = (gameActivity as AwardBoxAvt).expInfo.consume;
                        costItem.item_type = 3;
                            
                        //移除
                        PlayerData.Instance.removeLoot(new List<ItemOne>() { costItem });
                    }

                    //新增武将
                    herolist = obj.herolist;

                    string heroids = string.Empty;
                    foreach (var one in obj.herolist)
                    {
                        if (one.heroid > 0)
                            heroids += one.heroid + ",";
                    }

                    if (heroids != string.Empty)
                    {
                        heroids = heroids.Substring(0, heroids.Length - 1);
                        getHeroInfo(heroids, ones =>
                        {
                            var herosInfoObj = ones[0] as HeroOneInfoResponce;
                            PlayerData.Instance.SetHeroAll(herosInfoObj.heros, true);
                        });
                    }

                    if (clientDo != null)
                        clientDo(obj);
                }
                else
                {
                    if (failDo != null)
                        failDo(obj);
                }
            }, btnTs));
    }
}
