/*
 * Fills an activity panel with a banner, a text block and one action button whose label, enabled
 * state and click target depend on the activity type. Show stores the activity in a field, and
 * both the click handlers and the repeating timer read that field later. While the object is
 * enabled, a timer re-checks the button every three seconds, but only for the Spring_Battle type.
 */
using UnityEngine;

public class HldPatternTextBtn : HldPattern
{
    /// <summary>
    /// Set by Show. The Spring_Battle, Diamond_Shop, Adventure_Gold and Custom_PVE branches cast
    /// this field rather than the parameter, and the timer reads it too.
    /// </summary>
    GameActivity gameActivity;

    public override void Show(GameActivity gameActivity, bool rePos = false)
    {
        this.gameActivity = gameActivity;
        updateBanner(gameActivity.bannerPath, gameActivity.bannerUrl);
        updateText(transform.Find("Panel/Table"), gameActivity.GetTimeContent(), StrUtil.GetText(gameActivity.content));
        updatePanel(gameActivity);
        if (rePos)
        {
            Reposition();
        }
        // Runs last so the box is sized to the text written above and to any repositioning.
        updateBoxSize(transform.Find("Panel/Table"));
    }

    public override void Reposition() { }

    void updatePanel(GameActivity ga)
    {
        // A panel prefab without a "btn" child still shows its banner and text; only the button
        // setup is skipped.
        var btnTransform = transform.Find("btn");
        if (btnTransform == null)
        {
            return;
        }
        // Re-enable first, because the same panel may have been disabled for an earlier activity.
        // Types with no branch below keep an enabled button with its label untouched.
        btnTransform.gameObject.GetComponent<UIButton>().isEnabled = true;
        if (ga.type == ACTIVITY_TYPE.Demon_Challenge)
        {
            Util.Text(btnTransform.Find("Label"), StrUtil.GetText("挑战"));
            Util.OnClickBtn(btnTransform, () =>
            {
                HelixSingleton<SceneMgr>.Instance.Push(GScene.Devil, false, true);
            }, true);
        }
        else if (ga.type == ACTIVITY_TYPE.SAKURA_PVE)
        {
            Util.Text(btnTransform.Find("Label"), StrUtil.GetText("str_10597"));
            Util.OnClickBtn(btnTransform, () =>
            {
                HelixSingleton<SceneMgr>.Instance.PushEx(GScene.Map, true, false, true);
            }, true);
        }
        else if (ga.type == ACTIVITY_TYPE.Spring_Battle)
        {
            // The cast assumes the type value matches the concrete class; a mismatch throws
            // InvalidCastException.
            DayCycleMgr dcm = ((SpringBattle)gameActivity).dayCycleMgr;
            var inAvttm = dcm.inAvtTm;
            // The button only works inside the activity's time window, and the label switches
            // between the two strings noted below.
            btnTransform.gameObject.GetComponent<UIButton>().isEnabled = inAvttm;
            Util.Text(btnTransform.Find("Label"), inAvttm ? StrUtil.GetText("str_10597") : StrUtil.GetText("str_10636"));//挑战 结束
            Util.OnClickBtn(btnTransform, () =>
            {
                SpringMapPanel.SetMap(SpringMapDataBase.MapType.Spring);
                HelixSingleton<SceneMgr>.Instance.Push(GScene.MapSpring, false, true);
                //Push to springMap
            }, true);
        }
        else if (ga.type == ACTIVITY_TYPE.Diamond_Shop)
        {
            DiamondShop ds = (DiamondShop)gameActivity;
            bool inActiveTm = ds.InActiveTm();
            btnTransform.gameObject.GetComponent<UIButton>().isEnabled = inActiveTm;
            Util.Text(btnTransform.Find("Label"), StrUtil.GetText("钻石商店"));
            Util.OnClickBtn(btnTransform, () =>
            {
                // The shop panel is created once under UI_Events, then found by name and reused on
                // later clicks.
                GameObject UIEvents = GameObject.Find("UI_Events");
                if (UIEvents == null) { return; }

                Transform UI_Shop = UIEvents.transform.Find("UI_Shop");

                if (UI_Shop == null)
                {

                    UI_Shop = NGUITools.AddChild(UIEvents, ResLoader.Load("c/UI_Shop") as GameObject).transform;
                    UI_Shop.name = "UI_Shop";

                    // Resources refresh when the shop closes and after each purchase. The handlers
                    // are attached only when the panel is created, so reuse does not stack them.
                    ResourcesController res = FindObjectOfType<ResourcesController>();
                    if (res != null)
                    {
                        UI_Shop.GetComponent<ShopPanel>().OnClose += () => { res.DoUpdate(); };
                        UI_Shop.GetComponent<ShopPanel>().buyFinisedVoid += () => { res.DoUpdate(); };
                    }
                }

                Util.SetActiveSafe(UI_Shop, true);
                // Set on every click so a reused panel is always switched back to the activity
                // shop.
                UI_Shop.GetComponent<ShopPanel>().SetShop(ShopBase.ShopType.Activity, 0, true);
            }, true);

        }
        else if (ga.type == ACTIVITY_TYPE.Adventure_Gold)
        {
            DayCycleMgr dcm = ((GoldAdventureAvt)gameActivity).dayCycleMgr;
            var inAvttm = dcm.inAvtTm;
            btnTransform.gameObject.GetComponent<UIButton>().isEnabled = inAvttm;
            Util.Text(btnTransform.Find("Label"), inAvttm ? StrUtil.GetText("str_10597") : StrUtil.GetText("str_10636"));//挑战 结束
            Util.OnClickBtn(btnTransform, () =>
            {
                HelixSingleton<SceneMgr>.Instance.Push(GScene.GoldAdventure, false, true);
            }, true);
        }
        else if (ga.type == ACTIVITY_TYPE.Custom_PVE)
        {
            DayCycleMgr dcm = ((CustomPveActivity)gameActivity).dayCycleMgr;
            var inAvttm = dcm.inAvtTm;
            btnTransform.gameObject.GetComponent<UIButton>().isEnabled = inAvttm;
            Util.Text(btnTransform.Find("Label"), inAvttm ? StrUtil.GetText("str_10597") : StrUtil.GetText("str_10636"));//挑战 结束
            Util.OnClickBtn(btnTransform, () =>
            {
                SpringMapPanel.SetMap(SpringMapDataBase.MapType.Custom);
                HelixSingleton<SceneMgr>.Instance.Push(GScene.MapSpring, false, true);
                //Push to springMap
            }, true);
        }
        
    }

    void OnEnable()
    {
        // First call with no delay, then every three seconds.
        InvokeRepeating("updateTime", 0f, 3f);
    }

    void OnDisable()
    {
        // Stops every pending Invoke on this behaviour, not just updateTime.
        CancelInvoke();
    }

    void updateTime()
    {
        // Only Spring_Battle is refreshed here. Adventure_Gold and Custom_PVE keep the state set
        // in Show until it runs again.
        if (gameActivity.type == ACTIVITY_TYPE.Spring_Battle)
        {
            DayCycleMgr dcm = ((SpringBattle)gameActivity).dayCycleMgr;
            UIButton btn = Util.GetComponetSafe<UIButton>(transform.Find("btn"));
            if (btn == null)
            {
                return;
            }
            // Mirrors the Spring_Battle branch of updatePanel, so the button turns off within
            // about three seconds once the window closes.
            if (dcm.inAvtTm)
            {
                btn.isEnabled = true;
                Util.Text(btn.transform.Find("Label"), StrUtil.GetText("str_10597"));//挑战
            }
            else
            {
                btn.isEnabled = false;
                Util.Text(btn.transform.Find("Label"), StrUtil.GetText("str_10636"));//结束
            }
        }
    }
}
