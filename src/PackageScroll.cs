/*
 * Drives a card collection screen with two views: a horizontal carousel that centres one card and
 * shows its stats, and a grid list that is filtered by rarity and job and sorted by a chosen key.
 * OnEnable rebuilds the static pool from PlayerData.originCards. It then either refreshes the
 * grid, if the grid is open, or sets up the carousel wrap, its item callback and its centre
 * callback. The grid filters pool again through raras and jobs, sorts the result by sortid and
 * sortdir, and lays it out in rows of seven. CardManager.selectIndex is the shared position:
 * MoveTo reads it, the centre callback and grid clicks write it, and OnDestroy resets it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Child nodes such as info/lv, scroll/wrap and Right/CardListBtn are found by path under this
/// object, so the prefab hierarchy must keep those names.
/// </summary>
public class PackageScroll : MonoBehaviour {
    /// <summary>
    /// These three curves are sampled by EvaluateScale, EvaluatePosition and EvaluateRotation at
    /// time 9 + t/100.
    /// </summary>
    public AnimationCurve curveScale;
    public AnimationCurve curvePosition;
    public AnimationCurve curveRotation;

    /// <summary>
    /// package list
    ///     Class1~Class6 are jobs
    ///     ClassAll is all card
    /// </summary>
    private SortType sort;
    /// <summary>
    /// Each job value equals the classId that OnEnable's switch filters on, and ClassAll keeps
    /// every card; the sort field starts as ClassAll because that is the enum's zero value.
    /// </summary>
    enum SortType {
        ClassAll = 0,
        Class1 = 1,
        Class2 = 2,
        Class3 = 3,
        Class4 = 4,
        Class5 = 5,
        Class6 = 6,
    }

    // ui
    public Transform listLayer {
        // The grid prefab is created on first access as an inactive child named CardPackageList,
        // so later Find calls return that same instance instead of creating another.
        get {
            var ts = transform.Find("CardPackageList");
            if(ts == null) {
                var go = NGUITools.AddChild(gameObject, ResLoader.Load("UI/CardPackageList") as GameObject);
                go.name = "CardPackageList";
                go.SetActive(false);
                ts = go.transform;
            }

            return ts;
        }
    }
    UILabel level {
        get {
            // The label getters do a fresh Find on every access and cache nothing.
            return transform.Find("info/lv").GetComponent<UILabel>();
        }
    }
    UILabel battlePoint {
        get {
            return transform.Find("info/battlePoint").GetComponent<UILabel>();
        }
    }
    UILabel hp {
        get {
            return transform.Find("info/HP").GetComponent<UILabel>();
        }
    }
    UILabel atk {
        get {
            return transform.Find("info/ATK").GetComponent<UILabel>();
        }
    }
    UILabel cardCount {
        get {
            return transform.Find("info/Label").GetComponent<UILabel>();
        }
    }
    MyWrapContent wrap {
        get {
            return transform.Find("scroll/wrap").GetComponetSafe<MyWrapContent>();
        }
    }
    UIScrollView scroll {
        get {
            return transform.Find("scroll").GetComponent<UIScrollView>();
        }
    }

    /// <summary>
    /// Static, so the list outlives this component and is shared by every instance; carousel items,
    /// the centre callback and grid clicks all index into it.
    /// </summary>
    public static List<HeroCard> pool = new List<HeroCard>();
    /// <summary>
    /// Starts at 0, so the setter stays silent on the first change away from zero.
    /// </summary>
    int _lastCenterCard;

    /// <summary>
    /// Holds colour values 3, 4 and 5; a Count of 3 is read by the filter popup as "all rarities".
    /// </summary>
    List<int> raras = new List<int>{ 3,4,5 };
    /// <summary>
    /// Holds classIds 1, 2, 4, 5 and 6; a Count of 5 is read as "all jobs".
    /// </summary>
    List<int> jobs = new List<int>{ 1,2,4,5,6 };
    /// <summary>
    /// sortid 1 is the default order, 2 is level, 3 is ce and 4 is star; sortdir 1 is descending
    /// and 2 is ascending.
    /// </summary>
    int sortid = 1;
    int sortdir = 1;

    /// <summary>
    /// Clears the shared selection so the next time the screen opens it starts at the first card.
    /// </summary>
    void OnDestroy() {
        CardManager.Instance.selectIndex = 0;
    }

    void Start() {
        transform.Find("Right/CardListBtn").OnClick(o=>{
            OnNewCardList();
        });
    }

    void MoveTo() {
        // Each card is 150 units wide; for selectIndex 3 the offset is 450, so the panel moves to
        // x = -450 while clipOffset moves to +450, which keeps the clip window still on screen
        // while the content slides.
        float offset = 150 * CardManager.Instance.selectIndex;
        scroll.transform.localPosition = new Vector3(-1 * offset, 0);
        scroll.transform.GetComponent<UIPanel>().clipOffset = new Vector2(offset, 0);
    }

    /// <summary>
    /// itemID is the real pool index passed in by the wrap; the item is renamed to that index
    /// before the range check.
    /// </summary>
    void updateItem(Transform itemTs, int itemID) {
        // Out-of-range indices leave the item itself active but hide all of its children.
        bool active = itemID >= 0 && itemID < pool.Count;
        itemTs.name = itemID + "";

        if(active) {
            HeroCard one = pool[itemID];
            if(itemTs == null) {
                return;
            }
            if(itemTs.GetComponent<CardCell>() == null) {
                return;
            }
            itemTs.GetComponent<CardCell>().OnReload(itemID, one);
            // The card with typeId 30501 is renamed to its typeId and gets a Guider component
            // once; the component is not removed when the slot is later reused.
            if(one.typeId == 30501){
                itemTs.name = 30501 + string.Empty;
                if(itemTs.gameObject.GetComponent<Guider>() == null) {
                    itemTs.gameObject.AddComponent<Guider>();
                }
            }
        }

        NGUITools.SetActiveChildren(itemTs.gameObject, active);

        // The new and tip badges are always hidden in the carousel.
        Util.SetActiveSafe(itemTs.Find("icon_new"), false);
        Util.SetActiveSafe(itemTs.Find("tip"), false);
    }

    /// <summary>
    /// Each sortN method sets the class filter and then runs OnEnable again to rebuild pool and the
    /// carousel.
    /// </summary>
    private void sort1() {
        sort = SortType.Class1;
        OnEnable();
    }
    private void sort2() {
        sort = SortType.Class2;
        OnEnable();
    }
    private void sort3() {
        sort = SortType.Class3;
        OnEnable();
    }
    private void sort4() {
        sort = SortType.Class4;
        OnEnable();
    }
    private void sort5() {
        sort = SortType.Class5;
        OnEnable();
    }
    private void sort6() {
        sort = SortType.Class6;
        OnEnable();
    }
    private void sortall() {
        sort = SortType.ClassAll;
        OnEnable();
    }

    void OnEnable() {
        PlayerData data = PlayerData.Instance;
        // While a hard or soft guide is running, this whole block is skipped and pool is set to
        // originCards unsorted and unfiltered, with no selection recovery.
        if(!GuideManager.Instance.guideing && !GuideManager.Instance.softGuideing) {
            // lastkey saves the typeId of the current card before pool is replaced; 0 means there
            // is nothing to restore.
            int lastkey = 0;

            if(pool != null && pool.Count>0 && CardManager.Instance.currentCard != null) {
                lastkey = CardManager.Instance.currentCard.typeId;
            }

            // sort list
            var cardpool =
                    from c in data.originCards
                    orderby c.color descending, c.ability descending, c.typeId
                    select c;

            // temp is built once; the class cases use FindAll on it, which produces a new list for
            // each filter.
            var temp = cardpool.ToList();
            switch(sort) {
            case SortType.Class1:
                pool = temp.FindAll(o=>o.classId == 1);
                break;
            case SortType.Class2:
                pool = temp.FindAll(o=>o.classId == 2);
                break;
            case SortType.Class3:
                pool = temp.FindAll(o=>o.classId == 3);
                break;
            case SortType.Class4:
                pool = temp.FindAll(o=>o.classId == 4);
                break;
            case SortType.Class5:
                pool = temp.FindAll(o=>o.classId == 5);
                break;
            case SortType.Class6:
                pool = temp.FindAll(o=>o.classId == 6);
                break;
            case SortType.ClassAll:
                pool = temp;
                break;
            }

            // recovery
            if(lastkey != 0 && pool.Count > 0) {
                // This restores the previously centred card by typeId in the new filtered order.
                // If that card is missing from the filtered pool, FindIndex returns -1, which the
                // selectIndex setter turns into the first card.
                CardManager.Instance.selectIndex = pool.FindIndex(o=>o.typeId == lastkey);
            }

            // If the class filter matches nothing, the carousel is hidden, the selection is reset,
            // pool falls back to the full sorted list, and the method returns before the info
            // panel or the grid is refreshed.
            if(pool.Count == 0) {
                CardManager.Instance.selectIndex = 0;
                wrap.gameObject.SetActive(false);
                pool = temp;
                return;
            }
        }
        else {
            // pool now refers to the same list object as originCards.
            pool = data.originCards;
        }

        // When the grid is open, only the grid is refreshed; the carousel setup below is skipped.
        if(listLayer.gameObject.activeInHierarchy) {
            OnNewCardList();
            return;
        }
        Util.SetActiveSafe(transform.Find("info"), true);

        // MoveTo places the panel from selectIndex, then the wrap is reset to pool's size. The
        // item callback is assigned after that, and late() asks the wrap to update all items once
        // the callback is in place.
        wrap.gameObject.SetActive(pool.Count > 0);
        MoveTo();
        wrap.ResetIndex(pool.Count, false);
        // i is ignored; r is the real data index that the carousel updateItem overload expects.
        wrap.onInitializeItem = (go, i, r) => {
            updateItem(go.transform, r);
        };

        StartCoroutine(late());

        // center callback
        if(wrap.GetComponent<UICenterOnChild>() != null) {
            // Assigning with = replaces any handler from an earlier OnEnable, so only one centre
            // handler is active. A null centre, a centre without a CardCell, or a cell without
            // data leaves the labels unchanged.
            wrap.GetComponent<UICenterOnChild>().onCenter = center => {
                if(center == null) {
                    return;
                }
                if(center.GetComponent<CardCell>() == null) {
                    return;
                }
                var cell = center.GetComponent<CardCell>();
                var one = cell.data;

                if(cell.data == null) {
                    return;
                }

                string strLevel = one.level + string.Empty;
                string strBattlePoint = (int)one.ability + string.Empty;
                // The casts truncate, so an attribute value of 1234.7 is shown as "1234".
                string strHP = (int) one[HeroAttribute.TotalHp, true] + string.Empty;
                string strATK = (int) one[HeroAttribute.Attack, true] + string.Empty;
                // count comes from the card's card_key; the count label is hidden when count is 0,
                // but its text is still set.
                int count = PlayerData.Instance.GetCardNum(one.hero.card_key);

                // update head information
                level.text             = strLevel;
                battlePoint.text       = strBattlePoint;
                hp.text                = strHP;
                atk.text               = strATK;
                cardCount.gameObject.SetActive(count > 0);
                cardCount.text         = StrUtil.GetText("str_10224", count);

                // The centred cell's index becomes the shared selection that MoveTo reads the next
                // time the carousel is built.
                CardManager.Instance.selectIndex = cell.index;
            };
        }
    }

    /// <summary>
    /// Waits one pause, refreshes every wrap item, waits again, then nudges the scroll view by 0.01
    /// so it recalculates with the refreshed items.
    /// </summary>
    IEnumerator late() {
        // must be two frame to going
        yield return new WaitForSeconds(0);
        if(wrap != null) {
            wrap.UpdateAllItem();
        }

        yield return new WaitForSeconds(0);
        if(scroll!=null) {
            scroll.Scroll(0.01f);
        }
    }

    /// <summary>
    /// With nine or fewer cards, the SpringPanel target is held at or below 0 and at most 150 ×
    /// (Count − 1) in magnitude. For example, with 5 cards a target x of -800 becomes -600, and a
    /// target x of 50 becomes 0.
    /// </summary>
    void Update() {
        if(pool.Count > 9)
            return;
        SpringPanel sp = scroll.GetComponent<SpringPanel>();
        if(sp == null)
            return;

        if(Mathf.Abs(sp.target.x) > 150 * (pool.Count - 1)) {
            sp.target = new Vector3(-150 * (pool.Count - 1), 0, 0);
        }
        if(sp.target.x > 0) {
            sp.target = Vector3.zero;
        }
    }

    /// <summary>
    /// t is divided by 100 and added to 9; for example, t = -150 samples the curve at 7.5 and t = 0
    /// samples it at 9. The other two Evaluate methods use the same mapping.
    /// </summary>
    public float EvaluateScale(float t) {
        float time = 9;
        time += t / 100;
        return curveScale.Evaluate(time);
    }

    public float EvaluatePosition(float t) {
        float time = 9;
        time += t / 100;
        return curvePosition.Evaluate(time);
    }

    public float EvaluateRotation(float t) {
        float time = 9;
        time += t / 100;
        return curveRotation.Evaluate(time);
    }

    public void OnBack() {
        SceneMgr.Instance.Push(GScene.Main, false, true);
    }

    /// <summary>
    /// Clears RedTipManager's starup flag whenever this screen is disabled.
    /// </summary>
    public void OnDisable() {
        RedTipManager.Instance.starup = false;
    }

    /// <summary>
    /// The card_choose sound plays only when the value changes and the previous value was above 0.
    /// </summary>
    public int lastCenterCard { get { return _lastCenterCard; } set {
        if(value == _lastCenterCard) {
            return;
        }
        if(_lastCenterCard > 0) {
            var clip = ResLoader.Load<AudioClip>("se/ui/card_choose");
            if(clip != null) {
                NGUITools.PlaySound(clip);
            }
        }
        _lastCenterCard = value;
    } }

    /// <summary>
    /// Shows the grid, hides the info panel and the carousel wrap, wires the back button and the
    /// filter button, and then filters, sorts and lays out the cards from the current pool.
    /// </summary>
    public void OnNewCardList() {
        if(listLayer == null) {
            return;
        }

        {
            Util.SetActiveSafe(listLayer, true);

            {
                Util.SetActiveSafe(transform.Find("info"), false);
            }

            Util.SetActiveSafe(wrap.transform, false);
        }

        {
            listLayer.Find("bottomRightPanel/backBtn").OnClick(o => {
                OnOldCardList();
            });
            // The filter popup's toggles start from the current filters. For example, if raras is
            // {4, 5}, All is off and SR and UR are on.
            listLayer.Find("screenBtn").OnClick(go => {
                var panel = listLayer.Find("PopupPanel");
                Util.SetActiveSafe(panel, true);
                panel.Find("back_btn").OnClick(goo => {
                    Util.SetActiveSafe(panel, false);
                });

                // Toggle_2 maps to colour 5, Toggle_3 to colour 4 and Toggle_4 to colour 3.
                var rareAll = panel.Find("Rare/Toggle_1").GetComponent<UIToggle>();
                var rareUR = panel.Find("Rare/Toggle_2").GetComponent<UIToggle>();
                var rareSR = panel.Find("Rare/Toggle_3").GetComponent<UIToggle>();
                var rareR = panel.Find("Rare/Toggle_4").GetComponent<UIToggle>();
                rareAll.Set(raras.Count == 3);
                rareR.Set(raras.Count < 3 && raras.Contains(3));
                rareSR.Set(raras.Count < 3 && raras.Contains(4));
                rareUR.Set(raras.Count < 3 && raras.Contains(5));
                // Clicking All clears the individual rarity toggles. Clicking any individual
                // toggle turns All back on only when no individual toggle is still checked.
                rareAll.transform.OnClick(goo => {
                    rareAll.Set(true);
                    rareUR.Set(false);
                    rareSR.Set(false);
                    rareR.Set(false);
                });
                Func<bool> rareEmpty = ()=>!rareR.value && !rareSR.value && !rareUR.value;
                rareUR.transform.OnClick(goo => {
                    rareAll.Set(rareEmpty());
                });
                rareSR.transform.OnClick(goo => {
                    rareAll.Set(rareEmpty());
                });
                rareR.transform.OnClick(goo => {
                    rareAll.Set(rareEmpty());
                });

                // Toggle_2 maps to job 5, Toggle_3 to job 1, Toggle_4 to job 2, Toggle_5 to job 4
                // and Toggle_6 to job 6; the job group follows the same All and individual rule as
                // the rarity group.
                var jobAll = panel.Find("Job/Toggle_1").GetComponent<UIToggle>();
                var job5 = panel.Find("Job/Toggle_2").GetComponent<UIToggle>();
                var job1 = panel.Find("Job/Toggle_3").GetComponent<UIToggle>();
                var job2 = panel.Find("Job/Toggle_4").GetComponent<UIToggle>();
                var job4 = panel.Find("Job/Toggle_5").GetComponent<UIToggle>();
                var job6 = panel.Find("Job/Toggle_6").GetComponent<UIToggle>();
                jobAll.Set(jobs.Count == 5);
                job1.Set(jobs.Count < 5 && jobs.Contains(1));
                job2.Set(jobs.Count < 5 && jobs.Contains(2));
                job4.Set(jobs.Count < 5 && jobs.Contains(4));
                job5.Set(jobs.Count < 5 && jobs.Contains(5));
                job6.Set(jobs.Count < 5 && jobs.Contains(6));
                jobAll.transform.OnClick(goo => {
                    jobAll.Set(true);
                    job5.Set(false);
                    job1.Set(false);
                    job2.Set(false);
                    job4.Set(false);
                    job6.Set(false);
                });
                Func<bool> jobEmpty = ()=>!job1.value && !job2.value && !job4.value
                    && !job5.value && !job6.value;
                job5.transform.OnClick(goo => {
                    jobAll.Set(jobEmpty());
                });
                job1.transform.OnClick(goo => {
                    jobAll.Set(jobEmpty());
                });
                job2.transform.OnClick(goo => {
                    jobAll.Set(jobEmpty());
                });
                job4.transform.OnClick(goo => {
                    jobAll.Set(jobEmpty());
                });
                job6.transform.OnClick(goo => {
                    jobAll.Set(jobEmpty());
                });

                // The sort key and direction toggles are not set from sortid or sortdir. If none
                // of them is checked, the previous sortid and sortdir stay as they are.
                var idDefault = panel.Find("Left/Toggle_1").GetComponent<UIToggle>();
                var idLevel = panel.Find("Left/Toggle_2").GetComponent<UIToggle>();
                var idCe = panel.Find("Left/Toggle_3").GetComponent<UIToggle>();
                var idStar = panel.Find("Left/Toggle_4").GetComponent<UIToggle>();
                var dirDown = panel.Find("Left/Toggle_5").GetComponent<UIToggle>();
                var dirUp = panel.Find("Left/Toggle_6").GetComponent<UIToggle>();
                // Rebuilds raras and jobs from the toggles and stores the chosen key and
                // direction. It then reruns OnNewCardList, which rebinds the handlers and redraws
                // the grid, and closes the popup. If All is off and no individual toggle is on,
                // that list stays empty and no card passes the filter.
                panel.Find("done_btn").OnClick(goo => {
                    raras.Clear();
                    jobs.Clear();

                    if(rareAll.value) {
                        raras = new List<int>{ 3,4,5 };
                    }
                    else {
                        if(rareR.value) {
                            raras.Add(3);
                        }
                        if(rareSR.value) {
                            raras.Add(4);
                        }
                        if(rareUR.value) {
                            raras.Add(5);
                        }
                    }

                    if(jobAll.value) {
                        jobs = new List<int>{ 1,2,4,5,6 };
                    }
                    else {
                        if(job1.value) {
                            jobs.Add(1);
                        }
                        if(job2.value) {
                            jobs.Add(2);
                        }
                        if(job4.value) {
                            jobs.Add(4);
                        }
                        if(job5.value) {
                            jobs.Add(5);
                        }
                        if(job6.value) {
                            jobs.Add(6);
                        }
                    }

                    if(idDefault.value) {
                        sortid = 1;
                    }
                    else if(idLevel.value) {
                        sortid = 2;
                    }
                    else if(idCe.value) {
                        sortid = 3;
                    }
                    else if(idStar.value) {
                        sortid = 4;
                    }

                    if(dirDown.value) {
                        sortdir = 1;
                    }
                    else if(dirUp.value) {
                        sortdir = 2;
                    }

                    OnNewCardList();
                    Util.SetActiveSafe(panel, false);
                });
            });
        }

        // refresh cards
        {
            // sort
            var list = pool.FindAll(one=>jobs.Contains(one.classId)
                                    && raras.Contains(one.color));
            // name and tip are the localized caption parts for the sort key and the direction.
            string name = string.Empty, tip = string.Empty;
            // Every ordering, in both directions, breaks ties by typeId ascending. The default
            // descending order matches the order OnEnable builds.
            if(sortdir == 1) {
                tip = StrUtil.GetText("降序");
                if(sortid == 2) {
                    name = StrUtil.GetText("等级");
                    // level
                    list = (from o in list orderby o.level descending, o.typeId select o).ToList();
                }
                else if(sortid == 3) {
                    name = StrUtil.GetText("战斗力");
                    // ce
                    list = (from o in list orderby o.hero.ce descending, o.typeId select o).ToList();
                }
                else if(sortid == 4) {
                    name = StrUtil.GetText("星数");
                    // star
                    list = (from o in list orderby o.star descending, o.typeId select o).ToList();
                }
                else {
                    // rare
                    name = StrUtil.GetText("默认");
                    list = (from o in list orderby o.color descending, o.ability descending
                        , o.typeId select o).ToList();
                }
            }
            else {
                tip = StrUtil.GetText("升序");
                if(sortid == 2) {
                    name = StrUtil.GetText("等级");
                    // level
                    list = (from o in list orderby o.level, o.typeId select o).ToList();
                }
                else if(sortid == 3) {
                    name = StrUtil.GetText("战斗力");
                    // ce
                    list = (from o in list orderby o.hero.ce, o.typeId select o).ToList();
                }
                else if(sortid == 4) {
                    name = StrUtil.GetText("星数");
                    // star
                    list = (from o in list orderby o.star, o.typeId select o).ToList();
                }
                else {
                    // rare
                    name = StrUtil.GetText("默认");
                    list = (from o in list orderby o.color, o.ability, o.typeId select o).ToList();
                }
            }

            // This local wrap is the grid's MyWrapContent inside listLayer and hides the
            // carousel's wrap property.
            var wrap = listLayer.GetComponentInChildren<MyWrapContent>();
            wrap.ResetPosition();
            // list.Count/7 uses integer division before 0.5 is added and the result is rounded up.
            // 6 cards give 1 row, 15 give 3, 14 also give 3 with the last row all hidden, and 0
            // cards give 1 empty row.
            wrap.ResetIndex(Mathf.CeilToInt(list.Count/7 + 0.5f), true);
            wrap.onInitializeItem = (go, i, r) => {
                // The row index is the negated r, so r = -2 draws row 2, which covers cards 14 to
                // 20.
                updateLine(list, go.transform, -r);
            };
            wrap.UpdateAllItem();

            // The caption combines the sort name with the direction text.
            Util.Text(listLayer.Find("battlePoint/Label"), StrUtil.GetText("以{0}{1}排序", name, tip));
        }
    }
    /// <summary>
    /// Expects each row to have at least seven children; child i shows card lineID × 7 + i, and
    /// slots past the end of the list or below index 0 are hidden.
    /// </summary>
    void updateLine(List<HeroCard> cards, Transform lineTs, int lineID) {
        for(int i = 0; i < 7; i++) {
            Transform tr = lineTs.GetChild(i);
            int realIndex = lineID * 7 + i;
            HeroCard data;
            if(realIndex >= cards.Count || realIndex < 0) {
                data = null;
            }
            else {
                data = cards[realIndex];
            }

            updateItem(tr, data, realIndex);
        }
    }
    /// <summary>
    /// Grid slots map to the filtered and sorted list, so a click looks the card up in pool by
    /// typeId to get the index that selectIndex needs. If the card is not in pool, the click does
    /// nothing.
    /// </summary>
    void updateItem(Transform cardTs, HeroCard cardData, int realIndex) {
        if(cardTs != null && cardData != null) {
            cardTs.gameObject.SetActive(true);
            Util.Head(cardTs, cardData);

            Util.OnClick(cardTs, delegate (GameObject go) {
                int m_SelectedIndex = pool.FindIndex(o=>o.typeId == cardData.typeId);
                if(m_SelectedIndex < 0) {
                    return;
                }

                // set selectd card
                CardManager.Instance.selectIndex = m_SelectedIndex;
                // ClearNew is called on CardManager's currentCard after selectIndex has been set,
                // and then the detail scene is pushed.
                CardManager.Instance.currentCard.ClearNew();
                SceneMgr.Instance.Push(GScene.CardDetail, false, false);
            });
        }

        if(cardTs != null && cardData == null) {
            cardTs.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Hides the grid first, so the activeInHierarchy check in OnEnable is false and OnEnable
    /// rebuilds the carousel instead of the grid.
    /// </summary>
    public void OnOldCardList() {
        if(listLayer == null) {
            return;
        }

        {
            Util.SetActiveSafe(listLayer, false);
        }

        OnEnable();
    }
}
