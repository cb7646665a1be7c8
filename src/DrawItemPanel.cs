/*
 * Shows a popup that spins through the possible draw rewards and lands on the one won. Get finds
 * or creates the panel. Init must run before UpdatePopAward, because it stores the draw type, the
 * task list, the search button and the close callback, and selectUI caches the child transforms
 * that initAni uses later. initAni builds a DOTween sequence with these steps: cycle the item
 * display through the tasks, land on awardId, light the glow chosen by the data table's type_id,
 * count the quantity up, then show the buttons again.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;
using Data;
using System;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;


public class DrawItemPanel : MonoBehaviour {

    List<PveGetHero> herolist = new List<PveGetHero>();
    public Transform SearchBtnEff;
    Transform searchingTexParent;
    Transform searchedTexParent;
    Transform ringParent;
    Transform titleParent;
    Transform costParent;
    DrawAwardBoxType drawType;
    Transform SearchBtnTs;
    Action onClose;
    static DOGetter<int> countGetter;
    List<AvtCondition> tasks = new List<AvtCondition>();

    void Start () {
        
    }

    /// <summary>
    /// Reuses an existing child named Popup_getAward under parentGo, or else creates one from the
    /// loaded prefab and renames it so the next call finds it.
    /// </summary>
    public static DrawItemPanel Get(GameObject parentGo) {
        string name = "Popup_getAward";
        Transform tf = parentGo.transform.Find(name);
        GameObject go = tf==null?null : tf.gameObject;
        if (go == null)
        {
            go = NGUITools.AddChild(parentGo, ResLoader.Load(name) as GameObject);
            go.name = name;
        }
        return go.GetComponent<DrawItemPanel>();
    }

    public void Init(DrawAwardBoxType type, List<AvtCondition> tasks, Transform searchBtnTs, Action onClose)
    {
        drawType = type;
        this.tasks = tasks;
        SearchBtnTs = searchBtnTs;
        this.onClose = onClose;
        selectUI(drawType);
    }

    public void UpdatePopAward(int awardId) {

        this.gameObject.SetActive(true);
        initAni(awardId);
        Transform btn_sure = this.transform.Find("btn_sure");
        Util.OnClick(btn_sure, delegate (GameObject go)
        {
            this.gameObject.SetActive(false);
            if (onClose != null)
                onClose();
        });
        Transform btn_again = this.transform.Find("btn_again");
        Util.OnClick(btn_again, delegate (GameObject go)
        {
            // The again button fires the stored search button's click handler only while that
            // button's BoxCollider is enabled.
            if (SearchBtnTs.GetComponent<BoxCollider>().enabled)
                UIEventListener.Get(SearchBtnTs.gameObject).onClick(SearchBtnTs.gameObject);
        });
    }


    /// <summary>
    /// Shows owned over required, for example 15/20, in red when the owned count is below resCost
    /// and in white otherwise.
    /// </summary>
    public void UpdateCost(int resCost, ResType resType) {
        Transform tf = this.transform.Find("Cost");
        if (tf == null)
            return;
        Util.SpriteName(tf.Find("type"), Util.ResSpriteName(resType));
        Util.Text(tf, Util.ResCount(resType) + "/" + resCost);
        Util.GetComponetSafe<UILabel>(tf).color = Util.ResCount(resType) >= resCost ? Color.white : Color.red;
    }


    private void selectUI(DrawAwardBoxType type)
    {
        searchingTexParent = this.transform.Find("searching_tex");
        searchedTexParent = this.transform.Find("searched_tex");
        ringParent = this.transform.Find("Ring");
        titleParent = this.transform.Find("title");     //找到“抽卡成功”的文字 隐藏或显示
        costParent = this.transform.Find("Cost");       //找到“抽卡成本” 如20/20字样
        // If any of these four is missing, no background is switched. costParent may still be
        // null, and the callers then skip it through SetActiveSafe.
        if (searchingTexParent == null || searchedTexParent == null || ringParent == null|| titleParent == null)
            return;

        // Award maps to 1, Spring to 2 and Friend to 3, and any other value keeps 1. The number
        // picks the matching searching_tex_, searched_tex_ and title_ children.
        int texType = 1;
        if (type == DrawAwardBoxType.AwardBoxAvt)
        {
            texType = 1;
        }
        else if (type == DrawAwardBoxType.SpringAwardBoxAvt)
        {
            texType = 2;
        }
        else if (type == DrawAwardBoxType.FriendAwardBoxAvt)
        {
            texType = 3;
        }
        

        NGUITools.SetActiveChildren(searchingTexParent.gameObject, false);         //隐藏所有抽卡界面1、2、3切页背景图
        Util.SetActiveSafe(Util.FindSafe(searchingTexParent, "searching_tex_" + texType), true);    //打开对应抽卡界面1、2、3切页背景图

        NGUITools.SetActiveChildren(searchedTexParent.gameObject, false);
        Util.SetActiveSafe(Util.FindSafe(searchedTexParent, "searched_tex_" + texType), true);


        NGUITools.SetActiveChildren(ringParent.gameObject, false);                 //隐藏抽卡光圈1 2 3，方法1 图片
        // Friend draws, with texType 3, reuse Ring_1.
        Util.SetActiveSafe(Util.FindSafe(ringParent, "Ring_" + (texType==3?1:texType)), true); //3的情况特殊，另作处理

        NGUITools.SetActiveChildren(titleParent.gameObject, false);
        Util.SetActiveSafe(Util.FindSafe(titleParent, "title_" + texType), true);


    }

    /// <summary>
    /// Looks itemId up in the table for drawType, with Friend and any other type falling to DrawFp.
    /// It returns type_id, or -1 when no row exists. The value picks the Award/effect/LV child,
    /// divides the shown count and sets the spring ring tier.
    /// </summary>
    private int getEffectType(int itemId)
    {
        int effectType = -1;
        if (drawType == DrawAwardBoxType.SpringAwardBoxAvt)             //五一春游活动，由此数据确认光环效果
        {
            Data.Festival2017Box db = Data.Festival2017Box.create(itemId);
            
            if (db != null)
                effectType = db.type_id;
        }
        else if (drawType == DrawAwardBoxType.AwardBoxAvt)
        {
            Data.MaxLevelBox db = Data.MaxLevelBox.create(itemId);
            if (db != null)
                effectType = db.type_id;
        }
        else                                                //幸运好友     
        {
            Data.DrawFp db = Data.DrawFp.create(itemId);
            
            if (db != null)
                effectType = db.type_id;
        }
        return effectType;
    }

    private void initAni(int awardId)
    { 
        // turningTween indexes tasks from 0 to costCount - 1, so every task's item can appear
        // while spinning.
        int costCount = tasks.Count;
        TweenWidth twProcess = Util.GetComponetSafe<TweenWidth>(this.transform.Find("Progress Bar/Foreground"));
        twProcess.ResetToBeginning();
        twProcess.Play(true);
        
       

        Action<bool> setSearchPic = (bool searching) => {
            Util.SetActiveSafe(searchingTexParent, searching);     //搜索动画  两个图 切换打开
            Util.SetActiveSafe(searchedTexParent, !searching);
        };

        Util.SetActiveSafe(this.transform.Find("btn_sure"), false);    //隐藏“确认”按钮
        Util.SetActiveSafe(this.transform.Find("btn_again"), false);   //隐藏“再来一次”按钮
        Util.SetActiveSafe(costParent, false);         //隐藏“抽卡成本” 如20/20字样

        NGUITools.SetActiveChildren(this.transform.Find("Award/effect").gameObject, false);    //隐藏 抽卡光环  
        setSearchPic(true);                            //打开 搜索动画  两个图 切换打开
        // Ring_2's child effects start hidden so that showSpringAni reveals only the ones for the
        // won tier.
        if (drawType == DrawAwardBoxType.SpringAwardBoxAvt)
            NGUITools.SetActiveChildren(ringParent.Find("Ring_2").gameObject, false);  //隐藏 Ring_2 的子物体特效光环

        TweenCallback showSpringTween = () => { showSpringAni(getEffectType(awardId)); };

        // Finds the task whose mainKey is id, shows the first entry of its reward list and writes
        // its third value as the count, divided by the effect type when divide is set. The count
        // shows only when it is at least 2 and showNum is set. Items with no table row, task or
        // reward are ignored.
        Action<int, bool, bool, bool> updateAwardItem = (int id, bool divide, bool effect, bool showNum) => {
            int effectType = getEffectType(id);
            if (effectType != -1)
            {
                
                AvtCondition ac = tasks.Find(t=>t.mainKey == id);
                if (ac == null)
                {
                    Debug.Log("task null " + id);
                    return;
                }
                List<List<int>> rewards = ac.award.getRewards();
                if (rewards.Count < 1)
                {
                    Debug.Log("reward null " + id);
                    return;
                
                }
                Util.updateAwardBox(this.transform.Find("Award/item"), rewards[0], "", false, this.transform.Find("Award/name"), false);  //物品数量

                 // For example, a reward of 6 with effect type 3 shows 3 here, and ts2 later
                 // counts the label from 2 up to 6.
                 int num = divide ? rewards[0][2] / effectType: rewards[0][2];
                
                Util.Text(this.transform.Find("Award/item/Label"), num>=2 && showNum == true ? num.ToString() : "") ;

                if(effect)
                Util.SetActiveSafe(this.transform.Find("Award/effect/LV" + effectType), true);   //开启光环
            }
        };

        
        TweenCallback restart = () => {
            updateAwardItem(awardId, true, false, true);       //重置Award/item/Label 物品数量1或“空”

            setSearchPic(false);
        };
        TweenCallback effect = () => {
            updateAwardItem(awardId, true, true, true);      //重置Award/item/Label 物品数量1或“空”
        };

        // The getter always returns 0, so each run steps x from 0 up to the last task index over 3
        // seconds and redraws the item with no count or glow.
        Tweener turningTween = DOTween.To(() => 0, x => updateAwardItem(tasks[x].mainKey, true, false, false), costCount - 1, 3);
       

        
        
        int effectType2 = getEffectType(awardId);
        // The sequence is built only when the award has a table row, a matching task and a reward.
        // Otherwise the method returns, and the buttons hidden above stay hidden.
        if (effectType2 != -1)
        {
            AvtCondition ac = tasks.Find(t => t.mainKey == awardId);
            if (ac == null)
            {
                
                return;
            }
            List<List<int>> rewards = ac.award.getRewards();
            if (rewards.Count < 1)
            {
                
                return;
            }


            int num = rewards[0][2];
            int baseNum = num / effectType2;
            Tweener ts2 = DOTween.To(() => baseNum, x =>
           {
               Util.Text(this.transform.Find("Award/item/Label"), x >= 1 ? x + "" : "");
           }, num, .5f);
            turningTween.SetEase(Ease.OutQuad);
            
            // The order runs: spin for 3 seconds with OutQuad, show the won item and switch to the
            // searched image, wait 1 second, light the glow, play the spring rings for spring
            // draws, wait 0.5 seconds, count up, then bring back the buttons.
            Sequence seq = DOTween.Sequence();
            seq.Append(turningTween);
            seq.AppendCallback(restart);
            
            seq.AppendInterval(1);            //第一个过渡格子与物品实际转动间距混合时间1S
            seq.AppendCallback(effect);
            if (drawType == DrawAwardBoxType.SpringAwardBoxAvt)
                seq.AppendCallback(showSpringTween);

            seq.AppendInterval(0.5f);
            // A single item skips the count-up.
            if (num > 1)
                seq.Append(ts2);
            seq.AppendCallback(() => {
                Util.SetActiveSafe(this.transform.Find("btn_sure"), true);
                Util.SetActiveSafe(this.transform.Find("btn_again"), true);
                // The cost label comes back only for friend draws.
                Util.SetActiveSafe(costParent, drawType == DrawAwardBoxType.FriendAwardBoxAvt);

                Util.CardAvg(herolist);
            });
        }
    }


    /// <summary>
    /// Effect tiers stack: above 1 plays the Ring_2 scale pulse, above 2 adds the particles and
    /// above 3 adds the fill rings. For example, 3 turns on the pulse and the particles but not the
    /// fills, and -1 turns all of them off.
    /// </summary>
    private void showSpringAni(int effectId)   //改良的春日动画
    {
        Action<bool> oneSet = (bool show) => {
            setRingFill(show);
                };
        Action<bool> twoSet = (bool show) => {  //每个动画都有子动画，单独设置！
            TweenScale ts = Util.GetComponetSafe<TweenScale>(Util.FindSafe(ringParent, "Ring_2/Texture (1)"));
            ts.gameObject.SetActive(show);
            if (show)
            {
                ts.ResetToBeginning();
                ts.Play(show);
            }
        };
        Action<bool> threeSet = (bool show) => {
            Util.SetActiveSafe(Util.FindSafe(ringParent, "Ring_2/Particle System"), show);
        };
        
        twoSet(effectId > 1);
        threeSet(effectId > 2);
        oneSet(effectId > 3);
    }

    /// <summary>
    /// Missing fill components are skipped. Shown ones restart from the beginning, and hidden ones
    /// are only deactivated.
    /// </summary>
    private void setRingFill(bool show)  //动画内子动画1.2,同上
        {
        List<TweenFillAmount> tfs = new List<TweenFillAmount>() { Util.GetComponetSafe<TweenFillAmount>(Util.FindSafe(ringParent, "Ring_2/Texture")),
            Util.GetComponetSafe<TweenFillAmount>(Util.FindSafe(ringParent, "Ring_2/Texture (2)")) };

        foreach (var tf in tfs)
        {
            if (tf != null)
            {
                tf.gameObject.SetActive(show);
                if (show)
                {
                    tf.ResetToBeginning();
                    tf.Play(show);
                }
            }
        }
    }


    /// <summary>
    /// selectUI maps these values to background index 1, 2 or 3, and getEffectType maps them to the
    /// table used for the effect type.
    /// </summary>
    public enum DrawAwardBoxType
    {
        AwardBoxAvt = 0,
        SpringAwardBoxAvt = 1,
        FriendAwardBoxAvt = 2,
    }
}
