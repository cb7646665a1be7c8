/*
 * Shows a progress-style activity panel with a banner, its text, a percentage progress bar
 * carrying milestone reward boxes, and a list of task rows. Show runs the updates in a fixed order
 * and sizes the table box last, after both lists are filled. updateBarPercent clones milestone
 * boxes from a template and places each one along the bar at its percentage. Pressing a box shows
 * a reward tip, and clicking it opens a shared reward popup whose button claims the reward through
 * GetAward. updateBarListPercent clones one row per task and fills its labels, rewards and
 * buttons. A button either claims the reward or opens the scene given by the task's mouduleId, and
 * a deferred coroutine fits the table's BoxCollider to its content.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// HLD模式面板 - 带进度条的 .
/// </summary>
public class HldPatternProgressBar : HldPattern
{
	#region 生命周期

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start ()
	{
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update ()
	{
	}

	#endregion

	#region 父类继承方法
	/// <summary>
	/// 显示
	/// </summary>
	/// <param name="gameActivity">Activity.</param>
	/// <param name="rePos">If set to <c>true</c> re position.</param>
	public override void Show (GameActivity gameActivity, bool rePos = false)
	{
		//更新背景图片
		updateBanner (gameActivity.bannerPath, gameActivity.bannerUrl);

		// The time and content text are written into Panel/Table, the same node whose position and
		// collider the later steps adjust.
		updateText (transform.Find ("Panel/Table"), gameActivity.GetTimeContent (), StrUtil.GetText (gameActivity.content));

		updateBarPercent (gameActivity);

		updateBarListPercent (gameActivity);
		if (rePos) {
			Reposition ();
		}

		// Runs after both lists have been filled so the box size covers the final rows.
		updateBoxSize (transform.Find ("Panel/Table"));

	}

	/// <summary>
	/// 重置位置
	/// </summary>
	public override void Reposition ()
	{  
		Transform tableTs = transform.Find ("Panel/Table");
		if (tableTs != null) {
			// Moves the table to a fixed local position, and only when the table node exists.
			tableTs.localPosition = new Vector2 (-88, 139);
		}
	}



	#endregion

	/// <summary>
	/// 3: 百分比击杀奖励
	/// </summary>
	/// <param name="one">One.</param>
	/// <param name="repos">If set to <c>true</c> repos.</param>
	private void updateBarPercent (GameActivity one, bool repos = false)
	{
		// The cast throws InvalidCastException for any activity that is not a ProgressActivity.
		ProgressActivity activity = (ProgressActivity)one;
		List<AvtPercent> percents = activity.percents;
		Transform tsOwn = this.transform;
		Transform tableTs = Util.FindSafe (tsOwn, "Panel/Table");
		Transform ts3BarPercent = Util.FindSafe (tableTs, "3_Bar_Percent");
		Transform tsPercentBoxs = Util.FindSafe (ts3BarPercent, "percent_boxs");
		Transform tsPercentBox = Util.FindSafe (tsPercentBoxs, "percent_box");
		Transform tsProgressBar = Util.FindSafe (ts3BarPercent, "progressbar");
		Transform tsStart = Util.FindSafe (tsProgressBar, "pos_0");
		Transform tsEnd = Util.FindSafe (tsProgressBar, "pos_100");
		// The tip and the Popup_ItemBox used on click are both looked up under this panel's
		// grandparent, not under the panel itself.
		Transform itemTipTs = Util.FindSafe (tsOwn.parent.parent, "ItemTip");
		// If any required node is missing the method exits before creating boxes or setting the
		// slider.
		if (tsPercentBox == null || tsStart == null || tsEnd == null || itemTipTs == null) {
			return;
		}
		// World-space x span of the bar between the 0% and 100% markers.
		float distanceX = tsEnd.position.x - tsStart.position.x;
		// The template box counts as a child, and clones are added only until the child count
		// reaches the milestone count; e.g. 4 milestones with 1 child add 3 clones, and no boxes
		// are ever removed.
		int createSum = percents.Count - tsPercentBoxs.childCount;
		if (createSum > 0) {
			for (int i = 0; i < createSum; i++) {
				NGUITools.AddChild (tsPercentBoxs.gameObject, tsPercentBox.gameObject);
			}
		}
		// Everything is hidden first and only the boxes used below are shown again, so extra boxes
		// left from a longer list stay hidden.
		NGUITools.SetActiveChildren (tsPercentBoxs.gameObject, false);
		int index = 0;
		for (; index < percents.Count; index++) {
			AvtPercent percentTask = percents [index];
			if (index >= tsPercentBoxs.childCount) {
				break;
			}
			Transform boxTs = tsPercentBoxs.GetChild (index);
			GameObject go = boxTs.gameObject;
			Transform posTs = boxTs.Find ("pos");
			// A box without a pos node stops the whole method, leaving later boxes hidden and the
			// slider value unchanged.
			if (posTs == null) {
				return;
			}

			Util.SetActiveSafe (boxTs, true);
			ACTIVITY_TASK_STATUS getStutus = percentTask.status;
			updatePercentBox (boxTs.Find ("box"), getStutus);
			Util.Text (boxTs.Find ("percent"), percentTask.percent);

			// Percent is treated as 0 to 100, e.g. start x 0, end x 2 and percent 50 give x = 0 +
			// 2 × 50 × 0.01 = 1, the bar's midpoint.
			boxTs.position = new Vector3 (tsStart.position.x + distanceX * percentTask.percent * 0.01f, boxTs.position.y, boxTs.position.z);

			// The tip is shown or hidden with the press state, except for milestones already
			// claimed; the status is the one captured at render time.
			UIEventListener.Get (go).onPress = delegate(GameObject go2, bool state) {
				if (getStutus != ACTIVITY_TASK_STATUS.ALREDYGET) {
					updateItemTip (itemTipTs, posTs, state, percentTask.award.getRewards ());
				}
			};
			UIEventListener.Get (go).onClick = delegate(GameObject go3) {

				if (getStutus == ACTIVITY_TASK_STATUS.ALREDYGET) {

				} else {
					// For unclaimed boxes the box is redrawn as claimable and given a callback
					// that opens the shared reward popup, wires its close and claim buttons and
					// fills its reward grid.
					updatePercentBox (boxTs.Find ("box"), ACTIVITY_TASK_STATUS.CANGET, true, delegate(GameObject gVoid) {
						Transform getGoodsytem = transform.parent.parent.Find ("Popup_ItemBox");
						if (getGoodsytem == null) {
							return;
						}
						getGoodsytem.gameObject.SetActive (true);
						Util.OnClick (getGoodsytem.Find ("blackbg"), delegate(GameObject g) {
							getGoodsytem.gameObject.SetActive (false);
						});
						Util.OnClick (getGoodsytem.Find ("box/btn"), delegate(GameObject g) {
							// The claim sends the activity type, activity id and the milestone's
							// keys; on success the popup closes and the box is redrawn as claimed.
							GetAward (one.typeInt, one.id, percentTask.mainKey, percentTask.paramKey, delegate(object[] obj) {
								Debug.Log ("收取奖励");
								getGoodsytem.gameObject.SetActive (false);
								updatePercentBox (boxTs.Find ("box"), ACTIVITY_TASK_STATUS.ALREDYGET, false);
							});
						});

						// Without a grid the popup stays open with its buttons wired but its
						// reward slots unfilled.
						UIGrid component = Util.GetComponetSafe<UIGrid> (getGoodsytem.Find ("box/grid"));
						if (component == null) {
							return;
						}
						List<List<int>> awards = percentTask.award.getRewards ();
						for (int i = 0; i < component.transform.childCount; i++) {
							Transform item = component.transform.GetChild (i);
							if (i < awards.Count) {
								Util.updateAwardBox (item, awards [i], string.Empty, true);
								Util.SetActiveSafe (item, true);
							} else {
								Util.SetActiveSafe (item, false);
							}
						}
						component.repositionNow = true;
					});

				}
			};
		}
		// The value returned by GetTaskProgress is treated as a percentage and scaled to the
		// slider's 0 to 1 range.
		tsProgressBar.GetComponent<UISlider> ().value = one.GetTaskProgress (2, 0) * 0.01f;
	}

	/// <summary>
	/// Updates the bar list percent.
	/// </summary>
	/// <param name="one">One.</param>
	/// <param name="repos">If set to <c>true</c> repos.</param>
	private void updateBarListPercent (GameActivity one, bool repos = false)
	{
		List<AvtCondition> taskList = one.tasks;
		Transform tsOwn = this.transform;

		Transform tableTs = Util.FindSafe (tsOwn, "Panel/Table");
		Transform tsGrid = Util.FindSafe (tableTs, "4_Grid_Percent");
		if (tsGrid == null) {
			return;
		}
		// All rows are hidden first, and only rows for current tasks are shown again.
		NGUITools.SetActiveChildren (tsGrid.gameObject, false);
		// bar is the template row, and clones are added until there is one row per task, e.g. 1
		// row and 3 tasks add 2 clones.
		Transform tsBar = tsGrid.Find ("bar");
		int childSum = tsGrid.childCount;
		if (childSum < taskList.Count) {
			for (int i = 0; i < taskList.Count - childSum; i++) {
				NGUITools.AddChild (tsGrid.gameObject, tsBar.gameObject);
			}
		}
        
        
		// The collider resize is handed to the late coroutine rather than run immediately, and it
		// sets the table's BoxCollider centre and size to the table's relative widget bounds.
		base.StartCoroutine (late (delegate() {
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds (tableTs);
			tableTs.GetComponent<BoxCollider> ().center = bounds.center;
			tableTs.GetComponent<BoxCollider> ().size = bounds.size;
		}));

		int index = 0;
		foreach (AvtCondition task in taskList) {
			if (index >= tsGrid.childCount) {
				break;
			}
			Transform barTs = tsGrid.GetChild (index);
			Transform GridTs = Util.FindSafe (barTs, "Grid");
			if (GridTs == null) {
				// A row without a Grid child ends the loop, so it and every later row stay hidden.
				break;
			}
			List<List<int>> awards = task.award.getRewards ();

			Util.SetActiveSafe (barTs, true);
			Util.Text (barTs.Find ("Label_1"), task.description);
			int doneSum = task.doneSum;
			// The done count is capped at the need, e.g. 12 done with need 10 displays "10/10".
			doneSum = task.need >= doneSum ? doneSum : task.need;
			Util.Text (barTs.Find ("Label_2"), doneSum + "/" + task.need);
			Util.Text (barTs.Find ("Label_3"), StrUtil.GetText ("str_10566", task.percent));
			for (int i = 0; i < GridTs.childCount; i++) {
				Transform item = GridTs.GetChild (i);
				if (i < awards.Count) {
					Util.updateAwardBox (item, awards [i], string.Empty, true);
				}
				Util.SetActiveSafe (item, i < awards.Count);
			}
			ACTIVITY_TASK_STATUS getStutus = task.status;
            
			Util.SetActiveSafe (barTs.Find ("GameObject"), getStutus == ACTIVITY_TASK_STATUS.ALREDYGET);
			// The button shows when the reward is claimable, or when it is not yet claimable but
			// mouduleId names a scene to go to; && binds tighter than ||.
			Util.SetActiveSafe (barTs.Find ("btn"), getStutus == ACTIVITY_TASK_STATUS.CANGET || getStutus == ACTIVITY_TASK_STATUS.CANTGET && task.mouduleId != 0);
			Util.Text (barTs.Find ("btn/Label"), getStutus == ACTIVITY_TASK_STATUS.CANGET ? StrUtil.GetText ("领取") : StrUtil.GetText ("前往"));
			// The extra VIP button appears only on NEWBIE_FEED activities for tasks not yet
			// claimable.
			Util.SetActiveSafe (barTs.Find ("btn_2"), one.type == ACTIVITY_TYPE.NEWBIE_FEED && getStutus == ACTIVITY_TASK_STATUS.CANTGET);
			Util.OnClick (barTs.Find ("btn_2"), delegate(GameObject go) {
				HelixSingleton<SceneMgr>.Instance.Push(GScene.VIP);
			});
			// The handler uses the status captured at render, claiming when it was CANGET and
			// otherwise pushing the scene cast from mouduleId.
			Util.OnClick (barTs.Find ("btn"), delegate(GameObject go) {
				Debug.Log (one.type + " " + one.id + " " + task.mainKey + "+" + task.paramKey);
				if (getStutus == ACTIVITY_TASK_STATUS.CANGET) {
					GetAward (one.typeInt, one.id, task.mainKey, task.paramKey, delegate(object[] obj) {
						// After a successful claim the claimed marker is stamped; the row's labels
						// and buttons are left as they were.
						StampLayer.Set (barTs.Find ("GameObject"), null);
						Debug.Log ("收取奖励成功");
					});
				} else {
					Debug.Log ("前往");
					HelixSingleton<SceneMgr>.Instance.Push ((GScene)task.mouduleId);
				}
			});
			index++;
		}

		// Both layouts are flagged to reposition on their next update instead of being laid out
		// immediately.
		tsGrid.GetComponent<UIGrid> ().repositionNow = true;
		tableTs.GetComponent<UITable> ().repositionNow = true;
		// Show passes no repos argument, so this vertical reposition of the table only runs when
		// another caller passes true.
		if (repos) {
			base.StartCoroutine (late (delegate {
				tableTs.localPosition = new Vector2 (tableTs.localPosition.x, 148);                
			}));
		}
	}
}
