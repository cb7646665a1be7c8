/*
 * Abstract base for the pattern panels that HldMain places in its right container. Subclasses
 * implement Show and Reposition, while the base supplies UI helpers and server requests. The
 * helpers fit a collider to its widgets one frame later, fill labels, load the sibling banner,
 * switch a reward box among its status children (optionally after a Spine opening animation) and
 * lay out an award tip. The request methods post a command and, on code 0, write results into
 * GameActivityFactory and PlayerData before calling the caller's handler. GetAward chains further
 * requests and raises Avtivity_Get so HldMain refreshes. HldExtensions offers the player-reward
 * request to any MonoBehaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public abstract class HldPattern : MonoBehaviour
{
    /// <summary>
    /// Holds the End handler from the most recent animated call on any box. Per-skeleton handlers
    /// live in aniEndDelegates, keyed by AnimationState, so each box removes only its own previous
    /// handler.
    /// </summary>
    public Spine.AnimationState.StartEndDelegate lastAniEndDelegate;
    private Dictionary<Spine.AnimationState, Spine.AnimationState.StartEndDelegate> aniEndDelegates = new Dictionary<Spine.AnimationState, Spine.AnimationState.StartEndDelegate>();
    public delegate void ClientDoHandler(params object[] param);

    public abstract void Show(GameActivity gameActivity, bool rePos = false);
    public abstract void Reposition();

    #region
    public void updateBoxSize(Transform boxTs)
    {
        // A coroutine cannot start on an inactive object, so the resize is skipped entirely in
        // that case.
        if (!gameObject.activeInHierarchy) return;
        StartCoroutine(late(()=> {
            // Checked again inside the coroutine because the transform may be destroyed during the
            // wait.
            if (boxTs == null) return;
            // The bounds are relative to boxTs, so the collider's local center and size match its
            // widgets. Without a BoxCollider nothing changes.
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(boxTs);
            BoxCollider bc = boxTs.GetComponent<BoxCollider>();
            if (bc != null) {
                bc.center = b.center;
                bc.size = b.size;
            }
        }));
    }

    public virtual void updateText(Transform parent, string date, string content)
    {
        if (parent == null) return;
        // Expects children named exactly "1_dateLabel" and "2_contentLabel"; a missing child is
        // handed to Util.Text as found.
        Util.Text(parent.Find("1_dateLabel"), date);
        Util.Text(parent.Find("2_contentLabel"), content);
    }

    public virtual void updateBanner(string localPath, string downloadUrl)
    {
        // The banner is a sibling of this pattern under its parent container, not a child of the
        // pattern.
        Transform banner = transform.parent.Find("banner");
        if (banner == null) return;
        Util.SetActiveSafe(banner, true);
        ImageLoader.Instance.SetTexture(banner, localPath, downloadUrl);
    }

    public void updatePercentBox(Transform boxTs, ACTIVITY_TASK_STATUS status, bool playGetAni = false, UIEventListener.VoidDelegate aniEnd = null)
    {
        if (boxTs == null) return;

        Transform boxUnGet = boxTs.Find("box_unget");
        Transform boxCanGet = boxTs.Find("box_canGet");
        Transform box_aniGet = boxTs.Find("box_aniGet");
        Transform boxAlreadyGet = boxTs.Find("box_alredyGet");

        // Hides every child first, including the animation child left over from an earlier call.
        NGUITools.SetActiveChildren(boxTs.gameObject, false);

        // showStatus hides everything again before showing one child, so it also hides the
        // animation when run at its end. A status other than these three leaves all children
        // hidden.
        System.Action<ACTIVITY_TASK_STATUS> showStatus = new System.Action<ACTIVITY_TASK_STATUS>((sta) => {
            NGUITools.SetActiveChildren(boxTs.gameObject, false);
            switch (sta)
            {
                case ACTIVITY_TASK_STATUS.CANTGET:
                    Util.SetActiveSafe(boxUnGet, true);
                    break;
                case ACTIVITY_TASK_STATUS.CANGET:
                    Util.SetActiveSafe(boxCanGet, true);
                    break;
                case ACTIVITY_TASK_STATUS.ALREDYGET:
                    Util.SetActiveSafe(boxAlreadyGet, true);
                    break;
            }
        });

        // Requires a box_aniGet child with a SkeletonAnimation. "box1" plays once on track 0; when
        // End fires, aniEnd runs with a null argument and then the status child replaces the
        // animation.
        if (playGetAni)
        {
            Util.SetActiveSafe(box_aniGet, true);
            Spine.Unity.SkeletonAnimation sa = box_aniGet.GetComponent<Spine.Unity.SkeletonAnimation>();

            // The skeleton is reused across calls. Removing this skeleton's previous End handler
            // before restarting stops an earlier claim's callback from also running, so only the
            // latest aniEnd and status apply.
            Spine.AnimationState.StartEndDelegate prevAniEnd;
            if (aniEndDelegates.TryGetValue(sa.state, out prevAniEnd)) sa.state.End -= prevAniEnd;
            sa.state.SetAnimation(0, "box1", false);
            lastAniEndDelegate = new Spine.AnimationState.StartEndDelegate((Spine.AnimationState state, int trackIndex) =>
            {
                Debug.Log("打开宝箱~");
                if (aniEnd != null) aniEnd(null);
                showStatus(status);
            });
            aniEndDelegates[sa.state] = lastAniEndDelegate;
            sa.state.End += lastAniEndDelegate;
        } else
        {
            showStatus(status);
        }
    }

    public void updateItemTip(Transform itemTipTs, Transform posTs, bool state, List<List<int>> awards)
    {
        Transform bgTs = Util.FindSafe(itemTipTs, "bg");
        UISprite spriteBg = Util.GetComponetSafe<UISprite>(bgTs);
        UIGrid grid = Util.GetComponetSafe<UIGrid>(Util.FindSafe(bgTs, "grid"));
        TweenScale tween = Util.GetComponetSafe<TweenScale>(itemTipTs);
        // Does nothing unless the bg sprite, its grid and the TweenScale are all present.
        if (grid == null || spriteBg == null || tween == null) return;

        // Plays the tween forward when state is true and backward otherwise.
        tween.Play(state);

        itemTipTs.gameObject.SetActive(true);   // when play
        itemTipTs.position = posTs.position;

        // cellWidth is truncated before multiplying. For example, 80.5 with 3 awards gives 80 * 3
        // + 10 = 250.
        spriteBg.width = (int)grid.cellWidth * awards.Count + 10;

        // Children beyond awards.Count are hidden. Awards beyond the child count get no box, since
        // none are created.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Transform boxTs = grid.transform.GetChild(i);
            if (i < awards.Count)
            {
                Util.updateAwardBox(boxTs, awards[i]);
                Util.SetActiveSafe(boxTs, true);
            }
            else
            {
                Util.SetActiveSafe(boxTs, false);
            }

        }

        grid.repositionNow = true;
    }
    #endregion

    public IEnumerator late(System.Action action)
    {
        // A zero-second wait still resumes on a later frame, after the current frame's layout.
        yield return new WaitForSeconds(0f);
        if (action != null) action();
    }

    #region
    /// <summary>
    /// update to simple data
    /// </summary>
    public void getConditionSum(ClientDoHandler clientDo = null)
    {
        ServerSender.Instance.StartCoroutine(
        ServerCommand.create(CommandDataObjects.Command.ActiveGetconditionsum).
            send<CommandDataObjects.ActiveGetconditionsumResponce>((int code, CommandDataObjects.ActiveGetconditionsumResponce obj) =>
            {
                if (code == 0) {
                    GameActivityFactory.Instance.conditionSum = obj.sumlist;
                    if (clientDo != null) {
                        clientDo(obj);
                    }
                }
            })
        );
    }

    /// <summary>
    /// ids is a comma-separated list, as GetAward builds it. Non-zero codes are dropped silently.
    /// </summary>
    public void getHeroInfo(string ids, ClientDoHandler clientDo = null)
    {
        ServerSender.Instance.StartCoroutine(
        ServerCommand.create(CommandDataObjects.Command.HeroOneInfo)
            .addPostValue("heroids", ids)
            .send<CommandDataObjects.HeroOneInfoResponce>((int code, CommandDataObjects.HeroOneInfoResponce obj) =>
            {
                if (code == 0 && clientDo != null)
                {
                    clientDo(obj);
                }
            })
        );
    }

    /// <summary>
    /// On code 0 it finds the activity by type and id, replaces active_list and stores json_award
    /// as its task state.
    /// </summary>
    public void getPlayerReward(int id, int type, ClientDoHandler clientDo = null)
    {
        ServerSender.Instance.StartCoroutine(
        ServerCommand.create(CommandDataObjects.Command.ActivePlayereward).
            addPostValue<int>("id", id).
            addPostValue<int>("type", type).
            send<CommandDataObjects.ActivePlayerewardResponce>((int code, CommandDataObjects.ActivePlayerewardResponce obj) =>
            {
                if (code == 0)
                {
                    GameActivity ga = GameActivityFactory.Instance.GetGameActivity((ACTIVITY_TYPE)type, id);
                    GameActivityFactory.Instance.active_list = obj.active_list;
                    ga.taskStateStr = obj.json_award;

                    if (clientDo != null)
                    {
                        clientDo(obj);
                    }
                }
            })
        );
    }

    /// <summary>
    /// The server creates the order first. On code 0 clientDo runs with no arguments before the SDK
    /// purchase starts. Product fields come from the PurchaseFund entry for id, and the server's
    /// orderid is sent as both extension and OrderId.
    /// </summary>
    public void PayFund(int id, ClientDoHandler clientDo = null)
    {
        ServerSender.Instance.StartCoroutine(
        ServerCommand.create(CommandDataObjects.Command.ActiveSdkpayfund).
            addPostValue<int>("id", id).
            addPostValue<string>("idfa", AccountInfo.inf.idfa).
            send<CommandDataObjects.ActiveSdkpayfundResponce>((int code, CommandDataObjects.ActiveSdkpayfundResponce obj) =>
            {
                if (code == 0) {
                    if (clientDo != null) {
                        clientDo();
                    }

                    Data.PurchaseFund purchaseFund = Data.PurchaseFund.create(id);
                    SDKPayInfo info = new SDKPayInfo();
                    info.purchaseId = purchaseFund.id + "";
                    info.productId = purchaseFund.ios_id + "";
                    info.productName = StrUtil.GetText(purchaseFund.name);
                    info.productDesc = StrUtil.GetText(purchaseFund.name);
                    info.price = purchaseFund.cost + "";
                    info.coinNum = PlayerData.Instance.diamond + "";
                    info.buyNum = "1";
                    info.currency = "活动基金";
                    info.rate = "10";
                    info.playerid = PlayerData.Instance.playerID + "";
                    info.extension = obj.orderid;
                    info.server = PlayerData.Instance.serverid + "";
                    info.roleID = PlayerData.Instance.uid;
                    info.OrderId = obj.orderid;
                    info.rolelevel = PlayerData.Instance.level + "";
                    SDKManager.instance.onPurchase(info.ToJson(), 1);
                }
            })
        );
    }

    //活动领取
    public void GetAward(int type, int id, int index = 0, int param = 0, ClientDoHandler clientDo = null, ClientDoHandler failDo = null, Transform sender = null)
    {
        StartCoroutine(
        ServerCommand.create(CommandDataObjects.Command.ActiveGetaward).
            addPostValue<int>("type", type).
            addPostValue<int>("id", id).
            addPostValue<int>("index", index).
            addPostValue<int>("param", param).
            send<CommandDataObjects.ActiveGetawardResponce>((int code, CommandDataObjects.ActiveGetawardResponce obj) => {
                if (code == 0)
                {
                    GameActivityFactory.Instance.active_list = obj.active_list;
                    // Adds the returned badge, coin and sula_coin amounts and merges the
                    // equipment, item and hero loot lists.
                    PlayerData.Instance.badge += obj.badge;
                    PlayerData.Instance.coin += obj.coin;
                    PlayerData.Instance.sulaCoin += obj.sula_coin;
                    PlayerData.Instance.addLoot(obj.eqplist);
                    PlayerData.Instance.addLoot(obj.itemlist);
                    PlayerData.Instance.addLoot(obj.herolist);

                    Util.CardAvg(obj.herolist, null);

                    // hero update ...
                    string hids = string.Empty;
                    // Builds a comma-separated id list and skips zero ids. For example, heroes 12,
                    // 0, 7 give "12,7," and the trim makes "12,7".
                    foreach (CommandDataObjects.PveGetHero hero in obj.herolist)
                    {
                        if (hero.heroid > 0) hids += hero.heroid + ",";
                    }
                    if (hids != string.Empty)
                    {
                        hids = hids.Substring(0, hids.Length - 1);
                        getHeroInfo(hids, (ones) => {
                            // getHeroInfo passes the HeroOneInfoResponce as the handler's only
                            // parameter.
                            CommandDataObjects.HeroOneInfoResponce heroInfo = ones[0] as CommandDataObjects.HeroOneInfoResponce;
                            PlayerData.Instance.SetHeroAll(heroInfo.heros, true);
                        });
                    }

                    // Type 16 with index 0 gets one tip text; every other claim gets the other.
                    if (type == 16 && index == 0)
                    {
                        Util.Tip(StrUtil.GetText("str_10404"));
                    } else
                    {
                        Util.Tip(StrUtil.GetText("str_10403"));
                    }

                    // For types 2 and 4 the event waits for both the condition-sum and
                    // player-reward requests, and it is never raised if either fails. The false
                    // argument makes HldMain refresh without repositioning.
                    if (type == 4 || type == 2) {
                        getConditionSum((sumObj) => {

                            getPlayerReward(id, type, (objs) => {
                                EventMgr.Ins.DoEvent(EvtType.Avtivity_Get, false);
                            });                           
                        });
                    } else
                    {
                        EventMgr.Ins.DoEvent(EvtType.Avtivity_Get, false);
                    }

                    // Runs right away, before any chained request finishes.
                    if (clientDo != null) {
                        clientDo(obj);
                    }
                } 
                else if (failDo != null) 
                {
                    // On a non-zero code failDo receives the response object; without it the
                    // failure is silent.
                    failDo(obj);
                }
            }, sender)
        );
    }
    #endregion
}

/// <summary>
/// Holds the same player-reward request as HldPattern, usable from any MonoBehaviour. Its
/// ClientDoHandler is a separate delegate type from HldPattern's.
/// </summary>
public static class HldExtensions
{
    public delegate void ClientDoHandler(params object[] param);

    #region
    public static void getPlayerReward(this MonoBehaviour mb, int id, int type, ClientDoHandler clientDo = null)
    {
        // The coroutine runs on mb, so deactivating or destroying mb stops the request.
        mb.StartCoroutine(
        ServerCommand.create(CommandDataObjects.Command.ActivePlayereward).
            addPostValue<int>("id", id).
            addPostValue<int>("type", type).
            send<CommandDataObjects.ActivePlayerewardResponce>((code, obj) =>
            {
                if (code == 0) {
                    GameActivity ga = GameActivityFactory.Instance.GetGameActivity((ACTIVITY_TYPE)type, id);
                    GameActivityFactory.Instance.active_list = obj.active_list;
                    ga.taskStateStr = obj.json_award;

                    if (clientDo != null) {
                        clientDo(obj);
                    }
                }
            })
        );
    }
    #endregion
}
