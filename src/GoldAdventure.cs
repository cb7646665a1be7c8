/*
 * Lists the gold adventure modes, shows the chosen stage's cost, recommended level, rewards and
 * team, and launches its battle. init builds one GoldAdventureData per mode and binds each to an
 * entry slot. Clicking an entry runs openStage, which refreshes that data from the server,
 * restores the last saved team and opens the popup. The popup's formation button edits avtTeam in
 * a lazily created formation panel. Its launch button runs enterBattle and then starts a PVE
 * battle seeded with the server's random number.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;
using Data;

public class GoldAdventure : MonoBehaviour
{
    /// <summary>
    /// Created from the c/UI_Formation resource on first access and found again by the name set
    /// below, so that name must stay UI_Formation.
    /// </summary>
    FormationPanel formation
    {
        get
        {
            Transform ts = transform.Find("UI_Formation");
            if (ts == null)
            {
                GameObject go = NGUITools.AddChild(gameObject, ResLoader.Load("c/UI_Formation") as GameObject);
                go.name = "UI_Formation";
                ts = go.transform;
            }
            return ts.GetComponent<FormationPanel>();
        }
    }
    List<GoldAdventureData> goldAdventures;
    /// <summary>
    /// Static, so it is shared across instances and kept after this panel is gone.
    /// </summary>
    static public GoldAdventureData curGoldAdventureData;
    Team avtTeam;

    void Start()
    {
        init();
    }

    void init()
    {
        goldAdventures = new List<GoldAdventureData>();
        // The true entry gets typeId 16 and the false one 17, in this slot order.
        goldAdventures.Add(new GoldAdventureData(true));
        goldAdventures.Add(new GoldAdventureData(false));
        avtTeam = new Team(false);
        formation.setTeam(avtTeam);
        Util.OnClick(transform.Find("TopLeft/btn_back"), go => SceneMgr.Instance.Pop());
        updateEntry();
    }

    void updateEntry()
    {
        var entry = transform.Find("objs_entry");
        if (entry == null) { return; }
        System.Action<Transform, GoldAdventureData> addEntry = (panel, data) =>
        {
            Util.Text(panel.Find("lb_title"), data.mapName);
            Util.Text(panel.Find("lb_desc"), data.mapDesc);
            Util.OnClick(panel, go =>
            {
                openStage(data, obj =>
                {
                    // The team is rebuilt from the server's last_formation before the popup reads
                    // it.
                    avtTeam = new Team(obj.last_formation);
                    updateAdventurePopup(data);
                });
            });
        };
        // Entry slots match goldAdventures by index, and slots without data are hidden, so with
        // two modes a third child is hidden.
        for (int i = 0; i < entry.childCount; i++)
        {
            var child = entry.GetChild(i);
            if (goldAdventures.Count > i)
            {
                child.gameObject.SetActive(true);
                addEntry(child, goldAdventures[i]);
            }
            else {
                child.gameObject.SetActive(false);
            }
        }       
    }

    void updateAdventurePopup(GoldAdventureData data)
    {
        Transform panel = transform.Find("AdventurePopup");
        if (panel == null) { return; }
        panel.gameObject.SetActive(true);
        Util.Text(panel.Find("lb_title"), data.stageName);
        Util.Text(panel.Find("lb_desc"), data.stageDesc);
        Util.Text(panel.Find("lb_gold_cost"), data.goldCost);
        Util.Text(panel.Find("lb_lv_recommend"), data.lvRecommend);
        // Reads the avtTeam field at call time, so it shows whichever team is current, including
        // one replaced by a later openStage. Each grid child shows one member; children beyond the
        // team size are hidden.
        System.Action updateFormationHead = () =>
        {
            
            var grid = panel.Find("grid_formation").GetComponetSafe<UIGrid>();
            if (grid != null)
            {
				for (int i=0;i<grid.transform.childCount;i++)
                {
                    Transform child = grid.transform.GetChild(i);
                    if (avtTeam.members.Count > i)
                    {
                        child.gameObject.SetActive(true);
                        var card = avtTeam.members[i];
                        child.Find("Star").GetComponetSafe<StarLayer>().star = card.star;
                        Util.SpriteName(child.Find("type"), "F" + card.classId);
                        Util.SpriteName(child.Find("box"), Util.Color2Circle(card.color));
                        Util.Text(child.Find("lv"), "Lv " + card.level);
                        Util.DoSkin(child.Find("icon"), card.typeId, SkinType.Head);
                    }
                    else {
                        child.gameObject.SetActive(false);
                    }
                }
            }
        };
        updateFormationHead();
        var reward = panel.Find("grid_award").GetComponetSafe<UIGrid>();
        if (reward != null)
        {
            for (int i = 0; i < reward.transform.childCount; i++)
            {
                Transform child = reward.transform.GetChild(i);
                if (data.awardsList.Count > i)
                {
                    child.gameObject.SetActive(true);
                    var award = data.awardsList[i];
                    Util.updateAwardBox(child, award, string.Empty);

                }
                else {
                    child.gameObject.SetActive(false);
                }
            }
        }
        Util.OnClickBtn(panel.Find("btn_back"), () => Util.SetActiveSafe(panel, false), true);
        Util.OnClick(panel.Find("bg_black"), go => Util.SetActiveSafe(panel, false));
        Util.OnClick(panel.Find("btn_formation"), go =>
        {
            formation.setTeam(avtTeam);
            // Adding or removing a member in the formation panel redraws the heads at once.
            formation.addMember = card =>
            {
                updateFormationHead();
            };
            formation.removeMember = card => {
                updateFormationHead();
            };
            formation.saveMember = () => {

            };
            formation.gameObject.SetActive(true);
        });
        Util.OnClick(panel.Find("btn_launch"), go =>
        {     
            // Team ids are read at click time, so formation edits made before launch are included.
            enterBattle(avtTeam.GetIDStr(), data.typeId, data.stageId, obj =>
            {
                SceneMgr.Instance.Save();
                PlayerData.Instance.currentStage = data.stageInfo;
                BattleSceneController.createBattle(data.stageInfo, null, obj.random_number, BattleType.PVE,
                      (win, r) =>
                      {
                          // BattleEnd is skipped when no controller instance exists.
                          if (BattleSceneController.Instance != null)
                          {
                              BattleSceneController.Instance.BattleEnd(win);
                          }
                      }, avtTeam.members);
            });
        });
    }

    #region UDP
    /// <summary>
    /// On a non-zero code nothing changes and no popup opens.
    /// </summary>
    void openStage(GoldAdventureData data,System.Action<GoldendungeonShowResponce> successDo = null)
    {
        StartCoroutine(ServerCommand.create(Command.GoldendungeonShow)
            .addPostValue("typeid", data.typeId)
            .send<GoldendungeonShowResponce>((code, obj) => {
                if (code == 0)
                {
                    // Set only on success and before UpdateData and successDo, so the callback and
                    // popup see the refreshed stage, floor and texts.
                    curGoldAdventureData = data;
                    data.UpdateData(obj);
                    if (successDo != null)
                    {
                        successDo(obj);
                    }
                }
            }));
       
    }

    void enterBattle(string heroIds,int typeId,int stageId,System.Action<GoldendungeonBattleResponce> successDo = null)
    {
        StartCoroutine(ServerCommand.create(Command.GoldendungeonBattle)
            .addPostValue("heroids", heroIds)
            .addPostValue("typeid", typeId)
            .addPostValue("stageid", stageId)
            .send<GoldendungeonBattleResponce>((code, obj) =>
            {
                if (code == 0)
                {
                    // Only mode 17, the entry built with lowRatio false, deducts a coin locally;
                    // mode 16 leaves the inventory untouched here.
                    if (typeId == 17)// 普通，花费一个幸运金币
                    {
                        PlayerData.Instance.reduceLoot(Util.ResItemID(ResType.LuckyCoin).ToString(), ItemType.Other, 1);
                    }

                    if (successDo != null)
                    {
                        successDo(obj);
                    }
                }
            }));
    }
    #endregion
}
