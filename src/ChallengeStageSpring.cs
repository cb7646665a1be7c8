/*
 * Drives a stage challenge popup. reload fills the stage text, cost icon, award slots and stored
 * team, and wires the fight, formation, back and backdrop clicks. A FormationPanel child is
 * created from a resource on first access. It reports member changes to onTeam, which redraws the
 * team heads, and saves to onFormationSaved, which stores the hero ids locally for Custom maps and
 * through a server command otherwise. Fighting sends the team's hero ids to a server command
 * chosen by map type and, on success, starts the battle. Sn, derived from the map data set by
 * reload, keys the team in storage and in server calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TuituStageinfo = Data.TuituStageinfo;

public class ChallengeStageSpring : MonoBehaviour
{
    public Transform desc;
    public Transform name;
    public Transform cost;
    public Transform enemylv;

    public Transform btnFormation;
    public Transform btnFight;
    public Transform gridTeam;
    public Transform gridAward;

    /// <summary>
    /// Team used for fighting and saving. reload sets it from stored data, and it is rebuilt after
    /// a successful server save; onTeam draws formation.mainTeam instead.
    /// </summary>
    Team team;
    SpringMapDataBase mapDataBase;
    #region mono methods
    /// <summary>
    /// Reading formation here creates the panel child if it is missing, so the handlers are
    /// attached before reload runs.
    /// </summary>
    void Awake()
    {
        formation.addMember += (card) => { onTeam(); };
        formation.removeMember += (card) => { onTeam(); };
        formation.saveMember += () => { Debug.Log("save"); onFormationSaved(); };
    }
    void Start()
    {

    }

    void Update()
    {
    }
    #endregion
    public void reload(SpringMapDataBase _mapDataBase)
    {
        mapDataBase = _mapDataBase;
        TuituStageinfo curStage = mapDataBase.curStageInfo;

        // The cost label is shown only for the Repeat attack type, but its text is set either way.
        Util.SetActiveSafe(cost, mapDataBase.attackType == SpringMapDataBase.AttackType.Repeat);
        Util.Text(cost, mapDataBase.consumeItem.item_num);

        Util.Text(desc, StrUtil.GetText(curStage.stage_desc));
        Util.Text(name, StrUtil.GetText(curStage.stage_name));
        Util.Text(enemylv, mapDataBase.enemyLv);

        // info
        var costIcon = cost.Find("tex_icon");
        var spriteIcon = cost.Find("GameObject");
        // An empty texture path selects the sprite icon; otherwise the texture icon is shown and
        // the sprite is hidden.
        if (string.IsNullOrEmpty(mapDataBase.consumeItemTexPath))
        {
            Util.SetActiveSafe(costIcon, false);
            Util.SetActiveSafe(spriteIcon, true);
            Util.SpriteName(spriteIcon, mapDataBase.consumeItemSpName);
        }
        else
        {
            Util.SetActiveSafe(costIcon, true);
            Util.SetActiveSafe(spriteIcon, false);
            Util.DoTexture(costIcon, mapDataBase.consumeItemTexPath);
        }
        Util.OnClick(btnFight, (go) =>
        {
            // A missing or memberless team stops the fight with a tip.
            if(team == null || (team != null && team.members.Count <= 0))
            {
                Util.Tip(StrUtil.GetText("请先配置阵容"));
                return;
            }
            HelixSingleton<SceneMgr>.Instance.Save ();
            var stage = new StageInfo(curStage);
            if (stage == null) return;
            StartCoroutine(onFight(stage, mapDataBase));
        });
        Util.OnClick(btnFormation, (go) =>
        {
            Util.SetActiveSafe(formation.transform, true);
        });
        Util.OnClick(transform.Find("btnBack"), (go) =>
        {
            Destroy(gameObject);
        });
        Util.OnClick(transform.Find("black"), (go) =>
        {
            Destroy(gameObject);
        });

        if(gridAward != null)
        {
            var awards = curStage.awards(false);
            // Fills eight award slots: slot i shows awards[i] or is hidden, so 3 awards leave
            // slots 3 to 7 hidden. gridAward needs at least eight children for GetChild.
            for (int i = 0; i < 8; i++)
            {
                var award = gridAward.GetChild(i);
                var one = i >= awards.Count ? null : awards[i];
                if (award != null && one != null)
                {
                    Util.updateAwardBox(award, one);
                }
                if (award != null)
                {
                    Util.SetActiveSafe(award, one != null);
                }
            }
        }
        // Custom maps read the team locally by the string Sn; other maps read it from player data
        // by Sn parsed as an int, e.g. "205".
        team = new Team(string.Empty);
        // Excluded card ids are handed to the panel before the team is set.
        formation.existHeros = mapDataBase.GetExcludeCardIds();
        if(mapDataBase.mapType == SpringMapDataBase.MapType.Custom)// 自定义副本从本地读取阵容
        {
            team = PlayerData.Instance.GetTeamLocal(Sn);
        }
        else
        {
            team = PlayerData.Instance.GetTeam(int.Parse(Sn));
        }
        formation.setTeam(team);
        onTeam();
    }

    void onFormationSaved()
    {
        if (mapDataBase == null) return;
        var curStage = mapDataBase.curStageInfo;
        if (curStage == null) return;

        // Joins the hero ids with '_' and trims the trailing separator, so 3, 7, 9 gives "3_7_9";
        // teamTo keeps the same ids as ints. An empty team returns without saving.
        string heroids = string.Empty;
        List<int> teamTo = new List<int>();
        if(team.members.Count > 0)
        {
            team.members.ForEach(card => {
                heroids += card.hero.heroid + "_";
                teamTo.Add(card.hero.heroid);
            });
            heroids = heroids.Substring(0, heroids.Length - 1);
        }
        if(heroids.Length == 0)
        {
            return ;
        }

        if(mapDataBase.mapType == SpringMapDataBase.MapType.Custom)
        {
            PlayerData.Instance.SaveTeamLocal(Sn, heroids);
        }
        else
        {
            // On code 0, the team is rebuilt from teamTo and stored in player data, and the
            // guide-ended event fires.
            StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FormationSave).addPostValue("heroids", heroids).addPostValue("sn", Sn).send<CommandDataObjects.FormationSaveResponce>((code, obj) =>
                {
                    if(code == 0)
                    {
                        // 保存的时候就要拷贝，不然切换英雄会影响缓存(似乎切换才会？)
                        team = new Team(int.Parse(Sn), teamTo);
                        PlayerData.Instance.SaveTeam(int.Parse(Sn), teamTo);
                        EventMgr.Ins.DoEvent(EvtType.Guide_Ended);

                    }
					// The panel closes whatever the response code is.
					Util.SetActiveSafe(formation.transform, false);
                }));
        }
    }
    string Sn
    {
        get
        {
            // Without map data or a current stage, Sn falls back to "201".
            if (mapDataBase == null) return 201 + string.Empty;
            var curStage = mapDataBase.curStageInfo;
            if (curStage == null) return 201 + string.Empty;

            // A Custom map with a live Custom_PVE activity uses the key
            // playerID_activityId_stageId.
            if(mapDataBase.mapType == SpringMapDataBase.MapType.Custom && GameActivityFactory.Instance.GetGameActivity(ACTIVITY_TYPE.Custom_PVE) != null)
            {
                return PlayerData.Instance.playerID + "_" + GameActivityFactory.Instance.GetGameActivity(ACTIVITY_TYPE.Custom_PVE).id + "_" + curStage.stage_id;
            }
            else
            {
                // Otherwise 200 is added to type_id, or to stage_id when type_id is 12: type 5
                // gives "205", and type 12 with stage 30 gives "230".
                int typeoffset = 200;
                return (typeoffset + (curStage.type_id != 12 ? curStage.type_id : curStage.stage_id)).ToString();    // temp deal 12's stage: preson, refer with server data
            }
        }
    }
    IEnumerator onFight(StageInfo stage, SpringMapDataBase mapDataBase)
    {
        // A zero wait defers the fight by a frame.
        yield return new WaitForSeconds(0);
        if (stage != null)
        {
            List<string> ids = new List<string>();
            if(team != null)
            {
                team.members.ForEach(one => {
                    ids.Add(one.hero.heroid + "");
                });
            }
            fight(ids, stage, mapDataBase);
        }
    }

    void fight(List<string> ids, StageInfo stage, SpringMapDataBase mapDataBase, System.Action<object> successDo = null)
    {
        // Only TuiTu and Custom maps send a battle request; other map types do nothing.
        if (mapDataBase.mapType == SpringMapDataBase.MapType.TuiTu)
        {
            StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SpringBattle).addPostValue("heroids", string.Join("_", ids.ToArray())).addPostValue("typeid", stage.info.type_id).send<CommandDataObjects.SpringBattleResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        // For type 13 the stage comes from the server's stageid under the key
                        // map_id_13_stageid, so map 4 with stageid 2 gives "4_13_2". An unknown
                        // key leaves stage null and no battle starts.
                        if (stage.info.type_id == 13)
                        {
                            var stageInfo = TuituStageinfo.create(stage.info.map_id + "_13_" + obj.stageid);
                            stage = stageInfo != null ? new StageInfo(stageInfo) : null;
                        }
                        // 非法stage
                        if(stage == null)
                        {
                            return;
                        }

                        // The current stage is stored before the battle starts; the end callback
                        // passes win to the controller if one exists.
                        PlayerData.Instance.currentStage = stage;
                        BattleSceneController.createBattle(stage, null, obj.random_number,BattleType.PVE, (win, report) => {
                            if (BattleSceneController.Instance != null)
                                BattleSceneController.Instance.BattleEnd(win);
                        }, team.members);
                    }
                }));
        }
        else if (mapDataBase.mapType == SpringMapDataBase.MapType.Custom)
        {
            // Custom battles send the stage id where TuiTu sends the type id.
            StartCoroutine(ServerCommand.create(CommandDataObjects.Command.CustompveBattle).addPostValue("heroids", string.Join("_", ids.ToArray())).addPostValue("stage", mapDataBase.curStageInfo.stage_id).send<CommandDataObjects.CustompveBattleResponce>((code, obj) =>
                {
                        if (code == 0)
                        {

                            PlayerData.Instance.currentStage = stage;
                            // After success, the consume item cost is deducted locally, and the
                            // battle uses the monsters and background from the server response.
                            PlayerData.Instance.reduceLoot(mapDataBase.consumeItem.item_key, (ItemType)mapDataBase.consumeItem.item_type, mapDataBase.consumeItem.item_num);
                            BattleSceneController.createBattle(stage, null,obj.random_number, BattleType.CustomPVE, (win, report) => {
                            if (BattleSceneController.Instance != null)
                                BattleSceneController.Instance.BattleEnd(win);
                        }, team.members, 0, string.Empty, mapDataBase.GetMonsters(obj), Data.MapConfig.create(obj.background));
                    }
                }));
        }
    }
    /// <summary>
    /// Draws the panel's main team, not the team field: each gridTeam child i shows member i or is
    /// hidden when there are fewer members.
    /// </summary>
    void onTeam()
    {
        Debug.Log("on team");
        var team = formation.mainTeam;
        if (team == null || gridTeam == null) return;
        for (int i = 0; i < gridTeam.childCount; i++)
        {
            var head = gridTeam.GetChild(i);
            var card = i >= team.members.Count ? null : team.members[i];
            Util.Head(head, card);
            Util.SetActiveSafe(head, card != null);
        }
    }

    /// <summary>
    /// Looks up the "UI_Formation" child on every access. On a miss it loads the "c/UI_Formation"
    /// prefab, adds it as a child and renames it so later lookups find it.
    /// </summary>
    FormationPanel formation
    {
        get
        {
            var child = transform.Find("UI_Formation");
            if (child == null)
            {
                var obj = NGUITools.AddChild(gameObject, ResLoader.Load("c/UI_Formation") as GameObject);
                obj.name = "UI_Formation";
                child = obj.transform;
            }
            return child.GetComponent<FormationPanel>();
        }
    }
}
