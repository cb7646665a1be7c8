/*
 * Runs a quiz activity panel. Show reads the activity's task status to pick a starting state, and
 * each real state change rebuilds the main panel and requests ranks. A timer that fires once per
 * second refreshes the countdowns and switches between answer and cantAnswer from the day-cycle
 * time left. The answer button asks the server to start and loads the returned question IDs, then
 * steps through them in a popup. After the last question it posts the result, adds rewards to
 * player data, shows an award popup and fetches ranks again. Activity refresh is paused from a
 * successful start until the result reply arrives or the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CommandDataObjects;
using QA = QuestionAnswer;

public class HldPatternQA : HldPattern
{
	/// <summary>
	/// Set by Show and read by the timer, the panel, the popups and the rank code.
	/// </summary>
	QA gameActivity;
	/// <summary>
	/// answer lets the player start a quiz, answered follows a collected task or a finished quiz,
	/// and cantAnswer covers task status CANTGET or a closed window.
	/// </summary>
	enum State
	{
		None,
		answer,
		answered,
		cantAnswer,
	}

	State _state;
	/// <summary>
	/// The setter acts only on a real change, so the timer can assign the same state every second
	/// without rebuilding the panel or fetching ranks again.
	/// </summary>
	State state {
		get { return _state; }
		set {
			if (_state != value) {
				Debug.Log ("state change from " + _state + " to " + value);
				_state = value;
				updatePanel ();
			}
		}
	}

	void Start ()
	{

	}

	void OnEnable ()
	{
		// Runs updateTime at once and then every second while enabled; OnDisable cancels it.
		InvokeRepeating ("updateTime", 0f, 1f);
	}

	void OnDisable ()
	{
		// Clears the pause set by StartAnswer, so closing mid-quiz before EndAnswer's reply does
		// not leave refresh paused.
		GameActivityFactory.Instance.pauseRefresh = false;
		CancelInvoke ();
	}

	void updateTime ()
	{
		Transform popup_ans = transform.Find ("Popup_ans");
		// The popup countdown shows the current question's leftTm only while the popup is open.
		if (popup_ans.gameObject.activeInHierarchy) {
			Util.Text (popup_ans.Find ("time"), gameActivity.questionMgr.curQuestion.leftTm);
		}
		// A positive avtLeftTm means the answer window is open. This moves cantAnswer back to
		// answer but leaves answered alone. If the window is closed, the label shows the time to
		// the next window from avtNextLeftTm, or another text with an empty count when that is
		// negative.
		var leftTm = gameActivity.questionMgr.dayCycleMgr.avtLeftTm;
		if (leftTm > 0) {
			if (state != State.answered)
				state = State.answer;
			Util.Text (transform.Find ("leftcount/Label (1)"), StrUtil.GetText ("str_10632"));
			Util.Text (transform.Find ("leftcount"), StrUtil.GetText ("{0:T}", leftTm.ToTimeSpan ()));
		} else {
			state = State.cantAnswer;
			leftTm = gameActivity.questionMgr.dayCycleMgr.avtNextLeftTm;
			if (leftTm < 0) {
				Util.Text (transform.Find ("leftcount/Label (1)"), StrUtil.GetText ("str_10633"));
				Util.Text (transform.Find ("leftcount"), string.Empty);
			} else {
				Util.Text (transform.Find ("leftcount/Label (1)"), StrUtil.GetText ("str_10634"));
				Util.Text (transform.Find ("leftcount"), StrUtil.GetText ("{0:T}", leftTm.ToTimeSpan ()));
			}
		}
	}

	public override void Show (GameActivity gameActivity, bool rePos = false)
	{
		this.gameActivity = (QA)gameActivity;
		if (this.gameActivity==null || gameActivity==null) {
			return;
		}
		// Task 0,0 picks the state: CANTGET gives cantAnswer, ALREDYGET gives answered, and any
		// other status gives answer.
		var taskStatus = gameActivity.TaskGetStatus (0, 0);
		if (taskStatus == ACTIVITY_TASK_STATUS.CANTGET) {
			state = State.cantAnswer;
		} else if (taskStatus == ACTIVITY_TASK_STATUS.ALREDYGET) {
			state = State.answered;
		} else {
			state = State.answer;
		}
		if (rePos)
			Reposition ();
	}

	/// <summary>
	/// Does nothing, so rePos has no effect on this panel.
	/// </summary>
	public override void Reposition ()
	{
	}

	void updatePanel ()
	{
		Transform table = transform;
		// The activity time text is wrapped in an NGUI colour tag ([RRGGBBAA] ... [-]), followed
		// by a blank line and the localized content.
		Util.Text (table.Find ("content_panel/content"), "[3F260EFF]" + gameActivity.GetTimeContent () + "[-]\n\n" + StrUtil.GetText (gameActivity.content));
		Transform ansBtn = table.Find ("ans_btn");
		Util.Text (Util.FindSafe (ansBtn, "Label"), state == State.answer ? StrUtil.GetText ("str_10635") : StrUtil.GetText ("str_10636"));
		Util.SpriteName (ansBtn, state == State.answer ? "btn_back_red_up" : "btn_back_blue_up2");
		// The handler checks state when clicked, so only the answer state starts a quiz; the
		// server reply opens the first question.
		Util.OnClick (ansBtn, (GameObject go) => {
			if (state == State.answer) {
				StartAnswer((object[] objs)=>{
					updatePopAnswer (true);
				});
			}
		});
		// Every state change also refreshes ranks and redraws them when the reply succeeds.
		GetRank ((object[] objs) => {
			updateRank();
		});
	}

	/// <summary>
	/// Only a call with initClick true wires the next/finish button. Calls for the following
	/// questions only redraw the question and its answers.
	/// </summary>
	void updatePopAnswer (bool initClick)
	{
		Transform panel = transform.Find ("Popup_ans");
		if (panel == null) {
			return;
		}
		panel.gameObject.SetActive (true);

		var qaMgr = gameActivity.questionMgr;
		qaMgr.StartAnswer ();
		// curQuestionIndex is zero-based. With index 4 of 5 questions, the title shows 5 of 5 and
		// the button takes the finish text because 4+1 >= 5.
		Util.Text (panel.Find ("title"), StrUtil.GetText ("str_10637", (qaMgr.curQuestionIndex + 1), qaMgr.curQuestions.Count));
		Util.Text (panel.Find ("btn_1/Label"), (qaMgr.curQuestionIndex + 1) >= qaMgr.curQuestions.Count ? StrUtil.GetText ("str_10639") : StrUtil.GetText ("str_10638"));
		QA.Question curQuestion = qaMgr.curQuestion;
		Util.Text (panel.Find ("Label"), "Q" + (qaMgr.curQuestionIndex + 1) + "、" + StrUtil.GetText (curQuestion.qa.text));

		Transform answerGird = panel.Find ("ans_grid");
		List<KeyValuePair<int,string>> answers = curQuestion.answers;
		// Answers are indexed by the grid child index, so the question needs at least as many
		// answers as the grid has children.
		for (int i = 0; i < answerGird.childCount; i++) {
			var anser = answerGird.GetChild (i);
			var ans = answers [i];
			Util.Text (anser.Find ("label"), StrUtil.GetText (ans.Value));
			UIToggle toggle = anser.GetComponent<UIToggle> ();
			// EventDelegate.Set replaces the onChange list, so redrawing for the next question
			// does not stack handlers. A selection records ans.Key only while the question has
			// time left. Otherwise it turns on the toggle that Util.GetComponetSafe finds on the
			// grid and shows a tip.
			EventDelegate.Set (toggle.onChange, () => {
				if(toggle.value){
					if(qaMgr.curQuestion.leftTm>0)
					{
						Debug.Log("select "+UIToggle.current.name);
						qaMgr.SelectAnswer(ans.Key);
					}else{
						var atoggle = Util.GetComponetSafe<UIToggle>(answerGird);
						atoggle.Set(true);
						Util.Tip(StrUtil.GetText("str_10641"));
					}
				}	        
			});
		}
		if (initClick) {
			Util.OnClick (panel.Find ("btn_1"), (GameObject go) => {
				
			// EndAnswer false means more questions remain, so the toggle is reset and the popup
			// redrawn. Otherwise the result is posted, and the state and popup change at once
			// without waiting for the reply.
			if ( qaMgr.EndAnswer() == false) {
					var atoggle = Util.GetComponetSafe<UIToggle>(answerGird);
					atoggle.Set(true);
					updatePopAnswer(false);
					Debug.Log("下一题");
				} else {
					EndAnswer(qaMgr.GetDoneResult(),(object[] objs)=>{
						panel.gameObject.SetActive (false);
						Debug.Log("答题结束");
						// The award popup and the rank refetch run only after a successful result
						// reply.
						updatePopAward(objs[0] as QuestionResultResponce);
						// The rank is fetched again once the score is in.
						GetRank ((object[] ranks) => {
							updateRank ();
						});
					});
					state = State.answered;
					panel.gameObject.SetActive (false);
				}
			});
		}
		// updateTime overwrites this with the question's leftTm on its next tick while the popup
		// is active.
		Util.Text (panel.Find ("time"), "[60]");
	}
	/// <summary>
	/// Shows the returned score and a reward grid built from gold, heroes, equipment and items; its
	/// button only hides the popup.
	/// </summary>
	void updatePopAward(QuestionResultResponce inf)
	{
		Transform panel = transform.Find ("Popup_award");
		if (panel == null) {
			return;
		}
		panel.gameObject.SetActive (true);
		Util.Text(panel.Find("score"),inf.score);
		Util.OnClick(panel.Find("btn_1"),(GameObject go)=>{
			panel.gameObject.SetActive (false);
			
		});
		Util.AwardGrid(panel.Find("grid"),Util.AwardList(inf.gold,inf.herolist,inf.eqplist,inf.itemlist));
	}

	void updateRank ()
	{
		Transform table = transform;
		// Fills one rank row. Ranks up to 3 show a medal sprite from rank2Sp and the rest show the
		// number, e.g. rank 2 gives sprite "2nd" and rank 7 gives label 7. Rank 0 or below also
		// counts as top and gets an empty sprite name.
		System.Action<int, string, string, Transform> udpateRank = (int rank, string name, string score, Transform itemTs) => {
			Util.Text (itemTs.Find ("name"), name);
			Util.Text (itemTs.Find ("score"), score);
			Transform rankLabel = itemTs.Find ("rank_lb");
			Transform rankSprite = itemTs.Find ("rank_sp");
			bool isTop = rank <= 3;
			Util.SetActiveSafe (rankLabel, !isTop);
			Util.SetActiveSafe (rankSprite, isTop);
			if (isTop) {
				Util.SpriteName (rankSprite, rank2Sp (rank));
			} else {
				Util.Text (rankLabel, rank);
			}
		};
		Transform playerRank = table.Find ("rank/player_rank");
		if (playerRank != null) {
			QuestionPlayerInfo myRankInf = gameActivity.rankInf.record;
			Util.OnClick (playerRank.Find ("i_btn"), (GameObject go) => {
				// The info button opens the full tier reward table for the player's rank.
				updateRanksAward (myRankInf.rank, gameActivity);
			});
			udpateRank (myRankInf.rank, myRankInf.playername, myRankInf.score, playerRank);
			Data.ActiveQuestionRankBonus bonus = null;
			// Takes the first tier whose min to max range contains the player's rank.
			foreach (var item in Data.ActiveQuestionRankBonus.items) {
				if (item.Value.min <= myRankInf.rank && myRankInf.rank <= item.Value.max) {
					bonus = item.Value;
					break;
				}
			}
			// Up to four slots show the rewards of the task at bonus.lv; with 2 rewards, slots 0
			// and 1 are shown and slots 2 and 3 are hidden. If no tier matches, the slots keep
			// their earlier contents.
			Util.SetActiveSafe (table.Find ("awards"), myRankInf.rank > 0);
			if (bonus != null) {
				for (int k = 0; k < 4; k++) {
					Transform awardTs = table.Find ("awards/items/item (" + k + ")");
					List<List<int>> rewards = ((AvtCondition)gameActivity.getTask (bonus.lv, 0)).award.getRewards ();
					if (k < rewards.Count) {
						Util.updateAwardBox (awardTs, rewards [k], string.Empty, true, null, false);
						Util.SetActiveSafe (awardTs, true);
					} else {
						Util.SetActiveSafe (awardTs, false);
					}
				}
			}
		}
		MyWrapContent wrap = Util.GetComponetSafe<MyWrapContent> (table.Find ("rank/ScrollView_rank/WrapContent"));
		if (wrap == null) {
			return;
		}
		QuestionRankResponce ranksData = gameActivity.rankInf;
		// The wrap passes non-positive row values, so index = -r; r = -4 reads the 5th entry. Rows
		// outside the list get their children hidden.
		wrap.ResetIndex (ranksData.rank_list.Count, true);
		wrap.onInitializeItem = (GameObject go, int i, int r) => {
			int index = -r;
			Transform itemTs = go.transform;
			List<QuestionPlayerInfo> rankList = ranksData.rank_list;
			if (index >= 0 && index < rankList.Count) {
				NGUITools.SetActiveChildren (itemTs.gameObject, true);
				QuestionPlayerInfo info = rankList [index];
				udpateRank (info.rank, info.playername, info.score, itemTs);
			} else {
				NGUITools.SetActiveChildren (itemTs.gameObject, false);
			}
		};
		wrap.UpdateAllItem ();
	}

	/// <summary>
	/// Opens the tier reward popup, showing the player's own tier first and then a scrolling row
	/// for each tier.
	/// </summary>
	void updateRanksAward (int playerRank, GameActivity one)
	{
		Transform panel = transform.Find ("Popup_GuildAward");
		MyWrapContent wrap = Util.GetComponetSafe<MyWrapContent> (Util.FindSafe (panel, "Scroll View/WrapContent"));
		Dictionary<int, Data.ActiveQuestionRankBonus> awardItems = Data.ActiveQuestionRankBonus.items;
		if (wrap == null || awardItems == null) {
			return;
		}
		panel.gameObject.SetActive (true);
		Util.OnClick (panel.Find ("black"), (GameObject go) => {
			panel.gameObject.SetActive (false);
		});
		System.Func<Data.ActiveQuestionRankBonus, List<List<int>>> parseToAward = (Data.ActiveQuestionRankBonus bonusData) => {
			List<List<int>> awards = new List<List<int>> ();
			if (bonusData == null) {
				return awards;
			}
			awards = ((AvtCondition)one.getTask (bonusData.lv, 0)).award.getRewards ();
			return awards;
		};
		System.Action<Transform, List<List<int>>> updateAwardItems = (Transform awardItemsTs, List<List<int>> awards) => {
			if (awardItemsTs == null) {
				return;
			}
			awardItemsTs.gameObject.SetActive (true);
			for (int i = 0; i < awardItemsTs.childCount; i++) {
				Transform itemTs = awardItemsTs.GetChild (i);
				if (i < awards.Count) {
					Util.updateAwardBox (itemTs, awards [i], string.Empty, true, null, false);
					itemTs.gameObject.SetActive (true);
				} else {
					itemTs.gameObject.SetActive (false);
				}
			}
		};
		Transform reward = panel.Find ("Reward");
		if (reward == null) {
			return;
		}
		// A rank of 0 shows a dash instead of a number.
		Util.Text (reward.Find ("rank"), playerRank != 0 ? playerRank + string.Empty : "——");
		Data.ActiveQuestionRankBonus bonus = null;
		foreach (var item in awardItems) {
			if (item.Value.min <= playerRank && playerRank <= item.Value.max) {
				bonus = item.Value;
				break;
			}
		}
		// parseToAward returns an empty list when no tier matched, which hides every item child.
		if (playerRank > 0) {
			updateAwardItems (reward.Find ("items"), parseToAward (bonus));
		}
		Util.SetActiveSafe (reward.Find ("items"), playerRank > 0);
		// Row r reads key -r+1, so r=0 reads key 1 and r=-2 reads key 3. The sizing and mapping
		// expect keys numbered from 1; rows whose key is missing are left as they were.
		wrap.ResetIndex (awardItems.Count - 1, true);
		wrap.onInitializeItem = (GameObject go, int i, int r) => {
			Data.ActiveQuestionRankBonus bonusItem = null;
			if (!awardItems.TryGetValue (-r + 1, out bonusItem)) {
				return;
			}
			Transform rankSp = go.transform.Find ("rankSp");
			Transform rankLabel = go.transform.Find ("n");
			int min = bonusItem.min;
			int max = bonusItem.max;
			bool showSprite = false;
			// A single-rank tier below 4 gets a medal sprite and a higher one its number. A range
			// such as 4 to 10 shows "4\n|\n10".
			if (min == max) {
				if (min < 4) {
					Util.SpriteName (rankSp, rank2Sp (min));
					showSprite = true;
				} else {
					Util.Text (rankLabel, min);
					showSprite = false;
				}
			} else {
				Util.Text (rankLabel, min + "\n|\n" + max);
				showSprite = false;
			}
			Util.SetActiveSafe (rankSp, showSprite);
			Util.SetActiveSafe (rankLabel, !showSprite);
			updateAwardItems (go.transform.Find ("items"), parseToAward (bonusItem));
		};
		wrap.UpdateAllItem ();
	}

	/// <summary>
	/// Maps ranks 1 to 3 to medal sprite names; any other rank gives an empty string.
	/// </summary>
	string rank2Sp (int rank)
	{
		switch (rank) {
		case 1:
			return "1st";
		case 2:
			return "2nd";
		case 3:
			return "3rd";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// question_list is parsed as comma-separated integers, e.g. "12,7,30" gives [12,7,30], and
	/// int.Parse throws on a non-numeric entry. A nonzero code leaves the pause and the questions
	/// unchanged and skips the callback.
	/// </summary>
	void StartAnswer (ClientDoHandler clientDo = null)
	{
		StartCoroutine (ServerCommand.create (CommandDataObjects.Command.QuestionStart, ServerCommand.URLType.Game).send<CommandDataObjects.QuestionStartResponce> ((int code, CommandDataObjects.QuestionStartResponce obj) => {
			if (code == 0) {
				GameActivityFactory.Instance.pauseRefresh=true;
				Debug.Log ("题目列表: " + obj.question_list);
				string[] arr = obj.question_list.Split(new char[]{','});
				List<int> arrq=new List<int>();
				for(int i=0;i<arr.Length;i++)
				{
					arrq.Add(int.Parse(arr[i]));
				}
				gameActivity.InitQuestions(arrq);
				if (clientDo != null) {
					clientDo (obj);
				}
			}
		}));
	}
	/// <summary>
	/// The pause is cleared whatever the code. On success, currencies and loot are added and hero
	/// IDs above 0 are joined, e.g. 5 and 9 give "5,9," trimmed to "5,9", then fetched with
	/// getHeroInfo to update hero data.
	/// </summary>
	void EndAnswer (string result,ClientDoHandler clientDo=null) {
		StartCoroutine (ServerCommand.create (CommandDataObjects.Command.QuestionResult, ServerCommand.URLType.Game).addPostValue ("result", result).send<QuestionResultResponce> ((int code, QuestionResultResponce obj) => {
			GameActivityFactory.Instance.pauseRefresh=false;
			if (code == 0) {
				Debug.Log ("答题结束:"+obj.score+" "+obj.accumulate_time+" "+obj.correct+" "+obj.total);
				PlayerData.Instance.badge += obj.badge;
				PlayerData.Instance.coin += obj.coin;
				PlayerData.Instance.sulaCoin += obj.sula_coin;
				PlayerData.Instance.addLoot(obj.eqplist);
				PlayerData.Instance.addLoot(obj.itemlist);
				PlayerData.Instance.addLoot(obj.herolist);
				Util.CardAvg(obj.herolist,null);
				string heroids="";
				foreach(var herohas in obj.herolist){
					if(herohas.heroid>0){
						heroids=heroids+herohas.heroid+",";
					}
				}
				if(heroids!=""){
					heroids=heroids.Substring(0,heroids.Length-1);
					getHeroInfo(heroids,(object[] ones)=>{
						HeroOneInfoResponce one1=ones[0] as HeroOneInfoResponce;

						PlayerData.Instance.SetHeroAll(one1.heros,true);
					});
				}
				if (clientDo != null) {
					clientDo (obj);
				}
			} 
		}));
	}
	
	/// <summary>
	/// Stores the response in gameActivity.rankInf, which updateRank reads; the callback runs only
	/// on code 0.
	/// </summary>
	void GetRank (ClientDoHandler clientDo = null)
	{
		StartCoroutine (ServerCommand.create (CommandDataObjects.Command.QuestionRank, ServerCommand.URLType.Game).send<QuestionRankResponce> ((int code, QuestionRankResponce obj) => {
			if (code == 0) {
				gameActivity.rankInf = obj;
				if (clientDo != null) {
					clientDo (obj);
				}
			} 
		}));
	}
}
