/*
 * Static helper class for an NGUI-based Unity game. It fills UI widgets such as labels, sprites,
 * textures, award slots, result panels and chest states from config records and player data. It
 * builds popups under the current scene object, including tips, alerts, award windows and card
 * reveals, and it maps resource types and colour grades to asset paths and names. Most UI helpers
 * take a Transform, look up children by fixed names, and return quietly when a node or component
 * is missing. Award data travels as integer lists [type, id, count]: AwardList and GetStageAward
 * build them, and updateAwardBox, AwardGrid, ShowResultPanel and the award window draw them.
 * Static state includes the lazily built bonus-name table, the shared name generator and the
 * per-animation-state End handler map used by updateBox.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CommandDataObjects;
using System.IO;
using System.Text;
using Data;
using System.Security.Cryptography;
using System.Linq;
using System.Text.RegularExpressions;

public static class Util
{
    /// <summary>
    /// Prefab name loaded for the story player and also the name given to the new child, which
    /// AddAvg searches for so that a parent holds at most one instance.
    /// </summary>
    public static string AVGName = "PrefabAVG_jp";
    // Path from the "UI Root" to the object that holds the main panels (SceneMgr's root).
    public const string RootPanelPrefix = "Camera/CityMainUIBase";
    /// <summary>
    /// Cache of stat keys to localized names, filled on the first FormatBonus call. Later calls
    /// reuse the texts as they were at that moment.
    /// </summary>
    private static Dictionary<string, string> bonusReplace;
    private static List<string> _antiWords;
    /// <summary>
    /// One generator shared by every RollName call.
    /// </summary>
    private static System.Random rollNameSeed = new System.Random();

    /// <summary>
    /// Chooses a rank badge and a letter grade from value and loads both from the card-detail
    /// texture folder. Each band's upper bound is inclusive. For example, 60 falls in the band up
    /// to 70 and gives font_RANK02 with font_c, while anything above 115 gets font_RANK03 with
    /// font_s.
    /// </summary>
    public static void BackRankTransform (Transform node, float value)
    {
        // The children "rank" and "value" receive the two textures. DoTexture ignores a missing
        // child or one without a UITexture.
        var _texR = node.Find ("rank");
        var _texM = node.Find ("value");
        string _rank = string.Empty;
        string _mark = string.Empty;
        string _atlas = "ui/CardDetail/texture/";

        if (value <= 40)
        {
            _rank = "font_RANK01";
            _mark = "font_e";
        }
        else if (value <= 55)
        {
            _rank = "font_RANK01";
            _mark = "font_d";
        }
        else if (value <= 70)
        {
            _rank = "font_RANK02";
            _mark = "font_c";
        }
        else if (value <= 95)
        {
            _rank = "font_RANK02";
            _mark = "font_b";
        }
        else if (value <= 115)
        {
            _rank = "font_RANK02";
            _mark = "font_a";
        }
        else
        {
            _rank = "font_RANK03";
            _mark = "font_s";
        }

        DoTexture (_texR, _atlas + _rank );
        DoTexture (_texM, _atlas + _mark );
    }


    //登陆服务器判断今天是否登陆过
    public static bool LoginToday ()
    {
        // Returns true when the stored day-of-year equals today's. Otherwise it stores today's
        // number, so the next call on the same day returns true. Only the day number is kept, not
        // the year.
        int j = PlayerPrefs.GetInt ("today", 0);
        int i = TimeManager.Instance.Today.DayOfYear;
        bool b = (j == i);

        if (!b)
        {
            PlayerPrefs.SetInt ("today", i);
        }
        return b;

    }


    /// <summary>
    /// Fills a battle result panel with up to three stars, the award slots under "Grid" and the
    /// gold and exp counters under "grid_res". A negative star hides the whole star row. Otherwise
    /// Sprite1 to Sprite3 are lit while their index is at most star, so star 2 lights Sprite1 and
    /// Sprite2. The panel must have "Grid" and "grid_res" children.
    /// </summary>
    public static void ShowResultPanel (GameObject panel, int gold, int exp, int star, List<List<int> > awards)
    {
        if (panel == null)
        {
            return;
        }

        if (star >= 0)
        {
            for (int i = 1; i <= 3; i++)
            {
                Transform t = panel.transform.Find ("Stars/Sprite" + i);
                if (t != null)
                {
                    t.gameObject.SetActive (star >= i);
                }
            }
        }
        else
        {
            panel.transform.Find ("Stars").SetActiveSafe (false);
        }

        // Child count is read on each pass. Every slot is either hidden or filled with the award
        // at the same index, with the item tip enabled. Awards beyond the slot count are not
        // shown.
        for (int i = 0; i < panel.transform.Find ("Grid").childCount; i++)
        {
            Transform ts = panel.transform.Find ("Grid").GetChild (i);
            List<int> award = i >= awards.Count ? null : awards [i];
            ts.gameObject.SetActive (award != null);
            if (award != null)
            {
                updateAwardBox (ts, award, string.Empty, true);
            }
        }

        Transform root = panel.transform.Find ("grid_res");
        // Counters with a value of zero are hidden. In this overload the child named "0" is the
        // gold counter.
        root.Find ("exp").SetActiveSafe (exp != 0);
        root.Find ("0").SetActiveSafe (gold != 0);

        Text (root.Find ("exp"), exp);
        Text (root.Find ("0"), gold);

        // Reposition closes the gaps left by hidden counters.
        root.GetComponent<UIGrid> ().Reposition ();
    }

    /// <summary>
    /// Uses the same star and award handling as the gold overload. Currencies come from a result
    /// money record and are packed into the three counter slots "0", "1" and "2" in this fixed
    /// order: gold, ap, badge, coin, jewel, skillpoint, sula_coin, towerleague_coin. Only positive
    /// amounts take a slot, and once three are used any further currencies are dropped.
    /// </summary>
    public static void ShowResultPanel (GameObject panel, int exp, int star, CustompveResultMoney data, List<List<int> > awards)
    {
        if (panel == null)
        {
            return;
        }
        if (star >= 0)
        {
            for (int i = 1; i <= 3; i++)
            {
                Transform t = panel.transform.Find ("Stars/Sprite" + i);
                if (t != null)
                {
                    t.gameObject.SetActive (star >= i);
                }
            }
        }
        else
        {
            panel.transform.Find ("Stars").SetActiveSafe (false);
        }

        for (int i = 0; i < panel.transform.Find ("Grid").childCount; i++)
        {
            Transform ts = panel.transform.Find ("Grid").GetChild (i);
            List<int> award = i >= awards.Count ? null : awards [i];
            ts.gameObject.SetActive (award != null);
            if (award != null)
            {
                updateAwardBox (ts, award, string.Empty, true);
            }
        }

        Transform root = panel.transform.Find ("grid_res");
        root.Find ("exp").SetActiveSafe (exp != 0);

        Text (root.Find ("exp"), exp);
        // _i is the next free slot. Example: gold 100, ap 0, badge 5, coin 7, jewel 2 puts gold in
        // "0", badge in "1" and coin in "2", and jewel then finds _i at 3 and is skipped. Slots
        // left unused keep whatever active state they already had.
        int _i = 0;
        if (data.gold > 0 && _i < 3)
        {
            Transform item = root.Find (_i + "");
            item.SetActiveSafe (true);
            Text (item, data.gold);
            // Each slot gets its icon from ResSpriteName of the matching resource type, so label
            // and icon stay paired.
            SpriteName (item.Find ("sp_icon"), ResType.Gold.ResSpriteName ());
            _i++;
        }

        if (data.ap > 0 && _i < 3)
        {
            Transform item = root.Find (_i + "");
            item.SetActiveSafe (true);
            Text (item, data.ap);
            SpriteName (item.Find ("sp_icon"), ResType.Ap.ResSpriteName ());
            _i++;
        }

        if (data.badge > 0 && _i < 3)
        {
            Transform item = root.Find (_i + "");
            item.SetActiveSafe (true);
            Text (item, data.badge);
            SpriteName (item.Find ("sp_icon"), ResType.PvpPoint.ResSpriteName ());
            _i++;
        }

        if (data.coin > 0 && _i < 3)
        {
            Transform item = root.Find (_i + "");
            item.SetActiveSafe (true);
            Text (item, data.coin);
            SpriteName (item.Find ("sp_icon"), ResType.GuildPoint.ResSpriteName ());
            _i++;
        }

        if (data.jewel > 0 && _i < 3)
        {
            Transform item = root.Find (_i + "");
            item.SetActiveSafe (true);
            Text (item, data.jewel);
            SpriteName (item.Find ("sp_icon"), ResType.Diamond.ResSpriteName ());
            _i++;
        }

        if (data.skillpoint > 0 && _i < 3)
        {
            Transform item = root.Find (_i + "");
            item.SetActiveSafe (true);
            Text (item, data.skillpoint);
            SpriteName (item.Find ("sp_icon"), ResType.SkillPoint.ResSpriteName ());
            _i++;
        }

        if (data.sula_coin > 0 && _i < 3)
        {
            Transform item = root.Find (_i + "");
            item.SetActiveSafe (true);
            Text (item, data.sula_coin);
            SpriteName (item.Find ("sp_icon"), ResType.SuLaPoint.ResSpriteName ());
            _i++;
        }

        if (data.towerleague_coin > 0 && _i < 3)
        {
            Transform item = root.Find (_i + "");
            item.SetActiveSafe (true);
            Text (item, data.towerleague_coin);
            SpriteName (item.Find ("sp_icon"), ResType.TowerCoin.ResSpriteName ());
            _i++;
        }

        root.GetComponent<UIGrid> ().Reposition ();
    }

    /// <summary>
    /// Looks up the card by key, sets level and star on the object DataLoader returns, and draws it
    /// with the HeroCard overload. An unknown key draws nothing.
    /// </summary>
    public static void Head (Transform trans, int key, int lv = 0, int star = 0)
    {
        HeroCard card = DataLoader.Instance.getCard (key);
        if (card == null)
        {
            return;
        }

        card.level = lv;
        card.star = star;
        Head (trans, card);
    }

    /// <summary>
    /// Draws a hero head from five parts: the level label, the class sprite "F" plus classId, the
    /// colour frame from Color2Circle, the skinned head texture and the star layer. Level 0 leaves
    /// the label empty, and other levels go through the str_10468 format. A null transform or card
    /// draws nothing, and the null-tolerant helpers skip missing children.
    /// </summary>
    public static void Head (Transform trans, HeroCard card)
    {
        if (trans == null)
        {
            return;
        }
        if (card == null)
        {
            return;
        }

        Text (trans.Find ("lv"), (card.level == 0) ? string.Empty : StrUtil.GetText ("str_10468", card.level));

        SpriteName (trans.Find ("type"), "F" + card.classId);
        SpriteName (trans.Find ("box"), Color2Circle (card.color));
        trans.Find ("icon").DoSkin (card.typeId, SkinType.Head);


        // GetComponetSafe logs and returns null when "Star" is absent, so heads without a star row
        // still work.
        StarLayer star = trans.Find ("Star").GetComponetSafe<StarLayer> ();
        if (star != null)
        {
            star.star = card.star;
        }
    }

    /// <summary>
    /// Uses Unity's overloaded equality, under which a destroyed object compares equal to null, so
    /// this also returns false for components destroyed earlier.
    /// </summary>
    public static bool GoExist (this MonoBehaviour obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (obj.gameObject == null)
        {
            return false;
        }
        return true;
    }

    public static void SetLocalPush (string content, string title, int delay, int badge = 1)
    {
    }

    /// <summary>
    /// Plays openning.mp4 full screen on black, scaled to fit inside the screen. The control mode
    /// decides what input the player has during playback.
    /// </summary>
    public static void PlayOpenning (FullScreenMovieControlMode mode)
    {
        Handheld.PlayFullScreenMovie ("openning.mp4", Color.black, mode, FullScreenMovieScalingMode.AspectFit);
    }

    public static void Copy2Clipboard (string str)
    {
    }

    /// <summary>
    /// Tints every active UISprite and UILabel under t, t included, gray or white. Turning gray off
    /// sets plain white rather than restoring any earlier colour.
    /// </summary>
    public static void GrayButton (this Transform t, bool gray)
    {
        if (t == null)
        {
            return;
        }
        UISprite[] sps = t.GetComponentsInChildren<UISprite> ();
        if (sps != null)
        {
            foreach (UISprite sp in sps)
            {
                sp.color = (!gray) ? Color.white : Color.gray;
            }
        }
        UILabel[] labs = t.GetComponentsInChildren<UILabel> ();
        if (labs != null)
        {
            foreach (UILabel sp in labs)
            {
                sp.color = (!gray) ? Color.white : Color.gray;
            }
        }
    }

    /// <summary>
    /// The four SimpleCard extensions share one pattern. card_key is parsed to an int, giving 0
    /// when it is not a number; the card config is fetched; and one field is returned, or 1 when no
    /// config exists. For example, card_key "abc" parses to 0 and yields 1 if no card 0 exists.
    /// </summary>
    public static int class_type (this SimpleCard c)
    {
        int v = 1;
        int id = 0;
        int.TryParse (c.card_key, out id);
        Card card = Card.create (id);
        if (card != null)
        {
            v = card.class_type;
        }
        return v;
    }

    /// <summary>
    /// Returns the config's card_id, or 1 without config.
    /// </summary>
    public static int card_key (this SimpleCard c)
    {
        int v = 1;
        int id = 0;
        int.TryParse (c.card_key, out id);
        Card card = Card.create (id);
        if (card != null)
        {
            v = card.card_id;
        }
        return v;
    }

    /// <summary>
    /// Returns the config's card_type, or 1 without config.
    /// </summary>
    public static int card_type (this SimpleCard c)
    {
        int v = 1;
        int id = 0;
        int.TryParse (c.card_key, out id);
        Card card = Card.create (id);
        if (card != null)
        {
            v = card.card_type;
        }
        return v;
    }

    /// <summary>
    /// Returns the config's color_id, or 1 without config.
    /// </summary>
    public static int color (this SimpleCard c)
    {
        int v = 1;
        int id = 0;
        int.TryParse (c.card_key, out id);
        Card card = Card.create (id);
        if (card != null)
        {
            v = card.color_id;
        }
        return v;
    }

    /// <summary>
    /// Runs a countdown on an Invoker. onRepeat receives the remaining count from time down to 0,
    /// and at 0 onFinish runs and the invoker's GameObject is destroyed. When parent already has an
    /// Invoker among its children that one is used. Otherwise an "_invoker" prefab is added under
    /// parent, or instantiated at scene root when parent is null. Negative time does nothing.
    /// </summary>
    public static void CreateInvoker (int time, Action<int> onRepeat, Action onFinish = null, GameObject parent = null)
    {
        if (time < 0)
        {
            return;
        }

        // Binds the countdown to a given invoker. count is captured per binding, so each call
        // starts its own counter.
        Action<Invoker, int> invokake = ((Invoker sender, int num) =>
            {
                int count = num;
                // Each run of the callback handed to CD handles one tick. Tracing time 2: the runs
                // see count 2, 1 and 0. The first two only call onRepeat, and the third calls
                // onRepeat(0), then onFinish, then destroys the object. Unity defers Destroy, so
                // the trailing decrement still runs.
                sender.CD (() =>
                    {
                        if (onRepeat != null && count >= 0)
                        {
                            onRepeat.Invoke (count);
                        }

                        if (onFinish != null && count <= 0)
                        {
                            onFinish.Invoke ();
                        }

                        if (count <= 0)
                        {
                            UnityEngine.Object.Destroy (sender.gameObject);
                        }

                        count--;
                    });
            });

        Invoker inv;
        if (parent != null)
        {
            // A reused invoker's GameObject is also destroyed when this countdown reaches 0, even
            // though it was not created here.
            inv = parent.GetComponentInChildren<Invoker> ();
            if (inv != null)
            {
                invokake.Invoke (inv, time);
                return;
            }
        }

        GameObject gameObject = parent != null ? NGUITools.AddChild (parent, ResLoader.Load ("_invoker") as GameObject) : UnityEngine.Object.Instantiate (ResLoader.Load ("_invoker")) as GameObject;
        if (gameObject == null)
        {
            return;
        }

        Invoker invoker = gameObject.GetComponent<Invoker> ();
        if (invoker == null)
        {
            return;
        }

        // 为0的情况下触发一次onFinish
        if (time < 0)
        {
            return;
        }

        invokake.Invoke (invoker, time);
    }

    /// <summary>
    /// Switches the UITexture's material to the head mask material, or assigns null so the widget
    /// falls back to its default material.
    /// </summary>
    public static void MaskHeadIcon (this Transform t, bool bmask)
    {
        if (t == null)
        {
            return;
        }
        var texture = t.GetComponent<UITexture> ();
        if (texture == null)
        {
            return;
        }
        texture.material = bmask ? ResLoader.Load ("battle/material/UIHead2") as UnityEngine.Material : null;
    }

    /// <summary>
    /// Unlike GrayButton, this tints only UISprites; labels keep their colour.
    /// </summary>
    public static void GraySprite (this Transform t, bool bgray)
    {
        if (t == null)
        {
            return;
        }
        UISprite[] sprites = t.GetComponentsInChildren<UISprite> ();
        foreach (var item in sprites)
        {
            item.color = bgray ? Color.grey : Color.white;
        }
    }

    /// <summary>
    /// Swaps the UITexture's shader by name between a gray and a normal transparent variant. t must
    /// not be null, because GetComponent is called on it directly.
    /// </summary>
    public static void Gray (this Transform t, bool bgray)
    {
        var texture = t.GetComponent<UITexture> ();
        if (texture == null)
        {
            return;
        }

        texture.shader = bgray ? Shader.Find ("Unlit/Transparent Colored Gray") : Shader.Find ("Unlit/Transparent Colored");
    }

    /// <summary>
    /// Tests one character at a time against the CJK unified ideograph range U+4E00 to U+9FA5. It
    /// returns true on the first hit and false for null or empty input. Kana and full-width
    /// punctuation fall outside the range.
    /// </summary>
    public static bool hasCn (string str)
    {
        if (string.IsNullOrEmpty (str))
        {
            return false;
        }
        for (int i = 0; i < str.Length; ++i)
        {
            if (Regex.IsMatch (str [i].ToString (), "[\\u4e00-\\u9fa5]+"))
            {
                return true;
            }

        }
        return false;
    }

    // transform所有子对象的粒子都播放
    public static void PlayParticle (this Transform t)
    {
        // Systems that are already playing are left alone. GetComponentsInChildren without
        // arguments only returns components on active objects.
        ParticleSystem[] ss = t.GetComponentsInChildren<ParticleSystem> ();
        foreach (ParticleSystem s in ss)
        {
            if (!s.isPlaying)
            {
                s.Play ();
            }
        }

    }

    // transform所有子对象的粒子都停止
    public static void StopParticle (this Transform t)
    {
        ParticleSystem[] ss = t.GetComponentsInChildren<ParticleSystem> ();
        foreach (ParticleSystem s in ss)
        {
            s.Stop ();
        }
    }


    /// <summary>
    /// Turns the stage's team map into HeroCards. Each value is [card id, level, star] with an
    /// optional fourth skill level. Entries shorter than three or with an unknown card id are
    /// skipped; for example, [1001, 30, 4, 5] gives level 30, star 4 and skill level 5. Output
    /// follows the dictionary's enumeration order.
    /// </summary>
    public static List<HeroCard> GetTeam (this TuituStageinfo inf)
    {
        List<HeroCard> cs = new List<HeroCard> ();
        foreach (var key in inf.team.Keys)
        {
            if (inf.team.ContainsKey (key))
            {
                List<int> s = inf.team [key];
                if (s.Count >= 3)
                {
                    HeroCard card = DataLoader.Instance.getCard (s [0]);
                    if (card == null)
                    {
                        continue;
                    }
                    card.level = s [1];
                    card.star = s [2];
                    cs.Add (card);
                    if (s.Count >= 4)
                    {
                        card.skillLevel = s [3];
                    }
                }
            }
        }
        return cs;
    }

    /// <summary>
    /// round is zero-based: the enemy config key is map_id_type_id_stage_id_(round+1), so map 1,
    /// type 2, stage 3, round 0 looks up "1_2_3_1". Returns true as soon as one enemy entry of at
    /// least three ints names a card whose card_type is 4. A missing wave config gives false.
    /// </summary>
    public static bool BossRound (this TuituStageinfo inf, int round)
    {
        List<bool> cs = new List<bool> ();
        TuituEnemyinfo t = TuituEnemyinfo.create (inf.map_id + "_" + inf.type_id + "_" + inf.stage_id + "_" + (round + 1));
        if (t == null)
        {
            return false;
        }
        foreach (var key in t.enemy.Keys)
        {
            if (t.enemy.ContainsKey (key))
            {
                List<int> s = t.enemy [key];
                if (s.Count >= 3)
                {
                    var id = s [0];
                    Card card = Card.create (id);
                    if (card != null && card.card_type == 4)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Builds display-only award triples [type, id, 1] in the order cards, equipment, materials,
    /// other items, skipping zero ids. A null detail logs an error and returns an empty list.
    /// </summary>
    public static List<List<int> > GetStageAward (this TuituStageinfo detail)
    {
        var ret = new List<List<int> > ();
        if (detail == null)
        {
            Debug.LogError ("cant find TuituStagedetailo");
            return ret;
        }

        foreach (var item in detail.card_display)
        {
            if (item != 0)
            {
                ret.Add (new List<int> () { (int)ItemType.Card, item, 1 });
            }
        }

        foreach (var item in detail.eqp_display)
        {
            if (item != 0)
            {
                ret.Add (new List<int> () { (int)ItemType.Equip, item, 1 });
            }
        }

        foreach (var item in detail.item_display)
        {
            if (item != 0)
            {
                ret.Add (new List<int> () { (int)ItemType.Material, item, 1 });
            }
        }

        foreach (var item in detail.other_item_display)
        {
            if (item != 0)
            {
                ret.Add (new List<int> () { (int)ItemType.Other, item, 1 });
            }
        }

        return ret;
    }

    /// <summary>
    /// Builds the enemy HeroCards of one wave, with entries in the same format as GetTeam, then
    /// scales them by stage type. Types 10 to 17 tie level, star or skill level to the player's
    /// level or to an activity's current floor; other types keep the configured values. Finally one
    /// modifier dictionary, by default the wave's percent table, is assigned to every card.
    /// </summary>
    public static List<HeroCard> GetMonsters (this TuituEnemyinfo inf)
    {
        List<HeroCard> cs = new List<HeroCard> ();

        Dictionary<string, float> modifier = inf.percent;

        foreach (var key in inf.enemy.Keys)
        {
            if (inf.enemy.ContainsKey (key))
            {
                List<int> s = inf.enemy [key];
                if (s.Count >= 3)
                {
                    HeroCard card = DataLoader.Instance.getCard (s [0]);
                    if (card == null)
                    {
                        continue;
                    }
                    card.level = s [1];
                    card.star = s [2];
                    if (s.Count >= 4)
                    {
                        card.skillLevel = s [3];
                    }
                    switch (inf.type_id)
                    {
                    case 10:
                    case 11:
                        // Types 10 and 11 treat the configured level as an offset added to the
                        // player's level.
                        card.level = s [1] + PlayerData.Instance.level;
                        break;
                    case 12:
                    case 13:
                        // Types 12 and 13 add the same offset but never go below 4. An offset of
                        // -10 with player level 8 gives 4.
                        int v = Mathf.Max (s [1] + PlayerData.Instance.level, 4);
                        card.level = v;
                        break;
                    case 14:
                    case 15:
                        // Types 14 and 15 use the trippy-forest floor and keep the configured
                        // values when that activity is not registered. Floor 12 with entry [id, 3,
                        // 2, 1] gives level 3+25+12=40, star min(2+2, 10)=4 after 12/5 is
                        // truncated, and skill level 1+40/2=21.
                        GameActivity gat = GameActivityFactory.Instance.GetGameActivity (ACTIVITY_TYPE.Sula_TrippyForrest);
                        if (gat != null)
                        {
                            int level = ((SulaTrippyForrest)gat).floorInfo.current_floor;
                            card.level = s [1] + 25 + level;
                            card.star = Math.Min (s [2] + (int)(level / 5f), 10);
                            card.skillLevel = (s.Count >= 4 ? s [3] : 0) + (int)(card.level / 2f);
                        }

                        break;
                    case 16://金币冒险
                    case 17:
                        // Types 16 and 17 use the gold adventure state; without it, cards keep the
                        // configured values and the wave's own percent table. Level adds the
                        // recommended level, star adds one per three floors capped at 10, and
                        // skill level adds half the final level.
                        GoldAdventureData curGoldAdventureData = GoldAdventure.curGoldAdventureData;
                        if (curGoldAdventureData == null)
                        {
                            break;
                        }
                        card.level = s [1] + curGoldAdventureData.lvRecommend;
                        card.star = Math.Min (s [2] + (int)(curGoldAdventureData.curFloor / 3f), 10);
                        card.skillLevel = (s.Count >= 4 ? s [3] : 0) + (int)(card.level / 2f);

                        // Floors below 40 replace the percent table with fixed negative stat
                        // offsets that shrink as the floor rises; floor 22, for example, gives hp
                        // -0.3, atk -0.4, def1 -0.2 and def2 -0.2. From floor 40 modifier is null,
                        // so nothing is assigned and each card keeps the attributeModifier it came
                        // with.
                        if (curGoldAdventureData.curFloor < 16)
                        {
                            modifier = new Dictionary<string, float> () { { "hp", -0.50f }, { "atk", -0.6f }, { "def1", -0.3f }, { "def2", -0.3f } };
                        }
                        else if (curGoldAdventureData.curFloor < 20)
                        {
                            modifier = new Dictionary<string, float> () { { "hp", -0.4f }, { "atk", -0.5f }, { "def1", -0.2f }, { "def2", -0.2f } };
                        }
                        else if (curGoldAdventureData.curFloor < 25)
                        {
                            modifier = new Dictionary<string, float> () { { "hp", -0.3f }, { "atk", -0.4f }, { "def1", -0.2f }, { "def2", -0.2f } };
                        }
                        else if (curGoldAdventureData.curFloor < 30)
                        {
                            modifier = new Dictionary<string, float> () { { "hp", -0.2f }, { "atk", -0.3f }, { "def1", -0.1f }, { "def2", -0.1f } };
                        }
                        else if (curGoldAdventureData.curFloor < 35)
                        {
                            modifier = new Dictionary<string, float> () { { "hp", -0.1f }, { "atk", -0.2f } };
                        }
						else if (curGoldAdventureData.curFloor < 40)
						{
							modifier = new Dictionary<string, float> () { { "hp", -0.1f } };
						}
						else
						{
							modifier = null;
						}

                        break;

                    default:
                        break;
                    }

                    cs.Add (card);

                }
            }
        }
        // Every card receives the same dictionary instance. A change through one card's modifier
        // therefore shows on all of them and, in the default case, on the wave config's percent
        // table.
        if (modifier != null)
        {
            cs.ForEach ((HeroCard m) =>
                {
                    m.attributeModifier = modifier;
                });
        }

        return cs;
    }

    /// <summary>
    /// Produces exactly one AvgSpeaker per member entry, in enumeration order. An entry with at
    /// least two strings whose first is not "n" passes its first two strings to the constructor.
    /// Every other entry gets a default speaker, so positions still match the member list.
    /// </summary>
    public static List<AvgSpeaker> speakers (this Data.Dialog dlg)
    {
        List<AvgSpeaker> ls = new List<AvgSpeaker> ();
        foreach (var item in dlg.member)
        {
            List<string> data = item.Value;
            if (data.Count > 1 && data [0] != "n")
            {
                ls.Add (new AvgSpeaker (data [0], data [1]));
            }
            else
            {
                ls.Add (new AvgSpeaker ());
            }
        }
        return ls;
    }

    /// <summary>
    /// Adds the skill only when the hero has no skill with the same skill_key, and shows a tip with
    /// the skill's localized name if its config exists. skill_key must be numeric, because
    /// int.Parse throws otherwise.
    /// </summary>
    public static void addToHero (this CommandDataObjects.Skill skill, HeroCard card)
    {
        List<CommandDataObjects.Skill> skills = card.hero.skills;
        CommandDataObjects.Skill one = skills.Find ((CommandDataObjects.Skill one2) =>
            {
                return one2.skill_key == skill.skill_key;
            });
        if (one == null)
        {
            Data.Skill info = Data.Skill.create (int.Parse (skill.skill_key));
            if (info != null)
            {
                Tip (StrUtil.GetText ("str_10294", StrUtil.GetText (info.skill_name)));
            }
            card.hero.skills.Add (skill);
        }
    }

    public static void print (this string str)
    {
        Debug.Log (str);
    }

    /// <summary>
    /// Returns the MD5 of the ASCII bytes of input as 32 uppercase hex digits. ASCII encoding turns
    /// each non-ASCII character into '?', so such inputs hash as if those characters were question
    /// marks.
    /// </summary>
    public static string md5 (string input)
    {
        // Use input string to calculate MD5 hash
        MD5 md5 = System.Security.Cryptography.MD5.Create ();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes (input);
        byte[] hash = md5.ComputeHash (inputBytes);

        StringBuilder sb = new StringBuilder ();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append (hash [i].ToString ("X2"));
        }
        return sb.ToString ();


    }

    /// <summary>
    /// searchPattern may hold several patterns separated by '|', such as "*.png|*.jpg". Each
    /// pattern is searched separately, then the results are concatenated and sorted with the
    /// default string comparer. A file matching two patterns is listed twice.
    /// </summary>
    public static string[] GetFiles (string path, string searchPattern, SearchOption searchOption)
    {
        string[] searchPatterns = searchPattern.Split ('|');
        List<string> files = new List<string> ();
        foreach (string sp in searchPatterns)
            files.AddRange (System.IO.Directory.GetFiles (path, sp, searchOption));
        files.Sort ();
        return files.ToArray ();
    }

    /// <summary>
    /// item_key is read with int.Parse, which throws on a non-numeric key.
    /// </summary>
    public static Data.Material Detail (this CommandDataObjects.Rank obj)
    {
        return Data.Material.create (int.Parse (obj.item_key));
    }



    /// <summary>
    /// Clamps the index: a negative index gives the first element, and one past the end gives the
    /// last, or default(T) for an empty list. A negative index needs a non-empty list, because
    /// list[0] is read directly.
    /// </summary>
    public static T IndexOrLast<T> (this List<T> list, int index)
    {
        if (index < 0)
        {
            return list [0];
        }

        if (index >= list.Count)
        {
            return list.LastOrDefault<T> ();
        }

        return list [index];
    }

    /// <summary>
    /// Player's owned count of this material, read from the loot list.
    /// </summary>
    public static int Num (this Data.Material item)
    {
        return PlayerData.Instance.getLootNums (ItemType.Material, item.id.ToString ());
    }

    /// <summary>
    /// Adds num to the player's loot list. An existing material entry grows; otherwise a new entry
    /// with item_type 1 and count num is created. Zero is ignored, and a negative num is added as
    /// it is.
    /// </summary>
    public static void Increase (this Data.Material item, int num = 1)
    {
        if (num == 0)
        {
            return;
        }

        InventoryItem loot = PlayerData.Instance.loots.Find ((InventoryItem one) =>
            {
                return one.type == ItemType.Material && one.key == item.id.ToString ();
            });
        if (loot == null)
        {
            CommandDataObjects.ItemOne inventoryItem = new CommandDataObjects.ItemOne ();
            inventoryItem.item_key = item.id.ToString ();
            inventoryItem.item_num = num;
            inventoryItem.item_type = 1;
            PlayerData.Instance.loots.Add (InventoryItem.create (inventoryItem));
        }
        else
        {
            loot.num += num;
        }
    }

    /// <summary>
    /// Removes the loot entry when the count would reach zero or below, so Decrease(5) on a count
    /// of 3 deletes it rather than leaving -2. An absent entry is ignored.
    /// </summary>
    public static void Decrease (this Data.Material item, int num = 1)
    {
        InventoryItem loot = PlayerData.Instance.loots.Find ((InventoryItem one) =>
            {
                return one.type == ItemType.Material && one.key == item.id.ToString ();
            });
        if (loot == null)
        {
            return;
        }

        if (loot.num - num <= 0)
        {
            PlayerData.Instance.removeLoot (loot);
        }
        else
        {
            loot.num -= num;
        }
    }

    /// <summary>
    /// Flattens the four part dictionaries, each mapping material id to required count, into
    /// NeedOneInfo rows in order part1 to part4, each with the player's current count. All four
    /// parts must be non-null, and an id that appears in two parts yields two rows.
    /// </summary>
    public static List<NeedOneInfo> GetNeeds (this Data.Material mat)
    {
        List<NeedOneInfo> res = new List<NeedOneInfo> ();
        Action<Dictionary<int, int> > act = ((obj) =>
            {
                
                foreach (int key in obj.Keys)
                {
                    NeedOneInfo info = new NeedOneInfo ();
                    info.neednum = obj [key];
                    info.needkey = key.ToString();
                    info.type = 1;
                    info.havenum = PlayerData.Instance.getLootNums (ItemType.Material, key.ToString());
                    res.Add (info);
                }


            });

        act.Invoke (mat.part1);
        act.Invoke (mat.part2);
        act.Invoke (mat.part3);
        act.Invoke (mat.part4);

        return res;
    }


    /// <summary>
    /// Replaces, in place, the stage with the same stageid inside the legend card whose card_key
    /// matches. Nothing changes when either the card or the stage is not found.
    /// </summary>
    public static void ResetLegendStage (this LegendStage legendStage, string cardkey)
    {
        int pos = PlayerData.Instance.legends.FindIndex ((LegendCard l) =>
            {
                return l.card_key == cardkey;
            });

        if (pos > -1)
        {
            LegendCard card = PlayerData.Instance.legends [pos];
            int innerPos = card.list.FindIndex ((LegendStage l) =>
                {
                    return l.stageid == legendStage.stageid;
                });
            if (innerPos > -1)
            {
                PlayerData.Instance.legends [pos].list [innerPos] = legendStage;
            }
        }
    }

    /// <summary>
    /// Re-enables box colliders under go whose object has a WaitForButton that is not Active.
    /// Colliders without that component, or with an active one, are left as they are.
    /// </summary>
    public static void ResetBoxCollider (this GameObject go)
    {
        BoxCollider[] boxes = go.GetComponentsInChildren<BoxCollider> ();
        foreach (BoxCollider item in boxes)
        {
            WaitForButton btn = item.gameObject.GetComponent<WaitForButton> ();
            if (btn != null && !btn.Active)
            {
                item.enabled = true;
            }
        }
    }

    /// <summary>
    /// Builds a random name from the part tables RndName 1 to 4, taking one random localized entry
    /// from each in order. Next(0, Count) excludes Count, so every index is valid; an empty table
    /// makes Next return 0 and the lookup throw. In one call out of three on average, two specific
    /// characters are removed from the whole name. The chosen indices are logged.
    /// </summary>
    public static string RollName ()
    {
        string name = string.Empty;
        string id = string.Empty;
        for (int i = 1; i <= 4; i++)
        {
            var xing = RndName.create (i).name;
            int pos = rollNameSeed.Next (0, xing.Count);
            id += pos + ",";
            name += StrUtil.GetText (xing [pos]);
        }
        if (rollNameSeed.Next (0, 3) == 0)
        {
            name = name.Replace ("之", string.Empty).Replace ("的", string.Empty);
        }
        Debug.Log (id + "$#?");
        return name;
    }

    /// <summary>
    /// Limits the field to max width units, counting each CJK ideograph as 2 and other characters
    /// as 1, and clips the text on every change. With clear true, earlier onChange handlers are
    /// removed first, so repeated calls do not stack. The two InputLimit handlers added afterwards
    /// blank out '[' and ']', which NGUI labels read as markup.
    /// </summary>
    public static void MaxLimit (this UIInput input, int max, bool clear = true)
    {
        if (clear)
        {
            input.onChange.Clear ();
        }
        input.onChange.Add (new EventDelegate (() =>
            {
                int len = StringLenght (input.value);

                // Text of exactly max width is kept and only wider text is clipped. For example,
                // max 6 with "ab" plus three ideographs (width 8) becomes "ab" plus two.
                if (len >= max)
                {
                    if (len > max)
                    {
                        input.value = ClipString (input.value, max);
                    }
                }


            }));
        InputLimit (input, '[');
        InputLimit (input, ']');
    }

    /// <summary>
    /// Each change replaces every c with U+0000 instead of deleting it, so the string keeps its
    /// length. Handlers are only added here, never cleared.
    /// </summary>
    public static void InputLimit (this UIInput input, char c, bool clear = true)
    {
        input.onChange.Add (new EventDelegate (() =>
            {
                input.value = input.value.Replace (c, '\u0000');
            }));
    }

    /// <summary>
    /// Runs the word filter both on submit and on every change. Matching is done on the upper-cased
    /// text, so list entries only match if written in upper case. On a match the field is rewritten
    /// from that upper-cased text with the word replaced by the str_10030 text; otherwise the field
    /// is left untouched.
    /// </summary>
    public static void InputLimitBase (this UIInput input, bool clear = true)
    {
        input.onSubmit.Add (new EventDelegate (() =>
            {
                string ori = input.value.ToUpper ();
                AntiWords.ForEach ((string line) =>
                    {
                        if (ori.Contains (line) && !string.IsNullOrEmpty (line))
                        {
                            input.value = ori.Replace (line, StrUtil.GetText ("str_10030")); 
                        }
                    });
            }));
        input.onChange.Add (new EventDelegate (() =>
            {
                string ori = input.value.ToUpper ();
                AntiWords.ForEach ((string line) =>
                    {
                        if (ori.Contains (line) && !string.IsNullOrEmpty (line))
                        {
                            input.value = ori.Replace (line, StrUtil.GetText ("str_10030")); 
                        }
                    });
            }));
    }

    /// <summary>
    /// Accepts 6 to 16 characters, each an ASCII letter, digit or underscore.
    /// </summary>
    static public bool AccountChecker (string ost)
    {
        return Regex.IsMatch (ost, "^[0-9a-zA-Z_]{6,16}$");
    }

    /// <summary>
    /// Accepts exactly 11 digits, the first of which is 1.
    /// </summary>
    static public bool PhoneNumberChecker (string ost)
    {
        return Regex.IsMatch (ost, "^1[0123456789]\\d{9}$");
    }

    /// <summary>
    /// Requires word characters with optional dotted parts, one @, and a domain with at least one
    /// dot. Hyphens are not accepted anywhere.
    /// </summary>
    static public bool MailChecker (string ost)
    {
        return Regex.IsMatch (ost, @"^(\w)+(\.\w+)*@(\w)+((\.\w+)+)$");
    }

    public static List<string> AntiWords {
        get {
            return new List<string> ();
        }
    }


    /// <summary>
    /// Walks from the last child down. Object.Destroy takes effect at the end of the frame, so the
    /// children stay present and childCount is unchanged until then.
    /// </summary>
    public static void RemoveChildren (this Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy (t.GetChild (i).gameObject);
        }
    }

    /// <summary>
    /// Copies characters while the running width, with CJK ideographs counting 2 and other
    /// characters 1, is below len. The check happens before a character is added, so a final
    /// ideograph can push the width to len + 1: len 5 applied to "abcd" plus an ideograph keeps all
    /// five characters, at width 6.
    /// </summary>
    static public string ClipString (string old, int len)
    {
        int i = 0;
        string str = string.Empty;
        for (var j = 0; j < old.Length; j++)
        {
            if (i >= len)
            {
                break;
            }

            if (Regex.IsMatch (old [j].ToString (), "[\\u4e00-\\u9fa5]+"))
            {
                i += 2;
            }
            else
            {
                i += 1;
            }
            str += old [j];
        }
        return str;

    }

    /// <summary>
    /// Width as used by MaxLimit and ClipString: "a" plus one ideograph gives 3.
    /// </summary>
    static public int StringLenght (string text)
    {
        int i = 0;
        for (var j = 0; j < text.Length; j++)
        {
            if (Regex.IsMatch (text [j].ToString (), "[\\u4e00-\\u9fa5]+"))
            {
                i += 2;
            }
            else
            {
                i += 1;
            }
        }

        return i;

    }

    /// <summary>
    /// Comparison for List.Sort. It orders first by the position of classId in the fixed order 2,
    /// 4, 6, 1, 5, then by color, then by ability, each ascending. A classId missing from that list
    /// gets index -1 and sorts before every listed class.
    /// </summary>
    static public int SortTeamXY (HeroCard x, HeroCard y)
    {
        int result = 0;
        var types = new List<int>{ 2, 4, 6, 1, 5 };
        //  辅拳魔术枪刀 类型顺序
        int xi = types.FindIndex ((int index) =>
            {
                return index == x.classId;
            });
        int yi = types.FindIndex ((int index) =>
            {
                return index == y.classId;
            });

        if (xi == yi)
        {
            if (x.color == y.color)
            {

                result = x.ability.CompareTo (y.ability);
            }
            else
            {
                result = x.color.CompareTo (y.color);
            }
        }
        else
        {
            result = xi.CompareTo (yi);
        }

        return result;
    }

    public static int GetCardStarUpNeed (int curStar, int color)
    {
        // Star-up cost indexed by the current star: stars 0 to 3 need 1, stars 4 to 6 need 2,
        // stars 7 to 9 need 3, and 10 or more returns 0. A negative star throws.
        List<int> needs = new List<int> { 1, 1, 1, 1, 2, 2, 2, 3, 3, 3 };
        return curStar >= needs.Count ? 0 : needs [curStar];
    }

    /// <summary>
    /// Maps a stat key to its localized name; unknown keys give "??".
    /// </summary>
    public static string FormatBonus (string ori)
    {
        if (bonusReplace == null)
        {
            bonusReplace = new Dictionary<string, string> ();
            bonusReplace.Add ("anti_evade", StrUtil.GetText ("str_10031"));
            bonusReplace.Add ("evade", StrUtil.GetText ("str_10032"));
            bonusReplace.Add ("def2", StrUtil.GetText ("str_10033"));
            bonusReplace.Add ("def1", StrUtil.GetText ("str_10034"));
            bonusReplace.Add ("hp", StrUtil.GetText ("str_10035"));
            bonusReplace.Add ("atk", StrUtil.GetText ("str_10036"));
            bonusReplace.Add ("critical", StrUtil.GetText ("str_10037"));
            bonusReplace.Add ("anti_critical", StrUtil.GetText ("str_10038"));
            bonusReplace.Add ("anti_block", StrUtil.GetText ("str_10039"));
            bonusReplace.Add ("block", StrUtil.GetText ("str_10040"));
        }
        return bonusReplace.ContainsKey (ori) ? bonusReplace [ori] : "??";
    }

    /// <summary>
    /// Logs and returns null instead of throwing when ts is null. A missing child also gives null,
    /// without a log.
    /// </summary>
    public static Transform FindSafe (this Transform ts, string path)
    {
        if (ts != null)
        {
            return ts.Find (path);
        }
        else
        {
            Debug.Log ("FindSafe : Transform Null");
        }

        return null;
    }

    /// <summary>
    /// Logs when the transform or the component is missing and returns default(T) or the missing
    /// component, so callers still need to check for null.
    /// </summary>
    public static T GetComponetSafe<T> (this Transform ts)
    {
        if (ts == null)
        {
            Debug.Log ("GetComponetSafe : Transform Null");
        }
        else
        {
            T com = ts.GetComponent<T> ();
            if (com == null)
            {
                Debug.Log ("GetComponetSafe : " + ts.name + ".component Null");
            }
            return com;
        }
        return default(T);
    }

    /// <summary>
    /// Does nothing for a null transform, which lets callers chain it directly after Find.
    /// </summary>
    public static void SetActiveSafe (this Transform ts, bool active)
    {
        if (ts != null)
        {
            ts.gameObject.SetActive (active);
        }
    }

    /// <summary>
    /// Switches the head texture between a grayscale material and the normal head material; a
    /// missing UITexture only logs.
    /// </summary>
    public static void HeadIconMatGray (Transform headIconTs, bool gray)
    {
        UITexture UIHead = GetComponetSafe<UITexture> (headIconTs);
        if (UIHead != null)
        {
            UIHead.material = gray ? ResLoader.Load ("battle/material/GrayscaleSixangel") as UnityEngine.Material : ResLoader.Load ("battle/material/UIhead") as UnityEngine.Material;

        }
        else
        {
            Debug.Log ("headIconTs err");
        }
    }

    /// <summary>
    /// Tweens the slider from beginRatio to addLevel + targetRatio over duration seconds. When
    /// addLevel is positive only the fractional part is shown, so the bar wraps once per level. For
    /// example, begin 0.3, target 0.5 and addLevel 2 runs from 0.3 to 2.5 and shows 0.7 at x 1.7.
    /// With addLevel 0 the tweened value is used directly.
    /// </summary>
    public static void updateExpSlide (this Transform sliderTs, float beginRatio, float targetRatio, int addLevel = 0, float duration = 1f)
    {
        UISlider slider = sliderTs.GetComponent<UISlider> ();

        var beginValue =  beginRatio;
        var endValue = addLevel + targetRatio;

        DG.Tweening.DOTween.To (() => beginValue,
                    (float x) =>
            {
                slider.value = addLevel > 0 ? x - (int)x / 1 : x;
            },
                    endValue, duration);
    }

    /// <summary>
    /// Returns the single "wait_layer" object, creating it under the current scene object from the
    /// WaitPanel prefab when none is found. GameObject.Find only sees active objects, so an
    /// inactive layer is not reused. Returns null when there is no current scene or the prefab
    /// yields nothing. The layer sits above other panels with sortingOrder 200 and depth 20, and is
    /// pushed to z 869 under UI_CardDraw.
    /// </summary>
    public static GameObject showWait ()
    {
        GameObject p = HelixSingleton<SceneMgr>.Instance.Cur;
        if (p == null)
        {
            return null;
        }

        GameObject wl = GameObject.Find ("wait_layer");
        if (wl == null)
        {
            wl = NGUITools.AddChild (p, ResLoader.Load<GameObject> ("WaitPanel"));
        }
        if (wl == null)
        {
            return null;
        }

        if (p.name == "UI_CardDraw")
        {
            wl.transform.localPosition = new Vector3 (0, 0, 869);
        }

        wl.GetComponent<UIPanel> ().sortingOrder = 200;
        wl.GetComponent<UIPanel> ().depth = 20;
        wl.name = "wait_layer";
        return wl;
    }

    /// <summary>
    /// Most recent End handler created by updateBox, whichever skeleton it belongs to.
    /// </summary>
    public static Spine.AnimationState.StartEndDelegate lastAniEndDelegate = null;
    /// <summary>
    /// Per animation state, the End handler that updateBox last attached, kept so it can be
    /// detached before a new one is added.
    /// </summary>
    static Dictionary<Spine.AnimationState, Spine.AnimationState.StartEndDelegate> boxAniEndDelegates = new Dictionary<Spine.AnimationState, Spine.AnimationState.StartEndDelegate>();

    /// <summary>
    /// Shows one chest state: 0 unget, 1 can get, 2 already got, and any other value hides
    /// everything. With playGetAni, the box_aniGet skeleton plays box1 once, and the state appears
    /// only when its End event fires, right after aniEnd is called with a null argument. Without
    /// the animation the state appears at once.
    /// </summary>
    public static void updateBox (Transform boxTs, int status, bool playGetAni = false, UIEventListener.VoidDelegate aniEnd = null)
    {
        if (boxTs == null)
        {
            return;
        }

        Transform unGet = boxTs.Find ("box_unget");
        Transform canGet = boxTs.Find ("box_canGet");
        Transform aniGet = boxTs.Find ("box_aniGet");
        Transform alreadyGet = boxTs.Find ("box_alredyGet");

        // All children are hidden first so only one state is ever visible. showStatus repeats this
        // so the animation child is hidden when the final state appears.
        NGUITools.SetActiveChildren (boxTs.gameObject, false);

        Action<int> showStatus = ((int sta) =>
            {
                NGUITools.SetActiveChildren (boxTs.gameObject, false);

                switch (sta)
                {
                case 0:
                    unGet.SetActiveSafe (true);
                    break;
                case 1:
                    canGet.SetActiveSafe (true);
                    break;
                case 2:
                    alreadyGet.SetActiveSafe (true);
                    break;
                default:
                    break;
                }
            });

        if (playGetAni)
        {
            aniGet.SetActiveSafe (true);
            Spine.Unity.SkeletonAnimation skt = aniGet.GetComponent<Spine.Unity.SkeletonAnimation> ();
            // Removing this skeleton's previous End handler before restarting keeps only one End
            // handler on it, so an earlier claim's callback does not also run.
            Spine.AnimationState.StartEndDelegate prevAniEnd;
            if (boxAniEndDelegates.TryGetValue (skt.state, out prevAniEnd))
            {
                skt.state.End -= prevAniEnd;
            }
            skt.state.SetAnimation (0, "box1", false);

            // The handler stays subscribed after it runs. Only the next animated updateBox on the
            // same skeleton replaces it.
            lastAniEndDelegate = ((Spine.AnimationState state, int trackIndex) =>
                {
                    if (aniEnd != null)
                    {
                        aniEnd.Invoke (null);
                    }
                    showStatus.Invoke (status);

                });

            boxAniEndDelegates [skt.state] = lastAniEndDelegate;
            skt.state.End += lastAniEndDelegate;
        }
        else
        {
            showStatus.Invoke (status);
        }
    }

    /// <summary>
    /// Moves the reward tooltip to posTs's world position, plays its scale tween forward or back
    /// according to state, and fills one grid cell per award. Width is cellWidth times the award
    /// count plus 10, so 100 and 3 give 310. Extra cells are hidden, and awards beyond the cell
    /// count are not shown. Returns early when bg's sprite, the grid or the tween is missing.
    /// </summary>
    public static void updateBoxTip (Transform itemTipTs, Transform posTs, bool state, List<List<int>> awards)
    {
        Transform bg = itemTipTs.FindSafe ("bg");
        UISprite bgSprite = bg.GetComponetSafe<UISprite> ();
        UIGrid grid = bg.FindSafe ("grid").GetComponetSafe<UIGrid> ();
        TweenScale ts = itemTipTs.GetComponetSafe<TweenScale> ();

        if (grid == null || bgSprite == null || ts == null)
        {
            return;
        }

        ts.Play (state);
        itemTipTs.gameObject.SetActive (true);
        itemTipTs.position = posTs.position;

        bgSprite.width = (int)(grid.cellWidth) * awards.Count + 10;

        for (var i = 0; i < grid.transform.childCount; i++)
        {
            Transform item = grid.transform.GetChild (i);
            if (i < awards.Count)
            {
                updateAwardBox (item, awards [i]);
                SetActiveSafe (item, true);
            }
            else
            {
                SetActiveSafe (item, false);
            }
        }

        grid.repositionNow = true;
    }


    //物品那一堆 图标icon （选中显示碎片 框框frame 物品数量lable 特殊定制go shopjob Tip）
    public static bool updateAwardBox (this Transform itemTs, List<int> info, string path = "", bool showTip = false, Transform nameTs = null, bool showNumOne = false)
    {
        //物品每个
        if (itemTs == null || info == null)
        {
            // info is [type, id, count, ...]. Null or short input counts as handled and returns
            // true. false comes only from a failed Material, Other, Gem or Skin lookup, or from an
            // Item lookup whose fallbacks all fail; failed Card and Equip lookups log and still
            // return true.
            return true;
        }

        if (info.Count < 3)
        {
            return true;
        }

        Transform itemIcon = itemTs.Find ("icon");
        Transform itemFr = itemTs.Find ("fragment");
        Transform itemFrame = itemTs.Find ("frame");
        Transform itemNum = itemTs.Find ("Label");
        Transform shopJob = itemTs.Find ("shopjob");

        // The count label shows only for counts of 2 or more unless showNumOne is set, so
        // [Material, id, 1] shows no number.
        Text (itemNum, (info [2] >= 2 || showNumOne) ? info [2] + string.Empty : string.Empty);

        ItemTipController itemTip = itemTs.GetComponent<ItemTipController> ();
        if (itemTip != null)
        {
            itemTip.Init (showTip ? info [1] : 0, info [0]);
            // showTip为true时才能看到tip        info[1]物品ID     info[0]物品类型
        }

        // Hidden for every item type; nothing later in this method shows it again.
        shopJob.SetActiveSafe (false);

        ItemType type = (ItemType)info [0];
        // Heroes get the masked head and the circular frame; the other types use the square item
        // frame from Color2Item.
        if (type == ItemType.Card)
        {
            var card = Card.create (info [1]);
            if (card != null)
            {
                itemFr.SetActiveSafe (false);
                itemIcon.DoSkin (card.card_id, SkinType.Head);

                Util.MaskHeadIcon (itemIcon, true);

                SpriteName (itemFrame, Color2Circle (card.color_id));

                if (nameTs != null)
                {
                    Text (nameTs, StrUtil.GetText (card.card_name));
                }
            }
            else
            {
                Debug.Log ("card " + info [1] + " null");
            }
        }
        else if (type == ItemType.Equip)
        {
            var card = Data.Equipment.create (info [1]);
            if (card != null)
            {
                itemFr.SetActiveSafe (false);
                itemIcon.DoTexture ("award/" + card.eqp_id);

                Util.MaskHeadIcon (itemIcon, false);

                SpriteName (itemFrame, Color2Item (card.eqp_color));

                if (nameTs != null)
                {
                    Text (nameTs, StrUtil.GetText (card.eqp_name));
                }
            }
            else
            {
                Debug.Log ("equip " + info [1] + " null");
            }
        }
        else if (type == ItemType.Material)
        {
            var card = Data.Material.create (info [1]);
            if (card != null)
            {
                itemFr.SetActiveSafe (card.fragment == 1);
                itemIcon.DoTexture ("award/" + card.pic);

                Util.MaskHeadIcon (itemIcon, false);
                SpriteName (itemFrame, Color2Item (card.material_color));

                if (nameTs != null)
                {
                    Text (nameTs, StrUtil.GetText (card.name));
                }
            }
            else
            {
                Debug.Log ("material " + info [1] + " null");
                return false;
            }
        }
        else if (type == ItemType.Item)
        {
            var card = Data.Item.create (info [1]);
            if (card != null)
            {
                itemFr.SetActiveSafe (false);
                itemIcon.DoTexture ("award/" + card.id);

                Util.MaskHeadIcon (itemIcon, false);
                SpriteName (itemFrame, Color2Item (card.color_id));

                if (nameTs != null)
                {
                    Text (nameTs, StrUtil.GetText (card.name));
                }
            }
            else
            {
                Debug.Log ("item " + info [1] + " null");
                // 被不同类型物品依次尝试
                List<ItemType> types = new List<ItemType>{ ItemType.Material, ItemType.Gem, ItemType.Skin, ItemType.Other };
                // info[0] is overwritten with each type in turn and the method recurses. The
                // caller's list keeps the type that matched, or Other if none did. Only the Item
                // branch recurses, so the recursion ends after at most four calls.
                foreach (var item in types)
                {
                    info [0] = (int)item;
                    if (updateAwardBox (itemTs, info, path, showTip, nameTs, showNumOne))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        else if (type == ItemType.Other)
        {
            var card = Data.OtherItem.create (info [1]);
            if (card != null)
            {
                itemFr.SetActiveSafe (false);
                itemIcon.DoTexture ("award/" + card.id);

                Util.MaskHeadIcon (itemIcon, false);
                SpriteName (itemFrame, Color2Item (card.color_id));

                if (nameTs != null)
                {
                    Text (nameTs, StrUtil.GetText (card.name));
                }
            }
            else
            {
                Debug.Log ("other " + info [1] + " null");
                return false;
            }
        }
        else if (type == ItemType.Gold)
        {
            itemFr.SetActiveSafe (false);
            // For Gold, the id in info[1] is read as a ResType, so [Gold, id, n] draws that
            // resource's picture and name in the first item frame.
            itemIcon.DoTexture (((ResType)info [1]).ResPicPath ());
            Util.MaskHeadIcon (itemIcon, false);
            SpriteName (itemFrame, Color2Item (1));

            if (nameTs != null)
            {
                Text (nameTs, ((ResType)info [1]).ResName ());
            }
        }
        else if (type == ItemType.Gem)
        {
            var card = Data.Gem.create (info [1]);
            if (card != null)
            {
                itemFr.SetActiveSafe (false);
                itemIcon.DoTexture ("award/" + card.id);

                Util.MaskHeadIcon (itemIcon, false);
                SpriteName (itemFrame, Color2Item (card.color_id));

                if (nameTs != null)
                {
                    Text (nameTs, StrUtil.GetText (card.gem_name));
                }
            }
            else
            {
                Debug.Log ("gem " + info [1] + " null");
                return false;
            }
        }
        else if (type == ItemType.Skin)
        {
            var card = Data.Skin.create (info [1]);
            if (card != null)
            {
                itemFr.SetActiveSafe (false);
                itemIcon.DoTexture ("heros/head/" + card.resource_id);
                Util.MaskHeadIcon (itemIcon, true);
                SpriteName (itemFrame, Color2Item (1));

                if (nameTs != null)
                {
                    Text (nameTs, StrUtil.GetText (""));
                }
            }
            else
            {
                Debug.Log ("skin " + info [1] + " null");
                return false;
            }
        }
        else if (info != null && info.Count > 5)
        {
            itemFr.SetActiveSafe (info [3] == 1);
            itemIcon.DoTexture (path);
            if (info [4] == 1)
            {
                Util.MaskHeadIcon (itemIcon, true);
                SpriteName (itemFrame, Color2Circle (info [5]));
            }
            else
            {
                Util.MaskHeadIcon (itemIcon, false);
                SpriteName (itemFrame, Color2Item (info [5]));
            }

        }
        return true;
    }

    //背景框框的颜色
    public static string Color2BackPath (int color)
    {
        // Grades 1 to 5 map to the five backgrounds; anything outside that range returns the
        // first.
        List<string> strs = new List<string> {
            "card_bg_normel",
            "card_bg_normel",
            "card_bg_ying",
            "card_bg_gold",
            "card_bg_gold",
        };
        if (color > strs.Count || color < 1)
        {
            return "effect/effectResources/" + strs [0];
        }
        else
        {
            return "effect/effectResources/" + strs [color - 1];
        }
    }

    public static string TowerMat (int index)
    {
        // index is one-based: 1 to 3 give the localized output names, and anything else gives an
        // empty string.
        index--;
        List<string> mats = new List<string> { 
            "产出1",
            "产出2",
            "产出3",
        };

        return (index >= 0 && index < mats.Count) ? StrUtil.GetText (mats [index]) : string.Empty;
    }

    //颜色转圆圈框框
    public static string Color2Circle (int color)
    {
        // Grades 1 to 5; out of range falls back to the first frame. For example, 3 gives
        // frame_ying, and 0 or 6 give frame_tie.
        List<string> strs = new List<string> {
            "frame_tie",
            "frame_tongg",
            "frame_ying",
            "frame_jing",
            "frame_caise"
        };
        if (color > strs.Count || color < 1)
        {
            return strs [0];
        }
        else
        {
            return strs [color - 1];
        }
    }

    public static string Color2Quality (int color)
    {
        // Grades 1 to 5 map to quality icons; out of range gives icon_c.
        string[] strs = new string[] {
            "icon_c",
            "icon_uc",
            "icon_r",
            "icon_sr",
            "icon_ur"
        };
        if (color > strs.Length || color < 1)
        {
            return strs [0];
        }
        else
        {
            return strs [color - 1];
        }
    }

    //颜色转物品框框
    public static string Color2Item (int color)
    {
        // Six grades; 0 or 7 fall back to the grey frame.
        List<string> strs = new List<string> {
            "frame_obj_grey",
            "frame_obj_green",
            "frame_obj_blue",
            "frame_obj_violet",
            "frame_obj_gold",      // 金
            "frame_obj_pink",
        };
        if (color > strs.Count || color < 1)
        {
            return strs [0];
        }
        else
        {
            return strs [color - 1];
        }
    }

    public static string Color2En (int color)
    {
        // Grades 1 to 5 map to letter codes; out of range gives "C".
        List<string> strs = new List<string> {
            "C",
            "UC",
            "R",
            "SR",
            "UR"
        };
        if (color > strs.Count || color < 1)
        {
            return strs [0];
        }
        else
        {
            return strs [color - 1];
        }
    }

    public static string PVPGroup2Name (int group)
    {
        List<string> names = new List<string>{
            "HJXR",
            "LTCK",
            "DJGS",
            "XXDS",
            "ZDZJ",
            "RMLS",
            "LTZZ",
            "HJZS",
            "CKBZ",
            "GGWZ",
            "CSZR",
        };
        // group is one-based. Through IndexOrLast, 0 or less gives the first code and anything
        // past 11 gives the last.
        return names.IndexOrLast (group - 1);
    }

    public static string Num2Roman (int num)
    {
        switch (num)
        {
        case 0:
            return string.Empty;
        case 1:
            return "3";
        case 2:
            return "2";
        case 3:
            return "1";
        default:
            return string.Empty;
        }

    }

    public static string MapTypeName (int typeID)
    {
        // Types 1 to 4 have localized names; any other type gives an empty string.
        switch (typeID)
        {
        case 1:
            return StrUtil.GetText ("str_10049");
        case 2:
            return StrUtil.GetText ("str_10050");
        case 3:
            return StrUtil.GetText ("str_10051");
        case 4:
            return StrUtil.GetText ("str_10052");
        default:
            return string.Empty;
        }
    }

    public static string getRealPrice (this Purchase data)
    {
        // Prefers the store price string cached in VIPPanel.realPrice under the product's ios_id;
        // otherwise it formats cost with str_10191.
        string price = VIPPanel.realPrice.ContainsKey (data.ios_id) ? VIPPanel.realPrice [data.ios_id] : StrUtil.GetText ("str_10191", data.cost);
        return price;
    }

    /// <summary>
    /// Reads the player's current amount of a resource. Some types read a PlayerData field, others
    /// count a fixed loot key of a given item type. LeftCount and any type not listed give 0.
    /// </summary>
    public static int ResCount (this ResType type)
    {
        int count = 0;

        switch (type)
        {
        case ResType.Gold:
            {
                count = PlayerData.Instance.gold;
            }
            break;
        case ResType.Diamond:
            {
                count = PlayerData.Instance.diamond;
            }
            break;
        case ResType.DiamondDrawOneItem:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Item, "500012");
            }
            break;
        case ResType.DiamondDrawTenItem:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Item, "500013");
            }
            break;
        case ResType.GuildPoint:
            {

                count = PlayerData.Instance.coin;
            }
            break;
        case ResType.PvpPoint:
            {
                count = PlayerData.Instance.badge;
            }
            break;
        case ResType.SkillPoint:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Material, "410000");
            }
            break;
        case ResType.Ap:
            {
                count = PlayerData.Instance.energy;
            }
            break;
        case ResType.SuLaPoint:
            {
                count = PlayerData.Instance.sulaCoin;
            }
            break;
        case ResType.CircusCoin:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Item, "500019");
            }
            break;
        case ResType.SuLaPatrolItem:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Item, "500020");
            }

            break;
        case ResType.VIPExp:
            {
                count = PlayerData.Instance.vip;
            }
            break;
        case ResType.SakuraCoin:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Other, "600022");
            }
            break;
        case ResType.SpringCoin:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Other, "600024");
            }
            break;
        case ResType.Exp:
            {
                count = PlayerData.Instance.exp;
            }
            break;
        case ResType.SubstituteSR:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Item, "500023");
            }
            break;
        case ResType.SubstituteUR:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Item, "500024");
            }
            break;
        case ResType.FriendshipValue:
            {
                count = PlayerData.Instance.friendValue;
            }
            break;
        case ResType.LeftCount:
            break;
        case ResType.TowerCoin:
            {
                count = PlayerData.Instance.towerCoin;
            }
            break;
        case ResType.LuckyCoin:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Other, "600026");
            }
            break;
        case ResType.GemKey:
            {
                count = PlayerData.Instance.getLootNums (ItemType.Item, "500025");
            }
            break;
        default:
            {
            }
            break;
        }

        return count;
    }

    /// <summary>
    /// Sprite name of a resource's small icon, as used by ShowResultPanel. Types not listed, such
    /// as Exp, SubstituteSR or GemKey, give an empty string.
    /// </summary>
    public static string ResSpriteName (this ResType type)
    {
        string path = string.Empty;

        switch (type)
        {
        case ResType.Gold:
            {
                path = "icon_coin";
            }
            break;
        case ResType.Diamond:
            {
                path = "icon_crystal";
            }
            break;
        case ResType.DiamondDrawOneItem:
            {
                path = "500012";
            }
            break;
        case ResType.DiamondDrawTenItem:
            {
                path = "500013";
            }
            break;
        case ResType.GuildPoint:
            {
                path = "icon_guild_coin_128";
            }
            break;
        case ResType.PvpPoint:
            {
                path = "icon_pvp_coin";
            }
            break;
        case ResType.SkillPoint:
            {
                path = "icon_skillbook";
            }
            break;
        case ResType.Ap:
            {
                path = "ap42";
            }
            break;
        case ResType.SuLaPoint:
            {
                path = "icon_sura_coin_128";
            }
            break;
        case ResType.CircusCoin:
            {
                path = "icon_events_S";
            }
            break;
        case ResType.SuLaPatrolItem:
            {
                path = "icon_tower_ticket2";
            }
            break;
        case ResType.VIPExp:
            {
                path = "v_exp";
            }
            break;
        case ResType.SakuraCoin:
            {
                path = "icon_sakura_01";
            }
            break;
        case ResType.SpringCoin:
            {
                path = "icon_roubing";
            }
            break;
        case ResType.FriendshipValue:
            {
                path = "FPmini";
            }
            break;
        case ResType.LeftCount:
            {
                path = "icon_tower_ticket";
            }
            break;
        case ResType.TowerCoin:
            {
                path = "icon_jianta_coin";
            }
            break;
        case ResType.LuckyCoin:
            {
                path = "600026";
            }
            break;
        default:
            {
            }
            break;
        }

        return path;
    }

    /// <summary>
    /// Localized display name. Most currencies use fixed text keys, while item-backed types take
    /// the name from their item config and stay empty when that config is missing. VIPExp,
    /// LeftCount and unlisted types give an empty string.
    /// </summary>
    public static string ResName (this ResType type)
    {
        string name = string.Empty;

        switch (type)
        {
        case ResType.Gold:
            {
                name = StrUtil.GetText ("str_10053");
            }
            break;
        case ResType.Diamond:
            {
                name = StrUtil.GetText ("str_10054");
            }
            break;
        case ResType.TeamExp:
            {
                name = StrUtil.GetText ("str_10055");
            }
            break;
        case ResType.GuildPoint:
            {
                name = StrUtil.GetText ("str_10056");
            }
            break;
        case ResType.GuildShares:
            {
                name = StrUtil.GetText ("str_10057");
            }
            break;
        case ResType.PvpPoint:
            {
                name = StrUtil.GetText ("str_10058");
            }
            break;
        case ResType.SkillPoint:
            {
                name = StrUtil.GetText ("str_10059");
            }
            break;
        case ResType.GuildContribution:
            {
                name = StrUtil.GetText ("公会贡献");
            }
            break;
        case ResType.Ap:
            {
                name = StrUtil.GetText ("str_10469");
            }
            break;
        case ResType.SuLaPoint:
            {
                name = StrUtil.GetText ("str_10256");
            }
            break;
        case ResType.DiamondDrawOneItem:
            {
                Data.Item item = Data.Item.create (500012);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        case ResType.DiamondDrawTenItem:
            {
                Data.Item item = Data.Item.create (500013);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        case ResType.CircusCoin:
            {
                Data.Item item = Data.Item.create (500019);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        case ResType.SuLaPatrolItem:
            {
                Data.Item item = Data.Item.create (500020);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        case ResType.VIPExp:
            {
            }
            break;
        case ResType.SakuraCoin:
            {
                Data.OtherItem item = Data.OtherItem.create (600022);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        case ResType.SpringCoin:
            {
                Data.OtherItem item = Data.OtherItem.create (600024);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        case ResType.Exp:
        case ResType.PlayerExp:
            {
                name = StrUtil.GetText ("经验值");
            }
            break;
        case ResType.SubstituteSR:
            {
                Data.Item item = Data.Item.create (500023);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        case ResType.SubstituteUR:
            {
                Data.Item item = Data.Item.create (500024);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;

        case ResType.FriendshipValue:
            {
                name = StrUtil.GetText ("友情值");
            }
            break;
        case ResType.TowerCoin:
            {
                name = StrUtil.GetText ("顶尖联赛币");
            }
            break;
        case ResType.LeftCount:
            {
            }
            break;
        case ResType.LuckyCoin:
            {
                Data.Item item = Data.Item.create (600026);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        case ResType.GemKey:
            {
                Data.Item item = Data.Item.create (500025);
                if (item != null)
                {
                    name = StrUtil.GetText (item.name);
                }
            }
            break;
        default:
            {
            }
            break;
        }
        return name;
    }

    /// <summary>
    /// Texture path drawn by updateAwardBox for Gold-type awards; unlisted types give an empty
    /// string.
    /// </summary>
    public static string ResPicPath (this ResType type)
    {
        switch (type)
        {
        case ResType.Gold:
            return "award/gold";
        case ResType.Diamond:
            return "award/diamond";
        case ResType.TeamExp:
            return "award/g_exp";
        case ResType.GuildPoint:
            return "award/g_coin";
        case ResType.GuildContribution:
            return "award/g_active";
        case ResType.GuildShares:
            return "award/g_ctrb";
        case ResType.PvpPoint:
            return "award/pvpIcon";
        case ResType.SkillPoint:
            return "award/410000";
        case ResType.Ap:
            return "award/ap";
        case ResType.SuLaPoint:
            return "award/600009";
        case ResType.SuLaPatrolItem:
            return "award/500020";
        case ResType.VIPExp:
            return "award/v_exp";
        case ResType.SakuraCoin:
            return "award/600022";
        case ResType.SpringCoin:
            return "award/600022";
        case ResType.Exp:
            return "language/icon_exp03";
        case ResType.SubstituteSR:
            return "award/500023";
        case ResType.SubstituteUR:
            return "award/500024";
        case ResType.PlayerExp:
            return "language/player_exp";
        case ResType.FriendshipValue:
            return "award/fp";
        case ResType.TowerCoin:
            return "award/500026";
        case ResType.LuckyCoin:
            return "award/600026";
        case ResType.GemKey:
            return "award/500025";
        default:
            return string.Empty;
        }
    }

    /// <summary>
    /// Config item id behind a resource, or 0 when it has none.
    /// </summary>
    public static int ResItemID (this ResType type)
    {
        switch (type)
        {
        case ResType.Gold:
            return 600016;
        case ResType.Diamond:
            return 0;
        case ResType.DiamondDrawOneItem:
            return 500012;
        case ResType.DiamondDrawTenItem:
            return 500013;
        case ResType.TeamExp:
            return 0;
        case ResType.GuildPoint:
            return 0;
        case ResType.GuildShares:
            return 0;
        case ResType.PvpPoint:
            return 0;
        case ResType.SkillPoint:
            return 0;
        case ResType.Ap:
            return 0;
        case ResType.SuLaPoint:
            return 600009;
        case ResType.CircusCoin:
            return 500019;
        case ResType.SuLaPatrolItem:
            return 500020;
        case ResType.VIPExp:
            return 0;
        case ResType.SakuraCoin:
            return 600022;
        case ResType.SpringCoin:
            return 600024;
        case ResType.SubstituteSR:
            return 500023;
        case ResType.SubstituteUR:
            return 500024;
        case ResType.FriendshipValue:
            return 0;
        case ResType.LeftCount:
            return 0;
        case ResType.TowerCoin:
            return 0;
        case ResType.LuckyCoin:
            return 600026;
        case ResType.GemKey:
            return 500025;
        default:
            return 0;
        }
    }

    /// <summary>
    /// Builds a new Sprite from the loaded texture using the current sprite's texture rect and a
    /// centred pivot. A failed load keeps the old sprite. go needs a SpriteRenderer that already
    /// has a sprite, because both are read directly.
    /// </summary>
    public static void ReplaceSpriteRenderer (GameObject go, string path)
    {
        SpriteRenderer renderer = go.GetComponent<SpriteRenderer> ();
        Texture2D texture = ResLoader.Load (path) as Texture2D;
        if (texture == null)
        {
            return;
        }

        Sprite sprite = Sprite.Create (texture, renderer.sprite.textureRect, new Vector2 (0.5f, 0.5f));

        renderer.sprite = sprite;
    }

    public static void DoTextureEx (this Transform go, string path)
    {
    }

    /// <summary>
    /// Uses the skin's resource id when id is non-zero and has config, and card otherwise, then
    /// builds the path for the view type. Card 1001 with no skin and Head gives "heros/head/1001",
    /// while Skeleton gives "spine/1001/1001_SkeletonData". Unknown types give an empty string.
    /// </summary>
    public static string GetSkinPathWithId (int card, int id, SkinType type)
    {
        int resource_id = card;
        if (id != 0)
        {
            Data.Skin skin = Data.Skin.create (id);
            if (skin != null)
            {
                resource_id = skin.resource_id;
            }
        }

        string path = string.Empty;
        switch (type)
        {
        case SkinType.Card:
            path = "heros/card/" + resource_id;
            break;
        case SkinType.Head:
            path = "heros/head/" + resource_id;
            break;
        case SkinType.Full:
            path = "heros/full/" + resource_id;
            break;
        case SkinType.Story:
            path = "card/story/" + resource_id + "_a";
            break;
        case SkinType.Skeleton:
            path = "spine/" + resource_id + "/" + resource_id + "_SkeletonData";
            break;
        default:
            {
            }
            break;
        }

        return path;
    }

    /// <summary>
    /// Follows the same path rules as GetSkinPathWithId, but asks SkinMgr for the skin: the
    /// selected skin when browse is true, the original skin otherwise. A skin id of 0 keeps the
    /// card's own id.
    /// </summary>
    public static string GetSkinPath (int id, SkinType type, bool browse = false)
    {
        string path = string.Empty;


        var cid = browse ? HelixSingleton<SkinMgr>.Instance.GetSelectSkin (id) : HelixSingleton<SkinMgr>.Instance.GetOriginSkin (id);

        int resource_id = id;
        if (cid != 0)
        {
            Data.Skin skin = Data.Skin.create (cid);
            if (skin != null)
            {
                resource_id = skin.resource_id;
            }
        }

        switch (type)
        {
        case SkinType.Card:
            path = "heros/card/" + resource_id;
            break;
        case SkinType.Head:
            path = "heros/head/" + resource_id;
            break;
        case SkinType.Full:
            path = "heros/full/" + resource_id;
            break;
        case SkinType.Story:
            path = "card/story/" + resource_id + "_a";
            break;
        case SkinType.Skeleton:
            path = "spine/" + resource_id + "/" + resource_id + "_SkeletonData";
            break;
        default:
            {
            }
            break;
        }

        return path;
    }

    /// <summary>
    /// id must be numeric, because int.Parse throws otherwise.
    /// </summary>
    public static void DoSkin (this Transform go, string id, SkinType type, bool browse = false, bool unload = false)
    {
        int intid = int.Parse (id);
        DoSkin (go, intid, type, browse, unload);
    }

    /// <summary>
    /// Loads the skinned texture onto the UITexture without resizing; an empty path from an unknown
    /// view type is skipped.
    /// </summary>
    public static void DoSkin (this Transform go, int id, SkinType type = SkinType.Head, bool browse = false, bool unload = false)
    {
        string path = GetSkinPath (id, type, browse);
        if (string.IsNullOrEmpty (path))
        {
            return;
        }
        DoTexture (go, path, false, unload);
    }

    /// <summary>
    /// Loads path into go's UITexture. With unload, the current texture is released through
    /// Resources.UnloadAsset before the load, even if the new load then fails. A failed load of a
    /// non-empty path logs and leaves mainTexture as it was. resetSize sizes the widget to the
    /// texture's pixel size.
    /// </summary>
    public static void DoTexture (this Transform go, string path, bool resetSize = false, bool unload = false)
    {
        if (path == null)
        {
            return;
        }

        if (go == null)
        {
            return;
        }

        UITexture texture = go.GetComponent<UITexture> ();
        if (texture == null)
        {
            return;
        }

        if (texture.mainTexture != null)
        {
            if (unload)
            {
                Resources.UnloadAsset (texture.mainTexture);
            }
        }

        Texture tex = ResLoader.Load<Texture> (path);
        // A null result for an empty path passes this check and clears mainTexture.
        if (tex == null && path.Length > 0)
        {
            Debug.Log ("not found" + path);
            return;
        }
        texture.mainTexture = tex;
        if (resetSize)
        {
            texture.width = tex.width;
            texture.height = tex.height;
        }
    }

    /// <summary>
    /// Converts battle drops to mail items and hands them to the skin reveal.
    /// </summary>
    public static void CardShowWithSkinid (List<PveGetItem> items)
    {
        if (items == null)
        {
            return;
        }

        List<MailGoodsItem> next_items = new List<MailGoodsItem> ();
        items.ForEach ((PveGetItem o) =>
            {
                MailGoodsItem one = new MailGoodsItem ();
                one.item_key = o.item_key;
                one.item_num = o.item_num;
                one.item_type = o.item_type;
                next_items.Add (one);
            });

        CardShowWithSkinid (next_items);
    }

    /// <summary>
    /// Reveals new skins one after another. The first call keeps only skin items the player does
    /// not yet own. One reveal panel, found or created under the name util_card_show, shows the
    /// first skin, and its button destroys the panel and reveals the rest the same way.
    /// </summary>
    public static void CardShowWithSkinid (List<MailGoodsItem> items, bool conf = false)
    {
        if (items == null)
        {
            return;
        }

        if (items.Count == 0)
        {
            return;
        }

        List<MailGoodsItem> myItems = items.FindAll ((MailGoodsItem o) =>
            {
                // The recursive calls pass conf true with items that were already filtered, so the
                // ownership test runs only once per batch.
                return (conf || (PlayerData.Instance.getLootNums (ItemType.Skin, o.item_key) == 0 && o.item_type == (int)ItemType.Skin));
            });
        if (myItems.Count == 0)
        {
            return;
        }

        MailGoodsItem current = myItems [0];

        Data.Skin skin = Data.Skin.create (int.Parse (current.item_key));
        if (skin == null)
        {
            return;
        }

        GameObject panel = GameObject.Find ("util_card_show");
        if (panel == null)
        {
            panel = NGUITools.AddChild (HelixSingleton<SceneMgr>.Instance.Root, ResLoader.Load ("UI/popup_RandomCard") as GameObject);
        }
        panel.name = "util_card_show";
        panel.transform.Find ("card (0)/hero").DoTexture ("heros/card/" + skin.resource_id);
        OnClick (panel.transform.Find ("btn_1"), (GameObject o) =>
            {
                UnityEngine.Object.DestroyImmediate (panel);
                if (myItems.Count > 1)
                {
                    List<MailGoodsItem> next = myItems.GetRange (1, myItems.Count - 1);
                    CardShowWithSkinid (next, true);
                }

            });
    }

    /// <summary>
    /// Reuses or creates the reveal panel for a single card picture. The button calls back first
    /// and then destroys the panel. An unknown card key does nothing.
    /// </summary>
    public static void CardShow (int card_key, Action back = null)
    {
        Card card = Card.create (card_key);
        if (card == null)
        {
            return;
        }

        GameObject panel = GameObject.Find ("util_card_show");
        if (panel == null)
        {
            panel = NGUITools.AddChild (HelixSingleton<SceneMgr>.Instance.Root, ResLoader.Load ("UI/popup_RandomCard") as GameObject);
        }
        panel.name = "util_card_show";
        panel.transform.Find ("card (0)/hero").DoTexture ("heros/card/" + card.pic);
        OnClick (panel.transform.Find ("btn_1"), (GameObject o) =>
            {
                if (back != null)
                {
                    back.Invoke ();
                }
                UnityEngine.Object.Destroy (panel);
            });
    }

    /// <summary>
    /// Keeps entries with heroid above 0, parses their card_key with int.Parse and plays their card
    /// stories.
    /// </summary>
    public static GameObject CardAvg (List<PveGetHero> ls, Action end = null)
    {
        List<int> cards = new List<int> ();
        List<PveGetHero> tempLs = ls.FindAll ((PveGetHero c) =>
            {
                return c.heroid > 0;
            });
        foreach (var item in tempLs)
        {
            cards.Add (int.Parse (item.card_key));
        }

        return CardAvg (cards, end);
    }

    /// <summary>
    /// Returns null when parent already has a child named AVGName, so at most one story player
    /// exists per parent; CardAvg treats null as nothing started.
    /// </summary>
    public static GameObject AddAvg (GameObject parent)
    {
        Transform old = parent.transform.FindChild (AVGName);
        if (old != null)
        {
            return null;
        }
        GameObject go = NGUITools.AddChild (parent, ResLoader.Load (AVGName) as GameObject);

        go.name = AVGName;

        return go;
    }

    /// <summary>
    /// Starts the story player on the scene root with each card's story index. Every id must have
    /// card config, because Card.create(card).index is read directly. On end the player is
    /// destroyed immediately and end runs. Returns null for empty input or when a player already
    /// exists.
    /// </summary>
    public static GameObject CardAvg (List<int> cardIDs, Action end = null)
    {
        if (cardIDs == null || cardIDs.Count < 1)
        {
            return null;
        }

        GameObject go = AddAvg (HelixSingleton<SceneMgr>.Instance.Root);
        if (go == null)
        {
            return null;
        }

        AVGManager avg = go.GetComponent<AVGManager> ();
        List<int> fileIDs = new List<int> ();
        foreach (int card in cardIDs)
        {
            fileIDs.Add (Card.create (card).index);
        }
        avg.InitAvgForCard (fileIDs);
        avg.OnEnd += delegate()
            {
                NGUITools.DestroyImmediate (go);
                if (end != null)
                {
                    end.Invoke ();
                }
            };
        return go;
    }

    /// <summary>
    /// Shows a small dialog named after content at go's position, first deactivating any active
    /// object with that name. The box is sized to the label plus 50 by 30. Placement uses the
    /// camera under go's UI root; without one the dialog keeps its default spot and ok is not
    /// called. Otherwise ok runs right after the dialog appears, not on dismissal.
    /// </summary>
    public static void TipDialogS (GameObject go, string content, Action ok = null)
    {
        GameObject p = HelixSingleton<SceneMgr>.Instance.Cur;
        if (p == null)
        {
            return;
        }
        GameObject oldobj = GameObject.Find (content);
        if (oldobj != null)
        {
            oldobj.SetActive (false);
        }
		GameObject tip = NGUITools.AddChild (p, ResLoader.Load("UI_PopupDialogS") as GameObject);

        tip.name = content;
        Text (tip.transform.Find ("Label"), content);
        tip.GetComponent<UIPanel> ().sortingOrder = 100;
        tip.GetComponent<UIPanel> ().depth = 21;

        var size = tip.transform.Find ("Label").GetComponent<UILabel> ().localSize;
        tip.transform.Find ("box").GetComponent<UISprite> ().width = (int)size.x + 50;
        tip.transform.Find ("box").GetComponent<UISprite> ().height = (int)size.y + 30;

        // find camera transform

        GameObject goRoot = NGUITools.GetRoot (go);
		Camera camera = goRoot.GetComponentInChildren<Camera> ();
		if (camera == null)
		{
			return;
		}
		Vector3 screenCenter = camera.WorldToScreenPoint (go.transform.position);

        Vector3 screenPos = camera.ScreenToWorldPoint (screenCenter);

        tip.transform.position = screenPos;
        if (ok != null)
        {
            ok.Invoke ();
        }

    }

    //提示前 判断一下是否有此内容的Tip 如有则销对上一个 让他永远只有一个字 不会出现多个模糊在一起的情况
    public static void Tip (string content, Action ok = null)
    {

        // Tips go under the current scene object; when there is none, nothing is shown. The
        // deactivated earlier tip is not found again, because GameObject.Find skips inactive
        // objects.
        GameObject p = HelixSingleton<SceneMgr>.Instance.Cur;
        if (p == null)
        {
            return;
        }

        GameObject oldobj = GameObject.Find (content);
        if (oldobj != null)
        {
            oldobj.SetActive (false);
        }

        // Older tips tagged UITip drop to depth 20 while the new one gets 21, so the newest is
        // drawn on top.
        GameObject[] tips = GameObject.FindGameObjectsWithTag ("UITip");
        foreach (var tip in tips)
        {
            tip.GetComponent<UIPanel> ().depth = 20;
        }

        GameObject go = NGUITools.AddChild (p, ResLoader.Load("UI/DisappearWindow") as GameObject);
        go.name = content;
        if (p.name == "UI_CardDraw")
        {
            go.transform.localPosition = new Vector3 (0, 0, 869);
        }
        go.GetComponent<UIPanel> ().sortingOrder = 100;
        go.GetComponent<UIPanel> ().depth = 21;
        {
            UILabel lb = go.transform.Find ("content").GetComponent<UILabel> ();
            lb.text = content;
            // ok runs as soon as the tip is filled, not when it disappears.
            if (ok != null)
            {
                ok.Invoke ();
            }
        }
    }

    /// <summary>
    /// Cancel-enabled alert whose button captions are localized from the yes and no keys. It needs
    /// a current scene, because the returned transform is used directly.
    /// </summary>
    public static Transform Alert (string content, string yes, string no, Action ok = null, Action cancel = null)
    {
        Transform result = Alert (content, true, ok, cancel);
        Transform btn_ok_label = result.transform.Find ("btns/btn_ok/Label");
        Transform btn_cancel_label = result.transform.Find ("btns/btn_cancel/Label");

        Text (btn_ok_label, StrUtil.GetText (yes));
        Text (btn_cancel_label, StrUtil.GetText (no));

        return result;
    }

    /// <summary>
    /// Opens a modal popup under the current scene object, named after content, so a second alert
    /// with the same text returns the existing one. The text is wrapped in an NGUI colour tag.
    /// Without allowCancel the cancel button is hidden. OK and cancel both destroy the popup before
    /// calling their callbacks, and Alert_Open is raised for each new popup.
    /// </summary>
    public static Transform Alert (string content, bool allowCancel = false, Action ok = null, Action cancel = null, string param = "", bool full = false)
    {
        GameObject p = HelixSingleton<SceneMgr>.Instance.Cur;
        if (p == null)
        {
            return null;
        }

        GameObject old = GameObject.Find (content);
        if (old != null)
        {
            return old.transform;
        }

        GameObject tip = NGUITools.AddChild (p, ResLoader.Load (full ? "UI/PopupWindow/PopupWindow_A_full" : "UI/PopupWindow/PopupWindow_A") as GameObject);
        tip.name = content;
        if (p.name == "UI_CardDraw")
        {
            tip.transform.localPosition = new Vector3 (0, 0, 869);
        }
        tip.GetComponent<UIPanel> ().sortingOrder = 200;
        tip.GetComponent<UIPanel> ().depth = 200;
        Transform btn_ok = tip.transform.Find ("btns/btn_ok");

        Transform btn_cancel = tip.transform.Find ("btns/btn_cancel");

        UILabel lb = tip.transform.Find ("Label_info").GetComponentInChildren<UILabel> ();
        lb.text = "[3C270DFF]" + content + "[-]";

        if (!allowCancel)
        {
            btn_cancel.gameObject.SetActive (false);
            btn_ok.GetComponentInParent<UIGrid> ().enabled = true;
        }

        int count = 0;
        // A param that is not a number leaves count at 0, so no countdown starts.
        if (param.Length != 0)
        {
            count = int.TryParse (param, out count) ? int.Parse (param) : 0;
        }

        if (count != 0)
        {
            Invoker inv = NGUITools.AddChild (tip, ResLoader.Load<GameObject> ("_invoker")).GetComponent<Invoker> ();
			// Each tick formats count seconds: one day or more shows the localized day count,
			// anything less shows hh:mm:ss, so 3725 gives 01:02:05. The time replaces {0} if
			// content contains it and is appended otherwise. count drops after formatting, so the
			// first tick shows the full value. Once count reaches 0 the popup is destroyed without
			// calling ok or cancel.
			inv.CD (() =>
				{
					TimeSpan ts = new TimeSpan (0, 0, 0, count);
					string b = string.Empty;
					Debug.Log (string.Format ("{0}:{1:D2}:{2:D2}:{3:D2}", ts.Days, ts.Hours, ts.Minutes, ts.Seconds));
					if (ts.Days >= 1)
					{
						b = StrUtil.GetText ("{0}天", ts.Days);
					}
					else
					{
						b = string.Format ("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
					}
					count--;
					string c = string.Empty;
					if (!content.Contains ("{0}"))
					{
						c = content + b;
					}
					else
					{
						c = string.Format (content, b);
					}
					lb.text = string.Format ("[3C270DFF]" + c + "[-]");
					if (count <= 0)
					{
						UnityEngine.Object.Destroy (tip);
					}
				});

        }

        OnClick (btn_ok, (GameObject o) =>
            {
                UnityEngine.Object.Destroy (tip);
                if (ok != null)
                {
                    ok.Invoke ();
                }
            });

        OnClick (btn_cancel, (GameObject o) =>
            {
                UnityEngine.Object.Destroy (tip);
                if (cancel != null)
                {
                    cancel.Invoke ();
                }
            });
        EventMgr.Ins.DoEvent (EvtType.Alert_Open);
        return tip.transform;
    }

    /// <summary>
    /// Walks all descendants depth-first, excluding parent itself. action receives
    /// GetComponent&lt;T&gt; of each, which is null when the component is absent, so action must
    /// handle that.
    /// </summary>
    public static void GetAllTransform<T> (Transform parent, Action<T> action)
    {
        foreach (Transform t in parent)
        {

            T _t = t.GetComponent<T> ();
            action.Invoke (_t);

            if (t.childCount > 0)
            {
                GetAllTransform<T> (t, action);
            }
        }
    }

    /// <summary>
    /// Pre-order walk that calls _event on obj and then on every descendant, inactive ones
    /// included.
    /// </summary>
    public static void ForeachChildDo (GameObject obj, GameObjectDelegate._GameObject _event)
    {

        if (obj == null)
        {
            Debug.LogError ("ForeachChildDo");
            return;
        }

        if (_event != null)
        {
            _event.Invoke (obj);
        }

        for (var i = 0; i < obj.transform.childCount; i++)
        {
            ForeachChildDo (obj.transform.GetChild (i).gameObject, _event);
        }

    }

    /// <summary>
    /// Looks up the localized key "str_num_" followed by the number, so 3 reads str_num_3.
    /// </summary>
    public static string NumberFormat (this int _in)
    {
        return StrUtil.GetText ("str_num_" + _in);
    }

    /// <summary>
    /// Removes the UIEventListener at once with DestroyImmediate, so a later UIEventListener.Get
    /// adds a fresh one with no handlers.
    /// </summary>
    public static void clearListener (GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener> ();
        if (listener != null)
        {
            UnityEngine.Object.DestroyImmediate (listener);
        }
    }

    /// <summary>
    /// Binds cbk to the UIButton's onClick. With clear, every existing delegate is replaced;
    /// otherwise cbk is appended. Objects without a UIButton are skipped silently.
    /// </summary>
    public static void OnClickBtn (Transform ts, EventDelegate.Callback cbk, bool clear = true)
    {
        if (ts == null)
        {
            Debug.Log ("OnClick : Transform Null");
            return;
        }

        UIButton btn = ts.gameObject.GetComponent<UIButton> ();
        if (btn == null)
        {
            return;
        }

        if (clear)
        {
            EventDelegate.Set (btn.onClick, cbk);
        }
        else
        {
            EventDelegate.Add (btn.onClick, cbk);
        }
    }

    /// <summary>
    /// With clear, the listener's previous click handlers are dropped so only cbk fires.
    /// </summary>
    public static void OnClick (this GameObject go, UIEventListener.VoidDelegate cbk, bool clear = true)
    {
        if (go == null)
        {
            Debug.Log ("OnClick : GameObject Null");
            return;
        }

        if (clear)
        {
            UIEventListener.Get (go).onClick = null;
        }
        UIEventListener.Get (go).onClick += cbk;

    }

    /// <summary>
    /// Always replaces earlier click handlers. With delay and no guide running, the binding waits
    /// 1.5 seconds in a DelayToInvoke coroutine; StopAllCoroutines cancels any pending binding so
    /// only the latest applies, and the old handlers stay until then. While a guide runs the
    /// handler is bound at once. A null cbk changes nothing.
    /// </summary>
    public static void OnClick (this Transform go, UIEventListener.VoidDelegate cbk, bool delay = false)
    {
        if (go == null)
        {
            return;
        }

        if (cbk == null)
        {
            return;
        }


        if (!delay)
        {
            OnClick (go.gameObject, cbk);
        }
        else if (!GuideManager.Instance.guideing && !GuideManager.Instance.softGuideing)
        {
            DelayToInvoke d = go.gameObject.GetComponent<DelayToInvoke> ();
            if (d == null)
            {
                d = go.gameObject.AddComponent<DelayToInvoke> ();
            }
            d.StopAllCoroutines ();
            d.StartCoroutine (DelayToInvoke.DelayDo (() =>
                {
                    OnClick (go.gameObject, cbk);
                }, 1.5f));
        }
        else
        {
            OnClick (go.gameObject, cbk);
        }
    }

    /// <summary>
    /// Fills grid cells with awards, tips enabled, and hides the remaining cells. An empty list
    /// hides the grid itself. repositionNow asks the grid to lay out again.
    /// </summary>
    public static void AwardGrid (Transform gridTs, List<List<int>> data)
    {
        if (data == null || gridTs == null)
        {
            return;
        }

        UIGrid grid = GetComponetSafe<UIGrid> (gridTs);
        if (grid == null)
        {
            return;
        }

        SetActiveSafe (gridTs, data.Count > 0);
      
        for (int i = 0; i < gridTs.childCount; i++)
        {
            Transform ts = gridTs.GetChild (i);
            List<int> award = i >= data.Count ? null : data [i];
            if (award != null)
            {
                updateAwardBox (ts, award, string.Empty, true);
            }

            SetActiveSafe (ts, award != null);
        }
        grid.repositionNow = true;
    }

    /// <summary>
    /// New opaque colour on each read, built from RGB 159, 221, 62.
    /// </summary>
    public static Color green {
        get {
            return new Color (159f / 255f, 221f / 255f, 62f / 255f);		
        }
    }

    /// <summary>
    /// Sets the sprite name from content.ToString(), so content must not be null. A missing
    /// transform or UISprite is ignored.
    /// </summary>
    public static void SpriteName<T> (this Transform go, T content)
    {
        if (go == null)
        {
            return;
        }

        UISprite sprite = go.GetComponent<UISprite> ();
        if (sprite == null)
        {
            return;
        }
        sprite.spriteName = content.ToString ();
    }

    /// <summary>
    /// Sets the label's outline or shadow colour; a missing transform or UILabel is ignored.
    /// </summary>
    public static void LabelColorEff (Transform go, Color color)  //标签字体的特效
    {
        if (go == null)
        {
            return;
        }
        UILabel label = go.GetComponent<UILabel> ();
        if (label == null)
        {
            return;
        }
        label.effectColor = color;
    }

    /// <summary>
    /// Sets the label text from content.ToString(), so content must not be null. A missing
    /// transform or UILabel is ignored.
    /// </summary>
    public static void Text<T> (this Transform go, T content)
    {
        if (go == null)
        {
            return;
        }

        UILabel label = go.GetComponent<UILabel> ();
        if (label == null)
        {
            return;
        }
        label.text = content.ToString ();
    }

    public static void TextColor (Transform go, Color color)
    {
        if (go == null)
        {
            Debug.Log ("text transform is null");
            return;
        }

        UILabel label = go.GetComponent<UILabel> ();
        if (label == null)
        {
            return;
        }
        label.color = color;
    }
    #region unused

    /// <summary>
    /// Appends the exception text and stack trace under a time header to one log file per day in
    /// ExceptionPath. Year, month and day are not zero-padded in the file name. The whole file is
    /// read and rewritten on every call.
    /// </summary>
    public static void writeLog (Exception e)
    {
        DateTime now = DateTime.Now;
        string fn = string.Format ("log_{0}{1}{2}.txt", now.Year, now.Month, now.Day);
        string fullName = ExceptionPath + fn;
        if (!System.IO.File.Exists (fullName))
        {
            StreamWriter sw = System.IO.File.CreateText (fullName);
            sw.Close ();
        }

        string old = System.IO.File.ReadAllText (fullName);
        string str = string.Format ("{0}\n========Time:{1}:{2}:{3}=======\n{4}{5}", old, now.Hour, now.Minute, now.Second, e.ToString (), e.StackTrace);
        System.IO.File.WriteAllText (fullName, str);
    }

    /// <summary>
    /// Log folder under persistentDataPath, created on first access.
    /// </summary>
    public static string ExceptionPath {
        get {
            string ret = Application.persistentDataPath + "/Log/";

            if (!System.IO.Directory.Exists (ret))
            {
                System.IO.Directory.CreateDirectory (ret);
            }

            return ret;
        }
    }

    #endregion

    #region newAward

    /// <summary>
    /// Converts server card, equipment and item lists to battle drop types and builds the award
    /// list with no gold; null lists are skipped.
    /// </summary>
    public static List<List<int> > AwardList (List<SimpleCard> heros, List<SimpleEquip> eqps, List<ItemOne> items)
    {
        List<PveGetHero> theros = new List<PveGetHero> ();
        List<PveGetEqp> teqps = new List<PveGetEqp> ();
        List<PveGetItem> titems = new List<PveGetItem> ();

        if (heros != null)
        {
            heros.ForEach ((SimpleCard o) =>
                {
                    PveGetHero n = new PveGetHero ();
                    n.card_key = o.card_key;
                    n.card_num = o.card_num;
                    n.heroid = o.heroid;
                    theros.Add (n);
                });
        }

        if (eqps != null)
        {
            eqps.ForEach ((SimpleEquip o) =>
                {
                    PveGetEqp n = new PveGetEqp ();
                    n.eqp_key = o.eqp_key;
                    n.eqp_lv = o.eqp_lv;
                    n.eqp_num = o.eqp_num;
                    teqps.Add (n);
                });
        }

        if (items != null)
        {
            items.ForEach ((ItemOne o) =>
                {
                    PveGetItem n = new PveGetItem ();
                    n.item_key = o.item_key;
                    n.item_num = o.item_num;
                    n.item_type = o.item_type;
                    titems.Add (n);
                });
        }

        return AwardList (0, theros, teqps, titems);
    }

    /// <summary>
    /// Builds [type, id, count] entries: first gold as [Gold, 1, gold] when positive, then cards,
    /// equipment and items. Repeated ids are summed, so two item drops with key 500012 and counts 2
    /// and 3 give one entry with count 5. Keys that do not parse to a positive int are dropped.
    /// </summary>
    public static List<List<int> > AwardList (int gold, List<PveGetHero> heros, List<PveGetEqp> eqps, List<PveGetItem> items)
    {
        List<List<int> > awards = new List<List<int> > ();
        if (gold > 0)
        {
            awards.Add (new List<int> () { (int)ItemType.Gold, 1, gold });
        }

        if (heros != null)
        {
            heros.ForEach ((PveGetHero one) =>
                {
                    // The merge test compares only the id in slot 1 with the key, not the type in
                    // slot 0, so a card and an item with the same id share one entry.
                    List<int> old = awards.Find ((List<int> o) =>
                        {
                            return o.Count > 1 && o [1].ToString () == one.card_key;
                        });

                    if (old != null)
                    {
                        old [2] += one.card_num;
                    }
                    else
                    {
                        int id = 0;
                        int.TryParse (one.card_key, out id);
                        if (id > 0)
                        {
                            awards.Add (new List<int> () { (int)ItemType.Card, id, one.card_num });
                        }
                    }
                });
        }

        if (eqps != null)
        {
            eqps.ForEach ((PveGetEqp one) =>
                {
                    List<int> old = awards.Find ((List<int> o) =>
                        {
                            return o.Count > 1 && o [1].ToString () == one.eqp_key;
                        });

                    if (old != null)
                    {
                        old [2] += one.eqp_num;
                    }
                    else
                    {
                        int id = 0;
                        int.TryParse (one.eqp_key, out id);
                        if (id > 0)
                        {
                            awards.Add (new List<int> () { (int)ItemType.Equip, id, one.eqp_num });
                        }
                    }
                });
        }

        if (items != null)
        {
            items.ForEach ((PveGetItem one) =>
                {
                    List<int> old = awards.Find ((List<int> o) =>
                        {
                            return o.Count > 1 && o [1].ToString () == one.item_key;
                        });

                    if (old != null)
                    {
                        old [2] += one.item_num;
                    }
                    else
                    {
                        int id = 0;
                        int.TryParse (one.item_key, out id);

                        if (id > 0)
                        {
                            awards.Add (new List<int> () { one.item_type, id, one.item_num });
                        }
                    }
                });
        }
        return awards;
    }

    /// <summary>
    /// Converts mail equipment and items to battle drop types and opens the award window.
    /// </summary>
    public static void Award (int gold, List<PveGetHero> heros, List<MailGoodsEqp> eqps, List<MailGoodsItem> items)
    {
        List<PveGetHero> myHeros = heros;
        List<PveGetEqp> myEqps = new List<PveGetEqp> ();
        List<PveGetItem> myItems = new List<PveGetItem> ();

        if (eqps != null)
        {
            eqps.ForEach ((MailGoodsEqp one) =>
                {
                    PveGetEqp n = new PveGetEqp ();
                    n.eqp_key = one.eqp_key;
                    n.eqp_num = one.eqp_num;
                    n.eqp_lv = one.eqp_lv;
                    myEqps.Add (n);
                });
        }

        if (items != null)
        {
            items.ForEach ((MailGoodsItem one) =>
                {
                    PveGetItem n = new PveGetItem ();
                    n.item_key = one.item_key;
                    n.item_num = one.item_num;
                    n.item_type = one.item_type;
                    myItems.Add (n);
                });
        }

        Award (gold, myHeros, myEqps, myItems);
    }

    /// <summary>
    /// Opens one award window named _myaward under the current scene. Nothing happens if there are
    /// no awards, no current scene, or a window already open; in that last case these awards are
    /// not shown. Only the first four awards get cells, and the grid must have at least four
    /// children. Closing the window shows the str_10403 tip.
    /// </summary>
    public static void Award (int gold, List<PveGetHero> heros, List<PveGetEqp> eqps, List<PveGetItem> items)
    {
        List<List<int> > awards = AwardList (gold, heros, eqps, items);

        if (awards.Count == 0)
        {
            return;
        }

        GameObject p = HelixSingleton<SceneMgr>.Instance.Cur;
        if (p == null)
        {
            return;
        }

        GameObject oldobj = GameObject.Find ("_myaward");
        if (oldobj != null)
        {
            return;
        }

        GameObject tip = NGUITools.AddChild (p, ResLoader.Load("UI/AwardWindow") as GameObject);
        tip.name = "_myaward";
        tip.GetComponent<UIPanel> ().sortingOrder = 100;
        tip.GetComponent<UIPanel> ().depth = 100;
        UIGrid grid = tip.GetComponentInChildren<UIGrid> ();
        for (int i = 0; i < 4; i++)
        {
            Transform ts = grid.transform.GetChild (i);
            List<int> award = i >= awards.Count ? null : awards [i];
            if (award != null)
            {
                updateAwardBox (ts, award, string.Empty, true);
            }

            SetActiveSafe (ts, award != null);
        }
        grid.repositionNow = true;


        OnClick (tip.transform.Find ("btn"), (GameObject go) =>
            {
                UnityEngine.Object.Destroy (tip);
                Tip(StrUtil.GetText("str_10403"));
            });
    }
    #endregion

    /// <summary>
    /// Returns the first cost pair from the cost dictionary, in enumeration order. A pair whose
    /// first value is 12 comes back as a new list [500026, amount]. Any other pair is the stored
    /// list itself, so changes made by the caller reach the shop config. No cost gives [0, 0].
    /// </summary>
    public static List<int> ShopItemCostList (this Data.ShopItem item)
    {

        List<List<int> > costs = item.cost.Values.ToList ();
        if (costs.Count > 0)
        {
            return (costs [0] [0] == 12) ? (new List<int>(){ 500026, costs [0] [1] }) : costs [0];
        }
        return new List<int> (){ 0, 0 };
    }

    /// <summary>
    /// First refresh cost type in enumeration order, or 0 when there is none.
    /// </summary>
    public static int ShopCostType (this Shop item)
    {
        List<int> costs = item.refresh_cost_type.Values.ToList ();
        if (costs.Count > 0)
        {
            return costs [0];
        }
        return 0;
    }
}
