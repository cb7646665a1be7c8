/*
 * Runs the tutorial as a queue of GuideStep objects. playStep takes the front step, finds the
 * Guider its control names under UI Root, marks it and lets onStart show a tip; a tap, or an event
 * callback for steps with no control, calls finishProcessControl, which runs onFinish, drops the
 * step and plays the next. Main-guide progress is an integer in PlayerPrefs read as currentid:
 * Init rebuilds the queue from that checkpoint, ReloadStpes queues level-up guides and
 * RunConditionStep queues one-off guides per GuideType. The paused flag also switches every
 * collider under UI Root.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GuideManager
{
    private static GuideManager instance;

    public bool isSecondPick10;

    /// <summary>
    /// Starts true so tryToContinue may play the first step; playStep clears it once a target is
    /// shown.
    /// </summary>
    private bool _paused = true;

    public bool paused
    {
        get
        {
            return _paused;
        }
        set
        {
            _paused = value;
            // Pausing re-enables the colliders under UI Root and unpausing disables them, leaving
            // only the one Guider.marked turns back on.
            colliderState = value;
        }
    }
    private Dictionary<int, int> tags;
    /// <summary>
    /// Maps the current checkpoint to the next one as text: currentid 15 gives "20", 190 gives
    /// "500"; a checkpoint not in the table, such as 500, gives an empty string.
    /// </summary>
    public string PostID(){
        if (tags == null) {
            tags = new Dictionary<int,int> {
                {15,20}, {20,30}, {70,90}, {90,110}, {110,120}, {10,15}, {30,60}, {180,190}, {60,70}, {120,140}, {140,150}, {150,180}, {190,500},
            };
        }
        return tags.ContainsKey(currentid) ? tags[currentid].ToString() : string.Empty;
    }
    private List<GuideStep> steps = new List<GuideStep>();

    private GameObject popup;
    private HeroController makeRole4Battle;
    private object dieCbk;
    private GameObject mask;
    private GameObject finger;
    public List<int> addedSteps;

    public bool drawcdFlag
    {
        get
        {
            // True outside the main guide (currentid below 10, or 210 and up) and at checkpoints
            // 20, 30, 90, 110 and 120.
            return !guideing || currentid == 20 || currentid == 30 || currentid == 90 || currentid == 110 || currentid == 120;
        }
    }

    GuideManager()
    {
    }

    public static GuideManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GuideManager();
            }
            return instance;
        }
    }

    public int postValue;

    /// <summary>
    /// Writes the checkpoint locally only; nothing is sent to the server.
    /// </summary>
    void DoLocalSave(int id)
    {
        currentid = id;
    }
    void DosaveForSoftGuide(int id , GuideType type = GuideType.Main)
    {
        // Progress is recorded only if the server answers 0, in GuideListener.DoSave.
        GuideListener.Instance.DoSave(id, type);
    }

    void DoSave(int id, GuideType type = GuideType.Main)
    {
        Action<object[]> callback = null;
        callback = (param) =>
        {
            GuideListener.Instance.DoSave(id, type);
            tryToContinue();
            EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
        };
        EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
    }

    public bool guideingForBattle
    {
        get
        {
            return currentid == 10 || currentid == 180;
        }
    }
    public bool guideing
    {
        get
        {
            // The main guide covers checkpoints 10 to 209; PlayerPrefs.GetInt gives 0 for a
            // missing key, so a fresh install is outside it.
            return currentid >= 10 && currentid < 210;
        }
    }
    public bool softGuideing
    {
        get
        {
            // True whenever any step is queued, main guide or not.
            return steps.Count > 0;
        }
    }
    public int currentid
    {
        // Stored in PlayerPrefs, so it survives restarts; GuideListener.DoSave writes the same
        // key.
        get { return PlayerPrefs.GetInt("guide_key_step"); }
        set { PlayerPrefs.SetInt("guide_key_step", value); } 
    }

    int currentContinueId
    {
        get
        {
            // -1 when nothing is queued, so no callback keyed to a step id matches an empty queue.
            if (steps == null) return -1;
            if (steps.Count == 0) return -1;
            return steps[0].id4continue;
        }
    }
    /// <summary>
    /// Builds a control-less step whose Guide_Ended listener is registered at once and finishes the
    /// step only while it is first; a positive saveid is stored as the checkpoint before finishing.
    /// The listener stays registered until it fires with its step in front.
    /// </summary>
    GuideStep createWaitStep(int index, int saveid = 0)
    {
        return new GuideStep(index, delegate
                {
                    Action<object[]> callback = null;
                    callback = (param) =>
                    {
                        if (currentContinueId != index) return;
                        if (saveid > 0)
                        {
                            DoLocalSave(saveid);
                        }
                        finishProcessControl(null);
                        EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
                        Debug.Log("...........wait");
                    };
                    EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
                }
            );
    }
    public bool shoumoYindao
    {
        get
        {
            if (!softGuideing) return false;
            // True only when a queued step with id 9001 is in front.
            return steps[0].id4continue == 9001;
        }
    }
    void DestroyPopup()
    {
        // DestroyImmediate removes the old popup before the next step's onStart adds a new one in
        // the same call chain.
        if (instance.popup != null)
        {
            GameObject.DestroyImmediate(instance.popup);
            instance.popup = null;
        }
    }
    void AddPopup(GameObject sender, string content
        , UIAnchor.Side side, bool fullClick
        , bool flip = false
        , Action<Guider> customFinished = null
        , int pic = 1
    )
    {
        // One popup at a time: tip steps call DestroyPopup in onFinish, which finishProcessControl
        // runs before the next step's onStart.
        if (popup != null) return;
        popup = NGUITools.AddChild(NGUITools.GetRoot(sender)
                , ResLoader.Load("miniAVG_yindao") as GameObject);

        // pic 1 picks one portrait texture, any other value the other.
        Util.DoTexture(popup.transform.Find("bg/pic/texture")
            , pic == 1 ? "pt_luwaer_yindao" : "pt_feika_yindao");

        var root = NGUITools.GetRoot(sender);
        var cam = root.GetComponentInChildren<Camera>();

        if (root == null)
        {
            return;
        }
        if (cam == null)
        {
            return;
        }
        // The popup is moved onto the target by passing its position through screen space on the
        // root's camera.
        var pos = cam.WorldToScreenPoint(sender.transform.position);
        Vector3 worldPos = cam.ScreenToWorldPoint(pos);

        popup.transform.position = worldPos;
        // Reload sets vertical placement and text, and wires how the step gets finished.
        popup.AddComponent<CustomGuide>().Reload(content, side, sender, fullClick, customFinished, flip);
        // The popup's Label object shows only in full-tap mode.
        popup.transform.Find("Label").gameObject.SetActive(fullClick);
    }
    public void Init(int id)
    {
        // Overwrites the stored checkpoint; setting _paused directly skips the collider switch
        // done by the paused setter.
        currentid = id;
        _paused = true;
        // Levels that still have a level-up guide; ReloadStpes removes each as it is used, and
        // each Init refills the list.
        addedSteps = new List<int>{
            5,6,7,8,
            10,11,12,14,
            30,
        };
        // With 1010 and 10000 as bounds, checkpoint 10 keeps every step below.
        int startid = 1010;
        int endid = 10000;
        // The full main-guide script in order. Building it runs every Init delegate and
        // createWaitStep, so all their event listeners are registered here whichever steps the
        // checkpoint keeps.
        var sss = new List<GuideStep>{
            //登录开始
            new GuideStep(1010,"Btn50102",string.Empty,delegate
            {
                DestroyPopup();
                if (BattleSceneController.Instance == null) return;
                BattleSceneController.Instance.wait();
            }
            ,delegate(GameObject obj)
            {
                // While this step is first, the next Guide_Battle_Pause puts the battle into wait
                // once, then the listener removes itself.
                Action<object[]> cbkpause = null;
                cbkpause = (param) =>
                {
                    if (currentContinueId != 1010) return;
                    if (BattleSceneController.Instance == null) return;
                    BattleSceneController.Instance.wait();
                    Debug.Log("wait?");
                    EventMgr.Ins.UnRegistEvent(EvtType.Guide_Battle_Pause, cbkpause);
                };
                EventMgr.Ins.RegistEvent(EvtType.Guide_Battle_Pause, cbkpause);
                AddPopup(obj, StrUtil.GetText("str_10196"), UIAnchor.Side.Center, true);
            }),
            new GuideStep(1012,"Time",string.Empty,delegate
            {
                DestroyPopup();
                BattleSceneController.Instance.resume();
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10197"), UIAnchor.Side.Center, true,true);
            }),
            new GuideStep(1019,delegate
                {
                    Action<object[]> callback = null;
                    callback = (param) =>
                    {
                        if (currentContinueId != 1019) return;
                        // Battle_SpUpdate is read as [0] the hero and [1] its energy as a float;
                        // paused holds while this control-less step is in front, and type 50102
                        // reaching 1 or more finishes it.
                        HeroController hero = param[0] as HeroController;
                        float energy = (float)param[1];
                        if (paused && energy >= 1 && hero.card.typeId == 50102)
                        {
                            finishProcessControl(null);
                            EventMgr.Ins.UnRegistEvent(EvtType.Battle_SpUpdate, callback);
                        }
                    };
                    EventMgr.Ins.RegistEvent(EvtType.Battle_SpUpdate, callback);
                }),
            new GuideStep(1020,"Btn50102",string.Empty,delegate
            {
                DestroyPopup();
                BattleSceneController.Instance.resume();
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10198"), UIAnchor.Side.Center, false);
                // The battle stays paused while this tip is up; onFinish resumes it.
                BattleSceneController.Instance.pause(false, -1);
            }),
            new GuideStep(1030,delegate
              {
                  Action<object[]> callback = null;
                  // Finishes on a Guide_Ended event whose first argument is "battle", storing
                  // checkpoint 15 first; other events are ignored and the listener stays.
                  callback = (param) =>
                  {
                      if (currentContinueId != 1030) return;
                      if (param.Length == 0) return;
                      if (param[0].ToString() != "battle") return;
                      DoLocalSave(15);
                      finishProcessControl(null);
                      EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
                  };
                  EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
              }),
            //登录结束

            //对话开始
            new GuideStep(2010,"AvgBox|Avg","9,18"),
            new GuideStep(2020,"bar",string.Empty,delegate{
                        Debug.Log("Pub ended?");
            }),
            new GuideStep(2030,"Button_1",string.Empty,delegate
            {
                colliderState = false;
            }),
            createWaitStep(2031 ,20),
            new GuideStep(2032,"skip",string.Empty,delegate
            {
                colliderState = false;
            }),

            new GuideStep(2040,"btn_1",string.Empty,delegate
            {
                colliderState = false;
            }),
            createWaitStep(2041 ,30),
            new GuideStep(2042,"skip",string.Empty,delegate
            {
                colliderState = false;
            }),

            new GuideStep(2050,"btn_2",string.Empty,delegate(GameObject go)
            {
                // Tapping btn_2 also pops the current scene.
                HelixSingleton<SceneMgr>.Instance.Pop();
            }),
            new GuideStep(2070,"AvgBox|Avg","19,28"),
            new GuideStep(2080,"Quest",string.Empty),
            new GuideStep(2090,"node",string.Empty),
            new GuideStep(2110,"AvgBox_map|Avg","29,39"),
            new GuideStep(2120,"btn_4",string.Empty),
            new GuideStep(2130,"30101",string.Empty,delegate
            {
                DestroyPopup();
            }
                ,delegate(GameObject obj)
                {
                    AddPopup(obj, StrUtil.GetText("str_10199"), UIAnchor.Side.Center, false);
                }
            ),
            new GuideStep(2140,"30201",string.Empty, delegate
            {
                DestroyPopup();
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10199"), UIAnchor.Side.Center, false);
            }
            ),
            new GuideStep(2150,"black", string.Empty, delegate
            {
                DestroyPopup();
                // Checkpoint 60 makes Init resume at step 2160, with Quest, node and the map
                // dialogue put back ahead of it.
                DoLocalSave(60);
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10200"), UIAnchor.Side.Center, false);
            }),
            new GuideStep(2160,"btn_2",string.Empty),
            new GuideStep(2170,delegate
            {
                Action<object[]> callback = null;
                callback = (param) =>
                {
                    // Battle_Death is read as [1] the hero, [2] a flag and [3] the death callback;
                    // only a hero whose isSelf is false, while the guide is paused, triggers it.
                    HeroController hero = param[1] as HeroController;
                    if (paused && !hero.isSelf)
                    {
                        if (currentContinueId != 2170) return;
                        if (param == null) return;
                        if (param.Length < 4) return;
                        if (!(bool)param[2]) return;
                        object cbk = param[3];
                        if (cbk == null) return;
                        // The fall is held and its callback kept so that step 2172's onFinish can
                        // hand it to resumeFall.
                        BattleSceneController.Instance.pause(true, -1);
                        hero.pauseFall();
                        hero.AddGuider();
                        makeRole4Battle = hero;
                        dieCbk = cbk;
                        finishProcessControl(null);
                        Debug.Log("fall" + hero.card.typeId);
                        EventMgr.Ins.UnRegistEvent(EvtType.Battle_Death, callback);
                    }
                };
                EventMgr.Ins.RegistEvent(EvtType.Battle_Death, callback);
            }),
            new GuideStep(2172,"center",string.Empty,delegate
            {
                DestroyPopup();
                if (makeRole4Battle != null && dieCbk != null)
                {
                    makeRole4Battle.resumeFall(dieCbk);
                }
                BattleSceneController.Instance.resume();
                if (popup != null)
                {
                    GameObject.DestroyImmediate(popup);
                    popup = null;
                }
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10201"), UIAnchor.Side.Center, true);
                BattleSceneController.Instance.pause(false, -1);
            }),
            new GuideStep(2500,delegate
            {
                Action<object[]> callback = null;
                callback = (param) =>
                {
                    if (currentContinueId != 2500) return;
                    if (param.Length == 0) return;
                    if (param[0].ToString() != "battle") return;
                    // Same pattern as step 1030, storing checkpoint 70.
                    DoLocalSave(70);
                    finishProcessControl(null);
                    EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
                };
                EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
            }),
            new GuideStep(3010,"AvgBox|Avg","42,48"),
            new GuideStep(3020,"bar",string.Empty),
            new GuideStep(3030,"Button_1",string.Empty,delegate
            {
                colliderState = false;
            }),
            createWaitStep(3031 ,90),
            new GuideStep(3032,"skip",string.Empty,delegate
            {
                colliderState = false;
            }),
            new GuideStep(3040,"btn_1",string.Empty,delegate
            {
                colliderState = false;
            }),
            createWaitStep(3041 ,110),
            new GuideStep(3042,"skip",string.Empty,delegate
            {
                colliderState = false;
            }),
            new GuideStep(3050,"btn_1",string.Empty,delegate
            {
                colliderState = false;
            }),
            createWaitStep(3044 ,120),
            new GuideStep(3045,"skip",string.Empty,delegate
            {
                colliderState = false;
            }),
            new GuideStep(3060,"btn_2",string.Empty,delegate(GameObject go)
            {
                HelixSingleton<SceneMgr>.Instance.Pop();
            }),
            new GuideStep(3080,"AvgBox|Avg","50,61"),
            new GuideStep(3090,"card",string.Empty),
            new GuideStep(3110,"30501",string.Empty,delegate(GameObject obj)
            {
                // The tapped card's collider and Guider component are switched off before the wait
                // step that follows.
                var box = obj.GetComponent<BoxCollider>();
                if (box != null)
                {
                    box.enabled = false;
                }
                var guider = obj.GetComponent<Guider>();
                if (guider != null)
                {
                    guider.enabled = false;
                }
            }),
            createWaitStep(3120 ,0),
            new GuideStep(3130,"3",string.Empty),
            new GuideStep(3131,"0",string.Empty,delegate
            {
                DestroyPopup();
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10202"), UIAnchor.Side.Bottom, true, true);
            }),
            new GuideStep(3140,"Button_1",string.Empty,delegate
            {
                DestroyPopup();
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10203"), UIAnchor.Side.Center, false);
            }),
            new GuideStep(3150,"Button_2",string.Empty,delegate
            {
                // Checkpoint 140 makes Init resume at 3170, with card and 30501 put back first.
                DoLocalSave(140);
            }),
            new GuideStep(3170,"4",string.Empty),
            new GuideStep(3171,"head (0)",string.Empty,delegate
            {
                DestroyPopup();
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10204"), UIAnchor.Side.Bottom, true);
            }),
            new GuideStep(3180,"Button",string.Empty,delegate
            {
                // Checkpoint 150 makes Init resume at 3230.
                DoLocalSave(150);
            }),
            new GuideStep(3210,"btnBack",string.Empty),
            new GuideStep(3220,"btnBack_package",string.Empty),
            new GuideStep(3230,"Quest",string.Empty),
            new GuideStep(3240,"node",string.Empty),
            new GuideStep(3250,"AvgBox_map|Avg","807,822"),
            new GuideStep(3260,"btn_4",string.Empty),
            new GuideStep(3270,"30101",string.Empty,delegate
            {
                DestroyPopup();
            }
            ,delegate(GameObject obj)
            {
                AddPopup(obj, StrUtil.GetText("str_10205"), UIAnchor.Side.Center, false);
            }),
            new GuideStep(3280,"30201",string.Empty),
            new GuideStep(3281,"4",string.Empty),
            new GuideStep(3290,"30401",string.Empty),
            new GuideStep(3281,"6",string.Empty),
            new GuideStep(3300,"30601",string.Empty),
            new GuideStep(3310,"black",string.Empty,delegate
            {
                // Checkpoint 180 makes Init resume at 3320 with Quest, node and the map dialogue
                // put back.
                DoLocalSave(180);
            }),
            new GuideStep(3320,"btn_2",string.Empty),
            new GuideStep(3330,delegate
            {
                // On the next Guide_Battle_Pause while this step is first, the battle waits and
                // overlay yindao_3 appears; tapping its black area swaps in yindao_4, and tapping
                // that one's black area resumes the battle and finishes the step.
                Action<object[]> callback = null;
                callback = (param) =>
                {
                    if (currentContinueId != 3330) return;
                    Debug.Log("pause!");
                    if (BattleSceneController.Instance == null) return;
                    BattleSceneController.Instance.wait();
                    // The name check keeps a second yindao_3 from being added.
                    if (GameObject.Find("yindao_3") == null)
                    {
                        var p1 = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load<GameObject>("yindao_3"));
                        p1.name = "yindao_3";
                        Util.OnClick(p1.transform.Find("black"), delegate(GameObject go)
                        {
                            GameObject.Destroy(p1.gameObject);
                            var p2 = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load<GameObject>("yindao_4"));
                            Util.OnClick(p2.transform.Find("black"), delegate(GameObject goo)
                            {
                                GameObject.Destroy(p2.gameObject);
                                BattleSceneController.Instance.resume();
                                finishProcessControl(null);
                            }, false);
                        }, false);
                    }
                    EventMgr.Ins.UnRegistEvent(EvtType.Guide_Battle_Pause, callback);
                };
                EventMgr.Ins.RegistEvent(EvtType.Guide_Battle_Pause, callback);
            }),
            new GuideStep(3600,delegate
            {
                Action<object[]> callback = null;
                callback = (param) =>
                {
                    if (currentContinueId != 3600) return;
                    if (param.Length == 0) return;
                    if (param[0].ToString() != "battle") return;
                    DoLocalSave(190);
                    // Along with checkpoint 190, the player's current stage is cleared.
                    PlayerData.Instance.currentStage = null;
                    finishProcessControl(null);
                    EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
                };
                EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
            }),
            new GuideStep(4010,"AvgBox|Avg","823,843",delegate
            {
                // After this dialogue, a MainCityPanel, if one exists, has QuickOptionName4Guide
                // called.
                var panel = GameObject.FindObjectOfType<MainCityPanel>();
                if (panel != null)
                {
                    panel.QuickOptionName4Guide();
                }
            }),
            createWaitStep(4020 ,500),
            new GuideStep(4030,"AvgBox|Avg","844,846",delegate
            {
                // Checkpoint 500 leaves Init with no main steps, so the next Init goes straight to
                // level-up guides.
                DoLocalSave(500);
                // Any login award code held by AccountInfo is passed to the SDK listener once the
                // last main step ends.
                string awardCode = AccountInfo.inf.loginAwardCode;
                if (!string.IsNullOrEmpty(awardCode))
                {
                    SDKListener.Instance.onLoginAwardCode(awardCode);
                }
            }),
        };

        //这个阶段太复杂了根据currentid分拣
        switch (currentid)
        {
            //登录开始
            case 10:
                // Each checkpoint resumes the script at a fixed step id; FindAll copies the list
                // but shares the already built steps.
                steps = sss.FindAll((one) =>
                    {
                        return one.id4continue >= startid && one.id4continue <= endid;
                    }
                );
                break;
            //対話開始
            case 15:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 2010 && one.id4continue <= endid;
                }
                );
                break;
            case 20:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 2050 && one.id4continue <= endid;
                }
                );
                // Inserts go to the front, so they are written in reverse: the final order is bar,
                // Button_1, wait storing 30, skip, then step 2050 onward.
                steps.Insert(0, new GuideStep(0, "skip", string.Empty, delegate
                {
                    colliderState = false;
                }));
                
                steps.Insert(0, createWaitStep(2041, 30));
                steps.Insert(0, new GuideStep(0, "Button_1", string.Empty, delegate
                {
                    colliderState = false;
                }));
                steps.Insert(0, new GuideStep(0, "bar", string.Empty));

                break;
            case 30:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 2080 && one.id4continue <= endid;
                }
                );
                break;
            case 60:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 2160 && one.id4continue <= endid;
                }
                );
                // Final order: Quest, node, the AvgBox_map dialogue with 26 and 38, then step 2160
                // onward.
                steps.Insert(0, new GuideStep(0, "AvgBox_map|Avg", "26,38"));
                steps.Insert(0, new GuideStep(0, "node", string.Empty));
                steps.Insert(0, new GuideStep(0, "Quest", string.Empty));
                break;
            case 70:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 3010 && one.id4continue <= endid;
                }
                );
                break;
            case 90:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 3060 && one.id4continue <= endid;
                }
                );
                // Final order: bar, Button_1, wait storing 110, skip, btn_1, wait storing 120,
                // skip, then 3060 onward.
                steps.Insert(0, new GuideStep(0, "skip", string.Empty, delegate
                {
                    colliderState = false;
                }));
                steps.Insert(0, createWaitStep(3044, 120));
                steps.Insert(0, new GuideStep(0, "btn_1", string.Empty, delegate
                {
                    colliderState = false;
                }));
                steps.Insert(0, new GuideStep(0, "skip", string.Empty, delegate
                {
                    colliderState = false;
                }));
                steps.Insert(0, createWaitStep(3041, 110));
                steps.Insert(0, new GuideStep(0, "Button_1", string.Empty, delegate
                {
                    colliderState = false;
                }));
                steps.Insert(0, new GuideStep(0, "bar", string.Empty));
                break;
            case 110:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 3060 && one.id4continue <= endid;
                }
                );

                // Final order: bar, Button_1, wait storing 120, skip, then 3060 onward.
                steps.Insert(0, new GuideStep(0, "skip", string.Empty, delegate
                {
                    colliderState = false;
                }));
                steps.Insert(0, createWaitStep(3044, 120));
                steps.Insert(0, new GuideStep(0, "Button_1", string.Empty, delegate
                {
                    colliderState = false;
                }));
                steps.Insert(0, new GuideStep(0, "bar", string.Empty));
                break;
            case 120:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 3080 && one.id4continue <= endid;
                }
                );

                break;
            case 140:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 3170 && one.id4continue <= endid;
                }
                );
                // Final order: card, 30501, then 3170 onward.
                steps.Insert(0, new GuideStep(0, "30501", string.Empty));
                steps.Insert(0, new GuideStep(0, "card", string.Empty));
                break;
            case 150:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 3230 && one.id4continue <= endid;
                }
                );
                break;
            case 180:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 3320 && one.id4continue <= endid;
                }
                );
                // The same Quest, node and map dialogue as steps 3230 to 3250 come back ahead of
                // 3320.
                steps.Insert(0, new GuideStep(0, "AvgBox_map|Avg", "807,822"));
                steps.Insert(0, new GuideStep(0, "node", string.Empty));
                steps.Insert(0, new GuideStep(0, "Quest", string.Empty));
                break;
            case 190:
                steps = sss.FindAll((one) =>
                {
                    return one.id4continue >= 4010 && one.id4continue <= endid;
                }
                );
                break;
            case 500:
                steps = new List<GuideStep>();
                break;
            default:
                steps = new List<GuideStep>();
                break;
        }
        // No main steps left, as for checkpoint 500 or an unlisted one: try a level-up guide for
        // the player's level in broken mode.
        if (steps.Count == 0)
        {
            ReloadStpes(PlayerData.Instance.level, true);
        }
    }

    public Guider curGuider
    {
        get
        {
            // Returns the first marked Guider from a scene-wide search, or null.
            var guiders = GameObject.FindObjectsOfType<Guider>();
            foreach (var one in guiders)
            {
                if (one.marked == false) continue;
                return one;
            }
            return null;
        }
    }

    void removeMap()
    {
        // Destroys the UI_Map child of CityMainUIBase when both exist.
        var map = GameObject.Find("CityMainUIBase");
        if (map != null)
        {
            var UI_Map = map.transform.Find("UI_Map");
            if (UI_Map != null)
            {
                GameObject.Destroy(UI_Map.gameObject);
            }
        }
    }
    public void go30501()
    {
        // The map is removed before 30501 goes to CardManager.Go and GScene.CardDetail is pushed.
        removeMap();
        CardManager.Instance.Go(30501);
        HelixSingleton<SceneMgr>.Instance.Push(GScene.CardDetail, false, false);
    }
    /// <summary>
    /// level only gates the call; the case comes from currentid / 100. With currentid 500 and level
    /// 7, 700 is not below 500 and 7 is listed, so case 5 runs and 7 is removed; with currentid 600
    /// and level 5, 500 &lt; 600 stops it.
    /// </summary>
    public void ReloadStpes(int level, bool broken = false)
    {
        // Never runs while the main guide is active.
        if (guideing) return;
        if (level * 100 < currentid) return;
        if (addedSteps.FindAll(one => { return one == level; }).Count == 0) return;
        // Queued steps are dropped and the level removed, so each listed level queues a guide at
        // most once per Init.
        steps.Clear();
        addedSteps.Remove(level);

        string controlNames;
        // Integer division comes first: checkpoints 500 to 599 pick case 5, 1000 to 1099 case 10.
        switch (Mathf.Abs(currentid / 100))
        {
            case 5:
                controlNames = "864,866";
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "AvgBox_map|Avg", controlNames, delegate
                    {
                    }),
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "card", string.Empty, delegate
                    {
                        // On a 0 reply this writes 600, moving the next call to case 6; cases 6,
                        // 7, 8, 10, 11, 12 and 14 save 700, 800, 1000, 1100, 1200, 1400 and 3000
                        // the same way.
                        DosaveForSoftGuide(600);
                        go30501();
                    }),
                    createWaitStep(1, 0),
                    new GuideStep(0, "2", string.Empty),
                    new GuideStep(0, "btn", string.Empty),
                    new GuideStep(0, "skill", string.Empty ,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10643"), UIAnchor.Side.Bottom, true);
                        }
                    ),
                });
                // In broken mode the first two steps become one AvgBox|Avg step with the same
                // dialogue arguments, on AvgBox rather than AvgBox_map.
                if (broken)
                {
                    steps.RemoveRange(0, 2);
                    steps.Insert(0, new GuideStep(0, "AvgBox|Avg", controlNames));
                }
                break;
            case 6:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "communitybtn", string.Empty,delegate
                    {
                        DosaveForSoftGuide(700);
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10688"),UIAnchor.Side.Center,false);
                        }
                    ),
                    new GuideStep(0, "friend", string.Empty),
                    new GuideStep(0, "2", string.Empty),
                    new GuideStep(0, "guide_1", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10689"),UIAnchor.Side.Bottom,true);
                        }
                    ),
                    new GuideStep(0, "3", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10690"),UIAnchor.Side.Bottom,true,true);
                        }
                    ),
                    new GuideStep(0, "1", string.Empty),
                    new GuideStep(0, "btn_1", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10691"),UIAnchor.Side.Bottom,false);
                        }
                    ),

                    new GuideStep(0, "guide_black", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                             AddPopup(obj, StrUtil.GetText("str_10692"),UIAnchor.Side.Center,false,true);
                        }
                    ),
                });
                if (broken)
                {
                    // Broken mode skips the leading btnBack_map step.
                    steps.RemoveRange(0, 1);
                }
                break;
            case 7:
                controlNames = "873,875";
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "AvgBox_map|AVG", controlNames),
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "card", string.Empty,delegate
                    {
                        DosaveForSoftGuide(800);
                        go30501();
                    }),
                    createWaitStep(1, 0),
                    new GuideStep(0, "6", string.Empty),
                    new GuideStep(0, "box4guide_bonds", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10206"),UIAnchor.Side.Center, true);
                        }
                    ),
                    new GuideStep(0, "box4guide_bondsrate", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10207"),UIAnchor.Side.Center, true, true);
                        }
                    ),
                    new GuideStep(0, "box4guide_bondsrate0", string.Empty, delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10644"),UIAnchor.Side.Center, true, true);
                        }
                    ),
                    new GuideStep(0, "box4guide_bondsrate2", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10208"),UIAnchor.Side.Center, true, true);
                        }
                    ),
                    new GuideStep(0, "box4guide_bondsrate3", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10209"),UIAnchor.Side.Center, true, true);
                        }
                    ),
                });
                if (broken)
                {
                    steps.RemoveRange(0, 2);
                    steps.Insert(0, new GuideStep(0, "AvgBox|Avg", controlNames));
                }
                break;
            case 8:
                steps.AddRange(new List<GuideStep>{
                    createWaitStep(1, 0),
                    new GuideStep(0, "Sprite", string.Empty, delegate
                    {
                        DosaveForSoftGuide(1000);
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10210"),UIAnchor.Side.Bottom,true);
                        }
                    ),
                    new GuideStep(0,"btn_4",string.Empty),
                });
                if (broken)
                {
                    // Broken mode starts from Quest instead.
                    steps.Insert(0, new GuideStep(0, "Quest", string.Empty));
                }
                break;
            case 10:
                controlNames = "922,928";
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "AvgBox|AVG", controlNames , delegate
                    {
                    }),
                    new GuideStep(0, "Arena", string.Empty,delegate
                    {
                        DosaveForSoftGuide(1100,GuideType.Main);
                        removeMap();

                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                             AddPopup(obj, StrUtil.GetText("str_10211"),UIAnchor.Side.Center,false);
                        }
                    ),
                    createWaitStep(10001, 0),

                    new GuideStep(0, "btn_1", string.Empty, delegate
                    {
                        DestroyPopup();
                        paused = true;
                    }
                    ,delegate(GameObject obj)
                    {
                        AddPopup(obj, StrUtil.GetText("str_10212"),UIAnchor.Side.Center,false);
                    }),
                    new GuideStep(1,new GuideStep.Init(delegate
                    {
                        // While this id-1 step is first, a Guide_Ended whose first argument is
                        // true appends the btn_3 tip before finishing, so that tip plays next;
                        // false just finishes and, with nothing left, terminates.
                        Action<object[]> callback = null;
                        callback = (param) =>
                        {
                            if (currentContinueId != 1) return;
                            if (param.Length == 0) return;
                            if ((bool)param[0])
                            {
                                steps.Add(new GuideStep(0, "btn_3", string.Empty,delegate
                                {
                                    DestroyPopup();
                                }
                                    ,delegate(GameObject obj)
                                    {
                                        AddPopup(obj, StrUtil.GetText("str_10213"),UIAnchor.Side.Center,false);
                                    }
                                ));
                            }
                            finishProcessControl(null);
                            EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
                        };
                        EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
                    })),
                });
                // Broken mode skips the leading btnBack_map step.
                if(broken){
                    steps.RemoveRange(0,1);
                }
                break;
            case 14:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "AvgBox|AVG", "932,938", delegate
                    {
                    }),
                    new GuideStep(0, "communitybtn", string.Empty,delegate
                    {
                        DosaveForSoftGuide(3000);
                        removeMap();
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10214"),UIAnchor.Side.Center,false);
                        }
                    ),
                    new GuideStep(0, "guild", string.Empty),
                });
                if (broken)
                {
                    // Broken mode skips the leading btnBack_map step.
                    steps.RemoveAt(0);
                }
                break;
            case 12:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0,"AvgBox_map|AVG", "902,906"
                    ,delegate
                    {
                        DosaveForSoftGuide(1400);
                    })
                });
                if (broken)
                {
                    steps.Insert(0, new GuideStep(0, "Quest", string.Empty));
                }
                break;
            case 11:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "AvgBox|AVG", "960,966"
                        ,delegate
                        {
                        }
                    ),
                    new GuideStep(0, "Pub", string.Empty,delegate
                    {
                        DosaveForSoftGuide(1200);
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10259"),UIAnchor.Side.Center,false,true);
                        }
                    ),
                    new GuideStep(0, "101", string.Empty,delegate
                    {
                       DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10260"),UIAnchor.Side.Bottom,false,true);
                        }
                    ),
                });
                if (broken)
                {
                    // Broken mode skips the leading btnBack_map step.
                    steps.RemoveAt(0);
                }
                break;
        }
        // When broken and already in Main, the queue waits for a Guide_Ended naming Main, then
        // reloads Main, pauses and retries the front step.
        if (Application.loadedLevelName == "Main" && broken)
        {
            Action<object[]> cbk = null;
            cbk = (args) =>
            {
                if (args == null) return;
                if (args.Length == 0) return;
                string levelName = args[0].ToString();
                if (string.IsNullOrEmpty(levelName)) return;
                if (levelName != "Main") return;
                Debug.Log("======" + steps.Count + "level:" + level);
                Application.LoadLevel("Main");
                paused = true;
                tryToContinue();
                EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, cbk);
            };
            EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, cbk);
        }
        else
        {
            Debug.Log("======" + steps.Count + "level:" + level);
            // Otherwise the first queued step is tried at once.
            paused = true;
            tryToContinue();
        }
    }
    public void start()
    {
        // Unpausing disables the colliders first; playStep then enables the target's through
        // Guider.marked.
        paused = false;
        if (steps.Count > 0)
        {
            playStep(steps[0]);
        }
    }
    public void tryToContinue()
    {
        // Acts only while paused: a shown step has cleared paused, so repeated calls, such as one
        // per Guider.Start, do not play it again.
        if (paused == true && steps != null && steps.Count > 0)
        {
            playStep(steps[0]);
        }
    }
    public void finishProcessControl(Guider control)
    {
        if (steps == null) return;
        if (steps.Count == 0) return;
        GuideStep current = steps[0];
        // onFinish runs before the step is removed and the next played, so it can tear down the
        // popup or store a checkpoint first; control is null when an event callback, not a tap,
        // finishes the step.
        if (current.onFinish != null)
        {
            current.onFinish(control == null ? null : control.gameObject);
        }
        steps.RemoveAt(0);
        if (steps.Count > 0)
        {
            playStep(steps[0]);
        }
        else
        {
            // An emptied queue ends the guide.
            terminate();
        }
    }
    public void playStep(GuideStep step)
    {
        // Only Guiders under UI Root are searched; inactive ones are skipped below.
        Guider[] guiders = GameObject.Find("UI Root").GetComponentsInChildren<Guider>();
        GameObject act = null;
        // A control-less step waits for its own callback; pausing re-enables colliders until then.
        if (step.control == null)
        {
            paused = true;
            return;
        }
        bool hided = false;
        foreach (Guider guider in guiders)
        {
            if (!guider.gameObject.activeInHierarchy)
            {
                continue;
            }
            // A match is an exact name or, when control has a comma, any Guider whose name occurs
            // in it.
            if (guider.name == step.control || (step.control.Contains(",") && step.control.Contains(guider.name)))
            {
                act = guider.gameObject;
                break;
            }
            else if (step.control.Contains("|"))
            {
                // "Name|Avg" (any case of avg) starts a dialogue at the Guider named Name with the
                // comma-split words: "9,18" gives "9" and "18".
                var arr = step.control.Split('|');
                var name = arr[0];
                if (arr[1].ToLower() == "avg" && guider.name == name)
                {
                    act = guider.gameObject;
                    hided = true;
                    break;
                }
            }
        }
        if (hided)
        {
            paused = false;
            var args = step.words.Split(',');
            // With a dialogue already open none is added, but onStart still runs and the step
            // keeps waiting.
            if (GameObject.FindObjectOfType<AVGManager>() == null)
            {
                GameObject avg = Util.AddAvg(act.transform.parent.gameObject);

                if (avg != null)
                {
                    avg.GetComponent<AVGManager>().InitAvg(args);
                    // When the dialogue ends, a running battle resumes with Guide_Battle_Pause
                    // unregistered without a callback, the step finishes and the dialogue object
                    // is destroyed.
                    avg.GetComponent<AVGManager>().OnEnd += delegate
                    {
                        if (BattleSceneController.Instance != null)
                        {
                            BattleSceneController.Instance.resume();
                            EventMgr.Ins.UnRegistEvent(EvtType.Guide_Battle_Pause);
                        }
                        Instance.finishProcessControl(null);
                        GameObject.Destroy(avg);
                    };
                    foreach (UIAnchor each in avg.GetComponentsInChildren<UIAnchor>())
                    {
                        each.enabled = true;
                    }
                }
            }

            if (step.onStart != null)
            {
                step.onStart(null);
            }
            return;
        }
        if (act != null)
        {
            // Must precede marking: unpausing disables the colliders, then Guider.marked enables
            // only the target's.
            paused = false;

            Guider guider = act.GetComponent<Guider>();
            if (guider == null)
            {
                guider = act.AddComponent<Guider>();

                paused = true;
                return;
            }
            else if (step.targetIsButton)
            {
                UIButton button = guider.gameObject.GetComponent<UIButton>();
                // A button with onClick delegates gets one more, otherwise the generic click
                // listener is used; each play adds another handler, but controlTapped only
                // advances while marked.
                if (button != null && button.onClick != null && button.onClick.Count > 0)
                {
                    button.onClick.Add(new EventDelegate(
                        delegate()
                        {
                            guider.controlTapped();
                        }
                    ));
                }
                else
                {
                    UIEventListener.Get(guider.gameObject).onClick += delegate (GameObject obj) {
                        guider.controlTapped();
                    };
                }
                guider.marked = true;
            }
            else
            {
                var upperGo = new GameObject();
                upperGo.AddComponent(typeof(Guider));//boxGuider
                var boxGuider = upperGo.GetComponent(typeof(Guider)) as Guider;
                UIEventListener.Get(boxGuider.gameObject).onClick += delegate (GameObject obj) {
                    boxGuider.controlTapped();
                };
            }
            // onStart runs after marking, so a popup added there lands on an already highlighted
            // target.
            if (step.onStart != null)
            {
                step.onStart(act);
            }
        }
        else
        {
            // Target not on screen yet: stay paused until a Guider.Start or another caller
            // retries.
            paused = true;
        }
    }

    public bool colliderState
    {
        get {
            return _colliderState;
        }
        set {
            // Without an object named UI Root nothing is switched.
            if(GameObject.Find("UI Root")==null)
            {
                Debug.Log("场景根节点改一下名字：UI Root");
                return;
            }
            // Each BoxCollider Util.GetAllTransform reports under UI Root takes the new state;
            // when enabling, its drag scrolling comes back too.
            Util.GetAllTransform<BoxCollider>(GameObject.Find("UI Root").transform, delegate(BoxCollider box)
                {
                    if (box != null)
                    {
                        box.enabled = value;
                        if(value)
                        {
                            var drag = box.GetComponent<UIDragScrollView>();
                            if(drag!=null)
                            {
                                drag.enabled = true;
                            }
                        }
                    }
                }
            );
        }
    }

    private bool _colliderState = true;
    /// <summary>
    /// Re-enables colliders and raises Guide_Terminate.
    /// </summary>
    void terminate()
    {
        Debug.Log("teminate?");
        paused = true;
        EventMgr.Ins.DoEvent(EvtType.Guide_Terminate);
    }

    /// <summary>
    /// Drops the front step without running its onFinish, then retries the next.
    /// </summary>
    public void PopStep()
    {
        Debug.Log("remove 0");
        if (steps.Count == 0) return;
        steps.RemoveAt(0);
        tryToContinue();

    }
    public void checkCondition(bool broken = false)
    {
        var player = PlayerData.Instance;
        // Both checks may pass, but RunConditionStep refuses while steps are queued, so EquipOne
        // starts only if RankItem queued nothing.
        if (player.DidTuituUnload(new List<int> { 5, 2, 2,}))
        {
            Instance.RunConditionStep(GuideType.RankItem,broken);
        }
        if (player.DidTuituUnload(new List<int> { 3, 3, 2,}))
        {
            Instance.RunConditionStep(GuideType.EquipOne,broken);
        }
    }
    /// <summary>
    /// Returns false without queuing when another guide is running or GuideChecker already holds a
    /// value above 0 for this type; otherwise clears other overlays, queues the steps and returns
    /// true.
    /// </summary>
    public bool RunConditionStep(GuideType condition, bool broken = false)
    {
        // A running guide is nudged instead: its front step is retried and colliders in an open
        // dialogue are re-enabled.
        if (steps.Count != 0)
        {
            Debug.Log("other steps running");
            paused = true;
            tryToContinue();

            var avg = GameObject.FindObjectOfType<AVGManager>();
            if (avg != null)
            {
                var bs = avg.transform.GetComponentsInChildren<BoxCollider>();
                Array.ForEach(bs, delegate(BoxCollider b)
                {
                    b.enabled = true;
                });
            }
            return false;
        }

        if (HelixSingleton<GuideChecker>.Instance.Get(condition) > 0)
        {
            return false;
        }

        // LevelupAnimation, NoticeWeb and HldMain objects are destroyed before the guide starts.
        var avgManager = GameObject.FindObjectOfType<LevelupAnimation>();
        if (avgManager != null)
        {
            GameObject.Destroy(avgManager.gameObject);
        }
        var notice = GameObject.FindObjectOfType<NoticeWeb>();
        if (notice != null)
        {
            GameObject.Destroy(notice.gameObject);
        }
        var guard = GameObject.FindObjectOfType<HldMain>();
        if (guard != null)
        {
            GameObject.Destroy(guard.gameObject);
        }
        steps = new List<GuideStep>();
        switch (condition)
        {
            case GuideType.PVP:
                {
                    steps.Add(new GuideStep(0, "btn_2", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10219"), UIAnchor.Side.Center, false);
                        }
                    ));
                    steps.Add(new GuideStep(0, "BlackBtn", string.Empty, delegate
                    {
                        DestroyPopup();
                    }
                        , delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10220"), UIAnchor.Side.Bottom, true);
                        }
                    ));
                    // Saved as soon as the steps are queued, not when they end; on a 0 reply
                    // GuideListener also writes 1 to guide_key_step.
                    DosaveForSoftGuide(1, condition);
                    break;
                }
            case GuideType.RankUp:
                steps.Add(new GuideStep(0, "btnRankup", string.Empty, delegate
                {
                    DestroyPopup();
                }
                    , delegate(GameObject obj)
                    {
                        AddPopup(obj, StrUtil.GetText("str_10221"), UIAnchor.Side.Center, false);
                    }
                ));
                steps.Add(new GuideStep(0, "AvgBox_rank|Avg","879,881"));
                DosaveForSoftGuide(1, condition);
                break;
            case GuideType.RankItem:
                steps.Add(new GuideStep(0, "btnBack_map", string.Empty));
                steps.Add(new GuideStep(0, "card", string.Empty, delegate
                {
                    go30501();
                }));

                steps.Add(createWaitStep(1 , 0));
                steps.Add(new GuideStep(0, "5", string.Empty));
                steps.Add(new GuideStep(0, "0", string.Empty));
                
                steps.Add(new GuideStep(0, "btn", string.Empty, delegate{}));
                DosaveForSoftGuide(1,condition);
                if (broken)
                {
                    // Broken mode starts at card.
                    steps.RemoveAt(0);
                }
                break;
            case GuideType.EquipOne:
                steps.AddRange(new List<GuideStep>{
                   new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "card", string.Empty, delegate
                    {
                        go30501();
                    }),
                    new GuideStep(0, "1", string.Empty,delegate
                    {
                       DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10215"),UIAnchor.Side.Center, true,true);
                        }
                    ),
                    new GuideStep(0, "eqp1", string.Empty, delegate
                    {
                    }),
                    new GuideStep(0, "Button", string.Empty),
                    new GuideStep(0, "btn0", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10216"),UIAnchor.Side.Bottom, false , true);
                        }
                    ),
                    new GuideStep(0, "btn", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10217"),UIAnchor.Side.Center, false);
                        }
                    ),
                });
                DosaveForSoftGuide(1, condition);
                if (broken)
                {
                    steps.RemoveAt(0);
                }
                break;
            case GuideType.PhoneBind:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "4", string.Empty, delegate
                    {
                        // This type is saved only when its single step finishes.
                        DosaveForSoftGuide(1 , condition);
                    })
                    });
                break;
            case GuideType.PveEquip:
                //到冒险页面
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "AvgBox_map|AVG", "892,896", delegate
                    {
                        // Saved when the first dialogue step ends; step 2 then waits for any
                        // Guide_Ended while it is first.
                        DosaveForSoftGuide(1 , condition);
                    }),
                    new GuideStep(0, "tab3", string.Empty),
                    new GuideStep(2, new GuideStep.Init(delegate
                    {
                        Action<object[]> callback = null;
                        callback = (param) =>
                        {
                            if (currentContinueId != 2) return;
                            finishProcessControl(null);
                            EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
                        };
                        EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
                    })),
                    new GuideStep(0, "node", string.Empty),
                    new GuideStep(0, "btn_2", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10645"),UIAnchor.Side.Center , false , true);
                        }
                    ),
                });
                break;
            case GuideType.PveRank:
                //到冒险页面
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "AvgBox_map|AVG", "869,871", delegate
                    {
                        DosaveForSoftGuide(1 , condition);
                    }),
                    new GuideStep(0, "tab2", string.Empty),
                    createWaitStep(1,0),
                    new GuideStep(0, "node", string.Empty),
                    new GuideStep(0, "btn_2", string.Empty,delegate
                    {
                    }),
                });
                break;
            case GuideType.Sula2:
                steps.AddRange(new List<GuideStep>{
                     new GuideStep(0, "1", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("很好，我们成功攻占了一个据点，现在需要进行驻扎，获取胜利果实！"),UIAnchor.Side.Bottom,false);
                        }
                    ),
                    new GuideStep(0, "btn2", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("点击替换，选择一名角色，嗯，尽量选择星级和等级比较高的角色，因为这样我们可以获得更多的收益。"),UIAnchor.Side.Center,false);
                        }
                    ),
                    new GuideStep(1,new GuideStep.Init(delegate
                    {
                        Action<object[]> callback = null;
                        callback = (param) =>
                        {
                            if (currentContinueId != 1) return;
                            if (param.Length == 0) return;
                            if ((bool)param[0])
                            {
                                steps.Add(new GuideStep(0, "btn1", string.Empty,delegate
                                {
                                    DestroyPopup();
                                }
                                    ,delegate(GameObject obj)
                                    {
                                        AddPopup(obj, StrUtil.GetText("等到驻扎结束后，我们就可以获得收益了，记得要来领取！"),UIAnchor.Side.Center,false);
                                    }
                                ));
                            }
                            finishProcessControl(null);
                            EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
                        };
                        EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
                    })),
                });
                DosaveForSoftGuide(1, condition);
                break;
            case GuideType.Sula:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btnBack_map", string.Empty),
                     new GuideStep(0, "AvgBox|AVG", "941,945" ,delegate
                    {
                    }),
                    new GuideStep(0, "sula", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("苏拉边境开放了，快去冒险吧。"),UIAnchor.Side.Center,false);
                        }
                    ),
                    new GuideStep(0, "sula1", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10646"),UIAnchor.Side.Bottom,true,true);
                        }
                    ),
                    new GuideStep(0, "sula2", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10647"),UIAnchor.Side.Center,true);
                        }
                    ),
                    new GuideStep(0, "sula3", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10648"),UIAnchor.Side.Center,true);
                        }
                    ),
                    new GuideStep(0, "1", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10649"),UIAnchor.Side.Bottom,false,true);
                        }
                    ),
                });
                if (broken)
                {
                    steps.RemoveAt(0);
                }
                DosaveForSoftGuide(1, condition);
                break;
            case GuideType.Tower1:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0,"AvgBox|AVG", "949,956"
                        ,delegate
                        {
                        }),

                    new GuideStep(0, "tower", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("顶尖之塔开放了，快去看看吧。"),UIAnchor.Side.Center,false);
                       }
                   ),
                   new GuideStep(0, "btn_1", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           // With customFinish and no full tap, a tap on the target itself calls
                           // controlTapped.
                           AddPopup(obj, StrUtil.GetText("顶尖之塔可以持续为警备队产出材料，不过在此之前，先要设置一套防守方案。"),UIAnchor.Side.Center,false,false,delegate(Guider guider)
                           {
                               guider.controlTapped();
                           });
                       }
                   ),
                   new GuideStep(0, "num", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("我们必须设置满藏宝点才可以产出材料。"),UIAnchor.Side.Bottom,true,true,delegate(Guider guider)
                           {
                               guider.controlTapped();
                           });
                       }
                   ),
                   new GuideStep(0, "box1", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("打起精神来，开始干吧。"),UIAnchor.Side.Bottom,false,false,delegate(Guider guider)
                           {
                               guider.controlTapped();
                           });
                       }
                   ),
                   new GuideStep(0, "box2", string.Empty),
                   new GuideStep(0, "box3", string.Empty),
                   new GuideStep(0, "box4", string.Empty),
                   new GuideStep(0, "4", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("此外，我们还需要设置人员防守，以防入侵者抢夺我们的资源。"),UIAnchor.Side.Bottom,false,false,delegate(Guider guider)
                           {
                               guider.controlTapped();
                           });
                       }
                   ),
                   new GuideStep(1,new GuideStep.Init(delegate
                   {
                       // A true first argument on Guide_Ended appends five guider_line tips and
                       // btn_2, played after this step; false leaves nothing after it and the
                       // guide terminates.
                       Action<object[]> callback = null;
                       callback = (param) =>
                       {
                           if (currentContinueId != 1) return;
                           if (param.Length == 0) return;
                           if ((bool)param[0])
                           {
                               // definite is the live steps list, not a copy.
                               var definite = steps;
                               definite.AddRange( new List<GuideStep>{
                                    new GuideStep(0, "guider_line1", string.Empty,delegate
                                    {
                                        DestroyPopup();
                                    }
                                        ,delegate(GameObject obj)
                                        {
                                            AddPopup(obj, StrUtil.GetText("这里代表着可以布防的人员数量，布防结束后，每一个亮起的绿点代表一名正在驻守的角色。"),UIAnchor.Side.Bottom,true);
                                        }
                                    ),
                                    new GuideStep(0, "guider_line2", string.Empty,delegate
                                    {
                                        DestroyPopup();
                                    }
                                        ,delegate(GameObject obj)
                                        {
                                            AddPopup(obj, StrUtil.GetText("这样就可以了，不过等尖塔升级后，记得要重新布防。"),UIAnchor.Side.Center,false);
                                        }
                                    ),
                                    new GuideStep(0, "guider_line3", string.Empty,delegate
                                    {
                                        DestroyPopup();
                                    }
                                        ,delegate(GameObject obj)
                                        {
                                            AddPopup(obj, StrUtil.GetText("如果遇到入侵，敌人会从入口进入并沿着守卫点之间箭头路线寻找宝箱。"),UIAnchor.Side.Center,false);
                                        }
                                    ),
                                    new GuideStep(0, "guider_line4", string.Empty,delegate
                                    {
                                        DestroyPopup();
                                    }
                                        ,delegate(GameObject obj)
                                        {
                                            AddPopup(obj, StrUtil.GetText("在敌人可能行进的路线设置强力队员防守是很必要的。"),UIAnchor.Side.Center,false);
                                        }
                                    ),
                                    new GuideStep(0, "guider_line5", string.Empty,delegate
                                     {
                                         DestroyPopup();
                                     }
                                         ,delegate(GameObject obj)
                                         {
                                               AddPopup(obj, StrUtil.GetText("如果敌人在到达出口之前全军覆没，那么他们什么都抢不走！"),UIAnchor.Side.Center,false);
                                         }
                                     ),
                                    new GuideStep(0, "btn_2", string.Empty),
                               });
                           }
                           finishProcessControl(null);
                           EventMgr.Ins.UnRegistEvent(EvtType.Guide_Ended, callback);
                       };
                       EventMgr.Ins.RegistEvent(EvtType.Guide_Ended, callback);
                   })),
                });
                if (broken)
                {
                    steps.RemoveAt(0);
                }
                DosaveForSoftGuide(1, condition);
                break;
            case GuideType.Tower2:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btn", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           // pic 2 selects the second portrait.
                           AddPopup(obj, StrUtil.GetText("对了，阿伦喵，我们可以有办法更快获得材料哟~"),UIAnchor.Side.Center,false,false,null,2);
                       }
                   ),
                    new GuideStep(0, "guider_tower2_1", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("这里都是别人的尖塔喵~连储备量都可以看见哟。"),UIAnchor.Side.Bottom,false,false,null,2);
                       }
                   ),
                   new GuideStep(0, "guider_tower2_2", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("点击挑战就可以去偷他们的资源咯。"),UIAnchor.Side.Center,false, false ,null, 2);
                       }
                   ),
                   new GuideStep(0, "guider_tower2_3", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("如果不满意，还可以点击搜索更换一批尖塔呢。"),UIAnchor.Side.Center,false, false ,null, 2);
                       }
                   ),
                });
                DosaveForSoftGuide(1, condition);
                break;
            case GuideType.Tower3:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btn_2", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("现在，我们去看一看材料的产出情况吧。"),UIAnchor.Side.Center,false,false,delegate(Guider guider)
                           {
                               guider.controlTapped();
                           });
                       }
                   ),
                   new GuideStep(0, "guider_tower3_1", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("这里可以看到目前材料的产出情况，记得在存量满之前收取。"),UIAnchor.Side.Bottom,true);
                       }
                   ),
                   new GuideStep(0, "guider_tower3_2", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("升级尖塔可以提供更高的产量和存量。"),UIAnchor.Side.Bottom,true);
                       }
                   ),
                   new GuideStep(0, "guider_tower3_3", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("点击收取可以收取当前产出的材料资源。"),UIAnchor.Side.Center,true);
                       }
                   ),
                   new GuideStep(0, "btn_tech", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("此外，作为一个魔力汇聚的高塔，这里有很多科技可以升级。"),UIAnchor.Side.Center,false,false,delegate(Guider guider)
                           {
                               guider.controlTapped();
                           });
                       }
                   ),
                   new GuideStep(0, "guider_tower3_4", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("只有未收取的材料才可以升级科技。"),UIAnchor.Side.Bottom,true);
                       }
                   ),

                   new GuideStep(0, "1", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("点击亮起的科技，可以查看该项科技的详细状态。"),UIAnchor.Side.Center,false,false,delegate(Guider guider)
                           {
                               guider.controlTapped();
                           });
                       }
                   ),
                   new GuideStep(0, "guider_tower3_5", string.Empty,delegate
                   {
                       DestroyPopup();
                   }
                       ,delegate(GameObject obj)
                       {
                           AddPopup(obj, StrUtil.GetText("当低级科技达到满级就可以解锁更高级科技。"),UIAnchor.Side.Bottom,true);
                       }
                   ),
                   new GuideStep(0, "btnBack", string.Empty),
                });
                DosaveForSoftGuide(1, condition);
                break;
            case GuideType.Adv:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "AvgBox_map|AVG", "908,911"),
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "Risk", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10218"),UIAnchor.Side.Bottom,false,true);
                        }
                    ),
                });
                if(broken)
                {
                    // Broken mode swaps AvgBox_map and btnBack_map for one AvgBox|Avg step with
                    // 908,911.
                    steps.RemoveRange(0,2);
                    steps.Insert(0, new GuideStep(0, "AvgBox|Avg", "908,911"));
                }
                DosaveForSoftGuide(1 , condition);
                break;
            case GuideType.CardPick1:
                var controlNames = "970,974";
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "AvgBox_map|AVG", controlNames),
                    new GuideStep(0, "btnBack_map", string.Empty),
                    new GuideStep(0, "bar", string.Empty, delegate
                    {
                    }
                    ,delegate
                    {
                        // isSecondPick10 is set when the bar step is shown, not when it ends.
                        Debug.Log("set 10pick true----------");
                        isSecondPick10 = true;
                    }),
                    });
                if (broken)
                {
                    steps.RemoveRange(0, 2);
                    steps.Insert(0, new GuideStep(0, "AvgBox|Avg", controlNames));
                }
                DosaveForSoftGuide(1, condition);
                break;
            case GuideType.FriendSupport:
                steps.AddRange(new List<GuideStep>{
                    new GuideStep(0, "btn_4", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10693"),UIAnchor.Side.Center,false,true);
                        }
                    ),
                    new GuideStep(0, "Toggle_2", string.Empty,delegate
                    {
                        DestroyPopup();
                    }
                        ,delegate(GameObject obj)
                        {
                            AddPopup(obj, StrUtil.GetText("str_10694"),UIAnchor.Side.Bottom,false,true);
                        }
                    ),
                });
                DosaveForSoftGuide(1 , condition);
                break;
        }
        // Pause, then play the first queued step if its target is on screen.
        paused = true;
        tryToContinue();
        return true;
    }
}
