/*
 * Shows a player-recall activity panel and lets the player claim its free or paid gift. Show casts
 * the activity to Recall, keeps it in gameActivity, sets the banner and renders the activity's
 * current condition through updatePanel. The panel's button handler either claims directly or, for
 * paid gifts, checks the diamond balance and asks for confirmation first. Both paths call
 * _GetAward. It sends the claim request in a coroutine, merges the response into PlayerData, and
 * on success calls back into updatePanel, which re-reads gameActivity.curCondition.
 * updatePopupItemGet separately fills and opens a reward popup.
 */
using UnityEngine;
using CommandDataObjects;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// HLD 模式 - 玩家召回活动面板.
/// </summary>
public class HldPatternPlayerReturn : HldPattern
{
	/// <summary>
	/// 活动内容
	/// </summary>
	private Recall gameActivity;

	/// <summary>
	/// Initializes a new instance of the <see cref="HldPatternPlayerReturn"/> class.
	/// </summary>
	public HldPatternPlayerReturn ()
	{
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
	}

	/// <summary>
	/// 显示
	/// </summary>
	/// <param name="gameActivity">Activity.</param>
	/// <param name="rePos">If set to <c>true</c> re position.</param>
	public override void Show (GameActivity gameActivity, bool rePos = false)
	{
		// The cast throws InvalidCastException for any activity that is not a Recall; the stored
		// field is later read by updatePanel for GetCost and by the claim callbacks to re-render.
		this.gameActivity = (Recall)gameActivity;
		// 更新图片
		this.updateBanner (gameActivity.bannerPath, gameActivity.bannerUrl);
		// 更新面板
		this.updatePanel (this.gameActivity.curCondition, 0);
		if (rePos) {
			this.Reposition ();
		}
	}

	/// <summary>
	/// 重置位置
	/// </summary>
	public override void Reposition ()
	{
	}
	/// <summary>
	/// 更新部件内容.
	/// </summary>
	/// <param name="avtCondition">Avt condition.</param>
	/// <param name="time">Time.</param>
	private void updatePanel (AvtCondition avtCondition, int time)
	{
		//更新公共物品
		Transform itemGrid = transform.Find ("items_grid");
		// Slots and awards are matched by index, e.g. 5 slots and 3 awards show slots 0 to 2 and
		// hide 3 and 4; awards beyond the slot count are not shown.
		List<List<int>> awards = avtCondition.award.getRewards ();
		for (int i = 0; i < itemGrid.childCount; i++) {
			Transform item = itemGrid.GetChild (i);
			if (i < awards.Count) {
				item.gameObject.SetActive (true);
				Util.updateAwardBox (item, awards [i], string.Empty, true);
			} else {
				item.gameObject.SetActive (false);
			}
		}
		ACTIVITY_TASK_STATUS getStutus = avtCondition.status;
		Transform btnTs = transform.Find ("get/btn_get");
		Util.SetActiveSafe (btnTs, getStutus == ACTIVITY_TASK_STATUS.CANGET);

		// paramKey 0 selects the free "get" layout and any other value the "pay" layout, but the
		// click handler only checks diamonds when paramKey is exactly 1, so other non-zero keys
		// claim directly.
		bool isGetType = (avtCondition.paramKey == 0);
		// Cost is looked up by mainKey for both layouts but is only displayed and checked on the
		// pay side.
		int cost = this.gameActivity.GetCost (avtCondition.mainKey);
		Util.SetActiveSafe (transform.Find ("get"), isGetType);
		Util.SetActiveSafe (transform.Find ("pay"), !isGetType);
		if (isGetType) {
			btnTs = transform.Find ("get/btn_get");
		} else {
			btnTs = transform.Find ("pay/btn_pay");
			// In the pay layout the "got" label replaces the button once claimed, and the cost
			// label shows only while the gift is claimable.
			Util.SetActiveSafe (transform.Find ("pay/got_tx"), getStutus == ACTIVITY_TASK_STATUS.ALREDYGET);
			Util.SetActiveSafe (btnTs, getStutus != ACTIVITY_TASK_STATUS.ALREDYGET);
			Transform costTs = transform.Find ("pay/Cost");
			Util.Text (costTs, cost);
			Util.SetActiveSafe (costTs, getStutus == ACTIVITY_TASK_STATUS.CANGET);
		}
		// The handler captures this render's avtCondition and cost, so a click acts on the
		// condition shown when the panel was last updated.
		Util.OnClick (btnTs, delegate (GameObject go) {
			if (avtCondition.paramKey == 1) {
				// Example: cost 100 with 120 diamonds opens the confirmation; with 80 diamonds the
				// player gets the VIP prompt or, if VIP is disabled, a plain tip.
				if (Util.ResCount (ResType.Diamond) >= cost) {
					Util.Alert (StrUtil.GetText ("是否消耗{0}钻石，购买礼包", cost), true, delegate {
						this._GetAward (avtCondition.paramKey, (object[] gVoid) => {
							//更新面板
							this.updatePanel (this.gameActivity.curCondition, 0);                            
						}, null);
					});
				} else {
					if (PlayerData.Instance.enableVIP) {
						Transform confirm = Util.Alert (StrUtil.GetText ("str_10014"), true, delegate {
							HelixSingleton<SceneMgr>.Instance.Push (GScene.VIP);
						});
						// Relabels the alert's OK button so it reads as a link to the VIP scene.
						Util.Text (confirm.transform.Find ("btns/btn_ok/Label"), StrUtil.GetText ("str_10015"));
	                        
					} else {
						Util.Tip (StrUtil.GetText ("str_10016"));
	                        
	                        
					}
				}
			} else {
				this._GetAward (avtCondition.paramKey, (object[] gVoid) => {
					//更新面板
					this.updatePanel (this.gameActivity.curCondition, 0);
				}, null);
			}
		});
	}

	/// <summary>
	/// 更新弹出框 - 物品获取
	/// </summary>
	/// <param name="awards">Awards.</param>
	private void updatePopupItemGet (List<List<int>> awards)
	{
		//找到指定节点
		Transform panel = transform.Find ("Popup_get");
		if (panel == null) {
			return;
		}
		panel.gameObject.SetActive (true);

		// 更新确定按钮事件
		Transform btnTs = panel.Find ("box/btn");
		Util.OnClick (btnTs, delegate (GameObject go) {
			panel.gameObject.SetActive (false);
		});

		// 物品栏
		Transform grid = panel.Find ("box/items_grid");
		// Returning here leaves the popup already open with its close button wired, just without
		// its reward slots filled.
		if (grid == null) {
			return;
		}

		for (int i = 0; i < grid.childCount; i++) {
			Transform item = grid.GetChild (i);
			if (i < awards.Count) {
				item.gameObject.SetActive (true);
				Util.updateAwardBox (item, awards [i], string.Empty, true);
			} else {
				item.gameObject.SetActive (false);
			}
		}
		UIGrid component = grid.GetComponent<UIGrid> ();
		// Lays the grid out again after slots were shown or hidden.
		component.Reposition ();
	}

	/// <summary>
	/// 获取服务器奖励
	/// </summary>
	/// <param name="param">Param.</param>
	/// <param name="clientDo">Client do.</param>
	/// <param name="failDo">Fail do.</param>
	private void _GetAward (int param = 0, ClientDoHandler clientDo = null, ClientDoHandler failDo = null)
	{
		StartCoroutine (
	        ServerCommand.create (CommandDataObjects.Command.RecallGetrecallpackage, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
	                .addPostValue<int> ("param", param)
	                .send<RecallGetrecallpackageResponce> ((int code, RecallGetrecallpackageResponce obj) => {


				// Only code 0 applies the reward; any other code just hands the response to failDo
				// when one is given.
				if (code == 0) {

					// recall_info is itself a JSON string and is deserialized separately; only its
					// free and pay values are copied into the player's recall info.
					if (!string.IsNullOrEmpty (obj.recall_info)) {
						RecallInfoResponce recallInfo = JsonConvert.DeserializeObject<RecallInfoResponce> (obj.recall_info);
						PlayerData.Instance.recallInfo.free = recallInfo.free;
						PlayerData.Instance.recallInfo.pay = recallInfo.pay;
					}
					// 增加徽章
					PlayerData.Instance.badge += obj.badge;
					PlayerData.Instance.coin += obj.coin;
					PlayerData.Instance.sulaCoin += obj.sula_coin;
	                    
					// 刷新数据
					// 增加装备
					PlayerData.Instance.addLoot (obj.eqplist);
					// 增加道具
					PlayerData.Instance.addLoot (obj.itemlist);
					// 增加伙伴
					PlayerData.Instance.addLoot (obj.herolist);
					// 更新伙伴获取标示
					Util.CardAvg (obj.herolist);
					// Builds a comma-separated id list and trims the trailing comma, e.g. hero ids
					// 12, 0 and 7 give "12,7," and then "12,7".
					string heroIds = string.Empty;
					foreach (PveGetHero item in obj.herolist) {
						//资源最后都要大于0，如果是0是商品没分开
						if (item.heroid > 0) {
							heroIds += item.heroid + ",";
						}
					}
	                    
					if (heroIds != string.Empty) {
						heroIds = heroIds.Substring (0, heroIds.Length - 1);
						// Requests details for the new heroes and stores the heroes from the first
						// result object on the player.
						getHeroInfo (heroIds, delegate(object[] ones) {
							HeroOneInfoResponce herosObj = ones [0] as HeroOneInfoResponce;
							PlayerData.Instance.SetHeroAll (herosObj.heros);
						});
					}
	                    
					Util.Tip (StrUtil.GetText ("str_10403"));
	                    
					// The activity event fires before clientDo, so other listeners see the claim
					// before this panel re-renders.
					EventMgr.Ins.DoEvent (EvtType.Avtivity_Get, false);
					if (clientDo != null) {
						clientDo (obj);
					}
				} else if (failDo != null) {
					failDo (obj);
				}
	        }));
	}
}
