/*
 * Drives a gem screen with two halves, selected by the current property. The exploration half
 * (Explore prefab) lists unlockable team slots, chapter stages and a formation picker, and sends
 * teams of hero bonds on timed tasks. The equipment half (Fusion prefab) merges three identical
 * gems into the next tier and equips or removes gems in three slots per hero. State for the first
 * half comes from one GemOpenplay response in gem_open, which later server replies overwrite in
 * part or in full. ReloadBonds rebuilds bonds from it before the formation and award views read
 * them. The setter of current shows and hides the views, and OnBack walks back through the same
 * states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using CommandDataObjects;
using Spine.Unity;
using Spine;

public class GemPanel : MonoBehaviour {

    /// <summary>
    /// Chapter configs sorted by id, filled once the open response arrives; ChapterNames and
    /// createPage read this list, so neither works before OnOpen succeeds.
    /// </summary>
    public static List<GemChapter> chapters;

    public static List<GemStage> stages;

    private List<GemStage> stagePage { get; set; }

    /// <summary>
    /// Backing value of the current property; OnBack writes it directly in one branch so the view
    /// switching in the setter is skipped.
    /// </summary>
    private Panel _current { get; set; }



    /// <summary>
    /// Gem category taken from the numeric name of the selected package toggle; InitGemWrap keeps
    /// only inventory gems whose ex_type equals it.
    /// </summary>
    private int GemTag { get; set; }

    /// <summary>
    /// Slot number (1 to 3) being edited in the set view; it is sent as set_type when a gem is
    /// equipped.
    /// </summary>
    private int SlotTag { get; set; }

    /// <summary>
    /// Hero class taken from the numeric name of the selected class toggle; InitHeroWrap keeps only
    /// cards of this classId.
    /// </summary>
    private int CardTag { get; set; }

    /// <summary>
    /// Gem config already sitting in the slot being edited, or null when the slot is empty; it is
    /// used to block re-equipping the same gem and to return the replaced gem to the inventory.
    /// </summary>
    private Gem fromGem { get; set; }


    /// <summary>
    /// Inventory gems of the current GemTag, highest level first; the gem grid and the selection
    /// logic index into this list.
    /// </summary>
    private List<InventoryItem> gems { get; set; }

    /// <summary>
    /// Cards of the selected class, in the order shown in the hero grid; the arrows in the middle
    /// view step through this list.
    /// </summary>
    private List<HeroCard> cards { get; set; }

    /// <summary>
    /// Hero whose gem slots are shown; many gem actions return early while it is null.
    /// </summary>
    private HeroCard currentCard { get; set; }

    private InventoryItem _currentGem { get; set; }

    /// <summary>
    /// Gem last drawn on the right side; Update compares it with currentGem, and setting it to null
    /// makes the next frame redraw.
    /// </summary>
    private InventoryItem lastGem { get; set; }



    /// <summary>
    /// Selection flag per card typeId for the hero grid; ClearCardSelect rebuilds it from the card
    /// list every time.
    /// </summary>
    private Dictionary<int, bool> cardSelects = new Dictionary<int, bool>();

    /// <summary>
    /// Whole exploration state from the server (teams, tasks, stages, actives, bond usage); null
    /// until OnOpen succeeds, and most exploration methods return early while it is null.
    /// </summary>
    private GemOpenplayResponce gem_open { get; set; }



    /// <summary>
    /// Task chosen in the stage list; curStage and curBossStage read its configs, and the fight
    /// request uses its active entry.
    /// </summary>
    private GemTaskOne curTask { get; set; }

    /// <summary>
    /// Root of the entry menu holding the three buttons bound in OnEntry.
    /// </summary>
    public Transform All;

    /// <summary>
    /// Complete hero bonds the player owns, rebuilt by ReloadBonds; OnFormation reorders this same
    /// list for display.
    /// </summary>
    private List<GemBond> bonds = new List<GemBond>();

    /// <summary>
    /// Rows of the stage list for the chapter built by createPage, with activity tasks inserted
    /// first.
    /// </summary>
    private List<GemTaskOne> tasks = new List<GemTaskOne>();

    /// <summary>
    /// Bonds picked for the next dispatch; the first entry is the captain bond that sets the size
    /// limit.
    /// </summary>
    private List<GemBond> team = new List<GemBond>();

    /// <summary>
    /// Team slot whose "use" button was pressed; its teamid goes into the fight request.
    /// </summary>
    private CommandDataObjects.GemTeam curTeam;

    /// <summary>
    /// True when the ready view targets the boss stage instead of the normal stage.
    /// </summary>
    private bool boss_status = false;


    /// <summary>
    /// Localized name of the last chapter loaded, used to restore the menu when a locked chapter is
    /// picked.
    /// </summary>
    private string LastChapter = string.Empty;


    public GemPanel()
    {
    }

    /// <summary>
    /// Shows the entry menu, then ticks once per second from the start to count rest cooldowns down
    /// locally.
    /// </summary>
    void Start()
    {
        OnEntry();
        InvokeRepeating("tick", 0, 1);
    }

    /// <summary>
    /// Lowers each bond's resume_cd by one per second so the rest state in ReloadBonds and
    /// OnFormation stays close to the server between replies; it stops at zero and does nothing
    /// before the first open response.
    /// </summary>
    void tick()
    {
        Debug.Log("t");
        if (gem_open == null) return;
        gem_open.use_bond_list.ForEach(o =>
        {
            if (o.resume_cd > 0) o.resume_cd--;
        });
    }

    /// <summary>
    /// Clearing lastGem makes Update redraw the right-hand gem view the next time the panel is
    /// shown.
    /// </summary>
    void OnDisable()
    {
        lastGem = null;
    }

    /// <summary>
    /// Requests the open data only the first time; after that it just rebuilds bonds from the data
    /// already held, and ReloadBonds returns on its own while the data is missing.
    /// </summary>
    void OnEnable()
    {
        if (gem_open == null)
        {
            StartCoroutine(OnOpen());
        }
        ReloadBonds();
    }

    /// <summary>
    /// Fetches the exploration state once; on success it stores the response, builds the chapter
    /// list, rebuilds bonds and redraws the slot view if that view is already on screen.
    /// </summary>
    IEnumerator OnOpen()
    {
        yield return StartCoroutine(ServerCommand.create(Command.GemOpenplay, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<GemOpenplayResponce>((code, obj) =>
        {
            if (code != 0) return;
            gem_open = obj;
            // Called with 0 before reading GemChapter.items, so the chapter table is filled before
            // the sorted list is built from it.
            GemChapter.create(0);
            chapters = GemChapter.items.Values.OrderBy(o => o.id).ToList();
            ReloadBonds();
            // The Find check runs first, so the Main getter, which would instantiate the Explore
            // prefab, is only reached when the prefab already exists.
            if (transform.Find("Explore") != null && Main.gameObject.activeInHierarchy)
            {
                OnMain();
            }
        }));
    }

    /// <summary>
    /// Groups the owned cards into complete bonds and copies each bond's work or rest status from
    /// the server list.
    /// </summary>
    void ReloadBonds()
    {
        if (gem_open == null) return;
        bonds = new List<GemBond>();
        // Strongest cards come first, so each bond is built from its highest-colour and
        // highest-ability member; ties fall back to typeId.
        List<HeroCard> colorResult = PlayerData.Instance.originCards.OrderByDescending(o => o.color).ThenByDescending(o => o.ability).ThenBy(o => o.typeId).ToList();
        Debug.Log(string.Empty);
        colorResult.ForEach(o =>
        {
            // A card whose typeId already occurs in an earlier bond's tag text is skipped, so each
            // bond is added only once.
            GemBond find = bonds.Find(oo => oo.bondTag.Contains(o.typeId.ToString()));
            if (find == null)
            {
                List<HeroCard> members = new List<HeroCard>();
                members.Add(o);
                members.AddRange(o.bondedCards);

                // Only complete bonds are kept: the card must hold as many bonded cards as its
                // base card's bond list has entries; partial bonds never appear.
                if (o.bondedCards.Count == o.baseCard.bond.Count)
                {
                    GemBond gembond = new GemBond(members, false);
                    GemUseBond gemuse = gem_open.use_bond_list.Find(l => gembond.Contain(l.heroid));
                    if (gemuse != null)
                    {
                        gembond.status = gemuse.status;
                        // A status of 2 or more with its cooldown at zero means the rest is over,
                        // so the bond is treated as free (status 0).
                        if (gemuse.status >= 2)
                        {
                            if (gemuse.resume_cd == 0)
                            {
                                gembond.status = 0;
                            }
                        }
                    }
                    bonds.Add(gembond);
                }
            }
        });
    }

    /// <summary>
    /// Shows team slots 1 to max_team_num; slot objects are found by their number as name, and each
    /// is shown only if the server has a team with that id.
    /// </summary>
    void OnMain() {
        if (gem_open == null) return;
        current = Panel.Main;
        UIGrid table = Main.Find("Main/slots").GetComponent<UIGrid>();
        int max = Data.GemConst.create("max_team_num").value;
        for(int i = 1; i<= max; i++)
        {
            Transform slot = table.transform.Find(string.Empty+i);
            if (slot == null)continue;
            CommandDataObjects.GemTeam find = gem_open.teams.Find(o => o.teamid == i);
            Util.SetActiveSafe(slot, find != null);
            if (find!=null)UpdateSlot(slot, find);
        }
        table.repositionNow = true;
    }

     /// <summary>
     /// Unlocks a team slot with gold (type 1) or jewels (type 2), after a local player-level check
     /// against the slot's unlock1_lv; on success the teams list is replaced and the slot view
     /// redrawn.
     /// </summary>
     void UnlockTeam(int type, int id)
    {
        if (gem_open == null) return;
        GemConst unlockTeam = Data.GemConst.create("team_" + id);
        if (unlockTeam != null && PlayerData.Instance.level < unlockTeam.unlock1_lv)
        {
            Util.Tip(StrUtil.GetText("str_10001", unlockTeam.unlock1_lv));
            return;
        }
        ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.GemUnlockteam, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue("type", type).addPostValue("teamid", id)
            .send<GemUnlockteamResponce>((code, obj) =>
            {
                // On failure only the slot view state is restored; the popup was already closed by
                // the button that called this.
                if (code != 0)
                {
                    current = Panel.Main;
                    return;
                }
                gem_open.teams = obj.teams;
                OnMain();
            }));
    }

    /// <summary>
    /// Yields once, then starts a per-second countdown on node with count steps; both callbacks are
    /// skipped once this panel object no longer exists.
    /// </summary>
    IEnumerator MyInvoker(Transform node, int count, System.Action<int> step, System.Action ended)
    {
        yield return new WaitForSeconds(0.0f);
        Util.CreateInvoker(count, (n) =>
        {
            if (!Util.GoExist(this)) return;
            if (step != null) step(n);
        }, () =>
        {
            if (!Util.GoExist(this)) return;
            if (ended != null) ended();
        }, node.gameObject);
    }

    /// <summary>
    /// Buys an instant finish: kind 1 for a team task (id is a teamid), kind 2 for a bond's rest
    /// (id is a heroid). On success five lists of gem_open are replaced from the reply; kind 1
    /// redraws the slots, while kind 2 leaves the caller's ended callback to refresh its own view.
    /// </summary>
    void speedup(int kind,int id,System.Action ended = null)
    {
        StartCoroutine(ServerCommand.create(Command.GemSpeedup, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue("kind",kind)
            .addPostValue("id", id)
            .send<GemSpeedupResponce>((code, obj) =>
            {
                if (code != 0) return;
                gem_open.actives = obj.actives;
                gem_open.tasks = obj.tasks;
                gem_open.stages = obj.stages;
                gem_open.use_bond_list = obj.use_bond_list;
                gem_open.teams = obj.teams;
                if (kind == 1)
                {
                    OnMain();
                }
                else
                {
                    if (ended != null) ended();
                }
            }));
    }

    /// <summary>
    /// Draws one team slot from its team status and its task status and binds all of its buttons.
    /// Team status 0 shows the add (unlock) button and 1 shows the use button. With a task, task
    /// status 1 shows the working countdown and 2 shows the boss (reward) button.
    /// </summary>
    void UpdateSlot(Transform slot, CommandDataObjects.GemTeam gteam)
    {
        GemTask find = gem_open.tasks.Find(o => o.taskid == gteam.taskid);
        // Earlier countdowns under this slot are destroyed first, so repeated redraws do not stack
        // timers that write to the same labels.
        var invokers = slot.GetComponentsInChildren<Invoker>();
        foreach(var invoker in invokers) DestroyObject(invoker);
        Transform slot_use = slot.Find("btn_1");
        Transform working = slot.Find("btn_2");
        Transform boss = slot.Find("btn_3");
        Transform add = slot.Find("slot_add");
        Util.SetActiveSafe(add, gteam.status == 0);
        if (find == null)
        {
            Util.SetActiveSafe(slot_use, gteam.status == 1);
            Util.SetActiveSafe(working, gteam.status == 2);
            Util.SetActiveSafe(boss, false);
        }
        else
        {
            Util.SetActiveSafe(slot_use,gteam.status == 1);
            Util.SetActiveSafe(working, find.status == 1);
            Util.SetActiveSafe(boss, find.status == 2);
        }
        
        // The countdown runs only while the team is working and its task is known; it starts from
        // the server's left_cd.
        if (gteam.status == 2 && find != null)
        {
            StartCoroutine(MyInvoker(working, find.left_cd, count =>
            {
                if (!working.gameObject.activeInHierarchy) return;

                int lv = 1;
                var name = string.Empty;
                // Builds the stage key from chapter_stage and the player's level for that stage,
                // for example "2_3" at level 4 gives "2_3_4_1"; with no stage record the level
                // stays 1, and the name stays empty unless chapter_stage contains an underscore.
                var sinf = gem_open.stages.Find(o => o.chapter_stage == find.chapter_stage);
                if (sinf != null)
                {
                    name = sinf.chapter_stage;
                    lv = sinf.lv;
                }
                else if (find.chapter_stage.Contains("_"))
                {
                    name = find.chapter_stage;
                }

                GemStage stage = GemStage.create(name + "_" + lv + "_1");
                if (stage != null)
                {
                    Util.Text<string>(working.Find("time"), TimeManager.Second2HHMMSS(count));
                    // The fill uses left_cd before it is set to the new count, so it trails the
                    // label by one tick; with stage.time 600 and left_cd 300 the bar shows 0.5.
                    float per = 1f * find.left_cd / stage.time;
                    find.left_cd = count;
                    working.Find("cd").GetComponent<UITexture>().fillAmount = per;
                }

            },()=> {
                // When time runs out the task is marked as ready to claim locally and the slot is
                // redrawn, which swaps the working button for the boss button.
                if (!working.gameObject.activeInHierarchy) return;
                find.status = 2;
                find.left_cd = 0;
                UpdateSlot(slot, gteam);
            }));
        }
        Util.SetActiveSafe(working.Find("btn_quick"), true);
        Util.OnClick(working.Find("btn_quick"), g =>
        {   
            if (find != null)
            {
                GemConst quick = Data.GemConst.create("accelerate_task");
                int value = quick != null ? quick.value : 5;
                // Price is the accelerate_task value (5 when that constant is missing) times the
                // hours left, rounded up; 5400 seconds at 5 per hour gives 5 × 2 = 10.
                Util.Alert(StrUtil.GetText("str_gem_quick_desc", value* Mathf.Ceil(find.left_cd/3600f)), true, () =>
                {
                    speedup(1, gteam.teamid);
                });
            }
        }, false);
        Util.OnClick(boss, g =>
        {
            OnAward(gteam);
        },false);
        // The unlock popup shows the gold and jewel prices from the team_<id> constant; its two
        // buttons pass type 1 or 2 to UnlockTeam.
        Util.OnClick(add, g =>
        {
            Transform dlg = Main.Find("Popup_lanwei");
            GemConst unlockTeam = Data.GemConst.create("team_" + gteam.teamid);
            Util.SetActiveSafe(dlg, true);
            if (unlockTeam!=null)
            {
                Util.Text<string>(dlg.Find("content"), StrUtil.GetText("str_10720", unlockTeam.unlock1_gold, unlockTeam.unlock2_jewel));
                Util.Text<int>(dlg.Find("price_g"), unlockTeam.unlock1_gold);
                Util.Text<int>(dlg.Find("price_d"), unlockTeam.unlock2_jewel);
            }
            Util.OnClick(dlg.Find("black"), gg => {
                Util.SetActiveSafe(dlg,false);
                current = Panel.Main;
            },false);
            Util.OnClick(dlg.Find("btn_g"), gg => {
                UnlockTeam(1, gteam.teamid);
                Util.SetActiveSafe(dlg, false);
            },false);
            Util.OnClick(dlg.Find("btn_d"), gg => {
                UnlockTeam(2, gteam.teamid);
                Util.SetActiveSafe(dlg, false);
            },false);
        },false);

        // Remembers which team is being filled, then opens the chapter and stage list.
        Util.OnClick(slot_use, g =>
        {
            curTeam = gteam;
            OnTaskList();
        },false);
        
        // Opens a detail popup for a working team: up to five bond captains from the task's bond
        // list, then up to eight rewards of the task's stage at the player's level.
        Util.OnClick(working, g =>
        {
            if (gteam.taskid == 0)
            {
                return;
            }
            if (find == null) return;
            Transform dlg = Main.Find("Popup_chuji");
            Util.SetActiveSafe(dlg, true);
            Util.OnClick(dlg.Find("black"), gg => {
                Util.SetActiveSafe(dlg, false);
            },false);
            for (int i = 0; i < 5; i++)
            {
                var cell = dlg.Find("team_" + (i + 1));
                Util.SetActiveSafe(cell, i < find.bond_list.Count);
                if (i < find.bond_list.Count)
                {
                    var info = bonds.Find(o => o.Contain(find.bond_list[i].heroid));
                    if (info != null)
                    {
                        Util.Text<string>(cell, StrUtil.GetText(info.captain.cardName));
                    }
                }
            }
            int lv = 1;
            var name = string.Empty;
            var sinf = gem_open.stages.Find(o => o.chapter_stage == find.chapter_stage);
            if (sinf != null)
            {
                lv = sinf.lv;
            }
            name = find.chapter_stage;
            string check = name + "_" + lv + "_1";
            GemStage _boss_stage = GemStage.create(check);
            if (_boss_stage != null)
            {
                var items = new List<List<int>>();
                // Each item_display entry with exactly two numbers becomes an award triple in the
                // order second value, first value, 1; entries of any other length are dropped.
                _boss_stage.item_display.ToList().ForEach(item =>
                {
                    List<int> its = item.Value;
                    if (its.Count == 2)
                    {
                        items.Add(new List<int>() { its[1], its[0], 1 });
                    }
                });
                for (int k = 0; k < 8; k++)
                {
                    var cell = dlg.Find("item_" + (k + 1));
                    List<int> val = k < items.Count ? items[k] : null;
                    Util.SetActiveSafe(cell, val != null);
                    if (val != null)
                    {
                        Util.updateAwardBox(cell, items[k], string.Empty, true);
                    }
                }
            }
        },false);
    }

    /// <summary>
    /// Claims the rewards of a finished team task, refreshes the local state from the reply and
    /// shows up to four bonds with their rewards.
    /// </summary>
    void OnAward(CommandDataObjects.GemTeam gteam)
    {
        current = Panel.Award;
        StartCoroutine(ServerCommand.create(Command.GemAward, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue("teamid", gteam.teamid)
            .send<GemAwardResponce>((code, obj) =>
            {
                if (code != 0) return;
                gem_open.actives = obj.actives;
                gem_open.tasks = obj.tasks;
                gem_open.teams = obj.teams;
                gem_open.use_bond_list = obj.use_bond_list;
                gem_open.stages = obj.stages;
                // Schedules a local notification for every task still counting down, with id 6 +
                // 100 × taskid (task 3 gives 306), but only when the Study push option is on.
                gem_open.tasks.ForEach(o => {
                    if (o.left_cd > 0 && HelixSingleton<OptionSetting>.Instance.IsPushOn((int)OptionSetting.eType.Study))
                        SDKManager.instance.jpush_localPush(6 + 100 * o.taskid, o.left_cd, StrUtil.GetText("10717"));
                });
                // Bonds are rebuilt before the result loop, because the loop looks up each
                // rewarded hero's bond in the new list.
                ReloadBonds();
                for (int i = 0; i < 4; i++)
                {
                    Transform hero = Main.Find("Resoult/team/hero" + (i + 1));
                    BondAwardOne one = i < obj.bond_award_list.Count ? obj.bond_award_list[i] : null;
                    Util.SetActiveSafe(hero, one != null);
                    if (one != null)
                    {
                        GemBond bond = bonds.Find(o => o.Contain(one.heroid));
                        // The captain plays the death animation when the result is not 1,
                        // otherwise victory.
                        UpdateSkeleton(hero, bond.captain.baseCard.pic, one.result != 1 ? 2 : 3);
                        PlayerData.Instance.AddFoodAll(one.cards);
                        PlayerData.Instance.SetItemAll(one.items);
                        PlayerData.Instance.SetEquipAll(one.equips);
                        // Rewards are written into the local player data before they are shown; at
                        // most the first two fit the result boxes.
                        List<List<int>> awards = Util.AwardList(one.cards, one.equips, one.items);
                        Util.SetActiveSafe(hero.Find("box"), awards.Count > 0);
                        int shown = 0;
                        for (int j = 0; j < 2; j++)
                        {
                            Transform box = hero.Find("box").GetChild(j);
                            List<int> award = j < awards.Count ? awards[j] : null;
                            if (award != null)
                            {
                                Util.updateAwardBox(box, award, string.Empty, true);
                                shown++;
                            }
                            Util.SetActiveSafe(box, award != null);
                        }
                        UIGrid grid = hero.Find("box").GetComponent<UIGrid>();
                        if (grid != null) grid.repositionNow = true;
                        UIWidget widget = hero.Find("box").GetComponent<UIWidget>();
                        // The box frame is 90 units per shown reward, so two rewards give a width
                        // of 180.
                        if (widget != null) widget.width = 90 * shown;
                    }
                }
                Util.OnClick(Main.Find("Resoult/btn_1"), go =>
                {
                    OnMain();
                }, false);
                ResourcesController rc = GetComponentInChildren<ResourcesController>();
                if (rc != null) rc.DoUpdate();
            }));
        // Hides all four result slots; the response handler turns on those that have an award
        // entry.
        for (int i = 0; i < 4; i++)
        {
            Util.SetActiveSafe(Main.Find("Resoult/team/hero" + (i + 1)), false);
        }
    }

    /// <summary>
    /// Fills tasks for the chapter whose localized name equals tab, or the first chapter when tab
    /// is empty; it leaves tasks unchanged when no chapter matches.
    /// </summary>
    void createPage(string tab = "")
    {
        if (gem_open == null) return;
        if (string.IsNullOrEmpty(tab)) tab = ChapterNames.Count>0? ChapterNames[0]:string.Empty;

        if (string.IsNullOrEmpty(tab)) return;
        LastChapter = tab;
        GemChapter chap = chapters.Find(o => StrUtil.GetText(o.name) == tab);
        if(chap == null)
        {
            return;
        }
        tasks = new List<GemTaskOne>();
        chap.contain_stage.ForEach(line =>
        {
            // A stage is listed only if its level-1 config exists; with no server record it gets
            // id 0 (locked), otherwise id 1 with the player's level in its key, for example
            // "2_3_2_1".
            string key = line + "_1_1";
            GemStage _boss_stage = GemStage.create(key);
            if (_boss_stage != null)
            {
                CommandDataObjects.GemOneStage find = gem_open.stages.Find(o => o.chapter_stage == line);
                tasks.Add(GemTaskOne.create(find == null ? 0 : 1, 1, line + "_"+ (find==null?1:find.lv)+"_1", find));
            }
        });
        if (gem_open.actives != null)
        {
            gem_open.actives.ForEach(o =>
            {
                // Activities go to the front of the list; one whose activeid is already present as
                // a type 2 task is not added twice.
                if (!tasks.Exists(l => l.id == o.activeid && l.type == 2))
                {
                    tasks.Insert(0, GemTaskOne.create(o.activeid, 2, o.chapter_stage+"_1_1", o));
                }
            });
        }
    }

    /// <summary>
    /// Returns how many times the task's stage has been cleared, or 0 when the data, the task or
    /// the stage record is missing.
    /// </summary>
    int passTime(GemTask task)
    {
        if (gem_open == null) return 0;
        if (task == null) return 0;
        CommandDataObjects.GemOneStage find = gem_open.stages.Find(o => o.chapter_stage == task.chapter_stage);
        if (find != null)
        {
            return find.pass_tms;
        }
        return 0;
    }
    /// <summary>
    /// Rebuilds the stage list for chapter to; repos resets the scroll position, and callers pass
    /// false to keep it after an unlock.
    /// </summary>
    private void ReloadTaskList(string to = "", bool repos = true, bool bscroll = false)
    {
        createPage(to);
        MyWrapContent wrap = Main.Find("Task/Scroll View/Scroll View/wrap").GetComponent<MyWrapContent>();
        wrap.ResetIndex(tasks.Count, false);
        wrap.onInitializeItem = (go, i, r) =>
        {
            Transform cell = go.transform;
            int index = r;
            // The wrap hands out its own index r, and cells outside the task list get all children
            // hidden.
            bool show = index >= 0 && index < tasks.Count;

            NGUITools.SetActiveChildren(go, show);
            var col = cell.Find("box").GetComponent<BoxCollider>();
            if (col != null) col.isTrigger = false;

            if (show)
            {
                GemTaskOne info = tasks[index];
                int lv_up_require = info.task != null ? info.task.pass_tms : 0;
                // Only stage rows created from a server record (id 1) and activity rows count as
                // unlocked; id 0 means the stage is locked.
                bool unlock = info.id >= 1;
                var items = new List<List<int>>(); 
                info.stage.item_display.ToList().ForEach(item =>
                {
                    List<int> its = item.Value;
                    if (its.Count == 2)
                    {
                        items.Add(new List<int>() { its[1],its[0],1});
                    }
                });
                System.Action<Transform> _res = node =>
                {
                    for (int j = 0; j < 6; j++)
                    {
                        var item = node.Find("items").GetChild(j);
                        List<int> val = j < items.Count ? items[j] : null;
                        Util.SetActiveSafe(item, val != null);
                        if (val != null)
                        {
                            Util.updateAwardBox(item, items[j], string.Empty,true);
                        }
                    }
                };
                
                Util.Text<string>(cell.Find("title"), StrUtil.GetText(info.stage.name));
                Transform open = cell.Find("open");
                Transform close = cell.Find("close");
                Util.SetActiveSafe(open, unlock);
                Util.SetActiveSafe(close, !unlock);
                if (unlock)
                {
                    Util.SetActiveSafe(open.Find("ProgressBar"), info.type == 1);
                    Util.SetActiveSafe(open.Find("Progress"),info.type == 1);
                    Util.SetActiveSafe(open.Find("evebtbox"), info.type == 2);
                    ((UISlider)open.Find("ProgressBar").GetComponent(typeof(UISlider))).value = 1f * lv_up_require / info.stage.lv_up_require;
                    // When the clears are reached the label switches to a fixed text key, and to
                    // "MAX" when the stage needs no clears.
                    Util.Text<string>(open.Find("Progress"), lv_up_require >= info.stage.lv_up_require ? StrUtil.GetText(info.stage.lv_up_require == 0? "MAX":"可挑战") : lv_up_require + "/" + info.stage.lv_up_require);
                    
                    NGUITools.SetActiveChildren(open.Find("stars").gameObject, false);
                    Util.SetActiveSafe(open.Find("stars/" + info.stage.star), true);
                    Util.Text<string>(open.Find("Time"), TimeManager.Second2HHMMSS(info.stage.time));
                    _res(open);
                }
                else
                {
                    _res(close);
                }

                string c_s = info.stage.chapter + "_" + info.stage.stage;
                Util.OnClick(close.Find("btn_1 "), g =>
                {
                    Transform pop = Main.Find("Popup_guanka");
                    GemStage stageInf = GemStage.create(c_s + "_1_1");
                    if (stageInf != null)
                    {
                        // The key price is the third entry of unlock1_cost, or 999 when the list
                        // has fewer than three entries.
                        int keynum = stageInf.unlock1_cost.Count < 3 ? 999 : stageInf.unlock1_cost[2];
                        Util.Text<string>(pop.Find("content"), StrUtil.GetText("消耗{0}个钥匙 或 {1}钻石解锁关卡", keynum, stageInf.unlock2_jewel));
                        Util.Text<int>(pop.Find("price_key"), keynum);
                        Util.Text<int>(pop.Find("price_d"), stageInf.unlock2_jewel);
                    }
                    Util.SetActiveSafe(pop, true);
                    Util.OnClick(pop.Find("black"), gg =>
                    {
                        Util.SetActiveSafe(pop, false);
                    }, false);
                    Util.OnClick(pop.Find("btn_key"), gg =>
                    {
                        int keynum = stageInf.unlock1_cost.Count < 3 ? 999 : stageInf.unlock1_cost[2];
                        UnlockStage(c_s, 1, keynum);
                        Util.SetActiveSafe(pop, false);
                    }, false);
                    Util.OnClick(pop.Find("btn_d"), gg =>
                    {
                        UnlockStage(c_s, 2,0);
                        Util.SetActiveSafe(pop, false);
                    }, false);
                } ,false);
                // Opening the ready view for an unlocked stage starts with an empty team and the
                // normal (non-boss) stage.
                Util.OnClick(cell, g =>
                {
                   if (unlock)
                   {
                       curTask = info;
                       team = new List<GemBond>();
                       boss_status = false;
                        OnReady();
                   }
                },false);
            }
        };
        wrap.UpdateAllItem();
        if (repos)
        {
            wrap.ResetPosition();
        }
    }
    void OnUnlockStage()
    {

    }

    /// <summary>
    /// Unlocks a stage with keys (type 1) or jewels (type 2). On success the stage list is rebuilt
    /// for the chapter in the menu without moving the scroll, and when keynum is above 0 the keys
    /// are taken off the local inventory and the resource bar refreshed.
    /// </summary>
    void UnlockStage(string name,int type,int keynum = 0)
    {
        ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.GemUnlockstage, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .addPostValue("chapter_stage",name)
            .addPostValue("type",type)
            .send<GemUnlockstageResponce>((code, obj) =>
            {
                if (code != 0) return;
                gem_open.stages = obj.stages;
                UIPopupList tmenu = Main.Find("Task/Popup Menu").GetComponent<UIPopupList>();
                ReloadTaskList(tmenu.value, false, true);
                if (keynum > 0)
                {
                    PlayerData.Instance.reduceLoot("500025", ItemType.Item, keynum);
                    ResourcesController rc = GetComponentInChildren<ResourcesController>();
                    if (rc != null) rc.DoUpdate();
                }
            }));
    }

    /// <summary>
    /// Draws the ready view for the chosen stage and team: team power against the recommended
    /// power, a rating per bond, and the boss controls. It also builds the battle action that
    /// checks the rules and sends the dispatch.
    /// </summary>
    void OnReady()
    {
        current = Panel.Ready;
        Transform ready = Main.Find("Character/ready");
        Util.OnClick(ready.Find("btn_1"), g =>
        {
            OnFormation();
        },false);
        int battleCe = 0;
        if (team != null)
        {
            // Team power is the sum of each bond's stage-adjusted power, computed with the normal
            // stage even when the boss stage is selected.
            team.ForEach(o => battleCe += o.bondCefix(curTask.stage));
        }

        GemStage nowStage = boss_status ?curBossStage: curStage;

        for (int i = 0; i < 4; i++)
        {
            Transform character = Main.Find("Character/team/character_" + (i + 1));
            GemBond member = i < team.Count ? team[i] : null;
            Util.SetActiveSafe(character, member != null);
            if (member != null)
            {
                UpdateSkeleton(character, member.captain.baseCard.pic, 1);
                // Each bond gets a grade from Rate: 1 or more shows node "3", from 0.5 to below 1
                // shows "2", and anything lower shows "1".
                float rate = member.Rate(nowStage);
                NGUITools.SetActiveChildren(character.gameObject, false);
                if (rate >= 1f)
                {
                    Util.SetActiveSafe(character.Find("3"), true);
                }
                else if (rate >= 0.5f)
                {
                    Util.SetActiveSafe(character.Find("2"), true);
                }
                else
                {
                    Util.SetActiveSafe(character.Find("1"), true);
                }
            }
        }

        bool activeTask = (curTask.type == 2);
        GemTaskOne task = curTask;
       
        // The boss area appears only for normal stage tasks, and only when the stage is a boss
        // type (2) or a type 1 stage that still needs clears.
        Util.SetActiveSafe(ready.Find("boss"), (!activeTask && (nowStage.type == 2 || (nowStage.type == 1 && nowStage.lv_up_require > 0))));

        int pass_times = task.task != null ? task.task.pass_tms : 0;
        // Share of clears done toward the boss; with 3 of 5 it is 0.6, and the boss stays locked
        // until this reaches 1.
        float pass_per = pass_times != 0 ? pass_times * 1f / nowStage.lv_up_require : 0f;

        Util.SetActiveSafe(ready.Find("boss/boss_btn_1"),pass_per < 1f);
        Util.Text<string>(ready.Find("boss/boss_btn_1/unlock"), pass_times + "/" + nowStage.lv_up_require);

        Util.Text<int>(ready.Find("battle_1"), battleCe);
        Util.Text<int>(ready.Find("battle_2"), nowStage.recommend_power);
        Util.Text<string>(ready.Find("time"), StrUtil.GetText("str_10722", TimeManager.Second2HHMMSS(nowStage.time)));
        // Power ratio capped at 1; 4500 power against 5000 recommended gives 0.9, which stops the
        // dispatch below.
        float value = 1f * battleCe/nowStage.recommend_power;
        value = value >= 1 ? 1 : value;
        ready.Find("ProgressBar").GetComponent<UISlider>().value = value;
        // Checks in order: boss still locked, empty team, too little power; the first failure
        // shows a tip and nothing is sent. Boss is 1 for a boss fight, 0 otherwise.
        System.Action<int> battle = (int boss) =>
        {
            if (pass_per < 1f && boss > 0)
            {
                Util.Tip(StrUtil.GetText("str_gem_boss_close_desc"));
                return;
            }
            if (team.Count <= 0)
            {
                Util.Tip(StrUtil.GetText("str_10723"));
                return;
            }
            if (value < 1.0f)
            {
                Util.Tip(StrUtil.GetText("str_10724"));
                return;
            }
            List<string> bondlist = new List<string>();
            // The request carries the captain's heroid from each chosen bond, joined with commas.
            team.ForEach(o => bondlist.Add(o.captain.hero.heroid.ToString()));

            string chap = nowStage.chapter + "_" + nowStage.stage;
            // Activity tasks are sent by their activeid instead of the chapter_stage key.
            if (curTask.active != null)
            {
                chap = curTask.active.activeid + "";
            }
            StartCoroutine(ServerCommand.create(Command.GemFighting, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
               .addPostValue("teamid", curTeam.teamid)
               .addPostValue("chapter_stage", chap)
               .addPostValue("bond_list", string.Join(",", bondlist.ToArray()))
               .addPostValue("is_boss", boss)
               .send<GemOpenplayResponce>((code, obj) =>
               {
                   if (code != 0) return;
                   // The reply is a full open response, so all exploration state is replaced
                   // before bonds and slots are redrawn.
                   gem_open = obj;
                   gem_open.tasks.ForEach(o => {
                       if (o.left_cd > 0 && HelixSingleton<OptionSetting>.Instance.IsPushOn((int)OptionSetting.eType.Study))
                           SDKManager.instance.jpush_localPush(6 + 100 * o.taskid, o.left_cd, StrUtil.GetText("10717"));
                   });
                   ReloadBonds();
                   OnMain();
               }));
        };
        Util.SetActiveSafe(ready.Find("boss/boss_btn_2"), pass_per >= 1f && !boss_status);
        Util.SetActiveSafe(ready.Find("boss/boss_btn_3"), pass_per >= 1f && boss_status);

        // The two boss buttons flip boss_status and redraw the whole view, so every figure is
        // worked out again against the other stage.
        Util.OnClick(ready.Find("boss/boss_btn_2"), g => {
            Util.SetActiveSafe(ready.Find("boss/boss_btn_2"), false);
            Util.SetActiveSafe(ready.Find("boss/boss_btn_3"), true);
            boss_status = true;
            OnReady();
        },false);
        Util.OnClick(ready.Find("boss/boss_btn_3"), g => {
            Util.SetActiveSafe(ready.Find("boss/boss_btn_2"), true);
            Util.SetActiveSafe(ready.Find("boss/boss_btn_3"), false);
            boss_status = false;
            OnReady();
        }, false);
        Util.OnClick(ready.Find("boss/boss_btn_1"), g => {
            if (pass_per < 1f)
            {
                Util.Tip(StrUtil.GetText("str_gem_boss_close_desc"));
                return;
            }
        },false);
        Util.OnClick(ready.Find("btn_2"), g =>
        {
            if (boss_status && pass_per >=1f)
            {
                battle(1);
            }
            else
            {
                battle(0);
            }
        }, false);
    }

    /// <summary>
    /// Lists every bond for picking, with the current team first in pick order. Free bonds come
    /// before busy ones and stronger before weaker. tempTeam starts as the same list object as
    /// team, so picks change team at once; only clearing via the captain swaps in a new list, which
    /// reaches team when Card/btn is pressed.
    /// </summary>
    void OnFormation()
    {
        current = Panel.Formation;
        var tempTeam = team;
        bonds = bonds.OrderBy(o => o.status).ThenByDescending(o => o.bondCefix(curStage)).ToList();
       
        if(tempTeam.Count>0)
        {
            // FindIndex gives each team member its position; every other bond gets 100 + |−1| =
            // 101, so non-members tie and fall back to status and power order.
            bonds = bonds.OrderBy(o => { var val = tempTeam.FindIndex(l => l == o); if (val < 0) val = 100 + Mathf.Abs(val); return val; }).ThenBy(o => o.status).ThenByDescending(o => o.bondCefix(curStage)).ToList();
        }
        MyWrapContent wrap = Main.Find("Card/Scroll View/wrap").GetComponent<MyWrapContent>();
        wrap.ResetIndex(bonds.Count, false);
        wrap.onInitializeItem = (go, i, r) =>
        {
            Transform cell = go.transform;
            int index = r;
            bool show = index >= 0 && index < bonds.Count;

            NGUITools.SetActiveChildren(go, show);
            var col = cell.Find("box").GetComponent<BoxCollider>();
            if (col != null) col.isTrigger = false;
            if (show)
            {
                GemBond info = bonds[index];
                HeroCard captain = info.captain;
                Util.Text<string>(cell.Find("title"),StrUtil.GetText(captain.cardName));
                Util.Text<int>(cell.Find("battle"), info.bondCefix(curStage));
                // Only the captain (index 0) shows the number badge, which holds how many more
                // bonds may join (memberNum − 1).
                int action = tempTeam.FindIndex(o => o == info);
                Util.SetActiveSafe(cell.Find("num/0"), action == 0);
                Util.SetActiveSafe(cell.Find("num/n"), false);
                Util.Text<int>(cell.Find("num/0/Label"), info.memberNum - 1);
                UpdateSkeleton(cell.Find("skeleton"), info.captain.baseCard.pic, 1);
                Transform rest = cell.Find("rest");
                Transform working = cell.Find("working");
                CommandDataObjects.GemUseBond used = gem_open.use_bond_list.Find(o => info.Contain(o.heroid));
                Util.SetActiveSafe(working, used != null && used.status == 1);
                // A bond counts as resting while its status is 2 or more and its cooldown has not
                // reached zero; only then are the rest overlay and the speedup button shown.
                bool rest_check = used != null && used.status >=2 && used.resume_cd >0;
                Util.SetActiveSafe(rest, rest_check);
                Util.SetActiveSafe(cell.Find("btn"), rest_check);
                if (rest_check && used != null)
                {
                    Util.OnClick(cell.Find("btn"), oo => {
                        GemConst accelerate = Data.GemConst.create("accelerate_rest");
                        int value = accelerate != null ? accelerate.value : 5;
                        // Price is the accelerate_rest value (5 when that constant is missing)
                        // times the hours of rest left, rounded up; on success the rest is cleared
                        // locally and the list is redrawn.
                        Util.Alert(StrUtil.GetText("str_gem_quickrest_desc", value* Mathf.Ceil(used.resume_cd/3600f)), true, ()=> {
                            speedup(2, used.heroid,()=> {
                                used.resume_cd = 0;
                                used.status = 0;
                                info.status = 0;
                                wrap.UpdateAllItem();
                            });
                        });
                    },false);
                    
                }
                if (used != null && used.resume_cd > 0)
                {
                    StartCoroutine(MyInvoker(rest, used.resume_cd, c =>
                    {
                        Util.Text<string>(rest, TimeManager.Second2HHMMSS(c));
                    }, () =>
                    {
                    }));
                }
                Transform selectIcon = cell.Find("select");
                // Selection is matched by bondTag, the joined member typeIds, not by object
                // identity.
                GemBond find = tempTeam.Find(o => o.bondTag == info.bondTag);
                Util.SetActiveSafe(selectIcon, find != null);
                Util.OnClick(cell.Find("i_btn"), g => {
                    Transform pop = Main.Find("Popup_bond");
                    Util.SetActiveSafe(pop, true);
                    Util.OnClick(pop.Find("black"), gg => {
                        Util.SetActiveSafe(pop, false);
                    },false);
                    // The info popup shows up to three members, each with its three gem slots
                    // (set_type 1 to 3) and its base power plus the gain the current stage adds.
                    for (int h = 0; h < 3; h++)
                    {
                        var cellh = pop.Find("head_"+(h+1));
                        HeroCard its = h < info.members.Count ? info.members[h] : null;
                        Util.SetActiveSafe(cellh,its!=null);
                        if (its != null)
                        {
                            Util.Head(cellh.Find("head"), its);
                            Util.Text<string>(cellh.Find("name"), string.Empty);
                            bool check = false;
                            for (int j = 0; j < 3; j++)
                            {
                                var gone = its.hero.gems.Find(o => o.set_type == j + 1);
                                ReloadGemCell(cellh.Find("bar_1/" + j), gone != null ? gone.gemid : 0);
                                // Check becomes true once any of the member's slots holds a gem,
                                // and that switches the power text to the second colour.
                                check = check?true:gone!=null;
                            }

                            float fixcep = its.ce_fix(curStage) - its.hero.ce;
                            Util.Text<string>(cellh.Find("additon"), StrUtil.GetText("str_gem_power", its.hero.ce,fixcep));
                            UILabel _uit = cellh.Find("additon").GetComponent<UILabel>();
                            if (_uit != null)
                            {
                                _uit.color = !check? new Color(32f / 255f, 21f / 255f, 11f / 255f): new Color(55f / 255f, 109f / 255f, 1f / 255f);
                            }
                        }
                    }
                },false);
                Util.OnClick(cell,g=> {
                    if (selectIcon.gameObject.activeInHierarchy)
                    {
                        // Unselecting the captain clears the whole team, because the size limit of
                        // the other bonds depends on the captain.
                        if (tempTeam.Count > 0 && tempTeam[0] == info)
                        {
                            tempTeam = new List<GemBond>();
                            wrap.UpdateAllItem();
                        }
                        else
                        {
                            tempTeam.RemoveAll(o => o.bondTag == info.bondTag);
                            Util.SetActiveSafe(selectIcon, false);
                            Util.SetActiveSafe(cell.Find("num/0"), false);
                            Util.SetActiveSafe(cell.Find("num/n"), false);
                        }
                    }
                    else
                    {
                        // At most four bonds per team; resting or working bonds are refused with a
                        // tip.
                        if(tempTeam.Count >= 4) return;
                        if (used != null && used.status >= 2 && used.resume_cd > 0)
                        {
                            Util.Tip(StrUtil.GetText("str_10725"));
                            return;
                        }
                        if (used != null && used.status == 1)
                        {
                            Util.Tip(StrUtil.GetText("str_10726"));
                            return;
                        }
                        if (!tempTeam.Exists(o => { return o.bondTag == info.bondTag; }))
                        {
                            GemBond firstStandard = tempTeam.Count > 0 ? tempTeam[0] : info;
                            Util.SetActiveSafe(cell.Find("num/0"), tempTeam.Count == 0);
                            Util.SetActiveSafe(cell.Find("num/n"), false);
                            Util.Text<int>(cell.Find("num/0/Label"), firstStandard.memberNum - 1);

                            // The captain's memberNum caps the team size, the captain included:
                            // memberNum 3 allows tempTeam to grow to 3 bonds, and the tip shows 2
                            // as the count of extra bonds.
                            if (tempTeam.Count >= firstStandard.memberNum)
                            {
                                Util.Tip(StrUtil.GetText("str_gem_select_member_error", firstStandard.memberNum - 1));
                                return;
                            }
                            tempTeam.Add(info);
                        }
                        Util.SetActiveSafe(selectIcon, true);
                    }
                }, false);
            }
        };
        wrap.ResetPosition();
        wrap.UpdateAllItem();
        Util.OnClick(Main.Find("Card/btn"), g =>
        {
            team = tempTeam;
            OnReady();
        },false);
    }
    /// <summary>
    /// Opens the stage list and sets the chapter menu so that a chapter can be picked only after
    /// the previous chapter is fully unlocked. Setting menu.value at the end picks the chapter to
    /// show.
    /// </summary>
    void OnTaskList()
    {
        current = Panel.Stage;
        UIPopupList menu = Main.Find("Task/Popup Menu").GetComponent<UIPopupList>();
        menu.items = ChapterNames;
        menu.onChange.Clear();
        menu.onChange.Add(new EventDelegate(delegate ()
        {
            Debug.Log(menu.value);
            int index = ChapterNames.FindIndex(o => o == menu.value);
            // The first chapter, or a name not found, loads at once with no unlock check.
            if (index <= 0)
            {
                ReloadTaskList(menu.value);
            }
            else
            {
                // The chapter at list position index is looked up by id index + 1 and its
                // predecessor by id index; both are used without a null check.
                GemChapter chap2 = GemChapter.create(index+1);
                GemChapter chap1 = GemChapter.create(index);
                bool unlock = PlayerData.Instance.level >= chap2.unlock_lv;
                int allnum = chap1.contain_stage.Count;
                // Counts the stages of the previous chapter that have no server record; any left
                // over keeps the new chapter locked.
                chap1.contain_stage.ForEach(l =>
                {
                    if(gem_open.stages.Exists(o=>o.chapter_stage == l))
                    {
                        allnum--;
                    }
                });
                // A locked pick puts the menu and its label back to the last loaded chapter and
                // shows the level and chapter needed.
                if (!unlock || allnum >0)
                {
                    menu.value = LastChapter;
                    Util.Text<string>(menu.transform.Find("Label"), StrUtil.GetText(LastChapter));
                    Util.Tip(StrUtil.GetText("str_10762", chap2.unlock_lv, StrUtil.GetText(chap1.name)));
                }
                else 
                {
                    ReloadTaskList(menu.value);
                }
            }
            
        }));
        if(!string.IsNullOrEmpty(LastChapter))
        {
            menu.value = LastChapter;
        }
        else
        {
            menu.value = ChapterNames.First();
        }
    }

    /// <summary>
    /// Compares the three components exactly, with no tolerance.
    /// </summary>
    bool VecEqual(Vector3 a,Vector3 b)
    {
        if (a.x != b.x)return false;
        if (a.y != b.y)return false;
        if (a.z != b.z)return false;
        return true;
    }
    /// <summary>
    /// Plays forward each position tween of the given group on Main/Main that is not already at its
    /// target and not running, so it does not restart a tween that is still playing.
    /// </summary>
    void MainTween(int group)
    {
        TweenPosition[] tweens = Main.Find("Main").GetComponents<TweenPosition>();
        foreach (var tween in tweens)
        {
            if (tween.tweenGroup == group && !VecEqual(tween.transform.localPosition,tween.to) && !tween.enabled)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
    }

    /// <summary>
    /// The award, formation and ready views are shown or hidden instead of tweened; group 1 shows
    /// them.
    /// </summary>
    void AwardTween(int group)
    {
        Util.SetActiveSafe(Main.Find("Resoult"), group == 1);
    }
    void FormationTween(int group)
    {
        Util.SetActiveSafe(Main.Find("Card"), group == 1);
    }
    void ReadyTween(int group)
    {
        Util.SetActiveSafe(Main.Find("Character"), group == 1);
        // The ready view always opens on the ready part, with the complete part hidden.
        Util.SetActiveSafe(Main.Find("Character/ready"), true);
        Util.SetActiveSafe(Main.Find("Character/complete"), false);
    }
    /// <summary>
    /// Moves the chapter menu and the stage list in the same way as MainTween, then resets the list
    /// scroll.
    /// </summary>
    void TaskTween(int group)
    {
        TweenPosition[] tweens = Main.Find("Task/Popup Menu").GetComponents<TweenPosition>();
        foreach (var tween in tweens)
        {
            if (tween.tweenGroup == group && !VecEqual(tween.transform.localPosition, tween.to) && !tween.enabled)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
                Debug.Log("tween?");
            }
        }

        TweenPosition[] tweens2 = Main.Find("Task/Scroll View").GetComponents<TweenPosition>();
        foreach (var tween in tweens2)
        {
            if (tween.tweenGroup == group && !VecEqual(tween.transform.localPosition, tween.to) && !tween.enabled)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
                Debug.Log("tween1?");
            }
        }

        MyWrapContent wrap = Main.Find("Task/Scroll View/Scroll View/wrap").GetComponent<MyWrapContent>();
        wrap.ResetPosition();
    }

    /// <summary>
    /// Points the Spine animation under trans at the skeleton for picture id, with a fixed fallback
    /// asset when that one cannot be loaded. Type 1 plays idle, 2 plays death and anything else
    /// plays victory, all looping.
    /// </summary>
    void UpdateSkeleton(Transform trans, int id, int type)
    {
        Spine.Unity.SkeletonAnimation s = trans.GetComponentInChildren<SkeletonAnimation>(true);
        string skeletonPath = Util.GetSkinPath(id, SkinType.Skeleton, true);
        var asset = ResLoader.Load(skeletonPath) as SkeletonDataAsset;
        if (asset == null)
        {
            print(skeletonPath + "not found!");
            asset = ResLoader.Load("spine/30501/30501_SkeletonData") as SkeletonDataAsset;
        }
        s.skeletonDataAsset = asset;
        // An animation state is created only when none exists yet, from the newly assigned asset's
        // state data.
        if (s.state == null)
        {
            s.state = new Spine.AnimationState(asset.GetAnimationStateData());
            if (s.Skeleton != null)
            {
                Debug.Log("init suc");
            }
        }
        if (type == 1)
        {
            s.AnimationName = "idle";
            s.loop = true;
        }
        else if (type == 2)
        {
            s.AnimationName = "death";
            s.loop = true;
        }
        else
        {
            s.loop = true;
            s.AnimationName = "victory";
        }
        // Reinitialising with overwrite rebuilds the skeleton from the new asset, so the animation
        // name set above takes effect.
        s.Initialize(true);
    }

    /// <summary>
    /// Finds the server task whose chapter_stage equals "&lt;chapter&gt;_&lt;stage&gt;" of the
    /// given config, or null.
    /// </summary>
    GemTask GetTask(GemStage stage)
    {
        if (gem_open == null) return null;
        var find = gem_open.tasks.Find(o => o.chapter_stage == stage.chapter + "_" + stage.stage);
        return find;
    }
    public void OnEntry()
    {
        current = Panel.Entry;
        Util.OnClick(All.Find("button_1"), g =>
        {
            OnMain();
        },false);
        Util.OnClick(All.Find("button_2"), g =>
        {
            OnGemPackage();
        },false);
        Util.OnClick(All.Find("button_3"), g =>
        {
            OnGemSlot();
        },false);
    }
    /// <summary>
    /// Setting the view switches the two halves: Entry shows the menu; Slot and Package show the
    /// Fusion half with the hero or gem list; every other value shows the Explore half and runs the
    /// group tweens for that view. Hide steps first check that the prefab exists, so hiding never
    /// instantiates it.
    /// </summary>
    Panel current
    {
        get
        {
            return _current;
        }
        set
        {
            if(value == Panel.Entry)
            {
                Util.SetActiveSafe(this.All, true);
                if (transform.Find("Explore") != null) Util.SetActiveSafe(this.Main, false);
                if (transform.Find("Fusion") != null) Util.SetActiveSafe(this.Composition, false);
            }else if(value == Panel.Slot)
            {
                if (transform.Find("Explore") != null) Util.SetActiveSafe(this.Main, false);
                Util.SetActiveSafe(this.All, false);
                Util.SetActiveSafe(this.Composition, true);
                Util.SetActiveSafe(this.heroLayer, true);
                Util.SetActiveSafe(this.compLayer, false);
            }
            else if (value == Panel.Package)
            {
                if (transform.Find("Explore") != null) Util.SetActiveSafe(this.Main, false);
                Util.SetActiveSafe(this.All, false);
                Util.SetActiveSafe(this.Composition, true);
                Util.SetActiveSafe(this.gemLayer, true);
                Util.SetActiveSafe(this.slotLayer, false);
            }
            else
            {
                Util.SetActiveSafe(this.Main, true);
                Util.SetActiveSafe(this.All, false);
                if (transform.Find("Fusion") != null) Util.SetActiveSafe(this.Composition, false);
                switch (value)
                {
                    case Panel.Main:
                        MainTween(1);
                        TaskTween(0);
                        ReadyTween(0);
                        FormationTween(0);
                        AwardTween(0);
                        break;
                    case Panel.Stage:
                        MainTween(0);
                        TaskTween(1);
                        ReadyTween(0);
                        FormationTween(0);
                        AwardTween(0);
                        break;
                    case Panel.Ready:
                        MainTween(0);
                        TaskTween(0);
                        ReadyTween(1);
                        FormationTween(0);
                        AwardTween(0);
                        break;
                    case Panel.Formation:
                        MainTween(0);
                        TaskTween(0);
                        ReadyTween(0);
                        FormationTween(1);
                        AwardTween(0);
                        break;
                    // The award view only hides the main slots and shows the results, leaving the
                    // other views as they were.
                    case Panel.Award:
                        MainTween(0);
                        AwardTween(1);
                        break;
                }
            }
            this._current = value;
        }
    }
    
    /// <summary>
    /// Grid of the gem list; it is found again on each access under the Fusion prefab, which the
    /// Composition getter creates on first use.
    /// </summary>
    MyWrapContent gem_wrap
    {
        get
        {
            return this.gemLayer.Find("Scroll View/wrap").GetComponent<MyWrapContent>();
        }
    }
    MyWrapContent card_wrap
    {
        get
        {
            return this.heroLayer.Find("Scroll View/wrap").GetComponent<MyWrapContent>();
        }
    }
    
    /// <summary>
    /// Left and right parts of the Fusion prefab: left_1 gem list, left_2 hero list, right_1 merge,
    /// right_2 hero slots, right_4 equip, right_5 confirm, middle the three-slot detail.
    /// </summary>
    Transform gemLayer
    {
        get
        {
            return Composition.Find("left_1");
        }
    }
    Transform heroLayer
    {
        get
        {
            return Composition.Find("left_2");
        }
    }
    Transform compLayer
    {
        get
        {
            return Composition.Find("right_1");
        }
    }
    Transform slotLayer
    {
        get
        {
            return Composition.Find("right_2");
        }
    }  
    Transform comfirmLayer
    {
        get
        {
            return Composition.Find("right_5");
        }
    }
    Transform middle
    {
        get
        {
            return Composition.Find("middle");
        }
    }
    Transform setLayer
    {
        get
        {
            return Composition.Find("right_4");
        }
    }

    InventoryItem currentGem {
        get
        {
            return _currentGem;
        }
        set
        {
            _currentGem = value;
        }
    }
    /// <summary>
    /// Stage config of the chosen task, or null before a task is picked; curBossStage works the
    /// same way for the boss config.
    /// </summary>
    GemStage curStage
    {
        get
        {
            return curTask == null ? null : curTask.stage;
        }
    }

    GemStage curBossStage
    {
        get
        {
            return curTask == null ? null : curTask.boss_stage;
        }
    }
    private void OnCardRight() {
        Util.SetActiveSafe(slotLayer, true);
    }
    /// <summary>
    /// Redraws the right-hand gem view whenever the selected gem changes while the gem list is
    /// visible. Paths in OnGemRight that return before lastGem is assigned leave the two different,
    /// so the redraw runs again on later frames.
    /// </summary>
    private void Update()
    {
        if (lastGem != currentGem && gemLayer.gameObject.activeInHierarchy)
        {
            OnGemRight(); 
        }
    }

    /// <summary>
    /// Draws a gem cell from a config id; when no config is found the icon and the "dun" marker are
    /// hidden, the level is blank and the frame uses colour 1.
    /// </summary>
    void ReloadGemCell(Transform node,int id)
    {
        Gem data = Gem.create(id);
        Util.SetActiveSafe(node.Find("icon"), data != null);
        Util.SetActiveSafe(node.Find("num"), false);
        Util.SpriteName<string>(node.Find("box"), Util.Color2Item(data != null ? data.color_id : 1));
        Util.DoTexture(node.Find("icon"), data == null ? string.Empty : ("award/" + data.id));
        Util.Text<string>(node.Find("lv"),data == null? string.Empty:StrUtil.GetText("str_10468",data.gem_lv));
        Util.SetActiveSafe(node.Find("dun"), data != null);
    }

    /// <summary>
    /// Draws a gem cell from an inventory entry: every part is reset first, then, when data is
    /// present, filled with icon, count, frame colour, level and selection highlight; a click shows
    /// attack and defence.
    /// </summary>
    void ReloadGemCell(Transform node,InventoryItem data )
    {
        Util.SetActiveSafe(node.Find("Texture"), data != null);
        Util.SetActiveSafe(node.Find("num"), data != null);
        Util.SpriteName<string>(node.Find("color"), Util.Color2Item(1));
        Util.SetActiveSafe(node.Find("hightlight"), false);
        Util.SetActiveSafe(node.Find("fragment"), false);
        Util.SetActiveSafe(node.Find("Label_2"), false);
        Util.SetActiveSafe(node.Find("box"), data != null);
        Util.Text<string>(node.Find("lv"),string.Empty);
        if (data!=null)
        {
            Util.DoTexture(node.Find("Texture"), data.icon);
            Util.Text<int>(node.Find("num"), data.num);
            // The inventory key is parsed as the gem config id, so it must be numeric.
            Data.Gem detail = Data.Gem.create(int.Parse(data.key));
            Util.SpriteName<string>(node.Find("color"), Util.Color2Item(detail.color_id));
            Util.SetActiveSafe(node.Find("hightlight"), data.selected);
            Util.SetActiveSafe(node.Find("fragment"), false);
            Util.SetActiveSafe(node.Find("Label_2"), false);
            Util.Text<int>(node.Find("lv"), detail.gem_lv);

            Util.OnClick(node, d =>
            {
                Util.Tip(StrUtil.GetText("攻击：{0} / 防御：{1}", detail.gem_attack,detail.gem_defence));
            },false);
        }
    }
    /// <summary>
    /// Draws the right side of the gem list in one of two modes. With the equip view open, it
    /// compares the slot's gem with the selected one and sends the equip. Otherwise, unless the
    /// middle view is open, it previews merging three of the selected gem into its next tier.
    /// </summary>
    void OnGemRight()
    {
        if (setLayer.gameObject.activeInHierarchy)
        {
            if (currentCard == null) return;
            Util.Text<string>(setLayer.Find("titleName"), StrUtil.GetText(currentCard.cardName));
            reloadGemLayer(setLayer.Find("bar_1"),fromGem!=null?fromGem.id:0,SlotTag);
            reloadGemLayer(setLayer.Find("bar_2"), currentGem!=null? int.Parse(currentGem.key):0, SlotTag);
            Util.Text<string>(setLayer.Find("btn_1/Label"), StrUtil.GetText(fromGem==null? "str_10728": "str_10729"));
            Util.OnClick(setLayer.Find("btn_1"), g => {
                Debug.Log("set");
                if (currentCard == null)
                    return;
                if (currentGem == null)
                    return;
                // Equipping the same gem id that is already in the slot is refused with a tip.
                if (fromGem != null && currentGem.key == fromGem.id+"")
                {
                    Util.Tip(StrUtil.GetText("str_10730"));
                    return;
                }
                
                StartCoroutine(ServerCommand.create(Command.GemSet, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                   .addPostValue("heroid", currentCard.hero.heroid)
                   .addPostValue("set_type", SlotTag)
                   .addPostValue("gemid",currentGem.key)
                   .send<GemSetResponce>((code, obj) =>
                   {
                       if (code != 0) return;
                       currentCard.hero.gems = obj.hero.gems;
                       bool reload = false;
                       // When the last copy is used, the entry is dropped from the list and the
                       // whole grid is rebuilt instead of just redrawn.
                       if (currentGem.num == 1)
                       {
                           reload = true;
                           gems.RemoveAll(o => o.key == currentGem.key);
                       }
                       PlayerData.Instance.removeLoot(currentGem, 1);
                       // The replaced gem goes back to the local inventory as one item of type 6,
                       // and reappears in the grid only when its gem_type equals the selected
                       // gem's ex_type and it is not already listed.
                       if (fromGem != null)
                       {
                           ItemOne item = new ItemOne();
                           item.item_key = fromGem.id + "";
                           item.item_type = 6;
                           item.item_num = 1;
                           PlayerData.Instance.addLoot(item);
                           if (fromGem.gem_type == currentGem.ex_type)
                           {
                               InventoryItem find_from = gems.Find(o => o.key == fromGem.id + "");
                               if (find_from == null) gems.Add(InventoryItem.create(item));
                           }
                       }
                       // The new gem becomes the slot's gem, so a second press on the same gem is
                       // refused.
                       fromGem = currentGem != null ? Data.Gem.create(int.Parse(currentGem.key)) : null;
                       if (reload)
                       {
                           InitGemWrap();
                       }
                       else
                       {
                           OnGemRight();
                           gem_wrap.UpdateAllItem(); 
                       }
                   }));
            }, false);
            return;
        }
        if (middle.gameObject.activeInHierarchy)
        {
            return;
        }

        Util.SetActiveSafe(compLayer, true);
        Transform res = compLayer.Find("item_0");
        Transform mat1 = compLayer.Find("item_1");
        Transform mat2 = compLayer.Find("item_2");
        Transform mat3 = compLayer.Find("item_3");
        System.Action _false = () =>
        {
            ReloadGemCell(res, (InventoryItem)null);
            ReloadGemCell(mat1, (InventoryItem)null);
            ReloadGemCell(mat2, (InventoryItem)null);
            ReloadGemCell(mat3, (InventoryItem)null);
            Util.Text<string>(compLayer.Find("price"), string.Empty);
        };
        // Without a gem, a config, a next tier or a next-tier config there is nothing to merge, so
        // all four cells and the price are cleared.
        if (currentGem == null)
        {
            _false();
            return;
        }
        Data.Gem detail = Data.Gem.create(int.Parse(currentGem.key));
        if (detail == null)
        {
            _false();
            return;
        }
        if (detail.next_id == 0)
        {
            _false();
            return;
        }
        Data.Gem detail_next = Data.Gem.create(detail.next_id);
        if (detail_next == null)
        {
            _false();
            return;
        }
        // Marks this gem as drawn only on the full preview path, which stops Update from redrawing
        // it again.
        lastGem = currentGem;
        Util.Text<int>(compLayer.Find("price"), detail.gold_cost);
        ItemOne item2 = new ItemOne();
        item2.item_key = detail_next.id + "";
        item2.item_num = 0;
        item2.item_type = 6;
        ReloadGemCell(res, InventoryItem.create(item2));
        // The three material cells fill one per copy owned; with 2 copies, cells 1 and 2 show and
        // the result stays hidden until there are 3.
        ReloadGemCell(mat1, currentGem.num < 1 ? null : currentGem);
        ReloadGemCell(mat2, currentGem.num < 2 ? null : currentGem);
        ReloadGemCell(mat3, currentGem.num < 3 ? null : currentGem);
        Util.SetActiveSafe(mat1, currentGem.num >= 1);
        Util.SetActiveSafe(mat2, currentGem.num >= 2);
        Util.SetActiveSafe(mat3, currentGem.num >= 3);
        Util.SetActiveSafe(res, currentGem.num >= 3);
       

        Util.SetActiveSafe(compLayer.Find("bg/Texture_bg/bg_eff"),true);
        
        Util.SetActiveSafe(compLayer.Find("bg/Texture_bg/rune1"), currentGem.num >= 1);
        Util.SetActiveSafe(compLayer.Find("bg/Texture_bg/rune2"), currentGem.num >= 2);
        Util.SetActiveSafe(compLayer.Find("bg/Texture_bg/rune3"), currentGem.num >= 3);
        Util.SetActiveSafe(compLayer.Find("bg/Texture_bg/eff"), currentGem.num >= 3);

        // Merging needs three copies and enough gold for gold_cost; on success the result is
        // added, three copies are removed locally and the list is rebuilt without resetting its
        // scroll.
        Util.OnClick(compLayer.Find("btn_1"), g => {
            if (currentGem == null) return;
            if (currentGem.num < 3) {
                Util.Tip(StrUtil.GetText("str_10731"));
                return;
            }
            if (PlayerData.Instance.gold < detail.gold_cost)
            {
                Util.Tip(StrUtil.GetText("str_10732"));
                return;
            }
            StartCoroutine(ServerCommand.create(Command.GemComposition, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("gemid",currentGem.key).send<GemCompositionResponce>((code, obj) =>
            {
                if (code != 0) return;
                PlayerData.Instance.addLoot(obj.item);
                PlayerData.Instance.removeLoot(currentGem, 3);
                InitGemWrap(false);
                TweenAlpha tw = Util.GetComponetSafe<TweenAlpha>(compLayer.Find("hecheng"));
                if (tw != null)
                {
                    tw.ResetToBeginning();
                    tw.Play();
                }
            }));
        }, false);
    }
    /// <summary>
    /// Runs on every toggle change but acts only for the toggle turned on; the toggle's name must
    /// be a number, which becomes the class filter.
    /// </summary>
    public void OnClassChange(GameObject go)
    {
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (!toggle.value)
        {
            return;
        }
        Debug.Log(toggle.name);
        this.CardTag = int.Parse(toggle.name);
        InitHeroWrap();
    }
    /// <summary>
    /// Same as OnClassChange for the gem tabs; clearing lastGem lets InitGemWrap fall back to the
    /// first gem of the new tab.
    /// </summary>
    public void OnPackageChange(GameObject go) {
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (!toggle.value) {
            return;
        }
        Debug.Log(toggle.name);
        this.GemTag = int.Parse(toggle.name);
        lastGem = null;
        InitGemWrap();
    }
    /// <summary>
    /// Selects data and unselects every other gem; currentGem changes only when data is in the
    /// current list, and clearing lastGem makes Update redraw the right side.
    /// </summary>
    void goTick(InventoryItem data)
    {
        lastGem = null;
        gems.ForEach(one =>
        {
            one.selected = one == data;
            if (one.selected) currentGem = one;
        });
        gem_wrap.UpdateAllItem();
    }

    /// <summary>
    /// Lists the cards of the selected class four per row, and selects the first card through
    /// ClearCardSelect.
    /// </summary>
    void InitHeroWrap() {
        cards = PlayerData.Instance.originCards.FindAll(o=>o.classId == CardTag);
        UIScrollView scroll = card_wrap.transform.parent.GetComponent<UIScrollView>();
        int row = 4;
        ClearCardSelect(cards);
        // Count / row is integer division: 9 cards give 2, plus 0.5 is 2.5, rounded up to 3 rows;
        // 8 cards also give 3 rows, the last one empty.
        card_wrap.ResetIndex(Mathf.CeilToInt(cards.Count / row + .5f),true);
        card_wrap.onInitializeItem = (go, wrapIndex, realIndex)=> {
            // The row comes from the negated real index; any position outside the card list,
            // negative ones included, leaves that cell hidden.
            int index = -realIndex;
            Transform cell = go.transform;
            for(int i = 0; i < row; i++){
                int abl = index * row + i;
                HeroCard data = abl < 0 || abl >= cards.Count ? null : cards[abl];
                Transform item = cell.Find(string.Empty + i);
                if (item != null && data != null) {
                    item.gameObject.SetActive(true); 
                    Util.Head(item, data);
                    Util.Text<string>(item.Find("name"),StrUtil.GetText(data.cardName));
                    Util.SetActiveSafe(item.Find("selected"), CardSelected(data.typeId));
                    Util.OnClick(item.gameObject, g =>
                    {
                        goTickCard(data);
                    }, true);
                }
                if (item != null && data == null) {
                    item.gameObject.SetActive(false);
                }
            }
        };
        card_wrap.UpdateAllItem();
        card_wrap.ResetPosition();
    }

    /// <summary>
    /// Makes card the current hero, marks it in the grid and fills the three slot cells; ui false
    /// keeps the slot panel's visibility as it is, which the arrows in the middle view rely on. A
    /// null card hides the slot panel.
    /// </summary>
    void goTickCard(HeroCard card, bool ui = true)
    {
        currentCard = card;

        if (card != null)
        {
            TickCardSelected(card.typeId);
            if (ui) Util.SetActiveSafe(slotLayer, true);

            Util.DoSkin(slotLayer.Find("Texture"), card.typeId, SkinType.Story);
            List<GemOne> gems = card.hero.gems;
            GemOne one = gems.Find(o => o.set_type == 1);
            GemOne two = gems.Find(o => o.set_type == 2);
            GemOne three = gems.Find(o => o.set_type == 3);
            Transform _res = slotLayer.Find("item_1");
            Transform _mat1 = slotLayer.Find("item_2");
            Transform _mat2 = slotLayer.Find("item_3");

            ReloadGemCell(_res, one != null?one.gemid:0);
            ReloadGemCell(_mat1, two != null ? two.gemid : 0);
            ReloadGemCell(_mat2, three != null ? three.gemid : 0);
            
            Util.OnClick(slotLayer.Find("btn_1"), g => {
                if (currentCard == null) return;
                Util.SetActiveSafe(slotLayer, false);
                Util.SetActiveSafe(heroLayer, false);
                OnMiddle();
            }, false);
        }
        else
        {
            Util.SetActiveSafe(slotLayer, false);
        }
        card_wrap.UpdateAllItem();
    }

    /// <summary>
    /// Draws one slot from an equipped gem entry; a null entry is drawn as an empty slot (id 0).
    /// </summary>
    void reloadGemLayer(Transform layer, GemOne one, int type)
    {
        int gemid = one != null ? one.gemid : 0;
        reloadGemLayer(layer, gemid, type);
    }
    /// <summary>
    /// Draws a slot: node "0" for empty, "1" for filled; the layer stays hidden while no hero is
    /// chosen. Slots 1 and 2 show attack or defence and slot 3 shows a skill. btn_2 removes the gem
    /// and btn_1 opens the equip view for this slot.
    /// </summary>
    void reloadGemLayer(Transform layer,int id,int type)
    {
        Util.SetActiveSafe(layer, false);
        Gem gem = Data.Gem.create(id);
        
        Util.SetActiveSafe(layer.Find("0"), gem == null);
        Util.SetActiveSafe(layer.Find("1"), gem != null);
        if (currentCard == null) return;
        Util.SetActiveSafe(layer.Find("btn_2"), gem != null);
        Util.SetActiveSafe(layer, true);
        if (gem != null)
        {
            ReloadGemCell(layer.Find("1/item"), id);
            Util.Text<string>(layer.Find("1/lv"), StrUtil.GetText("str_10468",gem.gem_lv));
            Util.Text<string>(layer.Find("1/name"), StrUtil.GetText(gem.gem_name));
            Util.Text<string>(layer.Find("1/info_1"),StrUtil.GetText(GemUtil.stringValue(gem)));
            Util.SetActiveSafe(layer.Find("1/info_1"), type < 3);
            Util.SetActiveSafe(layer.Find("1/info_2"), type < 3);
            Util.SetActiveSafe(layer.Find("1/info_3"), type > 2);
            Util.Text<int>(layer.Find("1/info_2"), type!=1? gem.gem_defence : gem.gem_attack);
            Util.Text<string>(layer.Find("1/info_3"), string.Empty);
            if (type == 3)
            {
                // Class 6 heroes use the gem's second skill id, every other class its first; an id
                // of 0 is used when the list is too short.
                int skid = currentCard.classId != 6 ? (gem.gem_skill_id.Count <= 0 ? 0 : gem.gem_skill_id[0]) : (gem.gem_skill_id.Count <= 1 ? 0 : gem.gem_skill_id[1]); 
                SkillData data = SkillData.create(skid);
                if (data!=null)
                {
                    Util.Text<string>(layer.Find("1/info_3"), data.skill_desc.description(gem.gem_lv));
                    Util.Text<string>(layer.Find("1/info_3/label"), StrUtil.GetText(data.skill_name));
                }
            }
            // Removing sends gemid 0; on success the old gem goes back to the local inventory as
            // one item before the hero's gem list is replaced.
            Util.OnClick(layer.Find("btn_2"), g => {
                StartCoroutine(ServerCommand.create(Command.GemSet, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                   .addPostValue("heroid", currentCard.hero.heroid)
                   .addPostValue("set_type", type)
                   .addPostValue("gemid", 0)
                   .send<GemSetResponce>((code, obj) =>
                   {
                       if (code != 0) return;
                       GemOne inFind = currentCard.hero.gems.Find(o => o.set_type == type);
                       if (inFind!=null)
                       {
                           ItemOne item = new ItemOne();
                           item.item_num = 1;
                           item.item_type = 6;
                           item.item_key = inFind.gemid + "";
                           PlayerData.Instance.addLoot(item);
                       }
                       currentCard.hero.gems = obj.hero.gems;
                       reloadGemLayer(layer, 0, type);
                       InitGemWrap();
                   }));
            },false);
        }
        Util.OnClick(layer.Find("btn_1"), g => {
            Util.SetActiveSafe(middle, false);
            fromGem = gem;
            OnSet(type);
        },false);
    }

    /// <summary>
    /// Opens the equip view for slot type and switches to the gem list, whose right side then shows
    /// the compare view.
    /// </summary>
    void OnSet(int type)
    {
        if (currentCard == null) return;
        SlotTag = type;
        Util.SetActiveSafe(setLayer, true);
        current = Panel.Package;
        OnGemRight();
    }

    /// <summary>
    /// Shows the hero's three slots in the middle view; the arrows step through the class's card
    /// list and wrap around at both ends.
    /// </summary>
    void OnMiddle()
    {
        Util.SetActiveSafe(middle, true);
        System.Action reload = () =>
           {
               Util.Text<string>(middle.Find("Title"), StrUtil.GetText(currentCard.cardName));
               if (currentCard != null)
               {
                   for (int index = 1; index <= 3; index++)
                   {

                       reloadGemLayer(middle.Find("item_" + index), currentCard.hero.gems.Find(one => one.set_type == index),index);
                   }
               }
           };
        System.Action<int> move = (dir) =>
        {
            if (currentCard == null) return;
            if (cards == null) return;
            if (cards.Count == 0) return;
            int index1 = cards.FindIndex(o => o.typeId == currentCard.typeId);
            if (index1 < 0) return;
            // Stepping wraps: with 5 cards, index 4 + 1 goes to 0 and index 0 − 1 goes to 4.
            index1 += dir;
            if (dir == 1)
            {
                if (index1 >= cards.Count)
                {
                    index1 = 0;
                }
            }
            else if (dir == -1)
            {
                if (index1 < 0)
                {
                    index1 = cards.Count - 1;
                }
            }
            currentCard = cards[index1];
            goTickCard(currentCard,false);
            reload();
        };
        reload();
        
        Util.OnClick(middle.Find("arrow/right"), g => {
            move(1);
        }, false);
        Util.OnClick(middle.Find("arrow/left"), g => {
            move(-1);
        }, false);
    }

    /// <summary>
    /// Clears every flag with all set to true, which does not select the first card again and so
    /// avoids a loop back into goTickCard, then marks only id.
    /// </summary>
    void TickCardSelected(int id)
    {
        ClearCardSelect(cards,true);
        if (cardSelects.ContainsKey(id))
        {
            cardSelects[id] = true;
        }
    }

    bool CardSelected(int id)
    {
        return cardSelects.ContainsKey(id) ? cardSelects[id] : false;
    }

    /// <summary>
    /// Resets every card's flag to false; Dictionary.Add throws on a repeated key, so the list must
    /// not hold two cards with the same typeId. Unless all is true, it also selects the first card,
    /// or none when the list is empty.
    /// </summary>
    void ClearCardSelect(List<HeroCard> cards,bool all = false)
    {
        cardSelects.Clear();
        cards.ForEach(o => {
            cardSelects.Add(o.typeId, false);
        });
        if(!all)goTickCard(cards.Count > 0 ? cards[0] : null);
    }
    /// <summary>
    /// Reloads the gem list for the selected tab and keeps a selection: the last drawn gem if it is
    /// still present, else the gem already flagged, else the first. Repos resets the scroll
    /// position.
    /// </summary>
    void InitGemWrap(bool repos = true)
    {
        List<InventoryItem> ingems = PlayerData.Instance.getLootsWithType(ItemType.Gem);
        gems = ingems.FindAll(o => o.ex_type == GemTag).OrderByDescending(o => o.lv ).ToList();
        UIScrollView scroll = gem_wrap.transform.parent.GetComponent<UIScrollView>();
        int row = 5;

        if (gems.Count > 0)
        {
            InventoryItem find = gems.Find(one => one.selected);
            if (lastGem!=null && gems.Exists(o => o.key == lastGem.key)) {
                goTick(lastGem);
                // A tiny scroll is applied when the earlier gem is restored.
                scroll.Scroll(0.001f);
            } else if (find == null) {
                goTick(gems[0]);
            } else {
                goTick(find);
            }
        }
        else
        {
            currentGem = null;
            gem_wrap.UpdateAllItem();
        }
        OnGemRight();
        // Same row formula as the hero grid with five per row: 7 gems give 7 / 5 = 1, then 1.5,
        // rounded up to 2 rows.
        gem_wrap.ResetIndex(Mathf.CeilToInt(gems.Count / row + .5f),true);
        gem_wrap.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            int index = -realIndex;
            Transform cell = go.transform;
            for (int i = 0; i < row; i++)
            {
                int abl = index * row + i;
                InventoryItem data = abl < 0 || abl >= gems.Count ? null : gems[abl];
                Transform item = cell.Find(string.Empty + i);
                if (item != null && data != null)
                {
                    item.gameObject.SetActive(true);
                    ReloadGemCell(item, data);
                    Util.OnClick(item.gameObject, g =>
                    {
                        goTick(data);
                    }, true);
                    Data.Gem detail = Data.Gem.create(int.Parse(data.key));
                    if(detail != null)
                    {
                        // A long press shows the gem's attack and defence; this is bound only when
                        // the gem config exists.
                        LongPressButton.Get(item.gameObject).OnLongPress = oo=>{
                            Util.Tip(StrUtil.GetText("攻击：{0} / 防御：{1}", detail.gem_attack, detail.gem_defence));
                        };
                        LongPressButton.Get(item.gameObject).OnRelease = oo => {
                        };
                    }
                }
                if (item != null && data == null)
                {
                    item.gameObject.SetActive(false);
                }
            }
        };
        gem_wrap.UpdateAllItem();
        if (repos) {
            gem_wrap.ResetPosition();
        }
    }
    public void OnGemPackage(){
        current = Panel.Package;
        InitGemWrap(false);
        OnGemRight();
    }
    public void OnGemSlot()
    {
        current = Panel.Slot;
        if (currentCard != null)
        {
            goTickCard(currentCard, true);
        }
    }
    /// <summary>
    /// Steps back one level: Entry leaves the scene; Package closes the equip view back to the
    /// middle view, or goes to Entry; Slot closes the middle view, or goes to Entry. Exploration
    /// views go back Award to Main, Formation to Ready, Ready to Stage (clearing the team), Stage
    /// to Main and Main to Entry.
    /// </summary>
    public void OnBack() {
        if(current == Panel.Entry)
        {
            HelixSingleton<SceneMgr>.Instance.Pop();
        }
        else if(current == Panel.Package)
        {
            if (Composition.gameObject.activeInHierarchy && setLayer.gameObject.activeInHierarchy) 
            {
                // Written to the field directly, so the setter's show and hide steps are skipped
                // while the middle view is reopened.
                _current = Panel.Slot;
                Util.SetActiveSafe(gemLayer, false);
                Util.SetActiveSafe(setLayer, false);
                OnMiddle();
            }
            else {
                Debug.Log("p1");
                Util.SetActiveSafe(gemLayer, false);
                current = Panel.Entry;
            }
            Util.SetActiveSafe(compLayer, false);
        }
        else if (current == Panel.Slot)
        {
            if (Composition.gameObject.activeInHierarchy && middle.gameObject.activeInHierarchy)
            {
                Util.SetActiveSafe(middle, false);
                if (currentCard != null)
                {
                    Util.SetActiveSafe(slotLayer, true);
                    goTickCard(currentCard, true); 
                }
                Util.SetActiveSafe(heroLayer, true);
            }
            else
            {
                Debug.Log("p2");
                Util.SetActiveSafe(heroLayer, false);
                current = Panel.Entry;
            }
        }
        else if(current == Panel.Main)
        {
            current = Panel.Entry;
        }
        else if(current == Panel.Stage)
        {
            current = Panel.Main;
        }
        else if (current == Panel.Ready)
        {
            team = new List<GemBond>();
            current = Panel.Stage;
        }else if(current == Panel.Formation)
        {
            current = Panel.Ready;
        }else if(current == Panel.Award)
        {
            OnMain();
        }
    }
    /// <summary>
    /// Localized chapter names in the same order as chapters, so a menu position equals a position
    /// in chapters; a new list is built on each access.
    /// </summary>
    List<string> ChapterNames {
        get {
            List<string> names = new List<string>();
            chapters.ForEach(o =>
            {
                names.Add(StrUtil.GetText(o.name));
            });
            return names;
        }
    }

    /// <summary>
    /// Returns the Explore child, instantiating it from resources on first use with its back button
    /// bound and left hidden until a view is shown.
    /// </summary>
    Transform Main
    {
        get
        {
            Transform gm = transform.Find("Explore");
            if (gm == null)
            {
                gm = NGUITools.AddChild(gameObject, ResLoader.Load("UI/Gem/Explore") as GameObject).transform;
                gm.name = "Explore";
                Util.OnClick(gm.Find("TopLeft/btnBack"), (go =>
                {
                    OnBack();
                }), false);
                gm.gameObject.SetActive(false);
            }
            return gm;
        }
    }

    /// <summary>
    /// Same lazy creation as Main for the Fusion prefab.
    /// </summary>
    Transform Composition
    {
        get
        {
            Transform gm = transform.Find("Fusion");
            if (gm == null)
            {
                gm = NGUITools.AddChild(gameObject, ResLoader.Load("UI/Gem/Fusion") as GameObject).transform;
                gm.name = "Fusion";
                Util.OnClick(gm.Find("TopLeft/btnBack"), (go => {
                    OnBack();
                }), false);
                gm.gameObject.SetActive(false);
            }
            return gm;
        }
    }
    /// <summary>
    /// One row of the stage list. Type 1 is a chapter stage with task as its server record (id 0
    /// locked, 1 unlocked); type 2 is an activity with active set and id holding the activeid.
    /// </summary>
    public class GemTaskOne
    {
        public int type;
        public int id;
        public string key;
        public bool unlock;
        public GemOneStage task;
        public GemActiveOne active;
        private GemStage _stage;
        private GemStage _boss_stage;
        /// <summary>
        /// The config is loaded from key on first access and cached.
        /// </summary>
        public GemStage stage {
            get {
                if(_stage == null) _stage = GemStage.create(key);
                return _stage;
            }
        }

        public GemStage boss_stage
        {
            get
            {
                // Boss key is "<chapter>_<stage>_<level>_2", for example "2_3_4_2", with level 1
                // when there is no server record.
                if (_boss_stage == null) _boss_stage = GemStage.create(stage.chapter + "_" + stage.stage + "_" + (task == null ? 1 : task.lv) + "_2");
                return _boss_stage;
            }
        }
        /// <summary>
        /// Data is cast to a stage record for type 1 and to an activity record for any other type,
        /// so it must match the type given.
        /// </summary>
        public static GemTaskOne create(int id, int type, string key, object data)
        {
            GemTaskOne info = new GemTaskOne();
            info.type = type;
            info.id = id;
            info.key = key;
            if (data != null)
            {
                if(type == 1)info.task = (GemOneStage)data;
                else info.active = (GemActiveOne)data;
            }
            return info;
        }
    }

    /// <summary>
    /// A complete bond of hero cards that is sent out as one unit; status mirrors the server's work
    /// or rest state (0 free, 1 working, 2 or more resting).
    /// </summary>
    public class GemBond
    {
        public List<HeroCard> members;

        public int status;
        public GemBond(List<HeroCard> ids, bool status)
        {
            this.members = ids;
        }

        /// <summary>
        /// Team size allowed when this bond leads, the captain included: the GemTeam config for the
        /// captain's level gives member + 1, or 1 when no config exists.
        /// </summary>
        public int memberNum
        {
            get
            {
                Data.GemTeam team = Data.GemTeam.create(this.captain.level);
                return team!=null?team.member + 1:1;
            }
        }
        /// <summary>
        /// Member typeIds each followed by ";", for example "101;102;"; used as the bond's identity
        /// when matching selections.
        /// </summary>
        public string bondTag
        {
            get
            {
                string tag = string.Empty;
                members.ForEach(o =>
                {
                    tag += o.typeId+";";
                });
                return tag;
            }
        }

        /// <summary>
        /// The member with the highest hero power; among equal powers the one listed last wins,
        /// since the sort is stable.
        /// </summary>
        public HeroCard captain
        {
            get
            {
                return members.OrderBy(o=>o.hero.ce).Last();
            }
        }

        /// <summary>
        /// Sums each member's power with the stage's crystal-level bonus (type and rate from
        /// crys_lv_require); with no stage the bonus type and rate are 0, and members no longer
        /// owned add nothing.
        /// </summary>
        public int bondCefix(GemStage stage)
        {
            int ce = 0;
            int type = 0;
            int rate = 0;
            if (stage != null)
            {
                type = stage.crys_lv_require[0];
                rate = stage.crys_lv_require[1];
            }
            members.ForEach(o=>{
                if (PlayerData.Instance.originCards.Exists(c => c.typeId == o.typeId)) ce += (int)o.ce_fix(type, rate);
            });
            return ce;
        }

        /// <summary>
        /// True once any member's hero has heroid; after a match later members cannot reset it.
        /// </summary>
        public bool Contain(int heroid)
        {
            bool result = false;
            members.ForEach(o =>
            {
                result = !result ? o.hero.heroid == heroid : true;
            });
            return result;
        }

        /// <summary>
        /// Grades the bond for a stage from power_require (total power wanted, power per hero,
        /// number of heroes counted). Each member's share of the per-hero power is capped at 1, and
        /// the grade is a level factor times total power over the wanted total. Example: shares 1,
        /// 0.8 and 0.5 with 2 counted drop 0.5, sum 1.8, one full share, giving 1.8 / 2 × 2 / 3 =
        /// 0.6; 2500 of 2000 total gives 1.25, so 0.75.
        /// </summary>
        public float Rate(GemStage stage)
        {
            int total_number = stage.power_require[0];
            int one_ce_req = stage.power_require[1];
            int chose_maxio_number = stage.power_require[2];
            int bonus_type = stage.crys_lv_require[0];
            int bonus_rate = stage.crys_lv_require[1];
            float total_ce = 0;
            List<float> valuesFixed = new List<float>();
            int all_chosen_ce = 0;
            float ce_collect = 0f;
            float levels_fix = 0f;
            float ce_fix = 0f;
            members.ForEach(o => {
                float st = o.ce_fix(bonus_type, bonus_rate);
                total_ce += st;
                valuesFixed.Add(Mathf.Min(1, st / one_ce_req));
            });
            // Counts the members that reach the full per-hero power, capped at the number of
            // heroes counted.
            all_chosen_ce = Mathf.Min(valuesFixed.FindAll(o => { return o == 1; }).Count, chose_maxio_number);
            switch (chose_maxio_number)
            {
                // Zero counted heroes sets the collected share to 1, one takes the best share, two
                // drop the weakest share and add the rest, and three add every share.
                case 0:ce_collect = 1;break;
                case 1:
                    ce_collect = valuesFixed.OrderBy(o=>o).Last(); 
                    break;
                case 2:
                    valuesFixed.Remove(valuesFixed.OrderBy(o => o).First());
                    valuesFixed.ForEach(o => ce_collect += o);
                    break;
                case 3:
                    valuesFixed.ForEach(o => ce_collect += o);
                    break;
            }
            
            levels_fix = (float)ce_collect / chose_maxio_number * (1 + all_chosen_ce) / (chose_maxio_number + 1);
            ce_fix = (float)total_ce / total_number;
            Debug.Log(levels_fix);
            Debug.Log(ce_fix);
            return levels_fix * ce_fix;
        }
    }

    /// <summary>
    /// Views of the gem screen handled by the current setter and OnBack: Entry, Package and Slot
    /// belong to the menu and the Fusion half, Main through Award to the Explore half.
    /// </summary>
    public enum Panel {
        Entry,
        Package,
        Slot,
        Main,
        Stage,
        Ready,
        Formation,
        Award 
    };
}
