/*
 * After a lost PVE battle, shows a popup with a random tip picked by player level, and clicking it
 * opens the related card screen. Show checks pveLose, waits half a second, clears the flag and
 * calls RollOne. RollOne finds the LoseGuide entry whose level range holds the player's level,
 * picks one of its guide entries, shows its text, and on click runs the PanelTransforms action for
 * its key. The single instance stays alive across scene loads.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Data;
using CommandDataObjects;

public class LoseGuider : MonoBehaviour {
	
	private static LoseGuider instance;
	
	//是否打完了剧情后失败了
	public bool pveLose = false;
	
	/// <summary>
	/// Maps a guide key to the card detail page it opens; keys 1 to 8 are handled, and any other
	/// key does nothing.
	/// </summary>
	private Dictionary<int, Action> PanelTransforms = new Dictionary<int, Action>()
	{
		{1, () => {
			CardManager.Instance.FindLevelup();
			CardDetialController.Instance.Goto(3, null);
		}},
		{2, () => {
			CardManager.Instance.FindStarup();
			CardDetialController.Instance.Goto(4, null);
		}},
		{3, () => {
			CardManager.Instance.FindEqp();
			CardDetialController.Instance.Goto(1, () => {
				var panel = GameObject.FindObjectOfType<CardInfoPanel>();
				if(panel != null) {
					var card = CardManager.Instance.currentCard;
					// Picks the first equipment slot from 1 to 6 whose type is not yet equipped:
					// with types 1, 2 and 4 equipped, slot 3 is opened; if all six are filled,
					// slot 6 is used.
					var exists = new List<int>() {1,2,3,4,5,6};
					card.hero.equips.ForEach((o) => {
						if(exists.Contains(o.eqp_type))
							exists.Remove(o.eqp_type);
					});
					var pos = exists.Count > 0 ? exists[0] : 6;
					panel.OnEqpCellPress(null, pos);
				}
			});
		}},
		{4, () => {
			CardDetialController.Instance.Goto(1, () => {
				var panel = GameObject.FindObjectOfType<CardInfoPanel>();
				if(panel != null) {
					panel.OnEqpCellPress(null, 6);
				}
			});
		}},
		{5, () => {
			CardManager.Instance.FindRankeqp();
			CardDetialController.Instance.Goto(5, null);
		}},
		{6, () => {
			CardManager.Instance.FindSkillup();
			CardDetialController.Instance.Goto(2, null);
		}},
		{7, () => {
			CardDetialController.Instance.Goto(6, null);
		}},
		{8, () => {
			CardDetialController.Instance.Goto(7, null);
		}},
	};
	
	/// <summary>
	/// Creates a host object on first access when no instance exists; AddComponent runs Awake,
	/// which stores the new component.
	/// </summary>
	public static LoseGuider Instance {
		get {
			if(instance == null) {
				GameObject go = new GameObject("lose_guider");
				instance = go.AddComponent<LoseGuider>();
			}
			return instance;
		}
	}
	
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		GameObject.DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	#region show methods
	public void Show()
	{
		if(!pveLose)
			return;
		
		StartCoroutine(doShow());
	}
	
	IEnumerator doShow()
	{
		yield return new WaitForSeconds(0.5f);
		
		Debug.Log("lose!!!");
		pveLose = false;
		
		RollOne();
	}
	#endregion
	
	private void doTrans(int key)
	{
		if(PanelTransforms == null)
			return;
		if(!PanelTransforms.ContainsKey(key))
			return;
		PanelTransforms[key]();
	}
	
	/// <summary>
	/// Returns the LoseGuide entry whose lv pair [min, max] holds the player's level, with both
	/// ends included; for example, level 15 matches [10, 20]. Entries whose lv is missing or does
	/// not have exactly two values are skipped. If several entries match, the last one visited
	/// wins.
	/// </summary>
	Data.LoseGuide getLoseGuide()
	{
		var level = PlayerData.Instance.level;
		Data.LoseGuide.create(0);
		
		//从补充表找到等级区间
		var range = Data.LoseGuide.items.ToList();
		
		Data.LoseGuide result = null;
		var region = range.FindAll((one) => {
			var lv = one.Value.lv;
			if(lv == null)
				return false;
			if(lv.Count != 2)
				return false;
			var re = level >= lv[0] && level <= lv[1];	
			if(re)
				result = one.Value;
			return re;
		});
		
		if(region.Count == 0) {
			return null;
		}
		
		return result;
	}
	
	void RollOne()
	{
		var region = getLoseGuide();
		
		if(region == null)
			return;
		
		if(region.guide == null)
			return;
		
		var list = region.guide.ToList();
		if(list.Count == 0)
			return;
		// The chosen entry's Value is shown as the popup text, and its Key is passed to doTrans on
		// click.
		var random = list.Count != 0 ? NGUITools.RandomRange(0, list.Count - 1) : 0;
		var find = list[random];
		
		//获取popuplist并显示
		GameObject parentUI = HelixSingleton<SceneMgr>.Instance.Cur;
		
		// With no current scene UI, no popup is shown.
		if(parentUI != null) {
			var popup = NGUITools.AddChild(parentUI, ResLoader.Load("UI_yindaoLULU") as GameObject);
			popup.name = "UI_yindaoLULU";
			
			UILabel text = popup.GetComponentInChildren<UILabel>();
			
			if(text != null) {
				text.text = find.Value;
			}
			
			if(popup != null)
				Util.OnClick(popup, (go) => {
					//跳转
					Debug.Log("guide to:");
					// The popup is destroyed after its key is handled, even for keys with no entry
					// in PanelTransforms.
					doTrans(find.Key);
					GameObject.Destroy(popup.gameObject);
				}, true);
		}
	}
}
