/**----------------------------------------
 * 主城中間的ui顯示
 * ---------------------------------------*/
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainCityUI : MonoBehaviour 
{
	public GameObject Sula;
	public GameObject Tower;
	public GameObject Friend;
	public GameObject MainPanel;

	public GameObject nameBox;
    public GameObject BannerNode;

	/// <summary>
	/// Waits 0.1 seconds, then adds ImageSnap to the "Sprite" child of each direct child that has a
	/// BoxCollider. The existing-component check stops duplicates when this runs again.
	/// </summary>
	IEnumerator reloadSprite()
	{
		yield return new WaitForSeconds(0.1f);
		for (int i = 0; i < transform.childCount; i++)
		{
			var one = transform.GetChild(i);
			if(one.GetComponent<BoxCollider>()!=null)
			{
				var sprite = one.Find("Sprite");
				if(sprite!=null)
				{
					if(sprite.GetComponent<ImageSnap>()==null)
					{
						sprite.gameObject.AddComponent<ImageSnap>();
					}
				}
			}
		}
	}
	#region  ui effect
	// for guide sequence
	public void TweenFininshed4Guide(GameObject obj)
	{
	}
	public void CommunityTweenFinish()
	{
	}
	/// <summary>
	/// Every goto method calls this after moving the camera. It hides the chat button and destroys
	/// this whole UI object, so the UI is gone once a destination is chosen.
	/// </summary>
	public void MainUITweenFinish()
	{
		Util.SetActiveSafe(Util.FindSafe(GameObject.Find("UI Root").transform, "Camera/MainLeftChat/chatBtn"), false);
		Destroy(gameObject);
	}
	#endregion
	#region club export
	/// <summary>
	/// Below level 11 a tip with the required level is shown, and the camera and UI stay as they
	/// are. Arena and Risk use the same gate at levels 10 and 20.
	/// </summary>
	public void gotoPub()
    {
        if (PlayerData.Instance.level < 11)
        {
            Util.Tip(StrUtil.GetText("str_10264", 11), null);
            return;
        }

		MainCityController.Instance.MoveCamera("Pub");
		MainUITweenFinish();
	}
	
	public void gotoMarket()
	{
		MainCityController.Instance.MoveCamera("Market");
		MainUITweenFinish();
	}
	
	public void gotoQuest()
	{
		MainCityController.Instance.MoveCamera("Quest");
		MainUITweenFinish();
	}

	public void gotoRankList()
	{
		MainCityController.Instance.MoveCamera("RankList");
		MainUITweenFinish();
	}
	
	public void gotoArena()
	{
		if (PlayerData.Instance.level < 10)
		{
			Util.Tip(StrUtil.GetText("str_10194"), null);
			return;
		}
		
		MainCityController.Instance.MoveCamera("Arena");
		MainUITweenFinish();
	}
	
	public void gotoBlacksmith()
	{
		MainCityController.Instance.MoveCamera("Blacksmith");
		MainUITweenFinish();
	}
	
	public void gotoRisk()
	{
		if (PlayerData.Instance.level < 20)
		{
			Util.Tip(StrUtil.GetText("str_10195", 20), null);
			return;
		}
		
		MainCityController.Instance.MoveCamera("Risk");
		MainUITweenFinish();
	}

    public void gotoMonthLogin()
    {
        MainCityController.Instance.MoveCamera("MonthLogin");
        MainUITweenFinish();
    }
	#endregion

	
	void clearData()
	{
		// Deletes every PlayerPrefs key, not only this screen's.
		PlayerPrefs.DeleteAll();
	}
	
	void nameBoxAnimaPlay()
	{
		Animator ani = nameBox.GetComponent<Animator>();
		ani.Play(0);
	}
	
	
	void Start()
	{
		UITexture node = Util.GetComponetSafe<UITexture>(BannerNode.transform.Find("banner"));
		if(node!=null)
		{
			// Clears the old banner texture before the rotation loads the first one.
			node.mainTexture = null;
		}
		StartCoroutine(rollBanner());
		DailyComplete.Instance.ShowTip();
	}

	/// <summary>
	/// Runs until the coroutine is stopped, as when this object is destroyed. The index lives in
	/// HldMain.BannerIndex, so it survives this object, and it is advanced before the first
	/// display. For example, with 3 activities and a stored index of 2, the next index is 3 % 3 =
	/// 0. The range check skips negative results, such as -1 from a stored -2.
	/// </summary>
	IEnumerator rollBanner()
	{
		// The list reference is captured once, so additions to this list are seen but a replaced
		// list is not.
		List<GameActivity> avts = GameActivityFactory.Instance.gameActivities;
		while(true)
		{
			if(avts.Count>0)
			{
				HldMain.BannerIndex++;
				HldMain.BannerIndex%= avts.Count;
				int index = HldMain.BannerIndex;
				if(index >-1 && index < avts.Count)
				{
					ImageLoader.Instance.SetTexture(BannerNode.transform.Find("banner"), avts[index].iconPath, avts[index].iconUrl);
				}
			}
			yield return new WaitForSeconds(3f);
		}
	}

	void OnEnable(){
	}

}
