/*
 * Runs the account flow from login or registration through to entering the game. Two panels, Login
 * and Register, are shown one at a time, and their buttons start coroutines that send
 * ServerCommand requests in a fixed chain: login, game server list, system start, player get, then
 * create or select a player, and finally load the player data. Each step runs only after the one
 * before it succeeds. The fields uid, acinfo and gs carry the results from one step to the next.
 * The tick toggle sets the saved flag, which decides whether the login fields are written to
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Data;
using CommandDataObjects;

public class LoginPanel : MonoBehaviour {
	
	public Transform Login;
	public Transform Register;
	
	/// <summary>
	/// Values from the AccountLogin reply are kept here, and its access_token is sent with later
	/// requests.
	/// </summary>
	string access_token = string.Empty;
	private Gsinfo gs;
	/// <summary>
	/// Filled only by a successful login, and then read by the server list and system start
	/// requests.
	/// </summary>
	private AccountLoginResponce acinfo;
	
	/// <summary>
	/// Set only by OnTick from the tick toggle, and read after a successful login to decide what
	/// goes into PlayerPrefs.
	/// </summary>
	private bool saved = false;
	
	// Use this for initialization
	void Start () {
		OnLoginPanel();
		QualitySettings.SetQualityLevel(HelixSingleton<OptionSetting>.Instance.Quality);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Shows the login panel, wires its buttons, fills the fields from the saved account and starts
	/// a version check.
	/// </summary>
	void OnLoginPanel()
	{
		Login.gameObject.SetActive(true);
		Register.gameObject.SetActive(false);

		Util.OnClick(transform.Find("login_frame/btn_1").gameObject, (o) => {
			StartCoroutine(OnLogin());
		}, true);

		// Clears the three register fields so no old input stays when the panel is shown again.
		Util.OnClick(transform.Find("login_frame/btn_2").gameObject, (o) => {
			OnRegisterPanel();
			Register.Find("login_f/Label_1").GetComponent<UIInput>().value = string.Empty;
			Register.Find("login_f/Label_2").GetComponent<UIInput>().value = string.Empty;
			Register.Find("login_f/Label_3").GetComponent<UIInput>().value = string.Empty;
		}, true);
		
		var tag = Login.Find("tick").GetComponent<UIToggle>();
		// The saved array is laid out as [flag, mail, password]; a flag of "1" means the tick was
		// on at the last successful login.
		string[] pre = PlayerPrefsX.GetStringArray("account");
		if(pre.Length > 0) {
			Login.Find("login_f/Label_1").GetComponent<UIInput>().value = pre[1];
			Login.Find("login_f/Label_2").GetComponent<UIInput>().value = pre[2];
			tag.value = (pre[0] == "1");
		} else {
			// With nothing saved, the remember tick defaults to on.
			tag.value = true;
		}

		StartCoroutine(ServerCommand.create(Command.VersionCheck, ServerCommand.URLType.Version, ServerCommand.SendType.Get).addPostValue("platformid", VersionInf.inf.platform).addPostValue("subid", GameConfig.Config.sub).addPostValue("channelid", 0).addPostValue("version", ProtocolVersion.version).send<VersionCheckResponce>((code, obj) => {
			if(code == 0) {
				// On success, the login URL from the version reply is stored on ServerCommand for
				// later login requests.
				ServerCommand.loginURL = obj.loginurl;
			}
		}));
	}
	
	/// <summary>
	/// Swaps to the register panel and wires its submit and back buttons; the back button rebuilds
	/// the login panel through OnLoginPanel.
	/// </summary>
	void OnRegisterPanel()
	{
		Login.gameObject.SetActive(false);
		Register.gameObject.SetActive(true);

		Util.OnClick(Register.Find("btn_1").gameObject, (o) => {
			StartCoroutine(OnRegister());
		}, true);

		Util.OnClick(Register.Find("btn_2").gameObject, (o) => {
			OnLoginPanel();
		}, true);
	}
	
	IEnumerator OnRegister()
	{
		string mail = Register.Find("login_f/Label_1").GetComponent<UIInput>().value;
		string pwd = Register.Find("login_f/Label_2").GetComponent<UIInput>().value;
		string pwd2 = Register.Find("login_f/Label_3").GetComponent<UIInput>().value;
		
		// Sends only when all three fields are filled and both passwords match; the password is
		// sent as its MD5 hash.
		if (mail.Length != 0 && pwd.Length != 0 && pwd2.Length != 0 && pwd == pwd2) {
			yield return StartCoroutine(ServerCommand.create(Command.AccountReg, ServerCommand.URLType.Login, ServerCommand.SendType.Get).addPostValue("device", (Application.platform == RuntimePlatform.Android) ? "android":"iphone")
				.addPostValue("platformid", VersionInf.inf.platform)
				.addPostValue("subid", GameConfig.Config.sub)
				.addPostValue("mail", mail)
				.addPostValue("pwd", Util.md5(pwd))
				.send<AccountRegResponce>((code, obj) => {
				if(code == 0) {
					// After a successful registration, the new mail and password are copied into
					// the login fields so OnLogin can read them straight away.
					Login.Find("login_f/Label_1").GetComponent<UIInput>().value = Register.Find("login_f/Label_1").GetComponent<UIInput>().value;
					Login.Find("login_f/Label_2").GetComponent<UIInput>().value = Register.Find("login_f/Label_2").GetComponent<UIInput>().value;
					StartCoroutine(OnLogin());			
				}
			}));
		} else {
			// Empty fields return without a message; only a password mismatch shows a tip.
			if (pwd != pwd2)
				Util.Tip(StrUtil.GetText("str_10137"), null);
		}
	}
	
	IEnumerator OnLogin()	
	{
		string mail = Login.Find("login_f/Label_1").GetComponent<UIInput>().value;
		string pwd = Login.Find("login_f/Label_2").GetComponent<UIInput>().value;
		
		// Each yield waits for the request to finish before the next step checks the fields its
		// callback has set.
		yield return StartCoroutine(ServerCommand.create(Command.AccountLogin, ServerCommand.URLType.Login, ServerCommand.SendType.Get).addPostValue("mail", mail)
			.addPostValue("pwd", Util.md5(pwd))
			.send<AccountLoginResponce>((code, obj) => {
			if(code == 0) {
				if(saved) {
					// With the tick on, the password is stored as typed, so the next OnLoginPanel
					// can fill it back in.
					PlayerPrefsX.SetStringArray("account", new string[]{"1", mail, pwd});
				} else {
					PlayerPrefsX.SetStringArray("account", new string[]{"0", string.Empty, string.Empty});
				}
				PlayerData.Instance.uid = obj.uid;
				acinfo = obj;
			}
		}));
		
		// Goes on only when a uid was set, for example by this login.
		if(PlayerData.Instance.uid != string.Empty) {
			yield return StartCoroutine(ServerCommand.create(Command.GsList, ServerCommand.URLType.Login, ServerCommand.SendType.Get).addPostValue("access_token", acinfo.access_token).send<GsListResponce>((code, obj) => {
				if(code == 0) {
					// Only the first server in the returned list is used.
					gs = obj.gslist[0];
				}
			}));
		}
		
		// Both gs and acinfo must be set before the start request is built from them.
		if(gs != null && acinfo != null) {
			ServerCommand.gsListURL = gs.url;	
			yield return StartCoroutine(ServerCommand.create(Command.SystemStart, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.addPostValue("gsid", gs.id)
				.addPostValue("platformid", 1)
				.addPostValue("loginurl", gs.url)
				.addPostValue("uid", acinfo.uid)
				.addPostValue("time", acinfo.time)
				.addPostValue("random", acinfo.random)
				.addPostValue("access_token", acinfo.access_token)
				.send<SystemStartResponce>((code, obj) => {
				if(code == 0) {
					GetPlayer();
				}
			}));		
		}
	}
	
	private void GetPlayer()
	{
		StartCoroutine(ServerCommand.create(Command.PlayerGet, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<PlayerGetResponce>((code, obj) => {
			if(code == 0) {
				// A new account with no players gets one created; otherwise the first player in
				// the list is selected.
				if(obj.players.Count == 0) {
					CreatePlayer();
				} else {
					SelectPlayer(obj.players[0].playerid);
				}
			} else {
				Debug.Log("error: " + code);
			}
		}));
	}
	
	private void CreatePlayer()
	{
		// The player name is a fixed prefix joined to the account uid, and the icon is fixed at
		// "100".
		StartCoroutine(ServerCommand.create(Command.PlayerCreate, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("playername", "玩家" + PlayerData.Instance.uid)
			.addPostValue("iconid", "100")
			.send<PlayerCreateResponce>((code, obj) => {
			if(code == 0) {
				SelectPlayer(obj.playerid);
			} else {
				Debug.Log("error: " + code);
			}
		}));	
	}
	
	private void SelectPlayer(int id)
	{
		// The int id is turned into a string by joining it with an empty string.
		StartCoroutine(ServerCommand.create(Command.PlayerSelect, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("playerid", id + string.Empty).send<PlayerSelectResponce>((code, obj) => {
			if(code == 0) {
				StartCoroutine(InitData());
			}
		}));	
	}
	
	/// <summary>
	/// Loads the player's base info, then sets up the guide and chooses between the story intro and
	/// loading the Main scene.
	/// </summary>
	IEnumerator InitData()
	{
		var id = 0;

		yield return StartCoroutine(ServerCommand.create(Command.PlayerInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<PlayerInfoResponce>((code, obj) => {
			if(code == 0) {
				PlayerData.Instance.SetBaseInfo(obj);
			}
		}));
		
		GuideManager.Instance.Init(id);
		if(id == 10) {
			// Plays a story sequence, and when it ends starts the guided battle; if the avg object
			// cannot be created, the Main scene is loaded instead.
			GameObject avg = Util.AddAvg(gameObject);
			if(avg != null) {
				avg.GetComponent<AVGManager>().InitAvg(1, 7);
				avg.GetComponent<AVGManager>().OnEnd += () => {
					StartCoroutine(BattleForGuider());
				};
			} else {
				SceneMgr.LoadLevel("Main", false);
			}
		} else {
			SceneMgr.LoadLevel("Main", false);
		}
	}
	
	/// <summary>
	/// Sends the show-map and fighting requests for stage 1 in turn, ignoring their replies, then
	/// starts a local PVE battle with a fixed team.
	/// </summary>
	IEnumerator BattleForGuider()
	{
		yield return StartCoroutine(ServerCommand.create(Command.PveShowmap, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("mapid", 0).addPostValue("type", 1).send<PveShowmapResponce>((code, obj) => {
			
		}));	
		
		yield return StartCoroutine(ServerCommand.create(Command.PveFighting, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("mapid", 0).addPostValue("type", 1).addPostValue("stageid", 1).addPostValue("formationsn", 1).send<PveFightingResponce>((c, o) => {
			
		}));	
		
		StageInfo stage = new StageInfo(TuituStageinfo.create("0_1_1"));
		PlayerData.Instance.currentStage = stage;
		List<HeroCard> heroes = new List<HeroCard>() {
			DataLoader.Instance.getCard(50401),
			DataLoader.Instance.getCard(50602),
			DataLoader.Instance.getCard(30501),
			DataLoader.Instance.getCard(50102)
		};
		
		// Each card is forced to level 60 and rank 8, with one level 30 skill whose key is typeId
		// times ten; for example, typeId 123 gives "1230".
		heroes.ForEach((c) => {
			c.level = 60;
			c.hero.rank_lv = 8;
			var skill = new CommandDataObjects.Skill();
			skill.skilllv = 30;
			skill.skill_key = string.Empty + (c.typeId * 10);
			c.hero.skills = new List<CommandDataObjects.Skill>(){skill};
		});
		
		BattleSceneController.createBattle(stage, null, 0, BattleType.PVE, (win, report) => {
			if(BattleSceneController.Instance != null) {
				BattleSceneController.Instance.BattleEnd(win);
			}
		}, heroes, 0, string.Empty, null, null);		
	}
	
	/// <summary>
	/// Called from the tick control; the toggle is read from the parent of the clicked object.
	/// </summary>
	public void OnTick(GameObject go)
	{
		saved = go.transform.parent.GetComponent<UIToggle>().value;
	}
}
