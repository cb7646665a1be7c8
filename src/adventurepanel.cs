/*
 * Drives the adventure screen: a scrolling list of three maps, a stage popup with difficulty
 * toggles and reward icons, a formation editor, and sweep and battle buttons. Clicking a map
 * checks its unlock state, either from PlayerData's cache or through a PveShowmap request. It then
 * sets currentMapId and opens the popup at the stage stored in PlayerPrefs for that map and
 * player. The popup, team and buttons all read the shared currentMapId and currentStageId, so
 * currentMapId must be set before the popup opens. The team lives in PlayerData slot
 * currentMapId+1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Data;

public class AdventurePanel : MonoBehaviour
{
	/// <summary>
	/// Labels for the difficulty toggles, indexed by each toggle's child position under Tips, so
	/// that node can hold at most four children.
	/// </summary>
	string[] diffNames = new string[]{"简单","普通","困难","深渊"};
	UnityEngine.Transform popup
	{
		get
		{
			return transform.Find("AdventurePopup");
		}
	}
	UnityEngine.GameObject scroll
	{
		get
		{
			return transform.Find("container").gameObject;
		}
	}
	int currentMapId;
	int currentStageId;
	Team teamcache;
	UnityEngine.Transform resBar;
	/// <summary>
	/// Creates the formation prefab under this panel on first access and names it UI_Formation, so
	/// every later access finds the same instance.
	/// </summary>
	FormationPanel formation
	{
		get
		{
			UnityEngine.Transform t = transform.Find("UI_Formation");
			if(t == null)
			{
				UnityEngine.GameObject go = NGUITools.AddChild(gameObject,ResLoader.Load("c/UI_Formation") as UnityEngine.GameObject);
				go.name = "UI_Formation";
				t = go.transform;
			}
			return t.GetComponent<FormationPanel>();
		}
	}
	/// <summary>
	/// Hooks the formation editor's events, and touching formation here also creates it. Adding
	/// ignores a hero already in team, removing drops every copy of that hero id, and each change
	/// redraws and stores the grid.
	/// </summary>
	void Awake()
	{
		formation.addMemberX += (card,go)=>{
			if(!team.Contains(card.hero.heroid))
			{
				team.Add(card.hero.heroid); 
			}
			reloadTeamGrid();
		};
		formation.removeMemberX += (card,go)=>{
			team.RemoveAll(delegate(int o) {
				return o == card.hero.heroid;
			});
			reloadTeamGrid();
		};
		formation.saveMember += ()=>
		{
			saveFormation();
			toggleTeam(false);
		};
		// The popup's toggles and three buttons are hidden while bvisable is true and shown again
		// when it is false.
		formation.startEnd += (bvisable) => {
			if(popup == null)return;
			popup.Find("Tips").gameObject.SetActive(!bvisable);
			popup.Find("btn").gameObject.SetActive(!bvisable);
			popup.Find("btn_1").gameObject.SetActive(!bvisable);
			popup.Find("btn_2").gameObject.SetActive(!bvisable);
		};
	}

	List<Data.TuituMapinfo> mapList = new List<Data.TuituMapinfo>();
	List<int> team = new List<int>();
	void Start()
	{
		Util.OnClick(transform.Find("TopLeft/btnBack/"), (go) =>
		             {
			HelixSingleton<SceneMgr>.Instance.Pop();
			
		}
		             );

		// Map keys use the same 4 that every request here sends as type; the reversal puts 3_4 at
		// index 0.
		mapList.Add(Data.TuituMapinfo.create("1_4"));
		mapList.Add(Data.TuituMapinfo.create("2_4"));
		mapList.Add(Data.TuituMapinfo.create("3_4"));
		mapList.Reverse();

		MyWrapContent wc = transform.Find("container/Scroll View/wrap").GetComponent<MyWrapContent>();
		
		UIScrollView scroll = Util.GetComponetSafe<UIScrollView>(transform.Find("container/Scroll View"));
		wc.ResetIndex(mapList.Count,true);
		wc.onInitializeItem = (go,i,r) =>
		{
			// Row values are negated into list indexes: r of 0, -1 and -2 gives 3_4, 2_4 and 1_4.
			// Any other r hides the row's children.
			int idx = -r;
			UnityEngine.Transform item = go.transform;
			bool visable = idx>=0 && idx<mapList.Count;
			NGUITools.SetActiveChildren(item.gameObject,visable);
			if(visable)
			{
				Data.TuituMapinfo info = mapList[idx];
				Util.Text(item.Find("title"),info.map_name);
				Util.Text(item.Find("Label_2"),info.map_desc.Replace('|','\n'));
				item.Find("Label_1").gameObject.SetActive(false);
				item.Find("Label_3").gameObject.SetActive(false);
				Util.DoTexture(item.Find("Texture"),"UI/Adventure/" + info.map_pic,false,false);
				Util.OnClick(item,delegate(GameObject who) {
					// A locked map only shows its unlock level. An unlocked one becomes
					// currentMapId and opens at the stage stored under its map-and-uid key, or at
					// stage 1 if nothing is stored yet.
					System.Action<CommandDataObjects.PveShowmapResponce> donext = (obj)=>{
						if(obj.unlock == 0)
						{
							Util.Tip(string.Format(StrUtil.GetText("str_10001"),info.unlock_lv));
							return;
						}
						currentMapId = info.map_id;
						string key = string.Format("adv_map_{0}_{1}",currentMapId,PlayerData.Instance.uid);
						int unlock = PlayerPrefs.GetInt(key,1);
						StartCoroutine(reloadStagePanel(unlock));
					};
					CommandDataObjects.PveShowmapResponce chche = PlayerData.Instance.GetMapOne(info.map_id,4);
					if(chche == null)
					{
						// The request runs on ServerSender, so it can finish after this panel is
						// gone. The response is cached first, and the popup step runs only if the
						// panel still exists.
						ServerSender.Instance.StartCoroutine(
							ServerCommand.create(CommandDataObjects.Command.PveShowmap,
						                     ServerCommand.URLType.Game,
						                     ServerCommand.SendType.Get).
							addPostValue<int>("mapid",info.map_id).addPostValue<int>("type",4).
							send<CommandDataObjects.PveShowmapResponce>((code,obj)=>{
							if(code == 0)
							{
								PlayerData.Instance.SetMapOne(obj,4);
								if(!Util.GoExist(this))return;
								donext(obj);
							}
						})
						                     );
					}
					else
					{
						donext(chche);
					}
				});
			}
		};
		ResourcesController con = GetComponentInChildren<ResourcesController>();
		if(con!=null)
		{
			// Buying attempts is refused once adventureBuyTms reaches the VIP level's
			// map_adventure count. The price is the cost entry for the current purchase count,
			// clamped to the last entry: with three costs and five purchases, index 2 is used.
			con.OnCountClick+=(go)=>{
				int max = Data.Vip.create(PlayerData.Instance.vip).count["map_adventure"];
				if(PlayerData.Instance.adventureBuyTms >= max)
				{
					Util.Tip(StrUtil.GetText("str_10166"));
					return;
				}
				int limit = 0;Data.Vip vip = Data.Vip.create(PlayerData.Instance.vip);
				if(vip!=null)
					vip.count.TryGetValue("map_adventure",out limit);								
				int cost = 0;
				Data.VipCostInfo cinfo = VipCostInfo.create("map_adventure");
				List<int> costlist;
				if(cinfo != null)
				{
					costlist = cinfo.cost;
					cost = costlist[PlayerData.Instance.adventureBuyTms <= costlist.Count-1 ? PlayerData.Instance.adventureBuyTms : costlist.Count-1];
				}
				string content = string.Format((StrUtil.GetText("str_10315")),limit,StrUtil.GetText("str_10317"),(PlayerData.Instance.adventureBuyTms +1),cost,1,StrUtil.GetText("str_10319"));
				Util.Alert(content,true,()=>{
					StartCoroutine(ServerCommand.create(CommandDataObjects.Command.PveBuytms,ServerCommand.URLType.Game,ServerCommand.SendType.Get)
					               .addPostValue<int>("mapid",1).addPostValue<int>("type",4).addPostValue<int>("stageid",1).
					               send<CommandDataObjects.PveBuytmsResponce>((code,obj)=>{
						if(code == 0)
						{
						}
					},go.transform)
					               );
				});
			};
			con.OnCountReload+=(go) =>
			{
				Util.Text(go.transform,PlayerData.Instance.adventureTms + "/4");
			};
		}
		// Passes the local UIScrollView rather than the scroll property; reset waits one
		// fixed-update step before resetting its position and skips a missing view.
		StartCoroutine(reset(scroll));

		// Heroes are fetched only when none are cached, so the formation editor has cards to list.
		if(PlayerData.Instance.cards.Count == 0)
		ServerSender.Instance.StartCoroutine(
			ServerCommand.create(CommandDataObjects.Command.HeroAll,
			                     ServerCommand.URLType.Game,
			                     ServerCommand.SendType.Get)
			.send<CommandDataObjects.HeroAllResponce>((code,obj)=>{
				PlayerData.Instance.SetHeroAll(obj.heros,true);
			}));
	}

	IEnumerator reset(UIScrollView view)
	{
		yield return new WaitForFixedUpdate();
		if(view != null)
		view.ResetPosition();
	}

	/// <summary>
	/// When tempContinueFlag is set, the flag is cleared and the map of PlayerData.currentStage is
	/// requested again, so the popup reopens on that stage. The team cache then comes from slot
	/// currentMapId+1, which is slot 1 before any map is chosen.
	/// </summary>
	void OnEnable()
	{
		if(PlayerData.Instance.tempContinueFlag)
		{
			PlayerData.Instance.tempContinueFlag = false;
			StageInfo info = PlayerData.Instance.currentStage;
			if(info == null)return;
			StartCoroutine(ServerCommand.create(CommandDataObjects.Command.PveShowmap,ServerCommand.URLType.Game,ServerCommand.SendType.Get)
			              .addPostValue<int>("mapid",info.info.map_id).addPostValue<int>("type",4).
			               send<CommandDataObjects.PveShowmapResponce>((code,obj)=>{
				if(code == 0 && obj.unlock > 0)
				{
					this.currentMapId = obj.mapid;
					StartCoroutine(reloadStagePanel(info.info.stage_id));
				}
			})
			               );
		}
		teamcache = PlayerData.Instance.GetTeam(currentMapId+1);
	}

	// Update is called once per frame
	void Update()
	{
			
	}


	public void OnReload(GameObject sender)
	{
		// Toggles report both on and off changes, and only one turning on loads a stage.
		if(!sender.GetComponent<UIToggle>().value)return;
		string idx = sender.name;
		// The toggle's name is the stage id, so a non-numeric name makes int.Parse throw.
		currentStageId = int.Parse(idx);
		Data.TuituStageinfo detail = Data.TuituStageinfo.create(currentMapId.ToString()+"_4_"+idx);
		if(detail == null)return;
		StageInfo info = new StageInfo(detail);
		Util.Text(popup.Find("Title"),detail.stage_name);
		Util.Text(popup.Find("desc"),detail.stage_desc.Replace('|','\n'));
		Util.Text(popup.Find("Label_3"),detail.ap);
		//binding items
		List<int[]> paths = info.displayPaths;
		// Fills up to eight reward slots and hides the rest. Each path is read as: [0] texture
		// name, [1] frame color, [2] fragment mark when 1, [3] ItemType, [4] passed with the type
		// to the tip.
		for(int i=0;i<8;i++)
		{
			UnityEngine.Transform item = popup.Find("Item").GetChild(i);
			bool visable = i<paths.Count;
			item.gameObject.SetActive(visable);
			if(visable)
			{
				ItemType type = (ItemType)paths[i][3];
				Util.DoTexture(item,"award/"+paths[i][0],false,false);
				Util.MaskHeadIcon(item,type == ItemType.Card);
				item.Find("box").GetComponent<UISprite>().spriteName = type !=ItemType.Card ? Util.Color2Item(paths[i][1]) : Util.Color2Circle(paths[i][1]);
				item.Find("fragment").gameObject.SetActive(paths[i][2]==1);
				ItemTipController tcon = item.GetComponent<ItemTipController>();
				if(tcon!=null)
				{
					tcon.Init(paths[i][4],paths[i][3]);
				}
				Util.Text(item.Find("num"),string.Empty);
			}
		}

		// stage-openbutton click event
		
		System.Action<CommandDataObjects.PveShowstageResponce> openstage = (resp) => {
			// Loads the map's team ids and team, hands the team to the formation editor, redraws
			// the grid and wires the button that opens the editor.
			team = PlayerData.Instance.GetTeamIds(currentMapId+1);
			teamcache = PlayerData.Instance.GetTeam(currentMapId+1);
			formation.setTeam(teamcache);
			reloadTeamGrid();
			Util.OnClick(popup.Find("btn"), (p) =>
			             {
				toggleTeam(true);
			}
				             );
		};


		CommandDataObjects.PveShowstageResponce stageinfo = PlayerData.Instance.GetStageOne(detail);
		if(stageinfo == null)
		{
			StartCoroutine(ServerCommand.create(CommandDataObjects.Command.PveShowstage,ServerCommand.URLType.Game,ServerCommand.SendType.Get)
			               .addPostValue<int>("mapid",currentMapId).addPostValue<int>("type",4)
			               .addPostValue<int>("stageid",info.info.stage_id).
			               send<CommandDataObjects.PveShowstageResponce>((code,obj)=>{
				if(code == 0)
				{
					// The fetched stage is cached with allow_fighting forced to 1, so later reads
					// through GetStageOne see it set.
					obj.allow_fighting = 1;
					PlayerData.Instance.SetStageOne(obj, detail);
					openstage(obj);
				}
			})
			               );
		}else{
			openstage(stageinfo);
		}
	}

	/// <summary>
	/// Draws up to four members from teamcache and hides unused slots, then stores teamcache's hero
	/// ids in slot currentMapId+1. teamcache must already be set by OnEnable or openstage.
	/// </summary>
	void reloadTeamGrid()
	{
		UIGrid grid = popup.Find("Team").GetComponent<UIGrid>();
		for(int i=0;i<4;i++)
		{
			UnityEngine.Transform item = grid.transform.GetChild(i);
			bool visable = i<teamcache.Count;
			item.gameObject.SetActive(visable);
			if(visable)
			{
				HeroCard card = teamcache[i];
				Util.DoSkin(item.Find("icon"),card.typeId,SkinType.Head);
				Util.Text(item.Find("lv"), StrUtil.GetText ("str_10468",card.level));
				item.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(card.color);
				item.GetComponentInChildren<StarLayer>().star = card.star;
				item.Find("type").GetComponent<UISprite>().spriteName = "F" + card.classId;
			}
		}
		List<int> _data = new List<int>();
		teamcache.members.ForEach(one=>_data.Add(one.hero.heroid));
		PlayerData.Instance.SaveTeam(currentMapId+1,_data);
	}

	void toggleTeam(bool on)
	{
		formation.gameObject.SetActive(on);
	}


	/// <summary>
	/// Waits a frame, swaps the map list for the popup, selects the toggle for stageid and binds
	/// the close, sweep and fight buttons.
	/// </summary>
	IEnumerator reloadStagePanel(int stageid)
	{
		yield return new WaitForSeconds(0);
		scroll.SetActive(false);
		popup.gameObject.SetActive(true);
		currentStageId = stageid;
		Util.OnClick(popup.Find("black"),(go)=>{

			popup.gameObject.SetActive(false);
			scroll.SetActive(true);
		});
		reloadToggle(stageid);
		Util.OnClick(popup.Find("btn_1"),(go)=>{
			ServerSender.Instance.StartCoroutine(
				ServerCommand.create(CommandDataObjects.Command.PveSweeping,
			                     ServerCommand.URLType.Game,
			                     ServerCommand.SendType.Get).
				addPostValue<int>("mapid",currentMapId).
				addPostValue<int>("type",4).
				addPostValue<int>("stageid",currentStageId).
				addPostValue<int>("formationsn",1).
				addPostValue<int>("tms",1).
				send<CommandDataObjects.PveSweepingResponce>((code,obj)=>{
					if (code == 0) {
						// One attempt is subtracted before the existence check, so the count
						// changes even if the panel has closed.
						PlayerData.Instance.adventureTms -= 1;
						if(!Util.GoExist(this))return;
						GameObject sweep = NGUITools.AddChild(transform.parent.gameObject,ResLoader.Load("c/UI_SweepResult") as GameObject);
						sweep.GetComponent<SweepResultPaenl>().reload(obj);
						sweep.GetComponent<SweepResultPaenl>().onClose+=()=>{
							scroll.SetActive(true);
						};
						// The popup is hidden, not destroyed, so it can be opened again from the
						// map list.
						popup.gameObject.SetActive(false);
					}
			},go.transform));
			
		});

		Util.OnClick(popup.Find("btn_2"),(go)=>{
			// Fighting needs at least one hero in team; otherwise no request is sent.
			if(team.Count <=0)
			{
				
				Util.Tip(StrUtil.GetText("str_10183"));
				return;
			}
			StartCoroutine(
				ServerCommand.create(CommandDataObjects.Command.PveFighting,
			                     ServerCommand.URLType.Game,
			                     ServerCommand.SendType.Get).
				addPostValue<int>("mapid",currentMapId).
				addPostValue<int>("type",4).
				addPostValue<int>("stageid",currentStageId).
				addPostValue<int>("formationsn",1).
				send<CommandDataObjects.PveFightingResponce>((code,obj)=>{
					if(code == 0)
					{
						// Saves the scene stack before the battle. The stage built here becomes
						// PlayerData.currentStage, which OnEnable reads on return.
						HelixSingleton<SceneMgr>.Instance.Save();
						
						Data.TuituStageinfo detail = Data.TuituStageinfo.create(currentMapId.ToString()+"_4_"+currentStageId.ToString());
						if(detail == null)return;
						StageInfo info = new StageInfo(detail);
						PlayerData.Instance.currentStage = info;
							BattleSceneController.createBattle(info,null,obj.random_number,BattleType.PVE,(win,report)=>{
								// The played stage is stored whether the battle was won or not, so
								// the map reopens on it next time; daily progress counts wins
								// only.
								string key = string.Format("adv_map_{0}_{1}",currentMapId,PlayerData.Instance.uid);
								PlayerPrefs.SetInt(key,currentStageId);
								if(BattleSceneController.Instance != null)
								{
									BattleSceneController.Instance.BattleEnd(win);
									if(win)
									{
										DailyComplete.Instance.OnProgress(DAILY_PROGRESS_TYPE.STAGE_ADV_WIN,1);
									}
								}
							});
					}
			},go.transform));
		});
	}

	/// <summary>
	/// Selects and loads, through OnReload, the toggle whose name equals cur, and binds every
	/// toggle to OnReload. A toggle whose stage unlock level is above the player's is disabled and
	/// labelled with that level.
	/// </summary>
	void reloadToggle(int cur)
	{
		UnityEngine.Transform toggleRoot = popup.transform.Find("Tips");
		for(int i=0;i<toggleRoot.childCount;i++)
		{
			UnityEngine.Transform t = toggleRoot.GetChild(i);
			bool vis = t.name == cur.ToString();
			t.GetComponent<UIToggle>().value = vis;
			Util.OnClick(t, go => {
				OnReload(go.gameObject);
			});
			if(vis)
				OnReload(t.gameObject);
			Data.TuituStageinfo ext = Data.TuituStageinfo.create(currentMapId.ToString() + "_4_" + t.name);
			bool avaiable = PlayerData.Instance.level >= ext.unlock_lv;
			t.GetComponent<BoxCollider>().enabled = avaiable;
			t.GetComponentInChildren<UILabel>().text = !avaiable ? string.Format(StrUtil.GetText("str_10001"),ext.unlock_lv):StrUtil.GetText(diffNames[i]);
		}
	}

	/// <summary>
	/// Joins team ids with underscores, so 12, 7 and 30 become 12_7_30 once the trailing underscore
	/// is cut. The copy team2 replaces team and the stored slot only after the server accepts it.
	/// </summary>
	void saveFormation()
	{
		string heroids = string.Empty;  
		if(this.team == null)return;
		if(team.Count == 0)return;
		List<int> team2 = new List<int>();
				team.ForEach(line=>{
				heroids += line + "_";
				team2.Add(line);});
		heroids = heroids.Substring(0,heroids.Length-1);
		if(heroids.Length == 0)return;
		StartCoroutine(ServerCommand.create(CommandDataObjects.Command.FormationSave,ServerCommand.URLType.Game,ServerCommand.SendType.Get)
		               .addPostValue<string>("heroids",heroids).addPostValue<int>("sn",currentMapId+1)
		               .send<CommandDataObjects.FormationSaveResponce>((code,obj)=>{
			if(code == 0)
			{
				this.team = team2;
				PlayerData.Instance.SaveTeam(currentMapId + 1,team2);
			}
		})
		               );
	}
}
