/*
 * Runs one battle scene. The static createBattle overloads store a BattleConfig, the end callback
 * and the network interval, then load the battle scene. That scene's controller reads them in
 * Awake and OnEnable to preload effects, spawn both teams and play the intro. FixedUpdate turns
 * every fourth physics step into a logic tick that updates heroes, helpers and bullets, sums HP
 * for the state bar, and detects wave clears, defeat, victory and time-out. In the two raid-boss
 * modes each tick is gated by updateNetworkTurn, which sends queued player commands and applies
 * server command batches two processed turns behind. In the other modes a skill cast runs a timed
 * pause and fires when resume runs. When a side is wiped or time runs out, finishWithDelay plays
 * the ending and calls the stored delegate; the BattleEnd result routines post results, show
 * rewards and return to the main scene through OnBack.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening.Core.Easing;
using DG.Tweening;
using CommandDataObjects;
using SocketCommandDataObjects;
using System.Xml.Serialization;
using Helix;
using Data;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Linq;

/// <summary>
/// One instance drives each loaded battle scene. The static instance is set in Awake and cleared in
/// OnBack, while the static battle config outlives scene loads so the createBattle overloads can
/// prepare it before the scene exists.
/// </summary>
public class BattleSceneController : MonoBehaviour {
	/// <summary>
	/// Receives the win flag and the report string; finishWithDelay invokes it once, at the very
	/// end of the ending sequence.
	/// </summary>
	public delegate void BattleEndDelegate(bool win,string report);
	/// <summary>
	/// Kept static because createBattle stores it before the scene load that creates the controller
	/// which later calls it.
	/// </summary>
	private static BattleEndDelegate onBattleEnd;
	
	public static BattleSceneController instance;
	/// <summary>
	/// Set by createBattle or VerifyBattle. Many members below read it without a null check, so the
	/// scene expects a battle to have been created before it loads.
	/// </summary>
	private static BattleConfig battle;
	/// <summary>
	/// While non-null, OnEnable hides the pause button; OnBack sets it back to null.
	/// </summary>
	public static CommandDataObjects.DemonOne demon;

	/// <summary>
	/// x distance from the centre at which the first hero of each team spawns; castSkill also uses
	/// it to clamp helper entry positions, and ReloadSceneWithDelay lines survivors up from
	/// -farthest.
	/// </summary>
	private float farthest = 6.5f;
	/// <summary>
	/// Depth offset step that staggers team members front and back in addTeam.
	/// </summary>
	private float zDistance = 0.4f;
	/// <summary>
	/// Horizontal spacing between consecutive members of one team in addTeam.
	/// </summary>
	private float xDistance = 1.2f;
	public UnityEngine.Transform heroLayer;
	public UnityEngine.Transform controlPanel;
	public GameObject skillBlackMask; // 技能按钮点击后，画面变暗的罩子
	public GameObject pausePopup; // 战斗暂停界面
	public GameObject waitPopup;
	public GameObject stateBar;
	public TweenAlpha startBlack;
	
	// RealTime
	public GameObject _UI_RaidBossBattle;
	private Transform _groupControlPanel;
	private GameObject map;
	
	/// <summary>
	/// Ids of own heroes that have died, each recorded once and excluding the left helper; the
	/// raid-boss result routines turn its size into a star count.
	/// </summary>
	private List<int> deadHeros = new List<int>();
	/// <summary>
	/// Commands built by sendCommand wait here until the next network exchange in updateNetworkTurn
	/// sends them and clears the list.
	/// </summary>
	private List<SocketClientCommand> clientCommands = new List<SocketClientCommand>();
	/// <summary>
	/// Batches pushed by the socket handlers registered in OnEnable; updateNetworkTurn looks one up
	/// by processed turn and removes it once applied.
	/// </summary>
	private List<SocketCommandDataObjects.CommandsInfoCmd> serverCommands = new List<CommandsInfoCmd>();
	/// <summary>
	/// Logic ticks left in a timed pause. pause only ever raises it, and FixedUpdate counts it down
	/// while not paused; -1 or 0 means no timed pause.
	/// </summary>
	private int pauseFrames = -1;
	/// <summary>
	/// Otherwise it holds the processTurn at which an own skill command was sent; a timed pause
	/// cannot end until processTurn has caught up with it.
	/// </summary>
	private int skillTurn = -1;//-1 没有释放技能
	/// <summary>
	/// Live bullets updated on each logic tick; finished ones are destroyed and dropped from the
	/// list in the same tick.
	/// </summary>
	private List<BulletController> bullets = new List<BulletController>();

	public UISprite blackLayer;
	
	/// <summary>
	/// Set while the pause popup is shown. resume returns at once while it is true, so only
	/// OnBtnResume, which clears it first, can lift that pause.
	/// </summary>
	private bool isUIPause = false;
	/// <summary>
	/// When true, Update stops following the heroes with the camera.
	/// </summary>
	private bool cameraAlwaysLocked;
	/// <summary>
	/// Countdown created by InitTimer; pause and wait stop it and resume starts it again, each
	/// checking for null first.
	/// </summary>
	private Timer timer;
	/// <summary>
	/// Set by finishWithDelay once the ending begins; it stops logic ticks, camera following,
	/// tapped skills and bond summons.
	/// </summary>
	public bool finished;
	private int id;
	/// <summary>
	/// True while a focusing camera move runs; updateCamera skips following meanwhile, and the x
	/// tween's completion clears it.
	/// </summary>
	private bool moving;
	/// <summary>
	/// Selects the "_cn" variants of the stage start, clear and lose effects.
	/// </summary>
	private bool _cn;

	/// <summary>
	/// Story pair set by the stage overload of createBattle; StartAvg plays it before the
	/// controller is enabled.
	/// </summary>
	private static string startAvg;
	
	/// <summary>
	/// Resets the score manager, registers the instance and fixes the render rate at 60, from which
	/// the logic rate fps is derived. StartAvg may hold the battle behind a story. Then the
	/// previous battle's resources are unloaded, the heap is collected, and particle, bullet and
	/// skill resources are preloaded for each left hero type, the fixed default entry and every
	/// monster in every wave.
	/// </summary>
	public void Awake(){
		HelixSingleton<ScoreMgr>.Instance.Init();
		instance = this;
		Application.targetFrameRate = 60;
		
		StartAvg(this);
		
		// 加载战斗所需的公共资源
		BattleResource.Unload();
		// Collecting and then waiting for finalizers lets memory freed by the unload be reclaimed
		// before the new batch of resources loads.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		
		// Loads every particle path of both lists on an effect; a null effect or a null list is
		// skipped.
		Action<Effect> loadEffect = new Action<Effect>((Effect eff) => {
			if(eff != null){
				if(eff.particleAnimations != null){eff.particleAnimations.ForEach((p) => {BattleResource.Load<UnityEngine.Object>(p.path);});}
			    if(eff.particleBeforeCasting != null){eff.particleBeforeCasting.ForEach((p) => {BattleResource.Load<UnityEngine.Object>(p.path);});}
			}
			});
		
		// Looks up the skill-effect config for a hero type and, per skill, loads the skill effect,
		// the buff effect and the bullet path when there is one; an unknown type loads nothing.
		Action<int> loadEffectForHero = new Action<int>((int id) => {
			HeroConfig hero = DataLoader.Instance.getHeroSkillEffects(id);
			if(hero != null){
				hero.skills.ForEach((s) => {
					loadEffect(s.effect);
					loadEffect(s.buff.effect);
	
					if(s.bullet != null){
						BattleResource.Load<UnityEngine.Object>(s.bullet.path);
					}
					
				});
			}
			});
		
		DataLoader dataLoader = DataLoader.Instance;
		// Without a prepared battle nothing is preloaded here.
		if(battle != null)
		{
			battle.heroes.ForEach((h) => {
				BattleResource.Load(OptionSetting.LanguagePath + "/skill/" + id);
				loadEffectForHero(h.typeId);
			});
		    loadEffectForHero(40604); // default attack
			if( battle.waves != null ){
			    // waves is a list of monster lists; each monster's baseCard.pic serves as the type
			    // id passed to the loader.
			    battle.waves.ForEach((w) => {
			    	w.ForEach((m) => {
			    		loadEffectForHero(m.baseCard.pic);
			    	});
			    });
			}
		}
	}
	
	/// <summary>
	/// Extra hook run at the end of every logic tick unless a wave transition is in progress;
	/// VerifyBattle sets it to replay recorded actions frame by frame.
	/// </summary>
	private event Action onUpdate;
	
	/// <summary>
	/// Decides when the controller starts. An empty startAvg, one with fewer than two parts or one
	/// whose first two parts are not integers enables the controller right away. Otherwise the
	/// story prefab is added under UI Root with both numbers, and its OnEnd enables the controller
	/// and destroys the story object. For example "3,5" plays InitAvg(3, 5), while "3" or "3,x"
	/// starts the battle at once.
	/// </summary>
	public void StartAvg(BattleSceneController ctrl){
		
		int a; int b;
		if(ctrl == null)
			return;
		if(string.IsNullOrEmpty(startAvg)){
			ctrl.enabled = true;
			return;
		}
		string[] avg = startAvg.Split(',');
		if(avg == null ){
			ctrl.enabled = true;
			return;
		}
		if(avg.Length <= 1){
			ctrl.enabled = true;
			return;
		}
		if(!int.TryParse(avg[0],out a) || !int.TryParse(avg[1],out b)){
			ctrl.enabled = true;
			return;
		}
		
		// Enabling a disabled component runs its OnEnable, so the battle setup in OnEnable waits
		// until the story has ended.
		GameObject go = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load(Util.AVGName) as GameObject);
        go.GetComponent<AVGManager>().InitAvg(int.Parse(avg[0]), int.Parse(avg[1]));
        go.GetComponent<AVGManager>().OnEnd += delegate
		{
            ctrl.enabled = true;
            Destroy(go);
        };
		
	}
	
	public static BattleSceneController Instance {
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Created in OnEnable when a battle exists; it collects player actions and provides the report
	/// string sent with results and passed to the end delegate.
	/// </summary>
	public BattleReport report {
		get;
		private set;
	}

	/// <summary>
	/// Deterministic generator seeded in OnEnable or VerifyBattle, so the same id and seed give the
	/// same sequence.
	/// </summary>
	public Helix.Random random {
		get;
		private set;
	}

	/// <summary>
	/// True only for RaidBoss and RaidBossPVP, the modes where turns are synchronised through the
	/// socket server; false when no battle exists.
	/// </summary>
	private static bool forRealTime {
		get
		{
			return battle == null ? false : (battle.type == BattleType.RaidBoss || battle.type == BattleType.RaidBossPVP);
		}
	}

	/// <summary>
	/// Falls back to PVE when no battle has been created.
	/// </summary>
	public static BattleType battleType {
		get
		{
			return battle == null ? BattleType.PVE : battle.type;
		}
	}

	private Dictionary<int, HeroSnapshoot> _heroSnapshoots;
	/// <summary>
	/// Created on first read. switchHero keys snapshots by the card heroid of the hero switched in,
	/// so a card that comes back later is handed its earlier snapshot.
	/// </summary>
	public Dictionary<int, HeroSnapshoot> heroSnapshoots {
		get
		{
			if(_heroSnapshoots == null)
			{
				_heroSnapshoots = new Dictionary<int, HeroSnapshoot>();
			}
			return _heroSnapshoots;
		}
		private set
		{
			_heroSnapshoots = value;
		}
	}

	/// <summary>
	/// Pass-through to the config; it throws when no battle exists.
	/// </summary>
	public float size {
		get
		{
			return battle.size;
		}
	}

	public int waves {
		get
		{
			return battle.totalWaves;
		}
	}

	public int currentWave {
		get
		{
			return battle.currentWave;
		}
	}

	/// <summary>
	/// Builds a team-versus-team config from two card lists: the right cards go in through add and
	/// the left become heroes. Helpers, seed, id and type are copied; a battleTime of 0 or less
	/// keeps the config's own time; a map config supplies trap, size and map name. It then stores
	/// the callback and interval statically and loads the battle scene.
	/// </summary>
	public static void createBattle(List<HeroCard> left, List<HeroCard> right, int seed, HeroCard leftHelper, HeroCard rightHelper, string id, BattleType type, MapConfig conf, BattleEndDelegate onEnd = null, int interval = 0, int battleTime = 0) {
		onBattleEnd = onEnd;
		battle = new BattleConfig ();
		battle.add(right);
		battle.heroes = left;
		battle.id = id;
		battle.type = type;
		battle.seed = seed;
		battle.leftHelper = leftHelper;
		battle.rightHelper = rightHelper;
		if (battleTime > 0) {
			battle.time = battleTime;
		}
		if (conf != null) {
			// The trap entries name the ring-out edge effects; OnEnable uses index 0 for the left
			// edge and index 2 for the right.
			battle.trap = conf.ringout.ToArray();
			battle.SetSize(conf.size);
			battle.mapName = conf.name + "_p";
		}
		
		netInterval = interval;
		SceneMgr.LoadLevel("SceneBattle", false);
	}

	/// <summary>
	/// Builds a config from a stage. CustomPVE takes the given left team and monsters; other types
	/// use the stage alone. Then it records seed, story pair, current stage, type, helper and
	/// interval, chooses the left team and map, and loads the battle scene in a way that depends on
	/// the scene now loaded.
	/// </summary>
	public static void createBattle(StageInfo stage, HeroCard helper, int seed, BattleType type, BattleEndDelegate onEnd = null, List<HeroCard> left = null, int interval = 0,string avg="",List<HeroCard> monsters = null, MapConfig conf = null) {
		
		onBattleEnd = onEnd;
		
		if (type == BattleType.CustomPVE)
			battle = new BattleConfig(stage, left, monsters);
		else
			battle = new BattleConfig(stage, null);
		battle.seed = seed;
		startAvg = avg;
		PlayerData.Instance.currentStage = stage;
		battle.type = type;
		battle.leftHelper = helper;
		netInterval = interval;
		
		
		// Team priority: an explicit left list, then for Story the stage's own team (an empty list
		// if none), otherwise the player's current team.
		if (left != null)
		{
			battle.heroes = left;
		}else if(type == BattleType.Story){
			var heroCards = Util.GetTeam(stage.info);
			battle.heroes = heroCards == null ? new List<HeroCard>() : heroCards;
		}
		else
		{
			battle.heroes = PlayerData.Instance.currentTeam.members;
		}

		battle.mapName = stage.info.back_ground + "_p";
		
		// OnEnable multiplies the instantiated map's scale by this factor.
		battle.mapScale = 1.03f;
		if (conf != null) {
			battle.trap = conf.ringout.ToArray();
			battle.SetSize(conf.size);
			battle.mapName = conf.name + "_p";
		}
		
		
		// From a login scene the scene manager loads the battle; from the loading scene during the
		// guide a direct load is used; from any other scene the scene manager is used again.
		if(Application.loadedLevelName.Contains("Login")){
			SceneMgr.LoadLevel("SceneBattle",false);
		} else if (Application.loadedLevelName.Contains("SceneLoading")) {
			// During the guide, if the scene bundle can be obtained and the main bundle exists,
			// each dependency is fetched and the ones whose out flag is set are kept; after the
			// synchronous load they and the scene bundle (when its flag was set) are unloaded.
			if (GuideManager.Instance.guideing) {
				string path = Application.persistentDataPath + "/Res/";
                string resPath = "helix/ui/scenes/scenebattle";
                string abpath = path + resPath;
                bool temp = false;
                AssetBundle bundle = ResLoader.Get(resPath, out temp);
                if (bundle != null) {
                    AssetBundle main = ResLoader.Get("bundle", out temp);
                    if (main == null) {
                        UnityEngine.Application.LoadLevel("SceneBattle");
                        return;
                    }
                    string[] deps = ResLoader.AssetMain.GetAllDependencies(resPath);
                    List<AssetBundle> loaded = new List<AssetBundle>();
                    if (deps.Length > 0) {
                        for(int i = 0; i < deps.Length; i++){
                            bool t = false;
                            var one = ResLoader.Get(ResLoader.remapVariant(deps[i]), out t);
                            if (t) {
                                loaded.Add(one);
                            }
                        }
                    }
                    UnityEngine.Application.LoadLevel("SceneBattle");
                    // Unload(false) releases bundle data but keeps objects already loaded from it,
                    // so the scene just loaded keeps its assets.
                    loaded.ForEach((AssetBundle one) => { one.Unload(false); });
                    if (temp) {
                        bundle.Unload(false);
                    }
                } else {
                    UnityEngine.Application.LoadLevel("SceneBattle");
                }
			} else {
				UnityEngine.Application.LoadLevel("SceneBattle");
			}
		} else {
			SceneMgr.LoadLevel("SceneBattle", false);
		}
	}

	/// <summary>
	/// Indefinite pause flag: set by pause with a negative frame count and by wait, and cleared by
	/// resume.
	/// </summary>
	public bool paused {
		get;
		private set;
	}

	/// <summary>
	/// Four fixed steps make one logic frame.
	/// </summary>
	static int unityFramesPerLogicFrame {
		get
		{
			return 4;
		}
	}

	/// <summary>
	/// Logic frames per second; with the target rate of 60 set in Awake this is 60 / 4 = 15, and
	/// time checks convert frames to seconds with it.
	/// </summary>
	public static int fps {
		get
		{
			return Application.targetFrameRate / unityFramesPerLogicFrame;
		}
	}

	public int frame {
		get
		{
			return turn;
		}
	}

	/// <summary>
	/// Logic turns between network exchanges; set by createBattle and replaced by each applied
	/// server batch's v value.
	/// </summary>
	static int netInterval;

	/// <summary>
	/// Reading this or groupControlPanel first instantiates the raid UI prefab under the UICamera's
	/// object; the other property then reuses that same instance.
	/// </summary>
	public GameObject UI_RaidBossBattle {
		get
		{
			if(_UI_RaidBossBattle == null) {
				if(_groupControlPanel == null) {
					_UI_RaidBossBattle = NGUITools.AddChild(FindObjectOfType<UICamera>().gameObject, ResLoader.Load("UI_RaidBossBattle") as GameObject);
				} else {
					_UI_RaidBossBattle = groupControlPanel.gameObject;
				}
			}
			return _UI_RaidBossBattle;
		}
	}

	public Transform groupControlPanel {
		get
		{
			if(_groupControlPanel == null) {
				if(_UI_RaidBossBattle == null) {
					_groupControlPanel = NGUITools.AddChild(FindObjectOfType<UICamera>().gameObject, ResLoader.Load("UI_RaidBossBattle") as GameObject).transform;
				} else {
					_groupControlPanel = _UI_RaidBossBattle.transform;
				}
			}
			return _groupControlPanel;
		}
	}


	/// <summary>
	/// Logic frame counter, raised once per logic tick that reaches the battle update; VerifyBattle
	/// sets it back to 0.
	/// </summary>
	public int turn;
	/// <summary>
	/// Count of network turns processed; sent with every command and used to pick the matching
	/// server batch.
	/// </summary>
	private int processTurn;
	/// <summary>
	/// Turn at which the last network exchange took place.
	/// </summary>
	private int lastProcessTurn;

	/// <summary>
	/// Heroes currently on the field on both sides. Helpers join it only while their skill runs:
	/// castSkill adds them and the buff-end handler from addTeam removes them.
	/// </summary>
	public List<HeroController> heroes {
		get;
		private set;
	}

	/// <summary>
	/// Helper controllers wait off-field at x = -20 with zero alpha until castSkill brings them in.
	/// </summary>
	public HeroController leftHelper {
		get;
		private set;
	}

	public HeroController rightHelper {
		get;
		private set;
	}
	
	/// <summary>
	/// Resets the hero id counter, data and DOTween, picks the music, fills the time label, seeds
	/// the generator, creates the report, spawns the teams and map, and clears the flow flags.
	/// Outside the raid modes it starts the intro; in those modes the intro starts when
	/// updateNetworkTurn applies the first batch. It also plays one special voice, registers socket
	/// handlers in the raid modes, places the edge effects and sets up the pause button.
	/// </summary>
	public void OnEnable()
    {
		if (startBlack != null) {
			startBlack.PlayForward ();
		}
		HeroController.tempId = 0;
		DataLoader.prepare ();
		// Clears every running tween, including ones left from the previous scene, before DOTween
		// is set up again.
		DOTween.Clear(true);
		DOTween.Init();

		// Music priority: raid modes first, then PVP or a missing battle, then the sakura variant
		// only for the Sakura subtype with its switch on.
		string bgm = "music/bgm/bgm_battle";

		if (BattleSceneController.forRealTime) {
			bgm = "music/bgm/bgm_battle_raidboss";
		} else if (battle == null || battle.type == BattleType.PVP) {
			bgm = "music/bgm/bgm_battle_arena";
		} else if (PlayerData.Instance.Switch != null && PlayerData.Instance.Switch.switch_sakura == 1) {
			if (battle.typeEx == BattlePVETypeEx.Sakura) {
				bgm = "music/bgm/bgm_battle_sakura10";
			}
		}
		AudioManager.Instance.AddBgm (bgm);

		stateBar = GameObject.Find ("TopUI");
        // Shows the configured battle time, or 90 when the time is 0 or no battle exists.
        GameObject.Find("Time").GetComponent<UILabel>().text = battle != null ?
            (battle.time != 0 ? battle.time.ToString() : "90") : "90";
    	// The random seed combines the battle id hash with the seed, so replays and both raid
    	// clients share the same sequence (a hash of the id's characters: string.GetHashCode differs per process).
    	random = new Helix.Random(battle != null ? battle.id.Aggregate(0, (h, c) => h * 31 + c) + battle.seed : 0);
    	if (battle != null)
    		report = new BattleReport(battle.heroes, battle.id, battle.leftHelper == null ? 0 : battle.leftHelper.hero.heroid);
    	// The config's current wave is the right side; both helpers come from the config.
    	startBattle(battle.heroes, battle.wave, battle.size, battle.leftHelper, battle.rightHelper);
        map = (GameObject)Instantiate(ResLoader.Load<GameObject>("battle/map/" + battle.mapName));
		map.transform.localScale *= battle.mapScale;
        loadingNext = false;
		finished = false;
		moving = false;
		// In the raid modes the intro starts only when the first server batch arrives.
		if (!forRealTime) {
			StartCoroutine (readyToGo ());
		}
		// In PVP the first special card on either side plays its arena voice; otherwise the first
		// own special card plays the boss voice in the boss modes or the fight voice elsewhere.
		if(battleType ==  BattleType.PVP){
			for (var i = 0; i < heroes.Count; i++) {
				var hr = heroes [i];
				if(hr.isSpecialCard){
			    	hr.playSpecialVoice("arena");
					break;
			    }
			}
		}else{
			for (var i = 0; i < heroes.Count; i++) {
				var hr = heroes [i];
				if(hr.isSelf && hr.isSpecialCard){
			    	hr.playSpecialVoice(battleType == BattleType.RaidBoss||battleType == BattleType.WorldBoss ? "boss" : "fight");
					break;
			    }
			}
		}

		// Both command kinds feed the same server queue; a server ping is answered with a ping
		// command for turn 0, and a socket error shows an alert whose close leaves the battle.
		if (BattleSceneController.forRealTime) {
			Loom.Reset();
			SocketServerConnector.Instance.registServerHandler<CommandsInfoCmd>(this.gameObject, SocketServerCommand.CommandsInfo, (CommandsInfoCmd cmd) => {
				serverCommands.Add(cmd);
			});
            SocketServerConnector.Instance.registServerHandler<CommandsInfoCmd>(this.gameObject, SocketServerCommand.Pvp_ci, (CommandsInfoCmd cmd) => {
				serverCommands.Add(cmd);
			});
			SocketServerConnector.Instance.registServerHandler<PingInfo>(this.gameObject, SocketServerCommand.Ping, (PingInfo obj) => {
	    		SocketClientCommand.create(ClientCommand.Ping, 0).send();
    		});
			SocketServerConnector.Instance.registErrorHandler(delegate {
				Util.Alert(StrUtil.GetText("str_10003"), false, () => {this.OnBack(null, true);}, null);
			});
		}

		// Reading the property here creates the raid panel even outside the raid modes, where it
		// is then deactivated.
		if (UI_RaidBossBattle != null) {
			UI_RaidBossBattle.SetActive (forRealTime);
		}

		// A null trap or one with fewer than three entries throws and is only logged, leaving the
		// battle without edge effects; an empty name falls back to the "Fall" effect.
		try {
			string tip1 = battle.trap[0];
	        tip1 = tip1.Length == 0 ? "Fall" : tip1;
	        string tip2 = battle.trap[2];
	        tip2 = tip2.Length == 0 ? "Fall" : tip2;	

			// Each edge effect sits at x = ±size; the left one is turned 180 degrees about y to
			// face inward.
			GameObject leftTip = (GameObject)Instantiate(ResLoader.Load("Effect/Environment/" + tip1), new Vector3(-1f * battle.size, 0, 0f), Quaternion.identity);
			leftTip.GetComponent<DeathController>().isTrigger = true;
			leftTip.transform.eulerAngles = new Vector3(0, 180, 0);
			leftTip.name += ".dontdestory";
			GameObject rightTip = (GameObject)Instantiate(ResLoader.Load("Effect/Environment/" + tip2), new Vector3(battle.size, 0f, 0f), Quaternion.identity);
			rightTip.GetComponent<DeathController>().isTrigger = true;
			rightTip.name += ".dontdestory";
		} catch(Exception e) {
	        Debug.Log(e);
	    }

		BattleType type = battle.type;
		Transform pausex = GameObject.Find("TopRight").transform.Find("Pause");
		// The pause button shows only outside the raid modes and PVP with no demon set, and stays
		// hidden while any guide runs.
		if (type != BattleType.RaidBossPVP && type != BattleType.RaidBoss && type != BattleType.PVP && demon==null) {
			bool guideing = GuideManager.Instance.guideing || GuideManager.Instance.softGuideing;
			if (pausex != null) {
				pausex.gameObject.SetActive (!guideing);
			}
		} else {
			Util.SetActiveSafe (pausex, false);
		}
    }

	/// <summary>
	/// When the application returns from the background (isPause false) and the pause button is
	/// visible, the pause popup opens; nothing happens during the guide.
	/// </summary>
	private void OnApplicationPause(bool isPause)
	{
		if (GuideManager.Instance.guideing) {
			return;
		}
		if (isPause) {
			return;
		}
		Transform pausex = GameObject.Find("TopRight").transform.Find("Pause");
		if (pausex == null) {
			return;
		}
		if (!pausex.gameObject.activeInHierarchy) {
			return;
		}
		this.OnBtnPause();
	}

	/// <summary>
	/// isUIPause is cleared before resume runs, because resume returns early while it is set.
	/// </summary>
	public void OnBtnResume()
	{
		SkillAnimationController skillAni = GameObject.Find ("skillAnimationPanel").GetComponent<SkillAnimationController> ();

		pausePopup.SetActive(false);
		isUIPause = false;
		skillAni.resume ();
		resume();
	}

	/// <summary>
	/// Pauses the skill animation and the battle indefinitely and shows the popup. btn_1 leaves the
	/// battle, or shows a tip during the guide; btn_2 resumes.
	/// </summary>
	public void OnBtnPause()
	{
		SkillAnimationController skillAni = GameObject.Find ("skillAnimationPanel").GetComponent<SkillAnimationController> ();
		skillAni.pause();

		pause(true);
		pausePopup.SetActive(true);
		isUIPause = true;
		Util.OnClick(pausePopup.transform.Find("btn_1"), (GameObject go) => {
			if (GuideManager.Instance.guideing) {
				Util.Tip(StrUtil.GetText("str_10004"));
			} else {
				this.OnBack(null, true);
			}
		});
		Util.OnClick(pausePopup.transform.Find("btn_2"), (GameObject go) => {
			this.OnBtnResume();
		});
	}
	
	/// <summary>
	/// Intro sequence: marks the battle started, shows the stage start effect, waits one frame and
	/// then 2 s (0 s in the guide), starts the report and, unless the guide drives the battle,
	/// makes every hero walk and resumes. The guide event at the end is raised in every case.
	/// </summary>
	IEnumerator readyToGo(){
		isStart = true;

		waitPopup.SetActive(false);
		
		GameObject stageStart = effectEvent("StageStart" + (_cn ? "_cn" : ""));
		if(GuideManager.Instance.guideing){DestroyImmediate(stageStart);}
		// Sets paused without pausing heroes, so logic ticks stop while animations keep playing
		// during the intro.
		pause(false, -1);
		yield return 0;
		if(forRealTime && heroes != null) {
			heroes.ForEach(h => h.SetHpBarVisable(false));
		}
		if(leftHelper != null && leftHelper.hpBar != null) {
			leftHelper.hpBar.SetActive(false);
		}
		// In the guide the start effect was already destroyed above and there is no wait.
		yield return new WaitForSeconds(!GuideManager.Instance.guideing ? 2f : 0);
		if (report != null) {
			report.battleStart (0);
		}
		if(!GuideManager.Instance.guideing){Destroy(stageStart, 1f);}
		if (!(GuideManager.Instance.guideingForBattle)) {
			heroes.ForEach(h => h.walk ());
			resume ();
		}
		// 通知引导开始战斗，引导可以弹出窗口了
		EventMgr.Ins.DoEvent(EvtType.Guide_Battle_Pause);
	}
	
	/// <summary>
	/// Counts fixed steps and is passed to the skeleton updates; it wraps back to 0 once it passes
	/// 10000.
	/// </summary>
	private int unityFrame;
	/// <summary>
	/// True during a wave transition; it blocks logic ticks, the onUpdate hook and skill casts.
	/// </summary>
	private bool loadingNext;

	/// <summary>
	/// Logic tick. Only every fourth fixed step continues. The raid modes first run the network
	/// exchange. A running timed pause consumes the tick. In the raid modes a tick waiting on the
	/// server does nothing. Otherwise one battle frame runs, followed by the time-limit check and
	/// the once-per-second label update, which run even while paused.
	/// </summary>
	public void FixedUpdate()
	{
		if (unityFrame > 10000) {
			unityFrame = 0;
		}
		unityFrame++;
		if (unityFrame % unityFramesPerLogicFrame != 0) {
			return;
		}
		bool updated = false;
		if (forRealTime) {
			updated = updateNetworkTurn();
		}
		// Timed pause countdown: each tick it uses returns without running logic. At zero it
		// resumes, unless an own networked skill is still ahead of processTurn; then it holds for
		// one more tick and checks again. Example: a cast with interval 0 pauses fps - 0 = 15
		// ticks, 60 fixed steps or about one second.
		if (!paused && pauseFrames > 0) {
			pauseFrames--;
			if (pauseFrames <= 0) {
				if (skillTurn < 0 || skillTurn <= processTurn) {
					resume();
				} else {
					pauseFrames = 1;
				}
			}
			return;
		}
		// Once the battle is finished, ticks run even without the server.
		if (forRealTime && !finished && !updated) {
			return;
		}
		
		if (!paused && !finished && !loadingNext) {
			float leftCur = 0;
			float leftMax = 0;
			float rightCur = 0;
			float rightMax = 0;
			bool leftDead = true;
			bool rightDead = true;
			// The turn advances before the start check, so raid ticks before the start also count
			// turns.
			turn++;
			// In the raid modes before the start, HP bars stay hidden; with more than one own hero
			// the wait popup shows and everything is paused.
			if(!isStart && forRealTime) {
				heroes.ForEach(h => h.SetHpBarVisable(false));
				if(heroes.FindAll(h => h.isSelf == true).Count > 1) {
					waitPopup.SetActive(true);
					if(timer != null) {
						timer.Stop();
					}
					heroes.ForEach(hero => hero.pause());
					bullets.ForEach(b => b.pause());
				}
				return;
			}
			// Iterating a copy lets heroes die, be summoned or be removed during this pass without
			// breaking the loop.
			foreach(HeroController hero in heroes.ToArray()) {
				// New-wave buffs fire once more on the third logic frame of the battle.
				if (frame == 3) {
					hero.updateBuffs(ActivityType.NewWave);
				}
				hero.updatePassiveSkills(heroes, frame);
				// The skeleton is stepped four times with consecutive frame numbers, so animation
				// keeps the fixed-step rate while logic runs at a quarter of it.
				for(int i=0; i<unityFramesPerLogicFrame; i++) {
					hero.updateSkeleton(unityFrame + i);
				}
				hero.updateData(heroes, frame);
				// Own heroes (isSelf) count for the left bar, all others for the right.
				leftMax += !hero.isSelf ? 0 : hero.totalHp;
				leftCur += !hero.isSelf ? 0 : hero.currentHp;
				rightMax += hero.isSelf ? 0 : hero.totalHp;
				rightCur += hero.isSelf ? 0 : hero.currentHp;
				// Ring-out: a living hero beyond ±size dies with die(true) and every hero gets a
				// damage buff event; a size of 0 turns this check off. Example: with size 8 a hero
				// at -8.3 dies.
				if (!hero.dead && battle.size > 0 && Math.Abs(hero.pos) > battle.size) {
					hero.die(true);
					heroes.ForEach(h => h.updateBuffs(hero.isSelf != h.isSelf ? ActivityType.TeamMateDamaged : ActivityType.EnemyMateDamaged));
				}
				// A dead left helper is not counted for stars.
				if (hero.isSelf && hero.dead && !deadHeros.Contains(hero.id)) {
					if (leftHelper == null || (hero.id != leftHelper.id)) {
						deadHeros.Add(hero.id);
					}
				}
				// Both flags start true and any living hero on a side clears its flag, so a side
				// with no heroes counts as wiped.
				if (leftDead && hero.isSelf && !hero.dead) {
					leftDead = false;
				}
				if (rightDead && !hero.isSelf && !hero.dead) {
					rightDead = false;
				}
			}
				// A helper that is alive but off the field still advances its skill with the whole
				// field list, which is how its skill becomes ready to cast.
				if( leftHelper != null && heroes.Contains(leftHelper) == false && leftHelper.dead == false) {
		        	leftHelper.skill.update(leftHelper, heroes, 1);
		    	}
		    	if( rightHelper != null && heroes.Contains(rightHelper) == false && rightHelper.dead == false) {
		        	rightHelper.skill.update(rightHelper, heroes, 1);
		    	}
			// Bullets update against the current field; finished ones are destroyed here and
			// removed from the list by RemoveAll below.
			bullets.ForEach(bullet => {
				if(bullet != null){
					bullet.updateData(heroes, frame);
					if(bullet.finished){
						Destroy(bullet.gameObject);
					}
				}
			});
			bullets.RemoveAll(b => b.finished);

			// The left side is checked first, so when both sides are wiped in one tick the battle
			// is lost. A wiped right side ends the battle in victory only on the last wave;
			// otherwise it starts the next-wave transition. ended keeps a second ending from
			// starting.
			if(leftDead) {
				if (!ended) {
					StartCoroutine(finishWithDelay(false));
					ended = true;
				}
			}
			else if (rightDead)
			{
				if (battle.finished) {
					if (!ended) {
						StartCoroutine(finishWithDelay(true));
						ended = true;
					}
				} else if (!loadingNext)
				{
					StartCoroutine(ReloadSceneWithDelay());
					loadingNext = true;
				}
			}

			// Publishes the four HP sums for the state bar.
			EventMgr.Ins.DoEvent(EvtType.Battle_StateBarUpdate, leftCur, leftMax, rightCur, rightMax);

			if(onUpdate != null && !loadingNext) {
				onUpdate();
			}
	    }
		int timeLeft = -1;
		// Time is up when whole seconds frame / fps reach the limit: with 90 s and fps 15 that
		// happens at frame 1350. In PVP the side with the strictly higher score total wins and a
		// tie goes to the right; every other mode loses on time-out.
		if (battle.time <= frame / fps && !ended) {
			if(battle.type == BattleType.PVP) {
				if (!ended) {
		            ended = true;
					int Ltotal = HelixSingleton<ScoreMgr>.Instance.LeftTotal;
					int Rtotal = HelixSingleton<ScoreMgr>.Instance.RightTotal;
					StartCoroutine (finishWithDelay(Ltotal > Rtotal));
		        }
			}else if (!ended) {
	            ended = true;
				StartCoroutine (finishWithDelay(false));
	        }
			timeLeft = 0;
		} else {
			// Once per logic second on unpaused ticks the remaining seconds are recomputed; for
			// example frame 150 gives 90 - 10 = 80. Each update also records every hero with the
			// score manager.
			if(!paused && this.frame%BattleSceneController.fps == 0){
				timeLeft = battle.time - frame / fps;
			}
		}
		if (timeLeft != -1) {
			UILabel timeLabel = GameObject.Find ("Time").GetComponent<UILabel> ();
			if(timeLabel != null) {
				timeLabel.text = timeLeft + "";
				heroes.ForEach(one => HelixSingleton<ScoreMgr>.Instance.AddLeft(one));
			}
		}
    }
	
	
	
	/// <summary>
	/// Camera following runs per rendered frame, except while paused, locked, ending or finished.
	/// </summary>
	private void Update()
	{
		if (!paused && !cameraAlwaysLocked && !ended && !finished) {
			updateCamera();
		}
	}
	
	/// <summary>
	/// Network exchange. It returns false only when the server batch it needs has not arrived; the
	/// tick then stalls, the turn does not advance, and the next tick repeats the exchange, sending
	/// another placeholder, until the batch arrives. An exchange happens when turn is at least
	/// lastProcessTurn + netInterval and a multiple of netInterval. Example: interval 5 and last
	/// exchange at turn 10 give the next one at turn 15.
	/// </summary>
	private bool updateNetworkTurn() {

		if (turn >= lastProcessTurn + netInterval && turn % netInterval == 0) {
			if (clientCommands.Count > 0) {
				clientCommands.ForEach(c => c.send());
				clientCommands.Clear();
			} else {
				ClientCommand clientCommand = ClientCommand.PlayerCommand;
				if(battle.type == BattleType.RaidBossPVP) {
					clientCommand = ClientCommand.Pvp_pc;
				}
				SocketClientCommand.create(clientCommand, processTurn)
					.addSendData("a", 0)
					.addSendData("h", 0)
					.addSendData("t", turn)
					.addSendData("pt", processTurn)
					.send();
			}
			// Batches are applied two processed turns late; for processTurn 0 and 1 nothing is
			// awaited and the exchange counts as done. Example: processTurn 4 needs the batch with
			// pt 2.
			int checkTurn = processTurn - 2;
			if(checkTurn >= 0) {
				CommandsInfoCmd cic = serverCommands.Find(c => c.pt == checkTurn);
				if(cic != null) {
					// The first batch applied starts the intro and fires the new-wave buffs.
					if(isStart == false) {
						StartCoroutine(readyToGo());
						heroes.ForEach(h => h.updateBuffs(ActivityType.NewWave));
					}
					// The server can change the exchange interval with each batch.
					netInterval = cic.v;
					cic.cs.ForEach(c =>	{
						// Commands are matched by card heroid among own heroes only. Action 1
						// casts, 2 pulls back, 3 and 4 switch to the first or second bonded card;
						// other values are ignored.
						HeroController hero = heroes.Find(h => h.card.hero.heroid == c.h && h.isSelf == true);
						if(hero != null) {
							switch(c.a) {
								case 1: castSkill(hero, false, netInterval); break;
								case 2: pullback(hero, false); break;
								case 3: switchHero(hero, 0, false); break;
								case 4: switchHero(hero, 1, false); break;
							}
						}
					});
					serverCommands.Remove(cic);
				}else {
					return false;
				}
			}
            // The turn counts as processed even when no batch was due yet.
            processTurn++;
			lastProcessTurn = turn;
			if(skillTurn >= 0 && skillTurn <= processTurn) {
				skillTurn = -1;
			}
        }
		return true;
	}
	
	public void restoreToServerFrame(int inf) {
		
	}

	/// <summary>
	/// Spawns both teams with their helpers, stops everyone until the intro, shows the wave number
	/// and hands the field list to the group panel in the raid modes. The frame counter starts
	/// again from 0.
	/// </summary>
	private void startBattle(List<HeroCard> leftCards, List<HeroCard> rightCards, float battleFieldSize, HeroCard leftHelper, HeroCard rightHelper, int lineIndex = 0) {
		addTeam (leftCards, leftHelper, true, -1);
		addTeam (rightCards, rightHelper, false, -1);
		heroes.ForEach (h => h.stop ());
		updateWaveIndex ();
		if (forRealTime) {
			groupControlPanel.GetComponent<HeroGroupControlPanel> ().heroes = heroes;
		}
		unityFrame = 0;
	}

	/// <summary>
	/// Shows currentWave + 1 out of totalWaves; the flag passed is true in PVP or when the stage
	/// marks this wave as a boss round. Every hero then gets new-wave buffs.
	/// </summary>
	private void updateWaveIndex() {
		BattleStateBar stateBarScript = stateBar.GetComponent<BattleStateBar>();
		StageInfo stage = PlayerData.Instance.currentStage;
		bool isPVP = (battle.type == BattleType.PVP);
		if(stage == null || (stage != null && stage.info == null)) {
			if(stateBarScript != null) {
				stateBarScript.waveUpdate(battle.currentWave + 1, battle.totalWaves, isPVP);
			}
		} else {
			if(stateBarScript != null) {
				stateBarScript.waveUpdate(battle.currentWave + 1, battle.totalWaves, Util.BossRound(stage.info, battle.currentWave) ? true : isPVP);
			}
		}
		heroes.ForEach (h => h.updateBuffs (ActivityType.NewWave));
	}

	/// <summary>
	/// Spawns one side. An optional helper is built with empty player cards, parked at x = -20 with
	/// zero alpha and given a support panel. Each team member is placed by index and side and gets
	/// a control panel when it is an own hero outside the raid modes. A member whose card heroid is
	/// 0 gets an id derived from wave, line, index and side.
	/// </summary>
	private void addTeam(List<HeroCard> team, HeroCard helperCard, bool left, int line = -1) {
		if (heroes == null) {
			heroes = new List<HeroController>();
		}
		if(helperCard != null) {
			helperCard.playerCards = new List<HeroOneResponce> ();
			helperCard.reloadData ();
			GameObject helperGo = (GameObject)Instantiate(ResLoader.Load("PrefHero"));
			helperGo.name = (left ? "l_" : "r_") + helperCard.baseCard.card_name;
			helperGo.transform.parent = heroLayer;
			HeroController helper = helperGo.GetComponent<HeroController>();

			// Parked off-field until castSkill positions the helper and fades it in.
			helper.pos = -20;
			helper.lineIndex = line;
			helper.isSelf = left;
			helper.card = helperCard;
			helper.skeletonAnimation.skeleton.A = 0;

			if(left) {
				leftHelper = helper;
			} else {
				rightHelper = helper;
			}

			// When the watched skill buff ends while the helper is on the field, the buff's sender
			// is removed from the field list, faded out over 0.5 s, parked back at -20 and killed
			// with die(false).
			BuffEvent baseBuffRemoveHandler = (Buff buff, ActivityType activity) => {
				if(activity == ActivityType.BuffEnded && heroes.Contains(helper)) {
					heroes.Remove(buff.sender);
					DOTween.To(() => buff.sender.skeletonAnimation.skeleton.A, x => buff.sender.skeletonAnimation.skeleton.A = x, 0, 0.50f).OnComplete(delegate() {
							buff.sender.pos = -20;
	    					buff.sender.transform.position = new Vector3(-20, 0, 0);
							buff.sender.die(false);
						});
				}
			};

			int[] impactor = {
				30504, 40201, 40502, 50402
			};

			// Card types in this list watch the skill's target buff; all others watch its sender
			// buff.
			if(Array.Exists(impactor, (int i) => { return i == helper.card.typeId; })) {
				helper.skill.targetBuff.onEvent += baseBuffRemoveHandler;
			} else {
				helper.skill.senderBuff.onEvent += baseBuffRemoveHandler;
			}

			GameObject supportPanel = NGUITools.AddChild(GameObject.Find("UI Root/Camera").gameObject, ResLoader.Load("SupportPanel") as GameObject);
			supportPanel.transform.localPosition = new Vector3(588.7f, -149.1f, 0);
			supportPanel.GetComponent<HeroSupportControlPanel> ().SetController (helper);
		}

		for (int i = 0; i < team.Count; i++ ) {
			// Example: the left member at index 2 starts at x = -6.5 + 2 * 1.2 = -4.1, the right
			// one at 4.1. Depth alternates: index 1 at +0.4, 2 at -0.4, 3 at +0.8.
			float x = (left ? -farthest + i * xDistance : farthest - i * xDistance);
			float z = (i % 2 == 1 ? 1 : -1) * (float)(Math.Ceiling(i / 2.0f) * zDistance);
			// In the raid modes a hero whose heroid matches one of the player's own cards is put
			// on a row behind the rest: with 5 members z = -(3 + 1) * 0.4 = -1.6.
			if (forRealTime && PlayerData.Instance.cards.Exists (c => c.hero.heroid == team [i].hero.heroid)) {
				z = -(float)(Math.Ceiling (team.Count / 2.0f) + 1) * zDistance;
			}
			HeroController h = createAndAddHero (team [i], new Vector3(x, heroLayer.localPosition.y, z), left, line);
			if(!forRealTime) {
				if (left && line < 0 && controlPanel.gameObject.activeSelf == true) {
					GameObject heroControlPanel = NGUITools.AddChild (controlPanel.gameObject, ResLoader.Load ("PrefHeroController") as GameObject);
					heroControlPanel.GetComponent<HeroControlPanel> ().SetController (h);
				}
			}
			if (h.card.hero.heroid == 0) {
				// Example: a right-side monster at index 2 in the first wave with line -1 gets 1 *
				// 1000 - 100 + 2 = 902; the same slot on the left gets 10902.
				h.card.hero.heroid = (battle.currentWave + 1) * 1000 + line * 100 + i + 10000 * (!left ? 0 : 1);
			}
		}

		controlPanel.GetComponent<UIGrid> ().enabled = true;
	}

	/// <summary>
	/// Reloads the card data, instantiates a hero under heroLayer with its logical position equal
	/// to x, adds it to the field, and then sends a team-mate-added buff event to every hero on
	/// that side, the new one included.
	/// </summary>
	private HeroController createAndAddHero(HeroCard card, Vector3 pos, bool left, int line = -1) {
		card.reloadData ();
		GameObject heroGo = (GameObject)Instantiate(ResLoader.Load("PrefHero"));
		heroGo.name = (left ? "l_" : "r_") + card.baseCard.card_name;
		heroGo.transform.parent = heroLayer;
		HeroController hero = heroGo.GetComponent<HeroController>();
		hero.lineIndex = line;
		hero.isSelf = left;
		hero.card = card;
		hero.pos = pos.x;
		hero.gameObject.transform.localPosition = pos;
		heroes.Add(hero);
		heroes.ForEach (h => {
			if(h.isSelf == left) {
				h.updateBuffs(ActivityType.TeamMateAdded);
			}
		});
		return hero;
	}

	/// <summary>
	/// Tries to summon a hero's bonded card. A damage buff event goes to every hero first, even
	/// when no summon follows. The summon is refused in the Spring subtype, when the side has no
	/// living hero, below player level 7, in the raid modes and after the finish. It is also
	/// refused when the bonded card is already on that side or when a summoned hero on that side
	/// already lists it among its bonded cards.
	/// </summary>
	public bool tryToAddBondedHero(HeroController hero) {
        if (battle.typeEx == BattlePVETypeEx.Spring) return false;	// 春节活动没有援护小队
		heroes.ForEach(h => h.updateBuffs(hero.isSelf != h.isSelf ? ActivityType.TeamMateDamaged : ActivityType.EnemyMateDamaged));
		if (!heroes.Exists(h => h.isSelf == hero.isSelf && !h.dead)) {
			return false;
		}
		
		if( PlayerData.Instance.level < 7 ) return false;
		
		if(forRealTime) {
			return false;
		}
		if(finished) {
			return false;
		}
		HeroCard card = hero.bondedHero;
		
		
		List<HeroController> otherSide = heroes.FindAll(h => h.isSelf == hero.isSelf);
		List<HeroCard> formation = null;
		if( hero.isSelf ){
			// Own summons compare against the left team; enemy summons compare against the first
			// wave only when the enemy has player cards, and are refused otherwise.
			formation = battle.heroes;
		}else{
			if( hero.card.playerCards != null ) {
				formation = battle.waves[0];
			}
		}
		if (card != null && formation != null &&
			!otherSide.
				FindAll(h => {return !formation.Exists(c => c.typeId == h.card.typeId);}).
				Exists(h => h.card.bondedCardIds.Contains(card.typeId)) &&
			!otherSide.Exists(h => h.card.typeId == card.typeId)) {
			Vector3 heroPos = hero.gameObject.transform.localPosition;
			float pos = 0;
			float gap = 0.5f;
			var list = heroes.FindAll(h => !h.dead && h.isSelf == hero.isSelf).OrderBy(h => h.pos);
			if(list.Count() > 0) {
				// Own ranged heroes and enemy melee heroes enter half a unit right of the leftmost
				// living ally, the others half a unit left of the rightmost. Example: own ranged
				// hero with allies at -5.0 and -3.8 enters at -4.5.
				if ((hero.card.isRemoteHero && hero.isSelf) || (!hero.card.isRemoteHero && !hero.isSelf) ) {
					pos = list.First().pos + 0.5f;
				} else {
					pos = list.Last().pos - gap;
				}
			} else {
				pos = hero.pos + (hero.isSelf == false ? gap : -gap);
			}
            card.playerCards = hero.card.playerCards;
			// The summon is placed only strictly inside the field bounds, so with a size of 0
			// nothing is summoned.
			if (Math.Abs(pos) < Math.Abs(battle.size)) {
				HeroController bonded = createAndAddHero(card, new Vector3(pos, heroPos.y, heroPos.z), hero.isSelf, hero.lineIndex);
				bonded.playBondEffect ();
				HelixSingleton<ScoreMgr>.Instance.AddBond(hero, bonded);
				if(hero.isSelf) {
				    // The own control panel at the original hero's index among own heroes is
				    // repointed to the summoned hero.
				    int childIndex = heroes.FindAll(h=>h.isSelf).IndexOf(hero);
				    if(childIndex < controlPanel.GetChildCount() && childIndex >= 0) {
				        Transform childGo = controlPanel.GetChild(childIndex);
				        if(childGo != null) {
				            HeroControlPanel cPanel = (HeroControlPanel)childGo.gameObject.GetComponent(typeof(HeroControlPanel));
				            if(cPanel != null) {
				                cPanel.SetController (bonded);
				            }
				        }
				    }
				}
				if (bonded.isSpecialCard) {
			    	bonded.playSpecialVoice("aid");
			    }
				if(bonded.skill != null) {
					// The summoned hero's skill progress is set to 1 before the bond-joined event
					// reaches every hero.
					bonded.skill.progress = 1;
				}
				heroes.ForEach (h => h.updateBuffs (ActivityType.BondJoined));
				return true;
			}
        }
        return false;
	}

	/// <summary>
	/// Casts or queues a skill. Taps, and any call outside the raid modes, are ignored before the
	/// start, during a wave transition, after the finish, for a dead or already queued hero, when
	/// canCastSkill fails or when no enemy is alive. Server-issued calls in the raid modes skip
	/// that check. A ready helper that is not on the field is first placed near the front of its
	/// side and faded in.
	/// </summary>
	public void castSkill(HeroController hero, bool playerTap = true, int interval = 0) {
		if(!forRealTime || playerTap) {
			if(isStart == false || loadingNext == true || !hero.canCastSkill() || waitingHeroes.Contains(hero) == true || finished || hero.dead || heroes.Find(h => h.isSelf != hero.isSelf && !h.dead) == null) {
				return;
			}
		}
		if(hero != null && hero.skill != null && hero.skill.ready == true && !heroes.Contains(hero)) {
			HeroController positionHero = null;
			float pos = 0f;
			// Own ranged helpers and enemy melee helpers take the leftmost living ally as anchor
			// and enter half a unit to its right; for an own helper the spot is moved to the
			// midpoint with the enemy closest to the anchor when that enemy is not beyond it.
			// Example: own leftmost at -5 and nearest enemy at 2 give -4.5.
			if ((hero.card.isRemoteHero && hero.isSelf) || (!hero.card.isRemoteHero && !hero.isSelf) ) {
				IOrderedEnumerable<HeroController> list = heroes.FindAll(h => !h.dead && h.isSelf == hero.isSelf).OrderBy(h => h.pos);
				positionHero = list.First();
				pos = positionHero.pos + 0.5f;
				if (pos > farthest)
					pos = (positionHero.pos + farthest) / 2;
				if (hero.isSelf) {
					var one = heroes.FindAll(h=> !h.dead && h.isSelf != hero.isSelf).OrderBy(h => Math.Abs(h.pos - positionHero.pos)).First();
					if (one.pos <= pos) {
						pos = (positionHero.pos + one.pos) / 2;
					}
				}
			} else {
				// The other helpers anchor on the rightmost living ally and enter half a unit to
				// its left, with the same midpoint rule applied for enemy helpers.
				IOrderedEnumerable<HeroController> list = heroes.FindAll(h => !h.dead && h.isSelf == hero.isSelf).OrderByDescending(h => h.pos);
				positionHero = list.First();
				pos = positionHero.pos - 0.5f;
				if (pos < -farthest) {
					pos = (positionHero.pos + farthest) / 2;
				}
				if (!hero.isSelf) {
					var one = heroes.FindAll(h=>!h.dead && h.isSelf != hero.isSelf).OrderBy(h => Math.Abs(h.pos - positionHero.pos)).First();
						if (one.pos >= pos) {
							pos = (positionHero.pos + one.pos) / 2;
						}
				}
			}
			hero.pos = pos;
			Vector3 heroPos = hero.gameObject.transform.localPosition;
			hero.gameObject.transform.localPosition = new Vector3(pos, heroPos.y, heroPos.z);
			heroes.Add(hero);
			DOTween.To(()=> hero.skeletonAnimation.skeleton.A, x=> hero.skeletonAnimation.skeleton.A = x, 1, 0.50f);
			hero.playBondEffect();
		}
		// A second tap on a hero that is already queued stops here.
		if(playerTap && waitingHeroes.Contains(hero) == true) {
			return;
		}
		String animName = String.Empty;
		// Special cards use the "01" animation variant on about half the turns; seeding with the
		// turn makes the choice depend only on the turn number.
		if(hero.isSpecialCard && new System.Random(turn).Next() % 2 == 0) {
			animName = "01";
		}
		if(hero.skill.ready == true) {
			// In the raid modes a tap only plays the presentation, queues the hero, sends action 1
			// and records skillTurn. The cast itself waits for the server batch, which calls back
			// here with playerTap false.
			if(forRealTime) {
				if(playerTap) {
					waitingHeroes.Add(hero);
					moveCamera(hero.pos, true);
					SkillAnimationController skillAni = GameObject.Find ("skillAnimationPanel").GetComponent<SkillAnimationController> ();
					skillAni.playSkillAnimation(hero.card.typeId, interval, animName, hero.card.hero.skin_id);
					AudioManager.Instance.scaleBgm(0.1f);
					hero.playSkillAuido(animName);
					sendCommand(hero, 1);
					skillTurn = processTurn;
				}
			} else {
				// Outside the raid modes the camera focuses, the animation plays, the music is
				// ducked to 0.1 and the hero is queued, and a timed pause of fps - interval ticks
				// starts; resume then performs the queued cast.
				moveCamera(hero.pos, true);
				SkillAnimationController skillAni = GameObject.Find ("skillAnimationPanel").GetComponent<SkillAnimationController> ();
				skillAni.playSkillAnimation(hero.card.typeId, interval, animName, hero.card.hero.skin_id);
				AudioManager.Instance.scaleBgm(0.1f);
				hero.playSkillAuido(animName);
				waitingHeroes.Add(hero);
				pause(true, fps - interval);
			}
		}
		// A server-issued cast happens at once and empties the queue, including heroes queued by
		// earlier taps.
		if(forRealTime && playerTap == false) {
			hero.castActiveSkill(heroes);
			if(waitingHeroes != null) {
				waitingHeroes.Clear();
			}
		}
	}

	/// <summary>
	/// A tap in the raid modes only sends action 2; the pullback happens when the server batch
	/// echoes it. Everywhere else it acts at once, is recorded in the report and is reported to the
	/// group panel in the raid modes.
	/// </summary>
	public void pullback(HeroController hero, bool userTap = true) {
		if (!isStart)
			return;
		if (userTap && forRealTime) {
			sendCommand(hero, 2);
		} else {
			hero.pullback();
			if(report != null) {
				report.addPlayerAction(turn, hero.card.hero.heroid, BattleReport.Action.Type.Back);
			}
			if ( forRealTime ) {
				groupControlPanel.GetComponent<HeroGroupControlPanel>().pullbackHeroCallBack(hero);
			}
		}
	}

	/// <summary>
	/// Switches a hero to its first (index 0) or second bonded card. A tap in the raid modes only
	/// sends action 3 or 4. Otherwise the action is recorded, the bonded card data is found or
	/// built, a dead or ringed-out hero is moved onto the rightmost living ally before and after
	/// the switch, snapshots are exchanged and the group panel is told.
	/// </summary>
	public void switchHero(HeroController hero, int index, bool playerTap = true) {
		if (!isStart)
			return;
		if (playerTap && forRealTime) {
			sendCommand(hero, 3 + index);
		} else {
			BattleReport.Action.Type reportActionType = index == 0 ? BattleReport.Action.Type.SwitchLeftBond : BattleReport.Action.Type.SwitchRightBond; 
			if(report != null) {
				report.addPlayerAction(turn, hero.card.hero.heroid, reportActionType);
			}
			int typeId = hero.card.bondedCardIds [index];
			HeroOneResponce bondedCard = null;
			// Without player cards a fixed default card is built: star 1, level 60, rank level 8
			// and heroid -10, so every such switch shares the snapshot key -10.
			if (hero.card.playerCards == null) {
				bondedCard = new HeroOneResponce ();
				bondedCard.card_key = typeId.ToString ();
				bondedCard.star = 1;
				bondedCard.heroid = -10;
				bondedCard.ranks = new List<CommandDataObjects.Rank>();
				bondedCard.lv = 60;
				bondedCard.rank_lv = 8;
			} else {
				bondedCard = hero.card.playerCards.Find (h => h.card_key == typeId.ToString ());
			}

			// Example: a hero at -9 with size 8 and living allies at -4 and -2 is moved to x = -2
			// with its scale and rotation reset.
			if (hero.dead || (battle.size > 0 && Math.Abs(hero.pos) > battle.size)) {
				IOrderedEnumerable<HeroController> aliveAtTeam = heroes.FindAll(h => !h.dead && h.isSelf == hero.isSelf).OrderBy(h => h.pos);
				if(aliveAtTeam.Count() > 0) {
					hero.pos = aliveAtTeam.Last().pos;
					Vector3 pos = hero.gameObject.transform.localPosition;
					pos.x = aliveAtTeam.Last().pos;
					pos.y = 0;
					hero.gameObject.transform.localPosition = pos;
					hero.gameObject.transform.localScale = new Vector3(1, 1, 1);
					hero.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
				}
			}

			HeroSnapshoot baseHeroSnapshoot = null;
			// This indexer expects a snapshot entry for the current hero's id to exist already; it
			// stores the controller in that entry.
			heroSnapshoots[hero.id].hero = hero;
			// A card seen before is switched in with its stored snapshot; a new card gets a
			// snapshot taken after the switch and stored under its heroid.
			if(heroSnapshoots.ContainsKey(bondedCard.heroid)) {
				baseHeroSnapshoot = heroSnapshoots[bondedCard.heroid];
				hero.switchToBondedHero(bondedCard, baseHeroSnapshoot);
			} else {
				hero.switchToBondedHero(bondedCard, null);
				heroSnapshoots.Add(bondedCard.heroid, new HeroSnapshoot(hero));
			}
			
			if (hero.dead || (battle.size > 0 && Math.Abs(hero.pos) > battle.size)) {
				IOrderedEnumerable<HeroController> aliveAtTeam = heroes.FindAll(h => !h.dead && h.isSelf == hero.isSelf).OrderBy(h => h.pos);
				if(aliveAtTeam.Count() > 0) {
					hero.pos = aliveAtTeam.Last().pos;
				}
			}

			// Reading groupControlPanel creates the raid panel if it does not exist yet.
			groupControlPanel.GetComponent<HeroGroupControlPanel>().SwitchHeroCallBack (hero);
		}
	}


	/// <summary>
	/// A negative frame count pauses indefinitely, while a positive one starts or extends a timed
	/// pause that only grows: with 5 ticks left, pause(true, 15) gives 15 and pause(true, 3) keeps
	/// 5. The timer always stops, and heroes and bullets pause only when asked.
	/// </summary>
	public void pause(bool pauseHeroes = true, int frames = -1) {
		if(timer != null) {
			timer.Stop();
		}
        if(frames < 0) {
		    paused = true;
		}
		if(frames > 0) {
			if(frames > pauseFrames) {
				pauseFrames = frames;
			}
		}
		if(pauseHeroes) {
			heroes.ForEach(hero => hero.pause());
			bullets.ForEach(b => b.pause());
		}
	}

	/// <summary>
	/// Indefinite pause that stops heroes instead of pausing them and leaves bullets as they are.
	/// </summary>
	public void wait() {
		if(timer != null) {
			timer.Stop();
		}
		paused = true;
		heroes.ForEach(hero => hero.stop());
	}

	/// <summary>
	/// Lifts pauses and fires queued skills. It does nothing while the pause popup is shown. If an
	/// indefinite pause is lifted while a timed pause still runs, only the flag clears and the
	/// FixedUpdate countdown calls this again later. Otherwise the timer, heroes and bullets
	/// resume, and each queued hero casts, recorded with the current turn.
	/// </summary>
	public void resume()
	{
		if(isUIPause) {
			return;
		}
		bool wasPaused = paused;
		paused = false;
		if(wasPaused) {
			if(pauseFrames > 0) {
				return;
			}
		}
		if(timer != null) {
			timer.Start();
		}
		heroes.ForEach(hero => hero.resume());
		bullets.ForEach(b => b.resume());
		if(waitingHeroes.Count > 0) {
			waitingHeroes.ForEach(h => {
				if(report != null) {
					report.addPlayerAction(turn, h.id, BattleReport.Action.Type.CastSkill);
				}
				h.castActiveSkill(heroes);
			});
			waitingHeroes.Clear();
		}
	}

	/// <summary>
	/// Builds a command with action, card heroid, turn and processed turn and queues it;
	/// updateNetworkTurn sends it at the next exchange.
	/// </summary>
	public void sendCommand(HeroController hero, int action) {
		ClientCommand clientCommand = ClientCommand.PlayerCommand;
		if(battle.type == BattleType.RaidBossPVP) {
			clientCommand = ClientCommand.Pvp_pc;
		}
		SocketClientCommand command = SocketClientCommand.create(clientCommand, processTurn)
		.addSendData("a", action)
		.addSendData("h", hero.card.hero.heroid)
		.addSendData("t", turn)
		.addSendData("pt", processTurn);
		clientCommands.Add(command);
	}

	/// <summary>
	/// Creates a bullet for a hero. A bullet definition builds its own controller; without one, a
	/// prefab named from the hero class's arrow id is used, and a missing prefab is logged and
	/// nothing is fired. The prefab's audio is muted when main or effect audio is off. The bullet
	/// is placed 1.3 units above the hero, facing the enemy side, and tracked for the logic ticks.
	/// </summary>
	public void addBullet(HeroController hero, Bullet bullet) {
		BulletController bulletCtrl = bullet == null ? null : bullet.createBullet (hero);
		if (bulletCtrl == null) {
			string name = "bullet_" + hero.card.heroClass.arrow_id;
			GameObject prefb = BattleResource.Load("effect/battle/" + name) as GameObject;
			if(prefb == null) {
				Debug.Log(name + "not found");
				return;
			} else
            {
				GameObject bulletGo = (GameObject)Instantiate(prefb);
	            AudioSource[] comps = bulletGo.GetComponentsInChildren<AudioSource>();
	            foreach(AudioSource comp in comps)
	            {
	                comp.volume = HelixSingleton<OptionSetting>.Instance.MainAudio == false || HelixSingleton<OptionSetting>.Instance.SeAudio == false ? 0 : AudioManager.Instance.EffectVolume;
	            }
				bulletCtrl = bulletGo.AddComponent<BulletController> ();
				bulletCtrl.init(hero, name);
			}
		}
		{
			GameObject bulletGo = bulletCtrl.gameObject;
			{
		            Vector3 pos = hero.gameObject.transform.localPosition;
		            bulletGo.transform.parent = GameObject.Find ("HeroLayer").transform;
		            bulletGo.transform.eulerAngles = new Vector3 (0, hero.isSelf ? 0 : 180, 0);
		            bulletGo.transform.localPosition = new Vector3 (pos.x, pos.y + 1.3f, pos.z);

		            bullets.Add (bulletCtrl);
			}
		}
	}

	/// <summary>
	/// Heroes whose skill animation is playing and whose cast waits for resume or for the server
	/// batch.
	/// </summary>
	private List<HeroController> waitingHeroes = new List<HeroController>();
	/// <summary>
	/// Next-wave transition. Living heroes freeze, bullets go, and after 2 s (unless the battle
	/// finished) the screen fades to black over 1 s. At full black the ring-out controllers reset,
	/// the camera centres, survivors line up, dead enemies are removed and the next wave spawns.
	/// The fade back takes 1.1 s and only then clears loadingNext.
	/// </summary>
	private IEnumerator ReloadSceneWithDelay()
	{
		loadingNext = true;
		heroes.ForEach (h => {
			if(!h.dead) {
				h.wait ();
			}
        });
        bullets.ForEach (b => { if (b != null && b.gameObject!=null) Destroy (b.gameObject);});
        bullets.Clear ();
        yield return new WaitForSeconds (2);
		if (battle.finished)
			yield break;
		
		Sequence seq = DOTween.Sequence();
		blackLayer.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
		seq.Append(DOTween.To(()=> blackLayer.alpha, x=> blackLayer.alpha = x, 1, 1).OnComplete(delegate() {
				DeathController[] dcs = FindObjectsOfType<DeathController>();
				foreach(DeathController dc in dcs)
				{
					dc.Init();
				}
				Transform camera = Camera.main.transform;
				Vector3 pos = camera.localPosition;
				camera.localPosition = new Vector3(0, pos.y, pos.z);
				// Living main-line heroes are lined up from the left edge 0.9 apart: three
				// survivors stand at -6.5, -5.6 and -4.7. Dead heroes are made invisible.
				float x = -farthest;
				heroes.ForEach(h => {
					
					if(!h.dead) {
						if(h.lineIndex < 0) {
							Vector3 hp = h.gameObject.transform.localPosition;
							h.gameObject.transform.localPosition = new Vector3(x, hp.y, hp.z);
							h.pos = x;
							h.reset();
							x += 0.9f;
						}
					} else {
						h.skeletonAnimation.skeleton.A = 0;
					}
                });
				// Only dead enemies leave the list; dead own heroes stay so that the star count
				// still sees them.
				heroes.RemoveAll(h => h.dead && !h.isSelf);
				addTeam(battle.nextWave, null, false, -1);
				updateWaveIndex ();
			}));
		seq.Append(DOTween.To(()=> blackLayer.alpha, x=> blackLayer.alpha = x, 0, 1.1f)).OnComplete(delegate() {
				loadingNext = false;
			});
	}

	/// <summary>
	/// Set once an ending coroutine has been started; it prevents a second one and stops camera
	/// following.
	/// </summary>
	public bool ended = false;
	/// <summary>
	/// Ending sequence. It waits 0.4 s in the guide and then as long as the battle is indefinitely
	/// paused, so an open pause popup defers the ending. It then marks the battle finished, closes
	/// the report with the frame and the surviving own heroes, freezes everyone, clears bullets,
	/// and lets winners celebrate. On a win a survivor speaks and the clear and victory effects
	/// play. The delegate receives the report string 1.5 s later.
	/// </summary>
	private IEnumerator finishWithDelay(bool win)
	{
		ended = true;
		if(GuideManager.Instance.guideing == true) {
			yield return new WaitForSeconds(0.4f);
		}
      
		// Timed skill pauses do not set paused, so they do not hold the ending here.
		while(paused) {
			yield return new WaitForFixedUpdate();
		}

		
		finished = true;
		if(timer != null) {
			timer.Stop();
		}
		if (report != null) {
			report.battleEnd (frame, heroes.FindAll(h=>!h.dead && h.isSelf));
		}
		heroes.ForEach(hero => {
			if(!hero.dead) {
		            hero.wait();
		        }
		    });
        bullets.ForEach (b => { if(b != null && b.gameObject!=null) Destroy (b.gameObject);});
        bullets.Clear ();
		heroes.ForEach((hero) => {
			if(!hero.dead) {
				if (win == hero.isSelf) {
					hero.victory ();
				} else {
					hero.stop ();
				}
			}
		});

		if (win) {
		    var livedMenbers = heroes.FindAll(o=>o.isSelf && !o.dead);
		    if (livedMenbers.Count>0){
		        var who = NGUITools.RandomRange(0,livedMenbers.Count-1);
		        livedMenbers[who].playSkillAuido(string.Empty);
		    }
			yield return new WaitForSeconds(2.5f);
			if (battle.type != BattleType.PVP) {
				effectEvent("StageClear" + (_cn ? "_cn" : ""));
			}
			if (battle.typeEx == BattlePVETypeEx.Sakura && PlayerData.Instance.Switch != null && PlayerData.Instance.Switch.switch_sakura == 1) {
				AudioManager.Instance.AddBgm ("music/bgm/bgm_win_sakura");
			} else {
				AudioManager.Instance.AddBgm ("music/bgm/bgm_win");
			}
			yield return new WaitForSeconds (1.2f);
			effectEvent ("Victory");
		}
		yield return new WaitForSeconds (1.5f);
		if (onBattleEnd != null) {
			onBattleEnd(win,report.report);
		}
		yield return null;
	}

	public void OnDestroy()
	{
		BattleResource.Unload();
	}

	/// <summary>
	/// Picks the result routine by mode; non-raid modes other than PVE, CustomPVE, Sula, Story and
	/// WorldBoss start none here.
	/// </summary>
	public void BattleEnd(bool win) {
		if (!forRealTime) {
			if (battleType == BattleType.PVE || battleType == BattleType.CustomPVE) {
	            StartCoroutine(showBattleResult(win) );
	        }
			else if ( battleType == BattleType.Sula ) {
				StartCoroutine(showBattleResultForSula(win));
			}
			else if(battleType == BattleType.Story) {
				StartCoroutine(showBattleResultForStory(win));
			}
			else if(battleType == BattleType.WorldBoss) {
    			StartCoroutine(showBattleResultForWorldBoss(win));
	        }
		} else {
			if(battleType == BattleType.RaidBoss) {
	        	StartCoroutine(showBattleResultForRaidBoss(win));
	    	} else if(battleType == BattleType.RaidBossPVP) {
	        	StartCoroutine(showBattleResultForRaidBossPvp(win));
	    	}
		}
	}

	/// <summary>
	/// Activates the named child of stageEvents and enables its Animator; returns null when either
	/// is missing.
	/// </summary>
	private GameObject effectEvent(string name)
	{
		GameObject stageEvents = GameObject.Find ("stageEvents");
		if(stageEvents == null){return null;}
		Transform effect = stageEvents.transform.Find(name);
		if (effect == null){return null;}
		if (stageEvents == null){return null;}
		Util.SetActiveSafe(effect, true);
		Animator anim = stageEvents.GetComponent<Animator> ();
		if(anim != null) {
			anim.enabled = true;
		}
		return effect.gameObject;
	}

	/// <summary>
	/// Deactivates every child of stageEvents, used before a reward panel opens.
	/// </summary>
	private void hideEffectEvent() {
		GameObject stageEvents = GameObject.Find ("stageEvents");
		if(stageEvents == null){return;}
		for(var i=0;i<stageEvents.transform.childCount;i++)
		{
			Transform effect = stageEvents.transform.GetChild(i);
			if (effect != null){Util.SetActiveSafe(effect, false); }
		}
	}

	public void SetHpBarVisable(bool v) {
	}
	
	/// <summary>
	/// Raid-boss result. It waits 2 s after a win or 1 s after a loss and derives stars from own
	/// deaths. The End handler is registered before the End command is sent, so the reply finds it
	/// in place. For a win the award is then requested and shown.
	/// </summary>
	private IEnumerator showBattleResultForRaidBoss(bool win) {
		StageInfo stage = PlayerData.Instance.currentStage;		
		
		if (win) {
			yield return new WaitForSeconds (1f);
		}
		
		yield return new WaitForSeconds (1f);
		int deadCount = deadHeros.Count;
		// Example: one own death gives 2 stars, three or more give 1, and a loss gives 0.
		int starTo = !win ? 0 : (3 - deadCount <= 0 ? 1 : 3 - deadCount);
		
		SocketServerConnector.Instance.registServerHandler<EndInfo>(this.gameObject, SocketServerCommand.End, delegate(EndInfo info) {
            Debug.Log("SocketServerCommand.End");
			// A check of 0 shows a tip and leaves; a loss leaves; a win requests the award for the
			// current mode.
			if(info.check == 0) {
            	Util.Tip(StrUtil.GetText("str_10005"));
					this.OnBack(null, true);
			} else {
				if(!win) {
		            this.OnBack(null, true);
		        } else if(win)
				{
					CommandDataObjects.Command cmd = CommandDataObjects.Command.RaidbossGetaward;
					if(battle.type == BattleType.RaidBossPVP) {
						cmd = CommandDataObjects.Command.RaidbosspvpGetaward;
						// In RaidBossPVP a successful award request only hides the stage effects
						// here.
						StartCoroutine(ServerCommand.create(cmd, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<RaidbossGetawardResponce>((int code, RaidbossGetawardResponce obj) => {
						if(code != 0){return;}
						hideEffectEvent();
					}, null));
					} else {
						StartCoroutine(ServerCommand.create(cmd, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<RaidbossGetawardResponce>((int code, RaidbossGetawardResponce obj) => {
						if(code != 0){
							this.OnBack(null, true);
							return;
						}
						hideEffectEvent();
						// With no guild coin an alert leaves the battle; otherwise a reward panel
						// shows the earned stars, one guild-coin entry, experience and gold, adds
						// the loot, and on click plays the pass story when one exists before
						// leaving.
						if(obj.guildCoin <= 0) {
							Util.Alert(StrUtil.GetText("str_10006"), false, () => {
								this.OnBack(null, true);
							}, null);
						} else {
							GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
							panel.name = "BattleRewardPanel";
							for(int i = 1; i <= 3; i++) {
								Transform star = panel.transform.Find("Stars/Sprite" + i);
				                if (star != null)
									star.gameObject.SetActive(starTo >= i);
							}
							Dictionary<string, int[]> pets = new Dictionary<string, int[]>();
							pets.Add("g_coin", new int[] {obj.guildCoin, obj.guildCoin, 0});
							KeyValuePair<string, int[]>[] petsArr = pets.ToArray ();
							for(int j = 0; j < panel.transform.Find("Grid").childCount; j++) {
								Transform one = panel.transform.Find("Grid").GetChild(j);
								one.gameObject.SetActive(j<pets.Count);
								if(j < pets.Count) {
									Util.DoTexture(one.Find("icon"),"award/" + petsArr[j].Key, false,false);
									// Counts of 1 or less show no number.
									one.Find ("Label").GetComponent<UILabel>().text = petsArr[j].Value[0] <= 1 ? "" : ("" + petsArr[j].Value[0]);
									Util.SetActiveSafe(one.Find ("fragment"), false);

									if (petsArr[j].Key != "g_coin") {
										Util.MaskHeadIcon(one.Find("icon"), petsArr[j].Value[3] == 0);
										one.GetComponent<UISprite>().spriteName = petsArr[j].Value[3] != 0 ? Util.Color2Item (petsArr[j].Value[1]) : Util.Color2Circle (petsArr[j].Value[1]);
										
										Data.Material ma = Data.Material.create(int.Parse(petsArr[j].Key));
										if (ma != null)
											one.Find ("fragment").gameObject.SetActive (ma.fragment == 1);
									}
								}
							}
							Transform grid_res = panel.transform.Find("grid_res");
							if(grid_res != null) {
								Util.SetActiveSafe(grid_res.Find("exp"), obj.exp != 0);
								Util.SetActiveSafe(grid_res.Find("0"), obj.gold != 0);
								Util.Text(grid_res.Find("exp"), obj.exp);
								Util.Text(grid_res.Find("0"), obj.gold);
							}
							PlayerData.Instance.addLoot(obj.herolist);
							PlayerData.Instance.addLoot(obj.itemlist);
							PlayerData.Instance.addLoot(obj.eqplist);
							int[] avgData = battle.passAVG;
					        Util.OnClick(panel.transform.Find("black"), delegate(GameObject o) {
								if (avgData != null)
								{
									GameObject go = NGUITools.AddChild(GameObject.Find("Camera"), ResLoader.Load(Util.AVGName) as GameObject);
						            go.GetComponent<AVGManager>().InitAvg(avgData[0], avgData[1]);
						            go.GetComponent<AVGManager>().OnEnd += delegate
							    	{
							            this.OnBack(null, true);
							    	};
								} else
									this.OnBack(null, true);
						    }, true);
							StartCoroutine(DoEndedLater());
						}
					}, null));
					}
				}
			}
		});

        if (!win) {
            effectEvent("Youlose" + (_cn ? "_cn" : ""));
			yield return new WaitForSeconds (2);
        }

		// Stage type 1 wins report 3 stars; all other cases send the computed count.
		SocketClientCommand.create(SocketCommandDataObjects.ClientCommand.End, 0)
			.addSendData("result", !win ? "0" : "1")
			.addSendData("star", stage.info.stage_type != 1 || !win ? starTo : 3)
			.addSendData("passtime", 0)
			.addSendData("report", report.report)
			.send();
		EventMgr.Ins.DoEvent(EvtType.Battle_Result, win);

	}
	
	/// <summary>
	/// RaidBossPVP result, built like the raid-boss routine but without stars. A check of 2 shows
	/// the server's message key before leaving, when one is sent.
	/// </summary>
	private IEnumerator showBattleResultForRaidBossPvp(bool win) {
		StageInfo stage = PlayerData.Instance.currentStage;		
		
		if (win) {
			yield return new WaitForSeconds (1f);
		}
		
		yield return new WaitForSeconds (1f);
		int deadCount = deadHeros.Count;
		int starTo = !win ? 0 : (3 - deadCount <= 0 ? 1 : 3 - deadCount);
		
		SocketServerConnector.Instance.registServerHandler<EndInfo>(this.gameObject, SocketServerCommand.Pvp_end, delegate(EndInfo info) {
            Debug.Log("SocketServerCommand.End");
			if(info.check == 0) {
            	Util.Tip(StrUtil.GetText("str_10005"));
				this.OnBack(null, true);
			} else {
				if(info.check == 2) {
					if(!String.IsNullOrEmpty(info.msg)) {
						Util.Alert(StrUtil.GetText(info.msg), false, () => { this.OnBack(null, true); }, null);
					} else {
						this.OnBack(null, true);
					}
				} else if(!win) {
					this.OnBack(null, true);
		        } else if(win)
				{
						StartCoroutine(ServerCommand.create(CommandDataObjects.Command.RaidbosspvpGetaward, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<RaidbosspvpGetawardResponce>((int code, RaidbosspvpGetawardResponce obj) => {
						if(code != 0){
							this.OnBack(null, true);
							return;
						}
						hideEffectEvent();
						if(obj.gold <= 0) {
							Util.Alert(StrUtil.GetText("str_10686"), false, () => {
								this.OnBack(null, true);
							}, null);
						} else {
							GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
							panel.name = "BattleRewardPanel";
							Util.SetActiveSafe(panel.transform.Find("Stars"), false);
							Util.SetActiveSafe(panel.transform.Find("victory"), true);
							Dictionary<string, int[]> pets = new Dictionary<string, int[]>();
							// Each reward entry appears only when its amount is above 0; the
							// fourth value is the item id passed to the tip controller with the
							// third as its type.
							if(obj.contribution > 0) {
								pets.Add("g_active", new int[] {obj.contribution, obj.contribution, 3, 600019});
							}
							if(obj.pvppoint > 0) {
								pets.Add("icon_raidpvp", new int[4] {obj.pvppoint, obj.pvppoint, 3, 600020});
							}
							if(obj.skillpoint > 0) {
								pets.Add("410000", new int[4] {obj.skillpoint, obj.skillpoint, 1, 410000});
							}
							// The skill points are added to the loot as item 410000 even when the
							// amount is 0.
							ItemOne item = new ItemOne();
							item.item_key = "410000";
							item.item_type = 1;
							item.item_num = obj.skillpoint;
							PlayerData.Instance.addLoot (item);

							KeyValuePair<string, int[]>[] petsArr = pets.ToArray ();
							for(int j = 0; j < panel.transform.Find("Grid").childCount; j++) {
								Transform one = panel.transform.Find("Grid").GetChild(j);
								one.gameObject.SetActive(j<pets.Count);
								if(j < pets.Count) {
									Util.DoTexture(one.Find("icon"),"award/" + petsArr[j].Key, false,false);
									// Counts of 0 or less show no number.
									one.Find ("Label").GetComponent<UILabel>().text = petsArr[j].Value[0] <= 0 ? "" : ("" + petsArr[j].Value[0]);
									Util.SetActiveSafe(one.Find ("fragment"), false);

									ItemTipController itc = one.GetComponent<ItemTipController>();
									if(itc != null) {
										if(petsArr[j].Value.Length > 3)
											itc.Init(petsArr[j].Value[3], petsArr[j].Value[2]);
									}
								}
							}
							Transform grid_res = panel.transform.Find("grid_res");
							Util.SetActiveSafe(grid_res.transform.Find("exp"), false);
							Util.SetActiveSafe(grid_res.transform.Find("0"), obj.gold != 0);
							grid_res.transform.Find("0").GetComponent<UILabel>().text = ("" + obj.gold);
			

							int[] avgData = battle.passAVG;
					        Util.OnClick(panel.transform.Find("black"), delegate(GameObject o) {
								if (avgData != null)
								{
									GameObject go = NGUITools.AddChild(GameObject.Find("Camera"), ResLoader.Load(Util.AVGName) as GameObject);
						            go.GetComponent<AVGManager>().InitAvg(avgData[0], avgData[1]);
						            go.GetComponent<AVGManager>().OnEnd += delegate
							    	{
							            this.OnBack(null, true);
							    	};
								} else
									this.OnBack(null, true);
							}, true);
			
							StartCoroutine(DoEndedLater());
						}
					},null));
				}
			}
		});

		if (!win) {
            effectEvent("Youlose" + (_cn ? "_cn" : ""));
			yield return new WaitForSeconds (2);
        }

		SocketClientCommand.create(ClientCommand.Pvp_end, 0)
			.addSendData("result", !win ? "0" : "1")
			.addSendData("star", starTo)
			.addSendData("passtime", 0)
			.addSendData("report", report.report)
			.send();

		EventMgr.Ins.DoEvent(EvtType.Battle_Result, win);
	}

	/// <summary>
	/// PVE result. It waits 2 s after a win or 1 s after a loss, counts stars from own dead heroes
	/// without the left helper, and posts the result, time used and report to the endpoint chosen
	/// by mode and stage type. A successful win shows the reward panel and adds loot. A loss plays
	/// the lose effect and the lose story, if any, before leaving.
	/// </summary>
	private IEnumerator showBattleResult(bool win) {
		StageInfo stage = PlayerData.Instance.currentStage;
		if(win){
			yield return new WaitForSeconds (1f);
		}
		
		yield return new WaitForSeconds(1f);
		int dieCount = 0;
		heroes.ForEach(h => dieCount += h.isSelf && h.dead && (leftHelper == null || h.id != leftHelper.id) ? 1 : 0);
		// Example: no own deaths give 3 stars, one gives 2, three or more give 1.
		int starTo = !win ? 0 : (3 - dieCount <= 0 ? 1 : 3 - dieCount);
		if(battleType == BattleType.CustomPVE) {
			yield return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.CustompveResult, ServerCommand.URLType.Game, ServerCommand.SendType.Get).
				addPostValue("result", !win ? 0 : 1).
				addPostValue("report", report.report).
				addPostValue("star", starTo).
				addPostValue("passtime", passTime).
				addPostValue("data_version", PlayerData.Instance.dataVersion).
				send<CommandDataObjects.CustompveResultResponce>((int code, CommandDataObjects.CustompveResultResponce obj) => {
				// On a failed request the stage effects hide and btn_ok is bound to leave, or the
				// battle leaves at once when that button does not exist.
				if(code != 0){
					hideEffectEvent();
					UnityEngine.GameObject btn_ok = GameObject.Find("btn_ok");
					if (btn_ok == null) {
						this.OnBack(null, true);
						return;
					}
					Util.OnClick(btn_ok, delegate {
						this.OnBack(null, true);
					}, true);
				}
				if(!win) {
					return;
				}
				hideEffectEvent();
				GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
				panel.name = "BattleRewardPanel";
				Util.ShowResultPanel(panel, 0, starTo, obj.money, Util.AwardList(0, obj.herolist, obj.eqplist,obj.itemlist));
				PlayerData.Instance.addLoot (obj.herolist);
				PlayerData.Instance.addLoot (obj.itemlist);
				PlayerData.Instance.addLoot (obj.eqplist);
				Util.OnClick(panel.transform.Find("black"), delegate {
					this.OnBack(null, true);
				}, true);
				StartCoroutine(DoEndedLater());
			}, null));
		}else if (stage.info.type_id == 11) { // 樱花征途 简单
			// The formation is the left card ids joined by "_", for example "101_205"; after a win
			// each id is added as a sakura hero before the request is sent.
			List<string> formation = new List<string>();
			battle.heroes.ForEach( (o) => { 
				formation.Add(o.hero.heroid.ToString());
				if(win){PlayerData.Instance.addSakuraHero(o.hero.heroid);}
			});
			string ids = string.Join("_", formation.ToArray());
			Debug.Log(ids);
			yield return StartCoroutine(ServerCommand.create (CommandDataObjects.Command.PveSakurachallengefightingresult, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.addPostValue ("mapid", stage.info.map_id)
				.addPostValue ("stageid", stage.info.stage_id)
				.addPostValue ("result", !win ? "0" : "1")
				.addPostValue ("star", starTo)
				.addPostValue ("passtime", passTime)
				.addPostValue ("report", report.report)
				.addPostValue ("formation", ids)
				.send<CommandDataObjects.PveSakurachallengefightingresultResponce>((int code, CommandDataObjects.PveSakurachallengefightingresultResponce obj) => {
				if(code != 0){return;}
				if(!win) {return;}
				if(stage.info.stage_type == 2) {
					GameActivityFactory.Instance.stars += PlayerData.Instance.GetStageStarAddedNum(stage.info, obj.star);
				}
				if(stage.info.type_id == 10 || stage.info.type_id == 11){UnityEngine.Debug.Log("sakura刷新地图");MapPanel.entry = MapPanel.Entry.Sakura;}
				EventMgr.Ins.DoEvent(EvtType.Guide_Ended, "battle");
				// 设置挑战状态
				PveShowmapResponce sakura_stage = PlayerData.Instance.GetMapOne (stage.info.map_id, 10);
				if(sakura_stage != null) {
					sakura_stage.sakura_challenge.ForEach((one) => {if(one.stageid == stage.info.stage_id){one.status = 2;}});
				}
				hideEffectEvent();
				GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
				panel.name = "BattleRewardPanel";
				Util.ShowResultPanel(panel, obj.gold, obj.exp, obj.star, Util.AwardList(0, obj.herolist, obj.eqplist,obj.itemlist));
				PlayerData.Instance.addLoot (obj.herolist);
				PlayerData.Instance.addLoot (obj.itemlist);
				PlayerData.Instance.addLoot (obj.eqplist);
				Util.OnClick(panel.transform.Find("black"), delegate {
					this.OnBack(null, true);
				}, true);
				StartCoroutine(DoEndedLater());
			}, null));
		}
		else if(stage.info.type_id == 12 || stage.info.type_id == 13) {
			yield return StartCoroutine(ServerCommand.create (CommandDataObjects.Command.SpringResult, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
					.addPostValue ("result", !win ? 0 : 1)
					.addPostValue ("report", report.report)
					.addPostValue("star", starTo)
					.addPostValue("passtime", passTime)
					.send<CommandDataObjects.SpringResultResponce>((int code, CommandDataObjects.SpringResultResponce obj) => {
					if(code != 0){
						hideEffectEvent();
						UnityEngine.GameObject btn_ok = GameObject.Find("btn_ok");
						if (btn_ok == null) {
							this.OnBack(null, true);
							return;
						}
						Util.OnClick(btn_ok, delegate {
							this.OnBack(null, true);
						}, true);
					}
					if(!win) {
						return;
					}
					hideEffectEvent();
					GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
					panel.name = "BattleRewardPanel";
					Util.ShowResultPanel(panel, obj.gold, obj.exp, obj.star, Util.AwardList(0, obj.herolist, obj.eqplist,obj.itemlist));
					PlayerData.Instance.addLoot (obj.herolist);
					PlayerData.Instance.addLoot (obj.itemlist);
					PlayerData.Instance.addLoot (obj.eqplist);
					Util.OnClick(panel.transform.Find("black"), delegate {
						this.OnBack(null, true);
					}, true);
					StartCoroutine(DoEndedLater());
				}, null));
		}
		else if(stage.info.type_id == 16 || stage.info.type_id == 17) {
			yield return StartCoroutine(ServerCommand.create (CommandDataObjects.Command.GoldendungeonResult, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
					.addPostValue ("result", !win ? 0 : 1)
					.addPostValue ("report", report.report)
					.addPostValue("star", starTo)
					.addPostValue("passtime", passTime)
					.addPostValue ("data_version", PlayerData.Instance.dataVersion)
					.send<CommandDataObjects.GoldendungeonResultResponce>((int code, CommandDataObjects.GoldendungeonResultResponce obj) => {
					if(code != 0){
						hideEffectEvent();
						UnityEngine.GameObject btn_ok = GameObject.Find("btn_ok");
						if (btn_ok == null) {
							this.OnBack(null, true);
							return;
						}
						Util.OnClick(btn_ok, delegate {
							this.OnBack(null, true);
						}, true);
					}
					if(!win) {
						return;
					}
					hideEffectEvent();
					GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
					panel.name = "BattleRewardPanel";
					Util.ShowResultPanel(panel, obj.gold, 0, 0, Util.AwardList(0, (List<PveGetHero>)null, (List<PveGetEqp>)null, obj.itemlist));
					PlayerData.Instance.addLoot (obj.itemlist);
					Util.OnClick(panel.transform.Find("black"), delegate {
						this.OnBack(null, true);
					}, true);
					StartCoroutine(DoEndedLater());
				}, null));
		}
		else {
			yield return StartCoroutine(ServerCommand.create (CommandDataObjects.Command.PveFightingresult, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
					.addPostValue ("guideid", GuideManager.Instance.PostID())
					.addPostValue("guidetype", GuideManager.Instance.PostID().Length > 0 ? GuideType.Main.Name() : "")
					.addPostValue ("mapid", stage.info.map_id)
					.addPostValue ("type", stage.info.type_id)
					.addPostValue ("stageid", stage.info.stage_id)
					.addPostValue ("passtime", passTime)
					.addPostValue ("result", !win ? "0" : "1")
					.addPostValue("star", starTo)
					.addPostValue("report", report.report)
					.addPostValue ("data_version", PlayerData.Instance.dataVersion)
					.send<CommandDataObjects.PveFightingresultResponce>((int code, CommandDataObjects.PveFightingresultResponce obj) => {
					if(code != 0){
						hideEffectEvent();
						UnityEngine.GameObject btn_ok = GameObject.Find("btn_ok");
						if (btn_ok == null) {
							this.OnBack(null, true);
							return;
						}
						Util.OnClick(btn_ok, delegate {
							this.OnBack(null, true);
						}, true);
					}
					if(code != 0){return;
					}
					if(win) {
						if(stage.info.stage_type == 2) {
							GameActivityFactory.Instance.stars += PlayerData.Instance.GetStageStarAddedNum(stage.info, obj.star);
						}
						if(stage.info.type_id == 10 || stage.info.type_id == 11){UnityEngine.Debug.Log("sakura刷新地图");MapPanel.entry = MapPanel.Entry.Sakura;}
						EventMgr.Ins.DoEvent(EvtType.Guide_Ended, "battle");
						// The stage's new star result is written into the player's map data before
						// the panel opens.
						PlayerData.Instance.FightStage(stage.info.map_id, stage.info.type_id, stage.info.stage_id, obj.star);

						hideEffectEvent();
						GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
						panel.name = "BattleRewardPanel";
						
						Util.ShowResultPanel(panel, obj.gold, obj.exp, obj.star, Util.AwardList(0, obj.herolist, obj.eqplist,obj.itemlist));
						PlayerData.Instance.addLoot (obj.herolist);
						PlayerData.Instance.addLoot (obj.itemlist);
						PlayerData.Instance.addLoot (obj.eqplist);
						int[] avgData = stage.endAvg;
						Util.OnClick(panel.transform.Find("black"), delegate {
							if (avgData != null)
							{
								GameObject go = NGUITools.AddChild(GameObject.Find("Camera"), ResLoader.Load(Util.AVGName) as GameObject);
					            go.GetComponent<AVGManager>().InitAvg(avgData[0], avgData[1]);
					            go.GetComponent<AVGManager>().OnEnd += delegate
						    	{
						            this.OnBack(null, true);
						    	};
							} else
								this.OnBack(null, true);
						}, true);
		
						StartCoroutine(DoEndedLater());
					}
				}, null));
		}

		// After a loss the lose effect plays for 2 s, then the lose story when one is set, and the
		// battle leaves with the loss flag.
		if (!win) {
            effectEvent("Youlose" + (_cn ? "_cn" : ""));
			yield return new WaitForSeconds (2);
			if (battle.loseAVG != null) { // 新手剧情
				GameObject go = NGUITools.AddChild(GameObject.Find("Camera"), ResLoader.Load(Util.AVGName) as GameObject);
	            go.GetComponent<AVGManager>().InitAvg(battle.loseAVG[0], battle.loseAVG[1]);
	            go.GetComponent<AVGManager>().OnEnd += delegate
		    	{
		            this.OnBack(null, false);
		    	};
			} else
				this.OnBack(null, false);
		}
		EventMgr.Ins.DoEvent(EvtType.Battle_Result, win);
	}
	
	/// <summary>
	/// World-boss result: no request is sent here. After the delays the result and report are
	/// stored in the devil data and the battle leaves with the win flag.
	/// </summary>
	private IEnumerator showBattleResultForWorldBoss(bool win) {
		StageInfo stage = PlayerData.Instance.currentStage;		
		
		if (win) {
			yield return new WaitForSeconds (1f);
		}

        if (!win) {
            effectEvent("Youlose" + (_cn ? "_cn" : ""));
        }
		
		
		yield return new WaitForSeconds (2);
		
		HelixSingleton<DevilData>.Instance.result = !win ? 0 : 1;
		HelixSingleton<DevilData>.Instance.report = report.report;
		this.OnBack(null, win);
	}

	/// <summary>
	/// Sula result. Stage types 14 and 15 post to one endpoint and the rest to another, each with
	/// the star count. A successful win shows the reward panel with the extra sula coins; a failed
	/// request or a loss shows no panel.
	/// </summary>
	private IEnumerator showBattleResultForSula(bool win) {
		StageInfo stage = PlayerData.Instance.currentStage;		
		
		if (win) {
			yield return new WaitForSeconds (1f);
		}
		
		yield return new WaitForSeconds (1f);
		int dieCount = 0;
		heroes.ForEach(h => dieCount += h.isSelf && h.dead && (leftHelper == null || h.id != leftHelper.id) ? 1 : 0);
		int starTo = !win ? 0 : (3 - dieCount <= 0 ? 1 : 3 - dieCount);
		
		if(stage.info.type_id == 14 || stage.info.type_id == 15) {
			yield return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaAfresult, ServerCommand.URLType.Game, ServerCommand.SendType.Get).
				addPostValue("typeid", stage.info.type_id).
				addPostValue("stageid", stage.info.stage_id).
				addPostValue("result", !win ? "0" : "1").
				addPostValue("star", starTo).
				addPostValue("passtime", passTime).
				addPostValue("report", report.report).
				addPostValue("data_version", PlayerData.Instance.dataVersion).
				send<CommandDataObjects.SulaAfresultResponce>((int code, CommandDataObjects.SulaAfresultResponce obj) => {
				if(code == 0){
					if(win) {
						hideEffectEvent();
						GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
						panel.name = "BattleRewardPanel";
						
						Util.ShowResultPanel(panel, obj.gold, obj.exp, starTo, Util.AwardList(0, obj.herolist, obj.eqplist,obj.itemlist));
						// This endpoint's coin value is shown in full as the gain.
						int addSula = obj.sula_coin - 0;
						Transform tr = panel.transform.Find("grid_res");
						if(addSula > 0) {
							Util.SetActiveSafe(tr.Find("1"), true);
							Util.Text(tr.Find("1"), addSula);
							tr.GetComponent<UIGrid>().Reposition();
						}
						PlayerData.Instance.addLoot(obj.herolist);
						PlayerData.Instance.addLoot (obj.itemlist);
						PlayerData.Instance.addLoot (obj.eqplist);
						int[] avgData = stage.endAvg;
						Util.OnClick(panel.transform.Find("black"), delegate {
							if (avgData != null)
							{
								GameObject go = NGUITools.AddChild(GameObject.Find("Camera"), ResLoader.Load(Util.AVGName) as GameObject);
					            go.GetComponent<AVGManager>().InitAvg(avgData[0], avgData[1]);
					            go.GetComponent<AVGManager>().OnEnd += delegate
						    	{
						            this.OnBack(null, true);
						    	};
							} else
								this.OnBack(null, true);
						}, true);
		
						StartCoroutine(DoEndedLater());
					}
				}
			}, null));
		} else {
			yield return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SulaFightingresult, ServerCommand.URLType.Game, ServerCommand.SendType.Get).
				addPostValue("mapid", stage.info.map_id).
				addPostValue("stageid",stage.info.stage_id).
				addPostValue("result", !win ? "0" : "1").
				addPostValue("star", starTo).
				addPostValue("passtime", 0).
				addPostValue("report", report.report).
				addPostValue("data_version", PlayerData.Instance.dataVersion).
				send<CommandDataObjects.SulaFightingresultResponce>((int code, CommandDataObjects.SulaFightingresultResponce obj) => {
				if(code == 0){
					if(win) {
						hideEffectEvent();
						GameObject panel = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/BattleRewardPanel") as GameObject);
						panel.name = "BattleRewardPanel";
						
						Util.ShowResultPanel(panel, obj.gold, obj.exp, starTo, Util.AwardList(0, obj.herolist, obj.eqplist,obj.itemlist));
						// The gain is the new total minus the current balance: 150 returned while
						// holding 120 shows 30; a gain of 0 or less stays hidden.
						int addSula = obj.sula_coin - PlayerData.Instance.sulaCoin;
						Transform tr = panel.transform.Find("grid_res");
						if(addSula > 0) {
							Util.SetActiveSafe(tr.Find("1"), true);
							Util.Text(tr.Find("1"), addSula);
							tr.GetComponent<UIGrid>().Reposition();
						}
						PlayerData.Instance.addLoot(obj.herolist);
						PlayerData.Instance.addLoot (obj.itemlist);
						PlayerData.Instance.addLoot (obj.eqplist);
						int[] avgData = stage.endAvg;
						Util.OnClick(panel.transform.Find("black"), delegate {
							if (avgData != null)
							{
								GameObject go = NGUITools.AddChild(GameObject.Find("Camera"), ResLoader.Load(Util.AVGName) as GameObject);
					            go.GetComponent<AVGManager>().InitAvg(avgData[0], avgData[1]);
					            go.GetComponent<AVGManager>().OnEnd += delegate
						    	{
						            this.OnBack(null, true);
						    	};
							} else
								this.OnBack(null, true);
						}, true);
		
						StartCoroutine(DoEndedLater());
					}
				}
			}, null));
		}
		
        if (!win) {
            effectEvent("Youlose" + (_cn ? "_cn" : ""));
			yield return new WaitForSeconds (2);
			if (battle.loseAVG != null) { // 新手剧情
				GameObject go = NGUITools.AddChild(GameObject.Find("Camera"), ResLoader.Load(Util.AVGName) as GameObject);
	            go.GetComponent<AVGManager>().InitAvg(battle.loseAVG[0], battle.loseAVG[1]);
	            go.GetComponent<AVGManager>().OnEnd += delegate
		    	{
		            this.OnBack(null, false);
		    	};
			} else
				this.OnBack(null, false);
		}
		EventMgr.Ins.DoEvent(EvtType.Battle_Result, win);
	}

	/// <summary>
	/// Story result. A win posts the legend stage; when the reply's award is 1, no award request is
	/// made, and the end story, if any, plays after 2 s before leaving. Otherwise, including when
	/// the first request failed, the award is requested and shown.
	/// </summary>
	private IEnumerator showBattleResultForStory(bool win) {
		StageInfo stage = PlayerData.Instance.currentStage;
		if (win) {
			yield return new WaitForSeconds (1f);
		}
		
		yield return new WaitForSeconds (1f);
		
		string cardkey = stage.info.map_id.ToString();
		int stageid = stage.info.stage_id;

		bool getAward = false;
		if (win) {
			yield return StartCoroutine (ServerCommand.create (CommandDataObjects.Command.LegendStage, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
					.addPostValue ("card_key", cardkey)
					.addPostValue ("stageid", stageid)
					.addPostValue ("story", !win ? "0" : "1")
                    .addPostValue("battle", !win ? "0" : "1")
					.addPostValue("data_version", PlayerData.Instance.dataVersion)
					.send<CommandDataObjects.LegendStageResponce>((int code, CommandDataObjects.LegendStageResponce obj) => {
						if (code == 0) {
							Util.ResetLegendStage (obj.legend_stage, cardkey);
							getAward = obj.legend_stage.award == 1;
						}
					}, null));
			if (!getAward) {
				yield return StartCoroutine (ServerCommand.create (CommandDataObjects.Command.LegendAward, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
						.addPostValue ("card_key", cardkey)
						.addPostValue ("stageid", stageid)
						.send<CommandDataObjects.LegendAwardResponce> ((int code, CommandDataObjects.LegendAwardResponce obj) => {
							if (code == 0) {
								if (win) {
									Util.ResetLegendStage (obj.legend_stage, cardkey);

									hideEffectEvent ();
									GameObject panel = NGUITools.AddChild (GameObject.Find ("UI Root"), ResLoader.Load ("UI/BattleRewardPanel") as GameObject);
									panel.name = "BattleRewardPanel";

									Util.ShowResultPanel (panel, obj.gold, obj.exp, -1, Util.AwardList (0, obj.herolist, obj.eqplist, obj.itemlist));
									PlayerData.Instance.addLoot (obj.herolist);
									PlayerData.Instance.addLoot (obj.itemlist);
									PlayerData.Instance.addLoot (obj.eqplist);
									int[] avgData = stage.endAvg;
									Util.OnClick (panel.transform.Find ("black"), delegate {
										if (avgData != null) {
											GameObject go = NGUITools.AddChild (GameObject.Find ("Camera"), ResLoader.Load (Util.AVGName) as GameObject);
											go.GetComponent<AVGManager> ().InitAvg (avgData [0], avgData [1]);
											go.GetComponent<AVGManager> ().OnEnd += delegate {
												this.OnBack (null, true);
											};
										} else
											this.OnBack (null, true);
									}, true);

									StartCoroutine (DoEndedLater ());
								}
							}
						}, null));
			} else {
				Debug.Log ("奖励已领取");
				int[] avgData = stage.endAvg;
				yield return new WaitForSeconds (2);
				if (avgData != null) {
					// The stage effects are hidden before the end story is added on top.
					GameObject go = GameObject.Find ("stageEvents");
					if (go != null) {
						go.SetActive (false);
					}
					GameObject panel = NGUITools.AddChild (GameObject.Find ("Camera"), ResLoader.Load (Util.AVGName) as GameObject);
					panel.GetComponent<AVGManager> ().InitAvg (avgData [0], avgData [1]);
					panel.GetComponent<AVGManager> ().OnEnd += delegate {
						this.OnBack (null, true);
					};
				} else {
					this.OnBack(null, true);
				}
			}
		}

		if (!win) {
            effectEvent("Youlose" + (_cn ? "_cn" : ""));
			yield return new WaitForSeconds (2);
			if (battle.loseAVG != null) { // 新手剧情
				GameObject go = NGUITools.AddChild(GameObject.Find("Camera"), ResLoader.Load(Util.AVGName) as GameObject);
	            go.GetComponent<AVGManager>().InitAvg(battle.loseAVG[0], battle.loseAVG[1]);
	            go.GetComponent<AVGManager>().OnEnd += delegate
		    	{
		            this.OnBack(null, false);
		    	};
			} else
				this.OnBack(null, false);
		}
		EventMgr.Ins.DoEvent(EvtType.Battle_Result, win);
	}

	/// <summary>
	/// Waiting zero seconds defers the guide-ended event to a later frame, after the reward panel
	/// created in this frame is set up.
	/// </summary>
	private IEnumerator DoEndedLater() {
		yield return new WaitForSeconds (0);
		EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
	}

	/// <summary>
	/// Leaves the battle. The raid modes close the socket, a type 11 stage is replaced by a stage
	/// built from its map id, the battle pauses, the lose flag for the lose guide is set, tweens
	/// are cleared and the main scene loads. demon and the static instance are cleared afterwards.
	/// </summary>
	public void OnBack(BaseEventData data, bool win = true)
	{
		if (forRealTime) {
			SocketServerConnector.Instance.destroy ();
		}
    StageInfo info = PlayerData.Instance.currentStage;
    if(info!=null&&info.info.type_id == 11){
      PlayerData.Instance.currentStage = StageInfo.create(info.info.map_id, 1, 10);
    }
		pause (true);


		LoseGuider.Instance.pveLose = !win;

		DOTween.Clear (true);
		Debug.Log ("back");
		SceneMgr.LoadLevel ("Main", false);

		demon = null;
		instance = null;

		//重战按钮，当剧情关卡结束后，stageinfo没有置空，重战会报错。
		if(PlayerData.Instance.currentStage!=null&&PlayerData.Instance.currentStage.info.type_id == 7)
			PlayerData.Instance.currentStage=null;
	}

	/// <summary>
	/// Camera follow. For each side it keeps the position of a living hero that passes the
	/// absolute-value comparison below; the target is the midpoint of the two.
	/// </summary>
	public void updateCamera() {
		float left = 0;
		float right = 0;
		heroes.ForEach(h => {
				if(!h.dead) {
				if (h.isSelf && Mathf.Abs(h.pos) > left){
					left = h.pos;
				}else if (!h.isSelf && Mathf.Abs(h.pos) > right){
					right = h.pos;
				}
			}
		});

		float x = (left + right) / 2f;
		if (!moving) {
			// The camera moves only when the target differs from it by more than minDistance: from
			// 0, a target of 1.2 stays put and 1.6 moves it. No follow starts during a focus move.
			if (Math.Abs(x - Camera.main.transform.localPosition.x) > minDistance) {
				moveCamera(x, false);
			}
		}
	}

	private float minDistance = 1.5f;

	/// <summary>
	/// Moves the camera to x, clamped to ±(size - 7.2 - 0.5) and at least 0. Example: size 10 gives
	/// a limit of 2.3, so a target of 5 goes to 2.3, and any size up to 7.7 keeps the camera at 0.
	/// Plain moves are skipped while a focus move runs.
	/// </summary>
	private void moveCamera(float x, bool focus = false) {
		if (!moving || focus) {
			Transform camera = Camera.main.transform;
			float bs = battle.size;
			float maxMove = 7.2f;
			float moveX = bs - maxMove - 0.5f;
			if(moveX < 0){
				moveX = 0;
			}
			float tox = x > moveX ? moveX : (x < -moveX ? -moveX : x);
			// After the 0.8 s move, moving clears and the camera eases back to z = -17 if it is
			// closer than that.
			camera.DOMoveX (tox, 0.8f).SetEase (Ease.OutCubic).OnComplete(delegate {
				moving = false;
				if (camera.position.z > -17f) {
					camera.DOMoveZ (-17f, 0.8f).SetEase (Ease.InOutQuart);
				}
			});
			// A focus move zooms to z = -15 and shows radial lines for 1 s and a darkening mask
			// for 3 s, then sets moving so that following waits for it.
			if (focus) {
				camera.DOMoveZ (-15f, 0.8f).SetEase (Ease.InOutQuart);
				GameObject lineGo = (GameObject)Instantiate(ResLoader.Load("effect/UI/RadialLine"));
				lineGo.transform.parent = camera;
				lineGo.transform.position = new Vector3(camera.position.x, 0, 5);
				ParticleSystem[] lines = lineGo.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem line in lines) {
					line.startDelay += 0.01f;
					line.Stop();
					line.Play();
				}
				if(skillBlackMask != null) {
					StopCoroutine("destroyBlack");
				} else {
					skillBlackMask = (GameObject)Instantiate(ResLoader.Load("effect/UI/BattleBlack"));
					skillBlackMask.transform.parent = camera;
				}
				StartCoroutine(destroyBlack(3));
				Destroy(lineGo, 1);
			}
		}
		if (focus) {
			moving = true;
		}
	}

	/// <summary>
	/// Pauses every tween running on the camera transform.
	/// </summary>
	public void pauseCamera()
	{
		Camera.main.transform.DOPause();
	}

	public void resumeCamera()
	{
		Camera.main.transform.DOPlay();
	}

	/// <summary>
	/// Focuses on a hero and pauses the camera tweens after 0.8 s, the length of the x move.
	/// </summary>
	public void focusHero(HeroController hero) {
		moveCamera(hero.pos, true);
		StartCoroutine(pauseCameraLater(0.8f));
	}

	private IEnumerator pauseCameraLater(float delay)
	{
		yield return new WaitForSeconds(delay);
		pauseCamera();
	}

	private IEnumerator destroyBlack(float delay) {
		yield return new WaitForSeconds(delay);
		Destroy(skillBlackMask);
		skillBlackMask = null;
	}

	public void shake(Effect.ScreenShake shake) {
		CameraShake script = Camera.main.GetComponent(typeof(CameraShake)) as CameraShake;
		if(script != null) {
			script.startShaking (shake.delay, shake.duration, shake.shakeFactor, shake.xUnit, shake.yUnit);
		}
	}

	/// <summary>
	/// Seconds used, from the limit minus the number in the time label. With limit 90 and label
	/// "35" it returns 55. A missing label returns the limit, and an unparsed label counts as 0 and
	/// so also gives the limit.
	/// </summary>
	private int passTime {
		get {
			int limit = battle.time != 0 ? battle.time : 90;
			int left = 0;
			GameObject obj = GameObject.Find("Time");
			if(obj == null) {
				return limit;
			}
			UILabel label = Util.GetComponetSafe <UILabel>(obj.transform);
			if(label == null) {
				return limit;
			}
			int.TryParse(label.text, out left);
			return limit - left >= 0 ? (limit - left) : limit;
		}
	}
	/// <summary>
	/// Set by readyToGo; it gates castSkill, pullback, switchHero and the raid-mode logic before
	/// the start.
	/// </summary>
	bool isStart = false;
	/// <summary>
	/// Starts a countdown from the battle time, or 90 when it is 0, that updates the label each
	/// second and records every hero with the score manager on start and on each tick.
	/// </summary>
	private void InitTimer() {
		if(battle == null) {
			return;
		}
		UILabel label = GameObject.Find("Time").GetComponent<UILabel>();
		label.text = battle.time != 0 ? battle.time.ToString() : "90";
		timer = new Timer(battle.time != 0 ? battle.time : 90, 1);
		heroes.ForEach(one => HelixSingleton<ScoreMgr>.Instance.AddLeft(one));
		timer.tick += new Timer.EventHandler((int f) => {
			label.text = "" + f;
			heroes.ForEach(one => HelixSingleton<ScoreMgr>.Instance.AddLeft(one));
		});
		timer.Start();
	}

	/// <summary>
	/// Input for replaying a recorded battle: stage id, both teams with their bond card lists, and
	/// the report whose actions are replayed.
	/// </summary>
	public class VerifyBattleData {
		public string stageId;
		public List<HeroOneResponce> left;
		public List<HeroOneResponce> left_bond;
		public List<HeroOneResponce> right;
		public List<HeroOneResponce> right_bond;
		public BattleReport r;
	}

	/// <summary>
	/// Rebuilds a battle from recorded data and replays it. Given right cards, the config is built
	/// from both teams; otherwise it comes from the stage id (a blank config for an empty id) and
	/// the stage map is loaded. The turn starts at 0 and onUpdate runs the recorded actions for the
	/// current frame each tick.
	/// </summary>
	public void VerifyBattle(VerifyBattleData data) {
		reset();
		
		List<HeroCard> left = new List<HeroCard>();
		foreach(HeroOneResponce hr in data.left)
		{
			// Each left card is appended to the left bond list before its HeroCard is built, so
			// the team's own cards are part of every bond lookup; this changes the lists in data.
			data.left_bond.Add(hr);
			left.Add(new HeroCard(hr, data.left_bond));
		}
		
		List<HeroCard> right = null;
		if(data.right != null && data.right.Count > 0) {
			right = new List<HeroCard>();
			foreach(HeroOneResponce hr in data.right) {
				data.right_bond.Add(hr);
				right.Add(new HeroCard(hr, data.right_bond));
			}
			battle = new BattleConfig ();
			battle.add(right);
			battle.heroes = left;
			battle.id = data.stageId;
		} else {
			TuituStageinfo info = TuituStageinfo.create(data.stageId);
			StageInfo stage = new StageInfo(info);
			
			battle = data.stageId.Length >= 1 ? new BattleConfig(stage, null) : new BattleConfig();
		
			right = battle.wave;
			
			MapConfig mapConfig = MapConfig.create(info.map_id);
			if (mapConfig != null)
				map = (GameObject)Instantiate(ResLoader.Load<GameObject>("battle/map/" + mapConfig.name + "_p"));
		}
		// Unlike OnEnable, only the id hash seeds the generator here, without a seed added.
		random = new Helix.Random( battle != null ? battle.id.Aggregate(0, (h, c) => h * 31 + c) : 0);
		battle.heroes = left;
		startBattle(left, right, battle.size, battle.leftHelper, battle.rightHelper);
        loadingNext = false;
		finished = false;
		moving = false;

		turn = 0;
		onUpdate = null;
		onUpdate += delegate {
			data.r.a.FindAll(a => a.f == frame).ForEach(a => playAction(a));
		};
		heroes.ForEach(h => h.walk());
		resume();
	}

	/// <summary>
	/// Replays one recorded action on the hero with its id. It returns true only when a skill was
	/// actually cast; pullbacks and switches return false even after running, as do a skill that is
	/// not ready and an unknown hero.
	/// </summary>
	public bool playAction(BattleReport.Action action) {
		HeroController hero = heroes.Find(o => o.id == action.h);
		if(hero == null) {
			return false;
		}
		switch(action.t) {
			case BattleReport.Action.Type.CastSkill:
				if(hero.skill.ready) {
					castSkill(hero, false);
					return true;
				}
				break;
			case BattleReport.Action.Type.Back:
				pullback(hero, false);
				break;
			case BattleReport.Action.Type.SwitchLeftBond:
				switchHero(hero, 0, false);
				break;
			case BattleReport.Action.Type.SwitchRightBond:
				switchHero(hero, 1, false);
				break;
		}
		return false;
	}

	/// <summary>
	/// Clears the skill queue, destroys the control panels, and disables, stops and destroys every
	/// hero on the field before emptying the list.
	/// </summary>
	public void reset() {
		waitingHeroes.Clear();
		NGUITools.DestroyChildren(controlPanel.gameObject.transform);
		heroes.ForEach(h => {
			h.enabled = false;
			h.StopAllCoroutines();
			Destroy(h.gameObject);
		});
		heroes.Clear();
	}

	public void startPreviewBattle(int heroID = 30101) {
		reset();
		resume();
	}

	public void playSkill(Skill s) {
	}
}
