/*
 * Shows the player's own or friends' hero cards in a recycled scroll list and lets the player pick
 * team members by tapping them. Enabling the panel, picking a class tab or flipping the card-list
 * toggle rebuilds cardsList through sortCards. initWrapConfig then resets the wrap so that
 * updateItem draws each visible slot. A tap runs ClickItem, which adds or removes the card in
 * currentTeam, raises or lowers the slot by 80 units, calls the add and remove delegates, and
 * refreshes the footer through updateMemberCount. updateTeam and
 * manualAddMember/manualRemoveMember apply other owners' member lists into othersTeams, and cards
 * in those teams show the owner's name and ignore taps.
 */
using System;
using System.Collections.Generic;
using SampleClassLibrary.HelixPropertyLibrary.HelixCardXml;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using CommandDataObjects;

public class FormationPanel : MonoBehaviour
{
    public bool showName = false;
    /// <summary>
    /// Filtered, sorted cards behind the wrap; the slot with index r shows cardsList[r] in
    /// updateItem.
    /// </summary>
    List<HeroCard> cardsList = new List<HeroCard>();
    public enum CardListType
    {
        CardsOfMe,
        CardsOfFriends,
        CardsOfMeInRaid
    }
    /// <summary>
    /// Chooses which cards sortCards lists, which selection rule ClickItem applies, and which
    /// footer labels updateMemberCount shows.
    /// </summary>
    public CardListType cardListType = CardListType.CardsOfMe;

    public enum SortType
    {
        Client,
        Server
    }

    /// <summary>
    /// With Client, the class tabs are shown, differing abilities decide the order and the footer
    /// shows battlePoint; with Server, hero ce decides the order and the footer shows battleCe.
    /// </summary>
    public SortType _sortType = SortType.Client;
    /// <summary>
    /// Class filter parsed from the tab object's name; 0 means all classes are listed.
    /// </summary>
    private int curClassID;
    Team _mainTeam;
    public delegate void StartAndEndHandler(bool bvisable);

    /// <summary>
    /// Looked up by path on every access, so each use performs a fresh Find.
    /// </summary>
    private MyWrapContent wrap
    {
        get { return transform.Find("Buttom/Container/Scroll View/WrapContent").GetComponent<MyWrapContent>(); }
    }

    private UIScrollView scroll
    {
        get
        {
            return transform.Find("Buttom/Container/Scroll View").GetComponent<UIScrollView>();
        }
    }

    private MyToggle toggle
    {
        get
        {
            return transform.Find("Right/Taps").GetComponent<MyToggle>();
        }
    }

    public SortType sortType
    {
        get
        {
            return _sortType;
        }
        set 
        {
            _sortType = value;
        }
    }

    /// <summary>
    /// Created on first read when unset, owned by the local player; the setter stamps the local
    /// player's id and name on any non-null team assigned.
    /// </summary>
    public Team mainTeam
    {
        get
        {
            if (_mainTeam == null)
            {
                _mainTeam = new Team(false);
                _mainTeam.ownerId = PlayerData.Instance.playerID;
                _mainTeam.ownerName = PlayerData.Instance.name;

                return _mainTeam;
            }
            else
                return _mainTeam;
        }
		set {
            _mainTeam = value;

            if (_mainTeam == null)
                return;

            _mainTeam.ownerId = PlayerData.Instance.playerID;
		    _mainTeam.ownerName = PlayerData.Instance.name;
		}
    }
    public Action<Transform, HeroCard> otherUIConfig;
    [NonSerialized]
    public List<int> existHeros;
    void Awake()
    {
        existHeros = null;
    }
    /// <summary>
    /// The team that taps edit; sortCards points it at mainTeam for own cards or friendSupportTeam
    /// for friend cards.
    /// </summary>
    Team currentTeam = new Team(false);
    public Team friendSupportTeam = new Team(false);
    public List<HeroCard> friendsSupportCards = new List<HeroCard>();
    /// <summary>
    /// Resting hero ids: their slots ignore taps and long presses, sort last, and are grayed out
    /// and marked when showRest is set.
    /// </summary>
    public List<int> restHeroes = new List<int>();
    /// <summary>
    /// Teams of other owners; their members are locked in ClickItem and drawn raised with the owner
    /// name.
    /// </summary>
    public List<Team> othersTeams = new List<Team>();
    [HideInInspector]
    public StartAndEndHandler startEnd;//在打开运行一次，在结束时运行一次

    public delegate void changeTeamCardHandler(HeroCard card);
    public changeTeamCardHandler addMember;
    public delegate void changeTeamCardHandlerX(HeroCard card, GameObject who);
    public changeTeamCardHandlerX addMemberX;
    public changeTeamCardHandler removeMember;
    public changeTeamCardHandlerX removeMemberX;
    public delegate void saveTeamHandler();
    public saveTeamHandler saveMember;

    /// <summary>
    /// Start binds the tab handler and then deactivates the panel, so it stays hidden until a
    /// caller activates it; OnEnable then performs the first sort.
    /// </summary>
    void Start () {
        GetComponent<UIPanel>().sortingOrder = 2;
        scroll.gameObject.GetComponent<UIPanel>().sortingOrder = 2;
        initWrapConfig();

        transform.Find("Right/Taps").GetComponent<MyToggle>().onTab += tabChange;

        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if (startEnd != null)
            startEnd(true);

        // Class tabs only appear for client sorting, and resetTab returns them to their first
        // state.
        Util.SetActiveSafe(toggle.transform, sortType == SortType.Client);

        // The own/friend toggles only appear when there are friend support cards.
        Util.SetActiveSafe(Util.FindSafe(transform, "Toggle_1"), friendsSupportCards.Count>0);
        Util.SetActiveSafe(Util.FindSafe(transform, "Toggle_2"), friendsSupportCards.Count > 0);
        if (sortType == SortType.Client)
        {
            toggle.resetTab();
        }

        // Passing null selects class 0, so every class is listed and the list is rebuilt.
        tabChange();
    }

    /// <summary>
    /// Seconds a friend card has been held down; -1 means no press is in progress.
    /// </summary>
    float pressTime = -1f;
    void FixedUpdate()
    {
        if (pressTime >= 0f)
        {
            pressTime += Time.fixedDeltaTime;
        }
        // After half a second held, opens the card inventory scene with the friend cards that are
        // not resting, focused on the pressed card, then ends the press so this fires once per
        // hold.
        if (pressTime > 0.5f)
        {
            HelixSingleton<CustomCardMgr>.Instance.useType = CustomCardMgr.UseType.FriendList;
            List<HeroCard> cards = friendsSupportCards.FindAll(c => { return !restHeroes.Exists(r => { return r == c.hero.heroid; }); });
            HelixSingleton<CustomCardMgr>.Instance.InitCards(cards, pressCard.hero.heroid);

            HelixSingleton<SceneMgr>.Instance.Push(GScene.InventoryCard);
            pressTime = -1f;
        }
    }

    void OnDisable()
    {
        if (startEnd != null)
            startEnd(false);
    }

    /// <summary>
    /// A non-null team replaces mainTeam and, for own cards, becomes the team taps edit. Resting
    /// ids default to an empty list, the tip resets to its default text, and the wrap is rebuilt
    /// without re-sorting cardsList.
    /// </summary>
    public void setTeam(Team team = null, bool sakura = false, List<int> restHeroes = null, bool showRest = false)
    {
        if (team != null)
        {
            mainTeam = team;
        }

        if (team != null && cardListType == CardListType.CardsOfMe)
        {
            currentTeam = mainTeam;
        }

        if (team == null && mainTeam == null)
            return;
        
        this.sakuraTag = sakura;
        this.restHeroes = restHeroes != null ? restHeroes : new List<int>();
        this.showRest = showRest;

        setTipContent(null);

        initWrapConfig();
        updateMemberCount();
    }

    /// <summary>
    /// Same as setTeam without sakura marking, then replaces the default tip with tipContent.
    /// </summary>
    public void setTeam(Team team, List<int> restHeroes, bool showRest, string tipContent)
    {
        this.setTeam(team, false, restHeroes, showRest);
        setTipContent(tipContent);
    }

    /// <summary>
    /// A null tip falls back to the localized default text.
    /// </summary>
    private void setTipContent(string tipContent = null)
    {
        var label = transform.Find("Buttom/Label_2");
        Util.Text(label, tipContent != null ? tipContent : StrUtil.GetText("按任意区域退出"));
    }

    /// <summary>
    /// Sizes the wrap to cardsList and binds updateItem as its item renderer; it has to run after
    /// cardsList changes, which is why every sort is followed by this call.
    /// </summary>
    void initWrapConfig()
    {
        wrap.ResetIndex(cardsList.Count);
        wrap.onInitializeItem = (item, i, r) =>
        {
            updateItem(item.transform, r);
        };
        wrap.ResetPosition();
        updateMemberCount();
    }

    bool sakuraTag;
    bool showRest;
    string guidecards = "30501,30101,30201,30401,30601";
    /// <summary>
    /// Draws the card at index itemID into a slot, hiding the slot's children when the index is
    /// outside cardsList. The slot object is renamed to the card's typeId, and ClickItem and the
    /// manual add/remove methods find slots by that name.
    /// </summary>
    void updateItem(Transform itemTs, int itemID)
    {
        bool isCardShow = (itemID >= 0 && itemID < cardsList.Count);
        NGUITools.SetActiveChildren(itemTs.gameObject, isCardShow);

        // Optional badges start hidden on every draw because recycled slots keep state from the
        // card they showed before.
        Util.SetActiveSafe(itemTs.Find("num"), false);
        Util.SetActiveSafe(itemTs.Find("name"), false);
        Util.SetActiveSafe(itemTs.Find("battlePoint"), false);
        Util.SetActiveSafe(itemTs.Find("ex"), false);

        if (isCardShow)
        {
            HeroCard card = cardsList[itemID];
            itemTs.name = card.typeId + "";

            string iconPath = Util.GetSkinPathWithId(int.Parse(card.hero.card_key), card.hero.skin_id, SkinType.Head);
            Util.DoTexture(itemTs.Find("icon"), iconPath);

            Util.Text(itemTs.Find("name"), card.cardName);

            Util.Text(itemTs.Find("lv"), StrUtil.GetText("str_10468", card.level));
            Util.SpriteName(itemTs.Find("type"), "F" + card.classId);
            Util.SpriteName(itemTs.Find("box"), Util.Color2Circle(card.color));
            itemTs.Find("Star").GetComponent<StarLayer>().star = card.star;

            // rest is captured by the click and press handlers below, so a resting card ignores
            // both.
            bool rest = restHeroes.Exists(id => { return id == card.hero.heroid; });
            Util.HeadIconMatGray(itemTs.Find("icon"), showRest && rest);
            // In sakura mode, heroes already in sakuraExistHeros get the marker and their slot's
            // button is disabled.
            if (sakuraTag)
            {
                Util.Text(itemTs.Find("ex"), StrUtil.GetText("str_10620"));
                bool exist = PlayerData.Instance.sakuraExistHeros.Contains(card.hero.heroid);
                Util.SetActiveSafe(itemTs.Find("ex"), exist);
                itemTs.GetComponent<UIButton>().enabled = !exist;
            }
			else if(showRest){
				Util.Text(itemTs.Find("ex"), StrUtil.GetText("str_10620"));
				Util.SetActiveSafe(itemTs.Find("ex"), rest);
			}
            if (otherUIConfig != null)
                otherUIConfig(itemTs, card);

            // A raised slot (y 80) marks a team member; the zero-length tween snaps the position
            // at once instead of animating.
            bool added = currentTeam.containsMember(card);
            if (added)
            {
                itemTs.DOLocalMoveY(80f, 0f);
            }
            else
            {
                itemTs.DOLocalMoveY(0f, 0f);
            }

            // Members of other owners' teams are raised too and labeled with the owner name, after
            // the own-team placement above.
            foreach (var team in othersTeams)
            {
                if (team.containsMember(card))
                {
                    Util.Text(itemTs.Find("name"), team.ownerName);
                    Util.SetActiveSafe(itemTs.Find("name"), true);
                    itemTs.DOLocalMoveY(80f, 0f);
                }
            }

            // A Guider is added once, and only while a guide is running, to slots whose type id
            // text occurs in guidecards.
            if (guidecards.Contains(itemTs.name) && itemTs.GetComponent<Guider>() == null && GuideManager.Instance.currentid > 0)
            {
                itemTs.gameObject.AddComponent<Guider>();
            }
            // Every draw rebinds the click, press and drag handlers, replacing those bound for the
            // slot's previous card.
            Util.OnClick(itemTs.gameObject, delegate(GameObject go)
            {
                if (rest)
                    return;

                ClickItem(go, card);

                Guider ins = go.GetComponent<Guider>();
                if (ins != null && GuideManager.Instance.guideing)
                {
                    ins.controlTapped();
                }
            });

            UIEventListener.Get(itemTs.gameObject).onPress = delegate(GameObject go, bool isDown)
            {
                // Long press only applies to friend cards, and a drag cancels it so scrolling does
                // not open the inventory.
                if (rest || cardListType!=CardListType.CardsOfFriends)
                    return;
                if (isDown)
                {
                    pressTime = 0f;
                    pressCard = card;
                }
                else
                    pressTime = -1f;
            };
            UIEventListener.Get(itemTs.gameObject).onDrag = delegate(GameObject go, Vector2 pos){
                pressTime = -1f;
            };
        }
    }

    /// <summary>
    /// Toggles a card in currentTeam. Without a card argument, the card is found by parsing the
    /// slot name as a typeId. Cards already in another owner's team are ignored.
    /// </summary>
    public void ClickItem(GameObject go, HeroCard card = null)
    {
        if (currentTeam == null)
        {
            return;
        }

        if (card == null)
            card = cardsList.Find(c => { return c.typeId == int.Parse(go.name); });

        foreach (var team in othersTeams)
        {
            if (team.containsMember(card))
                return;
        }

        // When existHeros is tracked, a hero already taken is refused with a tip; otherwise its id
        // is recorded, and the slot is raised and the add delegates called only if Team.Add
        // succeeds.
        Action<Transform, HeroCard> appendCard = delegate(Transform ts, HeroCard c)
        {
            if (existHeros != null)
            {
                if (existHeros.Exists(o => { return o == c.hero.heroid; }))
                {
                    Util.Tip("card exist");
                    return;
                }
                existHeros.Add(c.hero.heroid);
            }

            if (currentTeam.Add(c))
            {
                ts.DOLocalMoveY(80f, 0.2f);
                if (addMember != null)
                {
                    addMember(c);
                }
                if (addMemberX != null)
                {
                    addMemberX(c, ts.gameObject);
                }
            }
        };
        // Reverses appendCard: removes the card, lowers the slot, drops the hero id from
        // existHeros and calls both remove delegates.
        Action<Transform, HeroCard> removeCard = delegate(Transform ts, HeroCard c)
        {
            currentTeam.Remove(c);

            ts.DOLocalMoveY(0f, 0.2f);

            if (existHeros != null)
            {
                if (existHeros.Exists(o => { return o == c.hero.heroid; }))
                    existHeros.Remove(c.hero.heroid);
            }

            if (removeMember != null)
            {
                removeMember(c);
            }
            if (removeMemberX != null)
            {
                removeMemberX(c, ts.gameObject);
            }
        };
        // Lowers every slot raised to 80 or more, empties the team and reports each removed member,
        // as removeCard does. This is used where the team holds a single member.
        Action clearAllHero = delegate
        {
            for (int i = 0; i < wrap.transform.childCount; i++)
            {
                Transform tf = wrap.transform.GetChild(i);
                if (tf.localPosition.y >= 80f)
                {
                    tf.DOLocalMoveY(0f, 0.2f);
                }
            }
            var removed = currentTeam.members.ToList();
            currentTeam.members.Clear();
            foreach (var m in removed)
            {
                if (existHeros != null)
                    existHeros.Remove(m.hero.heroid);
                if (removeMember != null)
                    removeMember(m);
                Transform mt = wrap.transform.Find(m.typeId + "");
                if (removeMemberX != null)
                    removeMemberX(m, mt != null ? mt.gameObject : null);
            }
        };

        bool added = currentTeam.containsMember(card);

        Transform goTransform = go.transform;
        // Multi-slot own teams and raid teams toggle freely while room remains; when the team is
        // full, taps on cards not yet added do nothing.
        if ((cardListType == CardListType.CardsOfMe && currentTeam.width > 1)
            || cardListType == CardListType.CardsOfMeInRaid)
        {
            if (!added && currentTeam.canAddMember)					//当没有添加时，而且当还可以添加的时候
            {
                appendCard(goTransform, card);
            }
            else if (added)
            {
                removeCard(goTransform, card);
            }
        }
        else if (cardListType == CardListType.CardsOfFriends
                 || (cardListType == CardListType.CardsOfMe && currentTeam.width == 1))
        {
            if (!added)
            {
                if (currentTeam.members.Count > 0)
                    clearAllHero();
                appendCard(goTransform, card);
            }
            else
            {
                removeCard(goTransform, card);
            }
        }

        updateMemberCount();
    }

    /// <summary>
    /// Brings an owner's team in line with typeIds: missing ids are added through manualAddMember
    /// and members absent from typeIds are removed. The local owner maps to currentTeam, and an
    /// unknown owner gets a new team in othersTeams. Example: a team holding 1 and 2 given typeIds
    /// 2 and 3 gains 3 and loses 1.
    /// </summary>
    public void updateTeam(List<int> typeIds, int ownerId, string name)
    {
        var team = othersTeams.Find(c => { return c.ownerId == ownerId; });
        if (ownerId == currentTeam.ownerId)
        {
            team = currentTeam;
        }
        if (team == null)
        {
            team = new Team(false);
            team.ownerId = ownerId;
            team.ownerName = name;
            othersTeams.Add(team);
        }

        foreach (var typeId in typeIds)
        {
            // Type ids with no card in PlayerData are skipped.
            if (PlayerData.Instance.GetCardByTypeID(typeId) == null)
                continue;
            if (!team.containsMember(PlayerData.Instance.GetCardByTypeID(typeId)))
            {
                manualAddMember(typeId, ownerId, name);
            }
        }

        if (team.members == null)
            return;

        // Removals are collected first because manualRemoveMember changes team.members, which
        // would break the foreach over it.
        List<int> removeIds = new List<int>();
        foreach (var card in team.members)
        {
            if (!typeIds.Contains(card.typeId))
            {
                removeIds.Add(card.typeId);
            }
        }
        foreach (var id in removeIds)
        {
            manualRemoveMember(id, ownerId);
        }
    }

    /// <summary>
    /// Only cards in originCards with skeletonReady set can be added; any other typeId does
    /// nothing.
    /// </summary>
    public void manualAddMember(int typeId, int ownerId, string name)
    {
        var allCards = PlayerData.Instance.originCards.FindAll(c => { return c.skeletonReady; });
        var card = allCards.Find(c => { return c.typeId == typeId; });

        bool added = false;
        if (card != null)
        {
            // For the local player, width grows to one more than the member count so Add has room;
            // for example, 2 members give width 3.
            if (ownerId == PlayerData.Instance.playerID)
            {
                currentTeam.width = currentTeam.members.Count + 1;
            }

            var team = othersTeams.Find(c => { return c.ownerId == ownerId; });
            // A new foreign owner gets a fresh team holding the card, a known owner's team gets
            // the card if missing, and otherwise the card goes into currentTeam if not already
            // there.
            if (team == null && currentTeam.ownerId != ownerId)
            {
                team = new Team(false);
                team.ownerId = ownerId;
                team.ownerName = name;
                othersTeams.Add(team);
                added = team.Add(card);
            }
            else if (team != null && !team.containsMember(card))
            {
                added = team.Add(card);
            }
            else if (!currentTeam.containsMember(card))
            {
                added = currentTeam.Add(card);
                if (existHeros != null)
                    existHeros.Add(card.hero.heroid);
            }

            // Only a slot that is currently drawn is raised and labeled; other slots pick up their
            // state in updateItem.
            var item = wrap.transform.FindChild(typeId + "");
            if (added && item != null)
            {
                item.transform.DOLocalMoveY(80f, 0.2f);
                if (ownerId != PlayerData.Instance.playerID)
                {
                    Util.Text(item.transform.Find("name"), name);
                    item.transform.Find("name").gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Removes the card from the owner's team if that team holds it, otherwise from currentTeam and
    /// existHeros; for the local player, width then shrinks to the remaining member count.
    /// </summary>
    public void manualRemoveMember(int typeId, int ownerId)
    {
        var allCards = PlayerData.Instance.originCards.FindAll(c => { return c.skeletonReady; });
        var card = allCards.Find(c => { return c.typeId == typeId; });

        if (card != null)
        {
            var team = othersTeams.Find(c => { return c.ownerId == ownerId; });
            if (team != null && team.containsMember(card))
            {
                team.Remove(card);
            }
            else
            {
                currentTeam.Remove(card);
                if (existHeros != null)
                    existHeros.Remove(card.hero.heroid);
            }
            if (ownerId == PlayerData.Instance.playerID)
            {
                currentTeam.width = currentTeam.members.Count;
            }

            // If the slot is drawn, it is lowered and its owner label hidden.
            var item = wrap.transform.FindChild(typeId + "");
            if (item != null)
            {
                item.transform.DOLocalMoveY(0f, 0.2f);
                item.Find("name").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Own lists show members/width and team power; the friend list shows the chosen card's ce and
    /// its friend's name; any other list type blanks the labels.
    /// </summary>
    void updateMemberCount()
    {
        if (cardListType == CardListType.CardsOfMe || cardListType == CardListType.CardsOfMeInRaid)
        {
            Util.Text(transform.Find("Buttom/Label_1"), currentTeam.members.Count + "/" + currentTeam.width);
            Util.Text(transform.Find("Buttom/Label_3"), sortType == SortType.Client ? currentTeam.battlePoint : currentTeam.battleCe);
            Util.SetActiveSafe(transform.Find("Buttom/Label_1"), true);
            Util.SetActiveSafe(transform.Find("Buttom/Label_3"), true);
            Util.SetActiveSafe(transform.Find("Buttom/Label_4"), false);
            Util.SetActiveSafe(transform.Find("Buttom/Label_5"), false);
        }
        else if (cardListType == CardListType.CardsOfFriends)
        {
            int ce = 0;
            string name = string.Empty;
            if (currentTeam.members.Count > 0)
            {
                ce = currentTeam.members[0].hero.ce;
                // The friend name comes from the friend whose captain hero id matches the selected
                // card.
                name = FriendsInfo.friends.Find(f => { return f.captain_heroinfo.heroid == currentTeam.members[0].hero.heroid; }).playername;
            }
            Util.Text(transform.Find("Buttom/Label_4"), ce);
            Util.Text(transform.Find("Buttom/Label_5"), name);

			Util.SetActiveSafe(transform.Find("Buttom/Label_1"), false);
			Util.SetActiveSafe(transform.Find("Buttom/Label_3"), false);
            Util.SetActiveSafe(transform.Find("Buttom/Label_4"), true);
            Util.SetActiveSafe(transform.Find("Buttom/Label_5"), true);
        }
        else
        {
            Util.Text(transform.Find("Buttom/Label_1"), string.Empty);
            Util.Text(transform.Find("Buttom/Label_3"), string.Empty);
            Util.SetActiveSafe(transform.Find("Buttom/Label_1/Label"), false);
            Util.SetActiveSafe(transform.Find("Buttom/Label_3/Label"), false);
            Util.SetActiveSafe(transform.Find("Buttom/Label_4"), false);
            Util.SetActiveSafe(transform.Find("Buttom/Label_5"), false);
        }
    }

    /// <summary>
    /// Rebuilds cardsList for the current list type and class, points currentTeam at the matching
    /// team, then sorts the list.
    /// </summary>
    void sortCards()
    {
        List<HeroCard> cardsForShow = new List<HeroCard>();
        Team team;

        if (cardListType == CardListType.CardsOfFriends)
        {
            cardsForShow = friendsSupportCards;
            team = friendSupportTeam;
        }
        else
        {
            PlayerData.Instance.originCards.ForEach(one =>
            {
                // With existHeros set, heroes taken elsewhere are hidden unless they are in
                // mainTeam, so own members stay visible and can be deselected.
                if (existHeros == null)
                    cardsForShow.Add(one);
                else if (!existHeros.Contains(one.hero.heroid) || mainTeam.GetIDs().Contains(one.hero.heroid))
                {
                    cardsForShow.Add(one);
                }
            });
            team = mainTeam;
        }

        // With class 0, cardsList is the same list object as cardsForShow, so for friend cards the
        // sort below reorders friendsSupportCards itself.
        cardsList = curClassID == 0 ? cardsForShow : cardsForShow.FindAll(c => { return c.classId == curClassID; });

        currentTeam = team;

        // Orders by higher ability (hero ce for Server when abilities differ), then higher color,
        // then the class order Lancer, Saber, Archer, Caster, Berserker; a class outside that list
        // gets index -1 and sorts first. Example: equal ability with colors 4 and 3 puts the 4
        // first.
        Func<HeroCard, HeroCard, int> sortMethod = (x, y) =>
        {
            int result = 0;
            if (x.ability == y.ability)
            {
                if (x.color == y.color)
                {
                    List<int> list = new List<int>() { (int)EN_JOB_TYPE.Lancer, (int)EN_JOB_TYPE.Saber, (int)EN_JOB_TYPE.Archer, (int)EN_JOB_TYPE.Caster, (int)EN_JOB_TYPE.Berserker };
                    int x1 = list.FindIndex(index => { return index == x.classId; });
                    int y1 = list.FindIndex(index => { return index == y.classId; });
                    result = x1.CompareTo(y1);
                }
                else
                {
                    result = -x.color.CompareTo(y.color);
                }
            }
            else
            {
                if (sortType == SortType.Client)
                    result = -x.ability.CompareTo(y.ability);
                else
                    result = -x.hero.ce.CompareTo(y.hero.ce);
            }
            return result;
        };

        // Sakura mode lists heroes not in sakuraExistHeros first; heroes in it are ordered by
        // Util.SortTeamXY.
        if (sakuraTag)
        {
            cardsList.Sort((x, y) =>
            {
                int result = 0;
                bool result1 = PlayerData.Instance.sakuraExistHeros.Contains(x.hero.heroid);
                bool result2 = PlayerData.Instance.sakuraExistHeros.Contains(y.hero.heroid);

                if (result1 == result2)
                {
                    if (result1)
                    {
                        result = Util.SortTeamXY(x, y);
                    }
                    else
                        result = sortMethod(x, y);
                }
                else
                {
                    result = result2 ? -1 : 1;
                }
                return result;
            });
        }
        else
        {
            // Resting cards go last; within each group team members come first, ordered by
            // Util.SortTeamXY, and the rest follow sortMethod.
            cardsList.Sort((x, y) =>
            {
                int result = 0;
                bool inTeam = currentTeam.containsMember(x);
                bool inTeam2 = currentTeam.containsMember(y);
                bool isRest = restHeroes.Exists(id => { return id == x.hero.heroid; });
                bool isRest2 = restHeroes.Exists(id => { return id == y.hero.heroid; });
                if (isRest == isRest2)
                {
                    if (inTeam == inTeam2)
                    {
                        if (inTeam)
                        {
                            result = Util.SortTeamXY(x, y);
                        }
                        else
                            result = sortMethod(x, y);
                    }
                    else
                    {
                        result = inTeam2 ? 1 : -1;
                    }
                }
                else
                {
                    result = isRest ? 1 : -1;
                }
                return result;
            });
        }
    }

    void tabChange(GameObject go = null)
    {

        // The tab object's name must parse as a class id.
        curClassID = go == null ? 0 : int.Parse(go.name);

        sortCards();

        initWrapConfig();
    }

    public void CardListTabChange(GameObject go)
    {
        // A checked toggle lists own cards and an unchecked one lists friend cards.
        var ins = go.GetComponent<UIToggle>();
        if (ins.value)
        {
            cardListType = CardListType.CardsOfMe;
        }
        else
        {
            cardListType = CardListType.CardsOfFriends;
        }
        sortCards();

        initWrapConfig();

        updateMemberCount();
    }

    public void TurnLeft()
    {
        scroll.Scroll(-2);
    }

    public void TurnRight()
    {
        scroll.Scroll(2);
    }

    
    /// <summary>
    /// Card under the current long press, read by FixedUpdate when the hold passes half a second.
    /// </summary>
    private HeroCard pressCard;
    /// <summary>
    /// Deactivating fires OnDisable, which reports false through startEnd, before saveMember lets
    /// the owner save the team.
    /// </summary>
    public void HideSelf()
    {
        gameObject.SetActive(false);

        if (saveMember != null)
        {
            saveMember();
        }
    }
}
