/*
 * Drives the guild screen: on enable it asks the server whether the player is in a guild. It then
 * shows either the application panel (search, apply, join, create) or the guild panel, which has
 * info, member and application tabs plus quest, shop and raid sub-panels. Sub-panels are children
 * of this object switched by UpdatePanel, which records the visible one in curPanel, and most
 * handlers look up widgets under curPanel, so they assume the right panel is showing. Server state
 * is held in guild_open (not in a guild) or guild_info (in a guild); responses patch these copies
 * in place before views are redrawn. Once guild info arrives, createSocket opens and authenticates
 * a socket, and the raid panels need the resulting socketOpen flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuildPanel : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Callback type for ChangeRole; it receives the server's role-change response and runs before
	/// the member's local role is overwritten.
	/// </summary>
	private delegate void ChangeRoleFinished (CommandDataObjects.GuildChangeroleResponce res);

	/// <summary>
	/// Only whether this is null matters here: while either raid flag is set, OnGuildOpen does not
	/// draw the guild panel, and a successful socket auth opens the matching raid panel.
	/// </summary>
	public static string gotoRaidBoss;
	public static string gotoRaidPvp;

	/// <summary>
	/// Filled from each successful GuildInfo response; the tabs, quest awards, leave logic and mail
	/// popup all read and patch this copy.
	/// </summary>
	public CommandDataObjects.GuildInfoResponce guild_info;

	/// <summary>
	/// Response used while the player has no guild; its guild list and its comma-separated list of
	/// applied guild ids drive the application panel.
	/// </summary>
	private CommandDataObjects.GuildOpenResponce _guild_open;
	/// <summary>
	/// Child panel most recently made visible by UpdatePanel; widget lookups in handlers are
	/// relative to it.
	/// </summary>
	private Transform curPanel;
	private CommandDataObjects.GuildOpentaskResponce task_info;
	/// <summary>
	/// Task currently shown in the quest detail area; it survives redraws of the quest list so the
	/// same task is selected again.
	/// </summary>
	private CommandDataObjects.TaskOne task_one;
	private int _taskCD;
	/// <summary>
	/// Set from the name of the first active toggle in OnAutoJoinToggleChange.
	/// </summary>
	private int autojoinToggle;
	/// <summary>
	/// True after the socket server accepts auth, false after any socket error; the raid panels
	/// refuse to open while it is false.
	/// </summary>
	private bool socketOpen;
	/// <summary>
	/// Holds the list from the last GuildOpen response so an empty search can restore it after a
	/// server search has replaced guild_open.guilds with another list.
	/// </summary>
	private List<CommandDataObjects.OneGuild> originGuilds = new List<CommandDataObjects.OneGuild> ();

	/// <summary>
	/// Creates the popup child once, hidden, then reuses it; every access rewrites its label, so
	/// callers get the same text each time.
	/// </summary>
	private Transform popLULU {
		get {
			Transform popup = transform.Find ("UI_PopupLULU");
			if (popup == null) {
				GameObject go = NGUITools.AddChild (gameObject, ResLoader.Load ("UI_PopupLULU") as GameObject);
				go.name = "UI_PopupLULU";
				popup = go.transform;
				go.SetActive (false);
			}
			Util.Text<string> (popup.Find ("Label"), StrUtil.GetText ("str_10298"));
			return popup;
		}
	}

	/// <summary>
	/// The comparison uses Unity's overloaded equality, so after this component is destroyed the
	/// property returns null instead of throwing.
	/// </summary>
	private Transform chatPanel {
		get {
			return this != null ? transform.Find ("Left") : null;
		}
	}

	private Transform raidBossPanel {
		get {
			if (this == null) {
				return null;
			}
			return transform.FindChild ("GuildRaidBoss");
		}
	}

	private Transform raidBossPvpPanel {
		get {
			if (this == null) {
				return null;
			}
			return transform.FindChild ("GuildRaidPVP");
		}
	}

	private void Start ()
	{
		EventMgr.Ins.DoEvent (EvtType.Activity_RefreshOne, new object[] { ACTIVITY_TYPE.LIEMO_WANGZHE });
	}

	/// <summary>
	/// Each time the object is enabled the whole flow reruns, so the view is rebuilt from fresh
	/// server data.
	/// </summary>
	private void OnEnable ()
	{
		StartCoroutine (OnGuildOpen ());
	}

	private void OnDestroy ()
	{
	}

	/// <summary>
	/// Clears the search box, hides the current panel and shop, and leaves a raid room only when
	/// the player joined one whose battle has not begun.
	/// </summary>
	private void OnDisable ()
	{
		Debug.Log ("OnDisable");
		if (curPanel != null && curPanel.gameObject != null) {
			if (curPanel.Find ("search") != null) {
				curPanel.Find ("search").GetComponent<UIInput> ().value = string.Empty;
			}
			curPanel.gameObject.SetActive (false);
			if (transform.Find ("UI_Shop") != null) {
				transform.Find ("UI_Shop").gameObject.SetActive (false);
			}
			if (curPanel.name == "GuildRaidBoss") {
				GuildRaidBossPanel boss = curPanel.GetComponent<GuildRaidBossPanel> ();
				if (boss.isInRoom && !boss.isStartBattle) {
					boss.leaveRoom ();
				}
			}
			if (curPanel.name == "GuildRaidPVP") {
				GuildRaidPvpPanel pvp = curPanel.GetComponent<GuildRaidPvpPanel> ();
				if (pvp.isInRoom && !pvp.isStartBattle) {
					pvp.leaveRoom ();
				}
			}
		}
	}

	private CommandDataObjects.GuildOpenResponce guild_open {
		get {
			return _guild_open;
		}
		set {
			_guild_open = value;
		}
	}

	/// <summary>
	/// Builds a short list of at most ten guilds that keeps every guild already applied to.
	/// Example: 15 guilds with 2 applied gives rest 8; since 15 &gt; 10, random distinct guilds are
	/// added until the count reaches min(14, 10) = 10. With 8 guilds the input list is returned as
	/// is; with more than 10 applied only the applied ones come back.
	/// </summary>
	private List<CommandDataObjects.OneGuild> FilterOnce (List<CommandDataObjects.OneGuild> list)
	{
		List<CommandDataObjects.OneGuild> applied = list.FindAll (o => ApplyExist (o.guildid));
		int rest = 10 - applied.Count;
		if (rest < 0) {
			return applied;
		}
		List<CommandDataObjects.OneGuild> result = new List<CommandDataObjects.OneGuild> ();
		result.AddRange (applied);
		if (list.Count > 10) {
			// A new Random each call, so repeated calls pick different guilds.
			System.Random random = new System.Random ();
			while (result.Count < Mathf.Min (list.Count - 1, 10)) {
				CommandDataObjects.OneGuild roll = list [random.Next (0, list.Count)];
				if (!result.Exists (o => o.guildid == roll.guildid)) {
					result.Add (roll);
				}
			}
		} else {
			result = list;
		}
		return result;
	}

	/// <summary>
	/// Asks the server to search guilds by name; on success the current list is swapped for the
	/// results and the grid is rebuilt, while originGuilds keeps the earlier list.
	/// </summary>
	private void ServerGuildFilter (string value)
	{
		StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildSearch, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.addPostValue<string> ("name", value)
			.send<CommandDataObjects.GuildSearchResponce> ((code, obj) => {
				if (code != 0) {
					return;
				}
				if (guild_open != null) {
					guild_open.guilds = obj.guilds;
					reloadGrid ();
				}
			}, null));
	}

	/// <summary>
	/// Local name search (case-insensitive via ToLower) that reports through suc whether any name
	/// matched. An empty query or no match falls back to the guilds whose frozen flag is 0, and
	/// both paths are trimmed by FilterOnce.
	/// </summary>
	private List<CommandDataObjects.OneGuild> GuildFilter (string content, out bool suc)
	{
		List<CommandDataObjects.OneGuild> found = new List<CommandDataObjects.OneGuild> ();
		if (guild_open == null) {
			suc = false;
			return found;
		}
		List<CommandDataObjects.OneGuild> active = guild_open.guilds.FindAll (o => o.frozen == 0);
		found = guild_open.guilds.FindAll (o => o.name.ToLower ().Contains (content.ToLower ()));
		suc = found.Count > 0;
		if (content.Length == 0 || !suc) {
			return FilterOnce (active);
		}
		return FilterOnce (found);
	}

	/// <summary>
	/// Joins a guild that accepts members directly; after the tip closes it stores the new guild
	/// id, reruns OnGuildOpen so the panel switches to guild mode, and recovers the chat socket.
	/// </summary>
	private void JoinGuild (CommandDataObjects.OneGuild guild)
	{
		StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildJoin, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.addPostValue<string> ("guildid", guild.guildid.ToString ())
			.send<CommandDataObjects.GuildJoinResponce> ((code, obj) => {
				if (code == 0) {
					Util.Tip (string.Format (StrUtil.GetText ("str_10075"), guild.name), () => {
						PlayerData.Instance.guildID = obj.guildid;
						StartCoroutine (OnGuildOpen ());
						ChatManager.Instance.recoverSocket ();
					});
				}
			}, null));
	}

	/// <summary>
	/// Each zero-second wait pushes the next step to a later frame, so the grid is enabled and its
	/// children activated after the current frame's layout work.
	/// </summary>
	private IEnumerator _gridEnable (Transform g)
	{
		yield return new WaitForSeconds (0f);
		UIGrid grid = g.GetComponent<UIGrid> ();
		if (grid != null) {
			grid.enabled = true;
		}
		yield return new WaitForSeconds (0f);
		NGUITools.SetActiveChildren (g.gameObject, true);
	}

	/// <summary>
	/// Entry flow. It waits for AliveListener, then reads the guild id once. A non-positive id
	/// fetches GuildOpen, and if that reports no guild the application panel is built. A positive
	/// id fetches GuildInfo, draws the guild panel unless a raid jump is pending, and opens the
	/// socket.
	/// </summary>
	private IEnumerator OnGuildOpen ()
	{
		yield return AliveListener.Instance.InvokeAlive ();
		// This local value decides both branches below, so a guildID changed by a callback during
		// the first request does not redirect this run.
		int guildid = PlayerData.Instance.guildID;
		if (guildid <= 0) {
			yield return StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.send<CommandDataObjects.GuildOpenResponce> ((code, obj) => {
					if (code == 0) {
						guild_open = obj;
						originGuilds = guild_open.guilds;
						reloadCoin (PlayerData.Instance.coin);
					}
				}, null));
		}
		if (guildid > 0) {
			yield return StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.send<CommandDataObjects.GuildInfoResponce> ((code, obj) => {
					if (code == 0) {
						guild_info = obj;
						if (gotoRaidBoss == null && gotoRaidPvp == null) {
							OnGuildPanel ();
						}
						createSocket ();
						EventMgr.Ins.DoEvent (EvtType.Achie, new object[] { AchieEvent.EnterGuild });
					}
				}, null));
		} else if (guild_open != null && guild_open.myguildid == 0) {
			// Application-panel branch, reached only when the GuildOpen request succeeded and
			// reported no guild.
			UpdatePanel ("ApplicationPanel");
			UIInput searchInput = curPanel.Find ("search").GetComponent<UIInput> ();
			// Submitting an empty search restores the cached full list; any other text triggers a
			// server-side search.
			searchInput.onSubmit.Add (new EventDelegate (() => {
				if (string.IsNullOrEmpty (searchInput.value)) {
					if (guild_open != null) {
						guild_open.guilds = originGuilds;
						reloadGrid ();
					}
				} else {
					ServerGuildFilter (searchInput.value);
				}
			}));
			reloadGrid ();
			Util.OnClick (curPanel.Find ("Bottom/btn_2").gameObject, go => {
				Transform createDlg = curPanel.Find ("PopopPanel_1");
				createDlg.gameObject.SetActive (true);
				Util.OnClick (createDlg.Find ("btn_2").gameObject, g => {
					createDlg.gameObject.SetActive (false);
				}, true);
				Transform transName = createDlg.Find ("name");
				// The new guild's name is capped at 12 characters.
				Util.MaxLimit (transName.GetComponent<UIInput> (), 12, true);
				Util.OnClick (createDlg.Find ("btn_1").gameObject, g => {
					int diamond = PlayerData.Instance.diamond;
					// The name is read from the label text of the input object.
					string guildName = transName.GetComponent<UILabel> ().text;
					// Checks run in order: empty name, then fewer than 100 diamonds, and only then
					// the confirmation dialog.
					if (guildName.Length == 0) {
						Util.Tip (StrUtil.GetText ("str_10077"), null);
					} else if (diamond < 100) {
						Util.Tip (StrUtil.GetText ("str_10078"), null);
					} else {
						Util.Alert (StrUtil.GetText ("str_10079"), true, () => {
							if (guildName.Length != 0) {
								// The guild is created with logo id "1" and autojoin "0"; on
								// success the same switch to guild mode as joining follows.
								StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildCreate, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
									.addPostValue<string> ("name", guildName)
									.addPostValue<string> ("logoid", "1")
									.addPostValue<string> ("autojoin", "0")
									.send<CommandDataObjects.GuildCreateResponce> ((code, obj) => {
										if (code == 0) {
											Util.Tip (string.Format (StrUtil.GetText ("str_10080"), guildName), () => {
												PlayerData.Instance.guildID = obj.guildid;
												StartCoroutine (OnGuildOpen ());
												ChatManager.Instance.recoverSocket ();
												createDlg.gameObject.SetActive (false);
											});
										}
									}, null));
							}
						}, null, string.Empty, false);
					}
				}, true);
			}, true);
			// The chat area is hidden while the player has no guild.
			if (chatPanel != null) {
				chatPanel.gameObject.SetActive (false);
			}
		}
		// After the panel is built, a pending soft guide is told to end.
		yield return new WaitForFixedUpdate ();
		if (GuideManager.Instance.softGuideing) {
			EventMgr.Ins.DoEvent (EvtType.Guide_Ended, new object[0]);
		}
	}

	/// <summary>
	/// Shows the guild panel on its info tab. Tab 3 is hidden for role 0 and clickable only for a
	/// role above 0, and the coin display and raid boss button are refreshed.
	/// </summary>
	private void OnGuildPanel ()
	{
		UpdatePanel ("GuildPanel");
		if (guild_info == null) {
			return;
		}
		curPanel.Find ("tab/3").GetComponent<BoxCollider> ().enabled = guild_info.myguildrole > 0;
		// Resets the tab toggles to the first tab and draws it directly, since setting toggle
		// values here does not go through OnTabChanged.
		curPanel.Find ("tab/1").GetComponent<UIToggle> ().value = true;
		curPanel.Find ("tab/2").GetComponent<UIToggle> ().value = false;
		curPanel.Find ("tab/3").GetComponent<UIToggle> ().value = false;
		curPanel.Find ("tab/3").gameObject.SetActive (guild_info.myguildrole != 0);
		OnTabChanged (curPanel.Find ("tab/1").gameObject, null);
		Debug.Log ("coin?");
		reloadCoin (guild_info.mycoin);
		// Seconds since 1970 for the server's current time, measured from the epoch converted to
		// local time and rounded to whole seconds away from zero.
		System.DateTime start = System.TimeZone.CurrentTimeZone.ToLocalTime (new System.DateTime (1970, 1, 1, 0, 0, 0, 0));
		System.DateTime now = TimeManager.Instance.NowDateServer;
		int seconds = (int)System.Math.Round ((now - start).TotalSeconds, System.MidpointRounding.AwayFromZero);
		if (guild_info.raidboss_open_time > seconds) {
			// Days left, rounded up through integer division plus one: 90000 seconds ahead gives
			// 90000/86400 = 1, so 2 days; 3600 seconds ahead gives 0 + 1 = 1 day.
			int days = (guild_info.raidboss_open_time - seconds) / 86400 + 1;
			curPanel.Find ("Bottom/Grid/btn_2/Label").GetComponent<UILabel> ().text = string.Format (StrUtil.GetText ("str_10081"), days);
			// The raid boss button cannot be pressed until the open time has passed.
			curPanel.Find ("Bottom/Grid/btn_2").GetComponent<BoxCollider> ().enabled = false;
		} else {
			curPanel.Find ("Bottom/Grid/btn_2/Label").GetComponent<UILabel> ().text = "str_30350";
			curPanel.Find ("Bottom/Grid/btn_2").GetComponent<BoxCollider> ().enabled = true;
		}
	}

	/// <summary>
	/// Writes the value into the guild point node of the first ResourcesController found under this
	/// object, if that node exists.
	/// </summary>
	private void reloadCoin (int value)
	{
		ResourcesController resources = transform.GetComponentInChildren<ResourcesController> ();
		Transform node = resources.GetNode (ResType.GuildPoint);
		if (node != null) {
			Util.Text<int> (node.Find ("bg/value"), value);
		}
	}

	/// <summary>
	/// Tab handler wired to the tab toggles. The toggle's name must parse as the tab number 1, 2 or
	/// 3, and the matching Tag_ object is shown or hidden to follow the toggle. Tab content is
	/// drawn only when the toggle is on and guild_info is loaded; for tab 2, ms supplies a member
	/// list already sorted by the caller.
	/// </summary>
	public void OnTabChanged (GameObject go, List<CommandDataObjects.Member> ms = null)
	{
		if (go == null) {
			return;
		}
		bool isOn = go.GetComponent<UIToggle> ().value;
		int tab = int.Parse (go.name);
		popLULU.gameObject.SetActive (false);
		// The Tag_ object is found under the GuildPanel child even when another panel is current.
		Transform parent = transform.Find ("GuildPanel").Find ("Tag_" + tab);
		parent.gameObject.SetActive (isOn);
		if (curPanel == null) {
			return;
		}
		if (!isOn) {
			return;
		}
		if (guild_info == null) {
			return;
		}
		if (tab == 1) {
			// The first member with role 2 is the one whose name goes into the Grid/name label.
			CommandDataObjects.Member leader = guild_info.members.Find (m => m.role == 2);
			Data.Guild guildData = Data.Guild.create (guild_info.lv);
			if (leader != null) {
				parent.Find ("Grid/name").GetComponent<UILabel> ().text = leader.playername;
			}
			parent.Find ("name").GetComponent<UILabel> ().text = guild_info.name;
			parent.Find ("lv").GetComponent<UILabel> ().text = StrUtil.GetText ("str_10468", new object[] { guild_info.lv });
			parent.Find ("Grid/info_1").GetComponent<UILabel> ().text = guild_info.membernum + "/" + guild_info.maxnum;
			// A negative requiredExp for the guild level shows "Max" in place of an exp ratio.
			parent.Find ("Grid/info_2").GetComponent<UILabel> ().text = guildData.requiredExp >= 0 ? guild_info.exp + "/" + guildData.requiredExp : "Max";
			// Needs at least five active boxes; the fifth box's needpoint is shown as the activity
			// target.
			parent.Find ("Grid/info_3").GetComponent<UILabel> ().text = guild_info.activepoint + "/" + guild_info.activeboxs [4].needpoint;
			UILabel noticeLabel = parent.Find ("notice").GetComponent<UILabel> ();
			noticeLabel.text = guild_info.notice;
			// ClampContent with a line count of 0 lets the notice grow in lines while clipping to
			// the label's size.
			noticeLabel.overflowMethod = UILabel.Overflow.ClampContent;
			noticeLabel.maxLineCount = 0;
			Transform extraBtn = parent.Find ("Grid/info_1/btn");
			extraBtn.gameObject.SetActive (true);
			// Buying extra member slots: the level requirement is checked first, then a positive
			// cost[1] asks for confirmation and a zero or negative cost shows a tip. On success
			// the new level and capacity are stored, the panel is redrawn and the socket is
			// created again.
			Util.OnClick (extraBtn, g => {
				Data.ExtraMember extra = Data.ExtraMember.create (guild_info.extralv);
				if (extra != null) {
					if (guild_info.lv < extra.requiredGuildLv) {
						Util.Tip (StrUtil.GetText ("str_10248", new object[] { extra.requiredGuildLv }), null);
					} else {
						int cost = extra.cost [1];
						if (cost > 0) {
							Util.Alert (StrUtil.GetText ("str_10249", new object[] { extra.cost [1], extra.member }), true, () => {
								StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildExtralevelup, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
									.send<CommandDataObjects.GuildExtralevelupResponce> ((code, obj) => {
										if (code == 0) {
											guild_info.extralv = obj.extralv;
											guild_info.maxnum = obj.maxnum;
											OnGuildPanel ();
											createSocket ();
										}
									}, null));
							}, null, string.Empty, false);
						} else {
							Util.Tip (StrUtil.GetText ("str_10250"), null);
						}
					}
				}
			}, false);
			parent.Find ("bar/Progress Bar").GetComponent<UISlider> ().value = GuildExtension.ActivePersent (guildData, guild_info.activepoint, guild_info.activeboxs);
			// Five fixed bar slots; a slot without a box keeps its old contents, and icons of
			// boxes whose get flag is not 1 are drawn with the grayscale material.
			for (int index = 0; index < 5; index++) {
				CommandDataObjects.Activebox box = index >= guild_info.activeboxs.Count ? null : guild_info.activeboxs [index];
				Transform barItem = parent.Find ("bar").GetChild (index);
				if (box == null) {
					continue;
				}
				barItem.Find ("Label").GetComponent<UILabel> ().text = guild_info.activeboxs [index].needpoint.ToString ();
				UITexture icon = barItem.Find ("icon").GetComponent<UITexture> ();
				icon.material = box.@get != 1 ? ResLoader.Load ("battle/material/Grayscale") as Material : null;
				Transform window = parent.Find ("window").GetChild (index);
				if (window != null) {
					// Bonus lists shorter than the slot index show 0 instead of throwing.
					Util.Text<string> (window.Find ("grid/Item_1/Label"), (index >= guildData.activeBounsGuildExp.Count ? 0 : guildData.activeBounsGuildExp [index]).ToString ());
					Util.Text<string> (window.Find ("grid/Item_2/Label"), (index >= guildData.activeBounsGuildCoin.Count ? 0 : guildData.activeBounsGuildCoin [index]).ToString ());
				}
			}
			// These bottom buttons are bound again each time the info tab is drawn.
			Util.OnClick (curPanel.Find ("Bottom/Grid/btn_1").gameObject, o => {
				OnQuestPanel ();
			}, true);
			Util.OnClick (curPanel.Find ("Bottom/Grid/btn_2").gameObject, o => {
				OnGuildRaidBoss ();
			}, false);
			GameObject btnSetting = parent.Find ("btn_1").gameObject;
			GameObject btnQuit = parent.Find ("btn_quit").gameObject;
			GameObject btnNotice = parent.Find ("btn_2").gameObject;
			GameObject btnQuitLeader = parent.Find ("btn_quit2").gameObject;
			// Visibility by role: role 2 gets the settings button and the second quit button,
			// roles below 2 get the plain quit button, and role 1 or above can edit the notice.
			btnQuitLeader.SetActive (guild_info.myguildrole == 2);
			btnQuit.SetActive (guild_info.myguildrole < 2);
			btnSetting.SetActive (guild_info.myguildrole >= 2);
			btnNotice.SetActive (guild_info.myguildrole >= 1);
			// The second quit button turns red only when the guild has a single member, which is
			// the case where leaving dissolves the guild.
			Util.SpriteName<string> (btnQuitLeader.transform.Find ("Normal/Sprite"), guild_info.membernum != 1 ? "btn_back_blue_up2" : "btn_back_red_up");
			UILabel quitLabel = Util.GetComponetSafe<UILabel> (btnQuitLeader.transform.Find ("Normal/Label"));
			if (quitLabel != null) {
				quitLabel.effectColor = guild_info.membernum != 1 ? Color.black : new Color (0.5058824f, 0.22745098f, 0.14509805f);
			}
			// Settings dialog: the Item_1 toggle stands for autojoin 1 and Item_2 for autojoin 0,
			// and the join level is prefilled from guild_info.
			Util.OnClick (btnSetting, o => {
				Transform optionDlg = curPanel.Find ("PopopPanel_2");
				optionDlg.localPosition = Vector3.zero;
				optionDlg.gameObject.SetActive (true);
				UIToggle[] toggles = optionDlg.GetComponentsInChildren<UIToggle> ();
				foreach (UIToggle toggle in toggles) {
					Transform item = toggle.transform.parent;
					if (item.name == "Item_1") {
						toggle.value = guild_info.autojoin == 1;
					}
					if (item.name == "Item_2") {
						toggle.value = guild_info.autojoin != 1;
					}
				}
				UIInput joinlv = optionDlg.Find ("Item_3/input").GetComponent<UIInput> ();
				joinlv.value = guild_info.joinlv.ToString ();
				Util.OnClick (optionDlg.Find ("btn_1").gameObject, oo => {
					int autojoin = guild_info.autojoin;
					// If several toggles are on, the last one in child order wins; if none is on,
					// the current autojoin value is kept.
					foreach (UIToggle selected in toggles) {
						Transform selectedItem = selected.transform.parent;
						if (selected.value) {
							autojoin = selectedItem.name == "Item_1" ? 1 : 0;
						}
					}
					int joinLevel = guild_info.joinlv;
					// TryParse writes 0 to joinLevel when parsing fails, so the clamp below turns
					// bad input into 14. Examples: "120" becomes 99, "abc" becomes 14, "30" stays
					// 30.
					int.TryParse (joinlv.value, out joinLevel);
					if (joinLevel <= 14) {
						joinLevel = 14;
					}
					if (joinLevel > 99) {
						joinLevel = 99;
					}
					StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildSetting, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
						.addPostValue<int> ("autojoin", autojoin)
						.addPostValue<int> ("joinlv", joinLevel)
						.send<CommandDataObjects.GuildSettingResponce> ((code, obj) => {
							if (code == 0) {
								// The local copy takes the server's echoed values, not the values
								// that were sent.
								guild_info.autojoin = obj.autojoin;
								guild_info.joinlv = obj.joinlv;
								optionDlg.gameObject.SetActive (false);
								Util.Tip (StrUtil.GetText ("str_10082"), null);
							}
						}, null));
				}, true);
				Util.OnClick (optionDlg.Find ("btn_2").gameObject, oo => {
					optionDlg.gameObject.SetActive (false);
				}, true);
			}, true);
			// Notice editor limited to 96 characters; the current notice is put into the input one
			// frame later via reloadInputLater.
			Util.OnClick (btnNotice, o => {
				Transform noticeDlg = curPanel.Find ("PopopPanel");
				noticeDlg.gameObject.SetActive (true);
				UILabel inputLabel = noticeDlg.Find ("Input").GetComponent<UILabel> ();
				inputLabel.overflowMethod = UILabel.Overflow.ClampContent;
				inputLabel.maxLineCount = 0;
				UIInput input = noticeDlg.Find ("Input").GetComponent<UIInput> ();
				input.characterLimit = 0;
				Util.MaxLimit (input, 96, false);
				Util.InputLimitBase (input, true);
				StartCoroutine (reloadInputLater (input, guild_info.notice));
				Util.OnClick (noticeDlg.Find ("btn_2").gameObject, oo => {
					// An unchanged notice sends no request and leaves the dialog open.
					if (input.value == guild_info.notice) {
						return;
					}
					StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildNotice, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
						.addPostValue<string> ("notice", input.value)
						.send<CommandDataObjects.GuildNoticeResponce> ((code, obj) => {
							if (code == 0) {
								guild_info.notice = obj.notice;
								parent.Find ("notice").GetComponent<UILabel> ().text = obj.notice;
								noticeDlg.gameObject.SetActive (false);
								Util.Tip (StrUtil.GetText ("str_10083"), null);
							}
						}, null));
				}, true);
				Util.OnClick (noticeDlg.Find ("btn_1").gameObject, oo => {
					noticeDlg.gameObject.SetActive (false);
				}, true);
			}, true);
		} else if (tab == 2) {
			// Member tab: without a caller-supplied list, members are ordered by most recent
			// login, then by ascending role.
			List<CommandDataObjects.Member> sorted;
			if (ms == null) {
				sorted = guild_info.members.OrderByDescending (m => m.lastlogintm).ThenBy (m => m.role).ToList ();
			} else {
				sorted = ms;
			}
			// The sorted list replaces guild_info.members, so later sorts and lookups start from
			// this order.
			guild_info.members = sorted;
			List<CommandDataObjects.Member> list = guild_info.members;
			memberWrap.ResetIndex (list.Count, true);
			// The wrap passes non-positive real indexes, so -r is the list index: r = -3 draws
			// list[3]. Indexes outside the list hide the cell.
			memberWrap.onInitializeItem = (goo, i, r) => {
				CommandDataObjects.Member one = null;
				if (-r < list.Count && -r >= 0) {
					one = list [-r];
				}
				Transform cell = goo.transform;
				if (cell == null) {
					return;
				}
				Util.SetActiveSafe (cell, one != null);
				if (one == null) {
					return;
				}
				// Offline text uses the largest unit that applies: 1 day 5 hours shows the days
				// text with 1, 45 minutes shows the minutes text, and 20 minutes or the player's
				// own row keeps the default text.
				System.TimeSpan offline = TimeManager.Instance.NowDateServer - TimeManager.Timestamp2DateTime (one.lastlogintm.ToString ());
				string last = StrUtil.GetText ("str_10230");
				if (one.memberid != PlayerData.Instance.playerID) {
					if (offline.Days > 0) {
						last = StrUtil.GetText ("str_10231", new object[] { offline.Days });
					} else if (offline.Hours > 0) {
						last = StrUtil.GetText ("str_10232", new object[] { offline.Hours });
					} else if (offline.Minutes > 30) {
						last = StrUtil.GetText ("str_10233", new object[] { offline.Minutes });
					}
				}
				// The same filler draws both the row and the Info area of the manage popup.
				System.Action<Transform> loadCell = p => {
					p.Find ("Label_1").GetComponent<UILabel> ().text = one.playername;
					p.Find ("Label_2").GetComponent<UILabel> ().text = StrUtil.GetText ("str_10468", new object[] { one.lv });
					p.Find ("Label_3").GetComponent<UILabel> ().text = one.costpoint.ToString ();
					p.Find ("Label_4").GetComponent<UILabel> ().text = FormatPosition (one.role);
					p.Find ("Label_5").GetComponent<UILabel> ().text = last;
				};
				loadCell (cell.Find ("Bar"));
				Util.DoSkin (cell.Find ("Bar/face/faceFrame/icon"), one.iconid, SkinType.Head, false, false);
				Transform btnMail = cell.Find ("Bar/btn_mail");
				Transform btnMailAll = cell.Find ("Bar/btn_mail_all");
				Transform btnPk = cell.Find ("Bar/btn_pk");
				Util.SetActiveSafe (btnPk, one.memberid != PlayerData.Instance.playerID);
				Util.SetActiveSafe (btnMail, one.memberid != PlayerData.Instance.playerID);
				// The mail-to-all button appears only on the player's own row, and only for role
				// 2.
				Util.SetActiveSafe (btnMailAll, PlayerData.Instance.playerID == one.memberid && guild_info.myguildrole == 2);
				Util.OnClick (btnMail, m => {
					SendMail (one);
				}, false);
				Util.OnClick (btnMailAll, m => {
					SendMail (null);
				}, false);
				Util.OnClick (btnPk, m => {
					StartCoroutine (OnReadyPVP (one));
				}, false);
				// A member can be managed only by a viewer of strictly higher role. Wrap cells are
				// reused, so the click is bound on every initialization and unmanageable rows get
				// an empty handler.
				bool canManage = guild_info.myguildrole > one.role;
				if (!canManage) {
					Util.OnClick (cell, oo => {
					}, false);
				} else {
					Util.OnClick (cell, oo => {
						Transform pop = curPanel.Find ("PopopPanel_4");
						if (pop == null) {
							return;
						}
						loadCell (pop.Find ("Info"));
						Util.SetActiveSafe (pop, true);
						Util.OnClick (pop.Find ("black"), p => {
							Util.SetActiveSafe (pop, false);
						}, false);
						GameObject btnLeader = pop.Find ("btns/btn1").gameObject;
						GameObject btnRole = pop.Find ("btns/btn2").gameObject;
						GameObject btnDismiss = pop.Find ("btns/btn3").gameObject;
						btnLeader.SetActive (guild_info.myguildrole == 2);
						// Leadership transfer: once the server confirms, the previous role-2
						// member drops to 1, the target becomes 2 and the viewer's own role
						// becomes 1, after which the tab is redrawn.
						Util.OnClick (btnLeader, o => {
							ChangeRole (one, 2, result => {
								CommandDataObjects.Member oldLeader = guild_info.members.Find (who => who.role == 2);
								if (oldLeader != null) {
									oldLeader.role = 1;
								}
								one.role = 2;
								guild_info.myguildrole = 1;
								OnTabChanged (curPanel.Find ("tab/2").gameObject, null);
								Util.Tip (StrUtil.GetText ("str_10084"), null);
								Util.SetActiveSafe (pop, false);
								memberWrap.UpdateAllItem ();
								memberWrap.ResetPosition ();
							});
						}, true);
						btnRole.transform.Find ("Label").GetComponent<UILabel> ().text = one.role != 0 ? StrUtil.GetText ("str_10086") : StrUtil.GetText ("str_10085");
						btnRole.SetActive (guild_info.myguildrole == 2);
						Util.OnClick (btnRole, o => {
							// Toggles between role 1 and role 0; any role other than 1 is set to
							// 1.
							ChangeRole (one, one.role == 1 ? 0 : 1, result => {
								string demoted = StrUtil.GetText ("str_10087");
								string promoted = StrUtil.GetText ("str_10088");
								Util.Tip (result.role != 0 ? promoted : demoted, null);
								btnRole.transform.Find ("Label").GetComponent<UILabel> ().text = result.role != 0 ? StrUtil.GetText ("str_10086") : StrUtil.GetText ("str_10085");
								cell.Find ("Bar/Label_4").GetComponent<UILabel> ().text = FormatPosition (result.role);
								Util.SetActiveSafe (pop, false);
							});
						}, true);
						// On a confirmed dismissal the member is removed by the id the server
						// returns and the member count is lowered by one before the tab is
						// redrawn.
						btnDismiss.SetActive (guild_info.myguildrole >= 1);
						Util.OnClick (btnDismiss, o => {
							Util.Alert (string.Format (StrUtil.GetText ("str_10089"), one.playername), true, () => {
								StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildDismiss, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
									.addPostValue<int> ("memberid", one.memberid)
									.send<CommandDataObjects.GuildDismissResponce> ((code, obj) => {
										if (code == 0) {
											guild_info.members.RemoveAll (who => who.memberid == obj.memberid);
											guild_info.membernum--;
											OnTabChanged (curPanel.Find ("tab/2").gameObject, null);
											Util.Tip (StrUtil.GetText ("str_10090"), null);
											Util.SetActiveSafe (pop, false);
										}
									}, null));
							}, null, string.Empty, false);
						}, true);
						// The button row is laid out again because button visibility changed
						// above.
						pop.Find ("btns").GetComponent<UIGrid> ().repositionNow = true;
					}, false);
				}
			};
			memberWrap.UpdateAllItem ();
		} else if (tab == 3) {
			// Application tab: the list is cleared and fetched again; the empty-state popup shows
			// when there are no applications, and each cell's index is used as its name.
			Transform grid = parent.Find ("Scroll View/Grid").transform;
			removeCell (grid);
			StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildApplyopen, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.send<CommandDataObjects.GuildApplyopenResponce> ((code, obj) => {
					if (code == 0) {
						List<CommandDataObjects.ApplyOne> applys = obj.applys;
						popLULU.gameObject.SetActive (applys.Count < 1);
						for (int index = 0; index < applys.Count; index++) {
							GameObject applyCell = NGUITools.AddChild (grid.gameObject, ResLoader.Load ("UI/Guild/cell_member3") as GameObject);
							applyCell.name = index.ToString ();
							CommandDataObjects.ApplyOne data = applys [index];
							Data.PVP pvp = Data.PVP.create (data.pvpkeyid);
							Util.DoSkin (applyCell.transform.Find ("faceFrame/icon"), data.iconid, SkinType.Head, false, false);
							applyCell.transform.Find ("Label_3").GetComponent<UILabel> ().text = pvp != null ? pvp.name : StrUtil.GetText ("str_10091");
							applyCell.transform.Find ("Label_2").GetComponent<UILabel> ().text = data.playername;
							applyCell.transform.Find ("Label_1").GetComponent<UILabel> ().text = StrUtil.GetText ("str_10468", new object[] { data.lv });
							Util.OnClick (applyCell.transform.Find ("btn1").gameObject, o => {
								// The accept and reject buttons send deal values 0 and 1 for the
								// application id.
								OnApplycheck (data.applyid, 0);
							}, true);
							Util.OnClick (applyCell.transform.Find ("btn2").gameObject, o => {
								OnApplycheck (data.applyid, 1);
							}, true);
						}
						grid.GetComponent<UIGrid> ().enabled = true;
					}
				}, null));
		}
	}

	/// <summary>
	/// Picks the confirmation text by target role (0, 1 or 2), then asks the server. The callback
	/// runs before member.role takes the server's role, so inside the callback the member still has
	/// its old role.
	/// </summary>
	private void ChangeRole (CommandDataObjects.Member member, int to, ChangeRoleFinished cbk)
	{
		string message = string.Empty;
		if (to == 0) {
			message = string.Format (StrUtil.GetText ("str_10092"), member.playername);
		}
		if (to == 1) {
			message = string.Format (StrUtil.GetText ("str_10093"), member.playername);
		}
		if (to == 2) {
			message = string.Format (StrUtil.GetText ("str_10094"), member.playername);
		}
		Util.Alert (message, true, () => {
			StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildChangerole, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.addPostValue<int> ("memberid", member.memberid)
				.addPostValue<int> ("role", to)
				.send<CommandDataObjects.GuildChangeroleResponce> ((code, obj) => {
					if (code == 0) {
						cbk (obj);
						member.role = obj.role;
					}
				}, null));
		}, null, string.Empty, false);
	}

	/// <summary>
	/// Fetches the guild task list and, on success, rebuilds the quest panel from it.
	/// </summary>
	public void OnQuestPanel ()
	{
		StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildOpentask, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.send<CommandDataObjects.GuildOpentaskResponce> ((code, obj) => {
				if (code == 0) {
					task_info = obj;
					StartCoroutine (UpdateQuestPanel ());
				}
			}, null));
	}

	/// <summary>
	/// Negative values are stored as 0. The label shows HH:MM:SS from the TimeSpan's hour part, so
	/// days are dropped: 3725 shows 01:02:05, 90000 shows 01:00:00, and 0 shows "0".
	/// </summary>
	private int taskCD {
		get {
			return _taskCD;
		}
		set {
			_taskCD = value >= 0 ? value : 0;
			System.TimeSpan span = new System.TimeSpan (0, 0, 0, taskCD);
			string time = string.Format ("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
			string text = _taskCD > 0 ? time : "0";
			transform.Find ("GuildQuest/Left/Time").GetComponent<UILabel> ().text = text;
		}
	}

	/// <summary>
	/// Called once a second by name through InvokeRepeating.
	/// </summary>
	private void cdTimeReduce ()
	{
		taskCD -= 1;
	}

	/// <summary>
	/// Rebuilds the quest panel. Old task-reload handlers are dropped, the cell grid is cleared and
	/// a one-second countdown starts, then one cell is created per task. The previously selected
	/// task is re-selected by key, or the first task when none was selected.
	/// </summary>
	private IEnumerator UpdateQuestPanel ()
	{
		UpdatePanel ("GuildQuest");
		EventMgr.Ins.UnRegistEvent (EvtType.Guild_TaskReload);
		Util.OnClick (curPanel.Find ("TopLeft/btnBack").gameObject, o => {
			OnGuildPanel ();
		}, true);
		Transform grid = curPanel.Find ("Left/Scroll View/Grid").transform;
		removeCell (grid);
		taskCD = task_info.refreshcd;
		// CancelInvoke stops every pending invoke on this component, so repeated rebuilds keep a
		// single countdown.
		CancelInvoke ();
		InvokeRepeating ("cdTimeReduce", 0f, 1f);
		Util.OnClick (curPanel.Find ("Bottom/btn_1").gameObject, o => {
		}, true);
		Util.OnClick (curPanel.Find ("Bottom/btn_2").gameObject, o => {
			// Upgrading a task's star updates the matching task in task_info and redraws its cell
			// through the reload event.
			StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildTaskstarup, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.send<CommandDataObjects.GuildTaskstarupResponce> ((code, obj) => {
					if (code == 0) {
						CommandDataObjects.TaskOne task = task_info.tasks.Find (t => t.task_key == obj.task_key);
						task.task_star = obj.task_star;
						updateTaskSender (task);
					}
				}, null));
		}, true);
		for (int i = 0; i < task_info.tasks.Count; i++) {
			GameObject cell = NGUITools.AddChild (grid.gameObject, ResLoader.Load ("UI/Guild/cell_task") as GameObject);
			cell.name = i.ToString ();
			CommandDataObjects.TaskOne data = task_info.tasks [i];
			Data.GuildTask taskDetail = Data.GuildTask.create (data.task_key);
			if (taskDetail != null) {
				reloadTaskCell (cell, data);
				Util.OnClick (cell, c => {
					// The cell's name is the task index, so clicks resolve the task from the
					// current task_info.
					OnTaskCell (c, task_info.tasks [int.Parse (c.name)]);
				}, true);
				if (task_one == null && i == 0 && task_info.tasks.Count > 0) {
					OnTaskCell (cell, task_info.tasks [0]);
				}
				if (task_one != null && task_info.tasks [i].task_key == task_one.task_key) {
					OnTaskCell (cell, task_one);
				}
			} else {
				// Tasks missing from the local guild task config get no cell.
				Destroy (cell);
				Debug.Log (string.Format ("id[{0}] not found in guildtask.json!", data.task_key));
			}
		}
		// The grid is enabled one frame later, after the new cells exist.
		yield return new WaitForSeconds (0f);
		grid.GetComponent<UIGrid> ().enabled = true;
	}

	/// <summary>
	/// Registers a handler on the shared task-reload event and raises it once for this cell. The
	/// handler takes the cell and task from the event arguments, so raising the event with any cell
	/// redraws that cell, and the detail area too when it is the selected task.
	/// </summary>
	private void reloadTaskCell (GameObject _cell, CommandDataObjects.TaskOne _data)
	{
		System.Action<object[]> reload = param => {
			GameObject cell = param [0] as GameObject;
			if (cell == null) {
				return;
			}
			CommandDataObjects.TaskOne task = param [1] as CommandDataObjects.TaskOne;
			Data.GuildTask detail = Data.GuildTask.create (task.task_key);
			cell.transform.Find ("name").GetComponent<UILabel> ().text = detail.name;
			cell.transform.Find ("icon_1").gameObject.SetActive (task.status == 3);
			cell.transform.Find ("icon_2").gameObject.SetActive (task.status == 2);
			reloadTaskStar (cell.transform.Find ("Stars"), task.task_star);
			if (task_one != null && task_one.task_key == task.task_key) {
				OnTaskCell (null, task);
			}
		};
		EventMgr.Ins.UnRegistEvent (EvtType.Guild_TaskReload, reload);
		EventMgr.Ins.RegistEvent (EvtType.Guild_TaskReload, reload);
		EventMgr.Ins.DoEvent (EvtType.Guild_TaskReload, new object[] { _cell, _data });
	}

	/// <summary>
	/// The star value counts half stars over five icons. Example: 3 fills Star1, half-fills Star2
	/// and empties the rest; 4 fills Star1 and Star2.
	/// </summary>
	private void reloadTaskStar (Transform parent, int to)
	{
		for (int star = 1; star <= 5; star++) {
			parent.Find ("Star" + star).GetComponent<UISprite> ().fillAmount = to == star * 2 - 1 ? 0.5f : (to > star * 2 - 2 ? 1f : 0f);
		}
	}

	/// <summary>
	/// The highlight follows the cell name; a null sender leaves the current highlight alone.
	/// </summary>
	private void updateSelected (GameObject go)
	{
		if (go == null) {
			return;
		}
		Transform grid = curPanel.Find ("Left/Scroll View/Grid").transform;
		for (int i = 0; i < grid.childCount; i++) {
			Transform child = grid.GetChild (i);
			child.Find ("Selected").gameObject.SetActive (child.name == go.name);
		}
	}

	/// <summary>
	/// Counts the tasks before the match to find its grid child, so this relies on grid children
	/// being in the same order as task_info.tasks.
	/// </summary>
	private void updateTaskSender (CommandDataObjects.TaskOne data)
	{
		if (task_info == null) {
			return;
		}
		int count = 0;
		CommandDataObjects.TaskOne found = task_info.tasks.Find (t => {
			bool match = t.task_key == data.task_key;
			if (!match) {
				count++;
			}
			return match;
		});
		if (found != null) {
			Transform grid = curPanel.Find ("Left/Scroll View/Grid").transform;
			Transform cell = grid.GetChild (count);
			EventMgr.Ins.DoEvent (EvtType.Guild_TaskReload, new object[] { cell.gameObject, found });
		}
	}

	/// <summary>
	/// Fills the detail side for one task and binds the action buttons. The four bonus labels index
	/// bonus by task_star, while item, equipment and card awards index by task_star - 1; an award
	/// table holding key 0 adds nothing. Status 1, 2 and 3 show btn_3, btn_4 and btn_5.
	/// </summary>
	private void OnTaskCell (GameObject sender, CommandDataObjects.TaskOne one)
	{
		Transform right = transform.Find ("GuildQuest/Right");
		task_one = one;
		updateSelected (sender);
		Data.GuildTask taskDetail = Data.GuildTask.create (task_one.task_key);
		right.Find ("Label_1").GetComponent<UILabel> ().text = taskDetail.name;
		right.Find ("Label_2").GetComponent<UILabel> ().text = taskDetail.description + string.Format ("    【{0}/{1}】", one.finish_count, one.total_count);
		for (int i = 0; i < 4; i++) {
			Transform bonus = right.Find ((i + 1).ToString ());
			if (bonus != null) {
				bonus.Find ("Label").GetComponent<UILabel> ().text = "+" + taskDetail.bonus [one.task_star] [i];
			}
		}
		List<KeyValuePair<string, int>> awards = new List<KeyValuePair<string, int>> ();
		if (!taskDetail.bonus_item.ContainsKey (0)) {
			foreach (int key in taskDetail.bonus_item.Keys) {
				awards.Add (new KeyValuePair<string, int> (key.ToString (), taskDetail.bonus_item [key] [one.task_star - 1]));
			}
		}
		if (!taskDetail.bonus_eqp.ContainsKey (0)) {
			foreach (int key in taskDetail.bonus_eqp.Keys) {
				awards.Add (new KeyValuePair<string, int> (key.ToString (), taskDetail.bonus_eqp [key] [one.task_star - 1]));
			}
		}
		if (!taskDetail.bouns_card.ContainsKey (0)) {
			foreach (int key in taskDetail.bouns_card.Keys) {
				awards.Add (new KeyValuePair<string, int> (key.ToString (), taskDetail.bouns_card [key] [one.task_star - 1]));
			}
		}
		// Only the first three awards can be shown; slots past the award count are hidden.
		for (int i = 0; i < 3; i++) {
			Transform item = right.Find ("Items").GetChild (i);
			item.gameObject.SetActive (i < awards.Count);
			if (i < awards.Count) {
				Util.DoTexture (item, "award/" + awards [i].Key, false, false);
				item.GetComponentInChildren<UILabel> ().text = awards [i].Value.ToString ();
			}
		}
		reloadTaskStar (right.Find ("Stars"), one.task_star);
		curPanel.Find ("Bottom/btn_3").gameObject.SetActive (task_one.status == 1);
		curPanel.Find ("Bottom/btn_4").gameObject.SetActive (task_one.status == 2);
		curPanel.Find ("Bottom/btn_5").gameObject.SetActive (task_one.status == 3);
		Util.OnClick (curPanel.Find ("Bottom/btn_3/1"), o => {
			StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildCompletetaskusejewel, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.addPostValue<int> ("task_key", one.task_key)
				.send<CommandDataObjects.GuildCompletetaskusejewelResponce> ((code, obj) => {
					if (code == 0) {
						// Finishing with jewels marks the task status 2 and fills its progress
						// locally, then redraws its cell.
						one.status = 2;
						one.finish_count = one.total_count;
						updateTaskSender (one);
					}
				}, null));
		}, false);
		Util.OnClick (curPanel.Find ("Bottom/btn_3/2"), o => {
			// Takes the first entry of battleStage in the dictionary's enumeration order; fewer
			// than three ids does nothing.
			Dictionary<string, List<int>>.ValueCollection.Enumerator stages = taskDetail.battleStage.Values.GetEnumerator ();
			stages.MoveNext ();
			List<int> stageIds = stages.Current;
			if (stageIds.Count < 3) {
				return;
			}
			// A negative first id opens the map scene; otherwise the three ids form a stage key
			// such as "1_2_3" and the server is asked whether the stage can be fought.
			if (stageIds [0] < 0) {
				MapPanel.entry = MapPanel.Entry.Normal;
				HelixSingleton<SceneMgr>.Instance.Push (GScene.Map, false, true);
			} else {
				string stageKey = stageIds [0] + "_" + stageIds [1] + "_" + stageIds [2];
				Data.TuituStageinfo stage = Data.TuituStageinfo.create (stageKey);
				StartCoroutine (ServerCommand.create (CommandDataObjects.Command.PveShowstage, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
					.addPostValue<int> ("mapid", stage.map_id)
					.addPostValue<int> ("type", stage.type_id)
					.addPostValue<int> ("stageid", stage.stage_id)
					.send<CommandDataObjects.PveShowstageResponce> ((code, info) => {
						if (code == 0) {
							if (info.allow_fighting == 0) {
								Util.Tip (StrUtil.GetText ("str_10095"), null);
							} else {
								// The stage panel is added under this object's parent, not inside
								// the guild panel.
								GameObject stagePanel = NGUITools.AddChild (transform.parent.gameObject, ResLoader.Load ("c/UI_MapStage") as GameObject);
								stagePanel.GetComponent<StagePanel> ().reload (stage, info);
							}
						}
					}, null));
			}
		}, false);
		Util.OnClick (curPanel.Find ("Bottom/btn_4"), o => {
			StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildGettaskaward, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.addPostValue<int> ("task_key", one.task_key)
				.send<CommandDataObjects.GuildGettaskawardResponce> ((code, obj) => {
					if (code == 0) {
						// Claiming the award marks the task status 3 and adds hero loot, guild
						// coin and activity points to the local copies.
						one.status = 3;
						PlayerData.Instance.addLoot (obj.award.herolist);
						guild_info.mycoin += obj.award.coin;
						guild_info.activepoint += obj.award.guildactivepoint;
						updateTaskSender (task_one);
					}
				}, null));
		}, false);
	}

	public void OnGuildManagerPanel ()
	{
	}

	/// <summary>
	/// Switches the popup container under the application panel to the create-guild window; its
	/// back button switches to a child named "None".
	/// </summary>
	public void OnPopopWindow_CreatGuild ()
	{
		UpdatePanel (transform.Find ("ApplicationPanel/PopopWindow"), "PopopWindow_CreatGuild");
		Util.OnClick (curPanel.Find ("btnBack").gameObject, o => {
			UpdatePanel (transform.Find ("ApplicationPanel/PopopWindow"), "None");
		}, true);
	}

	public void OnCreateGuild ()
	{
	}

	public void OnLeaveGuild ()
	{
		StartCoroutine (_OnLeaveGuild ());
	}

	/// <summary>
	/// Waits a frame, then picks by role and size: role 2 alone in the guild may dissolve it, role
	/// 2 with others only gets a tip, and anyone else may quit. On success both paths clear guildID
	/// and rerun OnGuildOpen.
	/// </summary>
	private IEnumerator _OnLeaveGuild ()
	{
		yield return new WaitForSeconds (0f);
		if (guild_info.myguildrole == 2 && guild_info.membernum == 1) {
			Util.Alert (StrUtil.GetText ("str_10488"), true, () => {
				StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildDissolve, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
					.send<object> ((code, obj) => {
						if (code == 0) {
							PlayerData.Instance.guildID = 0;
							StartCoroutine (OnGuildOpen ());
							ChatManager.Instance.recoverSocket ();
							Util.Tip (StrUtil.GetText ("str_10097"), null);
						}
					}, null));
			}, null, string.Empty, false);
		} else if (guild_info.myguildrole == 2 && guild_info.membernum > 1) {
			Util.Tip (StrUtil.GetText ("str_10487"), null);
		} else {
			Util.Alert (StrUtil.GetText ("str_10096"), true, () => {
				StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildQuit, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
					.send<object> ((code, obj) => {
						if (code == 0) {
							PlayerData.Instance.guildID = 0;
							StartCoroutine (OnGuildOpen ());
							ChatManager.Instance.recoverSocket ();
							Util.Tip (StrUtil.GetText ("str_10099"), null);
						}
					}, null));
			}, null, string.Empty, false);
		}
	}

	/// <summary>
	/// Leaving the screen clears the current stage, tears down the socket and pops the scene.
	/// </summary>
	public void OnBack ()
	{
		PlayerData.Instance.currentStage = null;
		SocketServerConnector.Instance.destroy ();
		HelixSingleton<SceneMgr>.Instance.Pop ();
	}

	private void OnGuildCell (UnityEngine.GameObject go, params object[] args)
	{
	}

	/// <summary>
	/// Instantiates the panel prefab from "c/guild/" plus the title the first time, naming it after
	/// the title so later lookups find it.
	/// </summary>
	private void UpdatePanel (string title)
	{
		if (transform.Find (title) == null) {
			GameObject panel = NGUITools.AddChild (gameObject, ResLoader.Load ("c/guild/" + title) as GameObject);
			panel.name = title;
		}
		UpdatePanel (transform, title);
	}

	/// <summary>
	/// Only children from the fifth one onward are switched; the first four stay as they are. The
	/// matching child and any child tagged UITip are shown, and curPanel changes only when a child
	/// matches the title.
	/// </summary>
	private void UpdatePanel (Transform parent, string title)
	{
		for (int i = 4; i < parent.childCount; i++) {
			Transform child = parent.GetChild (i);
			child.gameObject.SetActive (title == child.name || child.tag == "UITip");
			if (title == child.name) {
				curPanel = child;
			}
		}
		// Raid panels show the chat area again.
		if (title == "GuildRaidBoss" || title == "GuildRaidPVP") {
			if (chatPanel != null) {
				chatPanel.gameObject.SetActive (true);
			}
		}
	}

	private void Update ()
	{
	}

	/// <summary>
	/// Maps role 2, 1 and 0 to their titles; any other value gives an empty string.
	/// </summary>
	private string FormatPosition (int p)
	{
		switch (p) {
		case 2:
			return StrUtil.GetText ("str_10100");
		case 1:
			return StrUtil.GetText ("str_10101");
		case 0:
			return StrUtil.GetText ("str_10102");
		default:
			return string.Empty;
		}
	}

	private void removeCell (Transform grid)
	{
		Util.RemoveChildren (grid);
	}

	/// <summary>
	/// Sends the accept or reject decision, then refetches all guild info and redraws the
	/// application tab from it.
	/// </summary>
	private void OnApplycheck (int applyid, int check)
	{
		StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildApplycheck, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.addPostValue<string> ("applyid", applyid.ToString ())
			.addPostValue<string> ("deal", check.ToString ())
			.send<CommandDataObjects.GuildChangeroleResponce> ((code, obj) => {
				if (code == 0) {
					StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildInfo, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
						.send<CommandDataObjects.GuildInfoResponce> ((_code, _obj) => {
							if (_code == 0) {
								guild_info = _obj;
								OnTabChanged (curPanel.Find ("tab/3").gameObject, null);
							}
						}, null));
				}
			}, null));
	}

	/// <summary>
	/// The first toggle found that is on sets the value, and its name must parse as an integer.
	/// </summary>
	public void OnAutoJoinToggleChange (GameObject parnet)
	{
		UIToggle[] toggles = parnet.GetComponentsInChildren<UIToggle> ();
		foreach (UIToggle toggle in toggles) {
			if (toggle.value) {
				autojoinToggle = int.Parse (toggle.name);
				return;
			}
		}
	}

	public void OnInputChange (GameObject go)
	{
		UILabel label = go.GetComponent<UILabel> ();
		label.overflowMethod = UILabel.Overflow.ClampContent;
		label.maxLineCount = 0;
	}

	/// <summary>
	/// Sets the input value one frame later.
	/// </summary>
	private IEnumerator reloadInputLater (UIInput who, string content)
	{
		yield return new WaitForSeconds (0f);
		who.value = content;
	}

	/// <summary>
	/// The shop is created once and then reused. Purchases update the coin display, and its back
	/// event shows whatever panel is current at that moment.
	/// </summary>
	public void OnShop ()
	{
		Transform shop = transform.Find ("UI_Shop");
		if (shop == null) {
			GameObject go = NGUITools.AddChild (gameObject, ResLoader.Load ("c/UI_Shop") as GameObject);
			go.name = "UI_Shop";
			shop = go.transform;
			ShopPanel shopPanel = shop.GetComponent<ShopPanel> ();
			shopPanel.SetShop (ShopBase.ShopType.Common, 103, true);
			shopPanel.buyFinised += coin => {
				reloadCoin (coin);
			};
			shopPanel.onBack += i => {
				curPanel.gameObject.SetActive (true);
			};
		}
		curPanel.gameObject.SetActive (false);
		shop.gameObject.SetActive (true);
	}

	public void OnGuildRaidBoss ()
	{
		Util.SetActiveSafe (popLULU, false);
		StartCoroutine (UpdateRaidBossPanel ());
	}

	/// <summary>
	/// Opens the raid boss panel only when the server reports it open and the socket is
	/// authenticated; otherwise a tip is shown.
	/// </summary>
	private IEnumerator UpdateRaidBossPanel ()
	{
		yield return new WaitForSeconds (0f);
		if (SocketServerConnector.raidBossOpen == 0 || !socketOpen) {
			Util.Tip (StrUtil.GetText ("str_10103"), null);
		} else {
			UpdatePanel ("GuildRaidBoss");
			Util.OnClick (curPanel.Find ("TopLeft/btnBack").gameObject, o => {
				StartCoroutine (OnGuildOpen ());
			}, true);
		}
	}

	public void OnGuildRaidBossPvp ()
	{
		Util.SetActiveSafe (popLULU, false);
		StartCoroutine (UpdateRaidBossPvpPanel ());
	}

	/// <summary>
	/// Same gate as the raid boss panel, using the PVP open flag.
	/// </summary>
	private IEnumerator UpdateRaidBossPvpPanel ()
	{
		yield return new WaitForSeconds (0f);
		if (SocketServerConnector.raidBossPvpOpen == 0 || !socketOpen) {
			Util.Tip (StrUtil.GetText ("str_10521"), null);
		} else {
			UpdatePanel ("GuildRaidPVP");
			Util.OnClick (curPanel.Find ("TopLeft/btnBack").gameObject, o => {
				StartCoroutine (OnGuildOpen ());
			}, true);
		}
	}

	/// <summary>
	/// Checks the comma-separated applied ids: "12,0,0" contains 12.
	/// </summary>
	private bool ApplyExist (int id)
	{
		if (guild_open == null) {
			return false;
		}
		List<string> applies = guild_open.myapply_guildid.Split (new char[] { ',' }).ToList ();
		return applies.Contains (id.ToString ());
	}

	/// <summary>
	/// Appends the id once and joins the list again: "12,0,0" with 7 becomes "12,0,0,7"; an id
	/// already listed leaves the string unchanged.
	/// </summary>
	private void AddApply (int id)
	{
		if (guild_open == null) {
			return;
		}
		List<string> applies = guild_open.myapply_guildid.Split (new char[] { ',' }).ToList ();
		if (!applies.Exists (o => o == id.ToString ())) {
			applies.Add (id.ToString ());
		}
		string res = string.Empty;
		applies.ForEach (o => {
			res = res + o + ",";
		});
		guild_open.myapply_guildid = res.Substring (0, res.Length - 1);
	}

	/// <summary>
	/// Replaces the id with "0" so the slot count stays the same: "12,7,0" without 7 becomes
	/// "12,0,0".
	/// </summary>
	private void RemoveApply (int id)
	{
		if (guild_open == null) {
			return;
		}
		List<string> applies = guild_open.myapply_guildid.Split (new char[] { ',' }).ToList ();
		int index = applies.IndexOf (id.ToString ());
		if (index >= 0) {
			applies [index] = "0";
		}
		guild_open.myapply_guildid = string.Join (",", applies.ToArray ());
	}

	private void CancelApplyWhenEnterGuild ()
	{
		if (guild_open == null) {
			return;
		}
		guild_open.myapply_guildid = "0,0,0";
	}

	/// <summary>
	/// Looked up on every access, with no cached reference.
	/// </summary>
	private MyWrapContent memberWrap {
		get {
			return transform.Find ("GuildPanel/Tag_2/Scroll View/wrap").GetComponent<MyWrapContent> ();
		}
	}

	private UIScrollView memberScroll {
		get {
			return transform.Find ("GuildPanel/Tag_2/Scroll View").GetComponent<UIScrollView> ();
		}
	}

	/// <summary>
	/// Redraws the member tab with a caller-ordered list, doing nothing unless the current panel
	/// has the tab toggle.
	/// </summary>
	private void __reloadTag2 (List<CommandDataObjects.Member> ms)
	{
		if (curPanel == null) {
			return;
		}
		if (curPanel.Find ("tab/2") == null) {
			return;
		}
		OnTabChanged (curPanel.Find ("tab/2").gameObject, ms);
	}

	/// <summary>
	/// The arrow's rotation sets the direction: a zero quaternion z keeps the caller's descending
	/// order and any other value reverses the list before redrawing.
	/// </summary>
	public void customSort (Transform ts, List<CommandDataObjects.Member> ms)
	{
		if (ts == null) {
			return;
		}
		bool ascending = ts.localRotation.z == 0f;
		if (!ascending) {
			ms.Reverse ();
		}
		__reloadTag2 (ms);
	}

	public void sortLevel ()
	{
		if (curPanel == null) {
			return;
		}
		if (guild_info == null) {
			return;
		}
		if (guild_info.members == null) {
			return;
		}
		Transform arrow = curPanel.Find ("Tag_2/arrow_1");
		// Level, highest first, with the most recent login breaking ties.
		customSort (arrow, guild_info.members.OrderByDescending (o => o.lv).ThenByDescending (o => o.lastlogintm).ToList ());
	}

	public void sortCoin ()
	{
		if (curPanel == null) {
			return;
		}
		if (guild_info == null) {
			return;
		}
		if (guild_info.members == null) {
			return;
		}
		Transform arrow = curPanel.Find ("Tag_2/arrow_2");
		// Contribution points, highest first, with the most recent login breaking ties.
		customSort (arrow, guild_info.members.OrderByDescending (o => o.costpoint).ThenByDescending (o => o.lastlogintm).ToList ());
	}

	public void sortRole ()
	{
		if (curPanel == null) {
			return;
		}
		if (guild_info == null) {
			return;
		}
		if (guild_info.members == null) {
			return;
		}
		Transform arrow = curPanel.Find ("Tag_2/arrow_3");
		// Role, highest first, with the most recent login breaking ties.
		customSort (arrow, guild_info.members.OrderByDescending (o => o.role).ThenByDescending (o => o.lastlogintm).ToList ());
	}

	public void sortTime ()
	{
		if (curPanel == null) {
			return;
		}
		if (guild_info == null) {
			return;
		}
		if (guild_info.members == null) {
			return;
		}
		Transform arrow = curPanel.Find ("Tag_2/arrow_4");
		customSort (arrow, guild_info.members.OrderByDescending (o => o.lastlogintm).ToList ());
	}

	/// <summary>
	/// Starts the socket connection, registers the auth, ping and error handlers on it, and then
	/// sends auth.
	/// </summary>
	public void createSocket ()
	{
		SocketServerConnector.Instance.create ();
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.AuthInfo> (gameObject, SocketCommandDataObjects.SocketServerCommand.AuthInfo, obj => {
			// Auth succeeded. Each active raid panel whose player is in game rebuilds its socket
			// state and re-enters, with an alert if the player was in a room.
			socketOpen = true;
			if (raidBossPanel != null && raidBossPanel.gameObject.activeSelf) {
				GuildRaidBossPanel boss = raidBossPanel.GetComponent<GuildRaidBossPanel> ();
				if (!boss.isInGame) {
					// This return leaves the whole handler, so the PVP panel and the pending jump
					// checks below are skipped.
					return;
				}
				boss.initSocketServer ();
				if (boss.isInRoom) {
					boss.initState ();
					Util.Alert (StrUtil.GetText ("str_10104"), false, null, null, string.Empty, false);
				}
				boss.enterRaidBoss ();
			}
			if (raidBossPvpPanel != null && raidBossPvpPanel.gameObject.activeSelf) {
				GuildRaidPvpPanel pvp = raidBossPvpPanel.GetComponent<GuildRaidPvpPanel> ();
				if (!pvp.isInGame) {
					return;
				}
				pvp.initSocketServer ();
				if (pvp.isInRoom) {
					pvp.initState ();
					Util.Alert (StrUtil.GetText ("str_10104"), false, null, null, string.Empty, false);
				}
				pvp.enterRaidBossPvp ();
			}
			// A pending raid jump opens its panel and clears the raid red tip.
			if (gotoRaidBoss != null) {
				OnGuildRaidBoss ();
				RedTipManager.Instance.raidBoss = false;
			}
			if (gotoRaidPvp != null) {
				OnGuildRaidBossPvp ();
				RedTipManager.Instance.raidBoss = false;
			}
		});
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.PingInfo> (gameObject, SocketCommandDataObjects.SocketServerCommand.PingInfo, obj => {
			// Every ping from the server gets a ping back.
			SocketClientCommand.create (SocketCommandDataObjects.ClientCommand.Ping, 0).send (null);
		});
		SocketServerConnector.Instance.registErrorHandler (() => {
			Debug.Log ("error handler");
			// The flag is cleared before recovering, so further errors during recovery do nothing
			// until auth succeeds again.
			if (!socketOpen) {
				return;
			}
			socketOpen = false;
			recoverSocket ();
		});
		SocketServerConnector.Instance.registServerHandler<SocketCommandDataObjects.ErrorInfoCmd> (gameObject, SocketCommandDataObjects.SocketServerCommand.ErrorInfo, obj => {
			socketOpen = false;
			// Error code 1 logs out after the alert, code 2 sends auth again, and any other code
			// only shows the message.
			if (obj.code == 1) {
				Util.Alert (obj.msg, false, () => {
					HelixSingleton<SceneMgr>.Instance.Logout (true);
				}, null, string.Empty, false);
			} else if (obj.code == 2) {
				sendAuthInfo ();
			} else {
				Util.Alert (obj.msg, false, null, null, string.Empty, false);
			}
		});
		sendAuthInfo ();
	}

	private void sendAuthInfo ()
	{
		// The auth signature is the MD5 of uid, server id, player id, session id and the connector
		// key joined by underscores; the same values apart from the key are sent alongside it.
		string sign = Util.md5 (string.Concat (new object[] {
			PlayerData.Instance.uid, "_",
			SocketServerConnector.gsid, "_",
			PlayerData.Instance.playerID, "_",
			ServerConnector.Instance.getSID (), "_",
			SocketServerConnector.Instance.KEY
		}));
		SocketClientCommand.create (SocketCommandDataObjects.ClientCommand.Auth, 0)
			.addSendData<string> ("uid", PlayerData.Instance.uid)
			.addSendData<int> ("gs_id", SocketServerConnector.gsid)
			.addSendData<int> ("player_id", PlayerData.Instance.playerID)
			.addSendData<string> ("sid", ServerConnector.Instance.getSID ())
			.addSendData<string> ("sign", sign)
			.send (null);
	}

	/// <summary>
	/// Rebuilds the socket only while this component exists and its object is active.
	/// </summary>
	private void recoverSocket ()
	{
		if (this != null && gameObject.activeSelf) {
			SocketServerConnector.Instance.destroy ();
			createSocket ();
		}
	}

	/// <summary>
	/// Rebuilds the guild list from guild_open.guilds. Guilds already applied to come first, then
	/// larger capacity, higher level, more activity, and earlier creation time. Each cell is named
	/// by its position so button handlers can find their guild in the sorted list.
	/// </summary>
	private void reloadGrid ()
	{
		List<CommandDataObjects.OneGuild> searchresult = guild_open.guilds;
		MyWrapContent wrap = curPanel.Find ("Scroll View/wrap").GetComponent<MyWrapContent> ();
		Debug.Log ("count:" + searchresult.Count);
		List<KeyValuePair<int, CommandDataObjects.OneGuild>> guilds = new List<KeyValuePair<int, CommandDataObjects.OneGuild>> ();
		searchresult.ForEach (o => {
			guilds.Add (new KeyValuePair<int, CommandDataObjects.OneGuild> (ApplyExist (o.guildid) ? 1 : 0, o));
		});
		guilds = guilds.OrderByDescending (o => o.Key)
			.ThenByDescending (o => o.Value.maxnum)
			.ThenByDescending (o => o.Value.lv)
			.ThenByDescending (o => o.Value.activepoint)
			.ThenBy (o => o.Value.createtm)
			.ToList ();
		wrap.ResetIndex (searchresult.Count, true);
		wrap.onInitializeItem = (go, i, r) => {
			Transform cell = go.transform;
			// The absolute value of the wrap's real index is the position in the sorted list.
			int index = Mathf.Abs (r);
			bool visible = index >= 0 && index < searchresult.Count;
			cell.name = index.ToString ();
			if (visible) {
				CommandDataObjects.OneGuild cellGuild = guilds [index].Value;
				cell.Find ("Label_1").GetComponent<UILabel> ().text = StrUtil.GetText ("str_10468", new object[] { cellGuild.lv.ToString () });
				cell.Find ("Label_2").GetComponent<UILabel> ().text = cellGuild.name;
				cell.Find ("Label_3").GetComponent<UILabel> ().text = cellGuild.membernum + "/" + cellGuild.maxnum;
				cell.Find ("Label_4").GetComponent<UILabel> ().text = cellGuild.autojoin != 1 ? StrUtil.GetText ("str_10071") : StrUtil.GetText ("str_10070");
				cell.Find ("Label_5").GetComponent<UILabel> ().text = StrUtil.GetText ("str_10246", new object[] { cellGuild.joinlv });
				bool applied = ApplyExist (cellGuild.guildid);
				Util.Text<string> (cell.Find ("btn1/Label"), cellGuild.autojoin != 1 ? StrUtil.GetText ("str_10074") : StrUtil.GetText ("str_10073"));
				Util.SetActiveSafe (cell.Find ("btn1"), !applied);
				Util.SetActiveSafe (cell.Find ("btn2"), applied);
				Util.OnClick (cell.Find ("btn2").gameObject, o => {
					CommandDataObjects.OneGuild target = guilds [int.Parse (o.transform.parent.name)].Value;
					Util.Alert (StrUtil.GetText ("str_10243", new object[] { target.name }), true, () => {
						StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildApplycancel, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
							.addPostValue<int> ("guildid", target.guildid)
							.send<CommandDataObjects.GuildApplycancelResponce> ((code, obj) => {
								if (code == 0) {
									RemoveApply (target.guildid);
									o.SetActive (false);
									Util.SetActiveSafe (o.transform.parent.Find ("btn1"), true);
								}
							}, null));
					}, null, string.Empty, false);
				}, true);
				// Joining: a player level below the guild's join level gets a tip, an autojoin
				// guild is joined at once, and otherwise an application is sent.
				Util.OnClick (cell.Find ("btn1").gameObject, o => {
					CommandDataObjects.OneGuild target = guilds [int.Parse (o.transform.parent.name)].Value;
					if (PlayerData.Instance.level < target.joinlv) {
						Util.Tip (StrUtil.GetText ("str_10247", new object[] { target.name, target.joinlv, PlayerData.Instance.level }), null);
					} else if (target.autojoin == 1) {
						JoinGuild (target);
					} else {
						StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildApply, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
							.addPostValue<string> ("guildid", target.guildid.ToString ())
							.addPostValue<string> ("applyword", "apply")
							.send<CommandDataObjects.GuildApplyResponce> ((code, obj) => {
								// Only a positive application id counts as applied; the local list
								// is updated and the buttons are swapped.
								if (code == 0 && obj.applyid > 0) {
									AddApply (target.guildid);
									o.SetActive (false);
									Util.SetActiveSafe (o.transform.parent.Find ("btn2"), true);
									Util.Tip (StrUtil.GetText ("str_10076"), null);
								}
							}, null));
					}
				}, true);
			}
			cell.gameObject.SetActive (visible);
		};
		wrap.UpdateAllItem ();
		wrap.ResetPosition ();
		// Quick join picks the first guild in sorted order that was not applied to, joins
		// automatically, has room and accepts the player's level.
		Util.OnClick (curPanel.Find ("Bottom/btn_1").gameObject, go => {
			List<KeyValuePair<int, CommandDataObjects.OneGuild>> candidates = guilds.FindAll (o => o.Key == 0 && o.Value.autojoin == 1 && o.Value.membernum < o.Value.maxnum && PlayerData.Instance.level >= o.Value.joinlv);
			if (candidates.Count == 0) {
				Util.Tip ("str_10244", null);
			} else {
				JoinGuild (candidates [0].Value);
			}
		}, true);
	}

	/// <summary>
	/// Opens the mail popup for one member, or for every member when to is null, which sends member
	/// id 0. The text limit comes from guild info, and the popup closes right after the send
	/// request starts, whatever the result.
	/// </summary>
	public void SendMail (CommandDataObjects.Member to)
	{
		if (guild_info == null) {
			return;
		}
		Transform panel = curPanel.Find ("PopopPanel_5");
		if (panel == null) {
			return;
		}
		Util.SetActiveSafe (panel, true);
		bool isSingleMail = to != null;
		Util.Text<string> (panel.Find ("Label_2"), !isSingleMail ? StrUtil.GetText ("所有") : to.playername);
		UIInput content = Util.GetComponetSafe<UIInput> (panel.Find ("Scroll View/Input"));
		Util.InputLimitBase (content, true);
		content.value = string.Empty;
		content.characterLimit = guild_info.guild_mail_content_length_limit;
		Util.OnClick (panel.Find ("btnBack"), o => {
			Util.SetActiveSafe (panel, false);
		}, false);
		Util.OnClick (panel.Find ("black"), o => {
			Util.SetActiveSafe (panel, false);
		}, false);
		Util.OnClick (panel.Find ("btn_2"), o => {
			if (content.value.Length == 0) {
				return;
			}
			StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildSendmail, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
				.addPostValue<int> ("memberid", !isSingleMail ? 0 : to.memberid)
				.addPostValue<string> ("title", StrUtil.GetText ("str_10492"))
				.addPostValue<string> ("content", content.value)
				.send<CommandDataObjects.GuildSendmailResponce> ((code, obj) => {
					if (code == 0) {
						Util.Tip ("已发送", null);
					}
				}, null));
			Util.SetActiveSafe (panel, false);
		}, false);
	}

	/// <summary>
	/// Fetches the player's PVP formation and then the chosen member's formation, one after the
	/// other. A battle starts only if both sides yield at least one hero, and the main scene loads
	/// when it ends.
	/// </summary>
	private IEnumerator OnReadyPVP (CommandDataObjects.Member enemy)
	{
		List<HeroCard> leftHeros = new List<HeroCard> ();
		List<HeroCard> rightHeros = new List<HeroCard> ();
		yield return new WaitForSeconds (0f);
		yield return StartCoroutine (ServerCommand.create (CommandDataObjects.Command.PvpOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.send<CommandDataObjects.PvpOpenResponce> ((code, obj) => {
				if (code != 0) {
					return;
				}
				foreach (CommandDataObjects.HeroOneResponce hero in obj.formation) {
					CommandDataObjects.HeroOneResponce current = hero;
					// Only formation heroes that also exist in the player's own cards are used,
					// and they keep that card's playerCards.
					HeroCard origin = PlayerData.Instance.originCards.Find (o => o.hero.heroid == current.heroid);
					if (origin != null) {
						HeroCard card = new HeroCard (current, (List<CommandDataObjects.HeroOneResponce>)null);
						card.reloadData ();
						card.playerCards = origin.playerCards;
						leftHeros.Add (card);
					}
				}
			}, null));
		yield return StartCoroutine (ServerCommand.create (CommandDataObjects.Command.GuildMemberfight, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.addPostValue<int> ("memberid", enemy.memberid)
			.send<CommandDataObjects.GuildMemberfightResponce> ((code, obj) => {
				if (code != 0) {
					return;
				}
				foreach (CommandDataObjects.HeroOneResponce hero in obj.formation) {
					// Opponent cards take their bond heroes from the member-fight response.
					HeroCard card = new HeroCard (hero, obj.bond_heros);
					card.reloadData ();
					card.playerCards = obj.bond_heros;
					rightHeros.Add (card);
				}
			}, null));
		if (rightHeros.Count > 0 && leftHeros.Count > 0) {
			HelixSingleton<SceneMgr>.Instance.Save ();
			PVPPanel.PVP_ENEMY_NAME = enemy.playername;
			PVPPanel.PVP_ENEMY_LV = StrUtil.GetText ("str_10468", new object[] { enemy.lv });
			BattleSceneController.createBattle (leftHeros, rightHeros, 0, null, null, string.Empty, BattleType.PVP, PVPManager.Instance.rollMap, (bool win, string result) => {
				DG.Tweening.DOTween.Clear (true);
				BattleSceneController.instance = null;
				SceneMgr.LoadLevel ("Main", false);
			}, 0, PVPManager.Instance.levelInf.count_down);
		}
	}
}
