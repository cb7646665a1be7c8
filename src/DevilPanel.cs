/*
 * Drives the panel for a timed boss event. On each enable it reports any pending battle result and
 * loads the event state and the ranking from the server. It then fills a left half with boss info,
 * countdown and bonus list, and a right half with the player's team, the champion, and the rank,
 * formation and fight buttons. openInf and rankInf are set only by server callbacks and read by
 * most other methods, so the order of steps in OnOpen matters: OnBonus, OnLeft and OnRight all
 * return early while openInf is null. Popup dialogs are prefabs created on first access and found
 * by name afterwards. Update drives the countdown once per second, and an Invoke reloads the panel
 * when the fight window closes.
 */
using CommandDataObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;
using Use = CommandDataObjects.Command;

public class DevilPanel : MonoBehaviour
{
	/// <summary>
	/// Event state from the DemonOpen request; stays null if that request fails, which disables
	/// most of the panel.
	/// </summary>
	private CommandDataObjects.DemonOpenResponce openInf;
	/// <summary>
	/// Ranking from the DemonRank request; null blocks the rank dialog and the award dialog.
	/// </summary>
	private CommandDataObjects.DemonRankResponce rankInf;
	/// <summary>
	/// Team stored in slot 100, loaded in OnRight and replaced after a successful save.
	/// </summary>
	private Team team;
	/// <summary>
	/// Looked up by name on every access, so either half may be null when the child is absent.
	/// </summary>
	UnityEngine.Transform Left { get { return transform.Find("Left"); } }
	UnityEngine.Transform Right { get { return transform.Find("Right"); } }

	void Start()
	{
	}

	/// <summary>
	/// Each await finishes before the next step runs. The result is sent first so the later state
	/// and ranking requests include it, and the bonus data is reloaded before OnLeft so the
	/// addition list is current.
	/// </summary>
	IEnumerator OnOpen()
	{
		Util.SetActiveSafe(this.Left, false);
		Util.SetActiveSafe(this.Right, false);

		// OnResult returns null when no result is pending, and yielding null only waits one frame.
		yield return OnResult();

		yield return StartCoroutine(ServerCommand.create(Use.DemonOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<CommandDataObjects.DemonOpenResponce>((code, obj) =>
		{
			if (code != (int)ServerCommand.ResultType.OK) return;
			this.openInf = obj;
		}));

		yield return GetRank();

		OnBonus();

		OnLeft();
		OnRight();

		// Waits one more frame before the coroutine ends.
		yield return 0;
	}

	/// <summary>
	/// Returns the running coroutine so OnOpen can wait on it; rankInf is left unchanged on a
	/// non-OK code.
	/// </summary>
	UnityEngine.Coroutine GetRank()
	{
		return StartCoroutine(ServerCommand.create(Use.DemonRank, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<CommandDataObjects.DemonRankResponce>((code, obj) =>
		{
			if (code != (int)ServerCommand.ResultType.OK) return;
			this.rankInf = obj;
		}));
	}

	/// <summary>
	/// Fills the award popup: the player's own reward in the header and the full reward table in a
	/// scrolling list. It needs both server responses and the loaded reward table.
	/// </summary>
	void OnAward()
	{
		if (this.openInf == null) return;
		if (this.rankInf == null) return;

		var x = Data.WorldBossRankReward.create(0);
		if (Data.WorldBossRankReward.items == null) return;

		var ws = dlgAward.GetComponentInChildren<MyWrapContent>();
		if (ws == null) return;

		List<KeyValuePair<int, Data.WorldBossRankReward>> rewards = null;
		rewards = Data.WorldBossRankReward.items.ToList();
		Util.SetActiveSafe(dlgAward, true);

		int myrank = this.MyRank();
		Util.Text(dlgAward.Find("Reward/rank"), myrank > 0 ? myrank.ToString() : "---");

		// Builds up to four reward triples and shows one per child slot. Slots past the list are
		// hidden, and extra rewards beyond the slot count are not shown.
		Action<UnityEngine.Transform, Data.WorldBossRankReward> showAward = (t, award) =>
		{
			var list = new List<List<int>>();

			if (award.gold > 0)
			{
				list.Add(new List<int> { 201, 1, award.gold });
			}
			if (award.diamond > 0)
			{
				list.Add(new List<int> { 201, 2, award.diamond });
			}
			if (award.guild_coin > 0)
			{
				list.Add(new List<int> { 201, 4, award.guild_coin });
			}

			if (award.reward != null)
			{
				// Only the first entry of the reward map is shown, and only when its value holds
				// exactly two ints; these are reordered to {value[0], key, value[1]}.
				var rs = award.reward.ToList();
				if (rs != null && rs.Count > 0)
				{
					var first = rs[0];
					List<int> r = first.Value;
					if (r.Count == 2)
					{
						list.Add(new List<int> { r[0], rs[0].Key, r[1] });
					}
				}
			}

			for (var i = 0; i < t.childCount; i++)
			{
				var v = t.GetChild(i);
				var y = i >= list.Count ? null : list[i];
				if (y != null)
				{
					Util.updateAwardBox(v, y, string.Empty, true);
				}
				Util.SetActiveSafe(v, y != null);
			}
		};

		// A row matches when the rank lies between its max field and its min field, inclusive. For
		// example, max 4 and min 10 match rank 7. Rank 0 means there is no record, and it matches
		// only a row with max at most 0. The first match is shown.
		List<KeyValuePair<int, Data.WorldBossRankReward>> findList = rewards.FindAll(one => myrank >= one.Value.max && myrank <= one.Value.min);
		Util.SetActiveSafe(dlgAward.Find("Reward/label_noAward"), findList.Count == 0);
		Util.SetActiveSafe(dlgAward.Find("Reward/items"), findList.Count > 0);
		if (findList.Count > 0)
		{
			showAward(dlgAward.Find("Reward/items"), findList[0].Value);
		}

		ws.ResetIndex(rewards.Count, true);
		// The list item index arrives as r and is used negated; rows outside 0..Count-1 are
		// hidden.
		ws.onInitializeItem = (goo, i, r) =>
		{
			Data.WorldBossRankReward one = null;
			if (-r < rewards.Count && -r >= 0)
			{
				one = rewards[-r].Value;
			}

			UnityEngine.Transform trans = goo.transform;
			if (trans == null) { return; }

			Util.SetActiveSafe(trans, one != null);
			if (one != null)
			{
				Util.SetActiveSafe(trans.Find("rankSp"), one.max == one.min);
				Util.SetActiveSafe(trans.Find("n"), one.max != one.min);

				Util.SpriteName(trans.Find("rankSp"), rank2Sp(one.lv));
				Util.Text(trans.Find("n"), string.Format("{0}\n|\n{1}", one.max, one.min));

				showAward(trans.Find("items"), one);
			}
		};
		ws.UpdateAllItem();
	}

	/// <summary>
	/// Builds the map key "mapid_typeid" and the stage key "mapid_typeid_stageid" (mapid 3, typeid
	/// 1, stageid 5 give "3_1" and "3_1_5"). If both table rows exist, it reloads the bonus data
	/// for that stage.
	/// </summary>
	void OnBonus()
	{
		if (this.openInf == null) return;

		var map_id = this.openInf.demon.mapid;
		var kind_id = this.openInf.demon.typeid;
		var stage_id = this.openInf.demon.stageid;

		var demonMap = Data.TuituMapinfo.create(string.Format("{0}_{1}", map_id, kind_id));
		if (demonMap == null) return;
		var demonStage = Data.TuituStageinfo.create(string.Format("{0}_{1}_{2}", map_id, kind_id, stage_id));
		if (demonStage == null) return;

		HelixSingleton<DevilData>.Instance.ReloadData(demonStage);
	}

	/// <summary>
	/// A negative result in DevilData means nothing is pending. Otherwise this sends the battle
	/// report and the serialized left-side score list, then shows the result popups.
	/// </summary>
	Coroutine OnResult()
	{
		if (HelixSingleton<DevilData>.Instance.result < 0) return null;

		// 获取战报
		var myScoreList = HelixSingleton<ScoreMgr>.Instance.Left;
		var sData = JsonConvert.SerializeObject(myScoreList);

		UnityEngine.Debug.Log(sData);

		return StartCoroutine(ServerCommand.create(Use.DemonResult, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
		.addPostValue("report", HelixSingleton<DevilData>.Instance.report)
		.addPostValue("score", sData)
		.addPostValue("data_version", PlayerData.Instance.dataVersion)
		.send<CommandDataObjects.DemonResultResponce>((code, obj) =>
		{
			if (code != (int)ServerCommand.ResultType.OK) return;
			// Cleared only on success, so a failed send is tried again on the next open.
			HelixSingleton<DevilData>.Instance.result = -1;

			Action showScore = () =>
			{
				var ws = dlgResult.GetComponentInChildren<MyWrapContent>();
				if (ws == null) return;

				var scores = obj.accumulate;
				// Shows "200%" when the boss was killed, otherwise "0%".
				Util.Text(dlgResult.Find("info_2/percentage"), obj.kill > 0 ? "200%" : "0%");
				Util.Text(dlgResult.Find("info_3/point"), obj.score);
				ws.ResetIndex(scores.Count, true);
				ws.onInitializeItem = (goo, i, r) =>
				{
					// The score list is indexed with -r, the same way as the other wrap lists;
					// out-of-range rows are hidden.
					CommandDataObjects.AccumulateOne score_server = -r >= scores.Count || -r < 0 ? null : scores[-r];
					UnityEngine.Transform trans = goo.transform;
					int index = -r;
					if (trans == null) { return; }

					Util.SetActiveSafe(trans, score_server != null);
					if (score_server != null)
					{
						// Matches each server score to the local battle entry by card id to get
						// the card name.
						var battle = myScoreList.Find(one => one.inf.baseCard.card_id == score_server.card_key);

						Util.Text(trans.Find("name"), StrUtil.GetText(battle.inf.cardName) + (battle.teamBase ? "" : "(" + StrUtil.GetText("羁绊") + ")"));
						Util.Text(trans.Find("point"), score_server.base_score);
						Util.Text(trans.Find("percentage"), "+" + score_server.accumulate + "%");
						// The final score is base × (100 + accumulate) / 100, truncated. For
						// example, base 30 with +20 gives 36. A positive base that truncates to 0
						// is shown as 1.
						var lastscore = (int)(score_server.base_score * (100 + score_server.accumulate) / 100f);
						if (lastscore == 0 && score_server.base_score > 0) lastscore = 1;
						Util.Text(trans.Find("LastPoint"), lastscore + "");
					}
				};
				ws.UpdateAllItem();

				Util.SetActiveSafe(dlgResult, true);
			};

			// With a gold reward, the loot panel is shown first and the score dialog opens only
			// after its background is clicked.
			if (obj.reward == 2 && obj.gold > 0)
			{
				Util.SetActiveSafe(dlgLootResult, true);
				Util.ShowResultPanel(this.dlgLootResult.gameObject, obj.gold, 0, 0, Util.AwardList(0, obj.herolist, obj.eqplist, obj.itemlist));

				Util.OnClick(this.dlgLootResult.Find("black"), o =>
				{
					Util.SetActiveSafe(dlgLootResult, false);
					showScore();
				});
			}
			else
			{
				showScore();
			}
		}));
	}

	void OnEnable()
	{
		StartCoroutine(OnOpen());
	}

	/// <summary>
	/// Cache of per-player detail responses, filled by SetRankBase.
	/// </summary>
	System.Collections.Generic.Dictionary<int, CommandDataObjects.DemonRankbaseResponce> ranks = new System.Collections.Generic.Dictionary<int, CommandDataObjects.DemonRankbaseResponce>();
	/// <summary>
	/// Creates the formation child from its prefab on first access, so the first read (in Awake)
	/// instantiates it.
	/// </summary>
	FormationPanel formation
	{
		get
		{
			var f = transform.Find("UI_Formation");
			if (f == null)
			{
				var flag = NGUITools.AddChild(this.gameObject, ResLoader.Load("c/UI_Formation") as GameObject);
				flag.name = "UI_Formation";
				f = flag.transform;
			}
			return f.GetComponent<FormationPanel>();
		}
	}

	/// <summary>
	/// The popups below all follow the same pattern: find the child by name, otherwise instantiate
	/// the prefab and rename it to that name. The click handler is attached only at creation, so it
	/// is added once.
	/// </summary>
	UnityEngine.Transform dlgRank
	{
		get
		{
			var t = transform.Find("PopupRank");
			if (t == null)
			{
				var flag = NGUITools.AddChild(this.gameObject, ResLoader.Load("UI/Devil/PopupRank") as GameObject);
				flag.name = "PopupRank";
				t = flag.transform;
				Util.OnClick(t.Find("black"), o => { Util.SetActiveSafe(t, false); });
			}
			return t;
		}
	}
	UnityEngine.Transform dlgRankOne
	{
		get
		{
			var t = transform.Find("PopupTeam");
			if (t == null)
			{
				var flag = NGUITools.AddChild(this.gameObject, ResLoader.Load("UI/Devil/PopupTeam") as GameObject);
				flag.name = "PopupTeam";
				t = flag.transform;
				Util.OnClick(t.Find("black"), o => { Util.SetActiveSafe(t, false); });
			}
			return t;
		}
	}

	UnityEngine.Transform dlgResult
	{
		get
		{
			var t = transform.Find("PopupClear");
			if (t == null)
			{
				var flag = NGUITools.AddChild(this.gameObject, ResLoader.Load("UI/Devil/PopupClear") as GameObject);
				flag.name = "PopupClear";
				t = flag.transform;
				// Closing the result dialog also clears the pending result.
				Util.OnClick(t.Find("black"), o => { Util.SetActiveSafe(t, false); HelixSingleton<DevilData>.Instance.result = -1; });
			}
			return t;
		}
	}
	/// <summary>
	/// No close handler is attached here; OnResult attaches one each time the loot panel is shown.
	/// </summary>
	UnityEngine.Transform dlgLootResult
	{
		get
		{
			var t = transform.Find("BattleRewardPanel");
			if (t == null)
			{
				var flag = NGUITools.AddChild(this.gameObject, ResLoader.Load("UI/BattleRewardPanel") as GameObject);
				flag.name = "BattleRewardPanel";
				t = flag.transform;
			}
			return t;
		}
	}

	UnityEngine.Transform dlgAward
	{
		get
		{
			var t = transform.Find("PopupEvent");
			if (t == null)
			{
				var flag = NGUITools.AddChild(this.gameObject, ResLoader.Load("UI/Devil/PopupEvent") as GameObject);
				flag.name = "PopupEvent";
				t = flag.transform;
				Util.OnClick(t.Find("black"), o => { Util.SetActiveSafe(t, false); });
			}
			return t;
		}
	}

	UnityEngine.Transform dlgAddition
	{
		get
		{
			var t = transform.Find("PopupAddition");
			if (t == null)
			{
				var flag = NGUITools.AddChild(this.gameObject, ResLoader.Load("UI/Devil/PopupAddition") as GameObject);
				flag.name = "PopupAddition";
				t = flag.transform;
				Util.OnClick(t.Find("black"), o => { Util.SetActiveSafe(t, false); });
			}
			return t;
		}
	}

	/// <summary>
	/// Dereferences openInf, so callers check it for null first.
	/// </summary>
	bool hasChampion { get { return this.openInf.champion != null && !string.IsNullOrEmpty(this.openInf.champion.playername); } }

	/// <summary>
	/// Joins the team's hero ids with underscores, e.g. 12, 7, 30 become "12_7_30". It saves them
	/// to slot 100 on the server and, on success, locally.
	/// </summary>
	void saveFormation()
	{
		string heroids = "";
		var teamTo = new List<int>();
		if (team.members.Count > 0)
		{
			team.members.ForEach(card =>
			{
				heroids += card.hero.heroid + "_";
				teamTo.Add(card.hero.heroid);
			});
			// Removes the trailing underscore left by the loop.
			heroids = heroids.Substring(0, heroids.Length - 1);
		}

		// An empty team sends no request.
		if (heroids.Length == 0) return;

		StartCoroutine(ServerCommand.create(Use.FormationSave,
		ServerCommand.URLType.Game,
		ServerCommand.SendType.Get
		).addPostValue("heroids", heroids).addPostValue("sn", "100")
		.send<CommandDataObjects.FormationSaveResponce>((code, obj) =>
		{
			if (code == (int)ServerCommand.ResultType.OK)
			{
				team = new Team(0, teamTo, false);
				PlayerData.Instance.SaveTeam(100, teamTo);
				EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
			}
		}));
	}

	/// <summary>
	/// Adding or removing a member refreshes the team icons; saving triggers saveFormation.
	/// </summary>
	void Awake()
	{
		formation.addMember += card => { OnTeam(); };
		formation.removeMember += card => { OnTeam(); };
		formation.saveMember += () => { saveFormation(); };
		formation.startEnd += (bool bvisable) =>
		{
		};
	}

	float _t = 0;
	/// <summary>
	/// Accumulates real time and refreshes the countdown once per second. The leftover fraction is
	/// dropped on reset.
	/// </summary>
	void Update()
	{
		_t += RealTime.deltaTime;
		if (_t >= 1)
		{
			_t = 0;
			OnClock();
		}
	}

	/// <summary>
	/// Without the flag, this fills the Right/team slots from the player's team. With it, it fills
	/// the champion name, score and formation from openInf. Slots beyond the member count are
	/// hidden.
	/// </summary>
	void OnTeam(bool champion = false)
	{
		if (team == null) return;
		if (Right == null) return;
		if (this.openInf == null) return;

		if (!champion)
		{
			var t = Right.Find("team");
			for (var i = 0; i < t.childCount; i++)
			{
				var n = t.GetChild(i);
				Util.SetActiveSafe(n, false);

				var visable = i < team.members.Count;
				Util.SetActiveSafe(n, visable);
				if (visable)
				{
					var c = team.members[i];
					Util.Head(n, c);
				}
			}
		}
		else
		{
			var t = Right.Find("champion");

			// With no champion, the no-team label shows and the champion block is hidden.
			Util.SetActiveSafe(Right.Find("noTeamInfo"), !hasChampion);

			Util.Text(Right.Find("name"), hasChampion ? this.openInf.champion.playername : string.Empty);
			Util.Text(Right.Find("lv"), hasChampion ? ( StrUtil.GetText("总积分：") + this.openInf.champion.dps.ToString()) : string.Empty);

			if (!hasChampion)
			{
				UnityEngine.Debug.Log("暂无小明数据");
			}
			else
			for (var i = 0; i < t.childCount; i++)
			{
				var n = t.GetChild(i);
				Util.SetActiveSafe(n, false);

				var visable = i < openInf.champion.max_formation.Count;
				Util.SetActiveSafe(n, visable);
				if (visable)
				{
					var c = openInf.champion.max_formation[i];
					Util.Head(n, c.card_key, c.lv, c.star);
				}
			}
			Util.SetActiveSafe(t, hasChampion);

		}
	}

	/// <summary>
	/// Ranks 1 to 3 map to sprite names; any other rank gives an empty name.
	/// </summary>
	string rank2Sp(int rank)
	{
		switch (rank)
		{
			case 1: return "1st";
			case 2: return "2nd";
			case 3: return "3rd";
		}
		return string.Empty;
	}

	/// <summary>
	/// last is the number of seconds until one hour after start_time. A kill or a negative last
	/// ends the countdown; otherwise it counts down to the start, or to the window's end once the
	/// window has begun.
	/// </summary>
	void OnClock()
	{
		if (this.openInf == null) return;
		if (this.openInf.demon.start_time == 0) return;
		var last = this.openInf.demon.start_time + 3600 - TimeManager.Instance.NowIntServer;
		var time = TimeManager.Timestamp2DateTime(this.openInf.demon.start_time);

		var left = "";
		var right = "";
		// 死了或者时间到
		var isKill = this.openInf.demon.left_blood == "0";
		if (isKill || last < 0)
		{
			// On a kill the time label shows the remaining window, but it is hidden when last is
			// negative.
			var ts = new TimeSpan(0, 0, 0, last);
			left = isKill ? StrUtil.GetText("str_10624") : "";
			right = isKill ? string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) : "";
		}
		else
		{
			// last above 3600 means the start time is still ahead, so the countdown targets
			// start_time instead. For start 1000 and now 500, it shows 00:08:20.
			var near = last <= 3600;
			var ts = new TimeSpan(0, 0, 0, near ? last : this.openInf.demon.start_time - TimeManager.Instance.NowIntServer);

			left = StrUtil.GetText(near ? "逃逸于" : "str_10622");
			// Only the Hours component is formatted, so whole days are not shown.
			right = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
		}
		Util.Text(Left.Find("Time/Sprite/Label"), left);
		Util.Text(Left.Find("Time"), right);
		Util.SetActiveSafe(Left.Find("Time"), last >= 0);
	}

	/// <summary>
	/// 0 = not available (no data, no start time, expired, or not yet started), 1 = fight window
	/// open, 2 = boss killed. A kill is checked before time. For example, start 1000 and now 1500
	/// give last 2600, so the status is 1.
	/// </summary>
	int demonStatus
	{
		get
		{
			if (this.openInf == null) return 0;
			if (this.openInf.demon.start_time == 0) return 0;

			if (this.openInf.demon.left_blood == "0") return 2;

			var last = this.openInf.demon.start_time + 3600 - TimeManager.Instance.NowIntServer;
			if (last < 0) return 0;

			return last > 3600 ? 0 : 1;
		}
	}

	void OnRight()
	{
		if (this.Right == null) return;
		if (this.openInf == null) return;

		Util.SetActiveSafe(this.Right, true);

		// Loaded before both OnTeam calls, which return early on a null team.
		team = PlayerData.Instance.GetTeam(100);

		OnTeam(true);
		OnTeam();

		// The rank button needs rankInf. It shows the empty label when the list is empty and gives
		// each row its rank as position + 1.
		Util.OnClick(Right.Find("btn_1"), go =>
		{
			if (this.rankInf == null) return;
			UnityEngine.Debug.Log("rank");
			Util.SetActiveSafe(this.dlgRank, true);
			Util.OnClick(this.dlgRank.Find("i_btn"), o =>
			{
				OnAward();
			});

			var ws = dlgRank.GetComponentInChildren<MyWrapContent>();
			if (ws != null)
			{
				Util.SetActiveSafe(dlgRank.Find("ex"), this.rankInf.rank_list.Count <= 0);
				ws.gameObject.SetActive(this.rankInf.rank_list.Count > 0);

				ws.ResetIndex(this.rankInf.rank_list.Count, true);
				ws.onInitializeItem = (goo, i, r) =>
				{
					CommandDataObjects.DemonPlayerInfo rankone = null;
					if (-r < this.rankInf.rank_list.Count && -r >= 0)
					{
						rankone = this.rankInf.rank_list[-r];
					}

					UnityEngine.Transform trans = goo.transform;
					int index = -r;
					if (trans == null) { return; }

					Util.SetActiveSafe(trans, rankone != null);
					if (rankone != null)
					{

						var rank = index + 1;
						Util.Text(trans.Find("name"), rankone.playername);
						Util.Text(trans.Find("lv"), StrUtil.GetText("str_10468", rankone.lv));
						Util.Text(trans.Find("damage"), rankone.dps);

						Util.Text(trans.Find("rank_n"), rank);
						Util.SpriteName(trans.Find("rank"), rank2Sp(rank));
						// The top three show a medal sprite; other ranks show the number.
						Util.SetActiveSafe(trans.Find("rank"), rank <= 3);
						Util.SetActiveSafe(trans.Find("rank_n"), rank > 3);

						Util.OnClick(trans, oo =>
						{

							// Runs on ServerSender so the request continues if this panel is
							// disabled. The GoExist check guards the callback before it touches
							// the panel.
							ServerSender.Instance.StartCoroutine(ServerCommand.create(Use.DemonRankbase, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
							.addPostValue("baseid", rankone.playerid).send<CommandDataObjects.DemonRankbaseResponce>((code, obj) =>
							{
								if (code != (int)ServerCommand.ResultType.OK) return;
								if (!Util.GoExist(this)) return;
								this.SetRankBase(rankone.playerid, obj);
								this.OnRankOne(obj);
							}));

						});
					}

				};
				ws.UpdateAllItem();
			}
		}, false);

		Util.OnClick(Right.Find("btn_2"), go =>
		{
			UnityEngine.Debug.Log("formation");
			formation.setTeam(team, false, null, false);
			formation.gameObject.SetActive(true);
		}, false);

		// The fight is allowed only with a non-empty team and status 1. Duplicate hero ids are
		// sent once, joined with underscores.
		Util.OnClick(Right.Find("btn_3"), go =>
		{
			UnityEngine.Debug.Log("fight");
			var Y = true;
			if (team == null) Y = false;
			if (team != null && team.members.Count <= 0) Y = false;

			if (!Y) { Util.Tip(StrUtil.GetText("str_10183")); return; }

			var status = this.demonStatus;
			if (status == 0) { Util.Tip(StrUtil.GetText("str_10625")); return; }
			if (status == 2) { Util.Tip(StrUtil.GetText("str_10626")); return; }

			List<string> ids = new List<string>();
			team.members.ForEach(o =>
			{
				var heroid = o.hero.heroid.ToString();
				if (!ids.Exists(oo => oo == heroid))
					ids.Add(heroid);
			});

			StartCoroutine(ServerCommand.create(Use.DemonBattle, ServerCommand.URLType.Game, ServerCommand.SendType.Get).addPostValue("heroids", string.Join("_", ids.ToArray())).send<CommandDataObjects.DemonBattleResponce>((code, obj) =>
			{
				if (code != (int)ServerCommand.ResultType.OK) return;

				if (openInf == null) return;
				var curStage = Data.TuituStageinfo.create(string.Format("{0}_{1}_{2}", this.openInf.demon.mapid, this.openInf.demon.typeid, this.openInf.demon.stageid));
				if (curStage == null) return;

				// The scene state is saved unless a guide is running.
				if (!GuideManager.Instance.guideing)
				{
					HelixSingleton<SceneMgr>.Instance.Save();
				}

				StageInfo tstageInfo = new StageInfo(curStage);
				PlayerData.Instance.currentStage = tstageInfo;

				BattleSceneController.demon = obj.demon;
				BattleSceneController.createBattle(tstageInfo, null, 0,
				BattleType.WorldBoss, (win, _report) =>
				{
					if (BattleSceneController.Instance != null) BattleSceneController.Instance.BattleEnd(win);
				},
				null, 0, string.Empty, null, null);
			}));
		}, false);

	}

	/// <summary>
	/// Fills the player detail popup: the avatar in slot "0" with its type icon hidden, and
	/// formation cards in slots "1" to "4" in order. Slots past the formation size are hidden.
	/// </summary>
	void OnRankOne(CommandDataObjects.DemonRankbaseResponce inf)
	{
		if (dlgRankOne == null) return;
		if (inf == null) return;

		Util.SetActiveSafe(dlgRankOne, true);
		Util.Text(dlgRankOne.Find("name"), inf.base_info.playername);
		Util.Text(dlgRankOne.Find("damage_1"), inf.base_info.dps);
		Util.Text(dlgRankOne.Find("damage_2"), inf.base_info.max_dps);

		Util.DoSkin(dlgRankOne.Find("0/icon"), inf.base_info.iconid, SkinType.Head);
		Util.SetActiveSafe(dlgRankOne.Find("0/type"), false);
		for (int i = 1; i <= 4; i++)
		{
			var t = dlgRankOne.Find(i.ToString());
			var one = i > inf.base_info.max_formation.Count ? null : inf.base_info.max_formation[i - 1];
			Util.SetActiveSafe(t, one != null);
			if (one != null)
			{
				Util.Head(t, one.card_key, one.lv, one.star);
			}
		}

	}


	/// <summary>
	/// Reloads the whole panel and drops any other pending scheduled reload.
	/// </summary>
	void reopen()
	{
		StartCoroutine(OnOpen());
		CancelInvoke("reopen");
	}


	/// <summary>
	/// Fills the boss info. If the window is open or the boss is killed, it also schedules a reload
	/// for when the hour ends. The earlier schedule is cancelled first so repeated opens keep only
	/// one.
	/// </summary>
	void OnLeft()
	{
		if (this.Left == null) return;
		if (this.openInf == null) return;

		Util.SetActiveSafe(this.Left, true);

		var map_id = this.openInf.demon.mapid;
		var kind_id = this.openInf.demon.typeid;
		var stage_id = this.openInf.demon.stageid;

		var demonMap = Data.TuituMapinfo.create(string.Format("{0}_{1}", map_id, kind_id));
		if (demonMap == null) return;
		var demonStage = Data.TuituStageinfo.create(string.Format("{0}_{1}_{2}", map_id, kind_id, stage_id));
		if (demonStage == null) return;

		if (this.demonStatus > 0)
		{
			var last = this.openInf.demon.start_time + 3600 - TimeManager.Instance.NowIntServer;

			this.CancelInvoke("reopen");
			if (last > 0) this.Invoke("reopen", last * 1f);
		}

		// The kill badge shows only when the remaining blood string is "0".
		Util.SetActiveSafe(Left.Find("Texture_jisha"), this.openInf.demon.left_blood == "0");


		Util.Text(Left.Find("Lv"), StrUtil.GetText("str_10468", stage_id));
		Util.Text(Left.Find("Title"), StrUtil.GetText(demonMap.map_name));
		Util.Text(Left.Find("ContentLabel"), StrUtil.GetText(demonMap.map_desc));
		Util.DoTexture(Left.Find("Texture"), "battle/raidboss/" + demonMap.map_pic);

		// The info button lists the bonus entries loaded by OnBonus. Each factor is multiplied by
		// 100 before formatting, and a "%" is appended.
		Util.OnClick(Left.Find("i_btn"), go =>
		{
			Util.SetActiveSafe(dlgAddition, true);

			var bonuses = HelixSingleton<DevilData>.Instance.all;

			var ws = dlgAddition.GetComponentInChildren<MyWrapContent>();
			if (ws != null)
			{
				ws.gameObject.SetActive(bonuses.Count > 0);

				ws.ResetIndex(bonuses.Count, true);
				ws.onInitializeItem = (goo, i, r) =>
				{
					DevilBonusOne one = null;
					if (-r < bonuses.Count && -r >= 0)
					{
						one = bonuses[-r];
					}

					UnityEngine.Transform trans = goo.transform;
					int index = -r;
					if (trans == null) { return; }

					Util.SetActiveSafe(trans, one != null);
					if (one != null)
					{
						Util.Head(trans.Find("1"), one.card_key);
						Util.Text(trans.Find("name"), StrUtil.GetText(one.card_name));
						Util.Text(trans.Find("additon"), StrUtil.GetText(one.desc, one.factor_base * 100f, one.factor_star * 100f) + "%");
					}
				};
				ws.UpdateAllItem();
			}

		});
	}

	/// <summary>
	/// The first response stored for a player is kept; later ones are ignored.
	/// </summary>
	void SetRankBase(int playerid, CommandDataObjects.DemonRankbaseResponce inf)
	{
		if (ranks == null) ranks = new Dictionary<int, CommandDataObjects.DemonRankbaseResponce>();
		if (ranks.ContainsKey(playerid)) return;
		ranks.Add(playerid, inf);
	}

	/// <summary>
	/// Returns the cached response, or null if the player has not been fetched.
	/// </summary>
	CommandDataObjects.DemonRankbaseResponce GetRankBase(int playerid)
	{
		if (ranks == null) ranks = new Dictionary<int, CommandDataObjects.DemonRankbaseResponce>();
		if (ranks.ContainsKey(playerid)) return ranks[playerid];

		return null;
	}

	/// <summary>
	/// Returns 0 when either response or the player's record is missing; OnAward shows "---" for 0.
	/// </summary>
	int MyRank()
	{
		if (this.openInf == null) return 0;
		if (this.rankInf == null) return 0;
		if (this.rankInf.record == null) return 0;

		return this.rankInf.record.rank;
	}

	void test()
	{
	}

}
