/*
 * Shows one challenge stage. reload fills the texts, award boxes and buttons, and hands an empty
 * team to a formation panel that is created as a child when first needed. Member changes in that
 * panel redraw the team heads, and saving it hides the panel. The fight button starts a PVE battle
 * with the team's members and requires at least one member.
 */
using CommandDataObjects;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡内容
/// </summary>
public class ChallengeStageSakura : MonoBehaviour {
    /// <summary>
    /// Team handed to the formation panel in reload; the fight button reads its members.
    /// </summary>
    Team team;
    public Transform desc;
    public Transform name;
    public Transform enemylv;
    public Transform btnFormation;
    public Transform btnFight;
    public Transform gridTeam;
    public Transform gridAward;

    void Awake () {
        // Reading formation here creates the UI_Formation child if it is missing, so these
        // handlers attach to that instance.
        formation.addMember += card => {
            //刷新sakura界面
            onTeam ();
        };
        formation.removeMember += card => {
            //刷新sakura界面
            onTeam ();
        };
        formation.saveMember += () => {
            UnityEngine.Debug.Log("save");
            //特殊存储方法，不保存到主服
            saveFormation ();
            Util.SetActiveSafe (formation.transform, false);
        };
    }

    void Start () {

    }

    void Update () {

    }

    public void reload (Data.TuituStageinfo stage, int status) {
        Util.Text (desc, StrUtil.GetText (stage.stage_desc));
        Util.Text (name, StrUtil.GetText (stage.stage_name));
        Util.Text (enemylv, stage.rec_lv + PlayerData.Instance.level);

        Util.OnClick (btnFight, go => {
            //未配置阵容错误
            if (team == null || (team != null && team.members.Count <= 0)) {
                Util.Tip (StrUtil.GetText ("请先配置阵容"));
                return;
            }
            // The scene state is saved and the stage stored on PlayerData before the battle is
            // created.
            HelixSingleton<SceneMgr>.Instance.Save ();

            StageInfo stageInfo = new StageInfo (stage);
            PlayerData.Instance.currentStage = stageInfo;
            BattleSceneController.createBattle (stageInfo, null, 0, BattleType.PVE, (win, report) => {
                if (BattleSceneController.Instance != null)
                    BattleSceneController.Instance.BattleEnd (win);
            }, team.members);

        }, false);
        Util.OnClick (btnFormation, go => {
            Util.SetActiveSafe (formation.transform, true);
        }, false);
        Util.OnClick (transform.Find ("btnBack"), go => {
            GameObject.Destroy (gameObject);
        }, false);
        Util.OnClick (transform.Find ("black"), go => {
            GameObject.Destroy (gameObject);
        }, false);
        if (gridAward != null) {
            var awards = stage.awards ();
            // Walks eight award boxes. Box i shows award i and is hidden when the stage has fewer
            // awards.
            for (var i = 0; i < 8; i++) {
                Transform box = gridAward.GetChild (i);
                List<int> award = i >= awards.Count ? null : awards[i];
                if (box != null && award != null)
                    box.updateAwardBox (award);
                if (box != null)
                    Util.SetActiveSafe (box, award != null);
            }
        }

        //初始化team
        team = new Team (string.Empty);
        // Each reload starts from a new unnamed team and offers the player's sakura hero list;
        // onTeam then draws the heads.
        formation.setTeam (team, true, PlayerData.Instance.sakuraExistHeros, false);
        onTeam ();
    }

    private void onTeam () {
        UnityEngine.Debug.Log("on team");
        // Reads the panel's mainTeam rather than the field. Fills one head per child of gridTeam
        // and hides heads past the member count.
        var team = formation.mainTeam;
        if (team == null || gridTeam == null)
            return;
        for (int i = 0; i < gridTeam.childCount; i++) {
            var head = gridTeam.GetChild (i);
            var card = i >= team.members.Count ? null : team.members[i];
            Util.Head (head, card);
            Util.SetActiveSafe (head, card != null);
        }
    }

    private void saveFormation () {
        string heroids = string.Empty;
        List<int> teamTo = new List<int> ();
        // Joins hero ids with underscores and trims the trailing one, so ids 12 and 34 give 12_34.
        // An empty team leaves the string empty, and the method returns.
        if (team.members.Count > 0) {
            team.members.ForEach (card => {
                heroids += card.hero.heroid + "_";
                teamTo.Add (card.hero.heroid);
            });
            heroids = heroids.Substring (0, heroids.Length - 1);
        }
        if (heroids.Length == 0)
            return;
    }

    FormationPanel formation {
        get {
            // Finds the panel by name and instantiates the prefab under this object the first
            // time; naming the copy lets later lookups find it.
            var fp = transform.Find ("UI_Formation");
            if (fp == null) {
                var fpGo = NGUITools.AddChild (gameObject, ResLoader.Load ("c/UI_Formation") as GameObject);
                fpGo.name = "UI_Formation";
                fp = fpGo.transform;
            }
            return fp.GetComponent<FormationPanel> ();

        }
    }
}
