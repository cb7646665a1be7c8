/*
 * Tracks the player's daily tasks on one persistent listener object, which is created the first
 * time Instance is read. Clear rebuilds the task entries from the DayTask and DayTaskProgressAward
 * tables. Assigning info then copies each task's count and status from a server response onto
 * those entries. Gameplay code calls OnProgress with a progress type, which steps every matching
 * task and can raise a red tip and a completion panel. SomethingCompleted, AllAwardGot and
 * GetProgressLocal read the entries and the stored response.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DailyComplete : MonoBehaviour {
		
	/// <summary>
	/// Runtime state for one table task: progress is the current count, completed and showed guard
	/// the tip, and open mirrors a server status of 1.
	/// </summary>
	public class DailyOne {
	
		public Data.DayTask inf;
		
		public int progress = 0; 
		
		public bool completed = false;
		
		public bool showed = false;
		
		public bool open = false;
		
		public List<List<int>> _awards = null;
		
		/// <summary>
		/// Built on first read and cached in _awards, so later changes to inf are not picked up. An
		/// item entry with key i and value [a, b] becomes [a, i, b]; for example, key 5 with value
		/// [3, 10] yields [3, 5, 10].
		/// </summary>
		public List<List<int>> awards {
			get {
				if (_awards != null) {
					return _awards;
				}
				_awards = new List<List<int>>();
				if (inf.gold > 0) {
					_awards.Add(new List<int>(){ 201,1, inf.gold});
				}
				if (inf.jewel > 0) {
					_awards.Add(new List<int>(){ 201,2, inf.jewel});
				}
				if (inf.item != null) {
					foreach (var i in inf.item.Keys) {
						List<int> rwd = inf.item[i];
						_awards.Add(new List<int>(){ rwd[0], i, rwd[1]});
					}
				}
				return _awards;
			}
		}
		
		/// <summary>
		/// Ordering key: 0 when open, 1 when untouched, 2 when under need, 3 when need is reached.
		/// For example, need 5 with progress 2 and not open gives 2.
		/// </summary>
		public int sort {
			get {
				if (open) {
					return 0;
				}
				if (progress == 0) {
					return 1;
				}
				if (progress < inf.need) {
					return 2;
				}
				if (!open && progress >= inf.need) {
					return 3;
				}
				return 4;
			}
		}
		
		public DailyOne() {
			
		}
		
		public DailyOne(Data.DayTask data) {
			inf = data;
		}
		
		/// <summary>
		/// Checks need only; unlike Step, it ignores unlock_lv.
		/// </summary>
		public bool Completed() {
			return progress >= inf.need;
		}
		
		/// <summary>
		/// Adds num and logs the count, then checks for first completion before clamping. For
		/// example, need 3, progress 2 and Step(4) completes the task and leaves progress at 3.
		/// </summary>
		public void Step(int num) {
			
			progress += num;
			
			string s = string.Format("任务【{0}】 {1} / {2}", inf.content, progress, inf.need);
			
			Debug.Log(s);
		
			// The completed flag makes the red tip and panel fire once. A player below unlock_lv
			// can reach need without completing, and a later Step after levelling up marks it.
			if (!completed && progress >= inf.need && PlayerData.Instance.level >= inf.unlock_lv) {
				
				completed = true;

				RedTipManager.Instance.daily = true;
				
				// The panel is shown only when a scene is current and it is Main. Elsewhere,
				// ShowTip can offer it later.
				if (HelixSingleton<SceneMgr>.Instance.Cur != null && HelixSingleton<SceneMgr>.Instance.current == GScene.Main) {
					
					Show();
					
				}
				
			}
			
			if (progress >= inf.need) {
				
				progress = inf.need;
				
			}
			
		}
		
		public void Show() {
			
			// showed is set only in the panel's callback, so the tip is offered again until that
			// callback runs.
			if (completed && !showed) {
				
				DailyTip.panel(inf.content,delegate {
					showed = true;
				});
				
			}
			
		}
		
		/// <summary>
		/// Turns the task's condition into a scene push and, for some types, then drives the pushed
		/// screen. Conditions not handled leave action null, and nothing happens.
		/// </summary>
		public void Go() {
			Action action = null;
			switch((DAILY_PROGRESS_TYPE)inf.condition) {
			case DAILY_PROGRESS_TYPE.NONE:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Main,false,true);
				};
				break;
			case DAILY_PROGRESS_TYPE.AP_BUY:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Main,false,true);
					ResourcesController[] rc = FindObjectsOfType<ResourcesController>();
					foreach (var one in rc) {
						if (one.gameObject != null && one.gameObject.activeInHierarchy) {
							one.OnBuyap();
						}
					}
				};
				break;
			case DAILY_PROGRESS_TYPE.DRAW_DO:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.CardDraw,false,true);
				};
				break;
			case DAILY_PROGRESS_TYPE.INVENTORY_EQUIP_RESOLVE:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Inventory,false,true);
					var inv = FindObjectOfType<InventoryPanel>();
					if (inv != null) {
						inv.GoTag(ItemType.Equip);
					}
				};
				break;
			case DAILY_PROGRESS_TYPE.INVENTORY_ITEM_SOLD:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Inventory,false,true);
					var inv = FindObjectOfType<InventoryPanel>();
					if (inv != null) {
						inv.GoTag(ItemType.Material);
					}
				};
				break;
			case DAILY_PROGRESS_TYPE.PVP_DO:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.PVP,false,true);
				};
				break;
			case DAILY_PROGRESS_TYPE.STAGE_ADV_WIN:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Adventure,false,true);
				};
				break;
			case DAILY_PROGRESS_TYPE.STAGE_BOSS_WIN:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Guild,false,true);
				};
				break;
			case DAILY_PROGRESS_TYPE.STAGE_EQUIP_WIN:
				action = () => {
					// entry is set before Push. After the push, the toggle is applied to whichever
					// MapPanel FindObjectOfType returns.
					MapPanel.entry = MapPanel.Entry.Normal;
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Map,false,true);
					var inv = FindObjectOfType<MapPanel>();
					if (inv != null) {
						inv.SetToggle(3);
					}
				};
				break;
			case DAILY_PROGRESS_TYPE.STAGE_MAIN_WIN:
				action = () => {
					MapPanel.entry = MapPanel.Entry.Normal;
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Map,false,true);
					var inv = FindObjectOfType<MapPanel>();
					if (inv != null) {
						inv.SetToggle(1);
					}
				};
				break;
			case DAILY_PROGRESS_TYPE.STAGE_RANK_WIN:
				action = () => {
					MapPanel.entry = MapPanel.Entry.Normal;
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Map,false,true);
					var inv = FindObjectOfType<MapPanel>();
					if (inv != null) {
						inv.SetToggle(2);
					}
				};
				break;
			case DAILY_PROGRESS_TYPE.STAGE_SULA_REST:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.SuLa,false,true);
				};
				break;
			case DAILY_PROGRESS_TYPE.TOWER_GO:
				action = () => {
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Tower,false,true);
				};
				break;
			}
			if (action != null) {
				action();
			}
		}
		
	}

	public List<DailyOne> local;

	public List<Data.DayTaskProgressAward> progressLocal;

	private Dictionary<DAILY_PROGRESS_TYPE,int> _progressDict = new Dictionary<DAILY_PROGRESS_TYPE, int>();
	
	private CommandDataObjects.DaytaskGetinfoResponce _info = null;
	
	private static DailyComplete instance;
	
	/// <summary>
	/// A new GameObject is active, so AddComponent runs Awake at once, and the returned instance
	/// already has its lists filled. Start then keeps it alive across scene loads.
	/// </summary>
	public static DailyComplete Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("daily_listener");
				instance = go.AddComponent<DailyComplete>();
			}
			return instance;
		}
	}

	void Awake() {
		Clear();
	}
	
	void Start() {
		DontDestroyOnLoad(gameObject);
	}
	
	void Update() {
		
	}
	
	/// <summary>
	/// Steps each task whose condition equals the type's integer value; num defaults to 1.
	/// </summary>
	public void OnProgress(DAILY_PROGRESS_TYPE type, int num = 1) {
		
		if (local == null) {
			return;
		}
		
		int condition = (int)type;
		
		List<DailyOne> tasks = local.FindAll(o=>o.inf.condition == condition);
		
		tasks.ForEach(delegate(DailyOne task) {
			
			task.Step(num);
			
		});
		
	}
	
	/// <summary>
	/// Replaces all lists, so any progress is lost until info is assigned again. Each table is
	/// primed with create(0), then each row's key is passed back to create, and only non-null
	/// results are kept.
	/// </summary>
	public void Clear() {
		
		_progressDict = new Dictionary<DAILY_PROGRESS_TYPE, int>();
		
		local = new List<DailyOne>();
		
		progressLocal = new List<Data.DayTaskProgressAward>();
		
		Data.DayTask.create(0);
		
		Data.DayTaskProgressAward.create(0);
		
		foreach (var one in Data.DayTask.items.Values) {
			
			Data.DayTask task = Data.DayTask.create(one.id);
			
			if (task != null) {
				
				local.Add(new DailyOne(task));
				
			}
		}
		
		foreach (var one in Data.DayTaskProgressAward.items.Values) {
			
			Data.DayTaskProgressAward award = Data.DayTaskProgressAward.create(one.progress);
			
			if (award != null) {
				
				progressLocal.Add(award);
				
			}
		}
		
	}
	
	/// <summary>
	/// True if any task is completed but not open. It stays false until info has been assigned, and
	/// once true it is not overwritten.
	/// </summary>
	public bool SomethingCompleted() {
		
		if (info == null) {
			return false;
		}
		
		if (local == null) {
			return false;
		}
		
		bool result = false;
		
		local.ForEach(delegate(DailyOne one) {
			
			if (!result) {
				result = one.completed && !one.open ? true : false;
			}
			
		});
		
		return result;
	}
	
	public CommandDataObjects.DaytaskGetinfoResponce info
	{
		get {
			return _info;
		}
		// Entries are updated before value is stored. A null value gives every entry progress 0
		// and open true. A task missing from task_list gets count 0 and open false. showed copies
		// completed, so tasks already done raise no tip.
		set {
			
			if (local != null) {
				
				//进度
				Func<int,int> taskCount = delegate(int id) {
				
					if (value == null) {
						return 0;
					}
					
					CommandDataObjects.DaytaskTask inf = value.task_list.Find(o=>o.taskid == id);
					
					return inf != null ? inf.count : 0;
					
				};
				
				//开放
				Func<int,bool> taskOpen = delegate(int id) {
					
					if (value == null) {
						return true;
					}

					CommandDataObjects.DaytaskTask inf = value.task_list.Find(o=>o.taskid == id);
					
					return inf != null ? inf.status == 1 : false;
					
				};
				
				local.ForEach(delegate(DailyOne o) {
					
					o.progress = taskCount(o.inf.id);
					
					o.completed = o.progress >= o.inf.need;
					
					o.showed = o.completed;
					
					o.open = taskOpen(o.inf.id);
					
				});
				
			}
			
			_info = value;
	
		}
	}
	
	/// <summary>
	/// True only when both server lists are non-empty and every progress tier and task has status
	/// 1. The first other status latches the result to false.
	/// </summary>
	public bool AllAwardGot() {
		
		if (info == null) {
			return false;
		}
		
		if (local == null) {
			return false;
		}
		
		if (info.progress_list.Count == 0) {
			return false;
		}
		
		if (info.task_list.Count == 0) {
			return false;
		}
		
		bool result = true;
		
		info.progress_list.ForEach(delegate(CommandDataObjects.DaytaskProgress o) {
			
			result = result ? o.status == 1 : result;
			
		});

		info.task_list.ForEach(delegate(CommandDataObjects.DaytaskTask o) {
			
			result = result ? o.status == 1 : result;
			
		});
		
		return result;
		
	}	
	
	//任务进度
	public int GetProgressLocal() {
		
		if (info == null) {
			return 0;
		}
		
		if (local == null) {
			return 0;
		}
		
		int result = 0;
		
		info.task_list.ForEach(delegate(CommandDataObjects.DaytaskTask o) {
			
			if (o.status == 1) {
				
				DailyOne one = local.Find(l=>l.inf.id == o.taskid);
				
				if (one != null) {
					
					result += one.inf.progress;
					
				}

			}

		});
		
		return result;
		
	}
	
	public void ShowTip() {
		
		if (local == null) {
			return;
		}
		
		// Show filters to completed entries that have not yet been shown.
		local.ForEach(delegate(DailyOne o) {
			
			o.Show();
			
		});
		
	}
	
}

public static class DailyExtensions {
	
	/// <summary>
	/// Builds a new list on every call, in the fixed order gold, contribution, jewel, vip_exp,
	/// player_exp. Amounts of zero or less are left out, so gold 100 with everything else 0 gives
	/// one triple ending in 100.
	/// </summary>
	public static List<List<int>> awards(this Data.DayTaskProgressAward inf) {
		List<List<int>> tmp = new List<List<int>>();
		if (inf.gold > 0) {
			tmp.Add(new List<int>(){ 201,1, inf.gold});
		}
		if (inf.contribution > 0) {
			tmp.Add(new List<int>(){ 3, 600019, inf.contribution});
		}
		if (inf.jewel > 0) {
			tmp.Add(new List<int>(){ 201,2, inf.jewel});
		}
		if (inf.vip_exp > 0) {
			tmp.Add(new List<int>(){ 3, 600021, inf.vip_exp});
		}
		if (inf.player_exp > 0) {
			tmp.Add(new List<int>(){ 201,15, inf.player_exp});
		}
		return tmp;
	}
	
}
