/*
 * Manages UI panels kept as children of one root transform, with one panel for each GScene. A
 * panel is instantiated from its sceneDict resource path the first time it is pushed. It is named
 * after the last path segment, with locale suffixes removed, so it can be found by name later.
 * Push checks level gates, creates the panel if it is missing, shows only that panel through
 * DisableBut and appends it to history. Pop shows the previous entry again. Save stores current so
 * that a later Init can push it back. The static LoadLevel switches Unity scenes, either
 * additively or through "SceneLoading".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq; 

/// <summary>
/// 场景管理器
/// </summary>
public class SceneMgr : HelixSingleton<SceneMgr>
{
	/// <summary>
	/// Stays null until Init finds it. Find, Exist and CleanAndMain check for null, but Push,
	/// DisableBut and Root read it directly.
	/// </summary>
	private Transform root;

    // 场景暂时放在resources 根据全局参数调整
	private Dictionary<GScene, string> sceneDict = new Dictionary<GScene, string>()
	{
		{GScene.Main,"UI/MainCity/MainUIPanel"},
		{GScene.CardList, "c/UI_CardPackage"},
		{GScene.CardDetail, "c/UI_CardDetail"},
		{GScene.Team, "c/UI_Team"},
		{GScene.CardDraw, "c/UI_CardDraw"},
		{GScene.Guild, "c/UI_Guild"},
		{GScene.Map, "c/UI_Map"},
		{GScene.PVP, "c/UI_PVP"},
		{GScene.VIP, "c/UI_VIP"},
		{GScene.RankList, "c/UI_RankList"},
		{GScene.Inventory, "UI/UI_Inventory"},
		{GScene.Shop, "c/UI_Shop"},
		{GScene.MailBox, "c/UI_MailBox"},
		{GScene.Adventure, "UI/UI_Adventure"},
		{GScene.Library, "UI/UI_Library"},
		{GScene.SuLa, "UI/UI_SuLa"},
		{GScene.Sponsor, "UI/UI_Zanzhu"},
		{GScene.Holiday, "UI/UI_Events"},
		{GScene.Tower, "UI/UI_Tower"},
		{GScene.DailyTask,"UI/UI_Daily"},
		{GScene.Devil, "UI/UI_DevilChallenge"},
		{GScene.InventoryCard, "UI/UI_Inventory_Card"},
		{GScene.MapSpring, "c/UI_MapSpring"},
        { GScene.Gift, "c/UI_Gift"},
		{ GScene.Friend, "UI_Friend"},
		{ GScene.Achievement, "UI_Achievement"},
		{ GScene.MonthLogin, "UI_DailyCheck"},
		{ GScene.Gem, "UI/UI_Jiejing"},
		{ GScene.GoldAdventure, "UI/UI_AdventureGold"}
	};

	/// <summary>
	/// Changed only by DisableBut and ClearHistory.
	/// </summary>
	public GScene current = GScene.Main;
	/// <summary>
	/// Starts as [Main]. After Push or Pop, its last element is the panel being shown.
	/// </summary>
	private List<GScene> history = new List<GScene>() { GScene.Main };
	/// <summary>
	/// None means there is nothing to restore. Save sets it, and Init pushes it and then resets it.
	/// </summary>
	private GScene last = GScene.None;

    public static bool IsSceneLoginToMain;

	public SceneMgr()
	{
		// A GameObject named "UI Root" must exist when the instance is first read, because Init
		// reads its transform directly.
		Init();
	}

	public GameObject Cur
	{
		get
		{
			// Find never returns null here, because it falls back to the UI Root transform. When
			// the panel is absent, Cur therefore returns the UI Root object.
			return Find(current) == null ? null : Find(current).gameObject;
		}
	}

	public GameObject Root
	{
		get
		{
			return root.gameObject;
		}
	}

	/// <summary>
	/// 清理历史记录
	/// </summary>
	public void ClearHistory()
	{
		// Resets only the bookkeeping. The panel that is currently active stays as it is.
		history = new List<GScene>(){
			GScene.Main
		};
		current = GScene.Main;
	}

	/// <summary>
	/// 退出登陆
	/// </summary>
	public void Logout(bool isClear = true)
	{
		// If any step throws, the remaining steps are skipped and the exception is logged.
		try{
            Application.LoadLevel("Login");
			AliveListener.Instance.enabled = false;
			PlayerData.Clear();
			RedTipManager.Instance.raidBoss = false;
			// Passing false keeps the SDK login info, so only the player data is cleared.
			if (isClear) {
				AccountInfo.inf.sdkLoginInfo = null;
			}
			RedTipManager.Reset();
			ChatManager.Instance.closeChat();
		}catch(Exception e){
			Util.writeLog(e);
		}

	}

    /// <summary>
    /// 面板额外处理
    /// </summary>
    /// <param name="name"></param>
    /// <param name="extend"></param>
	public void PushEx(GScene name, bool extend = false, bool bContinue = false,bool bClean=true)
    {
        // Only Map reacts to extend. It sets the Sakura entry and clears currentStage before the
        // normal Push runs.
        if (extend)
        {
            switch (name)
            {
                case GScene.Map:
                    MapPanel.entry = MapPanel.Entry.Sakura;
                    PlayerData.Instance.currentStage = null;
                    break;
            }
        }

        Push(name, bContinue,  bClean);
    }

    /// <summary>
    /// 场景压入
    /// </summary>
    /// <param name="name"></param>
    /// <param name="bContinue"></param>
    /// <param name="bClean"></param>
    public void Push(GScene name, bool bContinue = false, bool bClean = true){
		try{
			// 功能的等级限制

			//赞助
			if(name == GScene.Sponsor && PlayerData.Instance.level < 11){
				Util.Tip(StrUtil.GetText("str_10264",11), null);
				return;
			}

			if(name == GScene.PVP && PlayerData.Instance.level < 10){
				Util.Tip(StrUtil.GetText("str_10194",10), null);
				return;
			}

			if(name == GScene.Adventure && PlayerData.Instance.level < 20){
				Util.Tip(StrUtil.GetText("str_10195",20), null);
				return;
			}

			if(name == GScene.Tower && PlayerData.Instance.level < 28){
				Util.Tip(StrUtil.GetText("str_10368", 28), null);
				return;
			}

			if (name == GScene.Guild && PlayerData.Instance.level < 14) {
				Util.Tip(StrUtil.GetText("str_10149", 14), null);
				return;
			}

			if (name == GScene.SuLa && PlayerData.Instance.level < 24) {
				Util.Tip(StrUtil.GetText("str_10323", 24), null);
				return;
			}

			if (name == GScene.Friend && PlayerData.Instance.level < 5) {
				Util.Tip(StrUtil.GetText("str_10655", 5), null);
				return;
			}

			// Stored whether or not the panel already exists.
			PlayerData.Instance.tempContinueFlag = bContinue;

			if (Exist(name) == null) {
				// The instance is parented under root and renamed with formatName, so Exist, Find
				// and DisableBut can match it by child name.
				var obj = NGUITools.AddChild(root.gameObject, ResLoader.Load(sceneDict.ContainsKey(name) ? sceneDict[name] : sceneDict[GScene.Main]) as GameObject);
				obj.name = formatName(name);
			}

			// The chat button is visible only on Main and Guild.
			bool bactiveChat = name == GScene.Main || name == GScene.Guild;
			Util.SetActiveSafe (Util.FindSafe (GameObject.Find("UI Root").transform, "Camera/MainLeftChat/chatBtn"), bactiveChat);	
			//在这里打开返回系统讯息
			if (bactiveChat) {
				Util.FindSafe (GameObject.Find("UI Root").transform, "Camera/MainLeftChat").GetComponent<GuildChatPanel> ().enterSystemCallback ();
			}

			DisableBut(name);

			// Consecutive duplicates are skipped. Pushing Shop twice leaves history as [Main,
			// Shop].
			if(history[history.Count - 1] != name)
				history.Add(name);

			AudioManager.Instance.playByScene(current);
		}catch(Exception e){
			Util.writeLog(e);
		}
	}

	/// <summary>
	/// 退回一步
	/// </summary>
	public void Pop(){
		try{
			// When history holds one entry, Main is pushed again. Because Main is already last,
			// history stays [Main].
			if(history.Count < 2){
				Push(GScene.Main);
			}else{
				// The second-to-last entry is shown before the last one is removed. For example,
				// [Main, Shop, Gift] shows Shop and becomes [Main, Shop].
				DisableBut(history[history.Count - 2]);
				history.RemoveAt(history.Count - 1);
			}
			
			AudioManager.Instance.playByScene(current);
		}catch(Exception e){
			Util.writeLog(e);
		}
	}

	/// <summary>
	/// 场景查询
	/// </summary>
	/// <param name="s">场景</param>
	/// <returns></returns>
	public Transform Find(GScene s)
	{
		// Falls back to the UI Root transform when root is unset or no child has a matching name,
		// so callers get a non-null result as long as UI Root exists.
		if(root == null)
			return GameObject.Find("UI Root").transform;
		for (int i = 0; i < root.childCount; i++ ) {
			var child = root.GetChild(i);
			if(child.name == formatName(s))
				return child;
		}

		return GameObject.Find("UI Root").transform;
	}

	/// <summary>
	/// 销毁所有并且返回主界面
	/// </summary>
	public void CleanAndMain(){
		// Destroys every panel under root, resets history and rebuilds Main from its prefab.
		if(root == null)
			return;
		
		Util.RemoveChildren(root);
		ClearHistory();
		Push(GScene.Main, false);
	}

	public void Init(){
		ClearHistory();
		root = GameObject.Find("UI Root").transform.Find("Camera/CityMainUIBase");

		// Restores the scene recorded by Save. LoseGuider is shown unless that scene is Library or
		// Devil, or the map was entered through Sakura.
		if (last != GScene.None) {
			Push(last);
			if(last != GScene.Library && last != GScene.Devil && MapPanel.entry != MapPanel.Entry.Sakura)
			LoseGuider.Instance.Show();
            last = GScene.None;
		}

		AudioManager.Instance.playByScene(current);
	}

	public void Save(){
		last = current;
	}

	public static string level = "Main";
	public static string lastLavel = string.Empty;
	/// <summary>
	/// Records the previous level name and whether it was the login scene. A non-additive load goes
	/// through "SceneLoading", with the target left in the static field level.
	/// </summary>
	public static void LoadLevel(string to,bool additive = false)
	{
		Debug.Log("on load level...........................................");
		try {
				lastLavel = Application.loadedLevelName;
				level = to;
				IsSceneLoginToMain = Application.loadedLevelName.Contains("Login");
				if (additive) {
					Application.LoadLevelAdditive(level);
				} else {
					Application.LoadLevel("SceneLoading");
				}
			} catch (Exception ex) {
				Debug.Log(ex);
			}
	}

	private void DisableBut(GScene s)
	{
		// If the panel is missing, Push creates it. That nested Push calls DisableBut again, and
		// by then Exist finds the panel.
		if(Exist(s) == null){
			Push(s);
		}

		for (int i = 0; i < root.childCount; i++ ) {
			var child = root.GetChild(i);
			// Exactly the children whose name matches are activated, and every other child is
			// hidden.
			child.gameObject.SetActive(child.name == formatName(s));
			Util.ResetBoxCollider(child.gameObject);
		}

		current = s;

		AudioManager.Instance.playByScene(current);
	}

	/// <summary>
	/// Takes the last path segment and strips locale suffixes. For example, "c/UI_Shop" becomes
	/// "UI_Shop" and "UI/UI_Shop_kr" would become "UI_Shop".
	/// </summary>
	private string formatName(GScene index){
		var names = sceneDict[index].Split('/');

		string name = names[names.Length - 1];
		return name.Replace("_kr", string.Empty).Replace ("_tw", string.Empty).Replace ("_jp", string.Empty).Replace ("_en", string.Empty);
	}

	private Transform Exist(GScene s){
		// Transform.Find here searches the direct children of root by name, and returns null when
		// root is unset or no child matches.
		return root == null ? null : root.Find(formatName(s));
	}
}
