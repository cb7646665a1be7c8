/*
 * Drives a library screen made of a main entry menu, a card gallery with character detail and skin
 * pages, a story browser, per-character story stages and several account popups (phone, mail and
 * visitor binding, redeem codes, award claims). Switching between the main views goes through the
 * curPanel setter, which hides every child of the Library node and then activates the one view and
 * popup the chosen panel needs. Gallery and story tabs are built once in Awake, while the entry
 * menu is rebuilt by UpdateEntry whenever account state changes. Each tab or page selection
 * refills its widgets from static config tables and PlayerData. The static CurCardID, CurCardTagId
 * and FirstPanel values survive the panel being disabled, so a story battle can return straight to
 * the character it was started from.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Data;
using CommandDataObjects;
using Spine.Unity;

public class LibraryPanel : MonoBehaviour
{
    //cardsPanel的page
    private int profPage4Character = 0;
    private int init = 0;
    //profiles的page
    private PageManager profilesPageMgr;
    //character的page
    private PageManager characterPageMgr;
    /// <summary>
    /// Card id of the character currently shown in the detail or dress-up page; OnEnable reopens
    /// this card when FirstPanel is Character, so it must stay static to outlive the battle scene.
    /// </summary>
    public static int CurCardID = 0;
    /// <summary>
    /// Id of the gallery tab last selected; the Cards panel reselects it, and OnEnable rebuilds the
    /// tag from it when returning to a character page.
    /// </summary>
    public static int CurCardTagId = 1;

    /// <summary>
    /// Panel to show when this component is next enabled. The story battle callback sets it to
    /// Character, and OnBack resets it to Main, so any later re-enable falls back to the main menu.
    /// </summary>
    public static LibraryPanelType FirstPanel = LibraryPanelType.Main;

    /// <summary>
    /// Backing value for curPanel; always assign through curPanel so the matching views are
    /// activated.
    /// </summary>
    private LibraryPanelType _curPanel;
    /// <summary>
    /// Seconds left before another SMS code may be requested; counted down once per second by
    /// CheckTime, which hides the send button while the value is above zero.
    /// </summary>
    private int phoneCodeSec;

    public float StoryStageHeight = 82f;
    public float StoryMapHeight = 145f;

    private int maxMap = -1;
    private int maxStage = -1;
    /// <summary>
    /// Every card whose show flag is 1, sorted in Awake; the gallery and detail pages filter this
    /// list by part instead of reading Card.items again.
    /// </summary>
    private List<Card> cards = new List<Card>();

    /// <summary>
    /// True once PlayerData holds a non-empty phone number; OnBindCommit stores that number after a
    /// successful bind, which makes the bind popup refuse to open afterwards.
    /// </summary>
    private bool phoneBinded
    {
        get
        {
            return !string.IsNullOrEmpty(PlayerData.Instance.phonenumber);
        }
    }

    /// <summary>
    /// Setting the panel first hides every child of Library, then activates what the chosen type
    /// needs. Popup types keep the Main view visible behind their popup, while Cards, Character and
    /// Story replace it. The red dot on entry button 1 is refreshed after the switch, so clearing
    /// heroBook when the Cards panel opens hides it at once.
    /// </summary>
    private LibraryPanelType curPanel
    {
        get
        {
            return _curPanel;
        }
        set
        {
            _curPanel = value;
            Transform panel = transform.Find("Library");
            // Deactivating all children first means each case only has to turn on its own views;
            // anything left on from the previous panel is already hidden.
            NGUITools.SetActiveChildren(panel.gameObject, false);

            switch (value)
            {
                case LibraryPanelType.Main:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        break;
                    }
                case LibraryPanelType.Cards:
                    {
                        Util.SetActiveSafe(panel.Find("Profiles"), true);
                        Util.SetActiveSafe(panel.Find("Profiles/Cards"), true);
                        Util.SetActiveSafe(panel.Find("Profiles/Character"), false);
                        Util.SetActiveSafe(panel.Find("Profiles/Dressup"), false);
                        // Opening the gallery clears the hero-book red tip; the red dot on entry
                        // button 1 is set from this flag at the end of the setter, so it
                        // disappears in the same switch.
                        RedTipManager.Instance.heroBook = false;

                        // Selecting the saved tab fills the card grid; selectCardTab also fires
                        // onChange when the tab is already on, so the grid is redrawn even if the
                        // same tab was active before.
                        selectCardTab(CurCardTagId);
                        break;
                    }
                case LibraryPanelType.Character:
                    {
                        Util.SetActiveSafe(panel.Find("Profiles"), true);
                        Util.SetActiveSafe(panel.Find("Profiles/Cards"), false);
                        Util.SetActiveSafe(panel.Find("Profiles/Character"), true);
                        break;
                    }
                case LibraryPanelType.Story:
                    {
                        Util.SetActiveSafe(panel.Find("Story"), true);
                        // The story view always opens on tab 1, which fills the map list through
                        // updateStory.
                        selectStoryTab(1);
                        break;
                    }

                case LibraryPanelType.Visitor:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateBindVisitor(panel.Find("Main/PopupPanel_1"));
                        break;
                    }
                case LibraryPanelType.PhoneBind:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateBindPhone(panel.Find("Main/PopupPanel_4"));
                        break;
                    }
                case LibraryPanelType.RedeemCode:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateRedeemCode(panel.Find("Main/PopupPanel_3"));
                        break;
                    }
                case LibraryPanelType.OST:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateOST();
                        break;
                    }
                case LibraryPanelType.Openning:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateOpenning();
                        break;
                    }
                case LibraryPanelType.PwdChange:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UPdateChangePwd();
                        break;
                    }
                case LibraryPanelType.BetaAward:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UPdateBetaAward();
                        break;
                    }
                case LibraryPanelType.Center:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateUserCenter();
                        break;
                    }
                case LibraryPanelType.MailBind:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateMailBindPanel(panel.Find("Main/PopupPanel_6"));
                        break;
                    }
                case LibraryPanelType.Help:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateHelpPanel(panel.Find("Main/PopupPanel_help"));
                        break;
                    }
                case LibraryPanelType.MailSend:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateMailSendPanel();
                        break;
                    }
                case LibraryPanelType.NoticeWeb:
                    {
                        Util.SetActiveSafe(panel.Find("Main"), true);
                        UpdateNoticeWeb();
                        break;
                    }
                default: break;
            }

            //处理红点
            Util.SetActiveSafe(transform.Find("Library/Main/Entry/1/tip"), RedTipManager.Instance.heroBook);
        }
    }

    /// <summary>
    /// Builds the entry menu, gathers and sorts the visible cards, then creates the gallery and
    /// story tabs. The card list has to be filled before initCardSection, because tab handlers read
    /// it when they fire.
    /// </summary>
    private void Awake()
    {
        UpdateEntry();
        //准备英雄
        cards = new List<Card>();
        foreach (var c in Card.items)
        {
            // Cards whose show flag is not 1 never appear in the gallery or the detail pages.
            if (c.Value.show == 1)
                cards.Add(c.Value);
        }
        // Higher color_id comes first; within the same color the lower number comes first.
        // Example: cards (color 3, number 7), (color 5, number 2) and (color 3, number 1) sort as
        // (5,2), (3,1), (3,7).
        cards.Sort(delegate (Card x, Card y) {
            int result = 0;
            if (x.color_id == y.color_id)
            {
                result = x.number.CompareTo(y.number);
            }
            else
            {
                result = -(x.color_id.CompareTo(y.color_id));
            }
            return result;
        });
        initCardSection();
        initStorySection();
    }

    /// <summary>
    /// On re-enable after a story battle (FirstPanel is Character) the character page is rebuilt
    /// for CurCardID with the tag recreated from CurCardTagId; in every other case the main menu is
    /// shown.
    /// </summary>
    private void OnEnable()
    {
        if (FirstPanel == LibraryPanelType.Character)
            updateCardDetail(CurCardID, LibraryHero.create(CurCardTagId));
        else
        {
            curPanel = LibraryPanelType.Main;
        }
    }

    /// <summary>
    /// Leaving the library clears the menu red tip in RedTipManager.
    /// </summary>
    private void OnDisable()
    {
        RedTipManager.Instance.menu = false;
    }

    /// <summary>
    /// Describes which entry buttons are visible as pairs of {button name, show flag} and hands
    /// them to hideBtn, which applies them on a later frame. It is called again after account or
    /// award changes so that buttons depending on that state appear or disappear.
    /// </summary>
    private void UpdateEntry()
    {
        UIGrid entryGrid = Util.GetComponetSafe<UIGrid>(Util.FindSafe(transform, "Library/Main/Entry"));
        List<int[]> confArr;
        // Each entry is {child name under Entry, 1 to show or 0 to hide}. Names without an entry
        // here (10 and 15) keep whatever active state the prefab gives them.
        List<int[]> conf = new List<int[]>();
        conf.Add(new int[] { 1, 1 });
        conf.Add(new int[] { 2, 1 });
        conf.Add(new int[] { 3, 0 });
        conf.Add(new int[] { 4, 0 });
        // The redeem-code button follows a server switch in PlayerData.Switch.
        conf.Add(new int[] { 5, PlayerData.Instance.Switch.switch_redeemcode == 1 ? 1 : 0 });
        conf.Add(new int[] { 6, 0 });
        conf.Add(new int[] { 7, 1 });
        conf.Add(new int[] { 8, 0 });
        // Button 9 needs both its switch and platform value 2 from VersionInf.
        conf.Add(new int[] { 9, PlayerData.Instance.Switch.switch_kumoraaward == 1 && VersionInf.inf.platform == 2 ? 1 : 0 });
        // Button 11 shows only while sakuraAward is still 0 and its switch is on; getSakuraAward
        // sets sakuraAward to 1 on success, so the refresh hides it.
        conf.Add(new int[] { 11, PlayerData.Instance.sakuraAward == 0 && PlayerData.Instance.Switch.switch_sakura_oldaccount == 1 ? 1 : 0 });
        conf.Add(new int[] { 12, 0 });
        conf.Add(new int[] { 13, 0 });
        // The help and web-notice entries take their show flag straight from switchinfo, so only a
        // value of exactly 1 shows them.
        conf.Add(new int[] { 14, PlayerData.Instance.Info.switchinfo.switch_helpcenter });
        conf.Add(new int[] { 16, PlayerData.Instance.Info.switchinfo.switch_openweb});
        confArr = conf;


        // The visibility change runs in a coroutine so that it can wait for a later frame before
        // touching the grid.
        StartCoroutine(hideBtn(confArr));
    }
    /// <summary>
    /// Applies the visibility list to the Entry grid and binds a click handler to each visible
    /// button. The handler parses the button's own name as an integer and maps it to a panel type,
    /// so a button whose name is not a number would throw in int.Parse. The grid is hidden while
    /// its children change and re-enabled on a later frame so it lays out only the visible buttons.
    /// </summary>
    IEnumerator hideBtn(List<int[]> conf)
    {
        // WaitForSeconds(0) resumes on a later frame, after the rest of Awake or the calling
        // callback has finished.
        yield return new WaitForSeconds(0f);
        UIGrid entryGrid = Util.GetComponetSafe<UIGrid>(Util.FindSafe(transform, "Library/Main/Entry"));
        if (entryGrid != null)
        {
            // The grid stays inactive while children are switched on and off, so it is not drawn
            // with a half-updated set of buttons.
            Util.SetActiveSafe(entryGrid.transform, false);
            conf.ForEach((int[] one) =>
            {
                // Buttons are found by name, so the first value of each pair must equal the
                // child's name; a pair whose child is missing is skipped.
                Transform btnTs = entryGrid.transform.Find(one[0] + string.Empty);
                if (btnTs != null)
                {
                    bool isShow = one[1] == 1;
                    Util.SetActiveSafe(btnTs, isShow);
                    if (isShow)
                    {
                        Util.OnClick(btnTs.transform, delegate (GameObject go)
                        {
                            // Name 11 does not open a panel; it sends the award request directly
                            // through getSakuraAward.
                            switch (int.Parse(go.name))
                            {
                                case 0:
                                    curPanel = LibraryPanelType.Main;
                                    break;
                                case 1:
                                    curPanel = LibraryPanelType.Cards;
                                    break;
                                case 2:
                                    curPanel = LibraryPanelType.Story;
                                    break;
                                case 3:
                                    curPanel = LibraryPanelType.Visitor;
                                    break;
                                case 4:
                                    curPanel = LibraryPanelType.PhoneBind;
                                    break;
                                case 5:
                                    curPanel = LibraryPanelType.RedeemCode;
                                    break;
                                case 6:
                                    curPanel = LibraryPanelType.OST;
                                    break;
                                case 7:
                                    curPanel = LibraryPanelType.Openning;
                                    break;
                                case 8:
                                    curPanel = LibraryPanelType.PwdChange;
                                    break;
                                case 9:
                                    curPanel = LibraryPanelType.BetaAward;
                                    break;
                                case 10:
                                    curPanel = LibraryPanelType.Center;
                                    break;
                                case 11:
                                    getSakuraAward();
                                    break;
                                case 12:
                                    curPanel = LibraryPanelType.MailBind;
                                    break;
                                case 14:
                                    curPanel = LibraryPanelType.Help;
                                    break;
                                case 15:
                                    curPanel = LibraryPanelType.MailSend;
                                    break;
                                case 16:
                                    curPanel = LibraryPanelType.NoticeWeb;
                                    break;
                                default: break;
                            }
                        });
                    }
                }

            });
            // Re-enabling the grid component and its object after another frame makes it
            // reposition with only the buttons that are now active.
            yield return new WaitForSeconds(0f);
            entryGrid.enabled = true;
            Util.SetActiveSafe(entryGrid.transform, true);
        }
    }

    private void onOpenWiki()
    {
        Debug.Log("on open wiki");
        Application.OpenURL("https://game8.jp/helix-horizon");
    }

    /// <summary>
    /// Asks the server for the award tied to the current display name. On code 0 the local
    /// sakuraAward flag is set to 1 and a tip is shown; the entry menu is refreshed whatever the
    /// result.
    /// </summary>
    private void getSakuraAward()
    {
        StartCoroutine(
            ServerCommand.create(Command.PlayerSakuraoldaccount, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue<string>("account", AccountInfo.inf.displayName)
            .send<PlayerSakuraoldaccountResponce>(delegate (int code, PlayerSakuraoldaccountResponce obj)
            {
                if (code == 0)
                {
                    PlayerData.Instance.sakuraAward = 1;
                    Util.Tip(StrUtil.GetText("str_10477"));
                }

                // Refreshing outside the success check means a failed request still rebuilds the
                // menu with the unchanged flag.
                UpdateEntry();
            })
                );
    }

    /// <summary>
    /// Shows the help popup and hides the whole entry grid behind it; clicking the Black backdrop
    /// hides the popup and shows the grid again.
    /// </summary>
    private void UpdateHelpPanel(Transform parent)
    {
        Util.SetActiveSafe(parent, true);
        Util.SetActiveSafe(Util.FindSafe(transform, "Library/Main/Entry"), false);
        Util.OnClick(parent.Find("Black"), delegate (GameObject go)
        {
            Util.SetActiveSafe(parent, false);
            Util.SetActiveSafe(Util.FindSafe(transform, "Library/Main/Entry"), true);
        });
    }

    private void UpdateUserCenter()
    {

    }


    /// <summary>
    /// Opens the award-claim popup with account and password inputs. Returns early without showing
    /// anything if the popup or either input is missing. The submit button ignores clicks while
    /// either field is empty and sends the password as an MD5 hash; on code 0 it shows a tip,
    /// closes the popup and refreshes the entry menu.
    /// </summary>
    private void UPdateBetaAward()
    {
        Transform parent = transform.Find("Library/Main/PopupPanel_5");
        if (parent == null)
        {
            return;
        }

        Util.OnClick(parent.Find("black"), delegate (GameObject g)
        {
            Util.SetActiveSafe(parent, false);
        });

        UIInput account = Util.GetComponetSafe<UIInput>(parent.Find("Label_1"));
        UIInput pwd = Util.GetComponetSafe<UIInput>(parent.Find("Label_2"));
        if (account == null || pwd == null)
        {
            return;
        }

        Util.OnClick(parent.Find("btn_1"), delegate (GameObject g)
        {
            if (account.value.Length == 0)
            {
                return;
            }
            if (pwd.value.Length == 0)
            {
                return;
            }
            // Only the MD5 hash of the typed password is sent, never the plain text.
            StartCoroutine(
            ServerCommand.create(Command.PlayerBetarechargeaccount, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue<string>("account", account.value)
            .addPostValue<string>("pwd", Util.md5(pwd.value))
            .send<PlayerBetarechargeaccountResponce>(delegate (int code, PlayerBetarechargeaccountResponce obj)
            {
                if (code == 0)
                {
                    Util.Tip(StrUtil.GetText("str_10477"));
                    Util.SetActiveSafe(parent, false);
                    UpdateEntry();
                }
            })
            );
        });

        Util.SetActiveSafe(parent, true);

    }

    /// <summary>
    /// Password change is delegated entirely to AccountBack, which receives the popup transform.
    /// </summary>
    private void UPdateChangePwd()
    {
        AccountBack.Instance.AccountCheck2(transform.Find("Library/Main/PopupPanel_2"));
    }


    /// <summary>
    /// 刷新card列表及翻页
    /// </summary>
    private void updateProfiles(LibraryHero tagInf)
    {
        // A null tag leaves the grid as it was. Otherwise CurCardTagId is remembered so later
        // visits reopen the same tab.
        if (tagInf == null)
        {
            return;
        }
        CurCardTagId = tagInf.id;
        // partCards holds every visible card of this tag's part, owned or not; partExitsCards is
        // the subset the player owns, matched by card_id against PlayerData.cards.
        List<Card> partCards = cards.FindAll((Card c) =>
        {
            return c.part == tagInf.parts;
        });
        List<Card> partExitsCards = partCards.FindAll((Card c) =>
        {
            return PlayerData.Instance.cards.Exists((HeroCard cc) =>
            {
                return c.card_id == cc.baseCard.card_id;
            });
        });

        // Ten cards per page. Example: 23 cards give (23 - 1) / 10 = 2, so pages 0, 1 and 2. With
        // no cards, integer division of -1 by 10 truncates to 0, leaving a single empty page.
        int maxPage = (partCards.Count - 1) / 10;
        maxPage = maxPage >= 0 ? maxPage : 0;
        profilesPageMgr = new PageManager(false, 0, 0, maxPage);
        // Fills the ten slots named "card (0)" to "card (9)" for the current page and shows the
        // arrows only when another page exists in that direction.
        profilesPageMgr.changePg += delegate ()
        {
            int curPage = profilesPageMgr.curPage;
            for (int i = 0; i < 10; i++)
            {
                Transform cardGridTs = transform.Find("Library/Profiles/Cards/Grid/card (" + i + ")");
                // Slot i shows card curPage * 10 + i. Example: on page 2 of 23 cards, slot 2 shows
                // index 22 and slot 3 onward is hidden because index 23 is past the end.
                int cardIndex = curPage * 10 + i;
                if (cardGridTs != null && cardIndex < partCards.Count)
                {
                    var cardInfo = partCards[cardIndex];
                    bool exist = partExitsCards.Exists((Card c) =>
                    {
                        return cardInfo.card_id == c.card_id;
                    });
                    // The new icon wins over the story tip: newstory is only shown when the card
                    // is not marked new.
                    bool isNew = cardInfo.card_id.IsNew();
                    var showTip = CardRedTip.create(cardInfo.card_id).storyTip;
                    if (exist)
                    {
                        Util.DoSkin(cardGridTs.Find("hero"), cardInfo.card_id, SkinType.Card);
                    }
                    // Unowned cards show only the color back and "???" as their name, and their
                    // art is not loaded; cards with color_id 4 or more also get the animated glow.
                    Util.SetActiveSafe(cardGridTs.Find("Back"), !exist);
                    Util.SetActiveSafe(cardGridTs.Find("Glow"), cardInfo.color_id >= 4);
                    Util.SetActiveSafe(cardGridTs.Find("icon_new"), isNew);
                    Util.SetActiveSafe(cardGridTs.Find("newstory"), showTip && !isNew);

                    Util.DoTexture(cardGridTs.Find("Back"), Util.Color2BackPath(cardInfo.color_id));
                    Util.Text(cardGridTs.Find("num"), !exist ? "???" : cardInfo.card_name);
                    Animator ani = Util.GetComponetSafe<Animator>(cardGridTs.Find("Glow"));
                    if (ani != null)
                    {
                        ani.Play("CardFlash", 0, 0);
                    }

                    Util.OnClick(cardGridTs, delegate (GameObject go)
                    {
                        // Clicks on unowned cards do nothing. On owned cards the story red tip is
                        // cleared before opening the detail; any exception is logged so a failed
                        // page does not break the grid.
                        if (!exist)
                            return;
                        try
                        {
                            CardRedTip.create(cardInfo.card_id).storyTip = false;
                            updateCardDetail(cardInfo.card_id, tagInf);
                        }
                        catch (Exception e)
                        {
                            Util.writeLog(e);
                        }
                    });

                    Util.SetActiveSafe(cardGridTs, true);
                }
                else
                {
                    Util.SetActiveSafe(cardGridTs, false);
                }
            }
            Util.SetActiveSafe(transform.Find("Library/Profiles/Cards/Left"), !profilesPageMgr.isMinPage);
            Util.SetActiveSafe(transform.Find("Library/Profiles/Cards/Right"), !profilesPageMgr.isMaxPage);
        };
        // The handler is attached before curPage is assigned, so restoring profPage4Character (the
        // page of the last card viewed in detail) draws that page.
        profilesPageMgr.curPage = profPage4Character;

        Util.OnClick(transform.Find("Library/Profiles/Cards/Left"), delegate (GameObject go)
        {
            profilesPageMgr.curPage--;
        });
        Util.OnClick(transform.Find("Library/Profiles/Cards/Right"), delegate (GameObject go)
        {
            profilesPageMgr.curPage++;
        });
    }
    /// <summary>
    /// 刷新card详情
    /// </summary>
    private void updateCardDetail(int cardID, LibraryHero tagInf)
    {

        // Opens the character detail page for cardID and lets the arrows step through the owned
        // cards of the same part, one card per page. Each page change updates CurCardID, clears
        // the card's new flag and records which grid page it sits on, so going back to the gallery
        // lands on that card. The starting page is the index of cardID among the owned cards.
        List<Card> partCards = cards.FindAll((Card c) =>
        {
            return c.part == tagInf.parts;
        });

        List<Card> partExitsCards = partCards.FindAll((Card c) =>
        {
            return PlayerData.Instance.cards.Exists((HeroCard cc) =>
            {
                return c.card_id == cc.baseCard.card_id;
            });
        });

        // Switching the panel first makes the Character view active before its widgets are filled.
        curPanel = LibraryPanelType.Character;
        // One page per owned card, so the last page index is the owned count minus one.
        characterPageMgr = new PageManager(false, 0, 0, partExitsCards.Count - 1);
        characterPageMgr.changePg += delegate ()
        {
            Transform characterTs = transform.Find("Library/Profiles/Character");
            // Stops without change when the view is missing or the page index is past the owned
            // list.
            if (characterTs == null || characterPageMgr.curPage >= partExitsCards.Count)
            {
                return;
            }
            var characterInfo = partExitsCards[characterPageMgr.curPage];

            CurCardID = characterInfo.card_id;
            characterInfo.card_id.ClearNew();
            // The grid page is the card's index among all cards of the part divided by ten.
            // Example: index 14 gives page 1, so OnBack to the gallery opens page 1.
            profPage4Character = partCards.FindIndex((Card c) =>
            {
                return c.card_id == characterInfo.card_id;
            }) / 10;

            Util.Text(characterTs.Find("title/name"), StrUtil.GetText(characterInfo.title) + "  " + StrUtil.GetText(characterInfo.card_name));
            Util.Text(characterTs.Find("Label_1"), characterInfo.jp_cv);
            Util.Text(characterTs.Find("Label_2"), characterInfo.cn_cv);
            Util.Text(characterTs.Find("Label_3"), characterInfo.painter);
            Util.Text(characterTs.Find("biography/contentPanel/content/label"), characterInfo.detailed_desc);
            Util.DoSkin(characterTs.Find("CharacterTexture"), characterInfo.card_id, SkinType.Story);
            Util.SpriteName<string>(Util.FindSafe(characterTs, "title/type"), "F" + characterInfo.class_type);

            Transform storyLabelTs = characterTs.Find("biography/contentPanel/content/label");
            // The biography label's local y is reset to -36 on every page, so a new character's
            // text is not shown at the previous scroll offset.
            if (storyLabelTs != null)
                storyLabelTs.localPosition = new Vector2(storyLabelTs.localPosition.x, -36);
            // Each voice button is shown only when the matching voice resource for this card loads
            // from ResLoader.
            Util.SetActiveSafe(characterTs.Find("Label_1/Sprite"), ResLoader.Load("se/voice/jp/card/" + characterInfo.card_id) != null);
            Util.SetActiveSafe(characterTs.Find("Label_2/Sprite"), ResLoader.Load("se/voice/ch/card/" + characterInfo.card_id) != null);
            Util.SetActiveSafe(characterTs.Find("Left"), !characterPageMgr.isMinPage);
            Util.SetActiveSafe(characterTs.Find("Right"), !characterPageMgr.isMaxPage);
            Util.SetActiveSafe(characterTs.Find("title/num"), false);

            // The enlarge button fills the Browse overlay with the full art, name and description
            // and hides the ResourcesBar; HideSelf shows the bar again when the overlay is closed.
            Util.OnClick(characterTs.Find("jiaBtn"), delegate (GameObject g)
            {
                Transform browseTs = characterTs.Find("Browse");
                if (browseTs != null)
                {
                    Util.DoSkin(browseTs.Find("fullPic"), characterInfo.card_id, SkinType.Full);
                    Util.Text(browseTs.Find("name"), characterInfo.card_name);
                    Util.Text(browseTs.Find("desc"), characterInfo.detailed_desc);
                    Util.SetActiveSafe(browseTs, true);
                    Util.SetActiveSafe(transform.Find("ResourcesBar"), false);
                }
            });
			// The story button appears only when the card id, as a string, is in the
			// server-provided legend_card_list, and only then is its click bound to the story
			// popup.
			bool hasStory = PlayerData.Instance.Switch.legend_card_list.Contains(characterInfo.card_id.ToString());


            Util.SetActiveSafe(characterTs.Find("biography/btn"), hasStory);
            if(hasStory){
                Util.OnClick(characterTs.Find("biography/btn"), delegate (GameObject g)
                {
                    updateCardStory(characterInfo.card_id);
                });
            }


            Util.OnClick(characterTs.Find("Label_1/Sprite"), delegate (GameObject g)
            {
                AudioManager.Instance.playCharacterSound("se/voice/jp/card/" + characterInfo.card_id, characterTs.gameObject);
            });
            Util.OnClick(characterTs.Find("Label_2/Sprite"), delegate (GameObject g)
            {
                AudioManager.Instance.playCharacterSound("se/voice/ch/card/" + characterInfo.card_id, characterTs.gameObject);
            });

            // Dress-up uses CurCardID, which always holds the card of the page currently shown.
            Util.OnClick(characterTs.Find("dressBtn"), delegate (GameObject g)
            {
                OnSkinOpen(CurCardID, tagInf);
            });

        };
        // FindIndex returns -1 when cardID is not among the owned cards of this part; the
        // handler's guard only rejects indexes past the end of the list.
        characterPageMgr.curPage = partExitsCards.FindIndex((Card c) =>
        {
            return c.card_id == cardID;
        });
        Util.OnClick(transform.Find("Library/Profiles/Character/Left"), delegate (GameObject g)
        {
            characterPageMgr.curPage--;
        });
        Util.OnClick(transform.Find("Library/Profiles/Character/Right"), delegate (GameObject g)
        {
            characterPageMgr.curPage++;
        });
    }

    /// <summary>
    /// Replaces the character view with the dress-up view for the same set of owned cards and
    /// rebinds characterPageMgr and the dress-up arrows to it. Each page lists the card's skins in
    /// a scroll list; tapping a skin previews it through SetSelectSkin, and btn_1 confirms it
    /// locally and then sends the change to the server.
    /// </summary>
    private void OnSkinOpen(int cardID, LibraryHero tagInf)
    {
        Transform characterTs = transform.Find("Library/Profiles/Character");
        Util.SetActiveSafe(characterTs, false);

        Transform dlg = transform.Find("Library/Profiles/Dressup");
        Util.SetActiveSafe(dlg, true);

        List<Card> partCards = cards.FindAll((Card c) =>
        {
            return c.part == tagInf.parts;
        });

        List<Card> partExitsCards = partCards.FindAll((Card c) =>
        {
            return PlayerData.Instance.cards.Exists((HeroCard cc) =>
            {
                return c.card_id == cc.baseCard.card_id;
            });
        });

        // characterPageMgr is replaced, so the character view's arrows, which increment the same
        // field, will drive this manager from now on.
        characterPageMgr = new PageManager(false, 0, 0, partExitsCards.Count - 1);
        characterPageMgr.changePg += delegate ()
        {
            // The current page must be a valid owned index; this handler does not check bounds the
            // way the detail page does.
            var characterInfo = partExitsCards[characterPageMgr.curPage];
            List<Skin> skins = SkinMgr.Instance.GetSkins(characterInfo.card_id);

            CurCardID = characterInfo.card_id;
            characterInfo.card_id.ClearNew();
            profPage4Character = partCards.FindIndex((Card c) =>
            {
                return c.card_id == characterInfo.card_id;
            }) / 10;

            // reloadSkin is declared before it is assigned because btn_1's handler inside it calls
            // reloadSkin again after confirming.
            System.Action reloadSkin = null;
            reloadSkin = delegate ()
            {
                Util.DoSkin(dlg.Find("CharacterTexture"), characterInfo.card_id, SkinType.Story, true);

                Transform req = dlg.Find("Label_2");
                // reqStar is the star level that unlocks the skin. Values of 99 or more are
                // treated as skins that stars cannot unlock, so only ownership counts for them.
                int reqStar = SkinMgr.Instance.GetSkinReq(characterInfo.card_id);
                // btn_1 is hidden while the selected skin is the card's original skin, since there
                // is nothing to confirm.
                bool isOriginSkin = SkinMgr.Instance.GetOriginSkin(CurCardID) == SkinMgr.Instance.GetSelectSkin(CurCardID);
                Data.Skin skin = SkinMgr.Instance.GetSelectSkinDetail(CurCardID);
                Util.Text(dlg.Find("title"), skin != null ? StrUtil.GetText(skin.skin_name) : string.Empty);

                bool has = false;
                if (skin != null)
                {
                    // Owning a skin means the player's loot count for that skin id is above zero.
                    has = PlayerData.Instance.getLootNums(ItemType.Skin, skin.skin_id.ToString()) > 0;
                }

                HeroCard ownedHero = PlayerData.Instance.cards.Find((HeroCard c) =>
                {
                    return c.baseCard.card_id == CurCardID;
                });

                Util.SetActiveSafe(dlg.Find("btn_1"), !isOriginSkin);
                // Shows the star requirement when reqStar is between 1 and 98, the hero is owned
                // and its star is lower. Otherwise the not-obtained text is shown only if the skin
                // is not owned, is not the card's own resource and the hero cannot meet reqStar;
                // else the label is empty. Example: reqStar 5 with a 3-star hero shows the
                // requirement.
                Util.Text(req,
                    reqStar > 0 && reqStar < 99 && ownedHero != null && ownedHero.star < reqStar ?
                    StrUtil.GetText("{0}星后可解锁皮肤", reqStar)
                    : StrUtil.GetText((!has && (skin == null || skin.card_id != skin.resource_id) && (ownedHero == null || ownedHero.star < reqStar)) ? "未获得" : string.Empty));
                Util.OnClick(dlg.Find("btn_1"), delegate (GameObject b)
                {
                    HeroCard curHero = PlayerData.Instance.cards.Find((HeroCard c) =>
                    {
                        return c.baseCard.card_id == CurCardID;
                    });

                    if (curHero == null)
                    {
                        return;
                    }
                    // Confirmation is refused with a tip when stars are too low for a star-gated
                    // skin, or when a skin that stars cannot unlock (reqStar 99 or more) is not
                    // owned.
                    if (curHero.star < reqStar && reqStar < 99)
                    {
                        Util.Tip(StrUtil.GetText("星数不足"));
                        return;
                    }
                    if (reqStar >= 99 && !has)
                    {
                        Util.Tip(StrUtil.GetText("未获得"));
                        return;
                    }

                    // The selection is confirmed and redrawn locally before the server answers;
                    // only the hero's stored skin_id waits for code 0.
                    SkinMgr.Instance.ConfirmSelectSkin(CurCardID);
                    reloadSkin();

                    HeroCard hero = PlayerData.Instance.GetCardByTypeID(CurCardID);
                    if (hero == null)
                    {
                        return;
                    }
                    int skinid = SkinMgr.Instance.GetSelectSkin(CurCardID);
                    ServerSender.Instance.StartCoroutine(
                        ServerCommand.create(Command.HeroChangeskin, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                        .addPostValue<int>("heroid", hero.hero.heroid)
                        .addPostValue<int>("skin_id", skinid != hero.typeId ? skinid : 0)
                        .send<HeroChangeskinResponce>(delegate (int code, HeroChangeskinResponce obj)
                        {
                            if (code != 0)
                            {
                                return;
                            }
                            hero.hero.skin_id = skinid != hero.typeId ? skinid : 0;
                        }
                        ));

                }, false);
                SkeletonAnimation spine = dlg.GetComponentInChildren<SkeletonAnimation>();
                string spinePath = Util.GetSkinPath(characterInfo.card_id, SkinType.Skeleton, true);
                // When the skeleton asset for this skin cannot be loaded, the path is printed and
                // a fixed fallback skeleton is loaded instead.
                SkeletonDataAsset spineSrc = ResLoader.Load(spinePath) as SkeletonDataAsset;
                if (spineSrc == null)
                {
                    print(spinePath + "not found!");
                    spineSrc = ResLoader.Load("spine/30501/30501_SkeletonData") as SkeletonDataAsset;
                }

                spine.skeletonDataAsset = spineSrc;
                // A missing animation state is created from the new data before Initialize(true)
                // rebuilds the skeleton with the replaced asset.
                if (spine.state == null)
                {
                    spine.state = new Spine.AnimationState(spineSrc.GetAnimationStateData());
                    if (spine.Skeleton != null)
                    {
                        Debug.Log("init suc");
                    }
                }
                spine.Initialize(true);
            };
            reloadSkin();

            MyWrapContent wrap = dlg.GetComponentInChildren<MyWrapContent>();
            // Skin rows use the raw index r with an unreversed wrap; rows with r outside the skin
            // list are hidden.
            wrap.ResetIndex(skins.Count, false);
            wrap.onInitializeItem = delegate (GameObject go, int i, int r)
            {
                Transform skinTs = go.transform;
                int index = r;

                bool have = index >= 0 && index < skins.Count;
                Util.SetActiveSafe(go.transform, have);
                if (have)
                {
                    Skin info = skins[index];
                    Util.DoTexture(skinTs.Find("hero"), "heros/card/" + info.resource_id, false);
                    Util.SetActiveSafe(skinTs.Find("black"), false);
                    Util.SetActiveSafe(skinTs.Find("icon_new"), false);
                    Util.SetActiveSafe(skinTs.Find("drop"), false);
                    int curSelect = SkinMgr.Instance.GetSelectSkin(info.card_id);
                    Util.SetActiveSafe(skinTs.Find("selected"), curSelect == info.skin_id);

                    // Tapping a skin only changes the previewed selection; it is kept permanently
                    // through ConfirmSelectSkin on btn_1. UpdateAllItem redraws every row so the
                    // selected marker moves.
                    Util.OnClick(skinTs, delegate (GameObject oo)
                    {
                        SkinMgr.Instance.SetSelectSkin(info.card_id, info.skin_id);
                        reloadSkin();
                        wrap.UpdateAllItem();
                    });
                }
            };

            // The skin rows are refreshed immediately, then the scroll view is nudged by 0.01 and
            // reset to its start position.
            wrap.UpdateAllItem();
            if (wrap.transform.GetComponentInParent<UIScrollView>() != null)
            {
                wrap.transform.GetComponentInParent<UIScrollView>().Scroll(0.01f);
            }

            wrap.ResetPosition();

            Util.SetActiveSafe(dlg.Find("Left"), !characterPageMgr.isMinPage);
            Util.SetActiveSafe(dlg.Find("Right"), !characterPageMgr.isMaxPage);
        };
        characterPageMgr.curPage = partExitsCards.FindIndex((Card c) =>
        {
            return c.card_id == cardID;
        });
        Util.OnClick(dlg.Find("Left"), delegate (GameObject g)
        {
            characterPageMgr.curPage--;
        });
        Util.OnClick(dlg.Find("Right"), delegate (GameObject g)
        {
            characterPageMgr.curPage++;
        });
    }

    /// <summary>
    /// 刷新story列表及翻页
    /// </summary>
    private void updateStory(LibraryStory tagInf)
    {
        // Fills the story map list for one story tab. Each map row shows its number and name, or
        // "???" while locked; clicking an unlocked map opens popup_1 and fills it with that map's
        // stages through updateStages. Clicking an unlocked stage joins its AVG index lists and
        // starts an AVG with them.
        Transform storyPanelTs = transform.Find("Library/Story");
        Transform mapsTs = Util.FindSafe(storyPanelTs, "Maps");
        Transform stagePopTs = Util.FindSafe(storyPanelTs, "popup_1");
        Transform stagesTs = Util.FindSafe(stagePopTs, "Stages");

        if (mapsTs == null || stagesTs == null || tagInf == null)
        {
            return;
        }

        // Collects the stages of one map and type and binds them to the stage wrap. Only stages of
        // map 0, or stages whose first start or end index is non-zero, are listed.
        System.Action<int, int> updateStages = (int mapid, int typeid) =>
        {
            var stages = new List<TuituStageinfo>();
            foreach (var item in TuituStageinfo.items.Values)
            {
                if (item.type_id == typeid && item.map_id == mapid)
                {
                    // Example: a stage of map 3 with index_start {0} and index_end {} is skipped;
                    // the same stage with index_start {5, 9} is listed.
                    if (mapid == 0 || (item.index_start.Count > 0 && item.index_start[0] != 0) || (item.index_end.Count > 0 && item.index_end[0] != 0))
                    {
                        stages.Add(item);
                    }
                }
            }
            Util.Text(stagePopTs.Find("box/label"), string.Empty);
            Util.OnClick(stagePopTs.Find("Black"), delegate (GameObject go)
            {
                stagePopTs.gameObject.SetActive(false);
            });
            MyWrapContent wrap = Util.GetComponetSafe<MyWrapContent>(stagesTs.Find("WrapContent"));
            if (wrap == null)
            {
                return;
            }
            // The reversed wrap passes row indexes as 0, -1, -2 and so on; they are negated below
            // so r = -3 shows stages[3].
            wrap.ResetIndex(stages.Count, true);
            wrap.onInitializeItem = delegate (GameObject go, int i, int r)
            {
                Transform stageTs = go.transform;
                int index = -r;

                bool have = index >= 0 && index < stages.Count;
                NGUITools.SetActiveChildren(go, have);
                if (have)
                {
                    var stageInfo = stages[index];
                    // A stage counts as unlocked when DidTuituUnload reports true for its map, its
                    // type and its stage_id plus one.
                    bool can = PlayerData.Instance.DidTuituUnload(new List<int>() { stageInfo.map_id, stageInfo.type_id, stageInfo.stage_id + 1 });
                    string mapNum = Util.NumberFormat(mapid);
                    // When NumberFormat returns an empty string for the map id, a fixed text is
                    // used in place of the number; every listed row rewrites the same popup
                    // header.
                    mapNum = mapNum == string.Empty ? StrUtil.GetText("str_10122") : mapNum;
                    Util.Text(stagePopTs.Find("box/label"), StrUtil.GetText("str_10123") + mapNum + StrUtil.GetText("str_10124"));
                    Util.Text(stageTs.Find("Label"), !can ? "???" : stageInfo.stage_name);
                    Util.OnClick(stageTs.Find("box"), delegate (GameObject g)
                    {
                        Debug.Log(stageInfo.stage_name);
                        if (!can)
                        {
                            return;
                        }
                        // The AVG list is index_start, then a 0 separator, then index_end, each
                        // part only if its first value is non-zero. Example: start {5, 9} and end
                        // {12, 14} give {5, 9, 0, 12, 14}.
                        var l = new List<int>();
                        if (stageInfo.index_start.Count > 0 && stageInfo.index_start[0] != 0)
                        {
                            l.AddRange(stageInfo.index_start);
                        }
                        if (stageInfo.index_end.Count > 0 && stageInfo.index_end[0] != 0)
                        {
                            l.Add(0);
                            l.AddRange(stageInfo.index_end);
                        }

                        //大逃杀关卡
                        if (stageInfo.map_id == 0)
                        {
                            // Map 0 stages 1 to 3 append fixed index lists in the same start, 0,
                            // end layout; other stage ids add nothing.
                            switch (stageInfo.stage_id)
                            {
                                case 1:
                                    l.AddRange(new int[] { 1, 7, 0, 9, 28 });
                                    break;
                                case 2:
                                    l.AddRange(new int[] { 29, 39, 0, 42, 48, 50, 61 });
                                    break;
                                case 3:
                                    l.AddRange(new int[] { 807, 822, 0, 823, 846 });
                                    break;
                                default: break;
                            }
                        }

                        // No AVG is created when the list stays empty; errors from InitAvg are
                        // logged rather than thrown.
                        if (l.Count > 0)
                        {
                            GameObject avgGo = Util.AddAvg(this.gameObject);
                            if (avgGo != null)
                            {
                                try
                                {
                                    AVGManager avg = avgGo.GetComponent<AVGManager>();
                                    avg.InitAvg(l, 0);
                                }
                                catch (System.Exception err)
                                {
                                    Util.writeLog(err);
                                }
                            }
                        }
                    });
                }
            };
            wrap.ResetPosition();
        };

        // Maps come from the tab's parts; parts that produce no TuituMapinfo are dropped, so the
        // map rows can be fewer than the parts.
        var maps = new List<TuituMapinfo>();
        foreach (var item in tagInf.parts)
        {
            TuituMapinfo map = TuituMapinfo.create(item);
            if (map != null)
            {
                maps.Add(map);
            }
        }
        MyWrapContent mapWrap = Util.GetComponetSafe<MyWrapContent>(mapsTs.Find("WrapContent"));
        if (mapWrap == null)
        {
            return;
        }
        mapWrap.ResetIndex(maps.Count, true);
        mapWrap.onInitializeItem = delegate (GameObject go, int i, int r)
        {
            Transform nodeTs = go.transform;
            int index = -r;

            bool have = index >= 0 && index < maps.Count;
            NGUITools.SetActiveChildren(go, have);
            if (have)
            {
                var mapInfo = maps[index];
                // A map counts as unlocked when DidTuituUnload reports true for its map id, its
                // type and 0 as the stage.
                bool can = PlayerData.Instance.DidTuituUnload(new List<int>() { mapInfo.map_id, mapInfo.type_id, 0 });
                string mapNum = Util.NumberFormat(mapInfo.map_id);
                mapNum = mapNum == string.Empty ? StrUtil.GetText("str_10122") : mapNum;
                Util.Text(nodeTs.Find("Label_1"), StrUtil.GetText("str_10123") + mapNum + StrUtil.GetText("str_10124"));
                Util.Text(nodeTs.Find("Label_2"), !can ? "???" : mapInfo.map_name);
                Util.SetActiveSafe(nodeTs, true);

                // Clicks on locked maps are ignored; otherwise the stage popup is shown before its
                // rows are rebuilt.
                Util.OnClick(nodeTs.Find("SlicedSprite (Row Outline)"), delegate (GameObject g)
                {
                    if (!can)
                    {
                        return;
                    }
                    Util.SetActiveSafe(storyPanelTs.Find("popup_1"), true);
                    updateStages(mapInfo.map_id, mapInfo.type_id);
                });
            }
        };
        mapWrap.ResetPosition();
    }
    /// <summary>
    /// 刷新profilesTab
    /// </summary>
    private void selectCardTab(int tagId)
    {
        // Turns on the gallery tab whose name equals tagId. UIToggle only raises onChange when its
        // value changes, so an already active tab gets onChange executed by hand to refresh the
        // grid.
        Transform tabsTs = transform.Find("Library/Profiles/Cards/Taps");
        Transform tabTs = Util.FindSafe(tabsTs, tagId.ToString());

        UIToggle tagTg = Util.GetComponetSafe<UIToggle>(tabTs);
        if (tagTg != null)
        {
            if (tagTg.value)
            {
                EventDelegate.Execute(tagTg.onChange);
            }
            tagTg.Set(true);
        }
    }

    /// <summary>
    /// 刷新storyTab
    /// </summary>
    private void selectStoryTab(int tagId)
    {
        // Same as selectCardTab but for the story tabs, whose onChange calls updateStory.
        Transform tabsTs = transform.Find("Library/Story/Taps");
        Transform tabTs = Util.FindSafe(tabsTs, tagId.ToString());

        UIToggle tagTg = Util.GetComponetSafe<UIToggle>(tabTs);
        if (tagTg != null)
        {
            if (tagTg.value)
            {
                EventDelegate.Execute(tagTg.onChange);
            }
            tagTg.Set(true);
        }
    }
    /// <summary>
    /// 初始card板块
    /// </summary>
    private void initCardSection()
    {
        // Builds one gallery tab per LibraryHero entry, reusing the "tab" template for the first
        // and cloning it for the rest. Each tab is named by its id so selectCardTab can find it,
        // and its onChange calls updateProfiles only when the toggle turns on. The grid is
        // repositioned once all tabs exist.
        Transform tabsTs = transform.Find("Library/Profiles/Cards/Taps");
        Transform tabDemo = tabsTs.Find("tab");
        if (tabsTs == null || tabDemo == null)
        {
            return;
        }

        // LibraryHero.create(0) is called before LibraryHero.items is read; its result is not
        // used.
        LibraryHero.create(0);
        List<LibraryHero> tags = LibraryHero.items.Values.ToList<LibraryHero>();
        for (int i = 0; i < tags.Count; i++)
        {
            GameObject tab;
            // The template itself becomes the first tab, so there are exactly as many tabs as
            // entries and no spare template is left visible.
            if (i > 0)
            {
                tab = NGUITools.AddChild(tabsTs.gameObject, tabDemo.gameObject);
                tab.transform.localScale = tabDemo.localScale;
            }
            else
            {
                tab = tabDemo.gameObject;
            }

            var tagInf = tags[i];

            tab.name = tagInf.id + string.Empty;
            var tagName = StrUtil.GetText(tagInf.name);
            Util.Text(tab.transform.Find("Background/Label"), tagName);
            Util.Text(tab.transform.Find("Checkmark/Label"), tagName);
            // UIToggle also raises onChange when a tab turns off, so the value check keeps the
            // grid from being rebuilt for the tab being deselected.
            tab.GetComponent<UIToggle>().onChange.Add(new EventDelegate(() =>
            {
                UIToggle tg = tab.GetComponent<UIToggle>();
                if (tg.value)
                {
                    updateProfiles(tagInf);
                }
            }));
        }
        tabsTs.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 初始story板块
    /// </summary>
    private void initStorySection()
    {
        // Builds the story tabs from LibraryStory the same way initCardSection builds gallery
        // tabs; turning a tab on calls updateStory with its entry.
        Transform tabsTs = transform.Find("Library/Story/Taps");
        Transform tabDemo = tabsTs.Find("tab");
        if (tabsTs == null || tabDemo == null)
        {
            return;
        }

        LibraryStory.create(0);
        List<LibraryStory> tags = LibraryStory.items.Values.ToList<LibraryStory>();
        for (int i = 0; i < tags.Count; i++)
        {
            GameObject tab;
            if (i > 0)
            {
                tab = NGUITools.AddChild(tabsTs.gameObject, tabDemo.gameObject);
                tab.transform.localScale = tabDemo.localScale;
            }
            else
            {
                tab = tabDemo.gameObject;
            }

            var tagInf = tags[i];
            tab.name = tagInf.id + string.Empty;
            var tagName = StrUtil.GetText(tagInf.name);
            Util.Text(tab.transform.Find("Background/Label"), tagName);
            Util.Text(tab.transform.Find("Checkmark/Label"), tagName);
            tab.GetComponent<UIToggle>().onChange.Add(new EventDelegate(() =>
            {
                UIToggle tg = tab.GetComponent<UIToggle>();
                if (tg.value)
                {
                    updateStory(tagInf);
                }
            }));
        }
        tabsTs.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Opens, or reuses, the personal story popup under the character view and fills up to four
    /// rows with the card's stages, whose keys are built from the card id. Each row shows
    /// completed, locked and reason marks plus its rewards. Its button plays the stage's AVG and
    /// then either starts a story battle or reports the stage as done through doStoryStage.
    /// </summary>
    private void updateCardStory(int cardID)
    {
        Card cardInfo = Card.create(cardID);
        if (cardInfo == null)
        {
            return;
        }

        // Without a story map for this card a tip is shown and no popup opens.
        var map = TuituMapinfo.create(cardInfo.card_id + "_7");
        if (map == null)
        {
            Util.Tip(StrUtil.GetText("未配置角色故事"));
            return;
        }

        Transform panel = transform.Find("Library/Profiles/Character/PopupStory");
        // The popup is created from the library/PopupStory prefab only when it does not exist yet;
        // clicking its backdrop destroys it, so the next call builds a fresh one.
        if (panel == null)
        {
            GameObject go = NGUITools.AddChild(transform.Find("Library/Profiles/Character").gameObject, ResLoader.Load("library/PopupStory") as GameObject);
            if (go == null)
            {
                return;
            }
            go.name = "PopupStory";
            panel = go.transform;
        }
        Debug.Log(cardInfo.card_id);
        Util.OnClick(panel.Find("black"), delegate (GameObject go)
        {
            UnityEngine.GameObject.Destroy(panel.gameObject);
        });
        Debug.Log("=========stage num:" + map.stage_num);

        UITable table = Util.GetComponetSafe<UITable>(panel.Find("Scroll View/Table"));
        if (table == null)
        {
            return;
        }
        Util.Text(panel.Find("Title"), cardInfo.card_name);
        // The table must have at least four children, one per story row.
        for (int i = 0; i < 4; i++)
        {
            Transform item = table.transform.GetChild(i);
            if (item == null)
            {
                continue;
            }
            var stage = TuituStageinfo.create(cardInfo.card_id + "_7_" + (i + 1));
            // A row is shown only if its number is within the map's stage_num and its stage config
            // exists. Example: stage_num 2 shows rows 0 and 1 and hides rows 2 and 3.
            var showItem = i < map.stage_num && stage != null;
            Util.SetActiveSafe(item, showItem);
            if (!showItem)
            {
                continue;
            }

            //check unload situations
            bool pass = isStageCompleted(stage.map_id, stage.stage_id);
            bool targetCanDo = false;
            bool iscompleted = false;
            // showFrameGroup is true only when both the previous story stage is completed and the
            // unlock target is reached; the two out values say which one is missing.
            var showFrameGroup = isStageUnLock(stage.map_id, stage.stage_id, out iscompleted, out targetCanDo);

            Util.SetActiveSafe(item.Find("overIcon"), pass);
            Util.SetActiveSafe(item.Find("lockIcon"), !showFrameGroup);
            Util.SetActiveSafe(item.Find("TitleLabel"), !showFrameGroup);
            // Text for an unmet unlock target is built from the first three unlock_stage values: a
            // map number, a map type name and a stage number. An unmet previous stage shows its
            // own text instead; with both missing, the target text is shown.
            if (!targetCanDo)
            {
                if (stage.unlock_stage.Count > 2)
                {
                    string txt = StrUtil.GetText("str_10028", Util.NumberFormat(stage.unlock_stage[0])) + Util.MapTypeName(stage.unlock_stage[1]) + StrUtil.GetText("str_10425", stage.unlock_stage[2]);
                    Util.Text(item.Find("TitleLabel"), txt);
                }
            }
            else
            {
                if (!iscompleted)
                {
                    Util.Text(item.Find("TitleLabel"), StrUtil.GetText("完成上一个个人故事"));
                }
            }
            // The row's tween is only enabled when the stage is unlocked.
            item.Find("SlicedSprite (Row Outline)").GetComponent<UIPlayTween>().enabled = showFrameGroup;
            Util.Text(item.Find("Name"), stage.stage_name);

            Util.OnClick(item.Find("tween/btn"), delegate (GameObject o)
            {
                Debug.Log("stage start:" + stage.stage_id);
                // A stage has no AVG when index_start is empty or holds a single 0.
                bool noAvg = stage.index_start.Count == 0 || (stage.index_start.Count == 1 && stage.index_start[0] == 0);

                // The battle path saves the scene, stores the stage as the current one and creates
                // a story battle. Its end callback sets FirstPanel to Character so that, when this
                // panel is enabled again, OnEnable reopens the character page.
                System.Action fight = new System.Action(delegate ()
                {
                    HelixSingleton<SceneMgr>.Instance.Save();

                    var performStageInfo = new StageInfo(stage);
                    PlayerData.Instance.currentStage = performStageInfo;

                    BattleSceneController.createBattle(
                        performStageInfo,
                        null,
                        0,
                        BattleType.Story,
                        delegate (bool win, string report)
                        {
                            FirstPanel = LibraryPanelType.Character;
                            if (BattleSceneController.Instance != null)
                            {
                                BattleSceneController.Instance.BattleEnd(win);
                            }
                        }
                    );
                });

                // Runs cbk straight away when the stage has no AVG. Otherwise an AVG object is
                // added, started with the first two index_start values when there are at least
                // two, and cbk is chained to OnEnd when skipping is allowed or to OnEndIntegrity
                // when it is not.
                System.Action<System.Action, bool> avg = new System.Action<System.Action, bool>(delegate (System.Action cbk, bool canSkip)
                {
                    if (noAvg)
                    {
                        cbk();
                        return;
                    }
                    GameObject avgGo = Util.AddAvg(this.gameObject);
                    if (avgGo != null)
                    {
                        AVGManager avgMgr = avgGo.GetComponent<AVGManager>();
                        if (stage.index_start.Count > 1)
                        {
                            avgMgr.InitAvg(stage.index_start[0], stage.index_start[1]);
                        }
                        if (canSkip)
                        {
                            avgMgr.OnEnd += delegate ()
                            {
                                cbk();
                            };
                        }
                        else
                        {
                            avgMgr.OnEndIntegrity += delegate ()
                            {
                                cbk();
                            };
                        }
                    }
                });

                // Battle stages (battle == 1) play the AVG and then fight; other stages play the
                // AVG, report the stage through doStoryStage and remove the AVG object.
                if (stage.battle == 1)
                {
                    avg(delegate ()
                    {
                        fight();
                    }, true);
                }
                else
                {
                    avg(delegate ()
                    {
                        StartCoroutine(doStoryStage(stage));
                        var avgGo = GameObject.Find(Util.AVGName);
                        if (avgGo != null)
                        {
                            UnityEngine.GameObject.Destroy(avgGo);
                        }
                    }, true);
                }
            });

            var keys = stage.displayItems();
            for (int j = 0; j < 4; j++)
            {
                bool exits = j < keys.Count;
                Transform itemTs = item.Find("tween/item (" + j + ")");
                if (itemTs == null)
                {
                    continue;
                }
                Util.SetActiveSafe(itemTs, exits);
                if (exits)
                {
                    int[] one = keys[j];
                    // Up to four reward slots; each uses values 3 and 4 of a displayItems entry
                    // with a count of 1, and slots past the list are hidden.
                    Util.updateAwardBox(itemTs, new List<int>() { one[3], one[4], 1 }, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Looks up the player's legend record whose card_key equals mapid as a string and the stage
    /// entry with that stageid. The stage counts as completed when its battle or story flag is 1; a
    /// missing record or stage returns false.
    /// </summary>
    public static bool isStageCompleted(int mapid, int stageid)
    {
        List<LegendCard> maps = PlayerData.Instance.legends;
        var map = maps.Find((LegendCard m) =>
        {
            return m.card_key == mapid.ToString();
        });
        if (map != null)
        {
            var stage = map.list.Find((LegendStage s) =>
            {
                return s.stageid == stageid;
            });
            if (stage != null)
            {
                return stage.battle == 1 || stage.story == 1;
            }
            else
                return false;
        }
        else
            return false;
    }

    /// <summary>
    /// A story stage is unlocked when two conditions hold: it is stage 1 or the previous stage is
    /// completed, and its unlock target is met. preCompleted and targetCanDo report the two
    /// conditions separately for the row texts; a missing stage config returns false with both out
    /// values false.
    /// </summary>
    public bool isStageUnLock(int mapid, int stageid, out bool preCompleted, out bool targetCanDo)
    {
        preCompleted = false;
        targetCanDo = false;

        var stage = TuituStageinfo.create(mapid + "_7_" + stageid);
        if (stage == null)
        {
            return false;
        }
        bool prePass = stage.stage_id == 1 || isStageCompleted(stage.map_id, stage.stage_id - 1);
        // An unlock_stage starting with 0 has no target. Otherwise DidTuituUnload is asked about
        // that map and type with the stage number plus one. Example: {3, 1, 5} checks {3, 1, 6}.
        // The list needs at least three values when its first is non-zero.
        bool isUnload = stage.unlock_stage[0] == 0 ? true : PlayerData.Instance.DidTuituUnload(new List<int>() { stage.unlock_stage[0], stage.unlock_stage[1], stage.unlock_stage[2] + 1 });

        preCompleted = prePass;
        targetCanDo = isUnload;
        return prePass ? isUnload : false;
    }

    /// <summary>
    /// Same unlock rule without the out values, for callers that only need the combined result.
    /// </summary>
    public static bool isStageUnLock(int mapid, int stageid)
    {
        var stage = TuituStageinfo.create(mapid + "_7_" + stageid);
        if (stage == null)
        {
            return false;
        }
        bool prePass = stage.stage_id == 1 || isStageCompleted(stage.map_id, stage.stage_id - 1);
        bool isUnload = stage.unlock_stage[0] == 0 ? true : PlayerData.Instance.DidTuituUnload(new List<int>() { stage.unlock_stage[0], stage.unlock_stage[1], stage.unlock_stage[2] + 1 });
        return prePass ? isUnload : false;
    }

    /// <summary>
    /// Reports a non-battle story stage as done and, when the server has not yet given its award,
    /// claims it and shows a reward panel. The first request sends the story and battle flags as
    /// "1" or "0" from win and reads the award flag from the updated record; the second request
    /// only runs while that flag is not 1.
    /// </summary>
    private IEnumerator doStoryStage(TuituStageinfo stage, bool win = true)
    {
        bool getAward = false;
        yield return StartCoroutine(
            ServerCommand.create(Command.LegendStage, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue<int>("card_key", stage.map_id)
            .addPostValue<int>("stageid", stage.stage_id)
            .addPostValue<string>("story", win ? "1" : "0")
            .addPostValue<string>("battle", win ? "1" : "0")
            .send<LegendStageResponce>(delegate (int code, LegendStageResponce obj)
            {
                if (code == 0)
                {
                    Util.ResetLegendStage(obj.legend_stage, stage.map_id + string.Empty);
                    // getAward stays false when the first request fails, so the award request is
                    // still sent.
                    getAward = obj.legend_stage.award == 1;
                }
            })
        );
        if (!getAward)
        {
            yield return StartCoroutine(
                ServerCommand.create(Command.LegendAward, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue<int>("card_key", stage.map_id)
                .addPostValue<int>("stageid", stage.stage_id)
                .send<LegendAwardResponce>(delegate (int code, LegendAwardResponce obj)
                {
                    if (code == 0)
                    {
                        // The reward panel is only built for a win; a lost stage still sends the
                        // award request but shows nothing.
                        if (win)
                        {
                            Util.ResetLegendStage(obj.legend_stage, stage.map_id + string.Empty);
                            GameObject panel = GameObject.Find("BattleRewardPanel");
                            // An existing BattleRewardPanel is reused; a new one is parented under
                            // PopupStory with sorting order 200 so it is drawn over the story
                            // popup.
                            if (panel == null)
                            {
                                panel = NGUITools.AddChild(GameObject.Find("PopupStory"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
                                panel.name = "BattleRewardPanel";
                                panel.GetComponent<UIPanel>().sortingOrder = 200;
                            }
                            GameObject avg = GameObject.Find(Util.AVGName);
                            if (avg != null)
                            {
                                // Disabling the AVG background collider keeps the AVG from taking
                                // clicks meant for the reward panel.
                                Util.GetComponetSafe<BoxCollider>(avg.transform.Find("bg")).enabled = false;
                            }
                            for (int i = 1; i <= 3; i++)
                            {
                                Transform star = panel.transform.Find("Stars/Sprite" + i);
                                if (star != null)
                                {
                                    star.gameObject.SetActive(false);
                                }
                            }
                            // Rewards are merged by display key into {count, color, fragment flag,
                            // item type, id}. Example: two hero entries with the same card_key
                            // give count 2. Materials are keyed by their picture, so different
                            // materials sharing a picture merge into one slot.
                            Dictionary<string, int[]> lootList = new Dictionary<string, int[]>();

                            if (obj.herolist != null)
                            {
                                obj.herolist.ForEach((PveGetHero one) =>
                                {
                                    // Each hero entry adds one to the count; entries whose card
                                    // config is missing are not shown but still reach addLoot.
                                    bool exit = lootList.ContainsKey(one.card_key);
                                    if (exit)
                                    {
                                        lootList[one.card_key][0]++;
                                    }
                                    else
                                    {
                                        int cardid = int.Parse(one.card_key);
                                        Card info = Card.create(cardid);
                                        if (info != null)
                                        {
                                            lootList.Add(one.card_key, new int[] { 1, info.color_id, 0, (int)ItemType.Card, cardid });
                                        }
                                    }
                                });
                                PlayerData.Instance.addLoot(obj.herolist);
                            }
                            if (obj.itemlist != null)
                            {
                                obj.itemlist.ForEach((PveGetItem one) =>
                                {
                                    if (one.item_type == (int)ItemType.Material)
                                    {
                                        int matid = int.Parse(one.item_key);
                                        Data.Material info = Data.Material.create(matid);
                                        if (info != null)
                                        {
                                            bool exit = lootList.ContainsKey(info.pic.ToString());
                                            if (exit)
                                            {
                                                lootList[info.pic.ToString()][0] += one.item_num;
                                            }
                                            else
                                            {
                                                lootList.Add(info.pic.ToString(), new int[] { one.item_num, info.material_color, info.fragment, (int)ItemType.Material, matid });
                                            }
                                        }
                                    }
                                    else if (one.item_type == (int)ItemType.Item)
                                    {
                                        int itemid = int.Parse(one.item_key);
                                        Item info = Item.create(itemid);
                                        if (info != null)
                                        {
                                            bool exit = lootList.ContainsKey(info.id.ToString());
                                            if (exit)
                                            {
                                                lootList[info.id + string.Empty][0] += one.item_num;
                                            }
                                            else
                                            {
                                                lootList.Add(info.id.ToString(), new int[] { one.item_num, info.color_id, 0, (int)ItemType.Item, itemid });
                                            }
                                        }
                                    }
                                    else if (one.item_type == (int)ItemType.Other)
                                    {
                                        int itemid = int.Parse(one.item_key);
                                        OtherItem info = OtherItem.create(itemid);
                                        if (info != null)
                                        {
                                            bool exit = lootList.ContainsKey(info.id.ToString());
                                            if (exit)
                                            {
                                                lootList[info.id.ToString()][0] += one.item_num;
                                            }
                                            else
                                            {
                                                lootList.Add(info.id.ToString(), new int[] { one.item_num, info.color_id, 0, (int)ItemType.Other, itemid });
                                            }
                                        }
                                    }
                                });
                                PlayerData.Instance.addLoot(obj.itemlist);
                            }

                            if (obj.eqplist != null)
                            {
                                obj.eqplist.ForEach((PveGetEqp one) =>
                                {
                                    // Equipment entries with a count of 0 or less are left out of
                                    // the panel but still passed to addLoot.
                                    if (one.eqp_num > 0)
                                    {
                                        bool exit = lootList.ContainsKey(one.eqp_key);
                                        if (exit)
                                        {
                                            lootList[one.eqp_key][0] += one.eqp_num;
                                        }
                                        else
                                        {
                                            int eqpid = int.Parse(one.eqp_key);
                                            Equipment info = Equipment.create(eqpid);
                                            if (info != null)
                                            {
                                                lootList.Add(one.eqp_key, new int[] { one.eqp_num, info.eqp_color, 0, (int)ItemType.Equip, eqpid });
                                            }
                                        }
                                    }
                                });
                                PlayerData.Instance.addLoot(obj.eqplist);
                            }

                            // Slots beyond the merged reward count are hidden, and rewards beyond
                            // the slot count are not shown.
                            var entries = lootList.ToArray();
                            for (int i = 0; i < panel.transform.Find("Grid").childCount; i++)
                            {
                                Transform itemTs = panel.transform.Find("Grid").GetChild(i);
                                itemTs.gameObject.SetActive(i < lootList.Count);
                                if (i < lootList.Count)
                                {
                                    ItemType type = (ItemType)entries[i].Value[3];
                                    if (type == ItemType.Card)
                                    {
                                        Util.DoSkin(itemTs.Find("icon"), int.Parse(entries[i].Key), SkinType.Head);
                                    }
                                    else
                                    {
                                        Util.DoTexture(itemTs.Find("icon"), "award/" + entries[i].Key);
                                    }
                                    Util.MaskHeadIcon(itemTs.Find("icon"), type == ItemType.Card);
                                    // Counts of 1 or less show no number. Cards use the head skin
                                    // and a circle frame, other rewards the award texture and an
                                    // item frame.
                                    Util.Text(itemTs.Find("Label"), entries[i].Value[0] <= 1 ? string.Empty : (string.Empty + entries[i].Value[0]));
                                    Util.SpriteName(itemTs, type != ItemType.Card ? Util.Color2Item(entries[i].Value[1]) : Util.Color2Circle(entries[i].Value[1]));
                                    Util.SetActiveSafe(itemTs.Find("fragment"), entries[i].Value[2] == 1);

                                    var itemtip = itemTs.GetComponent<ItemTipController>();

                                    if (itemtip != null)
                                    {
                                        itemtip.Init(entries[i].Value[4], entries[i].Value[3]);
                                    }
                                }
                            }
                            Transform resGrid = panel.transform.Find("grid_res");
                            if (resGrid != null)
                            {
                                //exp
                                Util.SetActiveSafe(resGrid.Find("exp"), obj.exp != 0);
                                Util.Text(resGrid.Find("exp"), obj.exp);
                                //gold
                                Util.SetActiveSafe(resGrid.Find("0"), obj.gold != 0);
                                Util.Text(resGrid.Find("0"), obj.gold);
                            }
                            // Closing the reward panel destroys the AVG and the panel, then
                            // rebuilds the story popup with stage.map_id as the card id, matching
                            // how stage keys are built from the card id in updateCardStory.
                            Util.OnClick(panel.transform.Find("black").gameObject, delegate (GameObject o)
                            {
                                if (avg != null)
                                {
                                    GameObject.DestroyImmediate(avg);
                                }
                                GameObject.Destroy(panel);
                                updateCardStory(stage.map_id);
                            }, true);
                        }
                    }
                })
            );
        }
        else
        {
            // When the award was already given, only the AVG is removed and no panel is shown.
            GameObject avg = GameObject.Find(Util.AVGName);
            if (avg != null)
            {
                GameObject.DestroyImmediate(avg);
            }
        }
    }

    /// <summary>
    /// 返回键
    /// </summary>
    public void OnBack()
    {
        // Back from Cards or Story returns to the main menu and back from Character returns to the
        // gallery; from the main menu and from popup panels it leaves for the main scene.
        // FirstPanel is reset first so a later re-enable starts on the main menu.
        FirstPanel = LibraryPanelType.Main;
        if (curPanel == LibraryPanelType.Main)
        {
            HelixSingleton<SceneMgr>.Instance.Push(GScene.Main);
        }
        else if (curPanel == LibraryPanelType.Cards || curPanel == LibraryPanelType.Story)
        {
            curPanel = LibraryPanelType.Main;
        }
        else if (curPanel == LibraryPanelType.Character)
        {
            curPanel = LibraryPanelType.Cards;
        }
        else
        {
            HelixSingleton<SceneMgr>.Instance.Push(GScene.Main);
        }
    }

    /// <summary>
    /// Closes an overlay such as Browse and shows the ResourcesBar that the enlarge button hid.
    /// </summary>
    public void HideSelf(GameObject go)
    {
        if (go != null)
        {
            go.SetActive(false);
            Util.SetActiveSafe(transform.Find("ResourcesBar"), true);
        }
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // While the character view's AudioSource plays a voice clip the background music is
        // lowered to 0.1, and it returns to the configured volume when playback stops.
        var chara = Util.GetComponetSafe<AudioSource>(transform.Find("Library/Profiles/Character"));
        bool curPlaying = chara != null && chara.isPlaying;
        AudioManager.Instance.setBGMVolume(curPlaying ? 0.1f : AudioManager.Instance.BgmVolume);
        var storyPop = transform.Find("Library/Profiles/Character/PopupStory");
        if (storyPop != null)
        {
            // While the story popup is active its table is repositioned every frame, so rows
            // hidden or shown in updateCardStory are laid out again.
            var tb = Util.GetComponetSafe<UITable>(transform.Find("Library/Profiles/Character/PopupStory/Scroll View/Table"));
            if (tb != null && tb.gameObject.activeInHierarchy)
            {
                tb.repositionNow = true;
            }
        }
    }

    /// <summary>
    /// Stops the SMS countdown so CheckTime is not invoked on a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        CancelInvoke("CheckTime");
    }

    /// <summary>
    /// One tick of the SMS countdown. While phoneCodeSec is above 0 it shows the remaining seconds
    /// and the waiting button btn_22; at 0 or below it clears the label, restores btn_2 and stops
    /// repeating. Example: starting at 60, ticks show 60 down to 1, the next clears the label and
    /// the value ends at -1.
    /// </summary>
    private void CheckTime()
    {
        Transform popup_4 = transform.Find("Library/Main/PopupPanel_4");
        if (popup_4 != null)
        {
            Util.Text(popup_4.Find("Label_3"), phoneCodeSec > 0 ? StrUtil.GetText("str_10306", phoneCodeSec) : string.Empty);
            Util.SetActiveSafe(popup_4.Find("btn_2"), phoneCodeSec <= 0);
            Util.SetActiveSafe(popup_4.Find("btn_22"), phoneCodeSec > 0);
        }
        if (phoneCodeSec <= 0)
        {
            CancelInvoke("CheckTime");
        }
        phoneCodeSec--;
    }

    /// <summary>
    /// Plays the opening movie; input cancels it.
    /// </summary>
    private void UpdateOpenning()
    {
        Util.PlayOpenning(FullScreenMovieControlMode.CancelOnInput);
    }

    private void UpdateOST()
    {
        Debug.Log("url open : helixost but nothing");
    }

    private bool isMailValid(string mailAddr)
    {
        string strPattern = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
        return Regex.IsMatch(mailAddr, strPattern);        
    }

    /// <summary>
    /// Adds the web notice prefab as a child only when none is present, so repeated clicks do not
    /// stack views.
    /// </summary>
    private void UpdateNoticeWeb(){
        GameObject obj = transform.Find("UI_Notice_WebView") == null ? null : transform.Find("UI_Notice_WebView").gameObject;
		if(obj != null) return;
		else NGUITools.AddChild(gameObject, ResLoader.Load<GameObject>("c/UI_Notice_WebView"));
    }

    /// <summary>
    /// Hands a fixed support address to the SDK's send-mail call; no popup is shown.
    /// </summary>
    private void UpdateMailSendPanel(){
        Debug.Log("send mail");
        SDKManager.instance.OnSendMail("support@studio.example");
    }

    /// <summary>
    /// Shows the mail bind popup. The submit button reads the address from the Label_1 UILabel
    /// text, checks it with isMailValid, and on server code 0 marks bind_mail as 1, closes the
    /// popup, refreshes the entry menu and shows a tip; an invalid address only shows a tip.
    /// </summary>
    private void UpdateMailBindPanel(Transform panel)
    {
        if (panel == null)
        {
            return;
        }
        panel.gameObject.SetActive(true);

        Util.OnClick(panel.Find("black"), delegate (GameObject go)
        {
            Util.SetActiveSafe(panel, false);
        });

        Util.OnClick(panel.Find("btn_1"), delegate (GameObject go)
        {
            UILabel l = Util.GetComponetSafe<UILabel>(panel.Find("Label_1"));
            string mailAddr = string.Empty;
            if (l != null) {
                mailAddr = l.text;
            }

            if (isMailValid(mailAddr))
            {
                Debug.Log("格式正确 : " + mailAddr);
                ServerSender.Instance.StartCoroutine(
                    ServerCommand.create(Command.PlayerBindmail, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                    .addPostValue<string>("mail", mailAddr)
                    .send<PlayerBindmailResponce>(delegate (int code, PlayerBindmailResponce obj)
                    {
                        if (code != 0)
                        {
                            return;
                        }

                        PlayerData.Instance.Info.extendinfo.bind_mail = 1;
                        Util.SetActiveSafe(panel, false);
                        UpdateEntry();
                        Util.Tip(StrUtil.GetText("str_10676"));
                    })
                );
            }
            else
            {
                Debug.Log("格式错误 : " + mailAddr);
                Util.Tip(StrUtil.GetText("str_10675"));
            }
        });
    }

    /// <summary>
    /// Shows the redeem popup; the backdrop and btn_2 close it, and btn_1 sends the code from the
    /// Label_1 input, closing the popup with a tip on code 0.
    /// </summary>
    private void UpdateRedeemCode(Transform parent)
    {
        if (parent == null)
        {
            return;
        }
        Util.SetActiveSafe(parent, true);

        Util.OnClick(parent.Find("black"), delegate (GameObject go)
        {
            Util.SetActiveSafe(parent, false);
        }, false);
        Util.OnClick(parent.Find("btn_2"), delegate (GameObject go)
        {
            Util.SetActiveSafe(parent, false);
        }, false);
        Util.OnClick(parent.Find("btn_1"), delegate (GameObject go)
        {
            string toSend = string.Empty;
            Transform inputTxtTs = parent.Find("Label_1");
            if (inputTxtTs != null)
            {
                UIInput ipt = inputTxtTs.GetComponent<UIInput>();
                if (ipt != null)
                {
                    toSend = ipt.value;
                }
            }


            // When the input is empty or missing, a fixed one-letter value is sent in place of the
            // code.
            StartCoroutine(
                ServerCommand.create(Command.RedeemcodeRedeem, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue<string>("code", toSend.Length != 0 ? toSend : ("e"))
                .send<RedeemcodeRedeemResponce>(delegate (int code, RedeemcodeRedeemResponce obj)
                {
                    if (code == 0)
                    {
                        Util.SetActiveSafe(parent, false);
                        Util.Tip(StrUtil.GetText("str_10329"));
                    }
                }
                )
            );
        });
    }

    /// <summary>
    /// Shows the phone bind popup unless a number is already bound. btn_2 checks the number and
    /// requests an SMS code through the SDK; btn_1 checks number and code and sends them for
    /// verification. The SDK answers through OnBindGet and OnBindCommit, which each remove their
    /// own subscription after one call.
    /// </summary>
    private void UpdateBindPhone(Transform parent)
    {
        // Already bound accounts get a tip with an empty string and the popup stays closed.
        if (phoneBinded)
        {
            Util.Tip(string.Empty);//已绑定
            return;
        }

        if (parent == null)
        {
            return;
        }
        Util.SetActiveSafe(parent, true);

        Util.OnClick(parent.Find("black"), delegate (GameObject go)
        {
            Util.SetActiveSafe(parent, false);
        });
        Util.OnClick(parent.Find("btn_2"), delegate (GameObject go)
        {
            UIInput ipt = Util.GetComponetSafe<UIInput>(Util.FindSafe(parent, ("Label_1")));
            if (ipt == null)
            {
                return;
            }
            if (ipt.value.Length == 0)
            {
                return;
            }
            if (!Util.PhoneNumberChecker(ipt.value))
            {
                Util.Tip(StrUtil.GetText("str_10131"));
                return;
            }
            // Subscribing here means each click adds one OnBindGet handler; the handler removes
            // one subscription each time it runs.
            SDKListener.Instance.onSMSGet += OnBindGet;
            SDKManager.instance.SendSMSGet(ipt.value, "86");
        });
        Util.OnClick(parent.Find("btn_1"), delegate (GameObject go)
        {
            UIInput iptNum = Util.GetComponetSafe<UIInput>(parent.Find("Label_1"));
            UIInput iptCode = Util.GetComponetSafe<UIInput>(parent.Find("Label_2"));
            if (iptNum == null || iptCode == null)
            {
                return;
            }
            if (iptNum.value.Length == 0)
            {
                return;
            }
            if (iptCode.value.Length == 0)
            {
                return;
            }
            if (!Util.PhoneNumberChecker(iptNum.value))
            {
                Util.Tip(StrUtil.GetText("str_10131"));
                return;
            }
            // While verification runs, the send button is swapped for the waiting button btn_22;
            // CheckTime swaps them back once the countdown reaches 0.
            Util.SetActiveSafe(parent.Find("btn_2"), false);
            Util.SetActiveSafe(parent.Find("btn_22"), true);
            SDKListener.Instance.onSMSCommit += OnBindCommit;
            SDKManager.instance.SendSMSCommitCode(iptCode.value, iptNum.value, "86");
        });
    }

    //设置绑定
    private void OnBindGet(string param)
    {
        // Handles the SDK reply to a code request. An empty param means success and starts a 60
        // second wait; any other text is shown as a tip and the countdown starts at 0, so the
        // first tick restores btn_2 and stops. Any running countdown is cancelled first so two
        // timers never tick together.
        CancelInvoke("CheckTime");
        if (param.Length == 0)
        {
            Util.Tip(StrUtil.GetText("str_10270"));
            phoneCodeSec = 60;
        }
        else
        {
            Util.Tip(param);
            phoneCodeSec = 0;
        }
        // The first tick runs after 1 second and then every second until CheckTime cancels it.
        InvokeRepeating("CheckTime", 1f, 1f);

        SDKListener.Instance.onSMSGet -= OnBindGet;
    }

    /// <summary>
    /// Handles the SDK reply to code verification. An empty param means the code was accepted: the
    /// number in Label_1 is sent to the login server with the player uid, and on code 0 it is
    /// stored in PlayerData, the popup closes and the main menu is refreshed. Any other text is
    /// shown as a tip.
    /// </summary>
    private void OnBindCommit(string param)
    {
        Transform parent = transform.Find("Library/Main/PopupPanel_4");
        if (parent == null)
        {
            return;
        }

        if (param.Length == 0)
        {
            Util.Tip(StrUtil.GetText("str_10271"));

            // The number is read from the input again here, so it must still be present in Label_1
            // when the SDK replies.
            string number = parent.Find("Label_1").GetComponent<UIInput>().value;
            StartCoroutine(
                ServerCommand.create(Command.AccountBindphone, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
                .addPostValue<string>("uid", PlayerData.Instance.uid)
                .addPostValue<string>("phonenumber", number)
                .send<AccountBindphoneResponce>(delegate (int code, AccountBindphoneResponce obj)
                {
                    if (code == 0)
                    {
                        PlayerData.Instance.phonenumber = number;
                        Util.SetActiveSafe(parent, false);
                        curPanel = LibraryPanelType.Main;
                        UpdateEntry();
                    }
                })
            );

            // Setting the countdown to 0 makes the next CheckTime tick restore btn_2 and stop.
            phoneCodeSec = 0;
        }
        else
        {
            Util.Tip(param);
        }

        SDKListener.Instance.onSMSCommit -= OnBindCommit;
    }

    /// <summary>
    /// Binds the logged-in account to an SDK login channel using the SDK uid and token. On code 0
    /// it stores the channel, marks the account as no longer a visitor, hides the bind popup and
    /// refreshes the entry menu; other codes change nothing.
    /// </summary>
    public void SDKBindCommand(string channel)
    {
        StartCoroutine(
            ServerCommand.create(Command.AccountSdkbind, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
                .addPostValue<string>("account", AccountInfo.inf.name)
                .addPostValue<int>("platformid", VersionInf.inf.platform)
                .addPostValue<int>("subid", GameConfig.Config.sub)
                .addPostValue<string>("channelid", channel)
                .addPostValue<string>("uid", AccountInfo.inf.sdkLoginInfo.uid)
                .addPostValue<string>("token", AccountInfo.inf.sdkLoginInfo.token)
                .send<AccountSdkbindResponce>(delegate (int code, AccountSdkbindResponce obj)
                {
                    if (code != 0)
                    {
                        return;
                    }
                    Util.Tip(StrUtil.GetText("sns绑定成功"));

                    SDKLoginJp.Channel = channel;
                    AccountInfo.inf.visitor = false;
                    Util.SetActiveSafe(transform.Find("Library/Main/PopupPanel_1_JP"), false);
                    UpdateEntry();
                })
                );
    }

    /// <summary>
    /// Lets a visitor account bind a name and password. Non-visitors get an empty tip and no popup.
    /// The inputs are cleared on every open.
    /// </summary>
    private void UpdateBindVisitor(Transform parent)
    {
        if (!AccountInfo.inf.visitor)
        {
            Util.Tip(string.Empty);//非游客
            return;
        }
        if (parent == null)
        {
            return;
        }
        Util.SetActiveSafe(parent, true);

        Util.OnClick(parent.Find("black"), delegate (GameObject go)
        {
            Util.SetActiveSafe(parent, false);
        });
        UIInput name = Util.GetComponetSafe<UIInput>(parent.Find("Label_1"));
        UIInput pwd1 = Util.GetComponetSafe<UIInput>(parent.Find("Label_2"));
        UIInput pwd2 = Util.GetComponetSafe<UIInput>(parent.Find("Label_3"));
        if (name == null || pwd1 == null || pwd2 == null)
        {
            return;
        }
        name.value = string.Empty;
        pwd1.value = string.Empty;
        pwd2.value = string.Empty;
        Util.OnClick(parent.Find("btn_1"), delegate (GameObject go)
        {
            // Checks run in order: both password fields must pass AccountChecker, then they must
            // match, then the name must pass; the first failure shows its tip and stops.
            if (!Util.AccountChecker(pwd1.value))
            {
                Util.Tip(StrUtil.GetText("str_10128"));
                return;
            }
            if (!Util.AccountChecker(pwd2.value))
            {
                Util.Tip(StrUtil.GetText("str_10128"));
                return;
            }
            if (pwd1.value != pwd2.value)
            {
                Util.Tip(StrUtil.GetText("str_10129"));
                return;
            }
            if (!Util.AccountChecker(name.value))
            {
                Util.Tip(StrUtil.GetText("str_10130"));
                return;
            }
            StartCoroutine(
                ServerCommand.create(Command.AccountVisitorbind, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
                .addPostValue<string>("visitor_account", AccountInfo.inf.name)
                .addPostValue<string>("account", name.value)
                .addPostValue<string>("pwd", Util.md5(pwd1.value))
                .send<AccountVisitorbindResponce>(delegate (int code, AccountVisitorbindResponce obj)
                {
                    if (code == 0)
                    {
                        // After a successful bind the credentials are stored locally, the account
                        // is marked bound and the alert's confirmation logs the player out.
                        AccountInfo.inf.Set(name.value, pwd1.value);
                        AccountInfo.inf.bind = true;
                        Util.Alert(StrUtil.GetText("str_10265", name.value), false, delegate ()
                        {
                            HelixSingleton<SceneMgr>.Instance.Logout(true);
                        });
                    }
                })
            );
            // The popup closes as soon as the request is started, independent of the server
            // result.
            Util.SetActiveSafe(parent, false);
        });
    }
}
