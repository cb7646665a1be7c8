/*
 * Loads the player's mail from the game server, shows it as a recycled scrolling list, and
 * switches between a list view and two detail views depending on whether the chosen mail carries
 * money or goods. Each server record is wrapped in a Mail that flattens its currency fields and
 * its hero, equipment and item goods into uniform lists. Entering Preview refetches the list while
 * shouldLoadMails is set, and otherwise rebuilds the rows from the cached allMails. Collecting one
 * or all mails credits PlayerData, removes the collected mails from allMails and returns to
 * Preview. A once-a-second timer counts down each mail's deletion timer and flags a reload when
 * one runs out.
 */
using System;
using System.Collections.Generic;
using CommandDataObjects;
using UnityEngine;

#region 邮件数据

/// <summary>
/// Client-side view of one server MailOne: money holds (resource type, amount) pairs and items
/// holds three-int lists of [type, key, count], both built once in the constructor.
/// </summary>
class Mail
{
    public MailOne detail;
    /// <summary>
    /// Only amounts above zero are added, in the fixed order below, so at most seven pairs exist
    /// and a mail whose money fields are all zero gets an empty list.
    /// </summary>
    public List<KeyValuePair<int, int>> money;
    public List<List<int>> items = new List<List<int>>();

    public Mail(MailOne one)
    {
        detail = one;

        var m = one.money;
        money = new List<KeyValuePair<int, int>>();
        if (m.gold > 0)
        {
            money.Add(new KeyValuePair<int, int>((int)ResType.Gold, m.gold));
        }
        if (m.jewel > 0)
        {
            money.Add(new KeyValuePair<int, int>((int)ResType.Diamond, m.jewel));
        }
        if (m.coin > 0)
        {
            money.Add(new KeyValuePair<int, int>((int)ResType.GuildPoint, m.coin));
        }
        if (m.badge > 0)
        {
            money.Add(new KeyValuePair<int, int>((int)ResType.PvpPoint, m.badge));
        }
        if (m.ap > 0)
        {
            money.Add(new KeyValuePair<int, int>((int)ResType.Ap, m.ap));
        }
        if (m.sula_coin > 0)
        {
            money.Add(new KeyValuePair<int, int>((int)ResType.SuLaPoint, m.sula_coin));
        }
        if (m.towerleague_coin > 0)
        {
            // This pair is keyed by a literal number rather than a ResType member; updateMailC
            // still casts the key to ResType to pick its picture.
            money.Add(new KeyValuePair<int, int>(500026, m.towerleague_coin));
        }

        foreach (var card in one.goods.herolist)
        {
            // Hero cards take type 4 and equipment type 5, while item entries carry their own
            // item_type. int.Parse throws if a key string is not a whole number, which stops the
            // Mail from being built.
            items.Add(new List<int>{4, int.Parse(card.card_key), card.card_num});
        }

        foreach (var eqp in one.goods.eqplist)
        {
            items.Add(new List<int>{5, int.Parse(eqp.eqp_key), eqp.eqp_num});
        }

        foreach (var item in one.goods.itemlist)
        {
            items.Add(new List<int>{item.item_type, int.Parse(item.item_key), item.item_num});

        }
    }

    public bool haveSth
    {
        // True only while something is attached and the mail is not yet taken, so a taken mail
        // that still lists goods reports false.
        get { return (items.Count > 0 || money.Count > 0) && detail.taken == 0; }
    }
}
#endregion

public class MailBoxPanel : MonoBehaviour 
{
    /// <summary>
    /// Replaced as a whole on each successful getMails, then edited in place by the read, delete
    /// and collect callbacks.
    /// </summary>
    List<Mail> allMails = new List<Mail>();
    //是否要加载邮件列表，默认了特殊状态（收取物品后退出）时需要加载
    bool shouldLoadMails = true;

    Mail curMail;
    MailBoxState curState;

    /// <summary>
    /// Callbacks receive the decoded server response as their first argument.
    /// </summary>
    delegate void ClientDoHandler(params object[] param);


    /// <summary>
    /// Looked up afresh through transform.Find on every access, with no caching.
    /// </summary>
    MyWrapContent wrapMailA
    {
        get
        {
            return transform.Find("Mail_a/Scroll View/WrapContent").GetComponent<MyWrapContent>();
        }
    }

    /// <summary>
    /// Creates the popup from resources on first use and names it so later Find calls reuse it. It
    /// starts inactive, its label text is set on every access, and null comes back when loading
    /// fails.
    /// </summary>
    Transform popLULU
    {
        get
        {
            var go = transform.Find("UI_PopupLULU");
            if (go == null)
            {
                var LULU = NGUITools.AddChild(gameObject, ResLoader.Load("UI_PopupLULU") as GameObject);
                if (LULU == null)
                {
                    return null;
                }

                LULU.name = "UI_PopupLULU";
                go = LULU.transform;
                LULU.SetActive(false);
            }
            Util.Text(go.Find("Label"), StrUtil.GetText("str_10272"));
            return go;
        }
    }

	void Start () 
    {
        // Starts immediately and repeats every second while the component runs.
        InvokeRepeating("cdTimeReduce", 0, 1);
	}

    /// <summary>
    /// Decrements delcd on mails in order until one reaches zero or below; the break means later
    /// mails miss that tick. The flag only takes effect the next time Preview is entered; no
    /// request is sent here.
    /// </summary>
    void cdTimeReduce()
    {
        foreach (var mail in allMails)
        {
            mail.detail.delcd --;
            if (mail.detail.delcd <= 0)
            {
                shouldLoadMails = true;
                break;
            }
        }
    }

    void OnEnable()
    {
        // Forcing a reload on each enable means the list is fetched again every time the panel is
        // reopened.
        shouldLoadMails = true;
        changeBoxState(MailBoxState.Preview);

        // Paired with the removal in OnDisable, so the handler is only registered while the panel
        // is enabled.
        EventMgr.Ins.RegistEvent(EvtType.Mail_Receive, mailReceiveCallback);
    }

    void OnDisable()
    {
        RedTipManager.Instance.mail = false;
        RedTipManager.Instance.community = false;

        EventMgr.Ins.UnRegistEvent(EvtType.Mail_Receive, mailReceiveCallback);
    }

    void mailReceiveCallback(params object[] param)
    {
        // Skips the refresh when the panel is not visible in the hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        var clientDo = new ClientDoHandler(objs =>
        {
            initWrapMailAConfig();
            wrapMailA.ResetPosition();

        });
        // Unlike the Preview path, this callback leaves shouldLoadMails unchanged.
        getMails(0, clientDo);
    }

    void initWrapMailAConfig()
    {
        if (wrapMailA == null)
        {
            Debug.Log("initWrapMailAConfig: wrapMailA null");
            return;
        }
        // The wrap content reports realIndex values that are negated to index allMails: realIndex
        // 0 maps to mail 0 and -3 to mail 3. A positive realIndex yields a negative id, which
        // updateItemMailA hides.
        wrapMailA.ResetIndex(allMails.Count);
        wrapMailA.onInitializeItem = (go, index, realIndex) => updateItemMailA(go.transform, -realIndex);
        wrapMailA.UpdateAllItem();


        // The collect-all button appears when at least one mail still has something to collect.
        var showReceiveBtn = false;
        foreach (var mail in allMails)
        {
            if (mail.haveSth)
            {
                showReceiveBtn = true;
                break;
            }
        }
        Util.SetActiveSafe(transform.Find("Mail_a/btn_2"), showReceiveBtn);
        Util.SetActiveSafe(transform.Find("Mail_a/Scroll View"), true);

        // The empty-box popup shows only when no mails are loaded.
        Util.SetActiveSafe(popLULU, allMails.Count < 1);
    }

    void updateItemMailA(Transform itemTs, int itemID)
    {
        if (itemTs == null)
        {
            Debug.Log("updateItemMailA null");
            return;
        }

        // Out-of-range rows keep their object but have their children hidden.
        var isIDRight = itemID >= 0 && itemID < allMails.Count;

        NGUITools.SetActiveChildren(itemTs.gameObject, isIDRight);
        if (!isIDRight)
        {
            return;
        }

        var mailInfo = allMails[itemID];

        // delcd is read as seconds, and only the largest non-zero unit is shown. For example 90061
        // s gives 1 day, so the label is "1" plus the day text, and 3599 s gives 59 minutes. Under
        // 60 seconds the string stays empty, so only the suffix appears.
        var ts_remain = new TimeSpan(0, 0, 0, mailInfo.detail.delcd);
        var str_remainTime = "";
        if (ts_remain.Days != 0)
        {
            str_remainTime = ts_remain.Days + StrUtil.GetText("str_10138");
        }
        else if (ts_remain.Hours != 0)
        {
            str_remainTime = ts_remain.Hours + StrUtil.GetText("str_10139");
        }
        else if(ts_remain.Minutes != 0)
        {
            str_remainTime = ts_remain.Minutes + StrUtil.GetText("str_10140");
        }

        Util.Text(itemTs.Find("Label_1"), mailInfo.detail.title);
        // sendtime is passed as a string timestamp to TimeManager and formatted to the minute.
        Util.Text(itemTs.Find("Label_2"), TimeManager.Timestamp2DateTime(mailInfo.detail.sendtime.ToString()).ToString("yyyy/MM/dd HH:mm"));
        Util.Text(itemTs.Find("Label_3"), StrUtil.GetText("str_10142") + ":" + mailInfo.detail.from_playername);
        Util.Text(itemTs.Find("Label_4"), str_remainTime + StrUtil.GetText("str_10141"));


        // The row sprite is shown only for mails that still have something to collect.
        Util.SpriteName(itemTs.Find("Label_1/Sprite"), mailInfo.haveSth ? "icon_baoxiang" : "");

        // A read value of 0 lights the bar and 1 darkens it; any other value hides both.
        Util.SetActiveSafe(itemTs.Find("lightBar"), mailInfo.detail.read == 0);
        Util.SetActiveSafe(itemTs.Find("darkBar"), mailInfo.detail.read == 1);


        var item = mailInfo.items;
        var money = mailInfo.money; 
        // The row icon is chosen in priority order: sender icon id, then the first item, then the
        // first money pair (shown with type 201), then a default head picture.
        if (mailInfo.detail.from_playericonid != 0)
        {
            Util.updateAwardBox(itemTs.Find("item"), new List<int>{0,0,0,0,1,1}, "heros/head/" + mailInfo.detail.from_playericonid);
        }
        else if (item.Count > 0)
        {
            Util.updateAwardBox(itemTs.Find("item"), item[0]);
        }
        else if (money.Count > 0)
        {
            Util.updateAwardBox(itemTs.Find("item"), new List<int>{201, money[0].Key, money[0].Value});
        }
        else
        {
            Util.updateAwardBox(itemTs.Find("item"), new List<int>{0,0,0,0,1,1}, "heros/head/100");
        }


        // The closure captures this row's mail. The detail state depends on whether any money or
        // items exist, ignoring taken, so a taken mail with goods still opens the item view.
        Util.OnClick(itemTs, go =>
        {
            curMail = mailInfo;
            if (curMail.detail.read == 0)
            {
                // The read request is asynchronous, so the detail view is built at once without
                // waiting for the reply.
                readMail(curMail.detail.mailid);
            }

            if (curMail.money.Count == 0 && curMail.items.Count == 0)
            {
                changeBoxState(MailBoxState.DetailWithoutItem);
            }
            else
            {
                changeBoxState(MailBoxState.DetailWithItem);
            }

        });
    }

    /// <summary>
    /// Fills the text-only detail view. Each missing node or component makes the method return
    /// early without changing anything further.
    /// </summary>
    void updateMailB()
    {
        var go_mail = transform.Find("Mail_b");
        if (go_mail == null)
        {
            return;
        }

        var go_content = go_mail.Find("Scroll View/letter");
        if (go_content == null)
        {
            return;
        }


        var lb_content = go_content.GetComponent<UILabel>();
        var box_content = go_content.GetComponent<BoxCollider>();

        if (lb_content == null || box_content == null)
        {
            Debug.Log("updateMailB: lb|box null");
            return;


        }
        Util.Text(go_mail.Find("signature"), StrUtil.GetText("str_10143"));
        lb_content.text = curMail.detail.content;

        // The collider is sized to the label's rendered size so it covers the whole text after the
        // content changes.
        box_content.size = lb_content.localSize;

        var uisv = Util.GetComponetSafe<UIScrollView>(go_mail.Find("Scroll View"));
        if (uisv == null)
        {
            Debug.Log("updateMailB: scroll null");
            return;
        }
        // Scrolls back to the top so a new mail does not open at the previous scroll offset.
        uisv.ResetPosition();
    }

    /// <summary>
    /// Fills the detail view that carries money and goods; it reads curMail, so a mail must be
    /// selected first.
    /// </summary>
    void updateMailC()
    {
        var go_mail = transform.Find("Mail_c");
        if (go_mail == null)
        {
            return;
        }
        var go_content = go_mail.Find("Scroll View/Table/letter");
        if (go_content == null)
        {
            return;
        }


        var lb_content = Util.GetComponetSafe<UILabel>(go_content);
        var box_content = Util.GetComponetSafe<BoxCollider>(go_content);

        if (lb_content == null || box_content == null)
        {
            Debug.Log("updateMailB: lb|box null");
            return;
        }

        lb_content.text = curMail.detail.content;
        box_content.size = lb_content.localSize;

        //金钱物品
        var go_money = go_mail.Find("Scroll View/Table/money");
        if (go_money != null)
        {
            // There are eight money slots against at most seven pairs from the Mail constructor.
            // Slots past money.Count are hidden, so slots left from a previous mail do not linger.
            for (int i = 0; i < 8; ++i)
            {
                var go_icon = go_money.Find("icon (" + i + ")");
                if (go_icon == null)
                {
                    continue;
                }

                if (i < curMail.money.Count)
                {
                    var kv = curMail.money[i];
                    go_icon.gameObject.SetActive(true);
                    // Each pair's key is cast back to ResType to get its picture path, including
                    // the literal-keyed pair.
                    Util.DoTexture(go_icon, Util.ResPicPath((ResType)kv.Key));
                    Util.Text(go_icon.Find("Label"), kv.Value);
                }
                else
                {
                    go_icon.gameObject.SetActive(false);
                }
            }


            var uit_money = go_money.GetComponent<UITable>();
            if (uit_money != null)
            {
                uit_money.repositionNow = true;
            }
        }



        //物品，先计算个数，大于预制的个数则复制预制
        var go_item = go_mail.Find("Scroll View/Table/lineGrid");
        if (go_item == null)
        {
            return;
        }
        var _preLineNum = go_item.childCount;
        // Each line holds six slots, and lines already in the grid are subtracted. With 13 items
        // and one template line, 13/6+1 = 3 lines are needed, so 2 are added. With exactly 12
        // items the third line stays empty.
        var lineNum = curMail.items.Count / 6 + 1 - _preLineNum;

        // GetChild(0) expects lineGrid to hold at least one template line. Lines are never
        // removed, so extra lines from a longer earlier mail stay with their slots hidden.
        var prefabLine = go_item.GetChild(0);

        if (prefabLine != null && lineNum > 0)
        {
            for (int i = 0; i < lineNum; ++i)
            {
                NGUITools.AddChild(go_item.gameObject, prefabLine.gameObject);
            }
        }



        for (int i = 0; i < go_item.childCount; ++i)
        {
            var line = go_item.GetChild(i);
            for (int j = 0; j < 6; ++j)
            {
                var go_icon = line.Find("item (" + j + ")");
                if (go_icon == null)
                {
                    continue;
                }

                var sub = i * 6 + j;
                var valid = sub >= 0 && sub < curMail.items.Count;
                NGUITools.SetActiveChildren(go_icon.gameObject, valid);
                if (valid)
                {

                    var one = curMail.items[sub];
                    Util.updateAwardBox(go_icon, one);

                    var ic = go_icon.GetComponent<ItemTipController>();
                    if (ic != null)
                    {
                        // The tip controller takes the key first and the type second, the reverse
                        // of the list's order.
                        ic.Init(one[1], one[0]);
                    }
                }
            }
        }


        // The grid, table and scroll view are repositioned last, after every slot has been
        // toggled, so the layout follows the final contents.
        Util.GetComponetSafe<UIGrid>(go_item).repositionNow = true;
        Util.GetComponetSafe<UITable>(Util.FindSafe(go_mail, "Scroll View/Table")).repositionNow = true;
        Util.GetComponetSafe<UIScrollView>(Util.FindSafe(go_mail, "Scroll View")).ResetPosition();
    }

    /// <summary>
    /// Shows the PopupPanel with a label formatted from count; it returns silently if the node is
    /// absent.
    /// </summary>
    void showPopup(int count)
    {
        var go_tip = transform.Find("PopupPanel");
        if (go_tip == null)
        {
            return;
        }
        go_tip.gameObject.SetActive(true);
        Util.Text(go_tip.Find("Label"), StrUtil.GetText("str_10144", count));
    }

    enum MailBoxState
    {
        Preview,
        DetailWithItem,
        DetailWithoutItem,
    }

    /// <summary>
    /// Exactly one of Mail_a, Mail_b and Mail_c is active after this call, matching the new state.
    /// </summary>
    void changeBoxState(MailBoxState state)
    {
        curState = state;

        Util.SetActiveSafe(transform.Find("Mail_a"), curState == MailBoxState.Preview);
        Util.SetActiveSafe(transform.Find("Mail_b"), curState == MailBoxState.DetailWithoutItem);
        Util.SetActiveSafe(transform.Find("Mail_c"), curState == MailBoxState.DetailWithItem);

        if (curState == MailBoxState.Preview)
        {
            // Clearing curMail means ReceiveItems and DeleteMail are only valid from a detail
            // state.
            curMail = null;
            if (shouldLoadMails)
            {
                // The list and the collect button are hidden while the request runs. The success
                // callback clears the reload flag and rebuilds them.
                Util.SetActiveSafe(transform.Find("Mail_a/btn_2"), false);
                Util.SetActiveSafe(transform.Find("Mail_a/Scroll View"), false);
                var clientDo = new ClientDoHandler(objs =>
                {
                    shouldLoadMails = false;

                    initWrapMailAConfig();
                    wrapMailA.ResetPosition();
                });
                getMails(0, clientDo);
            }
            else
            {
                initWrapMailAConfig();
                wrapMailA.ResetPosition();
            }
            
        }
        else if (curState == MailBoxState.DetailWithoutItem)
        {
            updateMailB();
        }
        else if (curState == MailBoxState.DetailWithItem)
        {
            updateMailC();
        }
    }

    /// <summary>
    /// Adds four currency fields directly to PlayerData and passes the goods lists to addLoot. The
    /// gold, jewel and ap fields of money are not read here.
    /// </summary>
    void taken(MailTakenGoods obj, MailMoney money)
    {
        PlayerData.Instance.badge += money.badge;
        PlayerData.Instance.coin += money.coin;
        PlayerData.Instance.sulaCoin += money.sula_coin;
        PlayerData.Instance.towerCoin += money.towerleague_coin;

        PlayerData.Instance.addLoot(obj.eqplist);
        PlayerData.Instance.addLoot(obj.itemlist);
        PlayerData.Instance.addLoot(obj.herolist);

        Util.CardAvg(obj.herolist);

        // Builds a comma-separated id list, skipping heroid 0 or below. Ids 12 and 40 give "12,40"
        // once the trailing comma is cut, and no request is sent if none qualify.
        var heroIds = "";
        foreach (var one in obj.herolist)
        {
            if (one.heroid > 0)
            {
                heroIds += one.heroid + ",";
            }
        }
        if (heroIds != "")
        {
            heroIds = heroIds.Substring(0, heroIds.Length - 1);
            var cdo = new ClientDoHandler(ones =>
            {
                // The first callback argument is the HeroOneInfoResponce passed by getHeroInfo.
                var pieces = ones[0] as HeroOneInfoResponce;
                PlayerData.Instance.SetHeroAll(pieces.heros);
            });
            getHeroInfo(heroIds, cdo);
        }
    }

    //---------------回调-----------
    public void ReceiveItems()
    {

        var clientDo = new ClientDoHandler(objs =>
        {
            Debug.Log("收取");
            Util.Tip(StrUtil.GetText("str_10295"));
            changeBoxState(MailBoxState.Preview);
        });
        // Collects only the open mail; the success callback shows a tip and returns to the list.
        takenOneMail(curMail.detail.mailid, clientDo);
    }

    public void ReceiveAllItems()
    {
        var clientDo = new ClientDoHandler(objs =>
        {
            Debug.Log("收取全部");

            Util.Tip(StrUtil.GetText("str_10295"));
            changeBoxState(MailBoxState.Preview);
        });
        takenAllMail(clientDo);
    }

    public void DeleteMail()
    {
        // The server delete is only sent after the confirm dialog's callback runs.
        Util.Alert(StrUtil.GetText("str_10491"), true, () =>
        {
            var clientDo = new ClientDoHandler(objs =>
            {
                Debug.Log("删除");
                changeBoxState(MailBoxState.Preview);
            });
            deleteMail(curMail.detail.mailid, clientDo);
        });
    }

    /// <summary>
    /// Back leaves the scene from the list view, and from a detail view returns to the list.
    /// </summary>
    public void OnBack()
    {
        if (curState == MailBoxState.Preview)
        {
            HelixSingleton<SceneMgr>.Instance.Pop();
        }
        else
        {
            changeBoxState(MailBoxState.Preview);
        }
    }
    #region 网络接口
    /// <summary>
    /// On success allMails is rebuilt from the response, so any read, delete or countdown edits
    /// made locally are replaced by server data. On failure only failDo, if given, runs.
    /// </summary>
    Coroutine getMails(int mailID, ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
    {
		 
        var _coroutine = StartCoroutine(ServerCommand
				.create(Command.MailOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.addPostValue("mailid", mailID)
				.send<MailOpenResponce>((code, obj) =>
            {
                if (code == 0)
                {

                    allMails = new List<Mail>();
                    foreach (var e in obj.mails)
                    {
                        allMails.Add(new Mail(e));
					 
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
		return _coroutine;
    }

    Coroutine readMail(int mailID, ClientDoHandler clientDo = null)
    {
        var _coroutine = StartCoroutine(ServerCommand
			.create(Command.MailShow, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.addPostValue("mailid", mailID)
			.send<MailShowResponce>((code, obj) =>
			{
				if (code == 0)
				{
					// Marks the cached mail as read so its row shows the dark bar the next time
					// the list is drawn.
					var mail = allMails.Find (m => m.detail.mailid == mailID);
					if (mail != null)
					{
						mail.detail.read = 1;
					}

					if (clientDo != null)
					{
						clientDo(obj);
					}
				}
			}));
		return _coroutine;
    }

    Coroutine deleteMail(int mailID ,ClientDoHandler clientDo = null)
    {
        var _coroutine = StartCoroutine(ServerCommand
			.create(Command.MailDelone, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.addPostValue("mailid", mailID)
			.send<MailDeloneResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    // Removes by the id echoed in the response rather than the requested id.
                    allMails.RemoveAll(m => m.detail.mailid == obj.mailid);

                    if (clientDo != null)
                    {
                        clientDo(obj);
                    }
                }
            }));
		return _coroutine;
    }

    Coroutine takenOneMail(int mailID, ClientDoHandler clientDo = null)
    {
		
        // Runs on ServerSender's coroutine host instead of this panel. Rewards are credited and
        // allMails is trimmed whenever the reply succeeds, but clientDo runs only when
        // this.GoExist() returns true.
        var _coroutine = ServerSender.Instance.StartCoroutine(ServerCommand
        	.create(Command.MailTakenone, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
        	.addPostValue("mailid", mailID)
        	.send<MailTakenoneResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    taken(obj.goods, obj.money);

                    allMails.RemoveAll(m => m.detail.mailid == mailID);

                    if (clientDo != null && this.GoExist())
                    {
                        clientDo(obj);
                    }
                }
            }));
		return _coroutine;
    }

    Coroutine takenAllMail(ClientDoHandler clientDo = null)
    {
		 var _coroutine = ServerSender.Instance.StartCoroutine(ServerCommand
			.create(Command.MailTakenall, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.send<MailTakenallResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    taken(obj.goods, obj.money);

                    // Each id the server reports as collected is dropped from the cache; mails not
                    // listed stay.
                    foreach (var id in obj.mailids)
                    {
                        allMails.RemoveAll(m => m.detail.mailid == id);
                    }

                    if (clientDo != null && this.GoExist())
                    {
                        clientDo(obj);
                    }
                }
            }));
		
		return _coroutine;
    }

    /// <summary>
    /// Sends the comma-joined id string and hands the response to clientDo only on code 0; failures
    /// are ignored.
    /// </summary>
    Coroutine getHeroInfo(string ids, ClientDoHandler clientDo = null)
    {
		 
        var _coroutine = StartCoroutine(ServerCommand
			.create(Command.HeroOneInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.addPostValue("heroids", ids)
			.send<HeroOneInfoResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    if (clientDo != null)
                    {
                        clientDo(obj);
                    }
                }
            }));
		
		 return _coroutine;
    }
    #endregion
}
